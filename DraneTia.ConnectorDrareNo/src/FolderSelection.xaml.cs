/*
 * Provides a wizard page, also usable as a standalone dialog, for picking a folder or database in
 * the connected repository through a lazily loaded tree. Initialize connects if needed and copies
 * credentials into the config. It then builds either a flat list of databases or a root item
 * expanded along the saved Folder path. Expanding a TreeViewItemModel swaps its placeholder child
 * for items fetched from settings.Config. Validate walks the selected item up through Parent to
 * rebuild the folder path and id, and for some targets the database or object type, in the
 * settings. Icons live in one static dictionary that all tree items share.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using RenvaVel;
using SydaDor;
using WPFLocalizeExtension.Engine;
using Node = DrareNo.Node;

namespace DraneTia
{
	public partial class FolderSelection : WizardPageControl
	{
		/// <summary>
		/// Null when the parameterless constructor is used; CanNext, CanFinish and IsValid then
		/// return false.
		/// </summary>
		private readonly ConnectorDrareNoSettings _settings;

		public override string GetDescription()
		{
			return LocalizeDictionary.GetString("SelectFolder");
		}

		/// <summary>
		/// When true, Initialize lists the databases as top-level items instead of a folder tree.
		/// </summary>
		public bool ShowDatabases { get; set; }
		/// <summary>
		/// Initialize clears this for Evernote and FTP, which then show the root's children at top
		/// level.
		/// </summary>
		public bool ShowRoot { get; set; } = true;
		/// <summary>
		/// Follows the tree selection; Validate, CanFinish and IsValid read it.
		/// </summary>
		public TreeViewItemModel Node { get; set; }

		public ObservableCollection<TreeViewItemModel> Nodes { get; set; }

		public FolderSelection()
		{
			Nodes = new ObservableCollection<TreeViewItemModel>();
			DataContext = this;
			InitializeComponent();

			// Icons is static, so a key is added only if absent; the first page instance fills it
			// and later ones skip existing keys.
			var root16x16 = FindResource("Root16x16") as BitmapImage;
			if (root16x16 != null && !TreeViewItemModel.Icons.ContainsKey("Root"))
				TreeViewItemModel.Icons.Add("Root", root16x16);
			var folderOpened16x16 = FindResource("FolderOpened16x16") as BitmapImage;
			if (folderOpened16x16 != null && !TreeViewItemModel.Icons.ContainsKey("Opened"))
				TreeViewItemModel.Icons.Add("Opened", folderOpened16x16);
			var folderClosed16x16 = FindResource("FolderClosed16x16") as BitmapImage;
			if (folderClosed16x16 != null && !TreeViewItemModel.Icons.ContainsKey("Closed"))
				TreeViewItemModel.Icons.Add("Closed", folderClosed16x16);

			ctlNodes.ItemsSource = Nodes;
		}

		public FolderSelection(ConnectorDrareNoSettings settings)
			: this()
		{
			_settings = settings;
		}

		/// <summary>
		/// Marks the item selected and expanded, which loads its children, then recurses into the
		/// child named by the text before the first "/". For "A/B" it looks for "A" with "B" left
		/// over; once no slash remains, that whole text is the name searched at each further level
		/// until no child matches.
		/// </summary>
		private void Select(TreeViewItemModel parent, string path)
		{
			parent.IsSelected = true;
			parent.IsExpanded = true;

			string name = path;
			var index = name.IndexOf("/", StringComparison.Ordinal);
			if (index > -1)
			{
				name = name.Substring(0, index);
				path = path.Substring(index + 1);
			}

			// Items built with hasChildren false have no Children.
			if (parent.Children == null)
				return;
			foreach (TreeViewItemModel child in parent.Children)
			{
				if (child.Name == name)
				{
					Select(child, path);
					break;
				}
			}
		}

		public void Initialize(DrareNo.Api.Config config)
		{
			// If the connection still fails, Nodes is cleared below and the tree stays empty.
			if (!_settings.Connected)
				_settings.Connect(false);

			if (config == null)
				config = _settings.Config;

			// Credentials, plus the database id when one is set, go into the config before any
			// node query.
			_settings.SetConfigParameter("username", _settings.Username);
			_settings.SetConfigParameter("password", _settings.Password);
			if (_settings.Database != null)
				_settings.SetConfigParameter("database", _settings.Database.Id);

			if (_settings.Target.Equals("DrareNo.Evernote.dll", StringComparison.InvariantCultureIgnoreCase))
				ShowRoot = false;
			if (_settings.Target.Equals("DrareNo.FTP.dll", StringComparison.InvariantCultureIgnoreCase))
				ShowRoot = false;

			Nodes.Clear();
			if (!_settings.Connected) return;

			TreeViewItemModel item;
			// Database mode adds one top-level item per database, each typed "database", and
			// selects no path.
			if (ShowDatabases && _settings != null)
			{
				foreach (Database database in _settings.Databases)
				{
					var node = new Node { Id = database.Id, Name = database.Name, Type = "database" };
					item = new TreeViewItemModel(node, null, _settings) { DisplayName = node.Name };
					Nodes.Add(item);
				}
				return;
			}

			// The root has an empty id and name; its label falls back to "<root>" when no database
			// name is set.
			item = new TreeViewItemModel(new Node { Id = "", Name = "", Type = "root" }, null, _settings) { DisplayName = !string.IsNullOrEmpty(_settings.Database?.Name) ? _settings.Database.Name : "<root>" };
			string path = _settings.Folder;
			// The leading slash is stripped so the first segment matches a child name: "/Docs/Sub"
			// becomes "Docs/Sub".
			if (path.StartsWith("/"))
				path = path.Substring(1);
			Select(item, path);
			if (ShowRoot)
			{
				Nodes.Add(item);
			}
			else
			{
				// Expanding loads the root's children before they are copied into Nodes; they keep
				// the root as Parent, so Validate still walks through it.
				item.IsExpanded = true;
				foreach (TreeViewItemModel child in item.Children)
				{
					Nodes.Add(child);
				}
			}
		}

		private void ctlNodes_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
		{
			Node = ctlNodes.SelectedItem as TreeViewItemModel;
		}

		public override bool Load(Dispatcher dispatcher, out string error)
		{
			error = null;
			// Initialize changes the bound collection, so it runs on this control's own
			// dispatcher; the dispatcher argument is not used.
			if (!Dispatcher.CheckAccess())
				Dispatcher.Invoke(() => Initialize(_settings.Config));
			else
				Initialize(_settings.Config);
			// The page loads successfully only if a connection exists.
			return _settings.Connected;
		}

		public override bool CanNext()
		{
			if (_settings == null)
				return false;

			// These targets (compared ignoring case) get no Next step after choosing a folder.
			if (_settings.Target.Equals("DrareNo.box.dll", StringComparison.InvariantCultureIgnoreCase) ||
			    _settings.Target.Equals("DrareNo.dropbox.dll", StringComparison.InvariantCultureIgnoreCase) ||
			    _settings.Target.Equals("DrareNo.evernote.dll", StringComparison.InvariantCultureIgnoreCase) ||
			    _settings.Target.Equals("DrareNo.skydrive.dll", StringComparison.InvariantCultureIgnoreCase) ||
			    _settings.Target.Equals("DrareNo.googledocs.dll", StringComparison.InvariantCultureIgnoreCase) ||
			    _settings.Target.Equals("DrareNo.lanvalio.dll", StringComparison.InvariantCultureIgnoreCase))
				return false;

			return true;
		}

		public override bool CanFinish()
		{
			if (_settings == null)
				return false;

			// Only Evernote needs a selection to finish; other targets may finish with none, which
			// Validate turns into an empty folder and id.
			if (_settings.Target.Equals("DrareNo.evernote.dll", StringComparison.InvariantCultureIgnoreCase))
				return Node != null;

			return true;
		}

		public override bool IsValid()
		{
			if (_settings == null)
				return false;

			if (_settings.Target.Equals("DrareNo.evernote.dll", StringComparison.InvariantCultureIgnoreCase))
				return Node != null;

			return true;
		}

		public override bool Validate()
		{
			if (_settings != null)
			{
				// Prepends each ancestor's Name while walking up. Selecting "Sub" under "Docs"
				// under the root with empty name gives "Sub", then "Docs/Sub", then "/Docs/Sub"
				// for most targets.
				string id = Node != null ? Node.Id : "";
				string path = "";
				TreeViewItemModel parent = Node;
				while (parent != null)
				{
					if (parent.Node != null && parent.Node.Type == "database")
						_settings.Database = new Database(parent.Node.Id, parent.Node.Name);
					else
					{
						if (_settings.Target.Equals("DrareNo.FTP.dll", StringComparison.InvariantCultureIgnoreCase) ||
						    _settings.Target.Equals("DrareNo.FileNet.dll", StringComparison.InvariantCultureIgnoreCase))
						{
							// For FTP and FileNet, empty names are skipped, so the same selection
							// yields "Docs/Sub"; a name already ending in "/" gets no extra
							// separator.
							if (!string.IsNullOrEmpty(parent.Name))
								path = parent.Name + ((string.IsNullOrEmpty(path) || parent.Name.EndsWith("/")) ? "" : "/") + path;
						}
						else path = parent.Name + (string.IsNullOrEmpty(path) ? "" : "/") + path;
					}
					parent = parent.Parent;
				}
				_settings.Folder = path;
				_settings.FolderId = id;
				if (_settings.Target.Equals("DrareNo.LanvaLio.dll", StringComparison.InvariantCultureIgnoreCase))
					_settings.ObjectType = new ObjectType(":sib:" + id, ":sib:" + id);
			}
			return true;
		}

		public override void BeginEdit()
		{
			// nothing
		}

		public override void EndEdit()
		{
			// Ending the edit commits the current selection into the settings.
			Validate();
		}

		public override void CancelEdit()
		{
			// nothing
		}

		public static bool? ShowDialog(ConnectorDrareNoSettings settings, Window owner = null, string title = null, string description = null)
		{
			// Defaults to the application's main window and a fixed title; it connects first when
			// the settings have no config yet.
			if (owner == null)
				owner = Application.Current.MainWindow;
			if (string.IsNullOrEmpty(title))
				title = "Select a location";

			var ctl = new FolderSelection(settings);
			if (settings != null)
			{
				if (settings.Config == null)
					settings.Connect(false);
				ctl.Initialize(settings.Config);
			}

			// Shown as a fixed 400 by 400 window that cannot be resized; returns the dialog's
			// result.
			var dlg = new ContentDialog(ctl, title, ScrollBarVisibility.Auto, ScrollBarVisibility.Disabled, true, true, true, false, null, true)
			{
				Owner = owner,
				Width = 400,
				Height = 400,
				ResizeMode = ResizeMode.NoResize,
				Description = description
			};
			return dlg.ShowDialog();
		}
	}

	// Simple business object implementing INotifyPropertyChanged
	public class TreeViewItemModel : System.ComponentModel.INotifyPropertyChanged
	{
		/// <summary>
		/// Shared by every tree item; lookups use "Root", "Opened", "Closed" or a custom key plus
		/// one of those suffixes. AddIcon overwrites an existing key.
		/// </summary>
		public static Dictionary<string, BitmapImage> Icons = new Dictionary<string, BitmapImage>();

		public static void AddIcon(string name, BitmapImage icon)
		{
			if (string.IsNullOrEmpty(name) || icon == null)
				return;
			Icons[name] = icon;
		}

		private readonly TreeViewItemModel _parent;
		public TreeViewItemModel Parent => _parent;

		private readonly ConnectorDrareNoSettings _settings;

		/// <summary>
		/// Holds a Node, ObjectType or ObjectClass; the typed properties return null for the other
		/// kinds, and Id and Name return null for any other object.
		/// </summary>
		private readonly object _obj;
		public Node Node => _obj as Node;
		public DrareNo.ObjectType ObjectType => _obj as DrareNo.ObjectType;
		public DrareNo.ObjectClass ObjectClass => _obj as DrareNo.ObjectClass;

		public string Id
		{
			get
			{
				if (_obj == null)
					return null;
				if (_obj is Node)
					return Node.Id;
				if (_obj is DrareNo.ObjectType)
					return ObjectType.Id;
				if (_obj is DrareNo.ObjectClass)
					return ObjectClass.Id;
				return null;
			}
		}
		public string Name
		{
			get
			{
				if (_obj == null)
					return null;
				if (_obj is Node)
					return Node.Name;
				if (_obj is DrareNo.ObjectType)
					return ObjectType.Name;
				if (_obj is DrareNo.ObjectClass)
					return ObjectClass.Name;
				return null;
			}
		}

		private string _displayName;
		public string DisplayName
		{
			get
			{
				// An explicit display name wins; otherwise the object's Name is shown.
				if (!string.IsNullOrEmpty(_displayName))
					return _displayName;
				return Name;
			}
			set { _displayName = value; }
		}

		private readonly string _icon;
		public BitmapImage Icon
		{
			get
			{
				// Without an explicit key, an item with no parent or of type "database" uses
				// "Root", and any other item with an id uses "Opened" or "Closed" by expansion.
				// The root has an empty id, so it stays "Root".
				string name = _icon;
				if (string.IsNullOrEmpty(name))
				{
					name = _parent == null ? "Root" : null;
					if (Node != null && Node.Type == "database")
						name = "Root";
					else if (!string.IsNullOrEmpty(Id))
						name = _isExpanded ? "Opened" : "Closed";
				}

				if (string.IsNullOrEmpty(name))
					return null;

				if (!Icons.ContainsKey(name))
					name += _isExpanded ? "Opened" : "Closed";

				if (!Icons.ContainsKey(name))
					return null;

				return Icons[name];
			}
		}

		/// <summary>
		/// Used only to create the shared placeholder child.
		/// </summary>
		private TreeViewItemModel() { }

		public TreeViewItemModel(object obj, TreeViewItemModel parent, ConnectorDrareNoSettings settings, string icon = null, bool hasChildren = true)
		{
			_obj = obj;
			_parent = parent;
			_settings = settings;
			_icon = icon;

			// Leaves have no Children; any other item starts with the placeholder so the tree
			// shows an expander before loading.
			if (!hasChildren)
				return;

			Children = new ObservableCollection<TreeViewItemModel>();
			Children.Add(DummyChild);
		}

		/// <summary>
		/// One shared placeholder instance, recognised by reference in IsExpanded.
		/// </summary>
		private static readonly TreeViewItemModel DummyChild = new TreeViewItemModel();

		private bool _isExpanded;
		public bool IsExpanded
		{
			get { return _isExpanded; }
			set
			{
				if (value != _isExpanded)
				{
					_isExpanded = value;
					OnPropertyChanged("IsExpanded");
				}

				// Expanding an item also expands every ancestor, so Select opens the whole path.
				if (_isExpanded && _parent != null)
					_parent.IsExpanded = true;

				// This check runs on every set, even a collapse or an unchanged value; while the
				// placeholder is the only child it is swapped for loaded children, so each item
				// loads once.
				if (Children != null && Children.Count == 1 && Children[0] == DummyChild)
				{
					Children.Remove(DummyChild);
					LoadChildren();
				}
			}
		}

		private bool _isSelected;
		public bool IsSelected
		{
			get { return _isSelected; }
			set
			{
				if (value != _isSelected)
				{
					_isSelected = value;
					OnPropertyChanged("IsSelected");
				}
			}
		}

		private bool _isChecked;
		public bool IsChecked
		{
			get { return _isChecked; }
			set
			{
				if (value != _isChecked)
				{
					_isChecked = value;
					OnPropertyChanged("IsChecked");
				}
			}
		}

		public ObservableCollection<TreeViewItemModel> Children { get; }

		protected void LoadChildren()
		{
			if (_settings == null)
				return;

			if (_settings.Target != null && _settings.Target.Equals("DrareNo.Therefore.Dll", StringComparison.InvariantCultureIgnoreCase))
			{
				// An ObjectType item queries its own id and a Node item its node id; an
				// ObjectClass item gets no children here.
				string objectType = ObjectType?.Id;
				if (_obj is Node)
				{
					objectType = Node.Id;

					var nodes = _settings.Config.GetNodes(Node.Id);
					foreach (DrareNo.Node node in nodes)
					{
						// Child nodes get the icon key "Folder" or "Folders" by type; object types
						// are added as leaves with "Category".
						var icon = node.Type != null && node.Type.Equals("Folder", StringComparison.InvariantCultureIgnoreCase) ? "Folder" : "Folders";
						Children.Add(new TreeViewItemModel(node, this, _settings, icon));
					}
				}

				if (!string.IsNullOrEmpty(objectType))
				{
					var objects = _settings.Config.GetObjectTypes(objectType);
					foreach (DrareNo.ObjectType obj in objects)
					{
						Children.Add(new TreeViewItemModel(obj, this, _settings, "Category", false));
					}
				}
				return;
			}

			if (_obj is Node)
			{
				var nodes = _settings.Config.GetNodes(Node.Id);
				foreach (DrareNo.Node node in nodes)
				{
					// Only folder-like node types are kept; these comparisons are case-sensitive
					// except the "Folder" prefix, which ignores case.
					if (node.Type.Equals("C") || node.Type.Equals("Folder") || node.Type.Equals("Cabinet") || node.Type.Equals("Collection") || node.Type.Equals(":sib") || node.Type.StartsWith("Folder", StringComparison.InvariantCultureIgnoreCase))
						Children.Add(new TreeViewItemModel(node, this, _settings));
				}
			}
			if (_obj is DrareNo.ObjectType)
			{
				var objects = _settings.Config.GetObjectTypes(ObjectType.Id);
				foreach (DrareNo.ObjectType obj in objects)
				{
					Children.Add(new TreeViewItemModel(obj, this, _settings));
				}
			}
			if (_obj is DrareNo.ObjectClass)
			{
				var objects = _settings.Config.GetObjectClasses(ObjectClass.Id);
				foreach (DrareNo.ObjectClass obj in objects)
				{
					Children.Add(new TreeViewItemModel(obj, this, _settings));
				}
			}
		}

		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
		protected virtual void OnPropertyChanged(string propertyName)
		{
			PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
		}
	}
}
