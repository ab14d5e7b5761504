/*
 * Wraps an inner SettingSwitchItem, built from the XAML, in a StackLayout and forwards a template
 * value and a child-settings list to it.
 */
using System.Diagnostics.CodeAnalysis;

using Quavatia.Behaviors;
using Quavatia.CustomControls;
using Quavatia.Styles;
using Quavatia.ViewModels;
using System.Collections.Generic;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration;
using Label = Xamarin.Forms.Label;
using FontAttributes = Xamarin.Forms.FontAttributes;
using View = Xamarin.Forms.View;


namespace Quavatia.Views.Components.Settings
{
    [SuppressMessage(
        "IDisposableAnalyzers.Correctness",
        "IDISP004:Don't ignore created IDisposable",
        Justification = "Can't be disposed here since it's in a shared property." +
                        " Disposed in the viewmodel."
    )]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SwitchSetting : StackLayout
    {
        /// <summary>
        /// Reads and writes go straight to the inner item's ChildrenItemTemplateProperty, so the
        /// value is stored there rather than on this layout.
        /// </summary>
        public object ChildrenItemsTemplateSelector
        {
            get => SettingSwitchItem.GetValue(SettingsSwitchItem.ChildrenItemTemplateProperty);
            set => SettingSwitchItem.SetValue(SettingsSwitchItem.ChildrenItemTemplateProperty, value);
        }

        /// <summary>
        /// Hands out the inner item's ChildSettings rather than this layout's own Children.
        /// </summary>
        public IList<View> ChildSettings => SettingSwitchItem.ChildSettings;
        public SwitchSetting()
        {
            // Builds SettingSwitchItem from the XAML, so it must run before either property is
            // used.
            InitializeComponent();
        }
    }
}
