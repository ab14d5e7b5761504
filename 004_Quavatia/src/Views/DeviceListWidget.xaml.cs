/*
 * Lays out the device list widget from shared Parameters on Resize, and animates the not-found
 * panel and the refresh and offline buttons. Visibility changes of the not-found stack drive the
 * animations: showing it resets offsets and plays a long staged reveal, and hiding it plays one of
 * two shorter animations. RunningAnimationID holds the latest handle name, which two of the
 * animations check so they can abort the running one first.
 */
using System;
using System.ComponentModel;
using Xamarin.Essentials;
using Xamarin.Forms;
using Newtonsoft.Json;
using Quavatia.Util;
using Quavatia.Models;
using Quavatia.CustomControls;
using Quavatia.Styles;
using Quavatia.ViewModels;
using System.Collections.Generic;
using Xamarin.Forms.Xaml;

namespace Quavatia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DeviceListWidget : ElasticViewBase
    {
        /// <summary>
        /// Its initial value matches no animation committed here, so the first abort check finds
        /// nothing running.
        /// </summary>
        string RunningAnimationID = "whatever";

        public DeviceListWidget()
        {
            InitializeComponent();
        }

        public override void Rearrange()
        {
            // nothing to do here
        }

        public override void Resize()
        {
            //layout container
            MainGrid.Margin          = Parameters.ThickMarginLRT;
            ListButtons.Padding      = new Thickness(0, 0, 0, Parameters.ThickMarginValue);
            FooterText.Padding       = new Thickness(0, 0, 0, Parameters.ThickMarginValue);
            //text containers
            Title.FontSize           = Parameters.FontSizeLarge;
            FooterText.FontSize      = Parameters.FontSizeTiny;
            //list view
            List.WidthRequest        = Parameters.ListWidth;
            List.HeightRequest       = Parameters.ListHeight;
            List.Margin              = Parameters.ThickMargin;
            //not found screen
            NoDeviceFoundLabel.FontSize = Parameters.FontSizeMedium;
            NoDeviceFoundLabel.Margin   = new Thickness(0, Parameters.ThickMarginValue, 0, 0);
            SimulationSuggestionLabel.FontSize = Parameters.FontSizeMedium;
            //popup buttons
            WhatsNewButton.FontSize = Parameters.FontSizeTiny;
        }

        private void NoDeviceFoundAnimation()
        {
            if (this.AnimationIsRunning(RunningAnimationID))
                this.AbortAnimation(RunningAnimationID);
            RunningAnimationID = "NoDeviceFoundAnimation";

            Animation animation = new Animation();

            // Fractions of the 10000 ms run: the label fades in from 600 to 1800 ms, then slides
            // from its centred offset to 0 between 6400 and 7600 ms.
            animation.Add(0.06, 0.18, new Animation(v => NoDeviceFoundLabel.Opacity = v, 0, 1));
            animation.Add(0.64, 0.76, new Animation(v => NoDeviceFoundLabel.TranslationY = v, NoDeviceFoundLabel.TranslationY, 0, Easing.CubicInOut));

            animation.Add(0.76, 0.88, new Animation(v => SimulationSuggestionLabel.Opacity = v, 0, 1));
            // Shifts the refresh button left by its own width, or not at all when it has no
            // parent.
            animation.Add(0.76, 0.88, new Animation(v => RefreshButton.TranslationX = v, 0, RefreshButton.Parent != null ? -RefreshButton.Width : 0, Easing.CubicInOut));

            animation.Add(0.88, 1.00, new Animation(v => EnterOfflineMode.Opacity = v, 0, 1));

            animation.Commit(this, RunningAnimationID, 16, 10000);
        }

        private void HideRefreshButtonAnimation()
        {
            RunningAnimationID = "HideRefreshButton";

            Animation animation = new Animation();

            animation.Add(0, 1, new Animation(v => MainGrid.Opacity = v, 0, 1));
            // Over 2000 ms the grid fades in, the refresh button returns to 0 within the first 200
            // ms, and the offline button eases to 0 across the whole run.
            animation.Add(0, 0.1, new Animation(v => RefreshButton.TranslationX = v, RefreshButton.TranslationX, 0, Easing.Linear));
            animation.Add(0, 1,   new Animation(v => EnterOfflineMode.TranslationX = v, EnterOfflineMode.TranslationX, 0, Easing.CubicInOut));

            animation.Commit(this, "HideRefreshButton", 16, 2000, Easing.Linear, null, null);
        }

        private void HideOfflineButtonAnimation()
        {
            if (this.AnimationIsRunning(RunningAnimationID))
                this.AbortAnimation(RunningAnimationID);
            RunningAnimationID = "HideOfflineButton";
            //moves the refresh button back to the center
            Animation animation = new Animation();

            animation.Add(0, 1, new Animation(v => RefreshButton.TranslationX = v, RefreshButton.TranslationX, 0, Easing.CubicInOut));

            // The finished callback sets the offset to exactly 0.
            animation.Commit(this, "HideOfflineButton", 16, 1200, Easing.Linear, (v, c) => RefreshButton.TranslationX = 0);
        }

        private void NotFoundStackVisibilityChanged(object sender, PropertyChangedEventArgs e)
        {
            // Every property change reaches this handler, so only IsVisible changes are acted on.
            if (e.PropertyName.Equals(IsVisibleProperty.PropertyName))
            {
                //reset labels' opacities
                NoDeviceFoundLabel.Opacity = 0;
                SimulationSuggestionLabel.Opacity = 0;

                if (NotFoundStack.IsVisible)
                {
                    // Centres the label in the list: a list 400 high and a label 40 high give 200
                    // - 20 = 180. Until the label has a positive height, the device list item size
                    // is used in its place.
                    NoDeviceFoundLabel.TranslationY = NoDeviceFoundLabel.Height > 0 ? List.Height / 2 - NoDeviceFoundLabel.Height / 2 : List.Height / 2 - Parameters.DeviceListItemSize / 2;
                    // The reveal only fades the offline button in, so it keeps this rightward
                    // offset.
                    EnterOfflineMode.TranslationX = RefreshButton.Parent != null ? RefreshButton.Width : 0;
                    EnterOfflineMode.Opacity = 0;

                    NoDeviceFoundAnimation();
                    //we need to animate in the NoDeviceFound and offline mode labels
                }
                else
                {
                    //based on platform, enter offline should animate
                    bool refreshButtonVisible = Device.RuntimePlatform.Equals("UWP") ? RefreshButton.IsVisible : FooterText.IsVisible;
                    if (EnterOfflineMode.IsVisible && !refreshButtonVisible)
                        HideRefreshButtonAnimation();
                    else
                    {
                        HideOfflineButtonAnimation();
                        EnterOfflineMode.Opacity = 0;
                    }
                }
            }
        }
    }
}
