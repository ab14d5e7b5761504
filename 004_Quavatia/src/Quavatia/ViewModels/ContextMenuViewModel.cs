/*
 * A popup holding a list of context menu options on an invisible curtain, cancelled when the
 * curtain is touched. A curtain touch first runs OnCurtainTouchedAction, then the base popup
 * handling.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Quavatia.Styles;

namespace Quavatia.ViewModels
{
    public class ContextMenuViewModel : PopupViewModelBase
    {
        private ObservableCollection<ContextMenuOptionViewModel> _MenuOptions;

        /// <summary>
        /// Defaults to an empty action, so the override can call it without a null check.
        /// </summary>
        public System.Action OnCurtainTouchedAction { get; set; } = () => { };

        public ContextMenuViewModel()
        {
            CancelOnCurtainTouch = true;
            CurtainStyle = BoxViewStyles.InvisibleCurtain;
        }

        public ObservableCollection<ContextMenuOptionViewModel> MenuOptions
        {
            get => _MenuOptions;
            set
            {
                if (value != _MenuOptions)
                {
                    _MenuOptions = value;
                    OnPropertyChanged();
                }
            }
        }

        protected override Task OnCurtainTouched()
        {
            OnCurtainTouchedAction();

            return base.OnCurtainTouched();
        }
    }
}
