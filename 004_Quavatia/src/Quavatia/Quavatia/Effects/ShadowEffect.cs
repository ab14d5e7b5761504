/*
 * Stores shadow settings as attached properties. The first change of any of them adds a private
 * routing effect to the view, so the platform shadow effect can read the values. The effect is
 * added at most once, and nothing here removes it, so resetting the values leaves it attached with
 * black, radius 0, opacity 1 and no offset.
 */
using System.Linq;
using Xamarin.Forms;

namespace Quavatia.Effects
{
    /// <summary>
    /// Attached shadow parameters. A view that gets any of them gets the routing effect
    /// "Quavatia.ShadowEffect", whose platform part draws the shadow.
    /// </summary>
    public static class ShadowEffect
    {
        /// <summary>
        /// The change handler runs only when a value actually changes, so a view left at all
        /// defaults gets no shadow effect.
        /// </summary>
        public static readonly BindableProperty ColorProperty =
            BindableProperty.CreateAttached("Color", typeof(Color), typeof(ShadowEffect), Color.Black, propertyChanged: OnShadowChanged);

        public static readonly BindableProperty RadiusProperty =
            BindableProperty.CreateAttached("Radius", typeof(double), typeof(ShadowEffect), 0.0, propertyChanged: OnShadowChanged);

        public static readonly BindableProperty OpacityProperty =
            BindableProperty.CreateAttached("Opacity", typeof(double), typeof(ShadowEffect), 1.0, propertyChanged: OnShadowChanged);

        public static readonly BindableProperty OffsetXProperty =
            BindableProperty.CreateAttached("OffsetX", typeof(double), typeof(ShadowEffect), 0.0, propertyChanged: OnShadowChanged);

        public static readonly BindableProperty OffsetYProperty =
            BindableProperty.CreateAttached("OffsetY", typeof(double), typeof(ShadowEffect), 0.0, propertyChanged: OnShadowChanged);

        public static Color GetColor(BindableObject view) => (Color)view.GetValue(ColorProperty);
        public static void SetColor(BindableObject view, Color value) => view.SetValue(ColorProperty, value);

        public static double GetRadius(BindableObject view) => (double)view.GetValue(RadiusProperty);
        public static void SetRadius(BindableObject view, double value) => view.SetValue(RadiusProperty, value);

        public static double GetOpacity(BindableObject view) => (double)view.GetValue(OpacityProperty);
        public static void SetOpacity(BindableObject view, double value) => view.SetValue(OpacityProperty, value);

        public static double GetOffsetX(BindableObject view) => (double)view.GetValue(OffsetXProperty);
        public static void SetOffsetX(BindableObject view, double value) => view.SetValue(OffsetXProperty, value);

        public static double GetOffsetY(BindableObject view) => (double)view.GetValue(OffsetYProperty);
        public static void SetOffsetY(BindableObject view, double value) => view.SetValue(OffsetYProperty, value);

        static void OnShadowChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // Checks for an existing instance so that setting several shadow properties adds one
            // effect, not one per property. Bindables that are not views store the values but get
            // no effect.
            if (bindable is View view && !view.Effects.Any(e => e is ViewShadowEffect))
                view.Effects.Add(new ViewShadowEffect());
        }

        /// <summary>
        /// Private, so this effect is only ever added through the attached properties above.
        /// </summary>
        class ViewShadowEffect : RoutingEffect
        {
            /// <summary>
            /// Must match the platform effect's registered group and name.
            /// </summary>
            public ViewShadowEffect() : base("Quavatia.ShadowEffect")
            {
            }
        }
    }
}
