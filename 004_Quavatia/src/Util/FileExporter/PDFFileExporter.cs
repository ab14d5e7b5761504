/*
 * Describes a PDF export option with a language picker. The constructor fills the picker with
 * eight cultures and preselects the app's current neutral culture, or English if that culture is
 * not among them. GetStream asks the supplied callback for placeholder values, passing this
 * exporter so the callback can read the picked language. It then fills the template and returns
 * the rewound PDF stream.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Quavatia.Resx;
using Quavatia.ViewModels;
using Syncfusion.DocIO.DLS;

namespace Quavatia.Util.FileExporter
{
    public class PDFFileExporter : IFileExporter
    {
        public PDFFileExporter(
            Func<PDFFileExporter, Task<Dictionary<string, object>>> getReplaceInTemplateDic,
            string defaultTemplatePath,
            FontRequest fontRequest = null) {

            TemplatePath = defaultTemplatePath;

            // Order matters: the Chinese entries at indices 6 and 7 are relabelled below, and the
            // preselected option is found by its position in this list.
            var possibleCultures = new List<System.Globalization.CultureInfo> {
                new System.Globalization.CultureInfo("en"),
                new System.Globalization.CultureInfo("es"),
                new System.Globalization.CultureInfo("fr"),
                new System.Globalization.CultureInfo("de"),
                new System.Globalization.CultureInfo("it"),
                new System.Globalization.CultureInfo("ko"),
                new System.Globalization.CultureInfo("zh-Hans"),
                new System.Globalization.CultureInfo("zh-Hant")
            };

            // Each option pairs the native name, with its first letter uppercased (for example
            // "Français" for fr), with the IETF tag as the value.
            var possibleLanguageTuples = possibleCultures.Select(
                culture => new Tuple<string, string>(
                    culture.NativeName[0].ToString().ToUpper() + culture.NativeName.Substring(1),
                    culture.IetfLanguageTag)
            ).ToList();

            possibleLanguageTuples[6] = new Tuple<string, string>("简体中文", possibleLanguageTuples[6].Item2);
            possibleLanguageTuples[7] = new Tuple<string, string>("繁體中文", possibleLanguageTuples[7].Item2);

            LanguagePicker.Options = new System.Collections.ObjectModel.ObservableCollection<Tuple<string, string>>(possibleLanguageTuples);

            // FirstOrDefault falls back to en, the first culture in the list.
            var fileLanguageCulture = possibleCultures.Contains(App.Localizer.CurrentNeutralCultureInfo) 
                ? App.Localizer.CurrentNeutralCultureInfo 
                : possibleCultures.FirstOrDefault();

            LanguagePicker.SettingValue = possibleLanguageTuples[possibleCultures.IndexOf(fileLanguageCulture)];

            GetStream = async () => {
                // Runs on every GetStream call, so the values reflect the current picker
                // selection.
                var replaceInTemplate = await getReplaceInTemplateDic(this);

                WordDocument doc = WordUtil.OpenDocument(TemplatePath);
                WordDocument replacedDoc = doc?.FindAndReplace(replaceInTemplate);

                // SaveDocumentAsPDF disposes the Word document, so each call reopens the template.
                var stream = replacedDoc.SaveDocumentAsPDF(fontRequest);
                stream.Position = 0;

                return stream;
            };
        }

        public PickerSetting<Tuple<string, string>> LanguagePicker { get; } =
            new PickerSetting<Tuple<string, string>>(null, null, nameof(LanguagePicker)) { Hint = AppResources.FileLanguage, IsEnabled = true };

        public Func<Task<MemoryStream>> GetStream { get; }
        public bool IsSelected { get; set; }
        private string TemplatePath { get; set; }

        public string ExtensionShortLabel => "pdf";

        public string ExtensionLongLabel => "Portable Document Format";

        public string Icon => "\uF1C1";

        public string IconFontFamily => "FontAwesomeSolid";

        public string MeasurementComment { get; set; }
    }
}
