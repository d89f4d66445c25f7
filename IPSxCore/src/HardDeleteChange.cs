/*
 * Makes node deletion undoable by taking nodes out of their parent's children and marking them
 * deleted, then reinserting them on undo. When the node's parent yields images for the node's
 * side, the change works on that parent and those images instead of the node itself. Deleting
 * fires before each removal and Restored after each reinsertion. OnDelete removes files on disk
 * under deleted nodes, and Dispose unloads the node and deletes it for good if it is still marked
 * deleted.
 */
using System;
using System.Collections.Generic;
using System.Linq;



namespace IPSxCore
{
	public class ContainerEventArgs : EventArgs
	{
		public object Item { get; }

		public ContainerEventArgs(object item)
		{
			this.Item = item;
		}
	}

	public class HardDeleteChange : Change, IDisposable
	{
		public delegate void DeleteAndRestoredEventHandler(object sender, ContainerEventArgs e);

		public event DeleteAndRestoredEventHandler Restored;
		public event DeleteAndRestoredEventHandler Deleting;

		private Node _node;
		private readonly int _index;
		private readonly int _nodeIndex;
		private List<Node> _images;
		public Node Output { get; set; }

		public HardDeleteChange(Node node, DeleteAndRestoredEventHandler deleting = null) : base(null)
		{
			if (deleting != null)
				this.Deleting += deleting;
			if (node == null)
				return;

			_node = node;
			this.Description = node.Name;
			if (node.RealParent == null)
				return;
			// _index keeps the original node's position and is the insert index for every image.
			// _nodeIndex is replaced below when the parent takes over.
			_index = _nodeIndex = node.Index;
			_images = node.RealParent.Enumerate(node.Side).ToList();
			if (_images.Count > 0)
			{
				_node = node.RealParent;
				_nodeIndex = _node.Index;
			}
		}

		public void Dispose()
		{
			if (_node == null)
				return;

			_node.Detatch();
			_node.UnloadItem(UnloadLevel.Level2, true);
			_node.CleanUpChildren(false, false);

			(_node.Item as ItemWithFields)?.ResetKind();

			if (_node.IsDeleted)
				_node.Delete(true);

			_node = null;
		}

		public override void Undo()
		{
			if (_node?.RealParent == null)
				return;

			if (_images != null)
				for (var i = _images.Count - 1; i >= 0; i--)
					Restore(_images[i]);

			Restore(_node);
		}

		public override void Redo()
		{
			if (_node?.RealParent == null)
				return;

			if (_images != null)
				foreach (var image in _images)
					Delete(image);

			Delete(_node);

			if (Output != null && Output.Type != ItemType.None)
				NodeSelection.Add(Output, false);
		}

		private void Restore(Node node)
		{
			// A node already back in the list is skipped, so a repeated Undo adds no duplicate.
			if (node.RealParent?.Children == null || node.RealParent.Children.Contains(node))
				return;
			// Each restore uses an index saved at construction.
			node.RealParent.Children.Insert(node == _node ? _nodeIndex : _index, node);
			node.IsDeleted = false;
			NodeSelection.Add(node, false);
			this.Restored?.Invoke(this, new ContainerEventArgs(node));
		}

		private void Delete(Node node)
		{
			this.Deleting?.Invoke(this, new ContainerEventArgs(node));
			node.RealParent?.Children?.Remove(node);
			node.IsDeleted = true;
		}

		public override void OnDelete()
		{
			base.OnDelete();

			if (_images != null)
			{
				foreach (var image in _images)
					HardDeleteChange.CleanChildren(image);
			}
			else if (_node is not null && !_node.IsDeleted)
				HardDeleteChange.CleanChildren(_node);
		}

		private static void CleanChildren(Node node)
		{
			// Only deleted nodes with children are cleaned, and the recursion goes depth-first
			// through all their descendants.
			if (node is not { IsDeleted: true } || !node.HasChildren())
				return;
			foreach (var child in node.Children)
			{
				var item = child.Item;
				if (item is not null)
				{
					var path = item.PathOnDisk;
					if (!string.IsNullOrEmpty(path))
					{
						FileIO.TryDelete(path);
						// Sibling files with the same base name are removed too: a path ending
						// scan.png also clears scan.jpg and scan.tif.
						FileIO.TryDelete(System.IO.Path.ChangeExtension(path, ".jpg"));
						FileIO.TryDelete(System.IO.Path.ChangeExtension(path, ".tif"));
					}
				}
				HardDeleteChange.CleanChildren(child);
				child.UnloadItem(UnloadLevel.Level2, true);
			}
		}
	}
}
