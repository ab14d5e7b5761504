/*
 * Builds a context-menu popup whose text size, button margins and icon spacing are set in one step
 * by Resize from shared Parameters values. When the Renderer property changes and a renderer
 * exists for this view, any ElasticViewBehavior is swapped for a fresh one. OnMeasure sizes the
 * popup from its largest menu option, so every option gets the same slot.
 */
using Quavatia.Behaviors;
using Quavatia.Effects;
using Quavatia.Styles;
using Quavatia.Util;
using System.Linq;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Quavatia.Views.Components
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContextMenuPopup : IElasticView
    {
        #region BINDABLE PROPERTIES

        /// <summary>
        /// Each of the three setters returns early on an equal value, so bindings are notified only
        /// when a value really changes.
        /// </summary>
        private double _FontSize;
        public double FontSize {
            get => _FontSize;
            set {
                if(_FontSize == value) return;
                _FontSize = value;
                OnPropertyChanged(nameof(FontSize));
            }
        }

        private Thickness _ButtonsTextMargin;
        public Thickness ButtonsTextMargin {
            get => _ButtonsTextMargin;
            set {
                if(_ButtonsTextMargin == value) return;
                _ButtonsTextMargin = value;               
                OnPropertyChanged(nameof(ButtonsTextMargin));
            }
        }

        private double _IconTextSpacing;
        public double IconTextSpacing {
            get => _IconTextSpacing;
            set {
                if(_IconTextSpacing == value) return;
                _IconTextSpacing = value;
                OnPropertyChanged(nameof(IconTextSpacing));
            }
        }
        #endregion

        public ContextMenuPopup()
        {
            InitializeComponent();
        }

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            // Behavior setup is tied to the Renderer change, and HasRenderer confirms a native
            // renderer is attached before the behavior is replaced.
            if(propertyName.Equals("Renderer", System.StringComparison.OrdinalIgnoreCase)) {
                IRendererResolver rendererResolver = DependencyService.Get<IRendererResolver>();
                if(rendererResolver.HasRenderer(this)) {
                    // ToList copies the matches before removing, because removing while the Where
                    // query enumerates Behaviors would break that enumeration; afterwards exactly
                    // one ElasticViewBehavior is present.
                    System.Collections.Generic.List<Behavior> bhs = Behaviors.Where(bh => bh is ElasticViewBehavior).ToList();
                    foreach(Behavior bh in bhs) Behaviors.Remove(bh);
                    Behaviors.Add(new ElasticViewBehavior());
                }
            }
        }

        public void Rearrange() { }

        public void Resize()
        {
            FontSize = Parameters.FontSizeSmall;
            ButtonsTextMargin = new Thickness(Parameters.ThickMarginValue, Parameters.ThinMarginValue);
            IconTextSpacing = Parameters.ThickMarginValue;
        }

        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            // The constraints are ignored. Options are measured unconstrained and the maximum
            // width and height are kept, e.g. 120x40 and 90x44 give 120x44. With no options the
            // result is 0x0.
            Size buttonMeasures = new Size(0, 0);
            foreach(View button in MenuOptions.Children) {
                Size measuredSize = button.Measure(double.PositiveInfinity, double.PositiveInfinity, MeasureFlags.IncludeMargins).Request;
                buttonMeasures = new Size( System.Math.Max(measuredSize.Width, buttonMeasures.Width),
                                                System.Math.Max(measuredSize.Height, buttonMeasures.Height) );
            }

            // Width gets 10% extra and height stacks one tallest slot per option: 120x44 with two
            // options gives 132x88.
            double width = buttonMeasures.Width * 1.1f;
            double height = buttonMeasures.Height * MenuOptions.Children.Count;

            return new SizeRequest(new Size(width, height));
        }
    }
}
