/*
 * Writes text and in-memory streams to files, bundles several exports into one zip, and hands
 * files to the platform share sheet or file launcher. It also builds the app's CSV measurement
 * files and reads them back. Every writer starts with WriteConfiguration: a language row whose
 * second cell holds the culture name, a timestamp row, then one row per setting. After that block
 * it emits a heading row and data rows. ParseCSV and LoadData depend on that layout. They read the
 * culture from row 0, cell 1, take the parameters up to the first all-empty row, and treat the row
 * after it as the heading. StoreFileAsync, ShareFileAsync and LaunchFileAsync are replaceable
 * delegates that default to the static implementations here, and StoreMultipleFiles stores through
 * StoreFileAsync.
 */
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using Quavatia.Models;
using Quavatia.Resx;
using Quavatia.Util;
using Quavatia.ViewModels;
using Quavatia.ViewModels.Sensor.Interfaces;
using Quavatia.ViewModels.SystemSpecific.QE;
using Quavatia.ViewModels.SystemSpecific.QE.QE2008;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Quavatia
{
    public static class FileUtil
    {
        /// <summary>
        /// Writes fileStr to a file named fileName in the MyDocuments folder and returns its full
        /// path. Any exception is reported to App Center Crashes and turned into a null return,
        /// which LaunchFile treats as nothing to open.
        /// </summary>
        public static string WriteLocal(string fileName, string fileStr)
        {
            string rootPath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            string fullPath = Path.Combine(rootPath, fileName);
            try
            {
                WriteFile(fileStr, fullPath);
                return fullPath;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(new Exception($"File write exception for {fullPath}", ex));
                return null;
            }
        }

        /// <summary>
        /// append is false, so an existing file is overwritten rather than extended; Encoding.UTF8
        /// also writes the UTF-8 byte order mark at the start of the file.
        /// </summary>
        static StreamWriter GetStreamWriter(string path) => new StreamWriter(path, false, System.Text.Encoding.UTF8);

        /// <summary>
        /// Unlike WriteLocal this does not catch anything, so I/O errors propagate to the caller.
        /// </summary>
        public static void WriteFile(string fileStr, string fullPath)
        {
            using (var streamWriter = GetStreamWriter(fullPath))
            {
                streamWriter.Write(fileStr);
                streamWriter.Close();
            }
        }

        #region File Handling Handlers

        /// <summary>
        /// Settable so the storage step can be swapped out; StoreMultipleFiles always stores
        /// through this property rather than calling StoreFile directly.
        /// </summary>
        public static StoreFileHandlerDelegate StoreFileAsync { get; set; } = StoreFile;
        public delegate Task<string> StoreFileHandlerDelegate(string fileName, MemoryStream memStream, string folderPath = null);
        /// <summary>
        /// Copies the whole content of memStream into fileName under specialFolder, or under
        /// MyDocuments when specialFolder is null. It then closes the stream, so the caller must
        /// not use memStream afterwards.
        /// </summary>
        public static async Task<string> StoreFile(string fileName, MemoryStream memStream, string specialFolder = null)
        {
            string rootPath = specialFolder ?? Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            string fullPath = Path.Combine(rootPath, fileName);

            using (var stream = new FileStream(fullPath, FileMode.Create))
            {
                // GetBuffer returns the backing array, which can be longer than the data, so the
                // count is limited to Length; writing starts at offset 0 whatever the stream's
                // current Position is.
                await stream.WriteAsync(memStream.GetBuffer(), 0, (int)memStream.Length);
            }

            memStream.Close();
            memStream.Dispose();

            return fullPath;
        }

        /// <summary>
        /// Collects one stream per selected exporter. With two or more it writes them into a zip
        /// named after fileName with a "zip" extension; with exactly one it stores that stream
        /// under its own extension. Returns the stored path.
        /// </summary>
        public static async Task<string> StoreMultipleFiles(string fileName, IList<Util.FileExporter.IFileExporter> exporters)
        {
            var files = new List<KeyValuePair<string, MemoryStream>>();

            foreach (Util.FileExporter.IFileExporter fileExport in exporters)
            {
                // Unselected exporters are skipped; each selected exporter's GetStream runs on the
                // thread pool and is awaited before the next one starts.
                if (fileExport.IsSelected)
                    files.Add(new KeyValuePair<string, MemoryStream>(fileExport.ExtensionShortLabel, await Task.Run(async () => await fileExport.GetStream.Invoke())));
            }

            string fullPath = string.Empty;
            using (MemoryStream memoryStream = new MemoryStream())
            {
                // With no selected exporter the else branch is taken and First throws
                // InvalidOperationException.
                if (files.Count > 1)
                {
                    // leaveOpen is true so memoryStream stays usable after the archive is
                    // disposed; the archive must be disposed (end of this using) before storing,
                    // because that is when the zip's central directory is written.
                    using (ZipArchive archive = new ZipArchive(memoryStream, ZipArchiveMode.Create, true))
                    {
                        foreach (var fileStream in files)
                        {
                            // Entry names reuse fileName with its extension replaced by the
                            // exporter's label, e.g. "log.csv" with labels "csv" and "xlsx" gives
                            // entries "log.csv" and "log.xlsx" inside "log.zip".
                            ZipArchiveEntry file = archive.CreateEntry(Path.ChangeExtension(fileName, fileStream.Key));

                            using (Stream entryStream = file.Open())
                            {
                                fileStream.Value.CopyTo(entryStream);
                            }
                        }
                    }
                    // The rewritten memoryStream is handed over whole; StoreFile writes from
                    // offset 0 up to Length regardless of Position.
                    fullPath = await StoreFileAsync(Path.ChangeExtension(fileName, "zip"), memoryStream);
                }
                else
                {
                    // Single export: its stream is copied from its current position into
                    // memoryStream so the same storage path is used as for the zip.
                    var file = files.First();
                    file.Value.CopyTo(memoryStream);
                    fullPath = await StoreFileAsync(Path.ChangeExtension(fileName, file.Key), memoryStream);
                }
            }

            // The exporters' streams are disposed here, after their content has been copied into
            // memoryStream.
            foreach (var file in files)
                file.Value.Dispose();

            return fullPath;
        }

        public delegate Task ShareFileHandlerDelegate(string fullPath, Rect? bounds = null);
        public static ShareFileHandlerDelegate ShareFileAsync { get; set; } = ShareFile;
        /// <summary>
        /// Opens the system share sheet for the file at fullPath. bounds only matter on iOS
        /// tablets, where they become PresentationSourceBounds. On every other platform and idiom
        /// an empty rectangle is passed.
        /// </summary>
        public static async Task ShareFile(string fullPath, Rect? bounds)
        {
            // The Rect values are truncated to int; with no bounds a zero-sized rectangle at (0,
            // 20) is used.
            var viewBounds = bounds != null ? new System.Drawing.Rectangle((int)bounds?.X, (int)bounds?.Y, (int)bounds?.Width, (int)bounds?.Height)
                : new System.Drawing.Rectangle(0, 20, 0, 0);
            await Share.RequestAsync(new ShareFileRequest(new ShareFile(fullPath))
            {
                PresentationSourceBounds = (Device.RuntimePlatform == @"iOS") && (Device.Idiom == TargetIdiom.Tablet) ?
                    viewBounds : System.Drawing.Rectangle.Empty
            });
        }

        public delegate Task LaunchFileHandlerDelegate(string fullPath);
        public static LaunchFileHandlerDelegate LaunchFileAsync { get; set; } = LaunchFile;
        /// <summary>
        /// A null path, such as the failure result of WriteLocal, is ignored instead of being
        /// passed to the launcher.
        /// </summary>
        public static async Task LaunchFile(string fullPath)
        {
            if (fullPath != null)
                await Launcher.OpenAsync(new OpenFileRequest(Path.GetFileName(fullPath), new ReadOnlyFile(fullPath)));
        }

        #endregion

        #region Data Logger Strings
        /// <summary>
        /// The flag is false only when the picker threw; the exception is discarded. A true flag
        /// can still come with a null FileResult, which GetCSVFileInfo and LoadData both accept and
        /// map to null.
        /// </summary>
        public static async Task<(bool, FileResult)> PickFile(PickOptions options)
        {
            try
            {
                return (true, await FilePicker.PickAsync(options));
            }
            catch (Exception)
            {
            }

            return (false, null);
        }

        /// <summary>
        /// Builds the CSV for a data logger: the configuration block, a heading row, then one row
        /// per distinct X value across all series. Each row has one column per series.
        /// </summary>
        public static string DataLogString(DataLoggerBase logger)
        {
            // Keyed by X so rows come out in ascending X order even when series were sampled at
            // different times; each array has one slot per series, and null means that series has
            // no point at this X.
            var dataCache = new SortedList<double, double?[]>();
            for (int i = 0; i < logger.Series.Count; i++)
            {
                SeriesViewModel sensorSeries = logger.Series[i];
                // A point whose X already exists only fills column i, so points from different
                // series at the same X share one row; a second point of the same series at the
                // same X overwrites the first.
                sensorSeries.HistoryDo(p =>
                {
                    if (!dataCache.ContainsKey(p.X))
                        dataCache.Add(p.X, new double?[logger.Series.Count]);

                    dataCache[p.X][i] = p.Y;
                });
            }

            // Example: series A with points at X 0 and 1, series B at X 1 and 2, gives rows
            // 0:[a0,null], 1:[a1,b1], 2:[null,b2].
            CsvWriter csvText = new CsvWriter();

            WriteConfiguration(
                new List<ISettingViewModelBase>()
                {
                    QEParametersModel.OperatorName,
                    QEParametersModel.MachineName,
                    QEParametersModel.BarDiameter,
                    QEParametersModel.YoungsModulus,
                    QEParametersModel.EnableBorehole,
                    App.AppSettings.ShowSignificantFiguresOnly
                },
                csvText);

            // This extra LineFeed after the setting rows separates the parameters from the table
            // heading; the readers take the heading from the row after the first all-empty row.
            csvText.LineFeed();

            // ParseCSV splits this first heading cell on " / " and reads the part after it as the
            // unit, e.g. "Time / µε" gives "µε".
            csvText.Put(logger.AxisTitleX + " / " + logger.AxisTitleY);

            // Labels listed in SensorLabels get the SensorLabel prefix; other series keep their
            // label unchanged.
            foreach (SeriesViewModel sensorSeries in logger.Series)
                csvText.Put(logger.SensorLabels.Contains(sensorSeries.Label) ? AppResources.SensorLabel + " " + sensorSeries.Label : sensorSeries.Label);

            // Column 0 holds the formatted X; column k holds series k-1 or Placeholder.
            // GetNumberString goes through float, so only about seven significant digits survive
            // and the current culture's decimal separator is used.
            string[][] dataList = new string[dataCache.Keys.Count][];
            // Each iteration writes only its own dataList[index] and only reads dataCache, so rows
            // can be formatted in parallel; the forward fill below needs all rows finished first.
            Parallel.For(0, dataCache.Keys.Count, index =>
            {
                double key = dataCache.Keys[index];
                dataList[index] = new string[dataCache[key].Length + 1];
                dataList[index][0] = GetNumberString(key);
                for (int i = 1; i < dataList[index].Length; i++)
                {
                    if (dataCache[key][i - 1].HasValue)
                        dataList[index][i] = GetNumberString(dataCache[key][i - 1]);
                    else
                        dataList[index][i] = AppResources.Placeholder;
                }
            });

            // Sequential forward fill: a Placeholder cell takes the value from the row above,
            // which may itself have been filled. In the example, row 2 column A becomes a1's text,
            // while row 0 column B stays Placeholder because the first row has nothing above it.
            for (int i = 0; i < dataList.Length; i++)
                for (int y = 1; y < dataList[i].Length; y++)
                {
                    if (dataList[i][y] == AppResources.Placeholder && i != 0)
                        dataList[i][y] = dataList[i - 1][y];
                }

            // Filled cells are ordinary number strings, so reading this file back yields a point
            // for every filled cell, not only for the originally sampled ones.
            csvText.PutChunk(dataList.Select(array => array.ToList()).ToList());

            return csvText.ToString();
        }

        /// <summary>
        /// Returns null for a null file. Otherwise it reads the whole file as text and returns its
        /// name, the raw text, and the line feed and delimiter detected by CsvReader. The last
        /// three match the parameters ParseCSV expects.
        /// </summary>
        public static async Task<Dictionary<string, object>> GetCSVFileInfo(FileResult file)
        {
            if (file == null)
                return null;

            Dictionary<string, object> fileInfo = new Dictionary<string, object>() { { "FileName", file.FileName } };

            string rawData;
            using (StreamReader reader = new StreamReader(await file.OpenReadAsync()))
            {
                rawData = reader.ReadToEnd();
            }

            fileInfo.Add("FileRawData", rawData);

            (string detectedLineFeed, string detectedDelimiter) = CsvReader.DetectCSVParameters(rawData);

            fileInfo.Add("DetectedLineFeed", detectedLineFeed);
            fileInfo.Add("DetectedDelimiter", detectedDelimiter);

            return fileInfo;
        }

        /// <summary>
        /// Parses CSV text in the layout produced by WriteConfiguration plus a data table. It
        /// returns "SetupData", which holds the translated parameters plus the unit, and
        /// "SensorsData", which holds the unit plus one point collection per sensor. Any exception
        /// during parsing makes the whole result null.
        /// </summary>
        public static Dictionary<string, object> ParseCSV(string file, string lineFeedDelimiter, string delimiter)
        {
            if (file == null)
                throw new ArgumentNullException("File");

            List<string[]> parsedData = CsvReader.ParseData(file, lineFeedDelimiter, delimiter);

            int parametersStartIndex = 1;
            // Index of the first row whose cells are all empty strings; if there is none, Find
            // gives null, IndexOf gives -1, no parameters are read and row 0 is treated as the
            // heading row.
            int parametersEndIndex = parsedData.IndexOf(parsedData.Find(line => !line.Any(s => s != "")));

            // A missing second cell in row 0 or an unknown culture name falls back to the app's
            // current neutral culture; row 0 is then not a language row, so parameters start at
            // row 0.
            CultureInfo fileCulture;
            try
            {
                string cultureIdentifier = parsedData[0][1];
                fileCulture = new CultureInfo(cultureIdentifier);
            }
            catch (Exception ex) when (ex is System.Globalization.CultureNotFoundException || ex is System.IndexOutOfRangeException)
            {
                fileCulture = App.Localizer.CurrentNeutralCultureInfo;
                parametersStartIndex = 0;
            }

            Dictionary<string, object> returnData = new Dictionary<string, object>
            {
                { "SetupData", null },
                { "SensorsData", null }
            };

            try
            {
                Dictionary<string, object> setupData = new Dictionary<string, object>();
                Dictionary<string, object> sensorsAndUnitsData = new Dictionary<string, object>();
                // Rows between the language row and the blank row; every one needs at least two
                // cells, and two keys that translate the same make Add throw, both of which end in
                // a null result.
                List<string[]> parameters = parsedData
                    .Take(parametersEndIndex)
                    .Skip(parametersStartIndex)
                    .ToList();
                // The heading row: its first cell holds "X title / unit", the remaining cells are
                // the sensor labels in column order.
                string sensorsAndUnits = parsedData.ElementAt(parametersEndIndex + 1).First();
                string[] sensorsLabels = parsedData.ElementAt(parametersEndIndex + 1)
                    .Skip(1)
                    .ToArray();
                // Data rows start right after the heading and stop at the first row with one cell
                // or fewer, so trailing content after the table is ignored.
                var measurementsData = parsedData
                    .Skip(parametersEndIndex + 2)
                    .TakeWhile(r => r.Count() > 1)
                    .ToList();

                foreach (string[] row in parameters)
                {
                    string key = Translate.SentenceToCurrentLanguage(row[0], fileCulture);
                    setupData.Add(key, Translate.ToCurrentLanguage(row[1], fileCulture));
                }

                // A heading cell without " / " has no element [1], which throws and makes the
                // method return null.
                string unitsFromSensorsLabels = sensorsAndUnits.Split(new[] { " / " }, StringSplitOptions.RemoveEmptyEntries)[1];
                setupData.Add(AppResources.Unit, Translate.SentenceToCurrentLanguage(unitsFromSensorsLabels, fileCulture));

                sensorsAndUnitsData.Add(AppResources.Unit, Translate.SentenceToCurrentLanguage(unitsFromSensorsLabels, fileCulture));

                returnData["SetupData"] = setupData;

                List<ObservableCollection<Point2D>> sensorsData = new List<ObservableCollection<Point2D>>();
                foreach (string column in sensorsLabels)
                    sensorsData.Add(new ObservableCollection<Point2D>());

                // X and Y use the file culture's number format, so a file written with comma
                // decimals is read back correctly when its language row names that culture; any
                // non-numeric cell makes the whole parse fail.
                foreach (string[] row in measurementsData)
                {
                    int sensorIndex = 0;
                    var x = double.Parse(row[0], fileCulture.NumberFormat);
                    foreach (ObservableCollection<Point2D> sensor in sensorsData)
                    {
                        sensorIndex++;
                        {
                            // Empty and Placeholder cells are skipped, so each sensor only gets
                            // points where it has a value; sensorIndex still advances, keeping
                            // columns aligned.
                            if (row[sensorIndex] == "" || row[sensorIndex] == AppResources.Placeholder)
                            {
                                continue;
                            }
                            var y = double.Parse(row[sensorIndex], fileCulture.NumberFormat);
                            sensor.Add(new Point2D() { X = x, Y = y });
                        }
                    }
                }

                // IndexOf returns the first matching position, so each label is paired with its
                // column's points; the Unit entry was added first, and a label translating to the
                // same key throws.
                foreach (string label in sensorsLabels)
                {
                    int index = sensorsLabels.IndexOf(label);
                    sensorsAndUnitsData.Add(Translate.SentenceToCurrentLanguage(label, fileCulture), sensorsData.ElementAt(index));
                }

                returnData["SensorsData"] = sensorsAndUnitsData;
            }
            catch (Exception)
            {
                return null;
            }

            return returnData;
        }



        /// <summary>
        /// Reads a picked file and parses it into one flat dictionary: "FileName", each parameter
        /// row as translated key/value, and one point collection per sensor label. Returns null on
        /// a null file or any parse error.
        /// </summary>
        public static async Task<Dictionary<string, object>> LoadData(FileResult file)
        {
            if (file == null)
                return null;

            string rawData;
            using (StreamReader reader = new StreamReader(await file.OpenReadAsync()))
            {
                rawData = reader.ReadToEnd();
            }

            // Uses CsvReader's default line feed and delimiter, unlike ParseCSV, which takes
            // detected ones.
            var parsedData = CsvReader.ParseData(rawData);

            int parametersStartIndex = 1;
            int parametersEndIndex = parsedData.IndexOf(parsedData.Find(line => !line.Any(s => s != "")));

            CultureInfo fileCulture;
            try
            {
                string cultureIdentifier = parsedData[0][1];
                fileCulture = new CultureInfo(cultureIdentifier);
            }
            catch (Exception ex) when (ex is CultureNotFoundException || ex is System.IndexOutOfRangeException)
            {
                fileCulture = App.Localizer.CurrentNeutralCultureInfo;
                parametersStartIndex = 0;
            }

            // Setup keys and sensor labels share this one dictionary with "FileName", so a
            // duplicate key anywhere makes Add throw and the method return null.
            Dictionary<string, object> returnData = new Dictionary<string, object>() { { "FileName", file.FileName } };
            try
            {
                var setupData = parsedData
                    .Take(parametersEndIndex)
                    .Skip(parametersStartIndex)
                    .ToList();
                var sensorsLabels = parsedData.ElementAt(parametersEndIndex + 1)
                    .Skip(1)
                    .ToArray();
                var measurementsData = parsedData
                    .Skip(parametersEndIndex + 2)
                    .TakeWhile(r => r.Count() > 1)
                    .ToList();

                // Keys are translated with ToCurrentLanguage here, not SentenceToCurrentLanguage
                // as in ParseCSV.
                foreach (string[] row in setupData)
                {
                    string key = Translate.ToCurrentLanguage(row[0], fileCulture);
                    returnData.Add(key, Translate.ToCurrentLanguage(row[1], fileCulture));
                }

                var sensorsData = new List<ObservableCollection<Point2D>>();
                foreach (string column in sensorsLabels)
                    sensorsData.Add(new ObservableCollection<Point2D>());

                foreach (string[] row in measurementsData)
                {
                    int sensorIndex = 0;
                    var x = double.Parse(row[0], fileCulture.NumberFormat);
                    foreach (ObservableCollection<Point2D> sensor in sensorsData)
                    {
                        sensorIndex++;
                        {
                            if (row[sensorIndex] == "" || row[sensorIndex] == AppResources.Placeholder)
                            {
                                continue;
                            }
                            var y = double.Parse(row[sensorIndex], fileCulture.NumberFormat);
                            sensor.Add(new Point2D() { X = x, Y = y });
                        }
                    }
                }

                // No unit entry is produced here. Each label is translated cumulatively, one more
                // word at a time. For "Sensor 1", "Sensor" is translated to T first, a space is
                // added, and "T 1" is then translated as a whole.
                foreach (string label in sensorsLabels)
                {
                    int index = sensorsLabels.IndexOf(label);
                    string key = "";
                    string[] labelComponents = label.Split(' ');
                    foreach (string substring in labelComponents)
                    {
                        key += substring;
                        key = Translate.ToCurrentLanguage(key, fileCulture);
                        if (!substring.Equals(labelComponents.Last()))
                            key += " ";
                    }
                    returnData.Add(key, sensorsData.ElementAt(index));
                }
            }
            catch
            {
                return null;
            }
            return returnData;
        }

        /// <summary>
        /// Bending export: configuration block, blank row, then a max-tension row labelled with the
        /// selected unit and an angle row. Each value is the measurement's ValueString passed
        /// through GetNumberString.
        /// </summary>
        public static string QEBendingFileString(BendingViewModel bendingModel)
        {
            CsvWriter csvText = new CsvWriter();

            WriteConfiguration(
                new List<ISettingViewModelBase>()
                {
                    QEParametersModel.OperatorName,
                    QEParametersModel.MachineName,
                    QEParametersModel.BarDiameter,
                    QEParametersModel.YoungsModulus,
                    QEParametersModel.EnableBorehole,
                    App.AppSettings.ShowSignificantFiguresOnly
                },
                csvText);

            csvText.LineFeed();

            csvText.Put(AppResources.MaxTension + " (" + bendingModel.UnitsModel.SelectedUnits.ShortLabel + ")");
            csvText.Put(GetNumberString(bendingModel.BendingSensor.GetMeasurement[MeasurementType.Strain].ValueString));
            csvText.LineFeed();
            csvText.Put(AppResources.Angle);
            csvText.Put(GetNumberString(bendingModel.BendingSensor.GetMeasurement[MeasurementType.BendingAngle].ValueString));

            return csvText.ToString();
        }
        #endregion

        #region Clamping Strings

        /// <summary>
        /// Full clamping export, written in order: configuration, the average in microstrains, and
        /// a Total row with one value per force unit. Then comes the deviation, then a table with
        /// one row per tie bar and one column per unit choice. When writeSingleSensorValues is set,
        /// each bar that is a sensor list is followed by its children's rows and a blank row.
        /// </summary>
        public static string ClampingMeasurementFileString(ClampingViewModel model, QEStrainUnitsViewModel units, bool writeSingleSensorValues)
        {
            CsvWriter csvText = new CsvWriter();

            // Basic settings always, advanced ones only when present, then the significant-figures
            // setting, the same trailing setting the other exports add.
            var settings = new List<ISettingViewModelBase>();
            settings.AddRange(model.Settings.BasicSettings);
            if (model.Settings.AdvancedSettings != null)
                settings.AddRange(model.Settings.AdvancedSettings);
            settings.Add(App.AppSettings.ShowSignificantFiguresOnly);

            WriteConfiguration(settings, csvText);

            csvText.LineFeed();

            // A null value string from the formatter becomes Placeholder before GetNumberString,
            // which returns non-numeric strings unchanged.
            var formatter = new MeasurementFormatter(units.Units.Microstrains, App.AppSettings.ShowSignificantFiguresOnly);
            csvText.Put(AppResources.Average + " (" + units.Units.Microstrains.ShortLabel + ")");
            csvText.Put(GetNumberString(model.Average.GetMeasurement[MeasurementType.Strain].GetValueString(formatter) ?? AppResources.Placeholder));

            csvText.LineFeed();

            // The heading row and the Total row below both filter Choices on IsForce in the same
            // order, so each total sits under its unit label.
            WriteForceHeadingsOn(csvText, units);

            csvText.Put(AppResources.Total);
            foreach (StrainUnitsConversion unit in units.Choices)
            {
                if (unit.IsForce)
                {
                    formatter = new MeasurementFormatter(unit, App.AppSettings.ShowSignificantFiguresOnly);
                    csvText.Put(GetNumberString(model.Sum.GetMeasurement[MeasurementType.Strain].GetValueString(formatter) ?? AppResources.Placeholder));
                }
            }
            csvText.LineFeed();
            csvText.LineFeed();
            csvText.Put(AppResources.Deviation);
            csvText.Put(string.Format(App.Localizer.CurrentNeutralCultureInfo.NumberFormat, AppResources.DeviationIcon + " {0:f}%", model.Deviation.GetMeasurement[MeasurementType.Strain].ValueString));

            csvText.LineFeed();

            csvText.LineFeed();

            // Heading row: one empty cell above the label column, then every unit choice, matching
            // WriteAllUnitsValuesOn's column order.
            WriteAllUnitsHeadingsOn(csvText, units);

            foreach (ISensorViewModel bar in model.TieBars)
            {
                WriteAllUnitsValuesOn(csvText, bar, units);
                if (writeSingleSensorValues && bar is ISensorListViewModel sensorList)
                {
                    foreach (ISensorViewModel child in sensorList.Children)
                        WriteAllUnitsValuesOn(csvText, child, units);

                    csvText.LineFeed();
                }
            }

            return csvText.ToString();
        }

        /// <summary>
        /// Short clamping export: configuration, deviation, then one row each for average, sum and
        /// every tie bar, each in the selected unit only.
        /// </summary>
        public static string ClampingMeasurementFileStringReduced(ClampingViewModel model, QEStrainUnitsViewModel units)
        {
            CsvWriter csvText = new CsvWriter();

            var settings = new List<ISettingViewModelBase>();
            settings.AddRange(model.Settings.BasicSettings);
            if (model.Settings.AdvancedSettings != null)
                settings.AddRange(model.Settings.AdvancedSettings);
            settings.Add(App.AppSettings.ShowSignificantFiguresOnly);

            WriteConfiguration(settings, csvText);

            csvText.LineFeed();

            csvText.Put(AppResources.Deviation);
            csvText.Put(string.Format(App.Localizer.CurrentNeutralCultureInfo.NumberFormat, AppResources.DeviationIcon + " {0:f}%", model.Deviation.GetMeasurement[MeasurementType.Strain].ValueString));

            csvText.LineFeed();

            WriteSensorValueOn(csvText, model.Average, units);
            WriteSensorValueOn(csvText, model.Sum, units);

            foreach (ISensorViewModel bar in model.TieBars)
                WriteSensorValueOn(csvText, bar, units);

            return csvText.ToString();
        }

        #endregion

        #region CSV Builder String Layouts

        /// <summary>
        /// Writes the header every CSV export starts with. Row 0 holds the language label and the
        /// culture name that ParseCSV and LoadData read from row 0, cell 1. Row 1 holds the current
        /// local time, and the setting rows follow.
        /// </summary>
        static void WriteConfiguration(IEnumerable<ISettingViewModelBase> parameters, CsvWriter writer)
        {
            writer.Put(AppResources.FileLanguage);
            writer.Put(App.Localizer.CurrentNeutralCultureInfo.Name);

            writer.LineFeed();

            writer.Put(AppResources.MeasurementFileName);
            // DateTime.ToString with the culture's DateTimeFormat uses that culture's general date
            // and time pattern.
            writer.Put(DateTime.Now.ToString(App.Localizer.CurrentNeutralCultureInfo.DateTimeFormat));

            writer.LineFeed();

            foreach (ISettingViewModelBase parameter in parameters)
                WriteSetting(parameter, writer);
        }

        /// <summary>
        /// Writes one "hint, value" row for an enabled setting. A SwitchSetting with children is
        /// replaced by its children, written recursively; its own row is omitted, and each child is
        /// checked on its own IsEnabled.
        /// </summary>
        public static void WriteSetting(ISettingViewModelBase setting, CsvWriter writer)
        {
            if (setting is SwitchSetting booleanSetting)
            {
                if (booleanSetting.Children != null)
                {
                    foreach (ISettingViewModelBase child in booleanSetting.Children)
                        WriteSetting(child, writer);
                    return;
                }
            }

            // Disabled settings produce no row at all, so the parameter block's length varies with
            // the setting state.
            if (setting.IsEnabled)
            {
                writer.Put(setting.Hint);
                writer.Put(GetNumberString(setting.GetStringValue()));
                writer.LineFeed();
            }
        }

        /// <summary>
        /// First cell is empty to sit above the row-label column.
        /// </summary>
        public static void WriteAllUnitsHeadingsOn(CsvWriter writer, QEStrainUnitsViewModel unitsModel)
        {
            writer.Put("");
            foreach (UnitsConversion units in unitsModel.Choices)
                writer.Put(units.ShortLabel);
            writer.LineFeed();
        }

        /// <summary>
        /// One row for a sensor: its label, then its strain in every unit choice. A sensor that is
        /// not ready, or a null value string, yields Placeholder in each column.
        /// </summary>
        public static void WriteAllUnitsValuesOn(CsvWriter writer, ISensorViewModel bar, QEStrainUnitsViewModel unitsModel)
        {
            writer.Put(bar.Label);

            foreach (UnitsConversion units in unitsModel.Choices)
            {
                var formatter = new MeasurementFormatter(units, App.AppSettings.ShowSignificantFiguresOnly);
                writer.Put(GetNumberString((bar.IsReady ? bar.GetMeasurement[MeasurementType.Strain].GetValueString(formatter) : null) ?? AppResources.Placeholder));
            }
            writer.LineFeed();
        }

        /// <summary>
        /// Label cell carries the selected unit in parentheses, e.g. "Average (µε)", followed by
        /// the value in that unit.
        /// </summary>
        public static void WriteSensorValueOn(CsvWriter writer, ISensorViewModel bar, QEStrainUnitsViewModel units)
        {
            var formatter = new MeasurementFormatter(units.SelectedUnits, App.AppSettings.ShowSignificantFiguresOnly);
            writer.Put(bar.Label + " (" + units.SelectedUnits.ShortLabel + ")");
            writer.Put(GetNumberString(bar.GetMeasurement[MeasurementType.Strain].GetValueString(formatter) ?? AppResources.Placeholder));
            writer.LineFeed();
        }

        /// <summary>
        /// Only force units are written, in Choices order, after one empty leading cell.
        /// </summary>
        public static void WriteForceHeadingsOn(CsvWriter writer, QEStrainUnitsViewModel unitsModel)
        {
            writer.Put("");
            foreach (StrainUnitsConversion units in unitsModel.Choices)
            {
                if (units.IsForce)
                    writer.Put(units.ShortLabel);
            }
            writer.LineFeed();
        }

        /// <summary>
        /// Normalises a value for CSV output. null stays null; a string that does not parse as
        /// float is returned unchanged; anything else goes through float and is printed with the
        /// current culture.
        /// </summary>
        public static string GetNumberString(object number, int? decimalPlaces = null)
        {
            if (number is null)
                return null;

            float num;
            // String input that parses is reformatted, so "12.50" becomes "12.5" in a culture
            // using a period as decimal separator.
            if (number is string str)
            {
                bool isParseable = Single.TryParse(str, out num);
                if (!isParseable)
                {
                    return str;
                }
            }
            else
                num = System.Convert.ToSingle(number);

            if (decimalPlaces is null)
                return num.ToString();

            // decimalPlaces builds a fixed-point format such as "{0:f2}", so 3.14159 with 2
            // becomes "3.14"; no format provider is given, so the current culture applies.
            return string.Format($"{{0:f{decimalPlaces}}}", num);
        }
        #endregion
    }
}
