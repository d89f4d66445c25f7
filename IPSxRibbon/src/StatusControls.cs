using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;
using IPSxCore;
using SydaDor;
using WPFLocalizeExtension.Engine;

namespace IPSxRibbon
{
    /// <summary>
    /// The scan speedometer: while a scan runs, the pages of the current project per minute.
    /// AutoDisplay is the project's "show the speedometer" choice.
    /// </summary>
    public class Speedometer : Border
    {
        private readonly TextBlock _text = new TextBlock { FontSize = 18, Margin = new Thickness(6) };
        private readonly DispatcherTimer _timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
        private DateTime _start;
        private int _startPages;

        public Speedometer()
        {
            Child = _text;
            Background = Brushes.WhiteSmoke;
            _timer.Tick += (s, e) => ShowSpeed();
        }

        public bool AutoDisplay { get; set; }

        public void Start()
        {
            _start = DateTime.Now;
            _startPages = CountPages();
            _text.Text = "0";
            _timer.Start();
        }

        public void Stop()
        {
            _timer.Stop();
            ShowSpeed();
        }

        private static int CountPages() => Node.Master.GetPageCount();

        private void ShowSpeed()
        {
            double minutes = (DateTime.Now - _start).TotalMinutes;
            int pages = CountPages() - _startPages;
            _text.Text = string.Format("{0:0} {1}", minutes > 0 ? pages / minutes : 0, LocalizeDictionary.GetString("PagesPerMinute"));
        }
    }

    /// <summary>Details of the node selected in the designer: name, kind and page count.</summary>
    public class NodeDetails : StackPanel
    {
        private Node _node;

        public void Set(Node node)
        {
            _node = node;
            Refresh();
        }

        public void Refresh()
        {
            Children.Clear();
            if (_node == null)
                return;
            Children.Add(new TextBlock { Text = _node.Name, FontWeight = FontWeights.Bold });
            Children.Add(new TextBlock { Text = _node.TypeName });
            Children.Add(new TextBlock { Text = string.Format("{0}: {1}", LocalizeDictionary.GetString("Pages"), _node.GetPageCount()) });
        }
    }

    /// <summary>
    /// The path bar: one button per ancestor of the node shown, from the top folder down to the
    /// node; a button selects its node.
    /// </summary>
    public class ItemPathBar : StackPanel
    {
        public ItemPathBar()
        {
            Orientation = System.Windows.Controls.Orientation.Horizontal;
        }

        public Node Node { get; private set; }

        /// <summary>The root of the window's tree (export all exports its children); set by the window.</summary>
        public Node Root { get; set; }

        public void Set(Node node)
        {
            Node = node;
            UpdateButtons();
        }

        public void UpdateButtons()
        {
            Children.Clear();
            if (Node == null)
                return;
            var path = new System.Collections.Generic.List<Node>();
            for (var n = Node; n != null && n != Node.Master; n = n.Parent)
                path.Insert(0, n);
            foreach (var n in path)
            {
                var button = new Button { Content = n.Name, Margin = new Thickness(1, 0, 1, 0), Tag = n };
                button.Click += (s, e) => NodeSelection.Add((Node)((Button)s).Tag, true);
                Children.Add(button);
                Children.Add(new TextBlock { Text = ">", Margin = new Thickness(2, 0, 2, 0) });
            }
            if (Children.Count > 0)
                Children.RemoveAt(Children.Count - 1);
        }
    }

    /// <summary>The connection light of the project server in the status bar.</summary>
    public class NetworkStatusLight : ContentControl
    {
        private readonly Ellipse _light = new Ellipse { Width = 10, Height = 10, Fill = Brushes.Gray };

        public NetworkStatusLight()
        {
            Content = _light;
        }

        public bool Connected
        {
            set => _light.Fill = value ? Brushes.Green : Brushes.Red;
        }

        public string ConnectionToolTip
        {
            set => ToolTip = value;
        }
    }

    /// <summary>The status bar's line of the last error of the managed project.</summary>
    public class ProjectErrorStatusBar : TextBlock
    {
        public ProjectErrorStatusBar()
        {
            Foreground = Brushes.Red;
        }

        public void SetManagedProjectErrorDispatcher(ManagedProjectErrorDispatcher dispatcher)
        {
            dispatcher.ManageProjectErrorChanged += (s, e) => Dispatcher.BeginInvoke(new Action(() => Text = e.Message));
        }
    }
}
