/*
 * Picks the data template for wizard pages: an ExpressionWizardPage that is not selected gets
 * DummyTemplate, and anything else, including null or a non-page item, gets Template.
 */
using System.Windows;
using System.Windows.Controls;
using RenvaVel;

namespace RenvaVel
{

    /// <summary>
    /// Selects different data template depending on the IsSelectedProperty
    /// </summary>
    public class ExpressionWizardPageTemplateSelector : DataTemplateSelector
    {
        public DataTemplate Template { get; set; }

        public DataTemplate DummyTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            ExpressionWizardPage expression = item as ExpressionWizardPage;
            // The as-cast yields null for non-page items, which then fall through to Template.
            if (expression != null && !expression.IsSelected)
            {
                return DummyTemplate;
            }
            return Template;
        }
    }

}
