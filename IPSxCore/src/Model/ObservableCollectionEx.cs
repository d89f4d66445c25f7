using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace IPSxCore
{
    /// <summary>
    /// ObservableCollection that can also be built from a list or a sequence and filled in one go.
    /// </summary>
    public class ObservableCollectionEx<T> : ObservableCollection<T>
    {
        public ObservableCollectionEx()
        {
        }

        public ObservableCollectionEx(IEnumerable<T> collection) : base(collection)
        {
        }

        public ObservableCollectionEx(List<T> list) : base(list)
        {
        }
    }

    /// <summary>
    /// ObservableCollection whose change notifications can be held back for all collections of
    /// the type at once (IsDelayed, e.g. while a whole batch is loaded); when the delay ends every
    /// collection changed in between tells its listeners to reload (Reset).
    /// </summary>
    public class ObservableCollectionEx2<T> : ObservableCollection<T>
    {
        private static bool _isDelayed;
        private static readonly List<WeakReference> _pending = new List<WeakReference>();

        public ObservableCollectionEx2()
        {
        }

        public ObservableCollectionEx2(IEnumerable<T> collection) : base(collection)
        {
        }

        public static bool IsDelayed
        {
            get => _isDelayed;
            set
            {
                if (_isDelayed == value) return;
                _isDelayed = value;
                if (value) return;
                WeakReference[] pending;
                lock (_pending)
                {
                    pending = _pending.ToArray();
                    _pending.Clear();
                }
                foreach (var reference in pending)
                    (reference.Target as ObservableCollectionEx2<T>)?.OnCollectionChanged(
                        new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (_isDelayed)
            {
                lock (_pending)
                {
                    if (!_pending.Exists(r => r.Target == this))
                        _pending.Add(new WeakReference(this));
                }
                return;
            }
            base.OnCollectionChanged(e);
        }
    }
}
