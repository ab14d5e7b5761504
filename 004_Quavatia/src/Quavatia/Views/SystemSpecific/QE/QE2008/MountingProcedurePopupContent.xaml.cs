/*
 * Pulses the popup's opacity in an endless loading loop until the bound IsCheckingAlignment value
 * becomes true, then aborts the loop and fades the popup back to full opacity. The constructor
 * sets the binding and starts the loop, so the binding context supplies the stop signal. Once a
 * renderer is attached, any ElasticViewBehavior is replaced with one new instance. Resize sizes
 * the tie bar and both labels at 30% of the shared minimum dimension.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quavatia.Behaviors;
using Quavatia.Util;
using Xamarin.Forms;
namespace Quavatia.Views.SystemSpecific.QE.QE2008 {	
	[global::Xamarin.Forms.Xaml.XamlFilePathAttribute("Views\\SystemSpecific\\QE\\QE2008\\MountingProcedurePopupContent.xaml")]
	[global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
	public partial class MountingProcedurePopupContent : Grid, IElasticView {
		public static readonly BindableProperty AnimateOpacityProperty = BindableProperty.Create (nameof(AnimateOpacity), typeof(bool), typeof(MountingProcedurePopupContent), propertyChanged: (bObject, oldValue, newValue) => {
			// Only a true value stops the loop; setting it back to false does not restart it.
			if(((bool)newValue))
				(bObject as MountingProcedurePopupContent).AbortAnimation("LoadingAnimation");
		});
		public bool AnimateOpacity {
			get { return (bool)GetValue(AnimateOpacityProperty); }
			set { SetValue(AnimateOpacityProperty, value); }
		}
		public MountingProcedurePopupContent() {
			InitializeComponent();

			SetBinding(AnimateOpacityProperty, new Binding("IsCheckingAlignment"));

			FireLoadingAnimation();

		}

		

		protected override void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName]string propertyName = null)
		{
			base.OnPropertyChanged(propertyName);
			if (propertyName.Equals("Renderer", StringComparison.OrdinalIgnoreCase))
			{

				IRendererResolver resolver = DependencyService.Get<IRendererResolver>();
				if (resolver.HasRenderer(this))
				{
					

					// Copied to a list first so removal does not change Behaviors while it is
					// being enumerated.
					var list = Behaviors.Where(bh => bh is ElasticViewBehavior).ToList();
					foreach (var item in list)
						Behaviors.Remove(item);
					Behaviors.Add(new ElasticViewBehavior());
				}
			}
		}

		public void Rearrange()
		{ }


		public void Resize()
		{
			TieBar.RadiusRequest = Styles.Parameters.MinDimension * 0.3f;

			NotLabel.FontSize = Styles.Parameters.MinDimension * 0.3f;
			AlignedLabel.FontSize = Styles.Parameters.MinDimension * 0.3f;
		}



		private void FireLoadingAnimation()
		{
			

			Animation progressAnimations = new Animation();
		

			// With length 1500, opacity rises from 0 to 0.25 over 0–525 ms, falls back over
			// 600–1125 ms, and stays at 0 until the cycle repeats.
			progressAnimations.Add(0, 0.35, new Animation((v) => Opacity = (float)v,0, 0.25, Easing.CubicIn));
			progressAnimations.Add(0.4, 0.75, new Animation((v) => Opacity = (float)v,0.25,0, Easing.Linear));

			progressAnimations.Commit(
				this, "LoadingAnimation",
				length: 1500,
				repeat: () => true,
				finished: async (currentOpacity, aborted) =>
				{
					if (aborted)
						await this.FadeTo(1, 500);
				});
		}

	}

}
