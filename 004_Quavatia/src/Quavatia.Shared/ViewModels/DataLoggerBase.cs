/*
 * Drives a live chart logger: it holds the plotted series, a stopwatch for elapsed time and a
 * point counter. It exposes commands to start or pause logging, clear, save through the selected
 * exporters, load a file, and pick or hide series. Subclasses feed data through Plot, which counts
 * points and stops logging once the cap is passed. Loading a file sets HasOfflineData, which
 * blocks start and save until ClearCommand runs the virtual Restore hook and leaves that mode. The
 * state setters re-evaluate the commands' CanExecute on the main thread, so the buttons follow
 * IsEnabled, IsPlotting, IsEmpty and HasOfflineData.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Quavatia.Resx;
using Quavatia.Styles;
using Quavatia.Util.FileExporter;
using Quavatia.Views.Components;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;

namespace Quavatia.ViewModels
{
  public class DataLoggerBase : ViewModelBase
  {
    private ObservableCollection<SeriesViewModel> _Series = new ObservableCollection<SeriesViewModel>();

    public ObservableCollection<SeriesViewModel> Series
    {
      get => _Series;
      set
      {
        if (value == _Series) { return; }

        _Series = value;
        OnPropertyChanged(nameof(Series));
      }
    }

    public ObservableCollection<string> SensorLabels { get; set; } = new ObservableCollection<string>();

    /// <summary>
    /// Counts the points passed to Plot since the last Clear, across all series. IsFull compares it
    /// with MaxNumPoints using a strict greater-than, so logging stops when the 300001st point is
    /// plotted.
    /// </summary>
    int NumPointsPlotted { get; set; } = 0;

    static int MaxNumPoints { get; } = 300000;

    bool IsFull => NumPointsPlotted > MaxNumPoints;

    /// <summary>
    /// Measures logging time. StartStopCommand starts and pauses it, and Clear zeroes it.
    /// Subclasses read it through ElapsedMilliSeconds, which is whole milliseconds turned into a
    /// double.
    /// </summary>
    protected Stopwatch StopWatch { get; set; } = new Stopwatch();

    protected double ElapsedMilliSeconds => StopWatch.ElapsedMilliseconds;

    /// <summary>
    /// Text for the start/stop button, chosen by IsPlotting. The IsPlotting setter raises the
    /// change notice for it.
    /// </summary>
    public string StartStopText => IsPlotting ? "\uE034" : "\uE037";

    bool _IsPlotting = false;
    /// <summary>
    /// _IsEmpty caches the last result of the IsEmpty getter and is refreshed only when that getter
    /// runs. Plot reads this cached value rather than recomputing it.
    /// </summary>
    bool _IsEmpty = true;
    bool _IsEnabled;

    public Action SuspendDrawingAction { get; set; }
    public Action ResumeDrawingAction { get; set; }

    public Func<Task<Stream>> GetChartScreenshotFunc { get; set; }

    /// <summary>
    /// Export targets. SaveMeasurementCommand writes something only when at least one of them has
    /// IsSelected set.
    /// </summary>
    public List<IFileExporter> Exporters { get; } = new List<IFileExporter>();

    public DataLoggerBase()
    {
      // If a file is loaded, Restore runs first and offline mode is left. Then the series are
      // cleared on the main thread and the three main commands are re-evaluated.
      ClearCommand = new Command
      (
        () =>
        {
          if (HasOfflineData)
          {
            Restore();
            HasOfflineData = false;
            FileName = null;
          }

          Device.BeginInvokeOnMainThread(() =>
          {
            Clear();
            ClearCommand.ChangeCanExecute();
            StartStopCommand.ChangeCanExecute();
            SaveMeasurementCommand.ChangeCanExecute();
          });
        },
        () => IsEnabled && (!(!IsPlotting && IsEmpty) || HasOfflineData)
      );

      StartStopCommand = new Command
      (
        () =>
        {
          // Starting from empty restarts the stopwatch from zero. Starting with data present
          // resumes it, so the time axis continues.
          if (!IsPlotting)
          {
            if (IsEmpty)
            {
              StopWatch.Restart();
            }
            else
            {
              StopWatch.Start();
            }
          }
          else
          {
            StopWatch.Stop();
          }

          IsPlotting = !IsPlotting;
          // Any start or pause drops the displayed file name.
          FileName = null;

          ClearCommand.ChangeCanExecute();
          SaveMeasurementCommand.ChangeCanExecute();
        },
        () => IsEnabled && !IsFull && !HasOfflineData
      );

      SaveMeasurementCommand = new Command<string>
      (
        async (fileRootName) =>
        {
          // Logging is paused before saving, so no more points are added while the files are
          // written.
          if (IsPlotting) { StartStopCommand?.Execute(null); }

          // With no selected exporter the command returns here, and no spinner is shown.
          if (Exporters.Count == 0 || Exporters.All(exp => !exp.IsSelected)) { return; }

          PopupViewModelBase loadingView = new PopupViewModelBase()
          {
            CurtainStyle = BoxViewStyles.LightWhiteCurtain,
            CancelOnCurtainTouch = false
          };
          App.AppModel.SetAppPopupContentAction.Invoke(
            new IsBussySpinnerPopup() { BindingContext = loadingView, Color = Colors.Accent, Opacity = 0.7 }, null, false);

          // Without a root name, the name is the localized data file prefix plus the current time
          // in the resource culture, with slashes replaced by underscores so the time adds no path
          // separators.
          string fileName = string.IsNullOrEmpty(fileRootName)
            ? AppResources.DataFileName + DateTime.Now.ToString(AppResources.Culture).Replace("/", "_")
            : fileRootName;
          // The exporters go to FileUtil.StoreMultipleFiles. The path it returns is the one shared
          // below, and the spinner stays until sharing has finished.
          string fullPath = await FileUtil.StoreMultipleFiles(fileName, Exporters);

          Exporters.ForEach(exp => { if (exp.IsSelected) App.AnalyticsManager.ButtonPressed($"Save .{exp.ExtensionShortLabel} at {GetType().Name}"); });

          await FileUtil.ShareFileAsync(fullPath, null);

          loadingView.IsVisible = false;
        },
        (fileRootName) => !IsEmpty && !HasOfflineData
      );

      // Called by the import popup with a file name and a map of entries. Each entry whose value
      // is a collection of Point2D becomes an enabled series named by its key, and other entries
      // are skipped. If the entry under the localized unit key is a string, it becomes the Y axis
      // title; otherwise the old title stays.
      LoadSeriesAction = (name, data) =>
      {
        IsControlPanelOpen = false;
        HasOfflineData = true;
        FileName = name;
        AxisTitleY = (data.ContainsKey(AppResources.Unit) ? data[AppResources.Unit] as string : null) ?? AxisTitleY;

        // Empties the old series and resets the counter and stopwatch before the series are
        // replaced.
        Clear();

        ObservableCollection<SeriesViewModel> seriesCollection = new ObservableCollection<SeriesViewModel>();
        foreach (string key in data.Keys)
        {
          if (!(data[key] is ObservableCollection<Point2D> points)) { continue; }

          seriesCollection.Add(new SeriesViewModel(key)
          {
            History = points,
            IsEnabled = true
          });
        }

        Series = seriesCollection;
      };

      ImportFileViewModel = new LoadCSVPopupViewModel { LoadDataAction = LoadSeriesAction };
      ShowLoadFilePopupCommand = new Command(() =>
        App.AppModel.SetAppPopupContentAction(new LoadFilePopupContent { BindingContext = ImportFileViewModel }, null, false));

      // Tapping an unselected series selects it and sends the other series to the background. The
      // exception is a hidden series still in the foreground, which is only made visible again.
      // Tapping the selected series or nothing deselects and brings every series back to the
      // foreground.
      SeriesSelectCommand = new Command<SeriesViewModel>(
        (serie) =>
        {
          if (serie != null && serie != SelectedSeries)
          {
            if (!serie.IsVisible && serie.InForeground)
            {
              serie.IsVisible = true;
            }
            else
            {
              SelectedSeries = serie;
              foreach (SeriesViewModel series in Series.Where(series => series != serie))
              {
                series.InForeground = false;
              }
            }
          }
          else
          {
            if (SelectedSeries != null)
            {
              foreach (SeriesViewModel series in Series)
              {
                series.InForeground = true;
              }
            }

            SelectedSeries = null;
          }
        }
      );

      HideSeriesCommand = new Command<SeriesViewModel>((serie) =>
      {
        serie.IsVisible = false;
      });
    }

    /// <summary>
    /// Adds one point to the series and counts it. Once past the cap, logging stops and the start
    /// command is re-evaluated on the main thread. Save is re-evaluated while the cached empty flag
    /// is still set, since the first point makes saving possible.
    /// </summary>
    protected async Task Plot(double x, double y, SeriesViewModel series)
    {
      await series.PlotPoint(x, y);

      ++NumPointsPlotted;

      if (IsFull)
      {
        IsPlotting = false;

        Device.BeginInvokeOnMainThread(() => StartStopCommand.ChangeCanExecute());
      }

      if (_IsEmpty)
      {
        SaveMeasurementCommand?.ChangeCanExecute();
      }
    }

    /// <summary>
    /// Empties every series and zeroes the point counter. A running stopwatch restarts from zero
    /// and keeps running, while a stopped one is only zeroed.
    /// </summary>
    public void Clear()
    {
      foreach (SeriesViewModel series in Series)
      {
        series.Clear();
      }

      NumPointsPlotted = 0;

      if (StopWatch.IsRunning)
      {
        StopWatch.Restart();
      }
      else
      {
        StopWatch.Reset();
      }
    }

    public bool IsPlotting
    {
      get
      {
        return _IsPlotting;
      }
      set
      {
        if (value == _IsPlotting) { return; }

        _IsPlotting = value;

        OnPropertyChanged(nameof(StartStopText));
        OnPropertyChanged(nameof(CanLoadFile));
        OnPropertyChanged(nameof(IsPlotting));
      }
    }

    /// <summary>
    /// True when every series is empty, and also when there are no series at all. The result is
    /// stored in _IsEmpty for Plot.
    /// </summary>
    public bool IsEmpty
    {
      get
      {
        _IsEmpty = Series.All(series => series.IsEmpty);

        return _IsEmpty;
      }
    }

    /// <summary>
    /// Disabling also stops logging. Each change re-evaluates the three main commands on the main
    /// thread.
    /// </summary>
    public bool IsEnabled
    {
      get
      {
        return _IsEnabled;
      }
      set
      {
        if (value == _IsEnabled) { return; }

        _IsEnabled = value;

        if (!IsEnabled)
        {
          IsPlotting = false;
        }

        Device.BeginInvokeOnMainThread(() =>
        {
          StartStopCommand.ChangeCanExecute();
          ClearCommand.ChangeCanExecute();
          SaveMeasurementCommand.ChangeCanExecute();
        });

        OnPropertyChanged(nameof(IsEnabled));
      }
    }

    public Command StartStopCommand { get; }
    public Command ClearCommand { get; }
    public Command<string> SaveMeasurementCommand { get; }
    public Command ShowLoadFilePopupCommand { get; }
    public Command<SeriesViewModel> SeriesSelectCommand { get; }
    public Command<SeriesViewModel> HideSeriesCommand { get; }

    SeriesViewModel _SelectedSeries;
    /// <summary>
    /// The selected series is drawn with width 2 and trackball info. The series it replaces goes
    /// back to width 1 without trackball info, and both stay in the foreground.
    /// </summary>
    public SeriesViewModel SelectedSeries
    {
      get => _SelectedSeries;
      set
      {
        if (value == _SelectedSeries) { return; }

        if (_SelectedSeries != null)
        {
          _SelectedSeries.InForeground = true;
          _SelectedSeries.LineWidth = 1f;
          _SelectedSeries.ShowTrackBallInfo = false;
        }

        _SelectedSeries = value;

        if (_SelectedSeries != null)
        {
          _SelectedSeries.InForeground = true;
          _SelectedSeries.LineWidth = 2f;
          _SelectedSeries.ShowTrackBallInfo = true;
        }

        OnPropertyChanged(nameof(SelectedSeries));
      }
    }

    bool _HasOfflineData;

    /// <summary>
    /// Marks that a loaded file is shown. Each change re-evaluates the commands and notifies
    /// CanLoadFile.
    /// </summary>
    public bool HasOfflineData
    {
      get => _HasOfflineData;
      set
      {
        if (value == _HasOfflineData) { return; }

        _HasOfflineData = value;

        OnPropertyChanged(nameof(HasOfflineData));

        Device.BeginInvokeOnMainThread(() =>
        {
          StartStopCommand.ChangeCanExecute();
          ClearCommand.ChangeCanExecute();
          SaveMeasurementCommand.ChangeCanExecute();
        });

        OnPropertyChanged(nameof(CanLoadFile));
      }
    }

    /// <summary>
    /// Hook run by ClearCommand when leaving a loaded file, before the series are cleared. Empty
    /// here.
    /// </summary>
    public virtual void Restore()
    {
    }

    string _FileName;
    public string FileName
    {
      get => _FileName;
      set
      {
        if (value == _FileName) { return; }

        _FileName = value;

        OnPropertyChanged(nameof(FileName));
      }
    }

    bool _IsControlPanelOpen = true;
    public bool IsControlPanelOpen
    {
      get => _IsControlPanelOpen;
      set
      {
        if (value == _IsControlPanelOpen) { return; }

        _IsControlPanelOpen = value;

        OnPropertyChanged(nameof(IsControlPanelOpen));
      }
    }

    string _AxisTitleX = $"{AppResources.Time} ({AppResources.Seconds})";
    public string AxisTitleX
    {
      get => _AxisTitleX;
      set
      {
        if (value == _AxisTitleX) { return; }

        _AxisTitleX = value;

        OnPropertyChanged(nameof(AxisTitleX));
      }
    }

    string _AxisTitleY;
    public string AxisTitleY
    {
      get => _AxisTitleY;
      set
      {
        if (value == _AxisTitleY) { return; }

        _AxisTitleY = value;

        OnPropertyChanged(nameof(AxisTitleY));
      }
    }

    public Action<string, Dictionary<string, object>> LoadSeriesAction { get; }

    public LoadCSVPopupViewModel ImportFileViewModel { get; set; }

    /// <summary>
    /// Loading a file is offered only while no file is loaded and logging is not running.
    /// </summary>
    public bool CanLoadFile => !HasOfflineData && !IsPlotting;

    double? _MinimumXValue = null;
    public double? MinimumXValue
    {
      get => _MinimumXValue;
      set
      {
        if (value == _MinimumXValue) { return; }

        _MinimumXValue = value;

        OnPropertyChanged(nameof(MinimumXValue));
      }
    }
  }
}
