/*
 * Hosts a tabbed shell whose content area shows one page view at a time, picked through a strip of
 * tab icons. ChangePageCommand swaps the shown view and moves the selected state to the tapped
 * icon; assigning a non-empty Pages collection runs it once so the first page and first icon start
 * selected. Rearrange, run on layout changes, puts the tab strip along the bottom or down the left
 * side depending on the viewport shape. Popup requests are passed on to the shown page when it can
 * host popups.
 */
using Quavatia.CustomControls;
using Quavatia.Models;
using Quavatia.Util;
using Quavatia.ViewModels;
using Quavatia.Views.Components;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Quavatia.Behaviors;
using Quavatia.Styles;
using Rectangle = Xamarin.Forms.Rectangle;

namespace Quavatia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ApplicationView : ElasticViewBase
    {
        /// <summary>
        /// Backing field for ChangePageCommand; the property setter raises a change notification
        /// only when a different instance is assigned.
        /// </summary>
        private Command _ChangePageCommand;

        /// <summary>
        /// Backing field for Pages; assigning it through the property also selects the first page.
        /// </summary>
        private ObservableCollection<ApplicationPageViewModel> _Pages;

        public ApplicationView()
        {
            InitializeComponent();
            // The parameter list holds the view to show at index 0 and the icon to select at index
            // 1. A view that is not a View leaves everything unchanged.
            ChangePageCommand = new Command<List<object>>(
                (parameters) =>
                {
                    var view = parameters[0] as View;
                    var icon = parameters[1] as ApplicationViewIcon;
                    if (view != null)
                    {
                        SelectedPage.Content = view;
                        // Clears every icon first so that only the tapped icon ends up selected.
                        foreach(ApplicationViewIcon childIcon in TabView.Children)    
                        {
                            childIcon.IsSelected = false;
                        }
                        icon.IsSelected = true;
                    }
                });
            // TabsBackground gets its Top and Right exceptions once here, while the divider and
            // tab strip get theirs again on each Rearrange.
            iOSIgnoreSafeAreaBehavior.SetExceptions(TabsBackground, new List<SideExceptions> { SideExceptions.Top, SideExceptions.Right});
        }

        /// <summary>
        /// Uses the shown page's popup action when that page is a PopupCapableContentView, and
        /// falls back to the base action otherwise or when no page is shown.
        /// </summary>
        public override PopupCapableContentView.PopupSetAction SetPopupAction => (SelectedPage.Content as PopupCapableContentView)?.SetPopupAction ?? base.SetPopupAction;

        public override PopupCapableContentView.PopupSetRelativeToViewAction SetPopupRelativeToViewAction => (SelectedPage.Content as PopupCapableContentView)?.SetPopupRelativeToViewAction ?? base.SetPopupRelativeToViewAction;

        /// <summary>
        /// Sets the safe-area exceptions for the current shape before placing the tabs.
        /// </summary>
        public override void Rearrange()
        {
            base.Rearrange();
            switch (App.ViewPort.Shape)
            {
                case Util.Rectangle.Orientation.Portrait:
                    iOSIgnoreSafeAreaBehavior.SetExceptions(TabControlsDivider, new List<SideExceptions> { SideExceptions.Bottom, SideExceptions.Top});
                    iOSIgnoreSafeAreaBehavior.SetExceptions(TabView, new List<SideExceptions> { SideExceptions.Bottom, SideExceptions.Top });
                    PortraitConfiguration();
                    break;
                case Util.Rectangle.Orientation.Landscape:
                    iOSIgnoreSafeAreaBehavior.SetExceptions(TabControlsDivider, new List<SideExceptions> { SideExceptions.Left, SideExceptions.Right });
                    iOSIgnoreSafeAreaBehavior.SetExceptions(TabView, new List<SideExceptions> { SideExceptions.Left, SideExceptions.Right});
                    // Landscape also keeps the tabs in a bottom row; only the safe-area sides
                    // differ from Portrait.
                    PortraitConfiguration();
                    break;
                case Util.Rectangle.Orientation.Wide:
                    iOSIgnoreSafeAreaBehavior.SetExceptions(TabControlsDivider, new List<SideExceptions> { SideExceptions.Left, SideExceptions.Right });
                    iOSIgnoreSafeAreaBehavior.SetExceptions(TabView, new List<SideExceptions> { SideExceptions.Left, SideExceptions.Right});
                    WideConfiguration();
                    break;
            }
        }

        private void PortraitConfiguration()
        {
            // Rectangle arguments are x, y, width and height: the tab strip gets y 1 and height
            // 0.08, and the page gets y 0 and height 0.9.
            AbsoluteLayout.SetLayoutBounds(TabGrid, new Rectangle(0, 1, 1, 0.08));
            AbsoluteLayout.SetLayoutBounds(SelectedPage, new Rectangle(0, 0, 1, 0.9));
            TabControlsDivider.Style = BoxViewStyles.HorizontalDivider;
            TabControlsDivider.VerticalOptions = LayoutOptions.Start;
            TabControlsDivider.HorizontalOptions = LayoutOptions.Fill;

            TabView.RowDefinitions.Clear();
            TabView.ColumnDefinitions.Clear();
            // Rebuilds the grid with one column per icon and a single row, so four icons fill
            // columns 0 through 3 of row 0.
            foreach (var child in TabView.Children) TabView.ColumnDefinitions.Add(new ColumnDefinition());
            TabView.RowDefinitions.Add(new RowDefinition());
            for (int i = 0; i < TabView.Children.Count; i++)
            {
                Grid.SetRow(TabView.Children[i], 0);
                Grid.SetColumn(TabView.Children[i], i);
            }
        }

        private void WideConfiguration()
        {
            // Swaps the axes of the portrait layout: the tab strip gets x 0 and width 0.08, and
            // the page gets x 1 and width 0.9.
            AbsoluteLayout.SetLayoutBounds(TabGrid, new Rectangle(0, 0, 0.08, 1));
            AbsoluteLayout.SetLayoutBounds(SelectedPage, new Rectangle(1, 0, 0.9, 1));
            TabControlsDivider.Style = BoxViewStyles.VerticalDivider;
            TabControlsDivider.VerticalOptions = LayoutOptions.Fill;
            TabControlsDivider.HorizontalOptions = LayoutOptions.End;

            TabView.RowDefinitions.Clear();
            TabView.ColumnDefinitions.Clear();
            // One row per icon in a single column, so four icons fill rows 0 through 3 of column
            // 0.
            foreach (var child in TabView.Children) TabView.RowDefinitions.Add(new RowDefinition());
            TabView.ColumnDefinitions.Add(new ColumnDefinition());
            for (int i = 0; i < TabView.Children.Count; i++)
            {
                Grid.SetColumn(TabView.Children[i], 0);
                Grid.SetRow(TabView.Children[i], i);
            }
        }

        public Command ChangePageCommand { get => _ChangePageCommand; set { if (value != _ChangePageCommand) { _ChangePageCommand = value; OnPropertyChanged("ChangePageCommand"); } } }

        /// <summary>
        /// On a non-empty collection, shows the first page's View and selects the first tab icon.
        /// This relies on the constructor having created ChangePageCommand beforehand.
        /// </summary>
        public ObservableCollection<ApplicationPageViewModel> Pages { get => _Pages; set { if (value != _Pages) { _Pages = value; OnPropertyChanged("Pages"); if (_Pages != null && _Pages.Count > 0) ChangePageCommand?.Execute(new List<object>() { _Pages.First().View, TabView.Children.First() }); } } }
    }
}
