// Stand-in for Xamarin.Forms: DataTemplate, DataTemplateSelector and BindableLayout (children of a layout
// made from a template for each item of a source, kept in step with INotifyCollectionChanged).
using System;
using System.Collections;
using System.Collections.Specialized;

namespace Xamarin.Forms
{
    public class DataTemplate
    {
        public DataTemplate()
        {
        }

        public DataTemplate(Func<object> loadTemplate)
        {
            LoadTemplate = loadTemplate ?? throw new ArgumentNullException(nameof(loadTemplate));
        }

        /// <summary>Makes the content; the XAML loader sets it for templates written in XAML.</summary>
        public Func<object> LoadTemplate { get; set; }

        public object CreateContent()
        {
            if (LoadTemplate == null)
                throw new InvalidOperationException("LoadTemplate should not be null");
            return LoadTemplate();
        }

        internal DataTemplate SelectDataTemplate(object item, BindableObject container)
        {
            return this is DataTemplateSelector selector ? selector.SelectTemplate(item, container) : this;
        }
    }

    public abstract class DataTemplateSelector : DataTemplate
    {
        public DataTemplate SelectTemplate(object item, BindableObject container)
        {
            var template = OnSelectTemplate(item, container);
            if (template is DataTemplateSelector)
                throw new NotSupportedException("DataTemplateSelector.OnSelectTemplate must not return another DataTemplateSelector");
            return template;
        }

        protected abstract DataTemplate OnSelectTemplate(object item, BindableObject container);
    }

    public static class BindableLayout
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.CreateAttached("ItemsSource", typeof(IEnumerable),
            typeof(Layout<View>), null, propertyChanged: (bindable, oldValue, newValue) => GetController(bindable).ItemsSource = (IEnumerable)newValue);
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.CreateAttached("ItemTemplate", typeof(DataTemplate),
            typeof(Layout<View>), null, propertyChanged: (bindable, oldValue, newValue) => GetController(bindable).ItemTemplate = (DataTemplate)newValue);
        public static readonly BindableProperty ItemTemplateSelectorProperty = BindableProperty.CreateAttached("ItemTemplateSelector",
            typeof(DataTemplateSelector), typeof(Layout<View>), null,
            propertyChanged: (bindable, oldValue, newValue) => GetController(bindable).ItemTemplateSelector = (DataTemplateSelector)newValue);
        static readonly BindableProperty ControllerProperty = BindableProperty.CreateAttached("BindableLayoutController",
            typeof(Controller), typeof(Layout<View>), null, defaultValueCreator: bindable => new Controller((Layout<View>)bindable));

        public static IEnumerable GetItemsSource(BindableObject b) => (IEnumerable)b.GetValue(ItemsSourceProperty);
        public static void SetItemsSource(BindableObject b, IEnumerable value) => b.SetValue(ItemsSourceProperty, value);
        public static DataTemplate GetItemTemplate(BindableObject b) => (DataTemplate)b.GetValue(ItemTemplateProperty);
        public static void SetItemTemplate(BindableObject b, DataTemplate value) => b.SetValue(ItemTemplateProperty, value);
        public static DataTemplateSelector GetItemTemplateSelector(BindableObject b) => (DataTemplateSelector)b.GetValue(ItemTemplateSelectorProperty);
        public static void SetItemTemplateSelector(BindableObject b, DataTemplateSelector value) => b.SetValue(ItemTemplateSelectorProperty, value);

        static Controller GetController(BindableObject b)
        {
            if (!(b is Layout<View>))
                throw new InvalidOperationException("BindableLayout works on a Layout<View>");
            return (Controller)b.GetValue(ControllerProperty);
        }

        sealed class Controller
        {
            readonly WeakReference<Layout<View>> layout;
            IEnumerable itemsSource;
            DataTemplate itemTemplate;
            DataTemplateSelector itemTemplateSelector;

            public Controller(Layout<View> layout)
            {
                this.layout = new WeakReference<Layout<View>>(layout);
            }

            public IEnumerable ItemsSource
            {
                set
                {
                    if (itemsSource is INotifyCollectionChanged oldObservable)
                        oldObservable.CollectionChanged -= OnCollectionChanged;
                    itemsSource = value;
                    if (itemsSource is INotifyCollectionChanged observable)
                        observable.CollectionChanged += OnCollectionChanged;
                    Rebuild();
                }
            }

            public DataTemplate ItemTemplate
            {
                set
                {
                    itemTemplate = value;
                    Rebuild();
                }
            }

            public DataTemplateSelector ItemTemplateSelector
            {
                set
                {
                    itemTemplateSelector = value;
                    Rebuild();
                }
            }

            void Rebuild()
            {
                if (!layout.TryGetTarget(out var target))
                    return;
                target.Children.Clear();
                // A null or empty source leaves the layout with no children. This stub has no
                // EmptyView or EmptyViewTemplate attached properties, which Xamarin.Forms uses to
                // show something in that case.
                if (itemsSource == null)
                    return;
                foreach (var item in itemsSource)
                    target.Children.Add(CreateItemView(item, target));
            }

            View CreateItemView(object item, Layout<View> target)
            {
                var template = itemTemplate ?? itemTemplateSelector;
                View view;
                if (template == null)
                {
                    view = new Label { Text = item?.ToString() };
                }
                else
                {
                    var content = template.SelectDataTemplate(item, target)?.CreateContent();
                    view = content as View
                        ?? throw new InvalidOperationException("The ItemTemplate must create a View");
                }
                view.BindingContext = item;
                return view;
            }

            void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
            {
                if (!layout.TryGetTarget(out var target))
                {
                    ((INotifyCollectionChanged)sender).CollectionChanged -= OnCollectionChanged;
                    return;
                }
                switch (e.Action)
                {
                    case NotifyCollectionChangedAction.Add when e.NewStartingIndex >= 0:
                        for (int i = 0; i < e.NewItems.Count; i++)
                            target.Children.Insert(e.NewStartingIndex + i, CreateItemView(e.NewItems[i], target));
                        break;
                    case NotifyCollectionChangedAction.Remove when e.OldStartingIndex >= 0:
                        for (int i = 0; i < e.OldItems.Count; i++)
                            target.Children.RemoveAt(e.OldStartingIndex);
                        break;
                    default:
                        Rebuild();
                        break;
                }
            }
        }
    }
}
