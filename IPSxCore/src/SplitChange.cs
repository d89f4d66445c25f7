/*
 * Splits a page's document, or a document's folder, into two at a given node. A new container with
 * a unique name is placed after the old one and receives the node and everything after it.
 * Depending on system settings, field values and folder kind are copied to the new container. Undo
 * moves all children of the new container back into the original parent and deletes it. Redo
 * splits again, creating a new container each time.
 */
using System.Linq;


namespace IPSxCore
{
	public class SplitChange : Change
	{
		protected Node originalParent;
		protected Node original;
		protected Node newParent;

		public SplitChange(Node node, string description = null) : base(description)
		{
			if (node == null || node.Parent == null)
				return;
			if (string.IsNullOrEmpty(description))
			{
				description = "Split";
				this.Description = description;
			}
			this.original = node;
			this.originalParent = node.Parent;
			this.Split();
		}

		private static void CopyFields(Node source, Node target)
		{
			Folder hostFolder = source.Item as Folder;
			Folder splitFolder = target.Item as Folder;
			// Kind is copied unless ResetTypeOnSplit is set. Field values are copied unless
			// ResetFieldsOnSplit is set, each one to the first target field with the same
			// descriptor.
			if (!SystemVariables.ResetTypeOnSplit && hostFolder != null && splitFolder != null)
				splitFolder.Kind = hostFolder.Kind;
			if (SystemVariables.ResetFieldsOnSplit)
				return;
			foreach (Field sourceField in source.GetFields())
			{
				foreach (Field targetField in target.GetFields())
				{
					if (targetField.Descriptor != sourceField.Descriptor)
						continue;
					targetField.Value = sourceField.Value;
					break;
				}
			}
		}

		private void SplitPages()
		{
			var document = this.original.GetFolder();
			var oldDocument = document.Node;
			if (!oldDocument.HasChildren())
				return;
			var newDocument = new Document(null, false).Node;
			newDocument.Rename(oldDocument.RealParent.GetUniqueName(oldDocument), true, true);
			newDocument.MoveAfter(oldDocument);
			// When the original is the old document node itself, nothing is moved and the new
			// document stays empty.
			if (oldDocument != this.original)
				newDocument.Add(oldDocument.EnumerateFrom(this.original));
			SplitChange.CopyFields(oldDocument, newDocument);
			newDocument.IsExpanded = true;
			this.newParent = newDocument;
		}

		private void SplitDocuments()
		{
			var oldFolder = this.original.Parent;
			if (!oldFolder.HasChildren())
				return;
			var newFolder = Folder.Create(Node.Master, ItemType.Folder, true).Node;
			newFolder.Rename(oldFolder.RealParent.GetUniqueName(oldFolder), true, true);
			newFolder.MoveAfter(oldFolder);
			if (oldFolder != this.original)
				newFolder.Add(oldFolder.EnumerateFrom(this.original));
			SplitChange.CopyFields(oldFolder, newFolder);
			newFolder.IsExpanded = true;
			this.newParent = newFolder;
		}

		private void Split()
		{
			if (this.original == null)
				return;
			GlobalContext.Instance.ClearVariables();
			if (this.original.Type == ItemType.Page)
				SplitPages();
			else if (this.original.Type == ItemType.Document)
				SplitDocuments();
		}

		public override void Undo()
		{
			if (this.newParent == null)
				return;
			// The loop ends only once Add has taken each child out of newParent.
			while (this.newParent.Children.Count > 0)
				this.originalParent.Add(this.newParent.Children.First());
			if (this.newParent.Item.Type == ItemType.Batch)
				if (!this.newParent.IsLocked || !this.newParent.IsCheckedIn)
					Core.Context.DeleteBatch(this.newParent.Item.Guid);
			this.newParent.Delete();
		}

		public override void Redo()
		{
			this.Split();
		}
	}
}
