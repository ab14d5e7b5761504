/*
 * Groups chart series under a label and keeps their visibility in step. Add copies the group's
 * visibility to each new series, and setting IsVisible pushes the new value to every member.
 * ClearValues clears each series' history.
 */
using System.Collections.Generic;

namespace Quavatia.ViewModels
{
    public class SeriesGroupViewModel : ViewModelBase
    {
        private string _Label;
        public List<SeriesViewModel> Series { get; } = new List<SeriesViewModel>();
        private bool _IsVisible = true;
        public SeriesGroupViewModel(string label)
        {
            Label = label;
        }

        public void Add(SeriesViewModel series)
        {
            // A series added to a hidden group becomes hidden too.
            series.IsVisible = IsVisible;
            Series.Add(series);
        }

        public void ClearValues()
        {
            foreach (var series in Series)
            {
                // SeriesViewModel.Clear is async void, so ClearValues can return before each
                // history has actually been emptied.
                series.Clear();
            }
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
                    OnPropertyChanged(nameof(Label));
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
                    foreach (var series in Series)
                    {
                        series.IsVisible = IsVisible;
                    }
                    OnPropertyChanged(nameof(IsVisible));
                }
            }
        }
    }
}
