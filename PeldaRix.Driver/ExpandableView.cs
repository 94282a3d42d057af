/*
 * A vertical stack whose header always comes first, with a body below it that is present only
 * while IsExpanded is true. One tap recognizer follows whichever view is PrimaryView, and a tap
 * flips IsExpanded. The change callback then builds the body from SecondaryViewTemplate the first
 * time, adds or removes it, and raises StatusChanged before and after. Because the body is kept
 * after it is first built, reopening shows the same instance with its state, and the template runs
 * at most once.
 */
using System;
using PeldaRix.Services;
using Xamarin.Forms;

namespace PeldaRix.Driver
{
    /// <summary>
    /// A section whose PrimaryView is always shown; tapping it shows or hides the view built
    /// from SecondaryViewTemplate (built on the first expansion, then kept).
    /// </summary>
    public class ExpandableView : StackLayout
    {
        public static readonly BindableProperty PrimaryViewProperty =
            BindableProperty.Create(nameof(PrimaryView), typeof(View), typeof(ExpandableView), null, propertyChanged: OnPrimaryViewChanged);

        public static readonly BindableProperty SecondaryViewTemplateProperty =
            BindableProperty.Create(nameof(SecondaryViewTemplate), typeof(DataTemplate), typeof(ExpandableView));

        /// <summary>
        /// Two-way, so a binding on IsExpanded sees taps; the callback fires only on a real change,
        /// so setting the current value again does nothing.
        /// </summary>
        public static readonly BindableProperty IsExpandedProperty =
            BindableProperty.Create(nameof(IsExpanded), typeof(bool), typeof(ExpandableView), false, BindingMode.TwoWay, propertyChanged: OnIsExpandedChanged);

        public static readonly BindableProperty IsTouchToExpandEnabledProperty =
            BindableProperty.Create(nameof(IsTouchToExpandEnabled), typeof(bool), typeof(ExpandableView), true);

        public static readonly BindableProperty NotExpandableMessageProperty =
            BindableProperty.Create(nameof(NotExpandableMessage), typeof(string), typeof(ExpandableView));

        private readonly TapGestureRecognizer _tap = new TapGestureRecognizer();
        /// <summary>
        /// Stays null until the first expansion, or for good when no template is set; it is kept
        /// while the section is collapsed.
        /// </summary>
        private View _secondaryView;

        public event EventHandler<StatusChangedEventArgs> StatusChanged;

        public ExpandableView()
        {
            Spacing = 0;
            _tap.Tapped += OnPrimaryViewTapped;
        }

        public View PrimaryView
        {
            get => (View)GetValue(PrimaryViewProperty);
            set => SetValue(PrimaryViewProperty, value);
        }

        public DataTemplate SecondaryViewTemplate
        {
            get => (DataTemplate)GetValue(SecondaryViewTemplateProperty);
            set => SetValue(SecondaryViewTemplateProperty, value);
        }

        public bool IsExpanded
        {
            get => (bool)GetValue(IsExpandedProperty);
            set => SetValue(IsExpandedProperty, value);
        }

        public bool IsTouchToExpandEnabled
        {
            get => (bool)GetValue(IsTouchToExpandEnabledProperty);
            set => SetValue(IsTouchToExpandEnabledProperty, value);
        }

        public string NotExpandableMessage
        {
            get => (string)GetValue(NotExpandableMessageProperty);
            set => SetValue(NotExpandableMessageProperty, value);
        }

        /// <summary>
        /// With tap-to-expand off, a null or empty NotExpandableMessage makes the tap do nothing;
        /// otherwise that message is shown in an alert.
        /// </summary>
        private async void OnPrimaryViewTapped(object sender, EventArgs e)
        {
            if (IsTouchToExpandEnabled)
                IsExpanded = !IsExpanded;
            else if (!string.IsNullOrEmpty(NotExpandableMessage))
                await TkPage.DisplayAlert("", NotExpandableMessage, "OK");
        }

        private static void OnPrimaryViewChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var view = (ExpandableView)bindable;
            if (oldValue is View oldView)
            {
                oldView.GestureRecognizers.Remove(view._tap);
                view.Children.Remove(oldView);
            }
            if (newValue is View newView)
            {
                newView.GestureRecognizers.Add(view._tap);
                // Inserted at index 0 so the header stays above a body that may already be
                // present.
                view.Children.Insert(0, newView);
            }
        }

        private static void OnIsExpandedChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var view = (ExpandableView)bindable;
            if ((bool)newValue)
            {
                view.StatusChanged?.Invoke(view, new StatusChangedEventArgs(ExpandStatus.Expanding));
                // The template's content is cast, so it must be a View; a template set after the
                // body exists is never used.
                if (view._secondaryView == null && view.SecondaryViewTemplate != null)
                    view._secondaryView = (View)view.SecondaryViewTemplate.CreateContent();
                if (view._secondaryView != null)
                    view.Children.Add(view._secondaryView);
                view.StatusChanged?.Invoke(view, new StatusChangedEventArgs(ExpandStatus.Expanded));
            }
            else
            {
                // Collapsing only detaches the body, and the Collapsing and Collapsed events are
                // raised even when no body was ever built.
                view.StatusChanged?.Invoke(view, new StatusChangedEventArgs(ExpandStatus.Collapsing));
                if (view._secondaryView != null)
                    view.Children.Remove(view._secondaryView);
                view.StatusChanged?.Invoke(view, new StatusChangedEventArgs(ExpandStatus.Collapsed));
            }
        }
    }

    /// <summary>
    /// Passes the stage of an expand or collapse to StatusChanged handlers; the stage is fixed at
    /// construction.
    /// </summary>
    public class StatusChangedEventArgs : EventArgs
    {
        public StatusChangedEventArgs(ExpandStatus status)
        {
            Status = status;
        }

        public ExpandStatus Status { get; }
    }
}
