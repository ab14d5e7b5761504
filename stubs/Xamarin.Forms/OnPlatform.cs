// Stand-in for Xamarin.Forms: OnPlatform<T> and On, the per-platform values written in XAML
// (<OnPlatform x:TypeArguments="..."><On Platform="Android, iOS" Value="..."/></OnPlatform>).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Xamarin.Forms
{
    [ContentProperty(nameof(Value))]
    public class On
    {
        [TypeConverter(typeof(ListStringTypeConverter))]
        public IList<string> Platform { get; set; }

        public object Value { get; set; }
    }

    [ContentProperty(nameof(Platforms))]
    public class OnPlatform<T>
    {
        bool hasDefault;
        T defaultValue;

        public T Default
        {
            get { return defaultValue; }
            set
            {
                hasDefault = true;
                defaultValue = value;
            }
        }

        public IList<On> Platforms { get; } = new List<On>();

        /// <summary>The value given for the running platform (Device.RuntimePlatform), else Default.</summary>
        public static implicit operator T(OnPlatform<T> onPlatform)
        {
            foreach (var on in onPlatform.Platforms)
            {
                if (on.Platform == null || !on.Platform.Contains(Device.RuntimePlatform))
                    continue;
                object value = on.Value;
                if (ValueConversion.TryConvert(ref value, typeof(T)))
                    return (T)value;
            }
            return onPlatform.hasDefault ? onPlatform.defaultValue : default(T);
        }
    }

    /// <summary>Reads "a, b, c" as a list of strings.</summary>
    public class ListStringTypeConverter : TypeConverter
    {
        public override object ConvertFromInvariantString(string value)
        {
            if (value == null)
                return null;
            return value.Split(',').Select(s => s.Trim()).Where(s => s.Length > 0).ToList();
        }
    }
}
