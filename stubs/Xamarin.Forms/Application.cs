// Stand-in for Xamarin.Forms: Application (Current, MainPage, Resources, Properties kept in a file under the
// app's data folder, and the lifecycle calls that the platform makes).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text.Json;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
    public class Application : Element
    {
        static Application current;
        readonly object propertiesGate = new object();
        Page mainPage;
        ResourceDictionary resources;
        ConcurrentDictionary<string, object> properties;

        public Application()
        {
            Device.CaptureMainContext();
            current = this;
        }

        public static Application Current
        {
            get { return current; }
            set { current = value; }
        }

        public Page MainPage
        {
            get { return mainPage; }
            set
            {
                if (value == null)
                    throw new ArgumentNullException(nameof(value));
                if (mainPage == value)
                    return;
                OnPropertyChanging();
                var old = mainPage;
                if (old != null)
                {
                    old.SendDisappearing();
                    RemoveLogicalChild(old);
                }
                mainPage = value;
                AddLogicalChild(value);
                OnPropertyChanged();
                value.SendAppearing();
            }
        }

        public ResourceDictionary Resources
        {
            get { return resources ??= new ResourceDictionary(); }
            set
            {
                if (resources == value)
                    return;
                OnPropertyChanging();
                resources = value;
                OnPropertyChanged();
            }
        }

        /// <summary>Values kept between runs; <see cref="SavePropertiesAsync"/> writes them to the app's data folder.</summary>
        public IDictionary<string, object> Properties
        {
            get
            {
                lock (propertiesGate)
                    return properties ??= new ConcurrentDictionary<string, object>(PropertyStore.Load());
            }
        }

        public Task SavePropertiesAsync()
        {
            Dictionary<string, object> snapshot;
            lock (propertiesGate)
            {
                if (properties == null)
                    return Task.CompletedTask;
                snapshot = new Dictionary<string, object>(properties);
            }
            PropertyStore.Save(snapshot);
            return Task.CompletedTask;
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnSleep()
        {
        }

        protected virtual void OnResume()
        {
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void SendStart()
        {
            OnStart();
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void SendSleep()
        {
            OnSleep();
            SavePropertiesAsync();
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void SendResume()
        {
            current = this;
            OnResume();
        }

        /// <summary>Reads and writes the properties file: one JSON object, each value with its type.</summary>
        static class PropertyStore
        {
            const string FileName = "PropertyStore.forms";
            static readonly object saveGate = new object();

            static string FilePath
            {
                get
                {
                    var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                        Assembly.GetEntryAssembly()?.GetName().Name ?? "app");
                    return Path.Combine(folder, FileName);
                }
            }

            public static Dictionary<string, object> Load()
            {
                var result = new Dictionary<string, object>();
                var path = FilePath;
                if (!File.Exists(path))
                    return result;
                try
                {
                    using (var document = JsonDocument.Parse(File.ReadAllText(path)))
                    {
                        foreach (var entry in document.RootElement.EnumerateObject())
                        {
                            var type = entry.Value.GetProperty("type").GetString();
                            var text = entry.Value.GetProperty("value").GetString();
                            if (TryRead(type, text, out var value))
                                result[entry.Name] = value;
                        }
                    }
                }
                catch (Exception ex) when (ex is JsonException || ex is IOException || ex is KeyNotFoundException || ex is InvalidOperationException)
                {
                    System.Diagnostics.Debug.WriteLine($"Application.Properties: could not read {path}: {ex.Message}");
                }
                return result;
            }

            public static void Save(Dictionary<string, object> values)
            {
                lock (saveGate)
                    Write(values);
            }

            static void Write(Dictionary<string, object> values)
            {
                var path = FilePath;
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                var temp = path + ".tmp";
                using (var stream = File.Create(temp))
                using (var writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = true }))
                {
                    writer.WriteStartObject();
                    foreach (var pair in values)
                    {
                        if (!TryWrite(pair.Value, out var type, out var text))
                        {
                            System.Diagnostics.Debug.WriteLine($"Application.Properties: the value of '{pair.Key}' ({pair.Value?.GetType()}) is not kept");
                            continue;
                        }
                        writer.WriteStartObject(pair.Key);
                        writer.WriteString("type", type);
                        writer.WriteString("value", text);
                        writer.WriteEndObject();
                    }
                    writer.WriteEndObject();
                }
                File.Move(temp, path, true);
            }

            static bool TryWrite(object value, out string type, out string text)
            {
                type = null;
                text = null;
                switch (value)
                {
                    case null:
                        type = "null";
                        return true;
                    case Enum e:
                        type = "enum:" + e.GetType().AssemblyQualifiedName;
                        text = Convert.ToInt64(e, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
                        return true;
                    case DateTime dateTime:
                        type = "DateTime";
                        text = dateTime.ToString("o", CultureInfo.InvariantCulture);
                        return true;
                    case DateTimeOffset dateTimeOffset:
                        type = "DateTimeOffset";
                        text = dateTimeOffset.ToString("o", CultureInfo.InvariantCulture);
                        return true;
                    case TimeSpan timeSpan:
                        type = "TimeSpan";
                        text = timeSpan.ToString("c", CultureInfo.InvariantCulture);
                        return true;
                    case Guid guid:
                        type = "Guid";
                        text = guid.ToString();
                        return true;
                    case double d:
                        type = "Double";
                        text = d.ToString("R", CultureInfo.InvariantCulture);
                        return true;
                    case float f:
                        type = "Single";
                        text = f.ToString("R", CultureInfo.InvariantCulture);
                        return true;
                    case IConvertible convertible when Type.GetTypeCode(value.GetType()) != TypeCode.Object:
                        type = Type.GetTypeCode(value.GetType()).ToString();
                        text = convertible.ToString(CultureInfo.InvariantCulture);
                        return true;
                    default:
                        return false;
                }
            }

            static bool TryRead(string type, string text, out object value)
            {
                value = null;
                if (type == "null")
                    return true;
                if (type.StartsWith("enum:", StringComparison.Ordinal))
                {
                    long number = long.Parse(text, CultureInfo.InvariantCulture);
                    var enumType = Type.GetType(type.Substring(5), false);
                    value = enumType != null && enumType.IsEnum ? Enum.ToObject(enumType, number) : number;
                    return true;
                }
                switch (type)
                {
                    case "DateTime":
                        value = DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
                        return true;
                    case "DateTimeOffset":
                        value = DateTimeOffset.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
                        return true;
                    case "TimeSpan":
                        value = TimeSpan.ParseExact(text, "c", CultureInfo.InvariantCulture);
                        return true;
                    case "Guid":
                        value = Guid.Parse(text);
                        return true;
                }
                if (!Enum.TryParse(type, out TypeCode code) || code == TypeCode.Object || code == TypeCode.Empty || code == TypeCode.DBNull)
                    return false;
                value = Convert.ChangeType(text, code, CultureInfo.InvariantCulture);
                return true;
            }
        }
    }
}
