/*
 * View model for the announcement popup. It wraps the announcement list in an observable
 * collection and exposes a Progress value that pushes each change to a callback and to bindings.
 * It also holds the styling for the background and the exit button, and each styling setter
 * notifies only when the new value differs from the current one.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using System.Collections.ObjectModel;

namespace Quavatia.ViewModels
{
	internal class WhatsNewPopupViewModel : PopupViewModelBase
	{
        /// <summary>
        /// Shared gradient built once by the static constructor. That constructor runs before any
        /// instance field initializer, so every new instance's _Background starts as this same
        /// brush object.
        /// </summary>
        static public Brush DefaultBackground;
        public ObservableCollection<NewFeatureAnnouncement> NewFeatures { get; }

		static WhatsNewPopupViewModel()
        {
			// Runs diagonally from bottom-left (0,1) to top-right (1,0): the text color holds for
			// the first 10% and then blends into the accent color at the end.
			DefaultBackground = new LinearGradientBrush()
			{
				StartPoint = new Point(0, 1),
				EndPoint = new Point(1, 0),
				GradientStops = new GradientStopCollection()
				{
					new GradientStop(Styles.Colors.Text, 0.1f),
					new GradientStop(Styles.Colors.Accent, 1f)
				}
			};
		}

		public WhatsNewPopupViewModel(IList<NewFeatureAnnouncement> newFeatures)
		{
			NewFeatures = new ObservableCollection<NewFeatureAnnouncement>(newFeatures);

			// Exit only hides the popup; the announcements and progress are left as they are.
			ExitCommand = new Command(() => { IsVisible = false; });
		}

		public Command ExitCommand { get; set; }

		double _Progress;
		public Action OnProgressUpdatedAction { get; set; }
		public double Progress
		{
			set
			{
				if (value != _Progress)
				{
					_Progress = value;
					// The callback runs before PropertyChanged, so it already sees the new value
					// but bindings have not yet been told.
					OnProgressUpdatedAction?.Invoke();
					OnPropertyChanged(nameof(Progress));
				}
			}
			get => _Progress;
		}

		Brush _Background = DefaultBackground;
        public Brush Background
        {
            get => _Background;
            set
            {
                if (value != _Background)
                {
                    _Background = value;
                    OnPropertyChanged(nameof(Background));
                }
            }
        }

        string _ExitButtonIcon = "\ue876";
        public string ExitButtonIcon
        {
            get => _ExitButtonIcon;
            set {
				if (value != _ExitButtonIcon)
				{
					_ExitButtonIcon = value;
					OnPropertyChanged(nameof(ExitButtonIcon));
				}	
			}
        }

        string _ExitButtonIconFontFamily = "GoogleIconsRound";
        public string ExitButtonIconFontFamily
        {
            get => _ExitButtonIconFontFamily;
            set
            {
                if (value != _ExitButtonIconFontFamily)
                {
                    _ExitButtonIconFontFamily = value;
                    OnPropertyChanged(nameof(ExitButtonIconFontFamily));
                }
            }
        }

        Color _ExitButtonColor = Color.LightGreen;
        public Color ExitButtonColor
        {
            get => _ExitButtonColor;
            set
            {
                if (value != _ExitButtonColor)
                {
                    _ExitButtonColor = value;
                    OnPropertyChanged(nameof(ExitButtonColor));
                }
            }
        }
    }
}
