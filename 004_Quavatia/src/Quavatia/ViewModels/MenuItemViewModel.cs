/*
 * Models one navigation menu entry. Clicking it shows its View through App.AppModel, marks it as
 * the selected item and reports a page view named after its label, and clicking the already
 * selected item does nothing. A parent item listens to its children's PropertyChanged and derives
 * its own IsSelected from whether any child is selected, calling OnSelectionChanged on every
 * change. NotificationEventArgs carries the flag that OnNotificationChanged copies into
 * Notification.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;
using Quavatia.CustomControls;
using Quavatia.Util;
using System.Timers;

namespace Quavatia.ViewModels
{
    /// <summary>
    /// Event data telling a menu item whether to show its notification marker.
    /// </summary>
    public class NotificationEventArgs : System.EventArgs
    {
        public bool Notify { get; set; }
    }

    public class MenuItemViewModel : ViewModelBase
    {

        public MenuItemViewModel()
        {
            // Default click behaviour; OnClickCommand has a public setter, so it can be replaced.
            OnClickCommand = new Command(() =>
            {
                // The comparison is by reference with the app's currently selected item.
                if (App.AppModel.SelectedMenuItem == this)
                {
                    return;
                }
                // The content is swapped before the selection is updated; if SetContentAction is
                // null, only the selection and the analytics call happen.
                App.AppModel.SetContentAction?.Invoke(View);
                App.AppModel.SelectedMenuItem = this;
                // The label is passed through FromCurrentTo with an en-us culture before being
                // sent as the page name.
                App.AnalyticsManager.PageView(Label.FromCurrentTo(new CultureInfo("en-us")));
            });
        }

        private string _Label = "";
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
        private bool _Notification = false;

        public bool Notification
        {
            get => _Notification;
            set
            {
                if (value == _Notification)
                {
                    return;
                }
                _Notification = value;
                OnPropertyChanged(nameof(Notification));
            }
        }


        /// <summary>
        /// Called with the new value after IsSelected changes and its PropertyChanged notification
        /// has been raised.
        /// </summary>
        public Action<bool> OnSelectionChanged
        {
            get; set;
        }

        private bool _IsSelected = false;
        public bool IsSelected
        {
            get
            {
                return _IsSelected;
            }
            set
            {
                if (value == _IsSelected)
                {
                    return;
                }
                _IsSelected = value;
                OnPropertyChanged(nameof(IsSelected));
                OnSelectionChanged?.Invoke(value);
            }
        }

        private ElasticViewBase _Layout;
        /// <summary>
        /// Assigning a different view also raises a change notification for IsVisible.
        /// </summary>
        public ElasticViewBase View
        {
            get
            {
                return _Layout;
            }
            set
            {
                if (value == _Layout)
                {
                    return;
                }
                _Layout = value;
                OnPropertyChanged(nameof(View));
                OnPropertyChanged(nameof(IsVisible));
            }
        }

        private Command _OnClickCommand;
        public Command OnClickCommand
        {
            get
            {
                return _OnClickCommand;
            }
            set
            {
                if (value == _OnClickCommand)
                {
                    return;
                }
                _OnClickCommand = value;
                OnPropertyChanged(nameof(OnClickCommand));
            }
        }

        /// <summary>
        /// Plain auto-property: assigning it raises no change notification.
        /// </summary>
        public IStorageModel<bool> IsVisible
        {
            get;set;
        }

        private string _GroupName;
        public string GroupName
        {
            get => _GroupName;
            set
            {
                if (value == _GroupName)
                {
                    return;
                }
                _GroupName = value;
                OnPropertyChanged(nameof(GroupName));
            }
        }

        private ObservableCollection<MenuItemViewModel> _Children;

        /// <summary>
        /// Handlers are removed from the old children and attached to the new ones; removing before
        /// adding keeps a child from being subscribed twice. Only children present at assignment
        /// are subscribed, and items added to the collection later are not.
        /// </summary>
        public ObservableCollection<MenuItemViewModel> Children
        {
            get => _Children;
            set
            {
                if (value == _Children)
                {
                    return;
                }
                if (_Children != null)
                {
                    foreach (var child in _Children)
                    {
                        child.PropertyChanged -= onChildSelectionChanged;
                    }
                }
                _Children = value;
                foreach (var child in _Children)
                {
                    child.PropertyChanged -= onChildSelectionChanged;
                    child.PropertyChanged += onChildSelectionChanged;
                }
                OnPropertyChanged(nameof(Children));
            }
        }

        /// <summary>
        /// The parent state is recomputed over all children each time: selecting any child selects
        /// the parent, and deselecting the last selected child clears it.
        /// </summary>
        private void onChildSelectionChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(IsSelected))
            {
                IsSelected = Children.Any(child => child.IsSelected);
            }
        }

        /// <summary>
        /// Event-handler overload so a view event can trigger the same click command.
        /// </summary>
        public void OnClick(object sender, EventArgs args)
        {
            OnClick();

        }
        public void OnClick()
        {
            OnClickCommand.Execute(null);
        }

        /// <summary>
        /// Handler for an event that raises NotificationEventArgs; it mirrors the flag into
        /// Notification.
        /// </summary>
        public void OnNotificationChanged(object sender, NotificationEventArgs e)
        {
            Notification = e.Notify;
        }
    }
}
