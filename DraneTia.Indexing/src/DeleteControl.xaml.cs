/*
 * Builds the editor for a delete step. It gives the settings an empty boolean condition when none
 * exists and binds them as the data context. It then fills the condition editor with the standard
 * expression list plus five delete-related samples before showing the stored condition.
 */
using System.Collections.ObjectModel;
using System.Windows.Controls;
using RenvaVel;
using WPFLocalizeExtension.Engine;

namespace DraneTia
{
    /// <summary>
    /// Logique d'interaction pour DeleteControl.xaml
    /// </summary>
    public partial class DeleteControl : UserControl
    {
        public DeleteControl(DeleteSettings settings)
        {
            if (settings.Condition == null)
            {
                settings.Condition = new IPSxCore.Expression.BooleanExpression();
            }

            DataContext = settings;

            InitializeComponent();

            // The first two samples show a localized label; the other three show the expression
            // text itself as their label.
            var samples = new ObservableCollection<RenvaVel.ExpressionSample>();
            samples.Add(new RenvaVel.ExpressionSample(LocalizeDictionary.GetString("VariablePageIsBlank"), "Page.IsBlank"));
            samples.Add(new RenvaVel.ExpressionSample(LocalizeDictionary.GetString("VariableImageIsBlank"), "Image.IsBlank"));
            samples.Add(new RenvaVel.ExpressionSample("Image.IsBlank && Image.Rear", "Image.IsBlank && Image.Rear"));
            samples.Add(new RenvaVel.ExpressionSample("Image.IsBlank && Image.Front", "Image.IsBlank && Image.Front"));
            samples.Add(new RenvaVel.ExpressionSample("Page.Index > ?(Input.IsDuplex, 3, 2)", "Page.Index > ?(Input.IsDuplex, 3, 2)"));

            Condition.Samples = null;
            Condition.Samples = Condition.Samples.AddExpressions(false, true, true, false, false);
            // Each sample is inserted at index 0, which reverses their order: the duplex page
            // index sample ends up first and the page blank sample fifth, all ahead of the
            // standard expressions.
            foreach (var sample in samples)
            {
                Condition.Samples.Insert(0, sample);
            }

            if (settings != null)
            {
                Condition.Expression = settings.Condition;
            }
        }
    }
}
