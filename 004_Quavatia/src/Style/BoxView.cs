/*
 * Shared Xamarin.Forms styles for BoxView: two one-unit dividers, and "curtain" overlays that fill
 * and expand in both directions with a tinted, partly opaque background. Some curtains derive from
 * others through BasedOn, so a derived style keeps its base's setters and overrides only the ones
 * it repeats. Static property initializers run in textual order, so a base style must be declared
 * above any style that uses it; otherwise BasedOn would read null.
 */
using Xamarin.Forms;

namespace Quavatia.Styles
{
	public static class BoxViewStyles
	{
		/// <summary>
		/// Horizontal divider for page splitting column
		/// </summary>
		/// <value>The horizontal divider.</value>
		public static Style HorizontalDivider { get; } = 
			new Style (typeof(BoxView)) 
			{ 
				Setters =
				{
					new Setter { Property = BoxView.ColorProperty, Value = Colors.Border },
					new Setter { Property = BoxView.HeightRequestProperty, Value = 1 },
					new Setter { Property = BoxView.HorizontalOptionsProperty, Value = LayoutOptions.Fill },
					new Setter { Property = BoxView.VerticalOptionsProperty, Value = LayoutOptions.Center },
				},
			};

		/// <summary>
		/// Vertical divider for page splitting column
		/// </summary>
		/// <value>The vertical divider.</value>
		public static Style VerticalDivider { get; } =
			new Style(typeof(BoxView))
			{
				Setters =
					{
					new Setter { Property = BoxView.ColorProperty, Value = Colors.Border },
					new Setter { Property = BoxView.WidthRequestProperty, Value = 1 },
					new Setter { Property = BoxView.HorizontalOptionsProperty, Value = LayoutOptions.Center },
					new Setter { Property = BoxView.VerticalOptionsProperty, Value = LayoutOptions.Fill },
					},
			};


		/// <summary>
		/// Shares its opacity with GrayCurtain through Parameters.Opacity, so changing that value
		/// changes both.
		/// </summary>
		public static Style BlueCurtain { get; } =
			new Style(typeof(BoxView))
			{
				Setters =
				{
					new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.FillAndExpand },
					new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.FillAndExpand },

					new Setter { Property = BoxView.BackgroundColorProperty, Value = Colors.BlueCurtain },
					new Setter { Property = BoxView.OpacityProperty, Value = Parameters.Opacity },
				},
			};


		public static Style GrayCurtain { get; } =
		new Style(typeof(BoxView))
		{
			Setters =
				{
					new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.FillAndExpand },
					new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.FillAndExpand },

					new Setter { Property = BoxView.BackgroundColorProperty, Value = Colors.AlraniaGray },
					new Setter { Property = BoxView.OpacityProperty, Value = Parameters.Opacity },
				},
		};


		/// <summary>
		/// Sets a fixed opacity of 0.9 instead of Parameters.Opacity. LightWhiteCurtain and
		/// InvisibleCurtain both derive from it.
		/// </summary>
		public static Style WhiteCurtain { get; } =
		new Style(typeof(BoxView))
		{
			Setters =
				{
					new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.FillAndExpand },
					new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.FillAndExpand },
					new Setter { Property = BoxView.BackgroundColorProperty, Value = Colors.BackgroundLight },
					new Setter { Property = BoxView.OpacityProperty, Value = 0.9 },
				},
		};
		/// <summary>
		/// Keeps WhiteCurtain's fill options and background, and lowers only the opacity from 0.9
		/// to 0.4.
		/// </summary>
		public static Style LightWhiteCurtain { get; } =
			new Style(typeof(BoxView))
			{
				BasedOn = WhiteCurtain,
				Setters =
				{
					new Setter { Property = BoxView.OpacityProperty, Value = 0.4 },
				},
		};


		/// <summary>
		/// Keeps WhiteCurtain's 0.9 opacity but swaps in a transparent background. InputTransparent
		/// is left at its default, unlike the style below.
		/// </summary>
		public static Style InvisibleCurtain { get; } =
		new Style(typeof(BoxView))
		{
			BasedOn = WhiteCurtain,
			Setters =
				{
					new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.FillAndExpand },
					new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.FillAndExpand },
					new Setter { Property = BoxView.BackgroundColorProperty, Value = Color.Transparent},
				},
		};

		/// <summary>
		/// Adds InputTransparent = true on top of InvisibleCurtain, so taps pass through the
		/// overlay to the views underneath.
		/// </summary>
		public static Style InvisibleAndInputTransparentCurtain { get; } =
				new Style(typeof(BoxView))
				{
					BasedOn = InvisibleCurtain,
					Setters =
					{
						new Setter { Property = BoxView.InputTransparentProperty, Value = true},
					},
				};
	}


}
