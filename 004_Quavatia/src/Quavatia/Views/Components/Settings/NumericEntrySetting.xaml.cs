/*
 * A settings row that tracks its numeric entry's focus in a bindable IsFocused flag. Each time its
 * renderer changes and the resolver reports one, it attaches a fresh ElasticViewBehavior.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Quavatia.Behaviors;
using Quavatia.Util;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.SfNumericTextBox.XForms;

namespace Quavatia.Views.Components.Settings
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NumericEntrySetting : StackLayout, IElasticView
    {
        /// <summary>
        /// Defaults to OneWay binding, so bound targets read the flag the focus handlers write
        /// rather than drive it.
        /// </summary>
        public static readonly BindableProperty IsFocusedProperty =
            BindableProperty.Create("IsFocused", typeof(bool), typeof(NumericEntrySetting), default(bool),
                BindingMode.OneWay);

        public NumericEntrySetting()
        {
            InitializeComponent();
        }

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName.Equals("Renderer", System.StringComparison.OrdinalIgnoreCase))
            {
                var rendererResolver = DependencyService.Get<IRendererResolver>();
                if (rendererResolver.HasRenderer(this))
                {
                    // Materialised with ToList so the Behaviors collection is not modified while
                    // the query is still enumerating it.
                    var removeAbleBehaviors = Behaviors.Where(bh => bh is ElasticViewBehavior).ToList();
                    foreach (var behavior in removeAbleBehaviors)
                        Behaviors.Remove(behavior);
                    // Removing every earlier instance first leaves exactly one ElasticViewBehavior
                    // attached after repeated renderer changes.
                    Behaviors.Add(new ElasticViewBehavior());
                }
            }
        }

        public void Rearrange()
        {
        }

        public void Resize()
        {
        }

        public bool IsFocused
        {
            get => (bool)GetValue(IsFocusedProperty);
            set => SetValue(IsFocusedProperty, value);
        }

        private void NumericEntry_Focused(object sender, FocusEventArgs e)
        {
            // Copies the event's flag, so a focus event sets IsFocused to true.
            IsFocused = e.IsFocused;
        }

        private void NumericEntry_Unfocused(object sender, FocusEventArgs e)
        {
            // An unfocus event carries false, which clears IsFocused.
            IsFocused = e.IsFocused;
        }
    }
}
