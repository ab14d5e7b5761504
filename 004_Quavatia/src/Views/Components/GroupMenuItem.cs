using Quavatia.Converters;
using Quavatia.Styles;
using Xamarin.Forms;

namespace Quavatia.Views.Components
{
    /// <summary>
    /// A group of menu entries (BindingContext: MenuItemViewModel with Children): the group label,
    /// highlighted when one of its entries is selected, and a MenuItemView for each child.
    /// </summary>
    public class GroupMenuItem : StackLayout
    {
        public GroupMenuItem()
        {
            Spacing = 0;
            this.SetBinding(IsVisibleProperty, "IsVisible.Value");

            var header = new Label
            {
                FontAttributes = FontAttributes.Bold,
                Padding = new Thickness(10, 5)
            };
            header.SetBinding(Label.TextProperty, "Label");
            header.SetBinding(Label.TextColorProperty, new Binding("IsSelected", converter: new BooleanToColorConverter(), converterParameter: new[] { Colors.Accent, Colors.Text }));

            var items = new StackLayout { Spacing = 0, Padding = new Thickness(10, 0, 0, 0) };
            BindableLayout.SetItemTemplate(items, new DataTemplate(() => new MenuItemView()));
            items.SetBinding(BindableLayout.ItemsSourceProperty, "Children");

            Children.Add(header);
            Children.Add(items);
        }
    }
}
