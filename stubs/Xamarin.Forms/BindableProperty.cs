// Stand-in for Xamarin.Forms: BindableProperty, BindablePropertyKey and BindingMode.
// A property is its own key; its default, validation, coercion and change callbacks work as the callers expect.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace Xamarin.Forms
{
    public enum BindingMode
    {
        Default,
        TwoWay,
        OneWay,
        OneWayToSource,
        OneTime,
    }

    public sealed class BindableProperty
    {
        public delegate bool ValidateValueDelegate(BindableObject bindable, object value);
        public delegate void BindingPropertyChangedDelegate(BindableObject bindable, object oldValue, object newValue);
        public delegate void BindingPropertyChangingDelegate(BindableObject bindable, object oldValue, object newValue);
        public delegate object CoerceValueDelegate(BindableObject bindable, object value);
        public delegate object CreateDefaultValueDelegate(BindableObject bindable);

        /// <summary>Returned by converters to mean "no value": the binding then uses its fallback.</summary>
        public static readonly object UnsetValue = new object();

        BindableProperty(string propertyName, Type returnType, Type declaringType, object defaultValue,
            BindingMode defaultBindingMode, ValidateValueDelegate validateValue, BindingPropertyChangedDelegate propertyChanged,
            BindingPropertyChangingDelegate propertyChanging, CoerceValueDelegate coerceValue,
            CreateDefaultValueDelegate defaultValueCreator, bool isReadOnly)
        {
            // Only the name and return type are checked for null here: a null declaring type and a
            // binding mode outside the enum are both accepted, whereas Xamarin.Forms throws
            // ArgumentNullException for the first and ArgumentException for the second.
            if (propertyName == null)
                throw new ArgumentNullException(nameof(propertyName));
            if (returnType == null)
                throw new ArgumentNullException(nameof(returnType));
            if (defaultBindingMode == BindingMode.Default)
                defaultBindingMode = BindingMode.OneWay;

            PropertyName = propertyName;
            ReturnType = returnType;
            DeclaringType = declaringType;
            DefaultBindingMode = defaultBindingMode;
            ValidateValue = validateValue;
            PropertyChanged = propertyChanged;
            PropertyChanging = propertyChanging;
            CoerceValue = coerceValue;
            DefaultValueCreator = defaultValueCreator;
            IsReadOnly = isReadOnly;

            if (defaultValue == null)
            {
                if (returnType.IsValueType && Nullable.GetUnderlyingType(returnType) == null)
                    defaultValue = Activator.CreateInstance(returnType);
            }
            else if (!TryConvert(ref defaultValue))
            {
                throw new ArgumentException($"Default value of {declaringType?.Name}.{propertyName} does not match type {returnType}", nameof(defaultValue));
            }
            DefaultValue = defaultValue;
        }

        public string PropertyName { get; }
        public Type ReturnType { get; }
        public Type DeclaringType { get; }
        public object DefaultValue { get; }
        public BindingMode DefaultBindingMode { get; }
        public bool IsReadOnly { get; }

        internal ValidateValueDelegate ValidateValue { get; }
        internal BindingPropertyChangedDelegate PropertyChanged { get; }
        internal BindingPropertyChangingDelegate PropertyChanging { get; }
        internal CoerceValueDelegate CoerceValue { get; }
        internal CreateDefaultValueDelegate DefaultValueCreator { get; }

        public static BindableProperty Create(string propertyName, Type returnType, Type declaringType, object defaultValue = null,
            BindingMode defaultBindingMode = BindingMode.OneWay, ValidateValueDelegate validateValue = null,
            BindingPropertyChangedDelegate propertyChanged = null, BindingPropertyChangingDelegate propertyChanging = null,
            CoerceValueDelegate coerceValue = null, CreateDefaultValueDelegate defaultValueCreator = null)
        {
            return new BindableProperty(propertyName, returnType, declaringType, defaultValue, defaultBindingMode, validateValue,
                propertyChanged, propertyChanging, coerceValue, defaultValueCreator, false);
        }

        public static BindableProperty CreateAttached(string propertyName, Type returnType, Type declaringType, object defaultValue,
            BindingMode defaultBindingMode = BindingMode.OneWay, ValidateValueDelegate validateValue = null,
            BindingPropertyChangedDelegate propertyChanged = null, BindingPropertyChangingDelegate propertyChanging = null,
            CoerceValueDelegate coerceValue = null, CreateDefaultValueDelegate defaultValueCreator = null)
        {
            return new BindableProperty(propertyName, returnType, declaringType, defaultValue, defaultBindingMode, validateValue,
                propertyChanged, propertyChanging, coerceValue, defaultValueCreator, false);
        }

        public static BindablePropertyKey CreateReadOnly(string propertyName, Type returnType, Type declaringType, object defaultValue,
            BindingMode defaultBindingMode = BindingMode.OneWayToSource, ValidateValueDelegate validateValue = null,
            BindingPropertyChangedDelegate propertyChanged = null, BindingPropertyChangingDelegate propertyChanging = null,
            CoerceValueDelegate coerceValue = null, CreateDefaultValueDelegate defaultValueCreator = null)
        {
            return new BindablePropertyKey(new BindableProperty(propertyName, returnType, declaringType, defaultValue, defaultBindingMode,
                validateValue, propertyChanged, propertyChanging, coerceValue, defaultValueCreator, true));
        }

        /// <summary>Converts <paramref name="value"/> to the property's type where a simple conversion exists.</summary>
        internal bool TryConvert(ref object value)
        {
            return ValueConversion.TryConvert(ref value, ReturnType);
        }

        public override string ToString()
        {
            return $"{DeclaringType?.Name}.{PropertyName}";
        }
    }

    public sealed class BindablePropertyKey
    {
        internal BindablePropertyKey(BindableProperty property)
        {
            BindableProperty = property;
        }

        public BindableProperty BindableProperty { get; }
    }

    /// <summary>The conversions applied when a value is given to a property or comes out of a binding.</summary>
    internal static class ValueConversion
    {
        public static bool TryConvert(ref object value, Type targetType)
        {
            if (targetType == null || targetType == typeof(object))
                return true;

            var underlying = Nullable.GetUnderlyingType(targetType);
            if (value == null)
                return !targetType.IsValueType || underlying != null;

            var valueType = value.GetType();
            if (targetType.IsAssignableFrom(valueType))
                return true;

            var type = underlying ?? targetType;
            if (type.IsAssignableFrom(valueType))
                return true;

            try
            {
                if (type.IsEnum)
                {
                    if (value is string text)
                    {
                        value = Enum.Parse(type, text, true);
                        return true;
                    }
                    if (value is IConvertible && valueType.IsPrimitive)
                    {
                        value = Enum.ToObject(type, value);
                        return true;
                    }
                }

                var implicitOperator = FindImplicitOperator(valueType, type);
                if (implicitOperator != null)
                {
                    value = implicitOperator.Invoke(null, new[] { value });
                    return true;
                }

                var converter = GetTypeConverter(type);
                if (converter != null && value is string s)
                {
                    value = converter.ConvertFromInvariantString(s);
                    return value == null ? !type.IsValueType : type.IsInstanceOfType(value);
                }

                if (type == typeof(string))
                {
                    value = Convert.ToString(value, CultureInfo.InvariantCulture);
                    return true;
                }

                if (value is IConvertible && (type.IsPrimitive || type == typeof(decimal)))
                {
                    value = Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
                    return true;
                }
            }
            catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is OverflowException || ex is ArgumentException)
            {
                return false;
            }

            return false;
        }

        static MethodInfo FindImplicitOperator(Type from, Type to)
        {
            foreach (var candidate in new[] { to, from })
            {
                var method = candidate.GetMethods(BindingFlags.Public | BindingFlags.Static)
                    .FirstOrDefault(m => m.Name == "op_Implicit" && m.ReturnType == to
                        && m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType.IsAssignableFrom(from));
                if (method != null)
                    return method;
            }
            return null;
        }

        internal static TypeConverter GetTypeConverter(Type type)
        {
            var attribute = type.GetCustomAttribute<TypeConverterAttribute>();
            if (attribute?.ConverterTypeName == null)
                return null;
            var converterType = Type.GetType(attribute.ConverterTypeName);
            return converterType == null ? null : Activator.CreateInstance(converterType) as TypeConverter;
        }
    }
}
