/*
 * Holds the bindable state of a two-button dialog: title, message, error text, visibility flags,
 * button labels and colors, and the Yes and Cancel commands. Every setter stores the value and
 * raises PropertyChanged only when the value differs, so assigning the same value again is silent.
 * Callers such as the sensor popup fill one instance per dialog and supply their own commands;
 * without one, Cancel falls back to the base class's curtain command.
 */
using Xamarin.Forms;

namespace Quavatia.ViewModels
{
    public class DialogPopupViewModel : PopupViewModelBase
    {
        string _TitleText;
        public string TitleText
        {
            get => _TitleText;
            set
            {
                if (value != _TitleText)
                {
                    _TitleText = value;
                    OnPropertyChanged(nameof(TitleText));
                }
            }
        }

        /// <summary>
        /// The header shows by default; prompts without a title set this to false.
        /// </summary>
        bool _IsHeaderVisible = true;
        public bool IsHeaderVisible
        {
            get => _IsHeaderVisible;
            set
            {
                if (value != _IsHeaderVisible)
                {
                    _IsHeaderVisible = value;
                    OnPropertyChanged(nameof(IsHeaderVisible));
                }
            }
        }

        string _MessageText;
        public string MessageText
        {
            get => _MessageText;
            set
            {
                if (value != _MessageText)
                {
                    _MessageText = value;
                    OnPropertyChanged(nameof(MessageText));
                }
            }
        }

        /// <summary>
        /// Visible by default. A change also re-queries YesCommand, so a caller's can-execute
        /// predicate that reads this flag is re-evaluated.
        /// </summary>
        bool _IsMessageVisible = true;
        public bool IsMessageVisible
        {
            get => _IsMessageVisible;
            set
            {
                if (value != _IsMessageVisible)
                {
                    _IsMessageVisible = value;
                    OnPropertyChanged(nameof(IsMessageVisible));
                    YesCommand?.ChangeCanExecute();
                }
            }
        }

        bool _Error;
        /// <summary>
        /// Flag paired with ErrorText; toggling it re-queries YesCommand in the same way
        /// IsMessageVisible does.
        /// </summary>
        public bool Error
        {
            get => _Error;
            set
            {
                if (value != _Error)
                {
                    _Error = value;
                    OnPropertyChanged(nameof(Error));
                    YesCommand?.ChangeCanExecute();
                }
            }
        }

        string _ErrorText;
        public string ErrorText
        {
            get => _ErrorText;
            set
            {
                if (value != _ErrorText)
                {
                    _ErrorText = value;
                    OnPropertyChanged(nameof(ErrorText));
                }
            }
        }

        /// <summary>
        /// The dialog's own busy flag, separate from its owner's; changing it only raises a change
        /// notification.
        /// </summary>
        bool _IsBusy;
        public bool IsBusy
        {
            get => _IsBusy;
            set
            {
                if (value != _IsBusy)
                {
                    _IsBusy = value;
                    OnPropertyChanged(nameof(IsBusy));
                }
            }
        }

        /// <summary>
        /// The message is centred unless a caller chooses another alignment.
        /// </summary>
        TextAlignment _MessageTextAlignment = TextAlignment.Center;
        public TextAlignment MessageTextAlignment
        {
            get => _MessageTextAlignment;
            set
            {
                if (value != _MessageTextAlignment)
                {
                    _MessageTextAlignment = value;
                    OnPropertyChanged(nameof(MessageTextAlignment));
                }
            }
        }

        string _YesText;
        public string YesText
        {
            get => _YesText;
            set
            {
                if (value != _YesText)
                {
                    _YesText = value;
                    OnPropertyChanged(nameof(YesText));
                }
            }
        }

        string _CancelText;
        public string CancelText
        {
            get => _CancelText;
            set
            {
                if (value != _CancelText)
                {
                    _CancelText = value;
                    OnPropertyChanged(nameof(CancelText));
                }
            }
        }

        /// <summary>
        /// Null until a caller assigns a color. The lifted != on Color? compares presence as well
        /// as value, so clearing a color also notifies.
        /// </summary>
        Color? _YesTextColor;
        public Color? YesTextColor
        {
            get => _YesTextColor;
            set
            {
                if (value != _YesTextColor)
                {
                    _YesTextColor = value;
                    OnPropertyChanged(nameof(YesTextColor));
                }
            }
        }

        Color? _CancelTextColor;
        public Color? CancelTextColor
        {
            get => _CancelTextColor;
            set
            {
                if (value != _CancelTextColor)
                {
                    _CancelTextColor = value;
                    OnPropertyChanged(nameof(CancelTextColor));
                }
            }
        }

        /// <summary>
        /// Replacing the command raises a change so bound buttons pick up the new instance. Its
        /// can-execute is re-queried only when IsMessageVisible or Error changes.
        /// </summary>
        Command _YesCommand;
        public Command YesCommand
        {
            get => _YesCommand;
            set
            {
                if (value != _YesCommand)
                {
                    _YesCommand = value;
                    OnPropertyChanged(nameof(YesCommand));
                }
            }
        }

        Command _CancelCommand;
        public Command CancelCommand
        {
            get => _CancelCommand;
            set
            {
                if (value != _CancelCommand)
                {
                    _CancelCommand = value;
                    OnPropertyChanged(nameof(CancelCommand));
                }
            }
        }

        /// <summary>
        /// The default Cancel forwards to the base class's CurtainTouchedCommand, so Cancel acts
        /// like touching the curtain until a caller assigns its own CancelCommand.
        /// </summary>
        public DialogPopupViewModel() : base()
        {
            CancelCommand = new Command(() => { CurtainTouchedCommand?.Execute(null); });
        }
    }
}
