/*
 * Keeps disk snapshots of an image so edits can be undone. The constructor saves the state before
 * the edit. Undo first snapshots the current state for redo and then loads the earlier one, and
 * Dispose deletes both snapshot files.
 */
using System;

namespace IPSxCore
{
	public sealed class ImageChange : Change, IDisposable
	{
		private readonly Image _undo;
		private Image _redo;

		public ImageChange(Image image, string description = null) : base(description)
		{
			this.Image = image;
			var node = image.Node;
			_undo = new Image(node.ImageType, node.Side) { ScanningContext = image.ScanningContext };
			image.SaveExternalCopy(_undo.PathOnDisk);
		}

		public void Dispose()
		{
			this.Image = null;
			FileIO.TryDelete(_undo.PathOnDisk);
			if (_redo != null)
				FileIO.TryDelete(_redo.PathOnDisk);
		}

		public Image Image { get; private set; }

		public override void Undo()
		{
			var node = this.Image.Node;
			// Each Undo replaces the redo snapshot, so only the latest one stays on disk.
			if (_redo != null)
				FileIO.TryDelete(_redo.PathOnDisk);
			_redo = new Image(node.ImageType, node.Side) { ScanningContext = this.Image.ScanningContext };
			this.Image.SaveExternalCopy(_redo.PathOnDisk);
			this.Update(_undo);
		}

		public override void Redo()
		{
			if (_redo == null)
				return;
			this.Update(_redo);
		}

		private void Update(Image image)
		{
			image.LoadExternal();
			this.Image.Adopt(image);
			this.Image.SaveExternal();
			this.Image.Free();
			this.Image.Update();
		}
	}
}
