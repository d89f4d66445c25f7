/*
 * Swaps an item's scanning context with a stored one and refreshes its thumbnail. A swap is its
 * own inverse, so Undo and Redo both call Toggle.
 */
using System;

namespace IPSxCore
{
	public sealed class ScanningContextChange : Change, IDisposable
	{
		public Item Item { get; private set; }

		private ScanningContext context;

		public ScanningContextChange(Item page, string description = null) : base(description)
		{
			this.Item = page;
			// Holds the pre-edit context. After each toggle it holds the context just replaced.
			this.context = this.Item.ScanningContext;
		}

		public void Dispose()
		{
			if (this.Item == null)
				return;

			this.Item = null;
		}

		public void Toggle()
		{
			if (this.Item == null)
				return;
			var temp = this.Item.ScanningContext;
			this.Item.ScanningContext = this.context;
			this.context = temp;
			this.Item.InvalidateThumbnail();
		}

		public override void Undo()
		{
			this.Toggle();
		}

		public override void Redo()
		{
			this.Toggle();
		}
	}
}
