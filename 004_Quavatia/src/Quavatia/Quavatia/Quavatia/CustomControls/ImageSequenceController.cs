/*
 * Lays every image of a list of NewFeatureAnnouncement items into one grid and passes the current
 * Progress value to each feature. Each feature then moves or fades its own images. Replacing the
 * list rebuilds the children, and changing Progress only re-runs the features' Update.
 */
using System;
using System.Collections.Generic;
using Quavatia.ViewModels;
using Xamarin.Forms;

namespace Quavatia.CustomControls
{
	class ImageSequenceController : Grid
	{
		/// <summary>
		/// Every feature receives the same Progress value, and the grid itself moves nothing.
		/// </summary>
		private void UpdateLayout ()
		{
			if (NewFeaturesList != null) {
				if (NewFeaturesList.Count > 0)
					foreach (NewFeatureAnnouncement feature in this.NewFeaturesList) {
						feature.Update (this.Progress);
					}
			}
		}

		private void AddImages ()
		{
			if (NewFeaturesList != null && NewFeaturesList.Count > 0) {
				// Clearing first stops images from a previous list from staying on screen. An
				// empty or null list leaves the old children untouched.
				this.Children.Clear ();
				foreach (NewFeatureAnnouncement feature in this.NewFeaturesList) {
					foreach (var progImg in feature.Images)
						this.Children.Add (progImg.Image);
					feature.Update (this.Progress);
				}

				UpdateLayout ();
			}
		}

		NewFeatureAnnouncement PrevItem => this.Position > 1 ? this.NewFeaturesList[this.Position - 1] : null;
		NewFeatureAnnouncement CurrentItem => this.NewFeaturesList[this.Position];
		/// <summary>
		/// NextItem is null at the last index. For example, Position 2 of a 3-item list gives 2 + 1
		/// = 3, which is not below 3.
		/// </summary>
		NewFeatureAnnouncement NextItem => this.Position + 1 < this.NewFeaturesList.Count ? this.NewFeaturesList[this.Position + 1] : null;

		public IList<NewFeatureAnnouncement> NewFeaturesList
		{
			get { return (IList<NewFeatureAnnouncement>)GetValue (NewFeaturesListProperty); }
			set { SetValue (NewFeaturesListProperty, value); }
		}

		public int Position
		{
			get { return (int)GetValue (PositionProperty); }
			set { SetValue (PositionProperty, value); }
		}

		static void UpdateLayout (BindableObject bindable, object oldValue, object newValue)
		{
			(bindable as ImageSequenceController).UpdateLayout ();
		}

		public double Progress
		{
			get { return (double)GetValue (ProgressProperty); }
			// Setting through this property calls UpdateLayout directly, while bindings that set
			// ProgressProperty reach it through the static callback.
			set { SetValue (ProgressProperty, value); UpdateLayout (); }
		}

		public static readonly BindableProperty NewFeaturesListProperty = BindableProperty.Create ("NewFeaturesList", typeof (IList<NewFeatureAnnouncement>), typeof (ImageSequenceController), null,
			propertyChanged: (bindable, oldValue, newValue) => (bindable as ImageSequenceController).AddImages ());

		/// <summary>
		/// Position has no change callback, so moving it triggers no relayout.
		/// </summary>
		public static readonly BindableProperty PositionProperty = BindableProperty.Create ("Position", typeof (int), typeof (ImageSequenceController), null);

		public static readonly BindableProperty ProgressProperty = BindableProperty.Create ("Progress", typeof (double), typeof (ImageSequenceController), null, propertyChanged: UpdateLayout);
	}
}
