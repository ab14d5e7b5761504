// Stand-in for Xamarin.Forms: Behavior and Behavior<T> (attached to a VisualElement through its Behaviors list).
using System;

namespace Xamarin.Forms
{
    public abstract class Behavior : BindableObject
    {
        protected Behavior()
            : this(typeof(BindableObject))
        {
        }

        internal Behavior(Type associatedType)
        {
            AssociatedType = associatedType ?? throw new ArgumentNullException(nameof(associatedType));
        }

        protected Type AssociatedType { get; }

        internal void AttachTo(BindableObject bindable)
        {
            // A null bindable gives a NullReferenceException here, from bindable.GetType() in the
            // message, where Xamarin.Forms throws ArgumentNullException.
            if (!AssociatedType.IsInstanceOfType(bindable))
                throw new InvalidOperationException($"{GetType().Name} can not be attached to {bindable.GetType().Name}");
            OnAttachedTo(bindable);
        }

        internal void DetachFrom(BindableObject bindable)
        {
            OnDetachingFrom(bindable);
        }

        protected virtual void OnAttachedTo(BindableObject bindable)
        {
        }

        protected virtual void OnDetachingFrom(BindableObject bindable)
        {
        }
    }

    public abstract class Behavior<T> : Behavior where T : BindableObject
    {
        protected Behavior()
            : base(typeof(T))
        {
        }

        protected override void OnAttachedTo(BindableObject bindable)
        {
            base.OnAttachedTo(bindable);
            OnAttachedTo((T)bindable);
        }

        protected override void OnDetachingFrom(BindableObject bindable)
        {
            OnDetachingFrom((T)bindable);
            base.OnDetachingFrom(bindable);
        }

        protected virtual void OnAttachedTo(T bindable)
        {
        }

        protected virtual void OnDetachingFrom(T bindable)
        {
        }
    }
}
