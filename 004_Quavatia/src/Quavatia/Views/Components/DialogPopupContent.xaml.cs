/*
 * Builds a popup frame that places optional custom content among a title, message, error text and
 * yes/cancel buttons defined in XAML. Resize sets their margins, paddings and font sizes from
 * shared Parameters values. Once a renderer exists, the frame carries exactly one fresh
 * ElasticViewBehavior. OnMeasure limits width by viewport orientation, corrects extreme aspect
 * ratios and enforces a minimum width, re-measuring height after each width change.
 */
using System;
using System.Linq;
using Quavatia.Behaviors;
using Quavatia.Styles;
using Quavatia.Util;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static System.Math;

namespace Quavatia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [ContentProperty("CustomContent")]
    public partial class DialogPopupContent : Xamarin.Forms.Frame, IElasticView
    {

        /// <summary>
        /// The ContentProperty attribute routes child views written inside the element in XAML to
        /// this property, which defaults to null.
        /// </summary>
        public static readonly BindableProperty CustomContentProperty =
            BindableProperty.Create(
                nameof(CustomContent),
                typeof(View),
                typeof(DialogPopupContent),
                null,
                defaultBindingMode: BindingMode.OneWay);


        public View CustomContent
        {
            get => (View)GetValue(CustomContentProperty);
            set => SetValue(CustomContentProperty, value);
        }

        public DialogPopupContent()
        {
            InitializeComponent();
        }

        protected override void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if(propertyName.Equals("Renderer", StringComparison.OrdinalIgnoreCase))
            {
                var rendererResolver = Xamarin.Forms.DependencyService.Get<IRendererResolver>();
                if (rendererResolver.HasRenderer(this))
                {
                    // Matches are copied into a list first, because removing from Behaviors while
                    // enumerating it would change the collection mid-loop; removing all before
                    // adding keeps a single instance.
                    var elasticViewBehaviors = Behaviors.Where(bh => bh is ElasticViewBehavior).ToList();
                    foreach (var bh in elasticViewBehaviors)
                    {
                        Behaviors.Remove(bh);
                    }
                    Behaviors.Add(new ElasticViewBehavior());
                }
            }            
        }

        public virtual void Rearrange()
        {
                        
        }

        public virtual void Resize()        
        {            
            this.Margin = new Thickness(Parameters.ThinMarginValue,Parameters.ThickMarginValue,Parameters.ThinMarginValue,Parameters.ThickMarginValue);

            CommunicationStack.Padding = Parameters.ThickMargin;
            // Padding applies only when custom content is set, so an empty content area takes no
            // space.
            CustomContentView.Padding = (CustomContent != null) ? Parameters.ThickMarginLR : 0;

            Title.FontSize = (double)Parameters.FontSizeMedium;
            Message.FontSize = (double)Parameters.FontSizeTiny;
            ErrorMessage.FontSize = (double)Parameters.FontSizeTiny;

            YesButton.FontSize = Parameters.FontSizeMedium;            
            CancelButton.FontSize = Parameters.FontSizeMedium;

            YesButton.Padding = Parameters.ThinMargin;            
            CancelButton.Padding = Parameters.ThinMargin;
        }

        protected override Xamarin.Forms.SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            Size request = base.OnMeasure(widthConstraint, heightConstraint).Request;

            // Portrait caps width at the viewport width divided by 1.2, landscape at half the
            // viewport width.
            double width = App.ViewPort.IsPortrait ? Min(request.Width, App.ViewPort.Rect.Width / 1.2f) : Min(request.Width, App.ViewPort.Rect.Width / 2f);
            double height = request.Height;

            double widthHeightRatio = width / height;

            if (widthHeightRatio < 0.5)
            {
                // Dividing by the ratio sets width equal to height, e.g. 200 by 500 becomes 500
                // wide, and height is then re-measured at that width.
                width = width / widthHeightRatio;
                height = base.OnMeasure(width, heightConstraint).Request.Height;
            }
            else if(widthHeightRatio > 2d)
            {
                // A 600 by 200 request (ratio 3) is narrowed to 300 wide before re-measuring.
                width = width / 2d;
                height = base.OnMeasure(width, heightConstraint).Request.Height;
            }

            // Applied last, so this floor can raise width above the orientation cap.
            if (width < Parameters.DialogPopupMinimumDimension)
            {
                width = Parameters.DialogPopupMinimumDimension;
                height = base.OnMeasure(width, heightConstraint).Request.Height;
            }            

            return new SizeRequest(new Size(width,height));
        }        
    }
}
