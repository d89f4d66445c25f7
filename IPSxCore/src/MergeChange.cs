/*
 * Merges a node with its next or previous sibling, and undoes this by handing children back to the
 * removed sibling and reinserting it. The constructor performs the merge. When ResetTargetOnMerge
 * is off, the sibling becomes the target and the direction flips, so the same pair is merged
 * either way. _child marks where the source's children begin inside the target, which Undo uses to
 * split them off again. For batch nodes, a batch record in Core.Context is also deleted or updated
 * unless the node is locked and checked in.
 */
using System.Linq;


namespace IPSxCore
{
	public class MergeChange : Change
	{
		public MergeChangeType Type { get; }
		public Node Target { get; }
		public Node Source { get; private set; }

		private Node _child;

		public MergeChange(Node node, MergeChangeType type = MergeChangeType.Next, string description = null) : base(description)
		{
			if (node == null || node.RealParent == null)
				return;
			if (!SystemVariables.ResetTargetOnMerge)
			{
				if (type == MergeChangeType.Next)
				{
					node = node.GetNextSibling();
					type = MergeChangeType.Prev;
				}
				else
				{
					node = node.GetPrevSibling();
					type = MergeChangeType.Next;
				}
				if (node == null || node.RealParent == null)
					return;
			}
			if (string.IsNullOrEmpty(description))
			{
				description = "Merge";
				this.Description = description;
			}
			this.Type = type;
			this.Target = node;
			this.Merge();
		}

		private static void Merge(Node node)
		{
			if (node is null || node.Type != ItemType.Batch)
				return;
			if (!node.IsLocked || !node.IsCheckedIn)
				Core.Context.DeleteBatch(node.Item.Guid);
		}

		private void MergeNext()
		{
			this.Source = this.Target.GetNextSibling();
			// For a next-merge, the source's first child is kept. Undo moves this child and every
			// later one back to the source.
			if (this.Source.HasChildren())
				this._child = this.Source.Children.First();
			Merge(this.Target.MergeWithNext());
		}

		private void MergePrev()
		{
			this.Source = this.Target.GetPrevSibling();
			// For a previous-merge, the target's own first child is kept. Undo gives every child
			// before it back to the source.
			if (this.Target.HasChildren())
				this._child = this.Target.Children.First();
			Merge(this.Target.MergeWithPrev());
		}

		private void Merge()
		{
			if (this.Type == MergeChangeType.Next)
				this.MergeNext();
			else
				this.MergePrev();
			this.Target.RealParent.Children.Remove(this.Source);
		}

		private void Undo(Node parent, int index)
		{
			parent.Children.Add(this.Source);
			// Add followed by Move places the source at index: before the target for a
			// previous-merge, right after it for a next-merge.
			parent.Children.Move(parent.Children.Count - 1, index);

			if (this.Source.Type != ItemType.Batch)
				return;
			if (!this.Source.IsLocked || !this.Source.IsCheckedIn)
				Core.Context.UpdateBatch(this.Source.Item.Guid, this.Source.Name, this.Source.HasPages());
		}

		private void UndoNext()
		{
			var parent = this.Target.RealParent;
			if (this.Target.HasChildren() && this._child != null)
			{
				var index = this.Target.Children.IndexOf(this._child);
				while (this.Target.Children.Count > index)
					this.Source.Add(this.Target.Children[index]);
			}
			this.Undo(parent, parent.Children.IndexOf(this.Target) + 1);
		}

		private void UndoPrev()
		{
			var parent = this.Target.RealParent;
			if (this.Target.HasChildren() && this._child != null)
			{
				var index = this.Target.Children.IndexOf(this._child);
				var children = this.Target.Children.ToArray();
				for (var i = 0; i < index; i++)
					this.Source.Add(children[i]);
			}
			this.Undo(parent, parent.Children.IndexOf(this.Target));
		}

		public override void Undo()
		{
			if (this.Type == MergeChangeType.Next)
				this.UndoNext();
			else
				this.UndoPrev();
		}

		public override void Redo()
		{
			this.Merge();
		}
	}
}
