/*
 * Drives an animated announcement from a single progress number. Each announcement passes progress
 * to its images, and each image applies its list of transitions to its view. Each transition
 * writes an interpolated value into one bindable property while progress lies inside its window.
 * On UWP images are plain Xamarin.Forms images whose animation playback can be switched; on other
 * platforms they are FFImageLoading cached images.
 */
using System;
using System.Collections.Generic;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Forms;
using Xamarin.CommunityToolkit.UI.Behaviors;

namespace Quavatia.ViewModels
{
	internal class NewFeatureAnnouncement
	{
		public IList<ProgressivePropertiesImage> Images { get; set; } = new List<ProgressivePropertiesImage>();
        public string Title { get; set; }
        public string Summary { get; set; }
		public bool HasConfetti { get; set; } = false;

		internal void HideAll()
		{
			foreach (var img in Images)
				img.Image.IsVisible = false;
		}

		public void Update(double progress)
		{
			foreach (var img in Images)
				img.UpdateStatus(progress);
		}
	}

	internal class ProgressivePropertiesImage
	{
		private string Source;
		/// <summary>
		/// Defaults used off UWP: playback always reads as running, and setting it does nothing.
		/// The UWP branch of the constructor replaces both.
		/// </summary>
		Func<bool> GetIsAnimationPlaying { get; } = () => true;
		Action<bool> SetIsAnimationPlaying { get; } = (value) => { };

		public ProgressivePropertiesImage(string imgSource, double initialOpacity)
		{
			Source = PlatformImageExtension.ProvideValue(imgSource);

			if (Device.RuntimePlatform == "UWP")
			{
				Image = new Image
				{
					Source = Source,
					Aspect = Aspect.AspectFit
				};
				GetIsAnimationPlaying = () => (Image as Image).IsAnimationPlaying;
				SetIsAnimationPlaying = (value) => (Image as Image).IsAnimationPlaying = value;
			}
			else
			{
				Image = new FFImageLoading.Forms.CachedImage
				{
                    Source = Source,
					DownsampleToViewSize = true,
					DownsampleUseDipUnits = true,
					BitmapOptimizations = true
				};
			}
			Image.Opacity = initialOpacity;
		}

		public View Image { get; }
		public IList<Transition> Transitions { get; set; }

		/// <summary>
		/// Transitions must be set before this is called. After every transition, playback stays on
		/// while the view is visible and IsAnimationPlaying is set; otherwise it is stopped if
		/// running, so a fade to opacity 0 pauses an animated image.
		/// </summary>
		public void UpdateStatus(double progress)
		{
			foreach (var transition in Transitions)
			{
				transition.Transit(Image, progress);
				if (Image.Opacity > 0 && IsAnimationPlaying)
					SetIsAnimationPlaying(true);
				else if (GetIsAnimationPlaying())
					SetIsAnimationPlaying(false);
			}
		}

		public bool IsAnimationPlaying { get; set; }
	}

	internal class Transition
	{
		public Transition() { }

		public Transition(double startPoint, double endPoint, float startValue, float endValue, BindableProperty property, Easing easing = null)
		{
			StartPoint = startPoint;
			EndPoint = endPoint;
			StartValue = startValue;
			EndValue = endValue;
			Property = property;
			Easing = easing;
		}

		private double StartPoint { get; set; }
		private double EndPoint { get; set; }
		private float StartValue { get; set; }
		private float EndValue { get; set; }
		private BindableProperty Property { get; set; }
        private Easing Easing { get; set; }
		public void Transit(View view, double progress)
		{
			// Outside the window the property is left as it is, so it keeps the value the last
			// in-window call wrote.
			if (progress >= StartPoint && progress <= EndPoint)
			{
				// With an easing, progress is scaled to 0..1 within the window, eased, and scaled
				// back, so the step below still gets a point between StartPoint and EndPoint.
				var mappedProgress = Easing != null ? Easing.Ease((progress - StartPoint) / (EndPoint - StartPoint)) * (EndPoint - StartPoint) + StartPoint : progress;
				// Linear map of the window onto the value range. Example: window 0.2..0.6, values
				// 0..1 and progress 0.4 with no easing give 1 / 0.4 × 0.2 = 0.5.
				var valueRange = (EndValue - StartValue) / (EndPoint - StartPoint) * (mappedProgress - StartPoint);
				var value = valueRange + StartValue;
				view.SetValue(Property, value);
			}
		}
	}

}
