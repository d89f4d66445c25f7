using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using IPSxCore;
using IPSxCore.Expression;

namespace RenvaVel
{
    /// <summary>
    /// Edits the text of an expression. The samples list inserts a ready-made expression at the
    /// caret; the "..." button opens the expression wizard for it (Core.Wizard). A text that does
    /// not parse gets a red border with the parse error as tool tip. ExpressionChanged tells every
    /// change of the text.
    /// </summary>
    public partial class ExpressionControl : UserControl
    {
        public static readonly DependencyProperty ExpressionProperty = DependencyProperty.Register("Expression", typeof(ExpressionBase), typeof(ExpressionControl),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (o, e) => ((ExpressionControl)o).ShowExpression()));

        private ObservableCollection<ExpressionSample> _samples;
        private bool _isShowing;

        public ExpressionControl()
        {
            InitializeComponent();
        }

        public event EventHandler ExpressionChanged;

        public ExpressionBase Expression
        {
            get { return (ExpressionBase)GetValue(ExpressionProperty); }
            set { SetValue(ExpressionProperty, value); }
        }

        public ObservableCollection<ExpressionSample> Samples
        {
            get { return _samples; }
            set
            {
                _samples = value;
                cbxSamples.ItemsSource = value;
            }
        }

        /// <summary>The object the expression belongs to, handed to the wizard.</summary>
        public object WizardObject { get; set; }

        /// <summary>The field whose format or formula the expression is, handed to the wizard when no WizardObject is set.</summary>
        public FieldDescriptor FieldDescriptor { get; set; }

        private void ShowExpression()
        {
            _isShowing = true;
            txtExpression.Text = Expression?.Expression ?? string.Empty;
            _isShowing = false;
            ShowError();
        }

        private void ShowError()
        {
            var hasError = Expression != null && Expression.HasError;
            txtExpression.BorderBrush = hasError ? Brushes.Red : SystemColors.ControlDarkBrush;
            txtExpression.ToolTip = hasError ? Expression.Error : null;
        }

        private void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            if (_isShowing)
                return;
            if (Expression != null)
                Expression.Expression = txtExpression.Text;
            ShowError();
            ExpressionChanged?.Invoke(this, EventArgs.Empty);
        }

        private void OnSampleSelected(object sender, SelectionChangedEventArgs e)
        {
            var sample = cbxSamples.SelectedItem as ExpressionSample;
            if (sample == null)
                return;
            cbxSamples.SelectedItem = null;
            var start = txtExpression.SelectionStart;
            txtExpression.SelectedText = sample.Expression;
            txtExpression.CaretIndex = start + sample.Expression.Length;
            txtExpression.Focus();
        }

        private void OnWizard(object sender, RoutedEventArgs e)
        {
            if (Core.Wizard == null || Expression == null)
                return;
            var wizardObject = WizardObject ?? FieldDescriptor;
            string type;
            if (wizardObject is Settings && Expression is BooleanExpression)
                type = "SettingsCondition";
            else
                type = Expression is BooleanExpression ? "Bool" : "String";
            var result = Core.Wizard.Show(Expression, type, wizardObject) as string;
            if (result != null)
                txtExpression.Text = result;
        }
    }
}
