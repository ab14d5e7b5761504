/*
 * Runs a two-step CSV import popup. LoadFile lets the user pick a file, reads its details through
 * FileUtil.GetCSVFileInfo, and fills the file name, delimiter and line-feed entries from the
 * detected values, with control characters shown in escaped form. ParseFileCommand turns those
 * escaped forms back into real characters, parses the raw text on a worker thread behind a spinner
 * popup, stores the setup and sensor sections, and switches to the second tab. LoadDataCommand
 * passes the file name and sensor data to LoadDataAction, hides the popup and clears CSVInfo. Each
 * command is enabled only once the previous step has produced its data, and BackCommand returns to
 * the first tab.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Essentials;
using Quavatia.CustomControls;
using Quavatia.Util;
using Quavatia.Resx;
using Quavatia.Views.Components;

namespace Quavatia.ViewModels
{
    public class LoadCSVPopupViewModel : PopupViewModelBase
    {
        /// <summary>
        /// Raw text of the picked file, taken from the "FileRawData" entry of CSVInfo in LoadFile
        /// and passed unchanged to FileUtil.ParseCSV.
        /// </summary>
        private string FileRawData;

        /// <summary>
        /// Shows the picked file's name; it is disabled, so the name comes only from LoadFile, and
        /// its hint is switched by the OnValueUpdated hook set in the constructor.
        /// </summary>
        public TextEntrySetting FileName { get; set; } = new TextEntrySetting("")
        {
            Hint = AppResources.SelectFile,
            IsEnabled = false
        };

        public SwitchSetting UseDetectedDelimiter { get; set; } = new SwitchSetting(true)
        {
            IsMainSetting = true,
            Hint = "Use detected delimiter",
            Children = new System.Collections.ObjectModel.ObservableCollection<ISettingViewModelBase>()
            {

            },
            IsEnabled = true
        };

        public TextEntrySetting Delimiter {get; set;} = new TextEntrySetting("")
        {
            Hint = "Detected delimiter",
            IsEnabled = false,
            EnableCondition = (setting) => 
            {
                // The entry is editable only when its parent switch is off, and evaluating the
                // condition also rewrites the hint; for example, with the parent on the entry is
                // disabled and reads "Detected delimiter".
                var enable = !setting.IsFatherEnabled;
                setting.Hint = enable ? "Choose custom delimiter" : "Detected delimiter";
                return enable;
            }
        };

        public SwitchSetting UseDetectedLineFeed { get; set; } = new SwitchSetting(true)
        {
            IsMainSetting = true,
            Hint = "Use detected line feed separator",
            Children = new System.Collections.ObjectModel.ObservableCollection<ISettingViewModelBase>()
            {

            },
            IsEnabled = true
        };

        public TextEntrySetting LineFeedSeparator {get; set;} = new TextEntrySetting("")
        {
            Hint = "Detected line separator",
            IsEnabled = false,
            EnableCondition = (setting) => 
            {
                // Same rule as the delimiter entry: editable only when the parent switch is off,
                // with the hint updated on every evaluation.
                var enable = !setting.IsFatherEnabled;
                setting.Hint = enable ? "Choose custom line separator" : "Detected line separator";
                return enable;
            }
        };

        /// <summary>
        /// Maps control characters to escaped text so they can be shown in a text entry, for
        /// example a tab becomes the two characters backslash and t. LoadFile maps keys to values
        /// for display and ParseFileCommand maps values back to keys before parsing; characters not
        /// listed, such as "," or ";", pass through as they are.
        /// </summary>
        private Dictionary<string, string> ReadableCharacters = new Dictionary<string, string>()
        {
            { "\n", "\\n" },
            { "\r\n", "\\r\\n" },
            { "\t", "\\t" },

        };

        private Dictionary<string, object> _CSVInfo;

        

        /// <summary>
        /// Equality is by reference, so assigning the same dictionary does nothing. A new value
        /// also notifies the two detected-value properties that read from it and re-evaluates
        /// ParseFileCommand, whose CanExecute needs CSVInfo to be non-null.
        /// </summary>
        public Dictionary<string, object> CSVInfo
        {
            get
            {
                return _CSVInfo;
            }
            set
            {
                if (value == _CSVInfo)
                {
                    return;
                }
                _CSVInfo = value;
                OnPropertyChanged(nameof(CSVInfo));
                OnPropertyChanged(nameof(DetectedDelimiter));
                OnPropertyChanged(nameof(DetectedLineFeedSeparator));
                ParseFileCommand.ChangeCanExecute();
            }
        }

        private Dictionary<string, object> _ParsedMeasurements;

        /// <summary>
        /// Holds the "SensorsData" section of the parse result, which LoadDataCommand hands to
        /// LoadDataAction; each change re-evaluates LoadDataCommand's CanExecute.
        /// </summary>
        public Dictionary<string, object> ParsedMeasurements
        {
            get => _ParsedMeasurements;
            set
            {
                if (value == _ParsedMeasurements)
                {
                    return;
                }
                _ParsedMeasurements = value;
                OnPropertyChanged(nameof(ParsedMeasurements));
                LoadDataCommand?.ChangeCanExecute();
            }
        }

        private Dictionary<string, object> _ParsedMeasurementInfo;

        /// <summary>
        /// Holds the "SetupData" section of the parse result; within this class it is read only by
        /// LoadDataCommand's CanExecute and is not passed on.
        /// </summary>
        public Dictionary<string, object> ParsedMeasurementInfo
        {
            get => _ParsedMeasurementInfo;
            set
            {
                if (value == _ParsedMeasurementInfo)
                {
                    return;
                }
                _ParsedMeasurementInfo = value;
                OnPropertyChanged(nameof(ParsedMeasurementInfo));
                LoadDataCommand?.ChangeCanExecute();
            }
        }
        
        private bool _ShowAdvancedSettings = false;

        /// <summary>
        /// Shows the generic load-file text on the first tab and the picked file's name on the
        /// second; IsFirstTabVisible raises its change notification.
        /// </summary>
        public string PopupTitle 
        {
            get => IsFirstTabVisible ? AppResources.LoadFile : FileName?.SettingValue;
        }

        private bool _IsFirstTabVisible = true;

        public Command LoadFile { get; }
        public Command ParseFileCommand { get; }
        public Command LoadDataCommand { get; }
        public Command BackCommand {get; }
        /// <summary>
        /// Receives the file name and the sensor dictionary when data is loaded; if it is unset,
        /// LoadDataCommand still hides the popup and clears CSVInfo.
        /// </summary>
        public Action<string, Dictionary<string, object>> LoadDataAction {get; set;}
        public Command ToggleAdvanceSettingsVisibilityCommand { get; }
        public bool ShowAdvancedSettings
        {
            get => _ShowAdvancedSettings;
            set
            {
                if (value == _ShowAdvancedSettings)
                {
                    return;
                }
                _ShowAdvancedSettings = value;
                OnPropertyChanged(nameof(ShowAdvancedSettings));
            }
        }

        public bool IsFirstTabVisible
        {
            get => _IsFirstTabVisible;
            set
            {
                if (value == _IsFirstTabVisible)
                {
                    return;
                }
                _IsFirstTabVisible = value;
                OnPropertyChanged(nameof(IsFirstTabVisible));
                OnPropertyChanged(nameof(PopupTitle));
            }
        }
        /// <summary>
        /// Returns the raw detected character from CSVInfo rather than the escaped display form; it
        /// is null when there is no info, the key is missing or the value is not a string.
        /// </summary>
        public string DetectedDelimiter
        {
            get
            {
                if (CSVInfo == null)
                {
                    return null;
                }
                CSVInfo.TryGetValue("DetectedDelimiter", out object delimiter);
                return delimiter as string;
            }
        }

        public string DetectedLineFeedSeparator
        {
            get
            {
                if (CSVInfo == null)
                {
                    return null;
                }
                CSVInfo.TryGetValue("DetectedLineFeed", out object lineFeed);
                return lineFeed as string;
            }
        }


        /// <summary>
        /// Tapping the curtain may close this popup, because the base CurtainTouchedCommand is
        /// enabled only while CancelOnCurtainTouch is true.
        /// </summary>
        public LoadCSVPopupViewModel() : base()
        {
            CancelOnCurtainTouch = true;
            // File filters differ by platform: an extension on UWP, uniform type identifiers on
            // iOS and MIME types on Android.
            LoadFile = new Command(async id =>
            {
                PickOptions options = new PickOptions
                {
                    PickerTitle = "Please pick a file",
                    FileTypes = new FilePickerFileType(new Dictionary<DevicePlatform, IEnumerable<string>>
                            {
                                { DevicePlatform.UWP, new[] { ".csv" } },
                                {
                                    DevicePlatform.iOS, new[] 
                                    { 
                                        "public.plain-text", 
                                        "public.text", 
                                        "public.comma-separated-values-text",
                                    }
                                },
                                {
                                    DevicePlatform.Android, new[] 
                                    { 
                                        "text/*",
                                        "text/plain"
                                    }
                                },
                            })
                };

                (bool userPickedFile, FileResult file) = await FileUtil.PickFile(options);
                // When the user cancels the picker, the current file and settings stay as they
                // are.
                if (!userPickedFile)
                {
                    return;
                }
                // The assignment goes through the CSVInfo setter, so the detected-value bindings
                // and ParseFileCommand's state refresh before the entries are filled.
                CSVInfo = await FileUtil.GetCSVFileInfo(file);
                if (CSVInfo == null)
                {
                    // Error on file parsing.
                    FileName.SettingValue = "";
                    return;
                }
                CSVInfo.TryGetValue("FileName", out object fileNameObj);
                CSVInfo.TryGetValue("FileRawData", out object rawDataObj);
                CSVInfo.TryGetValue("DetectedLineFeed", out object lineFeedSeparator);
                CSVInfo.TryGetValue("DetectedDelimiter", out object delimiter);
                // If either separator was not detected, the entries keep their earlier text while
                // CSVInfo stays set, so whether parsing is enabled then depends on that text.
                if (lineFeedSeparator == null || delimiter == null)
                {
                    return;
                }
                // The current value and DefaultValue of each entry are given the same text.
                FileName.SettingValue = fileNameObj as string;
                FileName.DefaultValue = fileNameObj as string;
                FileRawData = rawDataObj as string;
                // For example, a detected "\r\n" is shown as the four characters backslash, r,
                // backslash, n, while a detected ";" is not in the table and is shown unchanged.
                if (ReadableCharacters.TryGetValue(lineFeedSeparator as string, out string readableLineFeed))
                {
                    lineFeedSeparator = readableLineFeed;
                }
                LineFeedSeparator.SettingValue = lineFeedSeparator as string;
                LineFeedSeparator.DefaultValue = lineFeedSeparator as string;

                if (ReadableCharacters.TryGetValue(delimiter as string, out string readableDelimiter))
                {
                    delimiter = readableDelimiter;
                }

                Delimiter.SettingValue = delimiter as string;
                Delimiter.DefaultValue = delimiter as string;
            });
            // The parse step shows a spinner, restores real separator characters, parses off the
            // UI thread, then brings this popup back on the second tab.
            ParseFileCommand = new Command(async () =>
            {
                PopupViewModelBase loadingView = new PopupViewModelBase()
                {
                    CurtainStyle = Styles.BoxViewStyles.LightWhiteCurtain,
                    CancelOnCurtainTouch = false
                };
                // Replaces the app popup content with a spinner bound to loadingView;
                // CancelOnCurtainTouch is false there, so taps cannot dismiss it during parsing.
                App.AppModel.SetAppPopupContentAction(new IsBussySpinnerPopup()
                {
                    BindingContext = loadingView,
                    Color = Styles.Colors.Accent,
                    Opacity = 0.7,
                }, null, false);
                // The reverse lookup runs by value and overwrites the entry in place, so after
                // parsing the entry holds the real character, for example a tab instead of the
                // text backslash and t.
                if (ReadableCharacters.ContainsValue(LineFeedSeparator.SettingValue))
                {
                    LineFeedSeparator.SettingValue = ReadableCharacters.FirstOrDefault(x => x.Value == LineFeedSeparator.Value).Key;
                }
                if (ReadableCharacters.ContainsValue(Delimiter.SettingValue))
                {
                    Delimiter.SettingValue = ReadableCharacters.FirstOrDefault(x => x.Value == Delimiter.Value).Key;
                }
                // Task.Run keeps the UI thread free to draw the spinner while the text is split;
                // the await then continues in the calling context.
                Dictionary<string, object> parsedFile = await Task.Run(() =>  FileUtil.ParseCSV(
                    FileRawData, 
                    LineFeedSeparator.SettingValue, 
                    Delimiter.SettingValue));
                // The spinner is hidden first, and then this view model's own content is put back
                // as the app popup.
                loadingView.IsVisible = false;
                App.AppModel.SetAppPopupContentAction(new LoadFilePopupContent()
                {
                    BindingContext = this
                }, null, false);
                // If parsing returns null, both results become null, so LoadDataCommand stays
                // disabled even though the second tab is still shown.
                ParsedMeasurementInfo = parsedFile != null ? parsedFile["SetupData"] as Dictionary<string, object> : null;
                ParsedMeasurements = parsedFile != null ? parsedFile["SensorsData"] as Dictionary<string, object> : null;
                IsFirstTabVisible = false;
            },
            () => CSVInfo != null && Delimiter.SettingValue != "" && LineFeedSeparator.SettingValue != "");
            // Only the sensor data is handed on; clearing CSVInfo afterwards disables
            // ParseFileCommand until another file is picked.
            LoadDataCommand = new Command(() =>
            {   
                LoadDataAction?.Invoke(FileName.SettingValue, ParsedMeasurements);
                IsVisible = false;
                CSVInfo = null;
            },
            () => ParsedMeasurementInfo != null && ParsedMeasurements != null);
            // Going back only switches the tab and title; the parsed results are kept.
            BackCommand = new Command(() => IsFirstTabVisible = true);
            ToggleAdvanceSettingsVisibilityCommand = new Command(() => ShowAdvancedSettings = !ShowAdvancedSettings);
            // The hint reads "File name" once a name is present and falls back to the select-file
            // prompt when the name is empty.
            FileName.OnValueUpdated = (name)=>FileName.Hint = name != "" ? "File name" : AppResources.SelectFile;
            LineFeedSeparator.OnValueUpdated = (value) => ParseFileCommand.ChangeCanExecute();
            Delimiter.OnValueUpdated = (value) => ParseFileCommand.ChangeCanExecute();
        }
    }
}
