/*
 * Bindable state of one context menu entry: icon and text with their font families and colors,
 * plus the command and parameter invoked on selection. Each setter stores the value and notifies
 * only if it differs from the stored one. Strings are compared by value and colors by their
 * components, while the command and the parameter are compared by reference.
 */
using Quavatia.Styles;
using Xamarin.Forms;

namespace Quavatia.ViewModels
{
    public class ContextMenuOptionViewModel : ViewModelBase
    {
        /// <summary>
        /// All four strings start null, so an entry shows no icon or text until they are set.
        /// </summary>
        string _Icon, _Text, _IconFontFamily, _TextFontFamily = null;
        /// <summary>
        /// Both colors default to the app's text color.
        /// </summary>
        Color _IconColor = Colors.Text, _TextColor = Colors.Text;
        Command _Command;
        object _CommandParameter;

        public string Icon
        {
            get => _Icon;
            set
            {
                if (value != _Icon)
                {
                    _Icon = value;
                    OnPropertyChanged();
                }
            }
        }
        public string Text
        {
            get => _Text;
            set
            {
                if (value != _Text)
                {
                    _Text = value;
                    OnPropertyChanged();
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
                    OnPropertyChanged();
                }
            }
        }
        public string TextFontFamily
        {
            get => _TextFontFamily;
            set
            {
                if (value != _TextFontFamily)
                {
                    _TextFontFamily = value;
                    OnPropertyChanged();
                }
            }
        }
        public Color IconColor
        {
            get => _IconColor;
            set
            {
                if (value != _IconColor)
                {
                    _IconColor = value;
                    OnPropertyChanged();
                }
            }
        }
        public Color TextColor
        {
            get => _TextColor;
            set
            {
                if (value != _TextColor)
                {
                    _TextColor = value;
                    OnPropertyChanged();
                }
            }
        }
        /// <summary>
        /// Compared by reference, so only assigning a different Command instance notifies.
        /// </summary>
        public Command Command
        {
            get => _Command;
            set
            {
                if (value != _Command)
                {
                    _Command = value;
                    OnPropertyChanged();
                }
            }
        }
        /// <summary>
        /// Compared by reference as object, so setting the value 5 twice boxes it separately and
        /// notifies both times.
        /// </summary>
        public object CommandParameter
        {
            get => _CommandParameter;
            set
            {
                if (value != _CommandParameter)
                {
                    _CommandParameter = value;
                    OnPropertyChanged();
                }
            }
        }
    }
}
