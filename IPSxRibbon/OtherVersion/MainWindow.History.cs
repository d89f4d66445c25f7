using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using IPSxCore;
using RenvaVel;
using RenvaVel.Fields;
using IPSxDesigner;
using NorbeTo;
using NorbeTo.Backup;
using NorbeTo.Configuration;
using NorbeTo.Exceptions;
using NorbeTo.Properties;
using NorbeTo.Reader;
using NorbeTo.Twain;
using DraneTia.Work;
using SydaDor;
using SydaDor.Backup;
using SydaDor.Datamodel;
using SydaDor.Exceptions;
using Next;
using System.Windows.Input;
using Microsoft.Windows.Controls.Ribbon;
using System.Windows.Controls;
using WPFLocalizeExtension.Engine;

namespace IPSxRibbon
{
	public partial class MainWindow
	{
		/// <summary>
		/// Number of batches that are ready.
		/// </summary>
		public int BatchReadyCount
		{
			get { return _batchReadyCount; }
			set
			{
				if (_batchReadyCount == value) { return; }
				_batchReadyCount = value;

				OnPropertyChanged("BatchReadyCount");
			}
		}

		/// <summary>
		/// Application is configured for automatic capture.
		/// </summary>
		private static bool IsAutomaticCapture
		{
			get
			{
				var managedProject = ManagedProjectServiceFacade.ManagedProject;
				if (managedProject == null) { return false; }

				// Automatic capture depends only on the activity named "Capture", compared
				// case-insensitively.
				var activity = managedProject.Activities.FirstOrDefault(a => string.Equals(a.Name, "Capture", StringComparison.InvariantCultureIgnoreCase));
				return activity != null && activity.IsAutomatic;
			}
		}

		/// <summary>
		/// Index of item in node history that has been selected by user.
		/// </summary>
		public int BrowseHistoryIndex
		{
			get
			{
				return historyIndex;
			}
			set
			{
				// Negative indices are ignored, so browsing back from the first entry does
				// nothing. An index past the end is not checked here.
				if (value < 0) { return; }

				OpenFromHistory(value);
			}
		}

		/// <summary>
		/// Nodes that have been previously viewed.
		/// </summary>
		public IEnumerable<Node> BrowseHistory
		{
			// Collected nodes come back as null entries, so the list keeps the same positions as
			// historyIndex.
			get
			{
				foreach (var weakReference in _history)
				{
					yield return weakReference.Target as Node;
				}
			}
		}

		/// <summary>
		/// Nodes that have been previously viewed before current node.
		/// </summary>
		public IEnumerable<Node> BrowseBackHistory
		{
			get
			{
				var index = historyIndex;
				// Walks backwards from just before the current entry, nearest first, and skips
				// collected nodes.
				while (index > 0)
				{
					var node = _history[--index].Target as Node;

					if (node != null)
					{
						yield return node;
					}
				}
			}
		}

		/// <summary>
		/// Nodes that have been previously viewed after current node.
		/// </summary>
		public IEnumerable<Node> BrowseForwardHistory
		{
			get
			{
				// Walks forward from just after the current entry and skips collected nodes.
				var count = _history.Count;
				var index = historyIndex + 1;
				while (index < count)
				{
					var node = _history[index].Target as Node;

					if (node != null)
					{
						yield return node;
					}

					index++;
				}
			}
		}

		/// <summary>
		/// Clear browse history.
		/// </summary>
		private void ClearHistory()
		{
			_history.Clear();
			historyIndex = 0;

			OnHistoryChanged();
		}

		/// <summary>
		/// Add node to history.
		/// </summary>
		private void StoreInHistory(Node node)
		{
			// Moving to a new node after going back drops every forward entry. With 5 entries and
			// index 2, entries 3 and 4 are removed and the new node becomes index 3.
			var n = _history.Count - historyIndex - 1;
			if (n > 0)
			{
				_history.RemoveRange(historyIndex + 1, n);
			}

			historyIndex = _history.Count;
			// A weak reference lets history keep no node alive once it leaves the tree.
			_history.Add(new WeakReference(node));

			OnHistoryChanged();
		}

		/// <summary>
		/// Dispatcher of changes in browse history.
		/// </summary>
		private void OnHistoryChanged()
		{
			OnPropertyChanged("BrowseBackHistory");
			OnPropertyChanged("BrowseForwardHistory");
			OnPropertyChanged("BrowseHistory");
			OnPropertyChanged("BrowseHistoryIndex");
		}

		/// <summary>
		/// Open a page from history.
		/// </summary>
		private void OpenFromHistory(int index)
		{
			if (index != historyIndex)
			{
				historyIndex = index;
				OnHistoryChanged();
			}

			// The target may have been collected, in which case Goto receives null. false keeps
			// this jump out of history.
			Goto(_history[index].Target as Node, false);
		}

		/// <summary>
		/// Browse back to the last page.
		/// </summary>
		private void OnBrowseBack(object sender, ExecutedRoutedEventArgs e)
		{
			var index = BrowseHistoryIndex - 1;
			BrowseHistoryIndex = index;
		}

		/// <summary>
		/// Browse forward to the next page.
		/// </summary>
		private void OnBrowseForward(object sender, ExecutedRoutedEventArgs e)
		{
			var index = BrowseHistoryIndex + 1;
			BrowseHistoryIndex = index;
		}

		/// <summary>
		/// Moves up, inside document, if <see cref="ImageView"/> is in focus,
		/// or up in selected node, if treeview contains focus.
		/// </summary>
		private void UpCmd_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			if (ImageView.IsVisible)
			{
				var node = ImageView.Node;
				// Climbs to the enclosing page and opens that page's parent; nodes with no page
				// ancestor do nothing.
				var parent = node.Type == ItemType.Page ? node : node.GetParent(ItemType.Page);
				if (parent != null)
				{
					Goto(parent.RealParent);
				}
				return;
			}

			var selected = SelectedItem;
			// The current node is recorded before moving up, so browsing back returns to it.
			if (selected != null && selected.Type != ItemType.Undefined && selected.Type != ItemType.Field)
			{
				StoreInHistory(selected);
				Show(selected.Parent, false, true, true, true);
			}
		}

		private void GoToDesignerSettings(SettingsCollection collection, Settings settings, int index)
		{
			var definition = ((IHierarchicalData)collection).FindAncestorOfType<IndexingDefinition>();
			if (definition != null)
			{
				GoToDesignerImage(definition, index);
			}
			else
			{
				var project = Project.Current;
				if (project != null)
				{
					if (index < 0)
					{
						// A negative index means the last image.
						project.CurrentImage = project.Images.Last();
					}
					else if (index < project.Images.Count)
					{
						project.CurrentImage = project.Images[index];
					}
				}
			}

			RefreshSettings(settings, null);
		}

		private static void GoToDesignerImage(IndexingDefinition definition, int index)
		{
			if (definition == null) { return; }

			if (index < 0)
			{
				definition.CurrentImage = definition.CurrentImages.Last();
			}
			else if (index < definition.CurrentImages.Count)
			{
				definition.CurrentImage = definition.CurrentImages.ElementAt(index);
			}
		}

		private void GoToDesignerImage(Settings settings, int index)
		{
			var collection = settings.Parent as SettingsCollection;

			if (collection != null)
			{
				GoToDesignerSettings(collection, settings, index);
			}
		}

		/// <summary>
		/// Go to designer preview image.
		/// </summary>
		private void GoToDesignerImage(int index)
		{
			var item = DesignerHelper.ProjectTree.SelectedItems.First();

			// special case for some settings, since settings immediate parent are not idetifyable
			if (item is SettingsCollection && item.DisplayName.Equals(LocalizeDictionary.GetString("Operations")))
			{
				var collection = item as SettingsCollection;
				GoToDesignerSettings(collection, collection.Count > 0 ? collection.Last() : null, index);
				return;
			}

			if (item is Zone)
			{
				// Assumes a zone sits two levels below its settings; any other layout is ignored.
				var settings = ((item as Zone).Parent.Parent) as Settings;

				if (settings != null)
				{
					GoToDesignerImage(settings, index);
					return;
				}
			}
			else
			{
				if (item is Settings)
				{
					GoToDesignerImage(item as Settings, index);
					return;
				}

				var definition = item.FindAncestorOfType<IndexingDefinition>();

				if (definition == null)
				{
					var project = Project.Current;
					if (project != null)
					{
						if (index < 0)
						{
							project.CurrentImage = project.Images.Last();
						}
						else if (index < project.Images.Count)
						{
							project.CurrentImage = project.Images[index];
						}
					}
					return;
				}

				GoToDesignerImage(definition, index);

				// Throws if the definition has no current image.
				ImageViewer.Instance.Set(definition.CurrentImage.Image.Node, null, false, true);
			}
		}

		/// <summary>
		/// Returns the current designer image, match list is not supported.
		/// This index is not the current image in the Image Viewer, it is the position of that page in full image list.
		/// </summary>
		private int DesignerImageIndex
		{
			get
			{
				if (!DesignerHelper.ProjectTree.SelectedItems.Any())
				{
					return -1;
				}

				var definition = DesignerHelper.ProjectTree.SelectedItems.First().FindAncestorOfType<IndexingDefinition>();

				if (definition != null)
				{
					// Returns -1 when the current image is not in the list.
					return definition.CurrentImages.IndexOf(definition.CurrentImage);
				}

				var project = Project.Current;
				if (project == null)
				{
					return -1;
				}

				return project.Images.IndexOf(project.CurrentImage);
			}
		}

		/// <summary>
		/// Returns the last image index of a designer image, match list is not supported.
		/// This index is not the current image in the Image Viewer, it is the position of that page in full image list.
		/// </summary>
		private int DesignerLastImageIndex
		{
			get
			{
				if (!DesignerHelper.ProjectTree.SelectedItems.Any())
				{
					return -1;
				}

				var definition = DesignerHelper.ProjectTree.SelectedItems.First().FindAncestorOfType<IndexingDefinition>();

				if (definition != null)
				{
					return definition.CurrentImages.Count - 1;
				}

				if (Project.Current == null)
				{
					return -1;
				}

				return Project.Current.Images.Count - 1;
			}
		}

		/// <summary>
		/// Gets the currently selected node.
		/// </summary>
		private Node GetSelectedNode()
		{
			var node = SelectedItem;

			// Selecting an image counts as selecting its page.
			if (node != null && node.Type == ItemType.Image)
			{
				return node.RealParent;
			}

			return node;
		}

		/// <summary>
		/// Gets the currently selected node.
		/// </summary>
		private Node GetSelectedPage()
		{
			var node = GetSelectedNode();

			if (node != null && node.Type == ItemType.Page)
			{
				return node;
			}

			return null;
		}

		private void FirstPage_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			// While items are locked, CanExecute is left false, so every page command is disabled.
			if (ItemHelper.Locked) { return; }

			if (IsInDesignMode)
			{
				// DesignerLastImageIndex != 0 excludes a single-image list, where first and last
				// are the same image.
				e.CanExecute = DesignerImageIndex > 0 && DesignerLastImageIndex != 0;
				return;
			}

			var node = GetSelectedPage();
			e.CanExecute = node != null && !node.IsFirst();
		}

		private void PrevPage_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			if (ItemHelper.Locked) { return; }

			if (IsInDesignMode)
			{
				e.CanExecute = DesignerImageIndex > 0 && DesignerLastImageIndex != 0;
				return;
			}

			var node = GetSelectedPage();
			e.CanExecute = node?.GetPrev(n => n.Type == ItemType.Page) != null;
		}

		private void NextPage_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			if (ItemHelper.Locked) { return; }

			if (IsInDesignMode)
			{
				e.CanExecute = DesignerImageIndex < DesignerLastImageIndex && DesignerLastImageIndex != 0;
				return;
			}

			var node = GetSelectedPage();
			e.CanExecute = node?.GetNext(n => n.Type == ItemType.Page) != null;
		}

		private void LastPage_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			if (ItemHelper.Locked) { return; }

			if (IsInDesignMode)
			{
				e.CanExecute = DesignerImageIndex < DesignerLastImageIndex && DesignerLastImageIndex != 0;
				return;
			}

			var node = GetSelectedPage();
			e.CanExecute = node != null && !node.IsLast();
		}

		private void FirstPageCmd_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			if (IsInDesignMode)
			{
				GoToDesignerImage(0);
				return;
			}

			var node = GetSelectedPage();
			// Jumps to the first child of the page's parent, i.e. the first page of the same
			// document.
			if (node != null && node.RealParent.HasChildren())
			{
				Goto(node.RealParent.Children.First());
			}
		}

		private void LastPageCmd_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			if (IsInDesignMode)
			{
				GoToDesignerImage(-1);
				return;
			}

			var node = GetSelectedPage();
			if (node != null && node.RealParent.HasChildren())
			{
				Goto(node.RealParent.Children.Last());
			}
		}

		private void PrevPageCmd_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			if (IsInDesignMode)
			{
				// Stepping back from index 0 passes -1, which means the last image; CanExecute
				// prevents this in normal use.
				GoToDesignerImage(DesignerImageIndex - 1);
				return;
			}

			var node = GetSelectedPage();
			if (node != null)
			{
				Goto(node.GetPrev(n => n.Type == ItemType.Page));
			}
		}

		private void NextPageCmd_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			if (IsInDesignMode)
			{
				GoToDesignerImage(DesignerImageIndex + 1);
				return;
			}

			var node = GetSelectedPage();
			if (node != null)
			{
				Goto(node.GetNext(n => n.Type == ItemType.Page));
			}
		}

		/// <summary>
		/// Supports next field, advance input.
		/// </summary>
		/// <param name="predicate"></param>
		private void GotoPrevField(Func<Field, bool> predicate)
		{
			Node node = null;
			FieldsetUI fieldset = null;

			// The last visible fieldset wins both node and focus, so the order Fields0, Fields1,
			// Fields2 sets priority.
			if (Fields0.IsVisible)
			{
				node = Fields0.Node;
				if (Fields0.FocusedField != null)
				{
					fieldset = Fields0;
				}
			}

			if (Fields1.IsVisible)
			{
				node = Fields1.Node;
				if (Fields1.FocusedField != null)
				{
					fieldset = Fields1;
				}
			}

			if (Fields2.IsVisible)
			{
				node = Fields2.Node;
				if (Fields2.FocusedField != null)
				{
					fieldset = Fields2;
				}
			}

			if (fieldset == null || node == null) { return; }

			var field = fieldset.FocusedField;

			// next from current
			field = fieldset.FieldsSource.Fields.GetPrev(field, predicate);

			if (field != null)
			{
				Goto(node, field, false);
				return;
			}

			// not found here, load new page and try that
			node = node.GetPrev(n => n.HasFields(predicate));

			var source = node?.Item as ItemWithFields;

			if (source == null) { return; }

			// Entering a previous page lands on its last matching field.
			Goto(node, source.Fields.LastOrDefault(predicate));
		}

		/// <summary>
		/// Supports next field, advance input.
		/// </summary>
		/// <param name="predicate"></param>
		private void GotoNextField(Func<Field, bool> predicate)
		{
			Node node = null;
			FieldsetUI fieldset = null;
			Field firstScanField = null;

			var composits = new List<FieldsetUI>();

			if (Fields0.IsVisible)
			{
				node = Fields0.Node;

				// Overwritten by each visible fieldset, so the last visible one supplies the
				// fallback start field.
				if (Fields0.FieldsSource?.Fields != null)
				{
					firstScanField = Fields0.FieldsSource.Fields.FirstOrDefault(predicate);
				}

				if (Fields0.FocusedField != null)
				{
					fieldset = Fields0;
				}
			}

			if (Fields1.IsVisible)
			{
				node = Fields1.Node;

				if (Fields1.FieldsSource?.Fields != null)
				{
					firstScanField = Fields1.FieldsSource.Fields.FirstOrDefault(predicate);
				}

				// Only fieldsets that come after the focused one are queued, so they are searched
				// after the focused set runs out.
				if (fieldset != null)
				{
					composits.Add(Fields1);
				}

				if (Fields1.FocusedField != null)
				{
					fieldset = Fields1;
				}
			}

			if (Fields2.IsVisible)
			{
				node = Fields2.Node;

				if (Fields2.FieldsSource?.Fields != null)
				{
					firstScanField = Fields2.FieldsSource.Fields.FirstOrDefault(predicate);
				}

				if (fieldset != null)
				{
					composits.Add(Fields2);
				}

				if (Fields2.FocusedField != null)
				{
					fieldset = Fields2;
				}
			}

			if (node == null) { return; }

			if (fieldset == null)
			{
				Goto(node, firstScanField);
				return;
			}

			// next from current
			var field = fieldset.FieldsSource.Fields.GetNext(fieldset.FocusedField, predicate);

			// Falls through to the first match in each later visible fieldset before moving to
			// another page.
			while (field == null && composits.Count > 0)
			{
				fieldset = composits[0];

				composits.RemoveAt(0);

				field = fieldset.FieldsSource.Fields.FirstOrDefault(predicate);
			}

			if (field != null)
			{
				Goto(node, field, false);
				return;
			}

			// not found here, load new page and try that
			node = node.GetNext(n => n.HasFields(predicate));

			var source = node?.Item as ItemWithFields;

			if (source == null) { return; }

			Goto(node, source.Fields.FirstOrDefault(predicate));
		}

		/// <summary>
		/// Supports next field, advance input.
		/// </summary>
		/// <param name="predicate"></param>
		private void GotoCurrentOrNextField(Func<Field, bool> predicate)
		{
			Node node = null;
			FieldsetUI fieldset = null;
			Field firstScanField = null;
			var composits = new List<FieldsetUI>();

			if (Fields0.IsVisible)
			{
				node = Fields0.Node;

				if (Fields0.FieldsSource?.Fields != null)
				{
					firstScanField = Fields0.FieldsSource.Fields.FirstOrDefault(predicate);
				}

				if (Fields0.FocusedField != null)
				{
					fieldset = Fields0;
				}
			}

			if (Fields1.IsVisible)
			{
				node = Fields1.Node;

				if (Fields1.FieldsSource?.Fields != null)
				{
					firstScanField = Fields1.FieldsSource.Fields.FirstOrDefault(predicate);
				}

				if (fieldset != null)
				{
					composits.Add(Fields1);
				}

				if (Fields1.FocusedField != null)
				{
					fieldset = Fields1;
				}
			}

			if (Fields2.IsVisible)
			{
				node = Fields2.Node;

				if (Fields2.FieldsSource?.Fields != null)
				{
					firstScanField = Fields2.FieldsSource.Fields.FirstOrDefault(predicate);
				}

				if (fieldset != null)
				{
					composits.Add(Fields2);
				}

				if (Fields2.FocusedField != null)
				{
					fieldset = Fields2;
				}
			}

			if (node == null) { return; }

			if (fieldset == null)
			{
				Goto(node, firstScanField);
				return;
			}

			var field = fieldset.FocusedField;

			// A focused field is reachable only when a fieldset was found, so this branch always
			// returns and the search below never runs.
			if (field != null)
			{
				Goto(node, field, false);
				return;
			}

			// next from current
			field = fieldset.FieldsSource.Fields.GetNext(field, predicate);

			while (field == null && composits.Count > 0)
			{
				fieldset = composits[0];

				composits.RemoveAt(0);

				field = fieldset.FieldsSource.Fields.FirstOrDefault(predicate);
			}

			if (field != null)
			{
				Goto(node, field, false);
				return;
			}

			// not found here, load new page and try that
			node = node.GetNext(n => n.HasFields(predicate));

			var source = node?.Item as ItemWithFields;

			if (source == null) { return; }

			Goto(node, source.Fields.FirstOrDefault(predicate));
		}

		private void OnMoveLeft(object sender, ExecutedRoutedEventArgs e)
		{
			ImageView.MoveLeft();
		}

		private void OnMoveRight(object sender, ExecutedRoutedEventArgs e)
		{
			ImageView.MoveRight();
		}

		private void OnGotoPrevField(object sender, ExecutedRoutedEventArgs e)
		{
			GotoPrevField(f => f.IsEditable);
		}

		private void OnGotoNextField(object sender, ExecutedRoutedEventArgs e)
		{
			GotoNextField(f => f.IsEditable);
		}

		private void PrevInvalidFieldCmd_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			GotoPrevField(f => f.IsEditable && !f.IsValid);
		}

		private void NextInvalidFieldCmd_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			GotoNextField(f => f.IsEditable && !f.IsValid);
		}

		private void OnFocusChanged(object sender)
		{
			var fieldset = sender as FieldsetUI;

			if (fieldset == null) { return; }

			FieldsetController.Instance.Fieldset = fieldset;

			// don't try to change this since there has been no change since we got it from the image viewer
			if (fieldset.FocusedField == _focusedField) { return; }

			// A fieldset holding subfields but with no node borrows the node from Fields1.
			if (fieldset.Field != null && fieldset.Field.FieldCount > 0 && fieldset.Node == null)
			{
				fieldset.Node = Fields1.Node;
			}

			Goto(fieldset.Node, fieldset.FocusedField, SystemVariables.AutoSelect);
		}

		/// <summary>
		/// Show a node
		/// </summary>
		/// <param name="node"></param>
		/// <param name="store">Store this jump in history.</param>
		private void Goto(Node node, bool store = true)
		{
			if (isRefreshing) { return; }

			Show(node, true, true, store, true);
		}

		/// <summary>
		/// Show node that owns <paramref name="field"/>, highlight field in image view and focus field control.
		/// </summary>
		/// <param name="node"></param>
		/// <param name="field"></param>
		/// <param name="refresh"></param>
		private void Goto(Node node, Field field, bool refresh = true)
		{
			if (node == null || field == null) { return; }

			var page = node;
			// Descends through first children to find a page; if none is found, page becomes null
			// and the node itself is shown.
			while (page.Type != ItemType.Page && page.HasChildren())
			{
				page = page.Children[0];
			}

			if (page.Type != ItemType.Page)
			{
				page = null;
			}

			// A negative page index means the field is tied to no page.
			var index = field.GetPageIndex();

			// Field is not within supplied node, try to select better node
			if (page != null)
			{
				// page node is empty, select current page, may not be limited enough, but we should focus on page anyway
				if (index < 0 && SelectedItem.Type == ItemType.Page)
				{
					page = SelectedItem;
				}
				
				// select from page fields
				if (index >= 0 && index < page.RealParent.Children.Count)
				{
					page = page.RealParent.Children[index];
				}

				// Whenever a page was found it is always shown again, whatever the caller passed.
				refresh = true;
			}

			if (refresh)
			{
				Goto(page ?? node);
			}

			// update field
			Fields0.FocusField(field);
			Fields1.FocusField(field);
			Fields2.FocusField(field);

			_focusedField = field;

			// update imageviewer
			ImageView.Highlight(field, Project.Current != null && Project.Current.AutoZoom, true);
		}

		/// <summary>
		/// Helper that finds an invalid field on a node and focuses it.
		/// </summary>
		private void FocusInvalidNodeField(Node node)
		{
			if (node == null)
			{
				return;
			}

			// When the node itself is valid, the search moves to the next invalid node.
			if (!node.IsInvalid)
			{
				node = node.GetNext(n => n.IsInvalid);
			}

			var itemWithFields = node?.Item as ItemWithFields;

			if (itemWithFields == null) { return; }

			Goto(node, itemWithFields.Fields.FirstOrDefault(f => !f.IsValid));
		}
	}
}
