/*
 * Builds a vertical menu from MenuItemViewModel objects. A selector turns each model into either a
 * single-item view or a group view, and the model is kept as that view's BindingContext. Add plus
 * IEnumerable enable collection-initializer syntax, and enumeration reads the models back from the
 * views in display order.
 */
using System;
using Xamarin.Forms;
using Quavatia.Views.Components;
using Quavatia.ViewModels;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Quavatia.CustomControls
{
	public class MenuItemStack : ElasticViewBase, IEnumerable<MenuItemViewModel>
	{
		MenuTemplateSelector MenuTemplateSelector;
		/// <summary>
		/// The stack ignores input itself, but because cascading is off, its child views still
		/// receive touches.
		/// </summary>
		StackLayout Stack { get; } = new StackLayout ()
		{
			InputTransparent = true,
			CascadeInputTransparent = false
		};
		public MenuItemStack ()
		{
			this.Content = Stack;
			MenuTemplateSelector = new MenuTemplateSelector ();
		}

		public void AddItem (MenuItemViewModel model)
		{
			// The container argument is null because the selector never uses it. CreateContent
			// builds a fresh view for each call.
			var item = MenuTemplateSelector.SelectTemplate (model, null)
				.CreateContent () as View;
			item.BindingContext = model;

			this.Stack.Children.Add (item);
		}

		/// <summary>
		/// This Add method, together with GetEnumerator, lets the control be filled with
		/// initializer syntax such as new MenuItemStack { a, b }.
		/// </summary>
		public void Add (MenuItemViewModel model) => AddItem (model);

		/// <summary>
		/// Enumeration casts each child's BindingContext, so it relies on every child having been
		/// added through AddItem.
		/// </summary>
		public IEnumerator<MenuItemViewModel> GetEnumerator () => Stack.Children.Select (item => (MenuItemViewModel)item.BindingContext).GetEnumerator ();

		IEnumerator IEnumerable.GetEnumerator () => GetEnumerator ();

		public void AddItem (MenuItemViewModel model, int index)
		{
			var item = MenuTemplateSelector.SelectTemplate (model, null)
				.CreateContent () as View;
			item.BindingContext = model;
			// Index follows Children.Insert, so 0 puts the item at the top and Count appends it.
			this.Stack.Children.Insert(index, item);
		}
	}

	// Ha nem valid viewmodelt adsz, akkor nagyban crashelni fog az app
	class MenuTemplateSelector : DataTemplateSelector
	{
		DataTemplate SingleItemTemplate;
		DataTemplate GroupItemTemplate;
		public MenuTemplateSelector ()
		{
			// Each template is created once and reused, while every CreateContent call still gives
			// a new view.
			this.SingleItemTemplate = new DataTemplate (() => {
				return new MenuItemView ();
			});
			this.GroupItemTemplate = new DataTemplate (() => {
				return new GroupMenuItem ();
			});
		}

		protected override DataTemplate OnSelectTemplate (object item, BindableObject container)
		{
			var itemViewModel = item as MenuItemViewModel;
			if (itemViewModel == null)
				throw new Exception ("Invalid argument");
			// A model is shown as a group only when Children holds at least one entry. Null or
			// empty children both fall back to the single-item view.
			if (itemViewModel.Children != null && itemViewModel.Children.Count > 0)
				return GroupItemTemplate;
			return SingleItemTemplate;
		}
	}
}
