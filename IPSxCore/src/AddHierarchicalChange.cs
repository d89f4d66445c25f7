/*
 * Records an item that has already been inserted under its parent. Undo takes the item out again
 * and Redo puts it back at the same position, and each step raises UndoEvent or RedoEvent with the
 * item.
 */
using System;

namespace IPSxCore
{
	public class AddHierarchicalChange : Change
	{
		public delegate void AddEventHandler(object sender, ContainerEventArgs e);

		public event AddEventHandler UndoEvent;
		public event AddEventHandler RedoEvent;

		public IHierarchicalData SelectedItem { get; set; }

		protected int index = -1;
		protected IHierarchicalData data;

		public AddHierarchicalChange(IHierarchicalData data) : base(null)
		{
			if (data == null || data.Parent == null)
				return;
			this.data = data;
			// The index is read after insertion. It stays -1 when data or its parent is null,
			// which turns Redo into a no-op.
			this.index = data.Parent.Children.IndexOf(data);
		}

		public override void Undo()
		{
			if (this.data == null)
				return;
			if (this.data.Parent != null && this.data.Parent.Children != null)
				this.data.Parent.Children.Remove(this.data);
			this.UndoEvent?.Invoke(this, new ContainerEventArgs(this.data));
		}

		public override void Redo()
		{
			if (this.index < 0)
				return;
			if (this.data.Parent != null && this.data.Parent.Children != null)
				this.data.Parent.Children.Insert(this.index, this.data);
			this.RedoEvent?.Invoke(this, new ContainerEventArgs(this.data));
		}
	}
}
