/*
 * Extends the Syncfusion list view: live data updates allow shaping, a bindable HoldCommand runs
 * with the held item's data, and a bindable SortDescriptor is appended to the data source's sort
 * list.
 */
using System.Windows.Input;
using Syncfusion.DataSource;
using Syncfusion.DataSource.Extensions;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;

namespace Quavatia.CustomControls
{
	public class ListView : SfListView
	{
		public ListView ()
		{
			// Set in the constructor so sorting is kept up to date as items change, including
			// sorting from descriptors added later.
			this.DataSource.LiveDataUpdateMode = Syncfusion.DataSource.LiveDataUpdateMode.AllowDataShaping;
		}

		public static readonly BindableProperty HoldCommandProperty =
			BindableProperty.Create (
				"HoldCommand",
				typeof (ICommand),
				typeof (ListView),
				propertyChanged: (bindable, oldValue, newValue) => {
					var control = bindable as ListView;

					// The handler is static and shared, so removing it first leaves at most one
					// subscription per list. Clearing the command unsubscribes it.
					if (newValue != null) {
						control.ItemHolding -= OnItemHolding;
						control.ItemHolding += OnItemHolding;
					} else {
						control.ItemHolding -= OnItemHolding;
					}
				}
			);

		private static void OnItemHolding (object sender, ItemHoldingEventArgs e)
		{
			// The hold is not marked as handled, and the command is read at hold time, so the
			// latest bound command runs.
			e.Handled = false;

			(sender as ListView).HoldCommand?.Execute (e.ItemData);
		}

		public ICommand HoldCommand {
			get { return (ICommand)this.GetValue (HoldCommandProperty); }
			set { this.SetValue (HoldCommandProperty, value); }
		}

		public static readonly BindableProperty SortDescriptorProperty =
			BindableProperty.Create ("SortDescriptor", typeof (SortDescriptor), typeof (ListView), null, propertyChanged: AddSortDescriptor);

		private static void AddSortDescriptor (BindableObject bindable, object oldValue, object newValue)
		{
			// Each new descriptor is appended and earlier ones are never removed, so two
			// assignments sort by both. Null adds nothing.
			if (newValue is SortDescriptor sd) {
				if (sd != null) {
					(bindable as ListView).DataSource.SortDescriptors.Add (sd);
				}
			}
		}

		public SortDescriptor SortDescriptor {
			get { return (SortDescriptor)this.GetValue (SortDescriptorProperty); }
			set { this.SetValue (SortDescriptorProperty, value); }
		}
	}
}
