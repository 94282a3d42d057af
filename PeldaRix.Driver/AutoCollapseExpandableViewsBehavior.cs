/*
 * Makes a layout's ExpandableView children act as an accordion, so expanding one collapses every
 * other ExpandableView child. The behaviour hooks each ExpandableView as it is added to the layout
 * and unhooks it when it is removed. On detaching, it unhooks all that remain.
 */
using System.Linq;

using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace PeldaRix.Driver
{
    public class AutoCollapseExpandableViewsBehavior : BehaviorBase<Layout<View>>
    {
        protected override void OnAttachedTo(Layout<View> bindable)
        {
            base.OnAttachedTo(bindable);

            // Child add and remove events keep the StatusChanged subscriptions in step with the
            // layout's contents.
            bindable.ChildAdded += Bindable_ChildAdded;
            bindable.ChildRemoved += Bindable_ChildRemoved;
        }

        private void Bindable_ChildAdded(object sender, ElementEventArgs e)
        {
            if (e.Element is ExpandableView expandableView)
            {
                expandableView.StatusChanged += ExpandableView_StatusChanged;
            }
        }

        private void Bindable_ChildRemoved(object sender, ElementEventArgs e)
        {
            if (e.Element is ExpandableView expandableView)
            {
                expandableView.StatusChanged -= ExpandableView_StatusChanged;
            }
        }

        private void ExpandableView_StatusChanged(object sender, StatusChangedEventArgs e)
        {
            // Only an expansion triggers work. Example: with A, B and C, and A open, expanding B
            // sets IsExpanded false on A and C, leaving B the only one open.
            if (e.Status == ExpandStatus.Expanded)
            {
                AssociatedObject
                    .Children
                    .Where(child => child is ExpandableView closedExpandableView && closedExpandableView != sender)?
                    .Cast<ExpandableView>()
                    .ForEach(expandableView => expandableView.IsExpanded = false);
            }
        }

        protected override void OnDetachingFrom(Layout<View> bindable)
        {
            base.OnDetachingFrom(bindable);
            bindable.ChildAdded -= Bindable_ChildAdded;
            bindable.ChildRemoved -= Bindable_ChildRemoved;

            // Unhooks every ExpandableView still in the layout, since ChildRemoved will no longer
            // reach this behaviour for them.
            bindable
                .Children
                .Where(child => child is ExpandableView)?
                .Cast<ExpandableView>()
                .ForEach(expandableView => expandableView.StatusChanged -= ExpandableView_StatusChanged);
        }
    }
}
