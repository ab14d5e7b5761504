/*
 * Holds one chart series: its label, display flags, colour, line width, latest point and the
 * History of plotted points. PlotPoint sets CurrentValue and then appends it to History. Clear,
 * AddToHistory and HistoryDo take a single-slot SemaphoreSlim so that changes to History and
 * iteration over it do not overlap. Clear and HistoryDo are async void, so callers cannot await
 * their completion.
 */
using Syncfusion.SfChart.XForms;
using System;
using System.Collections.ObjectModel;
using System.Threading;
using Xamarin.Forms;

namespace Quavatia.ViewModels
{
    public class SeriesViewModel : ViewModelBase
    {
        
        private string _Label;
       

        /// <summary>
        /// A single-slot semaphore that serialises Clear, AddToHistory and HistoryDo; IsEmpty and
        /// the History property itself read or replace the collection without it.
        /// </summary>
        private SemaphoreSlim HistorySemaphor { get; } = new SemaphoreSlim(1);

        private bool _ShowTrackBallInfo;

        private Point2D _CurrentValue;

        private bool _IsEnabled;
        private bool _IsVisible = true;

        private bool _InForeground = true;

        /// <summary>
        /// Default series colour until MyColor is set.
        /// </summary>
        private Color _MyColor = Color.CadetBlue;
        
        private float _LineWidth = 1;
        

        private ObservableCollection<Point2D> _History = new ObservableCollection<Point2D>();
        
        public SeriesViewModel(string label)
        {
            Label = label;
            


        }

        public string Label
        {
            get
            {
                return _Label;
            }
            set
            {
                if (value != _Label)
                {
                    _Label = value;
                    this.OnPropertyChanged(nameof(Label));
                }
            }
        }

        public bool IsVisible
        {
            get
            {
                return _IsVisible;
            }
            set
            {
                if (value != _IsVisible)
                {
                    _IsVisible = value;
                    this.OnPropertyChanged(nameof(IsVisible));
                }
            }
        }

        public bool InForeground
        {
            get => _InForeground;
            set
            {
                if (value == _InForeground)
                {
                    return;
                }
                _InForeground = value;
                OnPropertyChanged(nameof(InForeground));
            }
        }

        

        public bool ShowTrackBallInfo
        {
            get => _ShowTrackBallInfo; set
            {
                if (value == _ShowTrackBallInfo)
                {
                    return;
                }
                _ShowTrackBallInfo = value;
                OnPropertyChanged(nameof(ShowTrackBallInfo));
            }
        }
        public Point2D CurrentValue
        {
            get
            {
                return _CurrentValue;
            }
            set
            {
                if (value != _CurrentValue)
                {
                    _CurrentValue = value;
                    OnPropertyChanged(nameof(CurrentValue));
                }
            }
        }

        public Color MyColor
        {
            get
            {
                return _MyColor;
            }
            set
            {
                if (value == _MyColor)
                {
                    return;
                }
                _MyColor = value;
                OnPropertyChanged(nameof(MyColor));
            }
        }

        
        public float LineWidth
        {
            get {
                return _LineWidth;
            }
            set
            {
                if (value == _LineWidth)
                {
                    return;
                }
                _LineWidth = value;
                OnPropertyChanged(nameof(LineWidth));
            }
        }
        
        /// <summary>
        /// Replacing the whole collection goes through neither the semaphore nor the locked
        /// methods.
        /// </summary>
        public ObservableCollection<Point2D> History
        {
            get => _History; set
            {
                if (value == _History)
                {
                    return;
                }
                _History = value;
                OnPropertyChanged(nameof(History));
            }
        }

        /// <summary>
        /// If the semaphore is busy, this returns to the caller at the await and the clearing
        /// finishes later.
        /// </summary>
        public async void Clear()
        {
            await HistorySemaphor.WaitAsync();
            // An empty history is left untouched, so no Reset notification is raised for it.
            if (History.Count > 0)
            {
                try
                {
                    History.Clear();
                }
                catch (ArgumentNullException)
                {

                    
                }
            }
            HistorySemaphor.Release();
        }

        private async System.Threading.Tasks.Task AddToHistory(Point2D p)
        {
            await HistorySemaphor.WaitAsync();
            History.Add(p);
            HistorySemaphor.Release();

        }

        /// <summary>
        /// The action runs while the semaphore is held, so it must not call Clear, PlotPoint or
        /// HistoryDo on the same series: SemaphoreSlim is not reentrant and that call would wait
        /// forever.
        /// </summary>
        public async void HistoryDo(Action<Point2D> fun)
        {
            await HistorySemaphor.WaitAsync();
            foreach (Point2D p in History)
            {
                fun(p);
            }
            HistorySemaphor.Release();
        }

        public bool IsEmpty => History.Count == 0;
        

        public bool IsEnabled
        {
            get => _IsEnabled;
            set
            {
                if (value == _IsEnabled)
                {
                    return;
                }
                _IsEnabled = value;
                OnPropertyChanged(nameof(IsEnabled));
            }
        }

        /// <summary>
        /// CurrentValue is updated at once, before the history lock is taken; for example,
        /// PlotPoint(1.5, 2) shows (1.5, 2) immediately and appends that same point once the
        /// semaphore is free.
        /// </summary>
        public async System.Threading.Tasks.Task PlotPoint(double x, double y)
        {
            CurrentValue = new Point2D() 
            {
                X = x,
                Y = y,
            };
            await AddToHistory(CurrentValue);
        }
    }
}
