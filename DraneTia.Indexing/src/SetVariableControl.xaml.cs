namespace DraneTia
{
    using System.Windows.Controls;

    using RenvaVel;

    /// <summary>
    /// Editor of the Set variable step: the variable's name and the expression giving its value.
    /// </summary>
    public partial class SetVariableControl : UserControl
    {
        public SetVariableControl(SetVariableSettings settings)
        {
            this.DataContext = settings;
            this.InitializeComponent();
            if (settings != null)
            {
                this.Expression.Expression = settings.Expression;
            }

            this.Expression.Samples = null;
            this.Expression.Samples = this.Expression.Samples.AddExpressions(false, true, true, false, false);
        }
    }
}
