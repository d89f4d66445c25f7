using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using IPSxCore;

namespace RenvaVel
{
    /// <summary>
    /// A search box with its results: SearchCallback gets the text and returns what it found,
    /// NavigateCallback is called with the result the user opens (double click or Enter).
    /// </summary>
    public partial class SearchControl : UserControl
    {
        /// <summary>One result: the node found and the field whose value matched (null: the name matched).</summary>
        public class ResultContainer
        {
            public ResultContainer(Node node, object field)
            {
                Node = node;
                Field = field;
            }

            public Node Node { get; private set; }

            public object Field { get; private set; }

            public override string ToString()
            {
                var field = Field as Field;
                return field == null ? Node.DisplayName : Node.DisplayName + " - " + field.DisplayName + ": " + field.ValueAsString;
            }
        }

        public SearchControl()
        {
            InitializeComponent();
        }

        public Func<string, IEnumerable<ResultContainer>> SearchCallback { get; set; }

        public Action<ResultContainer> NavigateCallback { get; set; }

        public void ClearResults()
        {
            lstResults.ItemsSource = null;
        }

        private void Search()
        {
            if (SearchCallback == null || string.IsNullOrWhiteSpace(txtSearch.Text))
                return;
            lstResults.ItemsSource = SearchCallback(txtSearch.Text).ToList();
        }

        private void Navigate()
        {
            var result = lstResults.SelectedItem as ResultContainer;
            if (result != null)
                NavigateCallback?.Invoke(result);
        }

        private void OnSearch(object sender, RoutedEventArgs e)
        {
            Search();
        }

        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                Search();
                e.Handled = true;
            }
        }

        private void OnNavigate(object sender, MouseButtonEventArgs e)
        {
            Navigate();
        }

        private void OnResultKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                Navigate();
                e.Handled = true;
            }
        }
    }

    /// <summary>
    /// The field search of the batch tree: GetFirstField starts a search under a node (depth
    /// first, the node's name and its fields' values, ignoring case); GetNextField on the node of
    /// the last result goes on from it, and gives null at the end.
    /// </summary>
    public static class SearchExtensions
    {
        private static IEnumerator<SearchControl.ResultContainer> search;

        public static SearchControl.ResultContainer GetFirstField(this Node node, string text)
        {
            search = Find(node, text).GetEnumerator();
            return Next();
        }

        public static SearchControl.ResultContainer GetNextField(this Node node)
        {
            return Next();
        }

        private static SearchControl.ResultContainer Next()
        {
            if (search != null && search.MoveNext())
                return search.Current;
            search = null;
            return null;
        }

        private static IEnumerable<SearchControl.ResultContainer> Find(Node node, string text)
        {
            if (node == null || node.IsDeleted)
                yield break;
            if (node.DisplayName != null && node.DisplayName.IndexOf(text, StringComparison.CurrentCultureIgnoreCase) >= 0)
                yield return new SearchControl.ResultContainer(node, null);
            var fields = (node.Item as ItemWithFields)?.Fields;
            if (fields != null)
            {
                foreach (var field in fields.OfType<Field>())
                {
                    var value = field.ValueAsString;
                    if (value != null && value.IndexOf(text, StringComparison.CurrentCultureIgnoreCase) >= 0)
                        yield return new SearchControl.ResultContainer(node, field);
                }
            }
            if (node.HasChildren())
            {
                foreach (var child in node.Children.ToList())
                    foreach (var result in Find(child, text))
                        yield return result;
            }
        }
    }
}
