using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows.Media;

namespace IPSxCore
{
    /// <summary>
    /// An element of the project tree shown in the designer: it knows its parent and its children.
    /// </summary>
    public interface IHierarchicalData : INotifyPropertyChanged, ICloneable
    {
        Guid Id { get; }
        IHierarchicalData Parent { get; set; }
        IList Children { get; }
        string DisplayName { get; set; }
        ImageSource Icon { get; }
        ImageSource WarningOverlay { get; }
        bool HasError { get; set; }
        bool IsSelected { get; set; }
        bool IsExpanded { get; set; }
        bool IsMovable { get; }
        bool IsRemovable { get; }
        /// <summary>Whether selecting the element may add it to a multiple selection.</summary>
        bool IsMultiSelectAllowed { get; set; }
        /// <summary>Refreshes what the element shows (error state, children).</summary>
        void Update();
    }

    /// <summary>
    /// Shared rules of the tree: giving an element a parent moves it into that parent's children.
    /// </summary>
    internal static class HierarchicalDataRules
    {
        public static void Reparent(IHierarchicalData data, IHierarchicalData oldParent, IHierarchicalData newParent)
        {
            oldParent?.Children?.Remove(data);
            var children = newParent?.Children;
            if (children != null && !children.Contains(data))
                children.Add(data);
        }
    }

    /// <summary>
    /// Leaf or node of the project tree without children of its own unless a subclass gives some.
    /// A data contract, so the repository's subclasses (all by reference) can be sent.
    /// </summary>
    [DataContract(IsReference = true)]
    public abstract class HierarchicalData : IHierarchicalData
    {
        private IHierarchicalData _parent;
        private Guid _id = Guid.NewGuid();
        private string _displayName;
        private bool _hasError;
        private bool _isSelected;
        private bool _isExpanded;

        public virtual Guid Id
        {
            get => _id;
            set
            {
                if (_id == value) return;
                _id = value;
                OnPropertyChanged(nameof(Id));
            }
        }

        Guid IHierarchicalData.Id => Id;

        public virtual IHierarchicalData Parent
        {
            get => _parent;
            set
            {
                if (_parent == value) return;
                var old = _parent;
                _parent = value;
                HierarchicalDataRules.Reparent(this, old, value);
                OnPropertyChanged(nameof(Parent));
            }
        }

        public virtual IList Children => null;

        public virtual string DisplayName
        {
            get => _displayName;
            set
            {
                if (_displayName == value) return;
                _displayName = value;
                OnPropertyChanged(nameof(DisplayName));
            }
        }

        public virtual ImageSource Icon => null;

        public virtual ImageSource WarningOverlay => null;

        public bool IsMultiSelectAllowed { get; set; } = true;

        public virtual bool HasError
        {
            get => _hasError;
            set
            {
                if (_hasError == value) return;
                _hasError = value;
                OnPropertyChanged(nameof(HasError));
                OnPropertyChanged(nameof(WarningOverlay));
            }
        }

        public virtual bool IsSelected
        {
            get => _isSelected;
            set
            {
                if (_isSelected == value) return;
                _isSelected = value;
                OnPropertyChanged(nameof(IsSelected));
            }
        }

        public virtual bool IsExpanded
        {
            get => _isExpanded;
            set
            {
                if (_isExpanded == value) return;
                _isExpanded = value;
                OnPropertyChanged(nameof(IsExpanded));
            }
        }

        public virtual bool IsMovable => false;

        public virtual bool IsRemovable => true;

        public virtual bool HasContextMenu => true;

        /// <summary>
        /// The name shown to the user, in the user's language.
        /// </summary>
        public virtual string LocalizedName => DisplayName;

        /// <summary>
        /// Takes the values of the same element read again (from the server or a file).
        /// </summary>
        public virtual void Update(HierarchicalData other)
        {
            if (other != null)
                DisplayName = other.DisplayName;
        }

        /// <summary>
        /// Computes again what the element shows (its error state, its children).
        /// </summary>
        public virtual void Update()
        {
            OnPropertyChanged(nameof(HasError));
            OnPropertyChanged(nameof(WarningOverlay));
            OnPropertyChanged(nameof(Children));
        }

        public virtual object Clone() => MemberwiseClone();

        public override string ToString() => DisplayName;

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// A tree element whose children are the items of the collection itself.
    /// </summary>
    public class HierarchicalDataCollection<T> : ObservableCollectionEx<T>, IHierarchicalData
    {
        private IHierarchicalData _parent;
        private Guid _id = Guid.NewGuid();
        private string _displayName;
        private bool _hasError;
        private bool _isSelected;
        private bool _isExpanded;

        public HierarchicalDataCollection()
        {
        }

        public HierarchicalDataCollection(IEnumerable<T> collection) : base(collection)
        {
        }

        public virtual Guid Id
        {
            get => _id;
            set
            {
                if (_id == value) return;
                _id = value;
                OnPropertyChanged(nameof(Id));
            }
        }

        Guid IHierarchicalData.Id => Id;

        public virtual IHierarchicalData Parent
        {
            get => _parent;
            set
            {
                if (_parent == value) return;
                var old = _parent;
                _parent = value;
                HierarchicalDataRules.Reparent(this, old, value);
                OnPropertyChanged(nameof(Parent));
            }
        }

        public IList Children => this;

        public T[] ToArray() => Items.ToArray();

        public virtual string DisplayName
        {
            get => _displayName;
            set
            {
                if (_displayName == value) return;
                _displayName = value;
                OnPropertyChanged(nameof(DisplayName));
            }
        }

        public virtual ImageSource Icon => null;

        public virtual ImageSource WarningOverlay => null;

        public bool IsMultiSelectAllowed { get; set; } = true;

        public virtual bool HasError
        {
            get => _hasError;
            set
            {
                if (_hasError == value) return;
                _hasError = value;
                OnPropertyChanged(nameof(HasError));
                OnPropertyChanged(nameof(WarningOverlay));
            }
        }

        public virtual bool IsSelected
        {
            get => _isSelected;
            set
            {
                if (_isSelected == value) return;
                _isSelected = value;
                OnPropertyChanged(nameof(IsSelected));
            }
        }

        public virtual bool IsExpanded
        {
            get => _isExpanded;
            set
            {
                if (_isExpanded == value) return;
                _isExpanded = value;
                OnPropertyChanged(nameof(IsExpanded));
            }
        }

        public virtual bool IsMovable => false;

        public virtual bool IsRemovable => true;

        /// <summary>
        /// Computes again what the list shows (its error state, its children).
        /// </summary>
        public virtual void Update()
        {
            OnPropertyChanged(nameof(HasError));
            OnPropertyChanged(nameof(WarningOverlay));
            OnPropertyChanged(nameof(Children));
        }

        public virtual object Clone() => MemberwiseClone();

        public override string ToString() => DisplayName;

        public void OnPropertyChanged(string propertyName)
        {
            OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Items that are tree elements get this collection as their parent when they are added.
        /// </summary>
        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            if (item is IHierarchicalData data && data.Parent != this)
                data.Parent = this;
        }
    }

    public static class HierarchicalDataExtensions
    {
        /// <summary>
        /// The element itself or its nearest parent of type <typeparamref name="T"/>.
        /// </summary>
        public static T FindAncestorOfType<T>(this IHierarchicalData data) where T : class
        {
            for (var current = data; current != null; current = current.Parent)
                if (current is T found)
                    return found;
            return null;
        }
    }
}
