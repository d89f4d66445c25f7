/*
 * Keeps one global undo list and one redo list of Change objects, split into nested contexts by a
 * stack of base positions. Callers record changes through Add and helpers such as AddProperty,
 * AddChange and AddDelete, and recording a new change discards the redo list. Undo and Redo move
 * the newest entry between the lists and run it with IsExecuting set, so nested Add calls are
 * ignored. They then report it and raise UndoEvent or RedoEvent. When a focused text box can undo
 * or redo, its own history takes priority.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls.Primitives;
using System.Windows.Input;


using NLog;

namespace IPSxCore
{
	public static class UndoManager
	{
		/// <summary>
		/// Set to the change being recorded or executed, and cleared after a successful Undo or
		/// Redo.
		/// </summary>
		public static Change CurrentChange;

		private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

		/// <summary>
		/// Each entry is the undo-list length when a context began. Only entries at or above the
		/// top value belong to the current context.
		/// </summary>
		private static Stack<int> context = new Stack<int>(5);
		private static ObservableCollectionEx<Change> undo = new ObservableCollectionEx<Change>();
		private static ObservableCollectionEx<Change> redo = new ObservableCollectionEx<Change>();

		static UndoManager()
		{
			// The base entry 0 gives Peek a value before any NewContext.
			UndoManager.context.Push(0);
		}

		public static bool IsDisabled { get; set; }
		public static bool IsDisabledOrBusy => UndoManager.IsDisabled || UndoManager.IsExecuting;

		public static bool IsExecuting { get; private set; }

		public static event UndoEventHandler UndoEvent;
		public static event UndoEventHandler RedoEvent;

		/// <summary>
		/// Counts only the current context: 9 entries with base 7 give 2.
		/// </summary>
		public static int UndoCount => UndoManager.undo.Count - UndoManager.context.Peek();

		public static int RedoCount => UndoManager.redo.Count;

		/// <summary>
		/// Null when the current context is empty, even if older contexts hold entries.
		/// </summary>
		public static Change LastUndo => UndoManager.UndoCount != 0 ? UndoManager.undo.Last() : null;

		public static Change LastRedo => UndoManager.redo.LastOrDefault();

		private static void Delete(Change change)
		{
			if (change is IDisposable d)
				d.Dispose();
		}

		public static void CancelLast()
		{
			// Drops the newest entry only if it belongs to the current context, disposing it
			// without calling OnDelete.
			var i = UndoManager.undo.Count - 1;
			var context = UndoManager.context.Peek();
			if (i < context)
				return;
			UndoManager.Delete(UndoManager.undo[i]);
			UndoManager.undo.RemoveAt(i);
		}

		private static void Clear(ObservableCollectionEx<Change> collection)
		{
			foreach (var change in collection)
			{
				// OnDelete runs before Dispose for every discarded change.
				change.OnDelete();
				UndoManager.Delete(change);
			}
			collection.Clear();
		}

		public static void ClearImageChanges()
		{
			// Removes ImageChange entries from both lists regardless of context. i only advances
			// when nothing was removed, so the shifted next entry is checked too.
			for (var i = 0; i < UndoManager.undo.Count; )
			{
				if (UndoManager.undo[i] is ImageChange change)
				{
					change.OnDelete();
					UndoManager.undo.RemoveAt(i);
				}
				else
					i++;
			}
			for (var i = 0; i < UndoManager.redo.Count; )
			{
				if (UndoManager.redo[i] is ImageChange change)
				{
					change.OnDelete();
					UndoManager.redo.RemoveAt(i);
				}
				else
					i++;
			}
		}

		public static void Clear()
		{
			var count = UndoManager.undo.Count;
			var context = UndoManager.context.Peek();
			// Walks down from the top to the context base: count 10 and base 7 remove indices 9, 8
			// and 7.
			for (var i = count; i > context; )
			{
				UndoManager.undo[--i].OnDelete();
				UndoManager.Delete(UndoManager.undo[i]);
				UndoManager.undo.RemoveAt(i);
			}
			UndoManager.Clear(UndoManager.redo);
		}

		public static void NewContext()
		{
			// The new base hides earlier entries from UndoCount and Undo until PopContext.
			UndoManager.context.Push(UndoManager.undo.Count);
			UndoManager.Clear(UndoManager.redo);
		}

		public static void PopContext()
		{
			// Discards the context's own entries and the redo list before the previous base is
			// restored.
			UndoManager.Clear();
			UndoManager.context.Pop();
		}

		public static void CanUndo(object sender, CanExecuteRoutedEventArgs e)
		{
			var tb = Keyboard.FocusedElement as TextBoxBase;
			// && binds tighter than ||, so a focused text box that can undo enables the command
			// even while the manager is disabled or busy.
			e.CanExecute = !UndoManager.IsDisabledOrBusy && UndoManager.UndoCount != 0 || tb != null && tb.CanUndo;
		}

		public static void CanRedo(object sender, CanExecuteRoutedEventArgs e)
		{
			var tb = Keyboard.FocusedElement as TextBoxBase;
			e.CanExecute = !UndoManager.IsDisabledOrBusy && UndoManager.redo.Any() || tb != null && tb.CanRedo;
		}

		public static void Add(Change change)
		{
			if (UndoManager.IsDisabledOrBusy)
				return;
			// A change whose selected item is a frozen Settings object is not recorded.
			if (change is AddHierarchicalChange ahchange &&
				ahchange.SelectedItem is Settings s &&
				s.IsFrozen)
				return;

			// A new change starts a fresh branch, so pending redo entries are discarded.
			UndoManager.Clear(UndoManager.redo);
			UndoManager.CurrentChange = change;
			UndoManager.undo.Add(change);
		}

		public static void AddProperty(object sender, string propertyName, object value, bool isMerging = true, string description = null)
		{
			if (IsDisabledOrBusy)
				return;

			var property = sender.GetType().GetProperty(propertyName);
			// Consecutive edits to the same property of the same object collapse. When the newest
			// entry already targets that property, no new entry is added, so a run of edits shares
			// one entry.
			if (isMerging)
			{
				var lastChange = undo.LastOrDefault() as PropertyChange;
				if (lastChange != null && lastChange.IsTarget(sender, property))
					return;
			}
			Add(new PropertyChange(sender, property, value, description));
		}

		public static void AddProperty(object sender, string propertyName, string description = null)
		{
			if (UndoManager.IsDisabledOrBusy)
				return;
			UndoManager.Add(new PropertyChange(sender, sender.GetType().GetProperty(propertyName), description));
		}

		public static void AddProperty(System.Collections.IEnumerable list, string propertyName, string description = null)
		{
			if (UndoManager.IsDisabledOrBusy)
				return;
			// Created only on the first item, so an empty list records nothing. Each item's own
			// type supplies the property.
			ChangeCollection changes = null;
			foreach (var item in list)
			{
				if (changes == null)
					changes = new ChangeCollection(description);
				changes.Add(new PropertyChange(item, item.GetType().GetProperty(propertyName)));
			}
			if (changes != null)
				UndoManager.Add(changes);
		}

		public static void AddProperty(Node node, string propertyName, string description = null)
		{
			if (UndoManager.IsDisabledOrBusy)
				return;
			UndoManager.Add(new PropertyChange(node, typeof(Node).GetProperty(propertyName), description));
		}

		private static void Add(ChangeCollection changes, IEnumerable<Node> list, System.Reflection.PropertyInfo property)
		{
			foreach (var node in list)
			{
				changes.Add(new PropertyChange(node, property));
				// Recurses depth-first, so each descendant gets its own entry in the same
				// collection.
				if (node.HasChildren())
					UndoManager.Add(changes, node.Children, property);
			}
		}

		public static void AddProperty(IEnumerable<Node> list, string propertyName, string description = null)
		{
			if (UndoManager.IsDisabledOrBusy || !list.Any())
				return;
			var changes = new ChangeCollection(description);
			UndoManager.Add(changes, list, typeof(Node).GetProperty(propertyName));
			UndoManager.Add(changes);
		}

		public static void AddRescan(Item item, string description = null)
		{
			UndoManager.Add(new ScanningContextChange(item, description));
		}

		public static void AddChange(Image image, string description = null)
		{
			if (UndoManager.IsDisabledOrBusy)
				return;
			UndoManager.Add(new ImageChange(image, description));
		}

		public static void AddChange(Node node, string description = null)
		{
			if (UndoManager.IsDisabledOrBusy)
				return;
			UndoManager.Add(new NodeChange(node, description));
		}

		public static void AddChange(IEnumerable<Node> list, string description = null)
		{
			if (UndoManager.IsDisabledOrBusy || !list.Any())
				return;
			var changes = new ChangeCollection(description);
			foreach (var node in list)
				changes.Add(new NodeChange(node));
			UndoManager.Add(changes);
		}

		public static void AddDelete(IEnumerable<Node> list, string description = null)
		{
			if (UndoManager.IsDisabledOrBusy || !list.Any())
				return;
			if (string.IsNullOrEmpty(description))
				description = "Delete";
			var changes = new ChangeCollection(description);
			foreach (var node in list)
				changes.Add(new NodeDelete(node));
			// The deletion is carried out here, through Redo, before it is recorded.
			changes.Redo();
			UndoManager.Add(changes);
		}

		public static void AddUndelete(IEnumerable<Node> list, string description = null)
		{
			if (UndoManager.IsDisabledOrBusy || !list.Any())
				return;
			if (string.IsNullOrEmpty(description))
				description = "Undelete";
			var changes = new ChangeCollection(description);
			foreach (var node in list)
				changes.Add(new NodeUndelete(node));
			// Performs the undelete immediately, as AddDelete does.
			changes.Redo();
			UndoManager.Add(changes);
		}

		public static void AddReverse(Node parent, string description = null)
		{
			if (UndoManager.IsDisabledOrBusy)
				return;
			if (string.IsNullOrEmpty(description))
				description = "ReverseChildren";
			UndoManager.Add(new ReverseChildrenChange(parent, description));
		}

		public static void Add(System.Collections.ObjectModel.ObservableCollection<Node> list, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			if (UndoManager.IsDisabledOrBusy)
				return;
			ChangeCollection changes = null;
			switch (e.Action)
			{
				case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
					foreach (Node node in e.NewItems)
					{
						// Drop marks and image nodes are skipped, and removals are not recorded
						// here.
						if (node.IsDropMark || node.Type == ItemType.Image)
							continue;
						if (changes == null)
							changes = new ChangeCollection("Add nodes");
						changes.Add(new NodeChange(node));
					}
					break;

				case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
					break;

				case System.Collections.Specialized.NotifyCollectionChangedAction.Move:
					foreach (Node node in e.NewItems)
					{
						if (node.IsDropMark || node.Type == ItemType.Image)
							continue;
						if (changes == null)
							changes = new ChangeCollection("Move nodes");
						changes.Add(new NodeChange(node));
					}
					break;
			}
			if (changes != null)
				UndoManager.Add(changes);
		}

		public static Change Undo()
		{
			// A focused text box comes first: its own undo runs and null is returned.
			if (Keyboard.FocusedElement is TextBoxBase tb && tb.CanUndo)
			{
				tb.Undo();
				return null;
			}
			if (UndoManager.UndoCount == 0)
				return null;
			// Blocks Add during the operation, and is reset in finally even if the change throws.
			UndoManager.IsExecuting = true;

			Change change;
			try
			{
				var total = UndoManager.undo.Count;
				// The UndoCount check above ensures this newest entry lies above the context base.
				// It moves to redo before it runs, so it stays there even if Undo throws.
				change = UndoManager.undo.Last();
				UndoManager.undo.RemoveAt(total - 1);
				UndoManager.redo.Add(change);
				UndoManager.CurrentChange = change;
				// The two prepare hooks run in this order before Undo.
				change.OnPrepareUndo0();
				change.OnPrepareUndo();
				change.Undo();
				// A collection is reported member by member, with node data for NodeChange
				// members.
				if (change is ChangeCollection collection)
				{
					foreach (var item in collection)
					{
						if (item is NodeChange nodeChange)
							Reporting.LogData(new UndoRedoNodeData(item, ActivityId.Undo, nodeChange.Node));
						else
							Reporting.LogData(new UndoRedoData(item, ActivityId.Undo));
					}
				}
				else if (change is NodeChange node)
					Reporting.LogData(new UndoRedoNodeData(change, ActivityId.Undo, node.Node));
				else
					Reporting.LogData(new UndoRedoData(change, ActivityId.Undo));
				UndoManager.UndoEvent?.Invoke(change);
				UndoManager.CurrentChange = null;
			}
			finally
			{
				UndoManager.IsExecuting = false;
			}
			return change;
		}

		public static Change Redo()
		{
			if (Keyboard.FocusedElement is TextBoxBase tb && tb.CanRedo)
			{
				tb.Redo();
				return null;
			}
			if (!UndoManager.redo.Any())
				return null;

			UndoManager.IsExecuting = true;

			Change change;
			try
			{
				var total = UndoManager.redo.Count;
				change = UndoManager.redo.Last();
				// Moves to undo before executing. No prepare hooks run on redo.
				UndoManager.redo.RemoveAt(total - 1);
				UndoManager.undo.Add(change);
				UndoManager.CurrentChange = change;
				change.Redo();
				if (change is ChangeCollection collection)
				{
					foreach (var item in collection)
					{
						if (item is NodeChange nodeChange)
							Reporting.LogData(new UndoRedoNodeData(item, ActivityId.Redo, nodeChange.Node));
						else
							Reporting.LogData(new UndoRedoData(item, ActivityId.Redo));
					}
				}
				else if (change is NodeChange node)
					Reporting.LogData(new UndoRedoNodeData(change, ActivityId.Redo, node.Node));
				else
					Reporting.LogData(new UndoRedoData(change, ActivityId.Redo));
				UndoManager.RedoEvent?.Invoke(change);
				UndoManager.CurrentChange = null;
			}
			finally
			{
				UndoManager.IsExecuting = false;
			}
			return change;
		}
	}
}
