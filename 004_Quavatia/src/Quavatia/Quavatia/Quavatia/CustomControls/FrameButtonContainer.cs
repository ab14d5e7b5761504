/*
 * Wraps caller content in a Frame that acts as a button: the content and a tintable overlay share
 * one cell of an inner grid, and an attached ButtonBehavior handles touches. The bindable
 * properties IsEnabled, Command and CommandParameter are pushed into that behavior, and the
 * tooltip properties are pushed into TooltipEffect. The behavior's touch events reach
 * OnTouchedAction only while the control has a parent or a renderer. The subscription is re-made
 * when either appears and dropped when either goes away. A Down touch may be logged to analytics,
 * and every touch is re-raised as OnTouchAction.
 */
using System;
using Quavatia.Behaviors;
using Quavatia.Effects;
using Quavatia.Util;
using Xamarin.Forms;

namespace Quavatia.CustomControls
{
	[ContentProperty ("ButtonContent")]
	public class FrameButtonContainer : Frame
	{
		/// <summary>
		/// ContentView holds what ButtonContent sets, and Overlay is drawn over it, so OverlayColor
		/// and OverlayOpacity tint the whole content.
		/// </summary>
		private ContentView ContentView;
		private Grid Overlay;
		protected ButtonBehavior ButtonBehavior;

		/// <summary>
		/// Write-only: it replaces the inner view's content and has no getter to read back.
		/// </summary>
		public View ButtonContent
		{
			set => this.ContentView.Content = value;
		}

		public FrameButtonContainer ()
		{
			this.ContentView = new ContentView ();
			this.Overlay = new Grid {
				Opacity = 0,
				BackgroundColor = Color.Transparent,
				Padding = 0
			};

			this.ButtonBehavior = new ButtonBehavior ();

			this.IsClippedToBounds = true;
			this.HasShadow = false;
			this.Padding = new Thickness (0);

			// Neither child gets a row or column, so both sit in cell 0,0, and Overlay, added
			// second, draws above ContentView.
			this.Content = new Grid {
				Children = {
					this.ContentView,
					this.Overlay
				}
			};

			this.Behaviors.Add (this.ButtonBehavior);
		}

		public event ButtonBehavior.TouchActionEventHandler OnTouchAction;

		protected override void OnParentSet ()
		{
			base.OnParentSet ();

			if (this.Parent != null) {
				// Removing before adding keeps exactly one subscription even when the parent is
				// set several times.
				this.ButtonBehavior.OnTouchedAction -= this.OnTouchedAction;
				this.ButtonBehavior.OnTouchedAction += this.OnTouchedAction;
			} else {
				this.ButtonBehavior.OnTouchedAction -= this.OnTouchedAction;
			}
		}

		protected virtual void OnTouchedAction (object sender, ButtonBehavior.TouchEventArgs e)
		{
			// Only Down is logged, so one press counts once. With TrackingID "Save" and a null
			// BindingContext, the text becomes "Save at " because the null name concatenates as
			// empty.
			if (e.Action == TouchAction.Down) {
				if (this.TrackingID != null && this.ShouldBeTracked)
					App.AnalyticsManager.ButtonPressed (this.TrackingID + " at " + this.BindingContext?.GetType ().Name);
			}

			// Raised for every touch action, not only Down, and whether or not tracking ran.
			this.OnTouchAction?.Invoke (this, e);
		}

		protected override void OnPropertyChanged ([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
		{
			base.OnPropertyChanged (propertyName);

			// The subscription follows renderer presence as well as parent presence, so touches
			// stop reaching this control once the platform renderer is gone.
			if (propertyName.Equals ("Renderer", StringComparison.OrdinalIgnoreCase)) {
				IRendererResolver rendererResolver = DependencyService.Get<IRendererResolver> ();
				if (rendererResolver.HasRenderer (this)) {
					this.ButtonBehavior.OnTouchedAction -= this.OnTouchedAction;
					this.ButtonBehavior.OnTouchedAction += this.OnTouchedAction;
				} else {
					this.ButtonBehavior.OnTouchedAction -= this.OnTouchedAction;
				}
			} else {
				switch (propertyName) {
				case nameof (this.OverlayColor):
					this.Overlay.BackgroundColor = this.OverlayColor;
					break;
				case nameof (this.OverlayOpacity):
					this.Overlay.Opacity = this.OverlayOpacity;
					break;
				// The frame's padding is cancelled by a negative margin on the inner grid and
				// re-applied as the content's margin, so the overlay still covers the whole frame.
				// Padding 8 gives a grid margin of -8 and a content margin of 8. The constructor's
				// Padding assignment runs before Content exists, so only the content margin is set
				// then.
				case nameof (this.Padding):
					if (this.Content != null)
						this.Content.Margin = new Thickness (
							-this.Padding.Left,
							-this.Padding.Top,
							-this.Padding.Right,
							-this.Padding.Bottom
						);

					this.ContentView.Margin = this.Padding;

					break;
				}
			}
		}

		public Color OverlayColor
		{
			get { return (Color)this.GetValue (OverlayColorProperty); }
			set { this.SetValue (OverlayColorProperty, value); }
		}

		public double OverlayOpacity
		{
			get { return (double)this.GetValue (OverlayOpacityProperty); }
			set { this.SetValue (OverlayOpacityProperty, value); }
		}

		/// <summary>
		/// Declares its own IsEnabled over VisualElement's. Setting it through this type changes
		/// only the behavior, not the base element's enabled state.
		/// </summary>
		public bool IsEnabled
		{
			get { return (bool)this.GetValue (IsEnabledProperty); }
			set { this.SetValue (IsEnabledProperty, value); }
		}

		public Command Command
		{
			get { return (Command)this.GetValue (CommandProperty); }
			set { this.SetValue (CommandProperty, value); }
		}

		public object CommandParameter {
			get { return this.GetValue (CommandParameterProperty); }
			set { this.SetValue (CommandParameterProperty, value); }
		}

		public string TooltipText
		{
			get { return (string)this.GetValue (TooltipTextProperty); }
			set { this.SetValue (TooltipTextProperty, value); }
		}

		public TooltipPosition TooltipPosition
		{
			get { return (TooltipPosition)this.GetValue (TooltipPositionProperty); }
			set { this.SetValue (TooltipPositionProperty, value); }
		}

		public string TrackingID {
			get { return (string)this.GetValue (TrackingIDProperty); }
			set { this.SetValue (TrackingIDProperty, value); }
		}

		public bool ShouldBeTracked {
			get { return (bool)this.GetValue (ShouldBeTrackedProperty); }
			set { this.SetValue (ShouldBeTrackedProperty, value); }
		}

		public static readonly BindableProperty OverlayColorProperty =
			BindableProperty.Create ("OverlayColor", typeof (Color), typeof (FrameButtonContainer), Color.Transparent);

		public static readonly BindableProperty OverlayOpacityProperty =
			BindableProperty.Create ("OverlayOpacity", typeof (double), typeof (FrameButtonContainer), 0.0);

		/// <summary>
		/// Defaults to the behavior's own IsEnabled default so both start in agreement, and each
		/// change is copied into the behavior.
		/// </summary>
		public static readonly BindableProperty IsEnabledProperty =
			BindableProperty.Create (
				"IsEnabled",
				typeof (bool),
				typeof (FrameButtonContainer),
				ButtonBehavior.IsEnabledProperty.DefaultValue,
				propertyChanged: (bindable, oldValue, newValue) => {
					(bindable as FrameButtonContainer).ButtonBehavior.IsEnabled = (bool)newValue;
				}
			);

		/// <summary>
		/// The command is handed to the behavior as PressedCommand, so the behavior decides when it
		/// runs.
		/// </summary>
		public static readonly BindableProperty CommandProperty =
			BindableProperty.Create (
				"Command",
				typeof (Command),
				typeof (FrameButtonContainer),
				null,
				propertyChanged: (bindable, oldValue, newValue) => {
					(bindable as FrameButtonContainer).ButtonBehavior.PressedCommand = (Command)newValue;
				}
			);

		public static readonly BindableProperty CommandParameterProperty =
			BindableProperty.Create (
				"CommandParameter",
				typeof (object),
				typeof (FrameButtonContainer),
				null,
				propertyChanged: (bindable, oldValue, newValue) => {
					(bindable as FrameButtonContainer).ButtonBehavior.PressedCommandParameter = newValue;
				}
			);

		public static readonly BindableProperty TooltipTextProperty =
			BindableProperty.Create (
				"TooltipText",
				typeof (string),
				typeof (FrameButtonContainer),
				null,
				propertyChanged: (bindable, oldValue, newValue) => {
					// The text is stored as a TooltipEffect attached value on this control, not in
					// a field of its own.
					TooltipEffect.SetText (bindable, (string)newValue);
				}
			);

		public static readonly BindableProperty TooltipPositionProperty =
			BindableProperty.Create (
				"TooltipPosition",
				typeof (TooltipPosition),
				typeof (FrameButtonContainer),
				null,
				propertyChanged: (bindable, oldValue, newValue) => {
					TooltipEffect.SetPosition (bindable, (TooltipPosition)newValue);
				}
			);

		public static readonly BindableProperty TrackingIDProperty =
			BindableProperty.Create ("TrackingID", typeof (string), typeof (FrameButtonContainer), null);

		/// <summary>
		/// Defaults to true, so setting TrackingID alone is enough to log presses.
		/// </summary>
		public static readonly BindableProperty ShouldBeTrackedProperty =
			BindableProperty.Create ("ShouldBeTracked", typeof (bool), typeof (FrameButtonContainer), true);
	}
}
