// Stand-in for Xamarin.Forms: the binding classes (BindingBase, Binding, MultiBinding, RelativeBindingSource),
// the converter interfaces and the engine that keeps a target property and a source path in step.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Xamarin.Forms
{
    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);
        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }

    public interface IMultiValueConverter
    {
        object Convert(object[] values, Type targetType, object parameter, CultureInfo culture);
        object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture);
    }

    public abstract class BindingBase
    {
        internal BindingBase()
        {
        }

        /// <summary>
        /// These are plain auto-properties, so Mode and StringFormat can be changed at any time,
        /// even after the binding has been applied. Xamarin.Forms throws InvalidOperationException
        /// in that case, and ArgumentException for an undefined Mode.
        /// </summary>
        public BindingMode Mode { get; set; }
        public string StringFormat { get; set; }
        public object FallbackValue { get; set; }
        public object TargetNullValue { get; set; }

        internal BindingMode GetRealizedMode(BindableProperty property)
        {
            return Mode == BindingMode.Default ? property.DefaultBindingMode : Mode;
        }

        internal abstract BindingExpression CreateExpression(BindableObject target, BindableProperty property);

        /// <summary>What a binding gives once its own converter has run: TargetNullValue, then StringFormat.</summary>
        internal object FormatValue(object value, Type targetType)
        {
            if (value == null && TargetNullValue != null)
                return TargetNullValue;
            if (StringFormat != null && (targetType == typeof(string) || targetType == typeof(object)))
                return string.Format(StringFormat, value);
            return value;
        }
    }

    public sealed class Binding : BindingBase
    {
        public const string SelfPath = ".";

        /// <summary>Returned by a converter to leave the target as it is.</summary>
        public static readonly object DoNothing = new object();

        public Binding()
        {
        }

        public Binding(string path, BindingMode mode = BindingMode.Default, IValueConverter converter = null,
            object converterParameter = null, string stringFormat = null, object source = null)
        {
            // The path is stored without any check, so a null, empty or whitespace path is
            // accepted here. The Xamarin.Forms constructor throws ArgumentNullException for a null
            // path and ArgumentException for a blank one.
            Path = path;
            Mode = mode;
            Converter = converter;
            ConverterParameter = converterParameter;
            StringFormat = stringFormat;
            Source = source;
        }

        /// <summary>
        /// Like those of BindingBase, these properties can be reassigned after the binding has been
        /// applied, which Xamarin.Forms rejects with InvalidOperationException.
        /// </summary>
        public string Path { get; set; }
        public IValueConverter Converter { get; set; }
        public object ConverterParameter { get; set; }
        public object Source { get; set; }

        internal override BindingExpression CreateExpression(BindableObject target, BindableProperty property)
        {
            return new SingleBindingExpression(target, property, this);
        }
    }

    public enum RelativeBindingSourceMode
    {
        TemplatedParent,
        Self,
        FindAncestor,
        FindAncestorBindingContext,
    }

    public sealed class RelativeBindingSource
    {
        static RelativeBindingSource self;

        public RelativeBindingSource(RelativeBindingSourceMode mode, Type ancestorType = null, int ancestorLevel = 1)
        {
            if ((mode == RelativeBindingSourceMode.FindAncestor || mode == RelativeBindingSourceMode.FindAncestorBindingContext)
                && ancestorType == null)
                throw new InvalidOperationException($"{nameof(RelativeBindingSourceMode.FindAncestor)} requires an ancestor type");
            Mode = mode;
            AncestorType = ancestorType;
            AncestorLevel = ancestorLevel;
        }

        public static RelativeBindingSource Self => self ??= new RelativeBindingSource(RelativeBindingSourceMode.Self);

        public RelativeBindingSourceMode Mode { get; }
        public Type AncestorType { get; }
        public int AncestorLevel { get; }
    }

    [ContentProperty(nameof(Bindings))]
    public sealed class MultiBinding : BindingBase
    {
        public IList<BindingBase> Bindings { get; set; } = new List<BindingBase>();
        public IMultiValueConverter Converter { get; set; }
        public object ConverterParameter { get; set; }

        internal override BindingExpression CreateExpression(BindableObject target, BindableProperty property)
        {
            return new MultiBindingExpression(target, property, this);
        }
    }

    /// <summary>A binding applied to one property of one object.</summary>
    internal abstract class BindingExpression
    {
        protected BindingExpression(BindableObject target, BindableProperty property, BindingBase binding)
        {
            Target = target;
            Property = property;
            Mode = binding.GetRealizedMode(property);
        }

        protected BindableObject Target { get; }
        protected BindableProperty Property { get; }
        public BindingMode Mode { get; }

        public abstract void Apply();
        public abstract void Unapply();

        /// <summary>The target's binding context changed.</summary>
        public abstract void OnSourceContextChanged();

        /// <summary>The target property was set from outside the binding.</summary>
        public abstract void OnTargetValueChanged();

        protected object DefaultTargetValue(BindingBase binding)
        {
            return binding.FallbackValue ?? Property.DefaultValue;
        }

        protected void SetTarget(object value)
        {
            if (!ValueConversion.TryConvert(ref value, Property.ReturnType))
            {
                System.Diagnostics.Debug.WriteLine($"Binding: '{value}' can not be converted to type '{Property.ReturnType}'");
                return;
            }
            Target.SetValueFromBinding(Property, value);
        }
    }

    /// <summary>One Binding's source and path, as used by a property binding or by a MultiBinding's child.</summary>
    internal sealed class BindingSource : IDisposable
    {
        readonly BindableObject target;
        readonly Binding binding;
        readonly bool forBindingContext;
        readonly PathObserver observer;
        readonly List<IDisposable> chain = new List<IDisposable>();
        readonly Action sourceChanged;

        public BindingSource(BindableObject target, Binding binding, bool forBindingContext, bool observe, Action valueChanged, Action sourceChanged)
        {
            this.target = target;
            this.binding = binding;
            this.forBindingContext = forBindingContext;
            this.sourceChanged = sourceChanged;
            observer = new PathObserver(binding.Path, observe, valueChanged);
        }

        public Binding Binding => binding;
        public bool IsResolved { get; private set; }
        public Type LeafType => observer.LeafType;

        public void Resolve()
        {
            ClearChain();
            object source;
            IsResolved = TryResolve(out source);
            observer.SetSource(IsResolved ? source : null);
        }

        bool TryResolve(out object source)
        {
            source = null;
            if (binding.Source is RelativeBindingSource relative)
                return TryResolveRelative(relative, out source);
            if (binding.Source != null)
            {
                source = binding.Source;
                return true;
            }
            source = forBindingContext ? target.ParentBindingContext : target.BindingContext;
            return true;
        }

        bool TryResolveRelative(RelativeBindingSource relative, out object source)
        {
            source = null;
            switch (relative.Mode)
            {
                case RelativeBindingSourceMode.Self:
                    source = target;
                    return true;
                case RelativeBindingSourceMode.FindAncestor:
                case RelativeBindingSourceMode.FindAncestorBindingContext:
                    bool wantContext = relative.Mode == RelativeBindingSourceMode.FindAncestorBindingContext;
                    int level = 0;
                    object lastContext = null;
                    Watch(target);
                    for (var element = (target as Element)?.Parent; element != null; element = element.Parent)
                    {
                        Watch(element);
                        if (wantContext)
                        {
                            var context = element.BindingContext;
                            if (context != null && !ReferenceEquals(context, lastContext) && relative.AncestorType.IsInstanceOfType(context))
                            {
                                lastContext = context;
                                if (++level >= relative.AncestorLevel)
                                {
                                    source = context;
                                    return true;
                                }
                            }
                        }
                        else if (relative.AncestorType.IsInstanceOfType(element) && ++level >= relative.AncestorLevel)
                        {
                            source = element;
                            return true;
                        }
                    }
                    return false;
                default:
                    return false;
            }
        }

        void Watch(BindableObject element)
        {
            chain.Add(new WeakPropertyChangedSubscription<BindingSource>(element, this,
                (source, propertyName) => source.OnChainPropertyChanged(propertyName)));
        }

        void ClearChain()
        {
            foreach (var item in chain)
                item.Dispose();
            chain.Clear();
        }

        void OnChainPropertyChanged(string propertyName)
        {
            if (propertyName == nameof(Element.Parent)
                || (propertyName == nameof(BindableObject.BindingContext)
                    && ((RelativeBindingSource)binding.Source).Mode == RelativeBindingSourceMode.FindAncestorBindingContext))
            {
                Resolve();
                sourceChanged();
            }
        }

        public bool TryGetValue(out object value)
        {
            if (!IsResolved)
            {
                value = null;
                return false;
            }
            return observer.TryGetValue(out value);
        }

        public bool TrySetValue(object value)
        {
            return IsResolved && observer.TrySetValue(value);
        }

        public void Dispose()
        {
            ClearChain();
            observer.Dispose();
        }
    }

    internal sealed class SingleBindingExpression : BindingExpression
    {
        readonly Binding binding;
        readonly BindingSource source;
        bool pushingToSource;

        public SingleBindingExpression(BindableObject target, BindableProperty property, Binding binding)
            : base(target, property, binding)
        {
            this.binding = binding;
            bool observe = Mode == BindingMode.OneWay || Mode == BindingMode.TwoWay;
            source = new BindingSource(target, binding, property == BindableObject.BindingContextProperty, observe, OnSourceValueChanged, OnSourceReplaced);
        }

        public override void Apply()
        {
            source.Resolve();
            if (!source.IsResolved)
                return;
            if (Mode == BindingMode.OneWayToSource)
                PushToSource();
            else
                PushToTarget();
        }

        public override void Unapply()
        {
            source.Dispose();
        }

        public override void OnSourceContextChanged()
        {
            if (binding.Source == null)
                Apply();
        }

        public override void OnTargetValueChanged()
        {
            if (Mode == BindingMode.TwoWay || Mode == BindingMode.OneWayToSource)
                PushToSource();
        }

        void OnSourceValueChanged()
        {
            if (!pushingToSource)
                PushToTarget();
        }

        void OnSourceReplaced()
        {
            if (!source.IsResolved)
                return;
            if (Mode == BindingMode.OneWayToSource)
                PushToSource();
            else
                PushToTarget();
        }

        void PushToTarget()
        {
            if (!source.IsResolved)
                return;
            object value;
            if (!source.TryGetValue(out value))
            {
                SetTarget(DefaultTargetValue(binding));
                return;
            }
            if (binding.Converter != null)
            {
                value = binding.Converter.Convert(value, Property.ReturnType, binding.ConverterParameter, CultureInfo.CurrentUICulture);
                if (value == Binding.DoNothing)
                    return;
                if (value == BindableProperty.UnsetValue)
                {
                    SetTarget(DefaultTargetValue(binding));
                    return;
                }
            }
            SetTarget(binding.FormatValue(value, Property.ReturnType));
        }

        void PushToSource()
        {
            if (!source.IsResolved)
                return;
            object value = Target.GetValue(Property);
            var leafType = source.LeafType;
            if (binding.Converter != null)
            {
                value = binding.Converter.ConvertBack(value, leafType ?? typeof(object), binding.ConverterParameter, CultureInfo.CurrentUICulture);
                if (value == Binding.DoNothing || value == BindableProperty.UnsetValue)
                    return;
            }
            if (!ValueConversion.TryConvert(ref value, leafType))
                return;
            pushingToSource = true;
            try
            {
                source.TrySetValue(value);
            }
            finally
            {
                pushingToSource = false;
            }
        }
    }

    /// <summary>One child of a MultiBinding: a Binding, or a MultiBinding nested in it.</summary>
    internal interface IMultiBindingPart : IDisposable
    {
        BindingBase Binding { get; }
        Type LeafType { get; }
        void Resolve();
        object GetValue();
        void PushBack(object value);
    }

    internal sealed class SingleBindingPart : IMultiBindingPart
    {
        readonly Binding binding;
        readonly BindingSource source;

        public SingleBindingPart(BindableObject target, Binding binding, bool forBindingContext, bool observe, Action changed)
        {
            this.binding = binding;
            source = new BindingSource(target, binding, forBindingContext, observe, changed, changed);
        }

        public BindingBase Binding => binding;
        public Type LeafType => source.LeafType;

        public void Resolve()
        {
            source.Resolve();
        }

        public object GetValue()
        {
            object value;
            if (!source.TryGetValue(out value))
                return binding.FallbackValue;
            if (binding.Converter != null)
            {
                value = binding.Converter.Convert(value, typeof(object), binding.ConverterParameter, CultureInfo.CurrentUICulture);
                if (value == Xamarin.Forms.Binding.DoNothing || value == BindableProperty.UnsetValue)
                    return binding.FallbackValue;
            }
            return binding.FormatValue(value, typeof(object));
        }

        public void PushBack(object value)
        {
            if (binding.Mode == BindingMode.OneWay || binding.Mode == BindingMode.OneTime)
                return;
            if (binding.Converter != null)
            {
                value = binding.Converter.ConvertBack(value, LeafType ?? typeof(object), binding.ConverterParameter, CultureInfo.CurrentUICulture);
                if (value == Xamarin.Forms.Binding.DoNothing || value == BindableProperty.UnsetValue)
                    return;
            }
            if (ValueConversion.TryConvert(ref value, LeafType))
                source.TrySetValue(value);
        }

        public void Dispose()
        {
            source.Dispose();
        }
    }

    internal sealed class NestedMultiBindingPart : IMultiBindingPart
    {
        readonly MultiBinding binding;
        readonly List<IMultiBindingPart> parts;

        public NestedMultiBindingPart(BindableObject target, MultiBinding binding, bool forBindingContext, bool observe, Action changed)
        {
            this.binding = binding;
            parts = MultiBindingExpression.CreateParts(target, binding, forBindingContext, observe, changed);
        }

        public BindingBase Binding => binding;
        public Type LeafType => typeof(object);

        public void Resolve()
        {
            foreach (var part in parts)
                part.Resolve();
        }

        public object GetValue()
        {
            var values = parts.Select(p => p.GetValue()).ToArray();
            if (binding.Converter == null)
                return binding.StringFormat != null ? string.Format(binding.StringFormat, values) : binding.FallbackValue;
            var value = binding.Converter.Convert(values, typeof(object), binding.ConverterParameter, CultureInfo.CurrentUICulture);
            if (value == Xamarin.Forms.Binding.DoNothing || value == BindableProperty.UnsetValue)
                return binding.FallbackValue;
            return binding.FormatValue(value, typeof(object));
        }

        public void PushBack(object value)
        {
            if (binding.Converter == null || binding.Mode == BindingMode.OneWay || binding.Mode == BindingMode.OneTime)
                return;
            MultiBindingExpression.PushBack(binding.Converter, binding.ConverterParameter, parts, value);
        }

        public void Dispose()
        {
            foreach (var part in parts)
                part.Dispose();
        }
    }

    internal sealed class MultiBindingExpression : BindingExpression
    {
        readonly MultiBinding binding;
        readonly List<IMultiBindingPart> parts;
        bool pushingToSource;

        public MultiBindingExpression(BindableObject target, BindableProperty property, MultiBinding binding)
            : base(target, property, binding)
        {
            this.binding = binding;
            bool observe = Mode == BindingMode.OneWay || Mode == BindingMode.TwoWay;
            parts = CreateParts(target, binding, property == BindableObject.BindingContextProperty, observe, OnSourceValueChanged);
        }

        internal static List<IMultiBindingPart> CreateParts(BindableObject target, MultiBinding binding, bool forBindingContext, bool observe,
            Action changed)
        {
            var parts = new List<IMultiBindingPart>();
            foreach (var child in binding.Bindings)
            {
                bool observeChild = observe && child.Mode != BindingMode.OneTime && child.Mode != BindingMode.OneWayToSource;
                if (child is Binding single)
                    parts.Add(new SingleBindingPart(target, single, forBindingContext, observeChild, changed));
                else if (child is MultiBinding multi)
                    parts.Add(new NestedMultiBindingPart(target, multi, forBindingContext, observeChild, changed));
                else
                    throw new NotSupportedException($"{child?.GetType().Name} is not supported in a MultiBinding");
            }
            return parts;
        }

        internal static void PushBack(IMultiValueConverter converter, object parameter, IReadOnlyList<IMultiBindingPart> parts, object value)
        {
            var types = parts.Select(p => p.LeafType ?? typeof(object)).ToArray();
            var values = converter.ConvertBack(value, types, parameter, CultureInfo.CurrentUICulture);
            if (values == null)
                return;
            for (int i = 0; i < parts.Count && i < values.Length; i++)
            {
                if (values[i] == Binding.DoNothing || values[i] == BindableProperty.UnsetValue)
                    continue;
                parts[i].PushBack(values[i]);
            }
        }

        public override void Apply()
        {
            foreach (var part in parts)
                part.Resolve();
            if (Mode == BindingMode.OneWayToSource)
                PushToSource();
            else
                PushToTarget();
        }

        public override void Unapply()
        {
            foreach (var part in parts)
                part.Dispose();
        }

        public override void OnSourceContextChanged()
        {
            Apply();
        }

        public override void OnTargetValueChanged()
        {
            if (Mode == BindingMode.TwoWay || Mode == BindingMode.OneWayToSource)
                PushToSource();
        }

        void OnSourceValueChanged()
        {
            if (!pushingToSource && Mode != BindingMode.OneWayToSource)
                PushToTarget();
        }

        void PushToTarget()
        {
            var values = parts.Select(p => p.GetValue()).ToArray();
            if (binding.Converter != null)
            {
                var result = binding.Converter.Convert(values, Property.ReturnType, binding.ConverterParameter, CultureInfo.CurrentUICulture);
                if (result == Binding.DoNothing)
                    return;
                if (result == BindableProperty.UnsetValue)
                {
                    SetTarget(DefaultTargetValue(binding));
                    return;
                }
                SetTarget(binding.FormatValue(result, Property.ReturnType));
            }
            else if (binding.StringFormat != null)
            {
                SetTarget(string.Format(binding.StringFormat, values));
            }
            else
            {
                SetTarget(DefaultTargetValue(binding));
            }
        }

        void PushToSource()
        {
            if (binding.Converter == null)
                return;
            pushingToSource = true;
            try
            {
                PushBack(binding.Converter, binding.ConverterParameter, parts, Target.GetValue(Property));
            }
            finally
            {
                pushingToSource = false;
            }
        }
    }
}
