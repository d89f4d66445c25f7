/*
 * A WPF editor for an operation stack that shows one OperationStackElement child per stack element
 * and previews the stack's effect on InputImage. Assigning Settings subscribes to the stack's
 * PropertyChanged and CollectionChanged events. Relevant changes call RequireUpdate, which
 * restarts a 50 ms timer. The timer's Elapsed handler applies the stack to InputImage and raises
 * ImageChanged. Add, delete, clear and save are passed to the host through
 * PluginManager.SendEvent. Update rebuilds the child controls from the stack, while UpdateControls
 * only refreshes button visibility and enabled states.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Timers;
using System.Windows;
using IPSxCore;
using RenvaVel;
using WPFLocalizeExtension.Engine;
using IDRSNET;

namespace DraneTia
{
    public partial class OperationStackControl: INotifyPropertyChanged
    {
        private OperationStackSettings _settings;
        private CImage _inputImage;
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public bool ShowCondition
        {
            // Frozen settings hide the condition whatever _showCondition holds. The setter stores
            // the wish and refreshes the controls.
            get
            {
                bool frozen = false;
                if (Settings != null)
                {
                    frozen = Settings.IsFrozen;
                }
                return _showCondition && !frozen;
            }
            set
            {
                _showCondition = value;
                UpdateControls();
            }
        }
        public OperationStackSettings Settings
        {
            get
            {
                return _settings;
            }
            set
            {
                if (value != null)
                {

                    // These are the five image variables offered first in the condition editor.
                    ObservableCollection<ExpressionSample> operationExpressions = new ObservableCollection<ExpressionSample>
                    {
                        new ExpressionSample(LocalizeDictionary.GetString("VariableImageFront"),"Image.Front"),
                        new ExpressionSample(LocalizeDictionary.GetString("VariableImageRear"), "Image.Rear"),
                        new ExpressionSample(LocalizeDictionary.GetString("VariableImageIsTrueColor"),"Image.IsColor"),
                        new ExpressionSample(LocalizeDictionary.GetString("VariableImageIsBitonal"),"Image.IsBitonal"),
                        new ExpressionSample(LocalizeDictionary.GetString("VariableImageIsGrayscale"),"Image.IsGrayscale"),
                    };

                    Condition.WizardObject = value;
                    // Clearing the samples first means AddExpressions builds a fresh list rather
                    // than adding to the previous one.
                    Condition.Samples = null;
                    Condition.Samples = ExpressionExtension.AddExpressions(Condition.Samples, false, true);

                    foreach (ExpressionSample sample in operationExpressions)
                    {
                        // Inserting each sample at index 0 reverses their order, so
                        // "Image.IsGrayscale" ends up at the top.
                        Condition.Samples.Insert(0, sample);
                    }

                    Condition.Expression = value.Condition;
                }

                // The old stack's handlers are removed before switching. The timer handler is
                // attached only when going from no settings to some settings. It is detached only
                // when null is assigned while no settings were held, so replacing one settings
                // object with another leaves it attached.
                if (_settings != null)
                {
                    _settings.Stack.PropertyChanged -= StackPropertyChanged;
                    _settings.Stack.Elements.CollectionChanged -= CollectionChanged;
                }
                else if (value != null)
                {
                    _timer.Elapsed += RefreshImageTimer_Elapsed;
                }
                else if (value == null)
                {
                    _timer.Elapsed -= RefreshImageTimer_Elapsed;
                }

                _settings = value;
                if (_settings != null)
                {
                    _settings.Stack.PropertyChanged += StackPropertyChanged;
                    // Clear last stack if input image is used (preview)
                    if (InputImage != null)
                    {
                        _settings.Stack.Elements.Clear();
                    }
                    // This is subscribed after the Clear, so emptying the stack does not schedule
                    // a refresh through this handler.
                    _settings.Stack.Elements.CollectionChanged += CollectionChanged; 
                }

                OnPropertyChanged(nameof(Settings));
                Update();
            }
        }

        private void CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Changes made during a drag are ignored and produce no refresh.
            if (DragHelper.IsDragging)
            {
                return;
            }
            RequireUpdate();
            UpdateControls();
        }

        public CImage InputImage
        {
            get
            {
                return _inputImage;
            }
            set
            {
                // A leading "ImageSample" element is dropped whenever a new input image is set.
                // Its removal also raises CollectionChanged.
                if (Settings != null && Settings.Stack.Elements.Count > 0 && Settings.Stack.Elements[0].Settings.Name == "ImageSample")
                {
                    Settings.Stack.Elements.RemoveAt(0);
                }
                RequireUpdate();
                _inputImage = value;
                OnPropertyChanged("InputImage");
            }
        }

        public event EventHandler ImageChanged;
        /// <summary>
        /// The timer is created disabled, and only RequireUpdate starts it. Its Elapsed event is
        /// raised on a thread-pool thread.
        /// </summary>
        private readonly System.Timers.Timer _timer = new System.Timers.Timer { Enabled = false };
        private bool _showCondition = true;

        public OperationStackControl()
        {
            // The control is its own DataContext, so XAML bindings resolve against properties such
            // as ShowCondition and Settings.
            this.DataContext = this;
            this.InitializeComponent();
            CommandBindings.Add(new System.Windows.Input.CommandBinding(Commands.Add.Command, Add_OnClick));
            CommandBindings.Add(new System.Windows.Input.CommandBinding(Commands.Delete.Command, Clear_OnClick));
            CommandBindings.Add(new System.Windows.Input.CommandBinding(Commands.MoveUp.Command, MoveUp_OnClick));
            CommandBindings.Add(new System.Windows.Input.CommandBinding(Commands.MoveDown.Command, MoveDown_OnClick));
            CommandBindings.Add(new System.Windows.Input.CommandBinding(Commands.Save.Command, Save_OnClick));
            UpdateControls();
        }

        public void Reset()
        {
            // Requires Settings to be set.
            Settings.Stack.Elements.Clear();
            Update();
        }

        private void UpdateControls()
        {
            // A value of -1 means no element is selected.
            int currentIndex = -1;
            int children = 0;
            if (Settings?.Stack.Elements != null)
            {
                var element = GetSelectedElement();
                if (element != null)
                {
                    currentIndex = Settings.Stack.Elements.IndexOf(element);
                }
                children = Settings.Stack.Elements.Count;
            }

            // Save uses the raw _showCondition rather than ShowCondition, so frozen settings do
            // not affect it.
            Helper.SetVisibility(!_showCondition, Save);

            Helper.SetVisibility(ShowCondition, Condition, lblCondition);

            Save.IsEnabled = children > 0;
            Clear.IsEnabled = children > 0;

            MoveUp.IsEnabled = currentIndex > 0;
            // For example, with 3 elements, index 2 disables MoveDown and index 0 disables MoveUp.
            MoveDown.IsEnabled = currentIndex != -1 && currentIndex < children - 1;
        }

        private void UpdateOutput()
        {
            ImageChanged?.Invoke(this, null);
        }

        /// <summary>
        /// Resetting the interval restarts the countdown. A burst of changes less than 50 ms apart
        /// therefore yields a single refresh after the last one.
        /// </summary>
        public void RequireUpdate()
        {
            // This locks on this, the same lock the Elapsed handler takes before disabling the
            // timer.
            lock (this)
            {
                _timer.Interval = 50;
                _timer.Enabled = true;
                _timer.Start();
            }
        }

        private void StackPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            string propertyName = e.PropertyName;
            if (propertyName != null)
            {
                // These properties only affect presentation and do not change the output image, so
                // they trigger no refresh.
                if (propertyName.Equals("HasError") || propertyName.Equals("IsDisabled") || propertyName.Equals("IsExpanded") || propertyName.Equals("WarningOverlay") || propertyName.Equals("HasGeneralOption"))
                {
                    return;
                }
            }
            RequireUpdate();
        }

        private void RefreshImageTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            lock (this)
            {
                // Disabling the timer makes each RequireUpdate produce one run instead of a repeat
                // every 50 ms.
                _timer.Enabled = false;
            }

            // The stack is applied with a null context to the preview image, on the timer thread.
            Settings.Stack.ApplyStack(null, InputImage);
            UpdateOutput();
        }

        private void Add_OnClick(object sender, RoutedEventArgs e)
        {
            // Adding the operations is left to whichever handler takes "addImageOperations".
            // Update then rebuilds the list.
            PluginManager.SendEvent(new AppEvent("addImageOperations", Settings));
            Update();
        }

        /// <summary>
        /// Delete removes both the child control and its stack element, then notifies the host.
        /// Select and Expand make this element the only selected or only expanded one. Every child
        /// control then redraws.
        /// </summary>
        private void ElementChanged(OperationStackElement s, OperationStackEvent e)
        {
            var element = s.Element;
            if (element == null)
            {
                return;
            }

            if (e == OperationStackEvent.Delete)
            {
                Elements.Children.Remove(s);
                // Removing the element from the collection raises CollectionChanged, which
                // schedules a preview refresh.
                Settings.Stack.Elements.Remove(element);

                PluginManager.SendEvent(new AppEvent("updateOperationStack", Settings));
            }

            if (e == OperationStackEvent.Select)
            {
                foreach (var child in Settings.Stack.Elements)
                {
                    child.IsSelected = false;
                }
                element.IsSelected = true;
            }

            if(e == OperationStackEvent.Expand)
            {
                foreach(var child in Settings.Stack.Elements)
                {
                    child.IsExpanded = false;
                }
                element.IsExpanded = true;
            }


            foreach (OperationStackElement child in Elements.Children.OfType<OperationStackElement>())
            {
                child.Update();
            }

            UpdateControls();
        }

        private void Clear_OnClick(object sender, RoutedEventArgs e)
        {
            if (CMessageBox.Show(LocalizeDictionary.GetString("ClearStack"), LocalizeDictionary.GetString("Confirmation"), eMessageBoxButton.YesNo, eMessageBoxImage.Warning) == eMessageBoxResult.Yes)
            {
                Settings.Stack.Elements.Clear();

                PluginManager.SendEvent(new AppEvent("updateOperationStack", Settings));
                Update();
            }
        }

        // swap stack elements
        private void Swap(int source, int target)
        {
            var a = Settings.Stack.Elements[source];
            Settings.Stack.Elements[source] = Settings.Stack.Elements[target];
            Settings.Stack.Elements[target] = a;
        }

        // update UI
        private void Update()
        {
            // Every child control is recreated, and the discarded ones take their ElementChanged
            // subscriptions with them.
            Elements.Children.Clear();

            if (Settings != null)
            {
                foreach (StackElement element in Settings.Stack.Elements)
                {
                    var udc = new OperationStackElement { Element = element };
                    udc.ElementChanged += ElementChanged;

                    Elements.Children.Add(udc);
                    udc.Update();
                }
            }
            UpdateControls();
        }

        // get selected stack element
        private StackElement GetSelectedElement()
        {
            // Returns the first selected element, or null if none is selected.
            return Settings.Stack.Elements.FirstOrDefault(element => element.IsSelected);
        }

        private void MoveUp_OnClick(object sender, RoutedEventArgs e)
        {
            var element = GetSelectedElement();
            if (element == null)
            {
                return;
            }

            int index = Settings.Stack.Elements.IndexOf(element);
            // The first element cannot move up.
            if (index < 1)
            {
                return;
            }
            Swap(index, index - 1);
            Update();
        }

        private void MoveDown_OnClick(object sender, RoutedEventArgs e)
        {
            var element = GetSelectedElement();
            if (element == null)
            {
                return;
            }

            int index = Settings.Stack.Elements.IndexOf(element);
            // For example, with Count 4, index 3 is greater than 2 and cannot move down.
            if (index > Settings.Stack.Elements.Count - 2)
            {
                return;
            }
            Swap(index, index + 1);
            Update();
        }

        private void Save_OnClick(object sender, RoutedEventArgs e)
        {
            // Persisting the stack is left to the handler of "applyOperationStack".
            PluginManager.SendEvent(new AppEvent("applyOperationStack", Settings));
        }
    }
}
