// Stand-in for Xamarin.Forms: BindableObject (the property store, bindings and binding-context inheritance)
// and the SetBinding(property, path) extension.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Xamarin.Forms
{
    public abstract class BindableObject : INotifyPropertyChanged
    {
        public static readonly BindableProperty BindingContextProperty = BindableProperty.Create(nameof(BindingContext), typeof(object),
            typeof(BindableObject), null, propertyChanged: (bindable, oldValue, newValue) => bindable.BindingContextPropertyChanged());

        sealed class PropertyContext
        {
            public object Value;
            public bool IsSet;
            public bool IsSetFromStyle;
            public bool IsBindingFromStyle;
            public bool IsApplyingBinding;
            public BindingExpression Binding;
        }

        readonly Dictionary<BindableProperty, PropertyContext> properties = new Dictionary<BindableProperty, PropertyContext>();
        object parentContext;
        bool bindingContextSetLocally;

        [Flags]
        internal enum SetFlags
        {
            None = 0,
            FromBinding = 1,
            Inherited = 2,
            FromStyle = 4,
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public event PropertyChangingEventHandler PropertyChanging;
        public event EventHandler BindingContextChanged;

        public object BindingContext
        {
            get { return GetValue(BindingContextProperty); }
            set { SetValue(BindingContextProperty, value); }
        }

        /// <summary>The context given by the parent; a binding on BindingContext itself reads from it.</summary>
        internal object ParentBindingContext => parentContext;

        public object GetValue(BindableProperty property)
        {
            if (property == null)
                throw new ArgumentNullException(nameof(property));
            return GetOrCreateContext(property).Value;
        }

        public void SetValue(BindableProperty property, object value)
        {
            if (property == null)
                throw new ArgumentNullException(nameof(property));
            if (property.IsReadOnly)
                throw new InvalidOperationException($"The BindableProperty \"{property.PropertyName}\" is readonly.");
            SetValueCore(property, value, SetFlags.None);
        }

        public void SetValue(BindablePropertyKey propertyKey, object value)
        {
            if (propertyKey == null)
                throw new ArgumentNullException(nameof(propertyKey));
            SetValueCore(propertyKey.BindableProperty, value, SetFlags.None);
        }

        public void ClearValue(BindableProperty property)
        {
            if (property == null)
                throw new ArgumentNullException(nameof(property));
            if (property.IsReadOnly)
                throw new InvalidOperationException($"The BindableProperty \"{property.PropertyName}\" is readonly.");
            ClearValueCore(property);
        }

        public bool IsSet(BindableProperty targetProperty)
        {
            return properties.TryGetValue(targetProperty, out var context) && context.IsSet;
        }

        public void SetBinding(BindableProperty targetProperty, BindingBase binding)
        {
            if (targetProperty == null)
                throw new ArgumentNullException(nameof(targetProperty));
            if (binding == null)
                throw new ArgumentNullException(nameof(binding));

            var context = GetOrCreateContext(targetProperty);
            context.Binding?.Unapply();
            context.IsBindingFromStyle = false;
            var expression = binding.CreateExpression(this, targetProperty);
            context.Binding = expression;
            expression.Apply();
        }

        public void RemoveBinding(BindableProperty property)
        {
            if (property == null)
                throw new ArgumentNullException(nameof(property));
            if (properties.TryGetValue(property, out var context) && context.Binding != null)
            {
                context.Binding.Unapply();
                context.Binding = null;
            }
        }

        /// <summary>Gives <paramref name="bindable"/> the binding context of its parent, unless it has one of its own.</summary>
        public static void SetInheritedBindingContext(BindableObject bindable, object value)
        {
            if (bindable == null)
                return;
            bindable.parentContext = value;
            var context = bindable.GetOrCreateContext(BindingContextProperty);
            if (context.Binding != null)
            {
                context.Binding.OnSourceContextChanged();
                return;
            }
            if (bindable.bindingContextSetLocally)
                return;
            bindable.SetValueCore(BindingContextProperty, value, SetFlags.Inherited);
        }

        void ApplyBindings()
        {
            foreach (var pair in new List<KeyValuePair<BindableProperty, PropertyContext>>(properties))
            {
                if (pair.Key != BindingContextProperty)
                    pair.Value.Binding?.OnSourceContextChanged();
            }
        }

        protected virtual void OnBindingContextChanged()
        {
            BindingContextChanged?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected virtual void OnPropertyChanging([CallerMemberName] string propertyName = null)
        {
            PropertyChanging?.Invoke(this, new PropertyChangingEventArgs(propertyName));
        }

        void BindingContextPropertyChanged()
        {
            ApplyBindings();
            OnBindingContextChanged();
        }

        // Locked: the stand-in has no single UI thread (timers and tests touch views from the thread pool).
        PropertyContext GetOrCreateContext(BindableProperty property)
        {
            lock (properties)
            {
                if (!properties.TryGetValue(property, out var context))
                {
                    context = new PropertyContext();
                    context.Value = property.DefaultValueCreator != null ? property.DefaultValueCreator(this) : property.DefaultValue;
                    properties.Add(property, context);
                }
                return context;
            }
        }

        /// <summary>Sets a value coming from a binding: it keeps the binding and does not push back to the source.</summary>
        internal void SetValueFromBinding(BindableProperty property, object value)
        {
            SetValueCore(property, value, SetFlags.FromBinding);
        }

        internal void SetValueCore(BindableProperty property, object value, SetFlags flags)
        {
            bool fromBinding = (flags & SetFlags.FromBinding) != 0;
            if (!property.TryConvert(ref value))
            {
                System.Diagnostics.Debug.WriteLine($"SetValue: can not convert {value} to type '{property.ReturnType}'");
                return;
            }
            if (property.ValidateValue != null && !property.ValidateValue(this, value))
                throw new ArgumentException($"Value is an invalid value for {property.PropertyName}", nameof(value));
            if (property.CoerceValue != null)
                value = property.CoerceValue(this, value);

            var context = GetOrCreateContext(property);
            bool fromStyle = (flags & SetFlags.FromStyle) != 0;
            if (fromStyle && (context.Binding != null || (context.IsSet && !context.IsSetFromStyle)))
                return;
            if (!fromBinding && !fromStyle && (flags & SetFlags.Inherited) == 0 && context.Binding != null)
            {
                var mode = context.Binding.Mode;
                if (mode == BindingMode.OneWay || mode == BindingMode.OneTime)
                {
                    context.Binding.Unapply();
                    context.Binding = null;
                }
            }

            var original = context.Value;
            bool same;
            if (property == BindingContextProperty)
            {
                if ((flags & SetFlags.Inherited) == 0)
                {
                    bindingContextSetLocally = true;
                    context.IsSet = true;
                }
                same = ReferenceEquals(original, value);
            }
            else
            {
                context.IsSet = true;
                context.IsSetFromStyle = fromStyle;
                same = Equals(original, value);
            }
            if (same)
            {
                context.Value = value;
                return;
            }

            property.PropertyChanging?.Invoke(this, original, value);
            OnPropertyChanging(property.PropertyName);
            context.Value = value;

            if (!fromBinding && !context.IsApplyingBinding && context.Binding != null)
            {
                context.IsApplyingBinding = true;
                try
                {
                    context.Binding.OnTargetValueChanged();
                }
                finally
                {
                    context.IsApplyingBinding = false;
                }
            }

            property.PropertyChanged?.Invoke(this, original, value);
            OnPropertyChanged(property.PropertyName);
        }

        /// <summary>Sets a value given by a style or a visual state: it does not override a value set directly.</summary>
        internal void SetValueFromStyle(BindableProperty property, object value)
        {
            SetValueCore(property, value, SetFlags.FromStyle);
        }

        /// <summary>Takes back a value that a style gave, leaving values set directly alone.</summary>
        internal void ClearValueFromStyle(BindableProperty property)
        {
            if (properties.TryGetValue(property, out var context) && context.IsSetFromStyle)
                ClearValueCore(property);
        }

        /// <summary>Binds a property from a style: a value set directly wins.</summary>
        internal void SetBindingFromStyle(BindableProperty property, BindingBase binding)
        {
            var context = GetOrCreateContext(property);
            if (context.Binding != null || (context.IsSet && !context.IsSetFromStyle))
                return;
            SetBinding(property, binding);
            context.IsBindingFromStyle = true;
        }

        internal void RemoveBindingFromStyle(BindableProperty property)
        {
            if (properties.TryGetValue(property, out var context) && context.IsBindingFromStyle && context.Binding != null)
            {
                RemoveBinding(property);
                ClearValueCore(property);
            }
        }

        void ClearValueCore(BindableProperty property)
        {
            if (!properties.TryGetValue(property, out var context))
                return;
            context.IsSetFromStyle = false;
            var original = context.Value;
            var value = property.DefaultValueCreator != null ? property.DefaultValueCreator(this) : property.DefaultValue;
            if (property == BindingContextProperty)
            {
                bindingContextSetLocally = false;
                value = parentContext;
            }
            context.IsSet = false;
            if (Equals(original, value))
                return;

            property.PropertyChanging?.Invoke(this, original, value);
            OnPropertyChanging(property.PropertyName);
            context.Value = value;
            property.PropertyChanged?.Invoke(this, original, value);
            OnPropertyChanged(property.PropertyName);
        }
    }

    public static class BindableObjectExtensions
    {
        /// <summary>
        /// This overload takes only a path. The Xamarin.Forms overload also takes an optional
        /// binding mode, converter and string format.
        /// </summary>
        public static void SetBinding(this BindableObject self, BindableProperty targetProperty, string path)
        {
            self.SetBinding(targetProperty, new Binding(path));
        }
    }
}
