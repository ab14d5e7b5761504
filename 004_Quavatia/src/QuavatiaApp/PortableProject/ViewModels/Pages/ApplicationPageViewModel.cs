/*
 * Holds the bindable data for one application page entry: its name, an icon glyph with the font
 * family it is drawn in, and the Xamarin.Forms View shown for it.
 */
using Xamarin.Forms;

namespace Quavatia.ViewModels
{
	public class ApplicationPageViewModel : ViewModelBase
	{
        string _Icon;
        string _IconFontFamily;
        string _Name;
        View _View;

        /// <summary>
        /// Like every setter here, this raises PropertyChanged only when the value actually
        /// changes. Strings compare by value and the View by reference, so reassigning an equal
        /// value leaves bindings untouched.
        /// </summary>
        public string Icon
        {
            get => _Icon;
            set
            {
                if (value != _Icon)
                {
                    _Icon = value;
                    OnPropertyChanged(nameof(Icon));
                }
            }
        }

        public string IconFontFamily
        {
            get => _IconFontFamily;
            set
            {
                if (value != _IconFontFamily)
                {
                    _IconFontFamily = value;
                    OnPropertyChanged(nameof(IconFontFamily));
                }
            }
        }

        public string Name
        {
            get => _Name;
            set
            {
                if (value != _Name)
                {
                    _Name = value;
                    OnPropertyChanged(nameof(Name));
                }
            }
        }

        public View View
        {
            get => _View;
            set
            {
                if (value != _View)
                {
                    _View = value;
                    OnPropertyChanged(nameof(View));
                }
            }
        }
    }
}
