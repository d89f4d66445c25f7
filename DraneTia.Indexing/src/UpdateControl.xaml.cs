/*
 * Builds the editor for an update step. It fills in an empty condition and an empty string
 * expression when they are missing, binds the settings, and shows only the fields that the chosen
 * action uses.
 */
using System.Windows.Controls;

// ReSharper disable once BadNamespaceBrackets
namespace DraneTia
{
    public partial class UpdateControl : UserControl
    {
        public UpdateControl(UpdateSettings settings)
        {
            if (settings.Condition == null)
            {
                settings.Condition = new IPSxCore.Expression.BooleanExpression();
            }

            if (settings.Expression == null)
            {
                settings.Expression = new IPSxCore.Expression.StringExpression();
            }

            DataContext = settings;

            InitializeComponent();

            if (settings != null)
            {
                Condition.Expression = settings.Condition;
            }

            if (settings != null)
            {
                Expression.Expression = settings.Expression;
            }

            // For BatchNaming or DocumentNaming the expression field shows and the type field
            // hides; every other action shows the type field instead, and only DocumentSeparation
            // also shows the counter.
            RenvaVel.Helper.SetVisibility(settings.Action == UpdateAction.BatchNaming || settings.Action == UpdateAction.DocumentNaming, lblExpression, Expression);
            RenvaVel.Helper.SetVisibility(settings.Action != UpdateAction.BatchNaming && settings.Action != UpdateAction.DocumentNaming, lblType, ctlType);
            RenvaVel.Helper.SetVisibility(settings.Action == UpdateAction.DocumentSeparation, lblCounter, ctlCounter);
        }
    }
}
