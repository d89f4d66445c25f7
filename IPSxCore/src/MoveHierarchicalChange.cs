/*
 * Undoes a move of an item between parents. The constructor runs before the move and saves the
 * original parent and index. Undo records where the item ended up before putting it back, so that
 * Redo can return it there.
 */
namespace IPSxCore
{
	public class MoveHierarchicalChange : Change
	{
		protected IHierarchicalData data;
		protected IHierarchicalData originalParent;
		protected IHierarchicalData destinationParent;
		protected int originalIndex;
		protected int destinationIndex;

		public MoveHierarchicalChange(IHierarchicalData data) : base(null)
		{
			if (data == null || data.Parent == null)
				return;

			this.data = data;
			this.originalParent = data.Parent;
			this.originalIndex = this.originalParent.Children.IndexOf(data);
		}

		public override void Undo()
		{
			if (this.data is not { Parent: not null } || this.originalParent == null)
				return;

			this.destinationParent = this.data.Parent;
			this.destinationIndex = this.destinationParent.Children.IndexOf(this.data);

			// The parent is reset before the list is reordered. Remove then Insert puts the item
			// at originalIndex.
			this.data.Parent = this.originalParent;

			this.originalParent.Children.Remove(this.data);
			this.originalParent.Children.Insert(this.originalIndex, this.data);
		}

		public override void Redo()
		{
			if (this.data is not { Parent: not null } || this.originalParent == null || this.destinationIndex < 0)
				return;

			this.data.Parent = this.destinationParent;

			this.destinationParent.Children.Remove(this.data);
			this.destinationParent.Children.Insert(this.destinationIndex, this.data);
		}
	}
}
