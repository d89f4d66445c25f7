using System.Windows.Automation.Peers;

namespace IPSxDesigner
{
    /// <summary>UI Automation sees the canvas-drawn designer tree as a tree.</summary>
    public class TreeViewAutomationPeer : FrameworkElementAutomationPeer
    {
        public TreeViewAutomationPeer(TreeView owner) : base(owner) { }

        protected override string GetClassNameCore() => "TreeView";

        protected override AutomationControlType GetAutomationControlTypeCore() => AutomationControlType.Tree;
    }
}
