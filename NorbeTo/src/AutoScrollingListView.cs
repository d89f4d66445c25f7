using System.Collections.Specialized;
using System.Windows.Controls;

namespace NorbeTo
{
    /// <summary>A list view that keeps the last added item in sight (the log view grows at its end).</summary>
    public class AutoScrollingListView : ListView
    {
        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            if (e.Action == NotifyCollectionChangedAction.Add && Items.Count > 0)
                ScrollIntoView(Items[Items.Count - 1]);
        }
    }
}
