/*
 * Keeps a HasError flag for the inputs node that should be true while any item's Settings reports
 * HasError. Two sources feed SetHasError: add and remove events on the collection, and HasError
 * change events from each item's Settings. SetHasError also raises notifications for HasError and
 * WarningOverlay, so the overlay image refreshes. Only a collection built with a parent subscribes
 * to its own changes. A parameterless instance changes its flag only when SetHasError is called
 * directly.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using IPSxCore;

namespace SydaDor
{
    /// <summary>
    /// Collection of input sources whose error flag is raised when any item's settings report an
    /// error.
    /// </summary>
    public class InputTypeCollection : HierarchicalDataCollection<InputType>
    {
        #region Properties

        private bool hasError = false;
        /// <summary>
        /// Both notifications are raised on every call, even when the value does not change.
        /// </summary>
        public void SetHasError(bool value)
        {
            hasError = value;
            OnPropertyChanged("HasError");
            OnPropertyChanged("WarningOverlay");
        }

        public override ImageSource WarningOverlay
        {
            get
            {
                if (HasError)
                {
                    return Application.Current.TryFindResource("WarningOverlayImage") as ImageSource;
                }
                return null;
            }
        }

        /// <summary>
        /// Returns the stored flag; it is not recomputed on read.
        /// </summary>
        public override bool HasError
        {
            get
            {
                return hasError;
            }
        }

        public override string DisplayName
        {
            get
            {
                return "Inputs";
            }

            // The setter ignores assignments; the name is fixed.
            set
            { }
        }

        public override ImageSource Icon
        {
            get
            {
                return Application.Current.TryFindResource("InputsSmallImage") as ImageSource;
            }
        }
        #endregion

        #region Constructors

        public InputTypeCollection()
        {
        }

        public InputTypeCollection(Project parent)
        {
            this.Parent = parent;
            // Only the parented constructor tracks items; the weak event manager avoids keeping
            // this collection alive from the subscription.
            CollectionChangedEventManager.AddHandler(this, InputTypeCollection_CollectionChanged);
        }

        /// <summary>
        /// An added item's error sets the flag right away. The handler is detached before it is
        /// attached, so adding the same item again does not subscribe twice.
        /// </summary>
        void InputTypeCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null && e.NewItems.Count > 0)
            {
                foreach (var newItem in e.NewItems)
                {
                    var inputType = newItem as InputType;
                    if (inputType != null && inputType.Settings != null)
                    {
                        if ((inputType.Settings as HierarchicalData).HasError)
                        {
                            SetHasError(true);
                        }
                        (inputType.Settings as HierarchicalData).PropertyChanged -= Settings_PropertyChanged;
                        (inputType.Settings as HierarchicalData).PropertyChanged += Settings_PropertyChanged;
                    }
                }
            }
            // A removed item is always unsubscribed. The flag is recomputed only when that item
            // itself had an error.
            if (e.OldItems != null && e.OldItems.Count > 0)
            {
                foreach (var oldItem in e.OldItems)
                {
                    var inputType = oldItem as InputType;
                    if (inputType != null && inputType.Settings != null)
                    {
                        if ((inputType.Settings as HierarchicalData).HasError)
                        {
                            // A removed item that had an error recomputes the flag from the
                            // remaining items.
                            bool anyError = false;
                            // This runs after the removal, so the removed item is not counted.
                            // Example: with X in error and Y clean, removing X finds no error and
                            // sets false.
                            foreach (var item in this)
                            {
                                if (item.Settings != null && (item.Settings as HierarchicalData).HasError)
                                {
                                    anyError = true;
                                    break;
                                }
                            }
                            SetHasError(anyError);
                        }
                        (inputType.Settings as HierarchicalData).PropertyChanged -= Settings_PropertyChanged;
                    }
                }
            }
        }

        /// <summary>
        /// Only HasError notifications from an item's Settings matter here; other property names
        /// are ignored.
        /// </summary>
        void Settings_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("HasError"))
            {
                IHierarchicalData data = (sender as IHierarchicalData);
                if (data == null)
                {
                    return;
                }

                // A new error sets the flag without scanning the other items.
                if (data.HasError)
                {
                    SetHasError(true);
                }
                else
                {
                    // A cleared error clears the collection flag only when no other item still
                    // reports an error.
                    foreach (var inputType in this)
                    {
                        if (inputType.Settings != null && (inputType.Settings as HierarchicalData).HasError)
                        {
                            SetHasError(true);
                            return;
                        }
                    }
                    // Reached only when the scan finds no item with an error.
                    SetHasError(false);
                }
            }
        }
        #endregion
    }
}
