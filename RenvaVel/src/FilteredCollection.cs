/*
 * A ListCollectionView whose Add, Insert and Move commit changes immediately and can reorder items
 * in the underlying list while a filter hides some of them.
 */
using System;
using System.Collections;
using System.Windows.Data;

namespace RenvaVel
{
    public class FilteredCollection : ListCollectionView
    {
        public FilteredCollection(IList list) : base(list)
        {
        }

        public void Add(object item)
        {
            AddNewItem(item);
            CommitNew();
        }

        public void Insert(int newIndex, object item)
        {
            Add(item);
            Move(Count - 1, newIndex);
            CommitNew();
        }

        /// <summary>
        /// Clears Filter so InternalList holds every item, shifts newIndex by the gap between the
        /// item's view and full positions, then restores Filter. For an item at view index 2 and
        /// full index 5, newIndex grows by 3; an item not found is placed at 0.
        /// </summary>
        public void Move(int oldIndex, int newIndex)
        {
            if (oldIndex > Count) return;
            var p = Filter;
            var itemRemoved = InternalItemAt(oldIndex);
            Filter = null;
            if (InternalList.IndexOf(itemRemoved) >= 0)
                newIndex -= oldIndex - InternalList.IndexOf(itemRemoved);
            else
                newIndex = 0;
            InternalList.Remove(itemRemoved);
            InternalList.Insert(newIndex, itemRemoved);
            Filter = p;
        }
    }

}
