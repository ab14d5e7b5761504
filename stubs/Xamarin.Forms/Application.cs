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

        /// <summary>
        /// The file is written on the caller's thread before the task is returned, so a write error
        /// is thrown from this call itself. Xamarin.Forms saves the properties asynchronously.
        /// </summary>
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

            // The app keeps strings, booleans and numbers: each is written with its type code.
            static bool TryWrite(object value, out string type, out string text)
            {
                type = null;
                text = null;
                if (value == null)
                {
                    type = "null";
                    return true;
                }
                var code = Type.GetTypeCode(value.GetType());
                if (!(value is IConvertible convertible) || code == TypeCode.Object)
                    return false;
                type = code.ToString();
                text = convertible.ToString(CultureInfo.InvariantCulture);
                return true;
            }

            static bool TryRead(string type, string text, out object value)
            {
                value = null;
                if (type == "null")
                    return true;
                if (!Enum.TryParse(type, out TypeCode code) || code == TypeCode.Object || code == TypeCode.Empty || code == TypeCode.DBNull)
                    return false;
                value = Convert.ChangeType(text, code, CultureInfo.InvariantCulture);
                return true;
            }
        }
    }
}
