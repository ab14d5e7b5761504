/*
 * Holds app-wide UI state: whether the side menu is open or enabled, the selected menu item and
 * the last active device. Each of these raises a property-change notification on every set. Views
 * plug in through delegate properties, which LoadMenu and the popup members call to place menus,
 * headers and popups. ShowBLEPopup shows a Bluetooth dialog and waits on a TaskCompletionSource
 * that the dialog's Yes and Cancel commands complete. The what's-new flow builds a popup driven by
 * a progress value. Its exit command fades in a second, longer popup and then hides the first.
 * InterpolateColors supplies the colour ramps for the first popup's background.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Quavatia.Views;
using Xamarin.Forms;
using Quavatia.CustomControls;
using Quavatia.Styles;

namespace Quavatia.ViewModels
{
    /// <summary>
    /// Menu, page and popup views reach this view model only through the delegate properties below.
    /// The view model never holds those views directly; it hands them content or reads their popup
    /// actions through SelectedMenuItem.
    /// </summary>
    public class AppViewModel : ViewModelBase
    {
        /* Private Members */
        private MenuItemViewModel _SelectedMenuItem;
        /// <summary>
        /// Backing field for ToggleMenuCommand; the constructor fills it through the public setter,
        /// so a notification is raised once during construction.
        /// </summary>
        private Command _ToggleMenuCommand;
        /// <summary>
        /// Stored and announced here only; nothing in this class reads it back.
        /// </summary>
        private IDeviceViewModel _LastActiveDevice;

        /* Internal Settings */
        private bool _IsOfflineMode;
        /// <summary>
        /// The menu starts closed and enabled, so the first toggle opens it unless MenuIsEnabled
        /// has been cleared beforehand.
        /// </summary>
        private bool _MenuIsOpen = false;
        private bool _MenuIsEnabled = true;
        

        /// <summary>
        /// Builds the three commands once. The Bluetooth dialog view model created here is reused
        /// by every ShowBLEPopup call; only the TaskCompletionSource it completes is replaced per
        /// call.
        /// </summary>
        public AppViewModel()
        {
            // Toggling goes through the MenuIsOpen setter rather than the field, so bindings see
            // each flip.
            ToggleMenuCommand = new Command(() =>
            {
                // When the menu is disabled the command does nothing, but it stays executable; it
                // has no CanExecute, so buttons bound to it don't grey out.
                if(MenuIsEnabled)
                    MenuIsOpen = !MenuIsOpen;
            });

            // One shared dialog model; its IsVisible flag is cleared by both buttons, and each
            // ShowBLEPopup binds a fresh DialogPopupContent to this same instance.
            EnableBLEPopup = new DialogPopupViewModel()
            {
                TitleText = Resx.AppResources.EnableBluetoothTitle,
                MessageText = Resx.AppResources.EnableBluetoothMessage,
                YesText = Resx.AppResources.Ok,
                CancelText = Resx.AppResources.DontAllow,


                YesCommand = new Command(async ()=> { 
                    // The dialog stays up until Bluetooth enabling completes; only after this
                    // await finishes is it hidden and the waiting ShowBLEPopup caller released
                    // with true.
                    await App.DeviceScanner.BLEManager.Enable();
                    EnableBLEPopup.IsVisible = false;
                    // TrySetResult is used instead of SetResult, so a second tap after the task
                    // has already completed returns false instead of throwing.
                    TCS.TrySetResult(true);
                }),
                CancelCommand = new Command(()=> {
                    // Cancel hides the dialog and releases the waiting caller with false without
                    // touching the Bluetooth manager.
                    EnableBLEPopup.IsVisible = false;
                    // The commands complete whichever TaskCompletionSource ShowBLEPopup created
                    // most recently, because they read the TCS property at tap time.
                    TCS.TrySetResult(false);
                })
            };

            // A new what's-new popup and view model are built on every execution, so progress and
            // background always start from their initial state.
            ShowWhatsNewPopup = new Command(() =>
            {
                // The null second argument matches every other call to SetAppPopupContentAction in
                // this class.
                SetAppPopupContentAction?.Invoke(GetWhatsNew(), null);
            });
        }

        /* Public Properties */
        public Action<View> PopulateDeviceMenuAction { get; set; }
        /// <summary>
        /// Called directly in LoadMenu, without a null check, so it must be assigned before a
        /// non-null device is loaded.
        /// </summary>
        public Action<View> PopulateMenuHeaderAction { get; set; }
        public Action<View> SetContentAction { get; set; }

        /// <summary>
        /// Popups that belong to the whole app go through this delegate: the Bluetooth dialog and
        /// both what's-new popups. Page-level popups use the members below.
        /// </summary>
        public PopupCapableContentView.PopupSetAction SetAppPopupContentAction { get; set; }
        /// <summary>
        /// Reads SelectedMenuItem on every access, so it always targets the page selected at the
        /// time of the call; it throws if no item is selected.
        /// </summary>
        public PopupCapableContentView.PopupSetAction SetPagePopupContentAction => SelectedMenuItem.View.SetPopupAction;
        /// <summary>
        /// Single-position overload: passes the caller's position and null for the priority list.
        /// The trailing false is fixed for both overloads.
        /// </summary>
        public void SetPagePopupContentRelativeToAction(View view, View relativeView, RelativePosition relativePosition, double offsetX = 0, double offsetY = 0, Action onInvisibleAction = null) => SelectedMenuItem.View.SetPopupRelativeToViewAction.Invoke(
            view, relativeView, relativePosition, offsetX, offsetY, onInvisibleAction, null, false);

        /// <summary>
        /// Priority-list overload: passes RelativePosition.NonDefined in place of a single position
        /// and forwards the list. The page's popup action then chooses the position from the list.
        /// </summary>
        public void SetPagePopupContentRelativeToAction(View view, View relativeView, ICollection<RelativePosition> positionPriorities, double offsetX = 0, double offsetY = 0, Action onInvisibleAction = null) => SelectedMenuItem.View.SetPopupRelativeToViewAction.Invoke(
            view, relativeView, RelativePosition.NonDefined, offsetX, offsetY, onInvisibleAction, positionPriorities, false);


        public Action<bool> NotifyUser { get; set; }
        public Command ShowWhatsNewPopup { get; }
        /// <summary>
        /// Exposed so the dialog content can bind to it; replacing it after construction would
        /// leave the constructor's commands hiding the old instance.
        /// </summary>
        public DialogPopupViewModel EnableBLEPopup { get; set; }
        /// <summary>
        /// Replaced on each ShowBLEPopup call; the dialog commands above complete whichever
        /// instance is current when a button is tapped.
        /// </summary>
        TaskCompletionSource<bool> TCS { get; set; }


        /// <summary>
        /// Keeps exactly one item flagged IsSelected: the old item is cleared before the new one is
        /// set.
        /// </summary>
        public MenuItemViewModel SelectedMenuItem
        {
            get
            {
                return _SelectedMenuItem;
            }

            set
            {
                // Clearing goes through the old item first; assigning the same item again sets
                // IsSelected false and then true, and still raises a notification.
                if (SelectedMenuItem != null)
                    SelectedMenuItem.IsSelected = false;

                // Assigning null just deselects the current item. After that,
                // SetPagePopupContentAction and the relative-popup methods throw, because they
                // dereference SelectedMenuItem.
                _SelectedMenuItem = value;

                if (SelectedMenuItem != null)
                    SelectedMenuItem.IsSelected = true;

                // Raised unconditionally, even when the value is unchanged, as in every setter in
                // this class.
                OnPropertyChanged("SelectedMenuItem");
            }
        }


        /// <summary>
        /// Bound by the shell to show or hide the side menu; ToggleMenuCommand flips it, and
        /// callers may also set it directly regardless of MenuIsEnabled.
        /// </summary>
        public bool MenuIsOpen
        {
            get
            {
                return _MenuIsOpen;
            }

            set
            {
                _MenuIsOpen = value;

                OnPropertyChanged("MenuIsOpen");
            }
        }


        /// <summary>
        /// Has a public setter, so a caller can swap out the toggle logic; replacing it drops the
        /// MenuIsEnabled check built in the constructor.
        /// </summary>
        public Command ToggleMenuCommand
        {
            get
            {
                return _ToggleMenuCommand;
            }

            set
            {
                _ToggleMenuCommand = value;

                OnPropertyChanged("ToggleMenuCommand");
            }
        }

        /// <summary>
        /// Guards only ToggleMenuCommand; setting it false does not close a menu that is already
        /// open.
        /// </summary>
        public bool MenuIsEnabled
        {
            get => _MenuIsEnabled;
            set
            {
                _MenuIsEnabled = value;

                OnPropertyChanged("MenuIsEnabled");
            }
        }

        /// <summary>
        /// Holds a device view model for other code to read; this class stores and announces it and
        /// does nothing else with it.
        /// </summary>
        public IDeviceViewModel LastActiveDevice
        {
            get
            {
                return _LastActiveDevice;
            }

            set
            {
                _LastActiveDevice = value;

                OnPropertyChanged("LastActiveDevice");
            }
        }

        /// <summary>
        /// Plain notifying flag; no logic in this class reacts to it.
        /// </summary>
        public bool IsOfflineMode
        {
            get => _IsOfflineMode;

            set
            {
                _IsOfflineMode = value;

                OnPropertyChanged("IsOfflineMode");
            }
        }

        /* Public Methods */
        public void LoadMenu(IDeviceViewModel deviceModel)
        {
            // The header is refreshed only for a real device, so loading null keeps the previous
            // header in place. The device menu below is still cleared.
            if(deviceModel != null)
                PopulateMenuHeaderAction(deviceModel?.MenuHeaderView);

            // Always invoked, with a null view when deviceModel is null; the delegate must
            // therefore accept null and must be assigned before any call.
            PopulateDeviceMenuAction(deviceModel?.MenuView);
        }

        public async Task ShowBLEPopup()
        {
            // Created before the popup is shown, so a button tap always finds this call's source.
            // A second overlapping call replaces it, and the earlier caller then waits until its
            // own source is completed.
            TCS = new TaskCompletionSource<bool>();
            // Each call makes a new content view but binds it to the shared EnableBLEPopup model,
            // so the texts and commands are the same every time.
            SetAppPopupContentAction?.Invoke(new DialogPopupContent() { BindingContext = EnableBLEPopup }, null);
            // Completes when Yes or Cancel finishes; the bool result is not returned, so callers
            // learn only that the dialog was answered.
            await TCS.Task;
        }

        /// <summary>
        /// Assembles the first what's-new popup: five announcements with opacity transitions, a
        /// background that changes with progress, and an exit command that chains to the second
        /// popup. The caller gets the popup already bound to its view model.
        /// </summary>
        WhatsNewPopup GetWhatsNew()
        {
            WhatsNewPopup newPopup = new WhatsNewPopup();

            // Drives three things: the width of each announcement's slot on the transition scale
            // (0 to 100), the number of gradient colours (25), and the progress threshold of 76 at
            // which the gradient background begins.
            double slotDivisionNewFeatures = 25;

            // Five announcements follow; each image's transitions are offset by one slot of 25
            // from the previous announcement's, so they take turns on the same progress scale.
            WhatsNewPopupViewModel popupViewModel = new WhatsNewPopupViewModel(new List<NewFeatureAnnouncement>()
            { 
                new NewFeatureAnnouncement()
                {
                    // The image's second constructor argument agrees with the opacity its first
                    // transition holds: 1 here, 0 for the later images, which start hidden.
                    Title = Resx.AppResources.WhatsNewNFT,
                    Summary = Resx.AppResources.WhatsNewNFS,
                    Images = new List<ProgressivePropertiesImage>()
                    { 
                        new ProgressivePropertiesImage("NewFeatures/MultideviceSplashscreen.png",1)
                        {
                            // Opacity stays at 1 from 0 to 12.5, fades from 1 to 0 between 12.5
                            // and 15, and stays 0 from 15 to 100 (25 * 4). So this image is the
                            // only one visible at the start.
                            Transitions = new List<Transition>()
                            { 
                                new Transition(0 * slotDivisionNewFeatures, 0.5 * slotDivisionNewFeatures, 1, 1, VisualElement.OpacityProperty, Easing.CubicInOut),
                                new Transition(0.5 * slotDivisionNewFeatures, 0.6 * slotDivisionNewFeatures, 1, 0, VisualElement.OpacityProperty, Easing.CubicInOut),
                                new Transition(0.6 * slotDivisionNewFeatures, 25 * 4, 0, 0, VisualElement.OpacityProperty, Easing.CubicInOut)
                            }
                        }
                    }
                },

                new NewFeatureAnnouncement()
                {
                    Title = Resx.AppResources.NavigationNFT,
                    Summary = Resx.AppResources.ApplicationStructureNFS,
                    Images = new List<ProgressivePropertiesImage>()
                    {
                        new ProgressivePropertiesImage("NewFeatures/2.0.0/ApplicationsStructure.gif",0)
                        {
                            // Hidden until 17.5, fades in over 17.5–23.75, holds at 1 until 37.5,
                            // fades out over 37.5–45, then stays 0 until 100.
                            Transitions = new List<Transition>()
                            {
                                new Transition(0 * slotDivisionNewFeatures, 0.7 * slotDivisionNewFeatures, 0, 0, VisualElement.OpacityProperty, Easing.CubicInOut),
                                new Transition(0.7 * slotDivisionNewFeatures, 0.95 * slotDivisionNewFeatures, 0, 1, VisualElement.OpacityProperty, Easing.CubicInOut),
                                new Transition(0.95 * slotDivisionNewFeatures, 1.5 * slotDivisionNewFeatures, 1, 1, VisualElement.OpacityProperty, Easing.CubicInOut),
                                new Transition(1.5 * slotDivisionNewFeatures, 1.8 * slotDivisionNewFeatures, 1, 0, VisualElement.OpacityProperty, Easing.CubicInOut),
                                new Transition(1.8 * slotDivisionNewFeatures, 100, 0, 0, VisualElement.OpacityProperty, Easing.CubicInOut)
                            },
                            IsAnimationPlaying = true
                        }
                    }
                },

                new NewFeatureAnnouncement()
                {
                    Title = Resx.AppResources.NavigationNFT,
                    Summary = Resx.AppResources.PagesStructureNFS,
                    Images = new List<ProgressivePropertiesImage>()
                    {
                        new ProgressivePropertiesImage("NewFeatures/2.0.0/PagesStructure.gif",0)
                        {
                            // Same shape as the previous image shifted by 25: in over 42.5–48.75,
                            // out over 62.5–70. Its fade-in overlaps the previous image's fade-out
                            // between 42.5 and 45, giving a cross-fade.
                            Transitions = new List<Transition>()
                            {
                                new Transition(0 * slotDivisionNewFeatures, 1.7 * slotDivisionNewFeatures, 0, 0, VisualElement.OpacityProperty, Easing.CubicInOut),
                                new Transition(1.7 * slotDivisionNewFeatures, 1.95 * slotDivisionNewFeatures, 0, 1, VisualElement.OpacityProperty, Easing.CubicInOut),
                                new Transition(1.95 * slotDivisionNewFeatures, 2.5 * slotDivisionNewFeatures, 1, 1, VisualElement.OpacityProperty, Easing.CubicInOut),
                                new Transition(2.5 * slotDivisionNewFeatures, 2.8 * slotDivisionNewFeatures, 1, 0, VisualElement.OpacityProperty, Easing.CubicInOut),
                                new Transition(2.8 * slotDivisionNewFeatures, 100, 0, 0, VisualElement.OpacityProperty, Easing.CubicInOut)
                            },
                            IsAnimationPlaying = true
                        }
                    }
                },

                new NewFeatureAnnouncement()
                {
                    Title = Resx.AppResources.UINFT,
                    Summary = Resx.AppResources.UINFS,
                    Images = new List<ProgressivePropertiesImage>()
                    {
                        new ProgressivePropertiesImage("NewFeatures/2.0.0/Interactiveness.gif",0)
                        {
                            // Shifted by another 25: fades in over 67.5–73.75, holds until 87.5,
                            // fades out over 87.5–95. This image is on screen as progress crosses
                            // 76, where the gradient background starts.
                            Transitions = new List<Transition>()
                            {
                                new Transition(0 * slotDivisionNewFeatures, 2.7 * slotDivisionNewFeatures, 0, 0, VisualElement.OpacityProperty, Easing.CubicInOut),
                                new Transition(2.7 * slotDivisionNewFeatures, 2.95 * slotDivisionNewFeatures, 0, 1, VisualElement.OpacityProperty, Easing.CubicInOut),
                                new Transition(2.95 * slotDivisionNewFeatures, 3.5 * slotDivisionNewFeatures, 1, 1, VisualElement.OpacityProperty, Easing.CubicInOut),
                                new Transition(3.5 * slotDivisionNewFeatures, 3.8 * slotDivisionNewFeatures, 1, 0, VisualElement.OpacityProperty, Easing.CubicInOut),
                                new Transition(3.8 * slotDivisionNewFeatures, 100, 0, 0, VisualElement.OpacityProperty, Easing.CubicInOut)
                            },
                            IsAnimationPlaying = true
                        }
                    }
                },

                new NewFeatureAnnouncement()
                {
                    Title = Resx.AppResources.NewProductNFT,
                    Summary = Resx.AppResources.NewProductNFS,
                    Images = new List<ProgressivePropertiesImage>()
                    {
                        new ProgressivePropertiesImage("NewFeatures/2.0.0/QE2008WplusQuavatiaAPP.png",0)
                        {
                            // Fades in over 92.5–98.75; its fade-out windows start at 112.5,
                            // beyond 100, so this image is still fully visible when progress
                            // reaches 100. It shares the product image the second popup opens
                            // with.
                            Transitions = new List<Transition>()
                            {
                                new Transition(0 * slotDivisionNewFeatures, 3.7 * slotDivisionNewFeatures, 0, 0, VisualElement.OpacityProperty, Easing.CubicInOut),
                                new Transition(3.7 * slotDivisionNewFeatures, 3.95 * slotDivisionNewFeatures, 0, 1, VisualElement.OpacityProperty, Easing.CubicInOut),
                                new Transition(3.95 * slotDivisionNewFeatures, 4.5 * slotDivisionNewFeatures, 1, 1, VisualElement.OpacityProperty, Easing.CubicInOut),
                                new Transition(4.5 * slotDivisionNewFeatures, 4.8 * slotDivisionNewFeatures, 1, 0, VisualElement.OpacityProperty, Easing.CubicInOut),
                                new Transition(4.8 * slotDivisionNewFeatures, 100, 0, 0, VisualElement.OpacityProperty, Easing.CubicInOut)
                            },
                            IsAnimationPlaying = true
                        }
                    },
                    HasConfetti = true
                }
            });

            // The exit button's glyph code and font family are set together; the glyph is looked
            // up in that font, so changing one without the other changes what is drawn.
            popupViewModel.ExitButtonIcon = "\uEA50";
            popupViewModel.ExitButtonIconFontFamily = "GoogleIconsOutlined";
            popupViewModel.ExitButtonColor = Color.Black;

            // Each call returns 25 colours; index 0 is the start colour and index 24 the end
            // colour, so GradientColors1 ends on Colors.Accent and GradientColors2 ends on
            // LightGreen.
            var GradientColors1 = InterpolateColors(Colors.Text, Colors.Accent, (int)slotDivisionNewFeatures);
            var GradientColors2 = InterpolateColors(Colors.Accent, Color.LightGreen, (int)slotDivisionNewFeatures);

            // The closure reads popupViewModel.Progress each time it runs. Below the threshold it
            // restores the default background; from the threshold on, it rebuilds the gradient for
            // the current progress.
            popupViewModel.OnProgressUpdatedAction = () =>
            {
                // Math.Round(100 - 25) + 1 gives 76, so progress values up to just below 76 keep
                // the plain background.
                if (popupViewModel.Progress < Math.Round(100 - slotDivisionNewFeatures) + 1)
                {
                    // Reassigns only when the background differs, so repeated progress updates
                    // below 76 don't raise a change each time.
                    if (popupViewModel.Background != WhatsNewPopupViewModel.DefaultBackground)
                        popupViewModel.Background = WhatsNewPopupViewModel.DefaultBackground;
                }
                else
                {
                    // A new brush is built on every update. For progress 76 the index is 76 - 76 =
                    // 0, giving Colors.Text and Colors.Accent. For 100 it is 24, giving
                    // Colors.Accent and LightGreen. The stops run diagonally from bottom-left
                    // (0,1) to top-right (1,0), with the first stop placed at -0.5, before the
                    // visible start of the line.
                    popupViewModel.Background = new LinearGradientBrush()
                    {
                        StartPoint = new Point(0, 1),
                        EndPoint = new Point(1, 0),
                        GradientStops = new GradientStopCollection() {
                            new GradientStop(GradientColors1[(int)popupViewModel.Progress - (int)(Math.Round(100 - slotDivisionNewFeatures) + 1)], -0.5f),
                            new GradientStop(GradientColors2[(int)popupViewModel.Progress - (int)(Math.Round(100 - slotDivisionNewFeatures) + 1)], 1.0f)
                        }
                    };
                }
            };

            // Slot width for the second popup; 14 keeps its much longer frame sequence within the
            // same 0–100 progress scale used by the transitions.
            int slotDivisionNewQE = 14;
            
            // Chains the second popup on exit: it builds it, shows it transparent, fades it in
            // over 400 ms, and only then hides the first popup. Because the hide comes last, the
            // first popup stays on screen while the second fades in over it.
            popupViewModel.ExitCommand = new Command(async () =>
            {
                // Empties the first popup's announcement list before the second popup is built and
                // shown.
                popupViewModel.NewFeatures.Clear();

                // Starts fully transparent so the FadeTo at the end of this command can bring it
                // in.
                WhatsNewPopup newQEPopup = new WhatsNewPopup()
                {
                    Opacity = 0
                };

                // Eight announcements follow. Image frames switch by holding opacity 1 inside
                // short back-to-back windows and 0 elsewhere, so only one frame of a sequence is
                // visible at a time.
                WhatsNewPopupViewModel newQEViewModel = new WhatsNewPopupViewModel(new List<NewFeatureAnnouncement>()
                {
                    new NewFeatureAnnouncement()
                    {
                        // Opens on the same product image and opacity 1 that the first popup ended
                        // on, so the hand-over shows no jump in the image.
                        Title = Resx.AppResources.QE2NFT,
                        Summary = Resx.AppResources.QE2NFS,
                        Images = new List<ProgressivePropertiesImage>()
                        {
                            new ProgressivePropertiesImage("NewFeatures/2.0.0/QE2008WplusQuavatiaAPP.png", 1)
                            {
                                // With a slot of 14: visible from 0 to 4.2, fades out over
                                // 4.2–4.9, then hidden until 100.
                                Transitions = new List<Transition>()
                                {
                                    new Transition(0 * slotDivisionNewQE,0.3 * slotDivisionNewQE, 1, 1, VisualElement.OpacityProperty, Easing.CubicInOut),
                                    new Transition(0.3 * slotDivisionNewQE,0.35 * slotDivisionNewQE, 1, 0, VisualElement.OpacityProperty, Easing.CubicInOut),
                                    new Transition(0.35 * slotDivisionNewQE,100, 0, 0, VisualElement.OpacityProperty, Easing.CubicInOut)
                                }
                            }
                        }
                    },

                    new NewFeatureAnnouncement()
                    {
                        Title = Resx.AppResources.QE2SumNFT,
                        Summary = Resx.AppResources.QE2SumNFS,
                        Images = new List<ProgressivePropertiesImage>()
                        {
                            new ProgressivePropertiesImage("NewFeatures/2.0.0/FS01.png",0)
                            {
                                // Frames FS01–FS10 each get a window 0.045 slots (0.63) wide. FS01
                                // fades in over 7–7.63 and then drops straight to 0. FS02 holds 1
                                // over 7.63–8.26, FS03 over 8.26–8.89, and so on. FS10 starts at
                                // 12.67 and holds until 14.63, where the next sequence begins.
                                Transitions = new List<Transition>()
                                {
                                    new Transition(0 * slotDivisionNewQE,0.5 * slotDivisionNewQE, 0,0, VisualElement.OpacityProperty, Easing.CubicInOut),
                                    new Transition(0.5 * slotDivisionNewQE,0.545 * slotDivisionNewQE, 0,1, VisualElement.OpacityProperty, Easing.CubicInOut),
                                    new Transition(0.545 * slotDivisionNewQE,100, 0, 0, VisualElement.OpacityProperty, Easing.CubicInOut)
                                }
                            },
                            new ProgressivePropertiesImage("NewFeatures/2.0.0/FS02.png",0)
                            {
                                Transitions = new List<Transition>()
                                {
                                    new Transition(0 * slotDivisionNewQE,0.545 * slotDivisionNewQE, 0,0, VisualElement.OpacityProperty, Easing.CubicInOut),
                                    new Transition(0.545 * slotDivisionNewQE,0.59 * slotDivisionNewQE, 1,1, VisualElement.OpacityProperty, Easing.CubicInOut),
                                    new Transition(0.59 * slotDivisionNewQE, 100, 0, 0, VisualElement.OpacityProperty, Easing.CubicInOut)
                                }
                            },
                            new ProgressivePropertiesImage("NewFeatures/2.0.0/FS03.png",0)
                            {
                                Transitions = new List<Transition>()
                                {
                                    new Transition(0 * slotDivisionNewQE,0.59 * slotDivisionNewQE, 0,0, VisualElement.OpacityProperty, Easing.CubicInOut),
                                    new Transition(0.59 * slotDivisionNewQE,0.635 * slotDivisionNewQE, 1,1, VisualElement.OpacityProperty, Easing.CubicInOut),
                                    new Transition(0.635 * slotDivisionNewQE, 100, 0, 0, VisualElement.OpacityProperty, Easing.CubicInOut)
                                }
                            },
                            new ProgressivePropertiesImage("NewFeatures/2.0.0/FS04.png",0)
                            {
                                Transitions = new List<Transition>()
                                {
                                    new Transition(0 * slotDivisionNewQE,0.635 * slotDivisionNewQE, 0,0, VisualElement.OpacityProperty, Easing.CubicInOut),
                                    new Transition(0.635 * slotDivisionNewQE,0.68 * slotDivisionNewQE, 1,1, VisualElement.OpacityProperty, Easing.CubicInOut),
                                    new Transition(0.68 * slotDivisionNewQE,100, 0, 0, VisualElement.OpacityProperty, Easing.CubicInOut)
                                }
                            },
                             new ProgressivePropertiesImage("NewFeatures/2.0.0/FS05.png",0)
                            {
                                Transitions = new List<Transition>()
                                {
                                    new Transition(0 * slotDivisionNewQE,0.68 * slotDivisionNewQE, 0,0, VisualElement.OpacityProperty, Easing.CubicInOut),
                                    new Transition(0.68 * slotDivisionNewQE,0.725 * slotDivisionNewQE, 1,1, VisualElement.OpacityProperty, Easing.CubicInOut),
                                    new Transition(0.725 * slotDivisionNewQE,100, 0, 0, VisualElement.OpacityProperty, Easing.CubicInOut)
                                }
                            },
                             new ProgressivePropertiesImage("NewFeatures/2.0.0/FS06.png",0)
                            {
                                Transitions = new List<Transition>()
                                {
                                    new Transition(0 * slotDivisionNewQE,0.725 * slotDivisionNewQE, 0,0, VisualElement.OpacityProperty, Easing.CubicInOut),
                                    new Transition(0.725 * slotDivisionNewQE,0.77 * slotDivisionNewQE, 1,1, VisualElement.OpacityProperty, Easing.CubicInOut),
                                    new Transition(0.77 * slotDivisionNewQE,100, 0, 0, VisualElement.OpacityProperty, Easing.CubicInOut)
                                }
                            },
                            new ProgressivePropertiesImage("NewFeatures/2.0.0/FS07.png",0)
                            {
                                Transitions = new List<Transition>()
                                {
                                    new Transition(0 * slotDivisionNewQE,0.77 * slotDivisionNewQE, 0,0, VisualElement.OpacityProperty, Easing.CubicInOut),
                                    new Transition(0.77 * slotDivisionNewQE,0.815 * slotDivisionNewQE, 1,1, VisualElement.OpacityProperty, Easing.CubicInOut),
                                    new Transition(0.815 * slotDivisionNewQE,100, 0, 0, VisualElement.OpacityProperty, Easing.CubicInOut)
                                }
                            },
                            new ProgressivePropertiesImage("NewFeatures/2.0.0/FS08.png",0)
                            {
                                Transitions = new List<Transition>()
                                {
                                    new Transition(0 * slotDivisionNewQE,0.815 * slotDivisionNewQE, 0,0, VisualElement.OpacityProperty, Easing.CubicInOut),
                                    new Transition(0.815 * slotDivisionNewQE,0.86 * slotDivisionNewQE, 1,1, VisualElement.OpacityProperty, Easing.CubicInOut),
                                    new Transition(0.86 * slotDivisionNewQE,100, 0, 0, VisualElement.OpacityProperty, Easing.CubicInOut)
                                }
                            },
                            new ProgressivePropertiesImage("NewFeatures/2.0.0/FS09.png",0)
                            {
                                Transitions = new List<Transition>()
                                {
                                    new Transition(0 * slotDivisionNewQE,0.86 * slotDivisionNewQE, 0,0, VisualElement.OpacityProperty, Easing.CubicInOut),
                                    new Transition(0.86 * slotDivisionNewQE,0.905 * slotDivisionNewQE, 1,1, VisualElement.OpacityProperty, Easing.CubicInOut),
                                    new Transition(0.905 * slotDivisionNewQE,100, 0, 0, VisualElement.OpacityProperty, Easing.CubicInOut)
                                }
                            },
                             new ProgressivePropertiesImage("NewFeatures/2.0.0/FS10.png",0)
                            {
                                Transitions = new List<Transition>()
                                {
                                    new Transition(0 * slotDivisionNewQE,0.905 * slotDivisionNewQE, 0,0, VisualElement.OpacityProperty, Easing.CubicInOut),
                                    new Transition(0.905 * slotDivisionNewQE,1.045 * slotDivisionNewQE, 1,1, VisualElement.OpacityProperty, Easing.CubicInOut),
                                    new Transition(1.045 * slotDivisionNewQE,1.5 * slotDivisionNewQE, 0,0, VisualElement.OpacityProperty, Easing.CubicInOut),
                                    new Transition(1.5 * slotDivisionNewQE,100, 0, 0, VisualElement.OpacityProperty, Easing.CubicInOut)
                                }
                            }
                        }
                    },

                    new NewFeatureAnnouncement()
                    {
                        Title = Resx.AppResources.QE2F2NFT,
                        Summary = Resx.AppResources.QE2F2NFS,
                        Images = new List<ProgressivePropertiesImage>()
                        {
                            new ProgressivePropertiesImage("NewFeatures/2.0.0/SS01.png",0)
                            {
                                // SS01–SS20 use 0.05-slot windows (0.7 wide) with hard cuts: SS01
                                // covers 14.63–15.33, and SS20 ends at 2.045 * 14 = 28.63, where
                                // the TS sequence starts.
                                Transitions = new List<Transition>()
                                {
                                    new Transition(0 * slotDivisionNewQE,1.045 * slotDivisionNewQE, 0,0, VisualElement.OpacityProperty, Easing.CubicInOut),
                                    new Transition(1.045 * slotDivisionNewQE,1.095 * slotDivisionNewQE, 1,1, VisualElement.OpacityProperty, Easing.CubicInOut),
                                    new Transition(1.095 * slotDivisionNewQE,100, 0, 0, VisualElement.OpacityProperty, Easing.CubicInOut)
                                }
                            },
                            new ProgressivePropertiesImage("NewFeatures/2.0.0/SS02.png",0)
                            {
                                Transitions = new List<Transition>()
                                {
                                    new Transition(0 * slotDivisionNewQE,1.095 * slotDivisionNewQE, 0,0, VisualElement.OpacityProperty, Easing.CubicInOut),
                                    new Transition(1.095 * slotDivisionNewQE,1.145 * slotDivisionNewQE, 1,1, VisualElement.OpacityProperty, Easing.CubicInOut),
                                    new Transition(1.145 * slotDivisionNewQE, 100, 0, 0, VisualElement.OpacityProperty, Easing.CubicInOut)
                                }
                            },
                            new ProgressivePropertiesImage("NewFeatures/2.0.0/SS03.png",0)
                            {
                                Transitions = new List<Transition>()
                                {
                                    new Transition(0 * slotDivisionNewQE,1.145 * slotDivisionNewQE, 0,0, VisualElement.OpacityProperty, Easing.CubicInOut),
                                    new Transition(1.145 * slotDivisionNewQE, 1.195 * slotDivisionNewQE, 1,1, VisualElement.OpacityProperty, Easing.CubicInOut),
                                    new Transition(1.195 * slotDivisionNewQE,100, 0, 0, VisualElement.OpacityProperty, Easing.CubicInOut)
                                }
                            },
                            new ProgressivePropertiesImage("NewFeatures/2.0.0/SS04.png",0)
                            {
                                Transitions = new List<Transition>()
                                {
                                    new Transition(0 * slotDivisionNewQE,1.195 * slotDivisionNewQE, 0,0, VisualElement.OpacityProperty, Easing.CubicInOut),
                                    new Transition(1.195 * slotDivisionNewQE, 1.245 * slotDivisionNewQE, 1,1, VisualElement.OpacityProperty, Easing.CubicInOut),
                                    new Transition(1.245 * slotDivisionNewQE,100, 0, 0, VisualElement.OpacityProperty, Easing.CubicInOut)
                                }
                            },
                            new ProgressivePropertiesImage("NewFeatures/2.0.0/SS05.png",0)
                            {
                                Transitions = new List<Transition>()
                                {
                                    new Transition(0 * slotDivisionNewQE,1.245 * slotDivisionNewQE, 0,0, VisualElement.OpacityProperty, Easing.CubicInOut),
                                    new Transition(1.245 * slotDivisionNewQE, 1.295 * slotDivisionNewQE, 1,1, VisualElement.OpacityProperty, Easing.CubicInOut),
                                    new Transition(1.295 * slotDivisionNewQE,100, 0, 0, VisualElement.OpacityProperty, Easing.CubicInOut)
                                }
                            },
                            new ProgressivePropertiesImage("NewFeatures/2.0.0/SS06.png",0)
                            {
                                Transitions = new List<Transition>()
                                {
                                    new Transition(0 * slotDivisionNewQE,1.295 * slotDivisionNewQE, 0,0, VisualElement.OpacityProperty, Easing.CubicInOut),
                                    new Transition(1.295 * slotDivisionNewQE, 1.345 * slotDivisionNewQE, 1,1, VisualElement.OpacityProperty, Easing.CubicInOut),
                                    new Transition(1.345 * slotDivisionNewQE,100, 0, 0, VisualElement.OpacityProperty, Easing.CubicInOut)
                                }
                            },
                            new ProgressivePropertiesImage("NewFeatures/2.0.0/SS07.png",0)
                            {
                                Transitions = new List<Transition>()
                                {
                                    new Transition(0 * slotDivisionNewQE,1.345 * slotDivisionNewQE, 0,0, VisualElement.OpacityProperty, Easing.CubicInOut),
                                    new Transition(1.345 * slotDivisionNewQE, 1.395 * slotDivisionNewQE, 1,1, VisualElement.OpacityProperty, Easing.CubicInOut),
                                    new Transition(1.395 * slotDivisionNewQE,100, 0, 0, VisualElement.OpacityProperty, Easing.CubicInOut)
                                }
                            },
                            new ProgressivePropertiesImage("NewFeatures/2.0.0/SS08.png",0)
                            {
                                Transitions = new List<Transition>()
                                {
                                    new Transition(0 * slotDivisionNewQE,1.395 * slotDivisionNewQE, 0,0, VisualElement.OpacityProperty, Easing.CubicInOut),
                                    new Transition(1.395 * slotDivisionNewQE, 1.445 * slotDivisionNewQE, 1,1, VisualElement.OpacityProperty, Easing.CubicInOut),
                                    new Transition(1.445 * slotDivisionNewQE, 100, 0, 0, VisualElement.OpacityProperty, Easing.CubicInOut)
                                }
                            },
                            new ProgressivePropertiesImage("NewFeatures/2.0.0/SS09.png",0)
                            {
                                Transitions = new List<Transition>()
                                {
                                    new Transition(0 * slotDivisionNewQE,1.445 * slotDivisionNewQE, 0,0, VisualElement.OpacityProperty, Easing.CubicInOut),
                                    new Transition(1.445 * slotDivisionNewQE, 1.495 * slotDivisionNewQE, 1,1, VisualElement.OpacityProperty, Easing.CubicInOut),
                                    new Transition(1.495 * slotDivisionNewQE,100, 0, 0, VisualElement.OpacityProperty, Easing.CubicInOut)
                                }
                            },
                            new ProgressivePropertiesImage("NewFeatures/2.0.0/SS10.png",0)
                            {
                                Transitions = new List<Transition>()
                                {
                                    new Transition(0 * slotDivisionNewQE,1.495 * slotDivisionNewQE, 0,0, VisualElement.OpacityProperty, Easing.CubicInOut),
                                    new Transition(1.495 * slotDivisionNewQE, 1.545 * slotDivisionNewQE, 1,1, VisualElement.OpacityProperty, Easing.CubicInOut),
                                    new Transition(1.545 * slotDivisionNewQE,100, 0, 0, VisualElement.OpacityProperty, Easing.CubicInOut)
                                }
                            },
                                new ProgressivePropertiesImage("NewFeatures/2.0.0/SS11.png",0)
                            {
                                Transitions = new List<Transition>()
                                {
                                    new Transition(0 * slotDivisionNewQE,1.545 * slotDivisionNewQE, 0,0, VisualElement.OpacityProperty, Easing.CubicInOut),
                                    new Transition(1.545 * slotDivisionNewQE, 1.595 * slotDivisionNewQE, 1,1, VisualElement.OpacityProperty, Easing.CubicInOut),
                                    new Transition(1.595 * slotDivisionNewQE,100, 0, 0, VisualElement.OpacityProperty, Easing.CubicInOut)
                                }
                            },
                                new ProgressivePropertiesImage("NewFeatures/2.0.0/SS12.png",0)
                            {
                                Transitions = new List<Transition>()
                                {
                                    new Transition(0 * slotDivisionNewQE,1.595 * slotDivisionNewQE, 0,0, VisualElement.OpacityProperty, Easing.CubicInOut),
                                    new Transition(1.595 * slotDivisionNewQE, 1.645 * slotDivisionNewQE, 1,1, VisualElement.OpacityProperty, Easing.CubicInOut),
                                    new Transition(1.645 * slotDivisionNewQE,100, 0, 0, VisualElement.OpacityProperty, Easing.CubicInOut)
                                }
                            },
                                new ProgressivePropertiesImage("NewFeatures/2.0.0/SS13.png",0)
                            {
                                Transitions = new List<Transition>()
                                {
                                    new Transition(0 * slotDivisionNewQE,1.645 * slotDivisionNewQE, 0,0, VisualElement.OpacityProperty, Easing.CubicInOut),
                                    new Transition(1.645 * slotDivisionNewQE, 1.695 * slotDivisionNewQE, 1,1, VisualElement.OpacityProperty, Easing.CubicInOut),
                                    new Transition(1.695 * slotDivisionNewQE,100, 0, 0, VisualElement.OpacityProperty, Easing.CubicInOut)
                                }
                            },
                                new ProgressivePropertiesImage("NewFeatures/2.0.0/SS14.png",0)
                            {
                                Transitions = new List<Transition>()
                                {
                                    new Transition(0 * slotDivisionNewQE,1.695 * slotDivisionNewQE, 0,0, VisualElement.OpacityProperty, Easing.CubicInOut),
                                    new Transition(1.695 * slotDivisionNewQE, 1.745 * slotDivisionNewQE, 1,1, VisualElement.OpacityProperty, Easing.CubicInOut),
                                    new Transition(1.745 * slotDivisionNewQE,100, 0, 0, VisualElement.OpacityProperty, Easing.CubicInOut)
                                }
                            },
                                new ProgressivePropertiesImage("NewFeatures/2.0.0/SS15.png",0)
                            {
                                Transitions = new List<Transition>()
                                {
                                    new Transition(0 * slotDivisionNewQE,1.745 * slotDivisionNewQE, 0,0, VisualElement.OpacityProperty, Easing.CubicInOut),
                                    new Transition(1.745 * slotDivisionNewQE, 1.795 * slotDivisionNewQE, 1,1, VisualElement.OpacityProperty, Easing.CubicInOut),
                                    new Transition(1.795 * slotDivisionNewQE,100, 0, 0, VisualElement.OpacityProperty, Easing.CubicInOut)
                                }
                            },
                                new ProgressivePropertiesImage("NewFeatures/2.0.0/SS16.png",0)
                            {
                                Transitions = new List<Transition>()
                                {
                                    new Transition(0 * slotDivisionNewQE,1.795 * slotDivisionNewQE, 0,0, VisualElement.OpacityProperty, Easing.CubicInOut),
                                    new Transition(1.795 * slotDivisionNewQE, 1.845 * slotDivisionNewQE, 1,1, VisualElement.OpacityProperty, Easing.CubicInOut),
                                    new Transition(1.845 * slotDivisionNewQE,100, 0, 0, VisualElement.OpacityProperty, Easing.CubicInOut)
                                }
                            },
                                new ProgressivePropertiesImage("NewFeatures/2.0.0/SS17.png",0)
                            {
                                Transitions = new List<Transition>()
                                {
                                    new Transition(0 * slotDivisionNewQE,1.845 * slotDivisionNewQE, 0,0, VisualElement.OpacityProperty, Easing.CubicInOut),
                                    new Transition(1.845 * slotDivisionNewQE, 1.895 * slotDivisionNewQE, 1,1, VisualElement.OpacityProperty, Easing.CubicInOut),
                                    new Transition(1.895 * slotDivisionNewQE,100, 0, 0, VisualElement.OpacityProperty, Easing.CubicInOut)
                                }
                            },
                                new ProgressivePropertiesImage("NewFeatures/2.0.0/SS18.png",0)
                            {
                                Transitions = new List<Transition>()
                                {
                                    new Transition(0 * slotDivisionNewQE,1.895 * slotDivisionNewQE, 0,0, VisualElement.OpacityProperty, Easing.CubicInOut),
                                    new Transition(1.895 * slotDivisionNewQE, 1.945 * slotDivisionNewQE, 1,1, VisualElement.OpacityProperty, Easing.CubicInOut),
                                    new Transition(1.945 * slotDivisionNewQE,100, 0, 0, VisualElement.OpacityProperty, Easing.CubicInOut)
                                }
                            },
                            new ProgressivePropertiesImage("NewFeatures/2.0.0/SS19.png",0)
                            {
                                Transitions = new List<Transition>()
                                {
                                    new Transition(0 * slotDivisionNewQE,1.945 * slotDivisionNewQE, 0,0, VisualElement.OpacityProperty, Easing.CubicInOut),
                                    new Transition(1.945 * slotDivisionNewQE, 1.995 * slotDivisionNewQE, 1,1, VisualElement.OpacityProperty, Easing.CubicInOut),
                                    new Transition(1.995 * slotDivisionNewQE,100, 0, 0, VisualElement.OpacityProperty, Easing.CubicInOut)
                                }
                            },
                                new ProgressivePropertiesImage("NewFeatures/2.0.0/SS20.png",0)
                            {
                                Transitions = new List<Transition>()
                                {
                                    new Transition(0 * slotDivisionNewQE,1.995 * slotDivisionNewQE, 0,0, VisualElement.OpacityProperty, Easing.CubicInOut),
                                    new Transition(1.995 * slotDivisionNewQE, 2.045 * slotDivisionNewQE, 1,1, VisualElement.OpacityProperty, Easing.CubicInOut),
                                    new Transition(2.045 * slotDivisionNewQE,100, 0, 0, VisualElement.OpacityProperty, Easing.CubicInOut)
                                }
                            }
                        }
                    },

                    new NewFeatureAnnouncement()
                    {
                        Title = Resx.AppResources.QE2F1NFT,
                        Summary = Resx.AppResources.QE2F1NFS,
                        Images = new List<ProgressivePropertiesImage>()
                        {
                            new ProgressivePropertiesImage("NewFeatures/2.0.0/TS01.png",0)
                            {
                                // TS01–TS10 use wider 0.1-slot windows (1.4 each): TS01 covers
                                // 28.63–30.03. TS10 starts at 41.23, holds until 51.8 and then
                                // fades out over 51.8–53.9 rather than cutting.
                                Transitions = new List<Transition>()
                                {
                                    new Transition(0 * slotDivisionNewQE,2.045 * slotDivisionNewQE, 0,0, VisualElement.OpacityProperty, Easing.CubicInOut),
                                    new Transition(2.045 * slotDivisionNewQE, 2.145 * slotDivisionNewQE, 1,1, VisualElement.OpacityProperty, Easing.CubicInOut),
                                    new Transition(2.145 * slotDivisionNewQE,100, 0, 0, VisualElement.OpacityProperty, Easing.CubicInOut)
                                }
                            },
                            new ProgressivePropertiesImage("NewFeatures/2.0.0/TS02.png",0)
                            {
                                Transitions = new List<Transition>()
                                {
                                    new Transition(0 * slotDivisionNewQE,2.145 * slotDivisionNewQE, 0,0, VisualElement.OpacityProperty, Easing.CubicInOut),
                                    new Transition(2.145 * slotDivisionNewQE, 2.245 * slotDivisionNewQE, 1,1, VisualElement.OpacityProperty, Easing.CubicInOut),
                                    new Transition(2.245 * slotDivisionNewQE,100, 0, 0, VisualElement.OpacityProperty, Easing.CubicInOut)
                                }
                            },
                             new ProgressivePropertiesImage("NewFeatures/2.0.0/TS03.png",0)
                            {
                                Transitions = new List<Transition>()
                                {
                                    new Transition(0 * slotDivisionNewQE,2.245 * slotDivisionNewQE, 0,0, VisualElement.OpacityProperty, Easing.CubicInOut),
                                    new Transition(2.245 * slotDivisionNewQE, 2.345 * slotDivisionNewQE, 1,1, VisualElement.OpacityProperty, Easing.CubicInOut),
                                    new Transition(2.345 * slotDivisionNewQE,100, 0, 0, VisualElement.OpacityProperty, Easing.CubicInOut)
                                }
                            },
                             new ProgressivePropertiesImage("NewFeatures/2.0.0/TS04.png",0)
                            {
                                Transitions = new List<Transition>()
                                {
                                    new Transition(0 * slotDivisionNewQE,2.345 * slotDivisionNewQE, 0,0, VisualElement.OpacityProperty, Easing.CubicInOut),
                                    new Transition(2.345 * slotDivisionNewQE, 2.445 * slotDivisionNewQE, 1,1, VisualElement.OpacityProperty, Easing.CubicInOut),
                                    new Transition(2.445 * slotDivisionNewQE,100, 0, 0, VisualElement.OpacityProperty, Easing.CubicInOut)
                                }
                            },
                             new ProgressivePropertiesImage("NewFeatures/2.0.0/TS05.png",0)
                            {
                                Transitions = new List<Transition>()
                                {
                                    new Transition(0 * slotDivisionNewQE,2.445 * slotDivisionNewQE, 0,0, VisualElement.OpacityProperty, Easing.CubicInOut),
                                    new Transition(2.445 * slotDivisionNewQE, 2.545 * slotDivisionNewQE, 1,1, VisualElement.OpacityProperty, Easing.CubicInOut),
                                    new Transition(2.545 * slotDivisionNewQE,100, 0, 0, VisualElement.OpacityProperty, Easing.CubicInOut)
                                }
                            },
                            new ProgressivePropertiesImage("NewFeatures/2.0.0/TS06.png",0)
                            {
                                Transitions = new List<Transition>()
                                {
                                    new Transition(0 * slotDivisionNewQE,2.545 * slotDivisionNewQE, 0,0, VisualElement.OpacityProperty, Easing.CubicInOut),
                                    new Transition(2.545 * slotDivisionNewQE, 2.645 * slotDivisionNewQE, 1,1, VisualElement.OpacityProperty, Easing.CubicInOut),
                                    new Transition(2.645 * slotDivisionNewQE,100, 0, 0, VisualElement.OpacityProperty, Easing.CubicInOut)
                                }
                            },
                             new ProgressivePropertiesImage("NewFeatures/2.0.0/TS07.png",0)
                            {
                                Transitions = new List<Transition>()
                                {
                                    new Transition(0 * slotDivisionNewQE,2.645 * slotDivisionNewQE, 0,0, VisualElement.OpacityProperty, Easing.CubicInOut),
                                    new Transition(2.645 * slotDivisionNewQE, 2.745 * slotDivisionNewQE, 1,1, VisualElement.OpacityProperty, Easing.CubicInOut),
                                    new Transition(2.745 * slotDivisionNewQE,100, 0, 0, VisualElement.OpacityProperty, Easing.CubicInOut)
                                }
                            },
                             new ProgressivePropertiesImage("NewFeatures/2.0.0/TS08.png",0)
                            {
                                Transitions = new List<Transition>()
                                {
                                    new Transition(0 * slotDivisionNewQE,2.745 * slotDivisionNewQE, 0,0, VisualElement.OpacityProperty, Easing.CubicInOut),
                                    new Transition(2.745 * slotDivisionNewQE, 2.845 * slotDivisionNewQE, 1,1, VisualElement.OpacityProperty, Easing.CubicInOut),
                                    new Transition(2.845 * slotDivisionNewQE,100, 0, 0, VisualElement.OpacityProperty, Easing.CubicInOut)
                                }
                            },
                             new ProgressivePropertiesImage("NewFeatures/2.0.0/TS09.png",0)
                            {
                                Transitions = new List<Transition>()
                                {
                                    new Transition(0 * slotDivisionNewQE,2.845 * slotDivisionNewQE, 0,0, VisualElement.OpacityProperty, Easing.CubicInOut),
                                    new Transition(2.845 * slotDivisionNewQE, 2.945 * slotDivisionNewQE, 1,1, VisualElement.OpacityProperty, Easing.CubicInOut),
                                    new Transition(2.945 * slotDivisionNewQE,100, 0, 0, VisualElement.OpacityProperty, Easing.CubicInOut)
                                }
                            },
                            new ProgressivePropertiesImage("NewFeatures/2.0.0/TS10.png",0)
                            {
                                Transitions = new List<Transition>()
                                {
                                    new Transition(0 * slotDivisionNewQE,2.945 * slotDivisionNewQE, 0,0, VisualElement.OpacityProperty, Easing.CubicInOut),
                                    new Transition(2.945 * slotDivisionNewQE, 3.7 * slotDivisionNewQE, 1,1, VisualElement.OpacityProperty, Easing.CubicInOut),
                                    new Transition(3.7 * slotDivisionNewQE, 3.85 * slotDivisionNewQE, 1,0, VisualElement.OpacityProperty, Easing.CubicInOut),
                                    new Transition(3.85 * slotDivisionNewQE,100, 0, 0, VisualElement.OpacityProperty, Easing.CubicInOut)
                                }
                            }
                        }
                    },

                    new NewFeatureAnnouncement()
                    {
                        Title = Resx.AppResources.QE2AccelerometerNFT,
                        Summary = Resx.AppResources.QE2AccelerometerNFS,
                        Images = new List<ProgressivePropertiesImage>()
                        {
                            new ProgressivePropertiesImage("NewFeatures/2.0.0/Accelerometer.gif",0)
                            {
                                // Fades in over 51.8–55.3 while TS10 fades out (51.8–53.9), holds
                                // until 63, then fades out over 63–67.2.
                                Transitions = new List<Transition>()
                                {
                                    new Transition(0 * slotDivisionNewQE, 3.7 * slotDivisionNewQE, 0,0, VisualElement.OpacityProperty, Easing.CubicInOut),
                                    new Transition(3.7 * slotDivisionNewQE, 3.95 * slotDivisionNewQE, 0,1, VisualElement.OpacityProperty, Easing.CubicInOut),
                                    new Transition(3.95 * slotDivisionNewQE, 4.5 * slotDivisionNewQE, 1,1, VisualElement.OpacityProperty, Easing.CubicInOut),
                                    new Transition(4.5 * slotDivisionNewQE, 4.8 * slotDivisionNewQE, 1,0, VisualElement.OpacityProperty, Easing.CubicInOut),
                                    new Transition(4.8 * slotDivisionNewQE, 100, 0, 0, VisualElement.OpacityProperty, Easing.CubicInOut)
                                },
                                IsAnimationPlaying = true
                            }
                        }
                    },

                    new NewFeatureAnnouncement()
                    {
                        Title = Resx.AppResources.QE2BendingNFT,
                        Summary = Resx.AppResources.QE2BendingNFS,
                        Images = new List<ProgressivePropertiesImage>()
                        {
                            new ProgressivePropertiesImage("NewFeatures/2.0.0/Bending.png",0)
                            {
                                // One slot later than the previous image: fades in over 65.8–69.3,
                                // holds until 77, then fades out over 77–81.2.
                                Transitions = new List<Transition>()
                                {
                                    new Transition(0 * slotDivisionNewQE, 4.7 * slotDivisionNewQE, 0,0, VisualElement.OpacityProperty, Easing.CubicInOut),
                                    new Transition(4.7 * slotDivisionNewQE, 4.95 * slotDivisionNewQE, 0,1, VisualElement.OpacityProperty, Easing.CubicInOut),
                                    new Transition(4.95 * slotDivisionNewQE, 5.5 * slotDivisionNewQE, 1,1, VisualElement.OpacityProperty, Easing.CubicInOut),
                                    new Transition(5.5 * slotDivisionNewQE, 5.8 * slotDivisionNewQE, 1,0, VisualElement.OpacityProperty, Easing.CubicInOut),
                                    new Transition(5.8 * slotDivisionNewQE, 100, 0, 0, VisualElement.OpacityProperty, Easing.CubicInOut)
                                }
                            }
                        }
                    },

                    new NewFeatureAnnouncement()
                    {
                        Title = Resx.AppResources.QE2HighSpeedNFT,
                        Summary = Resx.AppResources.QE2HighSpeedNFS,
                        Images = new List<ProgressivePropertiesImage>()
                        {
                            new ProgressivePropertiesImage("NewFeatures/2.0.0/FastSampling.gif",0)
                            {
                                // Fades in over 79.8–83.3, holds until 91, fades out over 91–95.2;
                                // like the other animated images it has IsAnimationPlaying set.
                                Transitions = new List<Transition>()
                                {
                                    new Transition(0 * slotDivisionNewQE, 5.7 * slotDivisionNewQE, 0,0, VisualElement.OpacityProperty, Easing.CubicInOut),
                                    new Transition(5.7 * slotDivisionNewQE, 5.95 * slotDivisionNewQE, 0,1, VisualElement.OpacityProperty, Easing.CubicInOut),
                                    new Transition(5.95 * slotDivisionNewQE, 6.5 * slotDivisionNewQE, 1,1, VisualElement.OpacityProperty, Easing.CubicInOut),
                                    new Transition(6.5 * slotDivisionNewQE, 6.8 * slotDivisionNewQE, 1,0, VisualElement.OpacityProperty, Easing.CubicInOut),
                                    new Transition(6.8 * slotDivisionNewQE, 100, 0, 0, VisualElement.OpacityProperty, Easing.CubicInOut)
                                },
                                IsAnimationPlaying = true
                            }
                        }
                    },

                    new NewFeatureAnnouncement()
                    {
                        Title = Resx.AppResources.QE2NFT,
                        Summary = Resx.AppResources.DiscoverMoreAtAlrania,
                        Images = new List<ProgressivePropertiesImage>()
                        {
                            new ProgressivePropertiesImage("NewFeatures/2.0.0/AlraniaLogoBlack.png",0)
                            {
                                // Fades in over 93.8–97.3; its fade-out windows begin at 105, past
                                // 100, so it is still fully visible at the end of the scale.
                                Transitions = new List<Transition>()
                                {
                                    new Transition(0 * slotDivisionNewQE, 6.7 * slotDivisionNewQE, 0,0, VisualElement.OpacityProperty, Easing.CubicInOut),
                                    new Transition(6.7 * slotDivisionNewQE, 6.95 * slotDivisionNewQE, 0,1, VisualElement.OpacityProperty, Easing.CubicInOut),
                                    new Transition(6.95 * slotDivisionNewQE, 7.5 * slotDivisionNewQE, 1,1, VisualElement.OpacityProperty, Easing.CubicInOut),
                                    new Transition(7.5 * slotDivisionNewQE, 7.8 * slotDivisionNewQE, 1,0, VisualElement.OpacityProperty, Easing.CubicInOut),
                                    new Transition(7.8 * slotDivisionNewQE, 100, 0, 0, VisualElement.OpacityProperty, Easing.CubicInOut)
                                },
                                IsAnimationPlaying = true
                            }
                        }
                    }
                });

                // Fixed gradient using the same colours and stops the first popup reaches at
                // progress 100 (index 24 of both colour lists). The second popup therefore appears
                // over a matching background.
                newQEViewModel.Background = new LinearGradientBrush()
                {
                    StartPoint = new Point(0, 1),
                    EndPoint = new Point(1, 0),
                    GradientStops = new GradientStopCollection() {
                                        new GradientStop(Colors.Accent, -0.5f),
                                        new GradientStop(Color.LightGreen, 1.0f)
                                    }
                };

                // Bound before the popup is handed to the app, so its bindings resolve against the
                // new view model from the first frame.
                newQEPopup.BindingContext = newQEViewModel;

                // Called without a null check, unlike the other calls to this delegate; it must be
                // assigned by the time the exit button is pressed.
                SetAppPopupContentAction(newQEPopup, null);

                // The first popup stays visible until this 400 ms fade completes.
                await newQEPopup.FadeTo(1, 400, Easing.CubicInOut);

                // Hides the first popup last, after the second is fully opaque, so no frame shows
                // neither popup.
                popupViewModel.IsVisible = false;
            });

            // The exit and progress closures above capture popupViewModel, so this binding is what
            // connects the returned view to them.
            newPopup.BindingContext = popupViewModel;
            return newPopup;
        }

        /// <summary>
        /// Returns steps colours evenly spaced from startColor to endColor in each of R, G, B and
        /// A. Example: with steps 25, each step is a 24th of the difference, so item 0 is
        /// startColor and item 24 is endColor.
        /// </summary>
        internal static List<Color> InterpolateColors(Color startColor, Color endColor, int steps)
        {
            var result = new List<Color>();

            // Color components are doubles, so this is floating-point division. Dividing by steps
            // - 1 rather than steps makes the last item land exactly on endColor.
            double redStep = (endColor.R - startColor.R) / (steps - 1);
            double greenStep = (endColor.G - startColor.G) / (steps - 1);
            double blueStep = (endColor.B - startColor.B) / (steps - 1);
            double alphaStep = (endColor.A - startColor.A) / (steps - 1);

            // A steps value of 0 or less skips the loop and returns an empty list.
            for (int i = 0; i < steps; i++)
            {
                result.Add(Color.FromRgba(
                    startColor.R + redStep * i,
                    startColor.G + greenStep * i,
                    startColor.B + blueStep * i,
                    startColor.A + alphaStep * i
                ));
            }

            // Returns a new list on each call; GetWhatsNew indexes it with progress - 76, which
            // expects exactly 25 items.
            return result;
        }


    }
}
