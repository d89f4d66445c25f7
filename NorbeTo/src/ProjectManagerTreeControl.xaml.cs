/*
 * Hosts a project tree with simple selection and forwards its add, remove and selection-change
 * events to ProjectManagerHelper. It also links users, groups and activities by drag and drop. The
 * static Current field holds the most recently constructed instance, and the static drop
 * predicates hit-test against it, so they reject every drop until an instance exists. Each
 * predicate pairs a dragged type with CanDropOn, which rejects a link that already exists. OnDrop
 * then records the link through the helper, or for an activity by adding the group Id to its
 * AuthorizedGroupRefs.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using RenvaVel;
using IPSxCore;
using SydaDor;

namespace NorbeTo
{
    /// <summary>
    /// Interaction logic for ProjectManagerTreeControl.xaml
    /// </summary>
    public partial class ProjectManagerTreeControl
    {
        /// <summary>
        /// Set by every constructor, so the last instance built wins; the static drop predicates
        /// use it as their hit-test root.
        /// </summary>
        public static ProjectManagerTreeControl Current;

        public ProjectManagerTreeControl()
        {
            Current = this;
            InitializeComponent();

            Tree.SelectionMode = SelectionModalities.Simple;
            Tree.OnAddObject += Tree_OnAddObject; 
            Tree.OnRemoveObject += Tree_OnRemoveObject; 
            Tree.SelectionsChanged += Tree_SelectionChanged;
            // Registers OnDrop as this control's drop handler, so drops are handled whichever
            // predicate a target uses.
            SimpleDropHelper.SetDropCallback(this, OnDrop);
        }

        private void Tree_OnAddObject(object sender, RoutedEventContainerArgs<IHierarchicalData> e)
        {
            ProjectManagerHelper.AddElement();
        }

        private void Tree_OnRemoveObject(object sender, RoutedEventContainerArgs<IHierarchicalData> e)
        {
            ProjectManagerHelper.DeleteElement();
        }

        public static readonly DependencyProperty SelectedDataProperty =
            DependencyProperty.Register("SelectedData", typeof(IHierarchicalData), typeof(ProjectManagerTreeControl), new FrameworkPropertyMetadata(null));

        public IHierarchicalData SelectedData
        {
            get { return (IHierarchicalData)GetValue(SelectedDataProperty); }
            set { SetValue(SelectedDataProperty, value); }
        }

        private void Tree_SelectionChanged(object sender, SelectionsChangedEventArgs e)
        {
            ProjectManagerHelper.ChangeSelection(e);
        }

        /// <summary>
        /// Exposed as a delegate so a drop target can be given a predicate; this one accepts only a
        /// dragged Group that CanDropOn allows.
        /// </summary>
        public static Func<SimpleDropInfo, bool> CanDropOnUserCallback => CanDropOnUser;

        private static bool CanDropOnUser(SimpleDropInfo info)
        {
            return info.CurrentObject is Group && CanDropOn(info);
        }

        /// <summary>
        /// Accepts only a dragged User that CanDropOn allows.
        /// </summary>
        public static Func<SimpleDropInfo, bool> CanDropOnGroupCallback => CanDropOnGroup;

        private static bool CanDropOnGroup(SimpleDropInfo info)
        {
            return info.CurrentObject is User && CanDropOn(info);
        }

        /// <summary>
        /// Accepts only a dragged Group that CanDropOn allows.
        /// </summary>
        public static Func<SimpleDropInfo, bool> CanDropOnActivityCallback => CanDropOnActivity;

        private static bool CanDropOnActivity(SimpleDropInfo info)
        {
            return info.CurrentObject is Group && CanDropOn(info);
        }

        public static Func<SimpleDropInfo, bool> CanNotDropOnCallback => CanNotDropOn;

        /// <summary>
        /// Always refuses, for targets that should accept nothing.
        /// </summary>
        private static bool CanNotDropOn(SimpleDropInfo info)
        {
            return false;
        }

        /// <summary>
        /// Looks up the element under the drop position and rejects the drop when the link already
        /// exists. For example, dragging a User with Id 5 onto a Group whose Members contains 5
        /// returns false.
        /// </summary>
        private static bool CanDropOn(SimpleDropInfo info)
        {
            if (Current == null)
            {
                return false;
            }
            // Hit-tests in the coordinates of Current's drop target container, not of Current
            // itself.
            IInputElement item = SimpleDragHelper.GetDropTargetContainer(Current, null).InputHitTest(info.DropPosition);
            IHierarchicalData transferedItem = info.CurrentObject as IHierarchicalData;

            // When nothing is hit, or the hit element carries no hierarchical data, the checks are
            // skipped and the drop is allowed.
            if ((item != null) && (item is FrameworkElement))
            {
                FrameworkElement fe = (FrameworkElement) item;
                if (fe.DataContext is IHierarchicalData)
                {
                    IHierarchicalData droppedData = fe.DataContext as IHierarchicalData;
                    if (transferedItem is User && droppedData is Group)
                    {

                        if ((droppedData as Group).Members.Contains((transferedItem as User).Id))
                        {
                            return false;
                        }

                    }
                    else if (transferedItem is Group && droppedData is User)
                    {
                        if ((droppedData as User).Memberships.Contains((transferedItem as Group).Id))
                        {
                            return false;
                        }
                    }
                    else if (transferedItem is Group && droppedData is Activity)
                    {
                        if ((droppedData as Activity).AuthorizedGroupRefs.Contains((transferedItem as Group).Id))
                        {
                            return false;
                        }
                    }
                    else
                    {
                        // Any other pairing is refused, such as a User onto an Activity or a Group
                        // onto a Group.
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Returns false only for a non-hierarchical payload or a same-type target. Otherwise it
        /// returns true, even when no pairing matched and nothing changed.
        /// </summary>
        private bool OnDrop(SimpleDropInfo info)
        {
            IHierarchicalData transferedItem = info.CurrentObject as IHierarchicalData;
            if (transferedItem == null)
            {
                return false;
            }

            // Hit-tests against this control, unlike CanDropOn, which uses the drop target
            // container.
            IInputElement item = InputHitTest(info.DropPosition);
            // IsSubclassOf skips elements whose exact type is FrameworkElement, so such a hit does
            // nothing but still returns true.
            if (item != null && item.GetType().IsSubclassOf(typeof(FrameworkElement)))
            {
                FrameworkElement fe = item as FrameworkElement;
                if (fe.DataContext is IHierarchicalData)
                {
                    IHierarchicalData droppedData = fe.DataContext as IHierarchicalData;
                    // Compares concrete runtime types, so dropping an item on one of its own kind
                    // does nothing.
                    if (info.CurrentObject.GetType().Equals(droppedData.GetType()))
                    {
                        return false;
                    }

                    if (transferedItem is User && droppedData is Group)
                    {
                        ProjectManagerHelper.AddUserToGroup(droppedData as Group, transferedItem as User);
                    }
                    else if (transferedItem is Group && droppedData is User)
                    {
                        ProjectManagerHelper.AddGroupMembershipToUser(droppedData as User, transferedItem as Group);
                    }
                    else if (transferedItem is Group && droppedData is Activity)
                    {
                        Group group = (transferedItem as Group);
                        Activity activity = (droppedData as Activity);
                        // Needed because OnDrop does not call CanDropOn; without this guard a
                        // repeated drop would add the same group Id twice.
                        if (!activity.AuthorizedGroupRefs.Contains(group.Id))
                        {
                            activity.AuthorizedGroupRefs.Add(group.Id);
                        }
                    }
                }
            }

            return true;
        }
    }
}
