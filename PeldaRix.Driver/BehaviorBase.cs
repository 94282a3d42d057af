using System;

using Xamarin.Forms;

namespace PeldaRix.Driver
{
    /// <summary>
    /// Base behavior that records the view it is attached to and copies that view's BindingContext
    /// onto itself, so bindings set on the behavior resolve against the same object as the view.
    /// </summary>
    public class BehaviorBase<T> : Behavior<T> where T : BindableObject
    {
        /// <summary>
        /// Gets the associated object.
        /// </summary>
        /// <value>The associated object.</value>
        public T AssociatedObject { get; private set; }

        /// <summary>
        /// Raises the attached to event.
        /// </summary>
        /// <param name="bindable">Bindable.</param>
        protected override void OnAttachedTo(T bindable)
        {
            base.OnAttachedTo(bindable);

            // Must be set before BindingContext below, because setting BindingContext raises
            // OnBindingContextChanged, which reads AssociatedObject.
            AssociatedObject = bindable;

            // A null context is not copied here; the BindingContextChanged handler copies it once
            // the view gets one.
            if (bindable.BindingContext != null)
            {
                BindingContext = bindable.BindingContext;
            }

            bindable.BindingContextChanged += OnBindingContextChanged;
        }

        /// <summary>
        /// Raises the detaching from event.
        /// </summary>
        /// <param name="bindable">Bindable.</param>
        protected override void OnDetachingFrom(T bindable)
        {
            base.OnDetachingFrom(bindable);

            bindable.BindingContextChanged -= OnBindingContextChanged;

            AssociatedObject = null;
        }

        /// <summary>
        /// Raises the binding context changed event.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">E.</param>
        void OnBindingContextChanged(object sender, EventArgs e)
        {
            OnBindingContextChanged();
        }

        /// <summary>
        /// Raises the binding context changed event.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            BindingContext = AssociatedObject.BindingContext;
        }
    }
}
