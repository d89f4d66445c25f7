/*
 * Undoable document edits: each Change can revert or reapply itself, and ChangeCollection bundles
 * several into one step that forwards every call to its items in list order. Several subclasses
 * apply their edit inside the constructor, so creating one performs the edit and the object then
 * serves only for undo and redo. Toggle-style classes use the same call for both directions,
 * relying on the operation reversing itself. NodeChange instead records where the node was and
 * where it ended up, and needs OnPrepareUndo0 before its first Redo to know the second place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace IPSxCore {
	// document operation as a reversible change
	public abstract class Change {
		public string Description {
			get;
			protected set;
		}

		public Change(string description= null) {
			Description= description;
		}

		public virtual void OnPrepareUndo0() { }    // First to be called, allows to clean the list.
		public virtual void OnPrepareUndo() { }

		public virtual void OnPrepareRedo() { }
		/// <summary>
		/// Default cleanup when the change is dropped: it disposes the change only if the concrete
		/// subclass implements IDisposable, as NodeDelete and ChangeCollection do.
		/// </summary>
		public virtual void OnDelete() {
			var disposable= this as IDisposable;
			if (disposable== null) return;
			disposable.Dispose();
		}

		public abstract void Undo();
		public abstract void Redo();

		/// <summary>
		/// Subclasses raise these through OnUndone and OnRedone. In this file only ReorderingChange
		/// and ChangeCollection do so, so handlers attached to other changes are not called.
		/// </summary>
		public event ChangedEventHandler Undone;
		public event ChangedEventHandler Redone;

		protected virtual void OnUndone(EventArgs e) {
			if (Undone != null) Undone(this, e);
		}

		protected virtual void OnRedone(EventArgs e) {
			if (Redone != null) Redone(this, e);
		}

		/// <summary>
		/// Returns the description, which may be null when none was given; PropertyChange falls
		/// back to the property name.
		/// </summary>
		public override string ToString() {
			return Description;
		}
	}

	/// <summary>
	/// Permutes the document's children with Node.Reorder, keeping the given sequence for Redo and
	/// its inverse for Undo.
	/// </summary>
	public class ReorderingChange: Change {
		private readonly int[] _directSequence;
		private readonly int[] _revertSequence;
		private readonly Node _document;

		public ReorderingChange(Node document, int[] directSequence, bool duplex, string description= null): base(description) {
			var capacity = directSequence.Length;
			_document= document;
			_directSequence = directSequence;
			_revertSequence = new int[capacity];
			// revert[i] is the position of i in the direct sequence, e.g. {2,0,1} gives {1,2,0},
			// the inverse permutation.
			for (int i = 0; i < capacity; ++i)
				_revertSequence[i]= _directSequence.IndexOf(i);
			// Applies the reordering at construction; the Redone event fires here before any
			// handler can have subscribed.
			Redo();
		}

		public override void Undo() {
			_document.Reorder(_revertSequence);
			OnUndone(EventArgs.Empty);
		}

		public override void Redo() {
			_document.Reorder(_directSequence);
			OnRedone(EventArgs.Empty);
		}
	}

	/// <summary>
	/// A composite change, one undo step made of the listed changes, each of which receives every
	/// hook and Undo or Redo call in insertion order.
	/// </summary>
	public class ChangeCollection : Change, IEnumerable<Change>, IDisposable {

		private List<Change> _collection;

		public ChangeCollection(int capacity= 0): base() {
			_collection = new List<Change>(capacity);
		}

		public ChangeCollection(string description, int capacity= 0): base(description) {
			_collection = new List<Change>(capacity);
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
            return _collection.GetEnumerator();
        }

        public IEnumerator<Change> GetEnumerator() {
            return _collection.GetEnumerator();
        }

		public IEnumerable<Change> Collection { get { return _collection; } }

		/// <summary>
		/// Disposes only the items that implement IDisposable; the items stay in the list.
		/// </summary>
		public void Dispose() {
			foreach (var item in _collection) {
				var disposable = item as IDisposable;
				if (disposable == null) continue;
				disposable.Dispose();
			}
		}

		/// <summary>
		/// base.OnDelete disposes this collection, and with it every disposable item, before each
		/// item's own OnDelete runs; NodeDelete's second Dispose returns early because the first
		/// one cleared its Node.
		/// </summary>
		public override void OnDelete() {
			base.OnDelete();
			foreach (var item in _collection)
				item.OnDelete();
		}

		public void Add(Change change) {
			_collection.Add(change);
		}

		public void Add (IEnumerable<Change> list) {
			_collection.AddRange(list);
		}

		public override void OnPrepareUndo0() {
			foreach (var item in _collection)
				item.OnPrepareUndo0();
		}

		public override void OnPrepareUndo() {
			foreach (var item in _collection)
				item.OnPrepareUndo();
		}

		public override void OnPrepareRedo() {
			foreach (var item in _collection)
				item.OnPrepareRedo();
		}

		/// <summary>
		/// Items are undone in the same order they were added, not reversed, as in Redo. When any
		/// item is a HardDeleteChange, the node selection is cleared before any item runs.
		/// </summary>
		public override void Undo() {
			if (_collection.Any(change => change is HardDeleteChange)) NodeSelection.Clear();
			foreach (var item in _collection)
				item.Undo();
			OnUndone(EventArgs.Empty);
		}

		public override void Redo() {
			if (_collection.Any(change => change is HardDeleteChange)) NodeSelection.Clear();
			foreach (var item in _collection)
				item.Redo();
			OnRedone(EventArgs.Empty);
		}
	}

	/// <summary>
	/// Stores one property value of a target object and swaps it with the live value on each Undo
	/// or Redo.
	/// </summary>
	public class PropertyChange: Change {

		/// <summary>
		/// Captures the current value, so a Toggle made before the property changes writes the same
		/// value back.
		/// </summary>
		public PropertyChange(object target, PropertyInfo property, string description= null)
			: this(target, property, property.GetValue(target, null), description) { }

		public PropertyChange(object target, PropertyInfo property, object value, string description= null) 
		: base(description ?? property.Name){
			Target= target;
			Property= property;
			Value= value;
		}

		/// <summary>
		/// propertyName must name a public property of the target's runtime type, as found by
		/// Type.GetProperty.
		/// </summary>
		public PropertyChange(object target, string  propertyName, object value, string description = null)
			: this(target, target.GetType().GetProperty(propertyName), value, description) { }

		public object Target { get; }
		public PropertyInfo Property { get; }
		public object Value { get; set; }

		public bool IsTarget(object sender, PropertyInfo property) {
			return sender == Target && Property == property;
		}

		public bool IsTarget(object sender, string propertyName) {
			return IsTarget(sender, sender.GetType().GetProperty(propertyName));
		}

		/// <summary>
		/// Swaps the stored and live values: if the property is 5 and Value is 3, afterwards the
		/// property is 3 and Value is 5, which is why Undo and Redo can share this.
		/// </summary>
		public void Toggle() {
			var currentValue = Value;
			Value = Property.GetValue(Target, null);
			Property.SetValue(Target, currentValue, null);
		}

		public override void Undo() {
			Toggle();
		}

		public override void Redo() {
			Toggle();
		}
	}

	/// <summary>
	/// A PropertyChange that also carries the Node the target belongs to; the swapping itself is
	/// unchanged.
	/// </summary>
	public class NodePropertyChange : PropertyChange {

		public Node Node { get; }

		public NodePropertyChange(Node node, object target, PropertyInfo property, string description = null)
			: base(target, property, description) {
			Node = node;
		}

		public NodePropertyChange(Node node, object target, PropertyInfo property, object value, string description = null)
		: base(target, property, value, description) {
			Node = node;
		}

		public NodePropertyChange(Node node, object target, string propertyName, object value, string description = null)
		: base(target, propertyName, value, description) {
			Node = node;
		}
	}

	/// <summary>
	/// Moves a node between parents or positions. It records where the node was at construction
	/// and, lazily, where it sits just before the first undo.
	/// </summary>
	public class NodeChange: Change {

		public NodeChange(Node node, string description= null) : base(description) {
			// -1 marks that the redo position has not been captured yet; OnPrepareUndo0 fills it
			// in once.
			RedoLocation = -1;
			Node= node;
			UndoParent= node.RealParent;
			// A node without a parent keeps UndoLocation at 0, and Undo then removes it through
			// Set.
			if (UndoParent == null) return;
			UndoLocation= UndoParent.GetLocationOf(node);
		}

		public Node Node { get; protected set; }
		public Node UndoParent { get; protected set; }
		public Node RedoParent { get; protected set; }
		public int  UndoLocation { get; }
		public int  RedoLocation { get; private set; }

		/// <summary>
		/// Yields the Node of each NodeChange found directly in the collection; nested collections
		/// are not entered, and the instance itself is not used.
		/// </summary>
		public IEnumerable<Node> GetNodes(ChangeCollection collection) {
			foreach (var change in collection) {
				var nodeChange = change as NodeChange;
				if (nodeChange != null) yield return nodeChange.Node;
			}
		}

		/// <summary>
		/// Captures parent and position after the change, on the first call only, and the node must
		/// have a parent then. If Redo runs before this, RedoParent is still null and Set removes
		/// the node.
		/// </summary>
		public override void OnPrepareUndo0() {
			if (RedoLocation >= 0) return;
			RedoParent= Node.RealParent;
			RedoLocation= RedoParent.GetLocationOf(Node);
		}

		public override void OnPrepareUndo() {
			Node.Pending.Add(Node, false);
		}

		public override void OnPrepareRedo() {
			Node.Pending.Add(Node, false);
		}

		/// <summary>
		/// If the node has a different parent, it is inserted into the target parent; otherwise it
		/// is only moved within its current parent. A negative index leaves the node in place; no
		/// parent (a node added by the change) takes it out.
		/// </summary>
		private void Set(Node parent, int index) {
			if (parent == null) { Node.Remove(); return; }
			if (parent != null) {
				var currentParent = Node.RealParent;
				if (parent != currentParent) {
					parent.Insert(index, Node, false);
					return;
				}
			}
			if (index >= 0) Node.MoveAt(index);
		}

        public override void Undo() {
			Set(UndoParent, UndoLocation);
		}

		public override void Redo() {
			Set(RedoParent, RedoLocation);
		}
	}

	/// <summary>
	/// Deletes a node. Image nodes are only flagged as deleted together with the parent's nodes on
	/// the same side, while other nodes are detached from their parent and reinserted on undo.
	/// </summary>
	public class NodeDelete : NodeChange, IDisposable {
        private IEnumerable<Node> images;

        /// <summary>
        /// The node must have a parent here. The parent's nodes on the node's side are copied into
        /// an array, so later changes to the parent do not alter the set that is flagged.
        /// </summary>
        public NodeDelete(Node node, string description = null) : base(node, description) { images = node.RealParent.Enumerate(node.Side).ToArray(); }

		/// <summary>
		/// Dispose sets Node to null, so a second call returns early, and Undo and Redo must not
		/// run after it.
		/// </summary>
		public void Dispose() {
			if (Node == null) return;
			Node.UnloadItem(1, false);
			Node= null;
		}

		/// <summary>
		/// These are empty because this change places the node itself, so no redo position is
		/// recorded and the node is not marked pending before undo.
		/// </summary>
		public override void OnPrepareUndo0() {
		}
		public override void OnPrepareUndo() {
		}

        /// <summary>
        /// Sets the flag on every captured node and on its direct children; deeper levels are not
        /// touched.
        /// </summary>
        public void SetDeleted(bool value) { foreach (var page in images) { page.IsDeleted = value; if (page.HasChildren()) foreach (var b in page.Children) b.IsDeleted = value; } }

        public override void Undo() {
            if (Node.Type == ItemType.Image) SetDeleted(false);
            else {
                // Batch storage is updated unless the batch is both locked and checked in.
                if (Node.Type == ItemType.Batch) if (!Node.IsLocked || !Node.IsCheckedIn) Core.Context.UpdateBatch(Node.Item.Guid, Node.Name, Node.HasPages());
                var index = UndoLocation;
                // Reinserts the node at the recorded index under its old parent. With no recorded
                // parent, UndoLocation is 0, so MoveAt(0) is called instead.
                if (UndoParent != null && index >= 0) UndoParent.Insert(index, Node, false);
                else
                if (index >= 0) Node.MoveAt(index);
            }
		}

		public override void Redo() {
            if (Node.Type == ItemType.Image) SetDeleted(true);
            else {
                if (Node.Type == ItemType.Batch) if (!Node.IsLocked || !Node.IsCheckedIn) Core.Context.DeleteBatch(Node.Item.Guid);
                var parent= Node.RealParent;
                if (parent != null)
                    parent.Detatch(Node);
            }
		}
    }

	/// <summary>
	/// Reverses a soft delete. Redo clears the deleted flag on a node and its direct children and
	/// Undo sets it again, while the node is held only through a weak reference.
	/// </summary>
	public class NodeUndelete : Change {

		/// <summary>
		/// If the node has been collected, Undo and Redo do nothing.
		/// </summary>
		readonly WeakReference _node;
		/// <summary>
		/// The parent's deleted flag, saved by Redo for an image node and put back by Undo; it
		/// stays false until Redo has run.
		/// </summary>
		private bool _isPage;

		public NodeUndelete(Node node, string description= null): base(description) {
			_node= new WeakReference(node);
		}

		public override void Undo() {
			var page= _node.Target as Node;
			if (page == null) return;
			// Undo deletes the batch from storage and Redo updates it, in both cases unless the
			// batch is both locked and checked in.
			if (page.Type == ItemType.Batch) if (!page.IsLocked || !page.IsCheckedIn) Core.Context.DeleteBatch(page.Item.Guid);
			var parent= page.RealParent;
			if (page.Type == ItemType.Image) parent.IsDeleted = _isPage; 
			Process(page, true);
		}

		public override void Redo() {
			var page = _node.Target as Node;
			if (page == null) return;
			if (page.Type == ItemType.Image) {
				var parent = page.RealParent;
				_isPage = parent.IsDeleted;
				parent.IsDeleted = false;
			}
			if (page.Type == ItemType.Batch) if (!page.IsLocked || !page.IsCheckedIn) Core.Context.UpdateBatch(page.Item.Guid, page.Name, page.HasPages());
			Process(page, false);
		}

		private static void Process(Node node, bool deleted) {
			node.IsDeleted = deleted;
			if (!node.HasChildren()) return;
			foreach (var child in node.Children) child.IsDeleted = deleted;
		}
	}

	/// <summary>
	/// Reverses the parent's children at construction. Reversing twice restores the order, so Undo
	/// and Redo both simply reverse again.
	/// </summary>
	public class ReverseChildrenChange : Change {

		readonly Node _parent;

		public ReverseChildrenChange(Node parent, string description= null) : base(description) {
			_parent = parent;
			Toggle();
		}

		public void Toggle() {
			_parent.ReverseChildren();
		}

		public override void Undo() {
			Toggle();
		}

		public override void Redo() {
			Toggle();
		}
	}

	/// <summary>
	/// Swaps the given nodes at construction, replacing image nodes by their parent so the swap
	/// acts on pages. Undo relies on Node.Swap with the same list undoing itself.
	/// </summary>
	public class SwapChange: Change {
		protected List<Node> Nodes;

		public SwapChange(List<Node> nodes, string description = null) : base(description) {
			Nodes= new List<Node>();
			foreach (var node in nodes)
				Nodes.Add((node.Type == ItemType.Image) ? node.RealParent : node);
            Toggle();
		}

		public void Toggle() {
			Node.Swap(Nodes);
		}

		public override void Undo() {
			Toggle();
		}

		public override void Redo() {
			Toggle();
		}
	}

	/// <summary>
	/// Same pattern as SwapChange, with image nodes mapped to their parent, but through
	/// Node.SwapPages.
	/// </summary>
	public class SwapPagesChange: Change {
		protected List<Node> Nodes;

		public SwapPagesChange(List<Node> nodes, string description = null) : base(description) {
			Nodes= new List<Node>();
			foreach (var node in nodes)
				Nodes.Add((node.Type == ItemType.Image)? node.RealParent : node);
            Toggle();
		}

		public void Toggle() {
			Node.SwapPages(Nodes);
		}

		public override void Undo() {
			Toggle();
		}

		public override void Redo() {
			Toggle();
		}
	}

	/// <summary>
	/// Same pattern as SwapChange, with image nodes mapped to their parent, but through
	/// Node.SwapSides.
	/// </summary>
	public class SwapSidesChange: Change {
		protected List<Node> Nodes;

		public SwapSidesChange(List<Node> nodes, string description = null) : base(description) {
			Nodes= new List<Node>();
			foreach (var node in nodes)
				Nodes.Add((node.Type == ItemType.Image) ? node.RealParent : node);
            Toggle();
		}

		public void Toggle() {
			Node.SwapSides(Nodes);
		}

		public override void Undo() {
			Toggle();
		}

		public override void Redo() {
			Toggle();
		}
	}

	/// <summary>
	/// Keeps the caller's list itself, not a copy, and calls Node.Sort on it at construction and
	/// for Undo and Redo alike. A list the caller changes later therefore changes what is undone.
	/// </summary>
	public class SortChange: Change {
		protected List<Node> Nodes;

		public SortChange(List<Node> nodes, string description = null) : base(description) {
			Nodes= nodes;
			Toggle();
		}

		public void Toggle() {
			Node.Sort(Nodes);
		}

		public override void Undo() {
			Toggle();
		}

		public override void Redo() {
			Toggle();
		}
	}

	/// <summary>
	/// Attaches the pages at construction; Undo detaches them and Redo attaches them again, unlike
	/// the toggle classes above.
	/// </summary>
	public class AttachChange: Change {
		protected List<Node> Nodes;

		public AttachChange(List<Node> nodes, string description = null) : base(description) {
			Nodes= nodes;
			Toggle();
		}

		void Toggle() {
			Node.AttachPages(Nodes);
		}

		public override void Undo() {
			Node.DetachPages(Nodes);
		}

		public override void Redo() {
			Node.AttachPages(Nodes);
		}
	}

	/// <summary>
	/// Mirror of AttachChange: it detaches at construction and on Redo, and attaches on Undo.
	/// </summary>
	public class DetachChange: Change {
		protected List<Node> Nodes;

		public DetachChange(List<Node> nodes, string description = null) : base(description) {
			Nodes= nodes;
			Toggle();
		}

		void Toggle() {
			Node.DetachPages(Nodes);
		}

		public override void Undo() {
			Node.AttachPages(Nodes);
		}

		public override void Redo() {
			Node.DetachPages(Nodes);
		}
	}
}
