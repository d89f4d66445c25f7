/*
 * Builds a text condition from three user choices: a variable taken from the current project's
 * operations, a comparison operator and, where the operator needs one, a value. The constructor
 * fills the operator list, preselects the first variable and the !IsNullOrEmpty operator, and runs
 * Refresh. Refresh shows only the inputs that the selected operator uses. Validate trims the
 * value, writes the variable's full name, the operator, Substitutions and the match-case state
 * into one expression string, and stores it on the wizard as a new BooleanExpression. If the
 * wizard has an ExpressionBase, the string is copied into it as well; CanNext always returns
 * false.
 */
#region Using Directives

using System;
using System.CodeDom.Compiler;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Threading;

using RenvaVel;
using IPSxCore;
using IPSxCore.Expression;
using DraneTia;
using SydaDor;
using WPFLocalizeExtension.Engine;
#endregion

namespace IPSxDesigner
{
    /// <summary>
    /// Interaction logic for AddIdentificationBasedOnExtractDataControl.xaml
    /// </summary>
    public partial class AddIdentificationBasedOnExtractDataControl : WizardPageControl
    {
        /// <summary>
        /// Filled lazily by the Zones getter and left null while no project is current, so a later
        /// read tries again once a project exists.
        /// </summary>
        private ObservableCollection<ExpressionItem> _zones;
        private readonly WizardControl _wizard;

        /// <summary>
        /// Built on the first successful read, with one item per variable from
        /// GetVariablesFromOperations, and never rebuilt, so variables added afterwards are not
        /// listed; returns null while no project is current.
        /// </summary>
        public ObservableCollection<ExpressionItem> Zones
        {
            get
            {
                if (_zones == null)
                {
                    if (Project.Current != null)
                    {
                        _zones = new ObservableCollection<ExpressionItem>();
                        foreach (Variable zone in Project.Current.GetVariablesFromOperations())
                        {
                            _zones.Add(new ExpressionItem(zone));
                        }
                    }
                }

                return _zones;
            }
        }

        /// <summary>
        /// Value to compare against, entered by the user; Validate turns null into an empty string
        /// and strips one leading and one trailing double quote before wrapping it in quotes again.
        /// </summary>
        public string StringValue
        {
            get;
            set;
        }

        /// <summary>
        /// Used only for Contains and !Contains: a value above zero becomes an extra argument, and
        /// zero or less leaves the argument out.
        /// </summary>
        public int Substitutions
        {
            get;
            set;
        }

        public ObservableCollection<ExpressionItem> Operators
        {
            get; private set;
        }

        public AddIdentificationBasedOnExtractDataControl(WizardControl wizard)
        {
            Operators = new ObservableCollection<ExpressionItem>();
            _wizard = wizard;

            DataContext = this;

            // DataContext is assigned before InitializeComponent, so bindings created by the
            // markup resolve against this page.
            InitializeComponent();

            // Zones is null without a current project, and the check avoids dereferencing it;
            // preselecting the first variable lets IsValid pass without a click.
            if (Zones != null && Zones.Count > 0)
            {
                lstZones.SelectedIndex = 0;
            }

            // Each item pairs the code written into the expression with a localized label; Refresh
            // and Validate compare on the code, so the codes must keep exactly this spelling.
            Operators.Add(new ExpressionItem("==", LocalizeDictionary.GetString("EqualsExpr")));
            Operators.Add(new ExpressionItem("!=", LocalizeDictionary.GetString("NotEqualsExpr")));
            Operators.Add(new ExpressionItem("<", LocalizeDictionary.GetString("LessThanExpr")));
            Operators.Add(new ExpressionItem("<=", LocalizeDictionary.GetString("LessThanOrEqualsExpr")));
            Operators.Add(new ExpressionItem(">", LocalizeDictionary.GetString("GreaterThanExpr")));
            Operators.Add(new ExpressionItem(">=", LocalizeDictionary.GetString("GreaterThanOrEqualsExpr")));
            Operators.Add(new ExpressionItem("IsNullOrEmpty", LocalizeDictionary.GetString("IsNullOrEmptyExpr")));
            Operators.Add(new ExpressionItem("!IsNullOrEmpty", LocalizeDictionary.GetString("IsNotNullOrEmptyExpr")));
            Operators.Add(new ExpressionItem("Contains", LocalizeDictionary.GetString("ContainsExpr")));
            Operators.Add(new ExpressionItem("!Contains", LocalizeDictionary.GetString("NotContainsExpr")));
            Operators.Add(new ExpressionItem("Match", LocalizeDictionary.GetString("MatchingExpr")));
            Operators.Add(new ExpressionItem("!Match", LocalizeDictionary.GetString("NotMatchingExpr")));

            cbxStringOperator.ItemsSource = Operators;

            // Index 7 is the eighth entry, !IsNullOrEmpty, so the page opens on a test that needs
            // no value.
            cbxStringOperator.SelectedIndex = 7;

            // Applies the visibility rules for the preselected operator right away.
            Refresh();
        }

        /// <summary>
        /// Double-clicking a list entry calls the wizard's OnNext.
        /// </summary>
        private void listViewItem_MouseDoubleClick(object sender, RoutedEventArgs e)
        {
            if (_wizard != null)
            {
                _wizard.OnNext();
            }
        }

        private void cbxStringOperator_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Refresh();
        }

        /// <summary>
        /// With no operator selected, or with either IsNullOrEmpty form, the value label, text box
        /// and match-case box collapse; the substitution inputs appear only for Contains and
        /// !Contains.
        /// </summary>
        private void Refresh()
        {
            ExpressionItem selectedOperator = cbxStringOperator.SelectedItem as ExpressionItem;

            bool visibility = selectedOperator != null && !selectedOperator.Code.Equals("IsNullOrEmpty") && !selectedOperator.Code.Equals("!IsNullOrEmpty");
            lblStringValue.Visibility = visibility ? Visibility.Visible : Visibility.Collapsed;
            txtStringValue.Visibility = visibility ? Visibility.Visible : Visibility.Collapsed;
            cbxMatchCase.Visibility   = visibility ? Visibility.Visible : Visibility.Collapsed;

            bool visibilitySubstitution = selectedOperator != null && (selectedOperator.Code.Equals("Contains") || selectedOperator.Code.Equals("!Contains"));
            lblSubstitutions.Visibility = visibilitySubstitution ? Visibility.Visible : Visibility.Collapsed;
            nudSubstitutions.Visibility = visibilitySubstitution ? Visibility.Visible : Visibility.Collapsed;
        }

        public override bool CanNext()
        {
            return false;
        }

        /// <summary>
        /// Passes once a project is current and a variable is selected in the list.
        /// </summary>
        public override bool IsValid()
        {
            if (Project.Current == null)
            {
                return false;
            }

            return lstZones.SelectedItem != null;
        }

        /// <summary>
        /// Returns true even when no variable is selected, and in that case leaves the wizard's
        /// condition untouched.
        /// </summary>
        public override bool Validate()
        {
            if (Project.Current == null)
            {
                return false;
            }

            ExpressionItem selectedZone = lstZones.SelectedItem as ExpressionItem;

            if (selectedZone != null)
            {
                String expression = selectedZone.Variable.FullName;

                if (String.IsNullOrEmpty(StringValue))
                {
                    StringValue = "";
                }
                // Only one quote is removed from each side, so the text "abc" entered with its
                // quotes becomes abc, and the branches below quote it again.
                if (StringValue.StartsWith("\""))
                {
                    StringValue = StringValue.Substring(1);
                }
                if (StringValue.EndsWith("\""))
                {
                    StringValue = StringValue.Substring(0, StringValue.Length - 1);
                }

                // ignoreCase is the inverse of the match-case box and is written with
                // bool.ToString, which gives True or False.
                bool ignoreCase = !(cbxMatchCase.IsChecked.Value);

                ExpressionItem selectedOperator = cbxStringOperator.SelectedItem as ExpressionItem;

                // Example with variable X and value abc: Contains with Substitutions 2 and match
                // case off gives Contains(X, "abc", 2, True); with Substitutions 0 it gives
                // Contains(X, "abc", True).
                if (selectedOperator.Code.Equals("Match"))
                {
                    expression = "Match(" + expression + ", \"" + StringValue + "\")";
                }
                else if (selectedOperator.Code.Equals("!Match"))
                {
                    expression = "!Match(" + expression + ", \"" + StringValue + "\")";
                }
                else if (selectedOperator.Code.Equals("Contains") && Substitutions < 1)
                {
                    expression = "Contains(" + expression + ", \"" + StringValue + "\", " + ignoreCase.ToString() + ")";
                }
                else if (selectedOperator.Code.Equals("Contains") && Substitutions > 0)
                {
                    expression = "Contains(" + expression + ", \"" + StringValue + "\", " + Substitutions + ", " + ignoreCase.ToString() + ")";
                }
                else if (selectedOperator.Code.Equals("!Contains") && Substitutions < 1)
                {
                    expression = "!Contains(" + expression + ", \"" + StringValue + "\", " + ignoreCase.ToString() + ")";
                }
                else if (selectedOperator.Code.Equals("!Contains") && Substitutions > 0)
                {
                    expression = "!Contains(" + expression + ", \"" + StringValue + "\", " + Substitutions + ", " + ignoreCase.ToString() + ")";
                }
                else if (selectedOperator.Code.Equals("IsNullOrEmpty"))
                {
                    expression = "IsNullOrEmpty(" + expression + ")";
                }
                else if (selectedOperator.Code.Equals("!IsNullOrEmpty"))
                {
                    // Unlike the other negated forms, this one is wrapped in an extra pair of
                    // parentheses.
                    expression = "(!IsNullOrEmpty(" + expression + "))";
                }
                else
                {
                    // With match case on, and for the ordering operators, the operator code sits
                    // between the variable and the quoted value, for example X >= "10". With it
                    // off, == and != use the Equals call with ignore-case true.
                    if (cbxMatchCase.IsChecked.Value || !(selectedOperator.Code.Equals("==") || selectedOperator.Code.Equals("!=")))
                    {
                        expression = expression + " " + selectedOperator.Code + " \"" + StringValue + "\"";
                    }
                    else
                    {
                        // With match case off and the == operator, this gives Equals(X,"abc",
                        // true); with != the next step turns it into !Equals(X,"abc", true).
                        expression = "Equals(" + expression + ",\"" + StringValue + "\", true)";
                    }

                    // "!=" is produced by negating the Equals call; with match case on, the operator code already carries it.
                    if (!cbxMatchCase.IsChecked.Value && selectedOperator.Code.Equals("!="))
                    {
                        expression = "!" + expression;
                    }
                }

                // Each successful Validate replaces any earlier condition with a fresh
                // BooleanExpression.
                _wizard.Condition = new BooleanExpression();
                _wizard.Condition.Expression = expression;

                // Keeps the wizard's ExpressionBase, when present, in step with the condition just
                // built.
                if (_wizard.ExpressionBase != null)
                {
                    _wizard.ExpressionBase.Expression = _wizard.Condition.Expression;
                }
            }

            return true;
        }
    }
}
