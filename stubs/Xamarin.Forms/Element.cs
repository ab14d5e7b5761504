// Stand-in for Xamarin.Forms: Element (the logical tree: Parent, children, binding-context inheritance,
// effects, name lookup) and the FindByName<T> extension.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public abstract class Element : BindableObject
    {
        readonly List<Element> logicalChildren = new List<Element>();
        Dictionary<BindableProperty, string> dynamicResources;
        Element parent;
        EffectCollection effects;

        public Element Parent
        {
            get { return parent; }
            set
            {
                if (parent == value)
                    return;
                OnPropertyChanging();
                parent = value;
                if (value?.BindingContext != null)
                    SetInheritedBindingContext(this, value.BindingContext);
                ApplyDynamicResourcesBelow();
                OnParentSet();
                OnPropertyChanged();
            }
        }

        /// <summary>The children in the logical tree, in the order they were added.</summary>
        public IReadOnlyList<Element> LogicalChildren => logicalChildren.AsReadOnly();

        public IList<Effect> Effects => effects ??= new EffectCollection(this);

        public string StyleId { get; set; }

        protected virtual void OnParentSet()
        {
        }

        /// <summary>
        /// This stub only sets Parent. Xamarin.Forms also raises ChildAdded and DescendantAdded
        /// here, and raises ChildRemoved and DescendantRemoved in OnChildRemoved, so handlers of
        /// those events never run against this stub.
        /// </summary>
        protected virtual void OnChildAdded(Element child)
        {
            child.Parent = this;
        }

        protected virtual void OnChildRemoved(Element child)
        {
            child.Parent = null;
        }

        protected override void OnBindingContextChanged()
        {
            var context = BindingContext;
            foreach (var child in logicalChildren.ToArray())
                SetInheritedBindingContext(child, context);
            base.OnBindingContextChanged();
        }

        /// <summary>Adds a child to the logical tree (parenting it).</summary>
        internal void AddLogicalChild(Element child, int index = -1)
        {
            if (child == null || logicalChildren.Contains(child))
                return;
            if (index < 0 || index > logicalChildren.Count)
                logicalChildren.Add(child);
            else
                logicalChildren.Insert(index, child);
            OnChildAdded(child);
        }

        internal void RemoveLogicalChild(Element child)
        {
            if (child == null || !logicalChildren.Remove(child))
                return;
            OnChildRemoved(child);
        }

        internal void MoveLogicalChild(Element child, int index)
        {
            if (logicalChildren.Remove(child))
                logicalChildren.Insert(Math.Min(index, logicalChildren.Count), child);
        }

        /// <summary>Gives <paramref name="property"/> the resource <paramref name="key"/> from the nearest ResourceDictionary
        /// up the tree (then the application's), again whenever the element moves in the tree.</summary>
        public void SetDynamicResource(BindableProperty property, string key)
        {
            (dynamicResources ??= new Dictionary<BindableProperty, string>())[property] = key;
            // This stub reads the value only here and when the element moves in the tree.
            // Xamarin.Forms also updates the property when the dictionary entry is later changed
            // or replaced.
            ApplyDynamicResource(property, key);
        }

        void ApplyDynamicResourcesBelow()
        {
            if (dynamicResources != null)
            {
                foreach (var pair in dynamicResources)
                    ApplyDynamicResource(pair.Key, pair.Value);
            }
            foreach (var child in logicalChildren.ToArray())
                child.ApplyDynamicResourcesBelow();
        }

        void ApplyDynamicResource(BindableProperty property, string key)
        {
            for (Element element = this; element != null; element = element.Parent)
            {
                ResourceDictionary resources = element is VisualElement visual ? visual.ResourcesIfCreated
                    : (element as Application)?.Resources;
                if (resources != null && resources.TryGetValue(key, out var value))
                {
                    SetValueFromBinding(property, value);
                    return;
                }
            }
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out var appValue))
                SetValueFromBinding(property, appValue);
        }

        public object FindByName(string name)
        {
            for (Element element = this; element != null; element = element.Parent)
            {
                var scope = NameScope.GetNameScope(element);
                if (scope != null)
                    return scope.FindByName(name);
            }
            // With no name scope on the element or any ancestor, this stub returns null.
            // Xamarin.Forms throws InvalidOperationException because the element is not in a
            // namescope.
            return null;
        }

        sealed class EffectCollection : Collection<Effect>
        {
            readonly Element owner;

            public EffectCollection(Element owner)
            {
                this.owner = owner;
            }

            protected override void InsertItem(int index, Effect item)
            {
                if (item == null)
                    throw new ArgumentNullException(nameof(item));
                base.InsertItem(index, item);
                item.Attach(owner);
            }

            protected override void RemoveItem(int index)
            {
                var item = this[index];
                base.RemoveItem(index);
                item.Detach();
            }

            protected override void SetItem(int index, Effect item)
            {
                var old = this[index];
                base.SetItem(index, item);
                old.Detach();
                item.Attach(owner);
            }

            protected override void ClearItems()
            {
                var items = new List<Effect>(this);
                base.ClearItems();
                foreach (var item in items)
                    item.Detach();
            }
        }
    }

    public static class NameScopeExtensions
    {
        public static T FindByName<T>(this Element element, string name)
        {
            return (T)element.FindByName(name);
        }
    }
}

namespace Xamarin.Forms.Internals
{
    public interface INameScope
    {
        object FindByName(string name);
        void RegisterName(string name, object scopedElement);
        void UnregisterName(string name);
    }

    public class NameScope : INameScope
    {
        public static readonly BindableProperty NameScopeProperty = BindableProperty.CreateAttached("NameScope", typeof(INameScope),
            typeof(NameScope), null);

        readonly Dictionary<string, object> names = new Dictionary<string, object>();

        public object FindByName(string name)
        {
            return names.TryGetValue(name, out var value) ? value : null;
        }

        public void RegisterName(string name, object scopedElement)
        {
            if (names.ContainsKey(name))
                throw new ArgumentException($"An element with the name \"{name}\" already exists in this NameScope", nameof(name));
            names[name] = scopedElement;
        }

        public void UnregisterName(string name)
        {
            names.Remove(name);
        }

        public static INameScope GetNameScope(BindableObject bindable)
        {
            return (INameScope)bindable.GetValue(NameScopeProperty);
        }

        public static void SetNameScope(BindableObject bindable, INameScope value)
        {
            if (bindable.GetValue(NameScopeProperty) == null)
                bindable.SetValue(NameScopeProperty, value);
        }
    }
}
