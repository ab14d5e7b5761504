/*
 * Builds the popup once in its constructor: a centered frame with a title and two tab stacks
 * inside a ScrollView. Which tab shows depends on one flag, IsFirstTabVisible, read as is for the
 * first tab and negated for the second, so with a bool value exactly one tab is visible. Setting
 * views get their own setting object as context through CreateSetting, and buttons bind their
 * Command to a path through CreateButton.
 */
using Quavatia.Converters;
using Quavatia.Resx;
using Quavatia.Styles;
using Quavatia.Views.Components.Settings;
using Xamarin.Forms;
using Button = Quavatia.CustomControls.Button;

namespace Quavatia.Views.Components
{
    /// <summary>
    /// Popup to load a CSV file into a chart (BindingContext: LoadCSVPopupViewModel).
    /// First tab: file name, pick a file, advanced delimiter/line feed settings, parse.
    /// Second tab: the measurement info read from the file, back, load.
    /// </summary>
    public class LoadFilePopupContent : Frame
    {
        public LoadFilePopupContent()
        {
            Style = FrameStyles.Default;
            HorizontalOptions = LayoutOptions.Center;
            VerticalOptions = LayoutOptions.Center;
            // The width is 80% of Parameters.MinDimension: 400 gives 320.
            WidthRequest = Parameters.MinDimension * 0.8;
            this.SetBinding(IsVisibleProperty, "IsVisible");

            var title = new Label { TextColor = Colors.Text, FontAttributes = FontAttributes.Bold };
            title.SetBinding(Label.TextProperty, "PopupTitle");

            var advancedSettings = new StackLayout
            {
                Children =
                {
                    CreateSetting(new SwitchSetting(), "UseDetectedDelimiter"),
                    CreateSetting(new TextEntrySettingView(), "Delimiter"),
                    CreateSetting(new SwitchSetting(), "UseDetectedLineFeed"),
                    CreateSetting(new TextEntrySettingView(), "LineFeedSeparator")
                }
            };
            advancedSettings.SetBinding(IsVisibleProperty, "ShowAdvancedSettings");

            var firstTab = new StackLayout
            {
                Children =
                {
                    CreateSetting(new TextEntrySettingView(), "FileName"),
                    CreateButton(AppResources.SelectFile, "LoadFile"),
                    CreateButton(AppResources.AdvancedSettings, "ToggleAdvanceSettingsVisibilityCommand"),
                    advancedSettings,
                    CreateButton(AppResources.Next, "ParseFileCommand")
                }
            };
            firstTab.SetBinding(IsVisibleProperty, "IsFirstTabVisible");

            var measurementInfo = new StackLayout();
            // Each item of ParsedMeasurementInfo needs Key and Value members; an item with Key
            // "Rate" and Value 10 shows as "Rate: 10".
            BindableLayout.SetItemTemplate(measurementInfo, new DataTemplate(() =>
            {
                var infoLabel = new Label { TextColor = Colors.Text };
                infoLabel.SetBinding(Label.TextProperty, new MultiBinding
                {
                    StringFormat = "{0}: {1}",
                    Bindings = { new Binding("Key"), new Binding("Value") }
                });
                return infoLabel;
            }));
            measurementInfo.SetBinding(BindableLayout.ItemsSourceProperty, "ParsedMeasurementInfo");

            var secondTab = new StackLayout
            {
                Children =
                {
                    measurementInfo,
                    CreateButton(AppResources.Cancel, "BackCommand"),
                    CreateButton(AppResources.LoadFile, "LoadDataCommand")
                }
            };
            // NotConverter makes this tab the opposite of the first one: false shows it and true
            // hides it.
            secondTab.SetBinding(IsVisibleProperty, new Binding("IsFirstTabVisible", converter: new NotConverter()));

            // The ScrollView keeps the advanced settings and a long measurement list reachable
            // inside the fixed-width frame.
            Content = new ScrollView
            {
                Content = new StackLayout { Children = { title, firstTab, secondTab } }
            };
        }

        /// <summary>
        /// The BindingContext binding reads the path from the popup's view model, so the setting
        /// view's own bindings work against that setting object; the view is returned so it fits in
        /// collection initializers.
        /// </summary>
        static View CreateSetting(View settingView, string settingPath)
        {
            settingView.SetBinding(BindingContextProperty, settingPath);
            return settingView;
        }

        /// <summary>
        /// Button here is the aliased Quavatia.CustomControls.Button; the command path resolves
        /// against the inherited BindingContext.
        /// </summary>
        static Button CreateButton(string text, string commandPath)
        {
            var button = new Button { Text = text, Style = ButtonStyle.XFBlueStyle };
            button.SetBinding(Button.CommandProperty, commandPath);
            return button;
        }
    }
}
