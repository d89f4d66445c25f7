/*
 * Removes an item from its parent when constructed, by calling Redo, and can put it back at the
 * saved index. Each step raises UndoEvent or RedoEvent with the item.
 */
using System;

namespace IPSxCore
{
	public class RemoveHierarchicalChange : Change
	{
		public delegate void RemoveEventHandler(object sender, ContainerEventArgs e);

		public event RemoveEventHandler UndoEvent;
		public event RemoveEventHandler RedoEvent;

		protected IHierarchicalData data;
		protected int index;

		public int Index => this.index;

		public RemoveHierarchicalChange(IHierarchicalData data) : base(null)
		{
			if (data == null || data.Parent == null)
				return;
			this.data = data;
			// An index of -1, meaning the item is not in the list, makes Redo a no-op. Items not
			// marked IsRemovable are moved by neither Undo nor Redo.
			this.index = data.Parent.Children.IndexOf(data);
			this.Redo();
		}

		public override void Undo()
		{
			if (this.data == null || !this.data.IsRemovable)
				return;
			if (this.index >= 0 && this.data.Parent != null && this.data.Parent.Children != null)
				this.data.Parent.Children.Insert(this.index, this.data);
			this.UndoEvent?.Invoke(this, new ContainerEventArgs(this.data));
		}

		public override void Redo()
		{
			if (this.data is not { IsRemovable: true } || this.index < 0)
				return;
			if (this.data.Parent != null && this.data.Parent.Children != null)
				this.data.Parent.Children.Remove(this.data);

			// Refactor runs after each removal when a context exists.
			Core.Context?.Refactor();

			this.RedoEvent?.Invoke(this, new ContainerEventArgs(this.data));
		}
	}
}
