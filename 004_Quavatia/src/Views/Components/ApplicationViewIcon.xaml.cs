/*
 * A selectable icon layout that arranges itself by the viewport's shape and re-attaches an elastic
 * behavior once a platform renderer exists. When the "Renderer" property changes,
 * OnPropertyChanged swaps in a fresh ElasticViewBehavior. Rearrange reads App.ViewPort.Shape and
 * applies one of three configurations that set font size, stack direction, fill options and which
 * selection bar shows. IsSelected is a bindable flag backed by IsSelectedProperty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Quavatia.Views.Components
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ApplicationViewIcon : StackLayout, IElasticView
	{
		/// <summary>
		/// No default value is given, so the flag starts as false.
		/// </summary>
		public static readonly BindableProperty IsSelectedProperty = BindableProperty.Create(nameof(IsSelected), typeof(bool), typeof(ApplicationViewIcon));

		public ApplicationViewIcon()
		{
			InitializeComponent();
		}

		protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
		{
			base.OnPropertyChanged(propertyName);

			if (propertyName.Equals("Renderer", StringComparison.OrdinalIgnoreCase))
			{
				var rendererResolver = DependencyService.Get<Quavatia.Util.IRendererResolver>();

				if (rendererResolver.HasRenderer(this))
				{
					// The matches are copied into a list first, because removing items while
					// enumerating Behaviors directly would change the collection mid-loop.
					// Clearing old instances keeps exactly one ElasticViewBehavior attached,
					// however often the renderer changes.
					var elasticBehaviors = this.Behaviors.Where(bh => bh is Quavatia.Behaviors.ElasticViewBehavior).ToList();

					foreach (var Item in elasticBehaviors)
						this.Behaviors.Remove(Item);

					this.Behaviors.Add(new Quavatia.Behaviors.ElasticViewBehavior());
				}
			}
		}

		public void Resize()
		{
			// Nothing to do
		}

		public void Rearrange()
		{
			// Any other shape leaves the current layout as it is.
			switch (App.ViewPort.Shape)
			{
				case Quavatia.Util.Rectangle.Orientation.Portrait:
					PortraitConfiguration();
					return;

				case Quavatia.Util.Rectangle.Orientation.Landscape:
					LandscapeConfiguration();
					return;

				case Quavatia.Util.Rectangle.Orientation.Wide:
					WideConfiguration();
					return;

				default:
					return;
			}
		}

		/// <summary>
		/// Portrait and landscape are identical: a vertical stack with the horizontal selection
		/// bar.
		/// </summary>
		private void PortraitConfiguration()
		{
			this.Icon.FontSize = Styles.Parameters.FontSizeMedium * 1.2f;
			this.Orientation = StackOrientation.Vertical;
			this.HorizontalOptions = LayoutOptions.FillAndExpand;
			this.VerticalOptions = LayoutOptions.Fill;
			this.SelectedIndicatorBarHorizontal.IsVisible = true;
			this.SelectedIndicatorBarVertical.IsVisible = false;
		}

		private void LandscapeConfiguration()
		{
			this.Icon.FontSize = Styles.Parameters.FontSizeMedium * 1.2f;
			this.Orientation = StackOrientation.Vertical;
			this.HorizontalOptions = LayoutOptions.FillAndExpand;
			this.VerticalOptions = LayoutOptions.Fill;
			this.SelectedIndicatorBarHorizontal.IsVisible = true;
			this.SelectedIndicatorBarVertical.IsVisible = false;
		}

		private void WideConfiguration()
		{
			this.Icon.FontSize = Styles.Parameters.FontSizeMedium * 1.2f;
			// Wide lays the items out side by side, so the vertical bar is shown instead of the
			// horizontal one.
			this.Orientation = StackOrientation.Horizontal;
			this.HorizontalOptions = LayoutOptions.FillAndExpand;
			this.VerticalOptions = LayoutOptions.FillAndExpand;
			this.SelectedIndicatorBarHorizontal.IsVisible = false;
			this.SelectedIndicatorBarVertical.IsVisible = true;
		}

		public bool IsSelected
        {
            get => (bool)GetValue(IsSelectedProperty);
            set => SetValue(IsSelectedProperty, value);
        }
    }
}
