using System;
using Xamarin.Forms;

namespace CreditCardReader2.Behaviors
{
    /// <summary>
    /// Base class for Behaviors that need data binding support (to access the AssociatedObject.BindingContext property).
    /// </summary>
    public class BehaviorBase<T> : Xamarin.Forms.Behavior<T> where T : BindableObject
    {
        /// <summary>
        /// Gets the AssociatedObject of this behaviors, which is the control the behavior is attached to.
        /// </summary>
        public T AssociatedObject { get; private set; }

        /// <summary>
        /// Called when the behavior is attached to a control.
        /// </summary>
        protected override void OnAttachedTo(T bindable)
        {
            base.OnAttachedTo(bindable);
            this.AssociatedObject = bindable;

            // Only a non-null context is copied, so a context already set on the behavior survives
            // while the control has none.
            if (bindable.BindingContext != null)
            {
                this.BindingContext = bindable.BindingContext;
            }

            // A behavior does not inherit the control's binding context, so every later change is
            // forwarded. The handler is removed on detach so the control stops calling into this
            // behavior.
            bindable.BindingContextChanged += OnBindingContextChanged;
        }

        /// <summary>
        /// Called when the behavior is removed from an object.
        /// </summary>
        protected override void OnDetachingFrom(T bindable)
        {
            base.OnDetachingFrom(bindable);
            bindable.BindingContextChanged -= OnBindingContextChanged;
            // Reading the context later needs AssociatedObject, so it is valid only while
            // attached.
            this.AssociatedObject = null;
        }

        void OnBindingContextChanged(object sender, EventArgs e)
        {
            OnBindingContextChanged();
        }

        /// <summary>
        /// Override the BindingContextChanged member function to handle having a changed binding context.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // While attached, the control's context always wins here, whether the change came
            // from the control or from the behavior itself; a detached behavior keeps its own.
            if (this.AssociatedObject != null)
                this.BindingContext = this.AssociatedObject.BindingContext;
        }
    }
}
