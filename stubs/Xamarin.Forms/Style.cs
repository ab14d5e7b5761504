// Stand-in for Xamarin.Forms: Style, Setter and the VisualStateManager (groups of states whose setters
// are applied by GoToState). Values from styles and states give way to values set directly.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Xamarin.Forms
{
    [ContentProperty(nameof(Value))]
    public sealed class Setter
    {
        public BindableProperty Property { get; set; }
        public object Value { get; set; }

        internal void Apply(BindableObject target)
        {
            if (Property == null)
                return;
            if (Value is BindingBase binding)
                target.SetBindingFromStyle(Property, binding);
            else
                target.SetValueFromStyle(Property, Value);
        }

        internal void Unapply(BindableObject target)
        {
            if (Property == null)
                return;
            if (Value is BindingBase)
                target.RemoveBindingFromStyle(Property);
            else
                target.ClearValueFromStyle(Property);
        }
    }

    [ContentProperty(nameof(Setters))]
    public sealed class Style
    {
        public Style(Type targetType)
        {
            TargetType = targetType ?? throw new ArgumentNullException(nameof(targetType));
        }

        public Type TargetType { get; }
        public Style BasedOn { get; set; }
        public IList<Setter> Setters { get; } = new List<Setter>();

        internal void Apply(BindableObject target)
        {
            if (!TargetType.IsInstanceOfType(target))
                throw new InvalidOperationException($"Style TargetType {TargetType.FullName} is not compatible with element target type {target.GetType().FullName}");
            BasedOn?.Apply(target);
            foreach (var setter in Setters)
                setter.Apply(target);
        }

        internal void Unapply(BindableObject target)
        {
            foreach (var setter in Setters)
                setter.Unapply(target);
            BasedOn?.Unapply(target);
        }
    }

    [ContentProperty(nameof(Setters))]
    public sealed class VisualState
    {
        public string Name { get; set; }
        public IList<Setter> Setters { get; } = new List<Setter>();
    }

    [ContentProperty(nameof(States))]
    public sealed class VisualStateGroup
    {
        public string Name { get; set; }
        public IList<VisualState> States { get; } = new List<VisualState>();
    }

    /// <summary>
    /// Unlike Xamarin.Forms, whose VisualStateGroupList rejects groups or states with duplicate
    /// names, this stub's list accepts any entries. GoToState then changes only the first group
    /// that holds a state of the given name.
    /// </summary>
    public class VisualStateGroupList : IList<VisualStateGroup>
    {
        readonly List<VisualStateGroup> groups = new List<VisualStateGroup>();

        public VisualStateGroup this[int index]
        {
            get { return groups[index]; }
            set { groups[index] = value; }
        }

        public int Count => groups.Count;
        public bool IsReadOnly => false;

        public void Add(VisualStateGroup item) => groups.Add(item);
        public void Clear() => groups.Clear();
        public bool Contains(VisualStateGroup item) => groups.Contains(item);
        public void CopyTo(VisualStateGroup[] array, int arrayIndex) => groups.CopyTo(array, arrayIndex);
        public int IndexOf(VisualStateGroup item) => groups.IndexOf(item);
        public void Insert(int index, VisualStateGroup item) => groups.Insert(index, item);
        public bool Remove(VisualStateGroup item) => groups.Remove(item);
        public void RemoveAt(int index) => groups.RemoveAt(index);
        public IEnumerator<VisualStateGroup> GetEnumerator() => groups.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public static class VisualStateManager
    {
        public static readonly BindableProperty VisualStateGroupsProperty = BindableProperty.CreateAttached("VisualStateGroups",
            typeof(VisualStateGroupList), typeof(VisualElement), null,
            propertyChanged: (bindable, oldValue, newValue) =>
            {
                var current = CurrentStates(bindable);
                foreach (var state in current.Values)
                {
                    foreach (var setter in state.Setters)
                        setter.Unapply(bindable);
                }
                current.Clear();
                if (newValue != null && bindable is VisualElement element)
                    GoToState(element, "Normal");
            },
            defaultValueCreator: bindable => new VisualStateGroupList());

        // The state each group is in, per element (a group list given by a style is shared between elements).
        static readonly BindableProperty CurrentStatesProperty = BindableProperty.CreateAttached("CurrentStates",
            typeof(Dictionary<VisualStateGroup, VisualState>), typeof(VisualStateManager), null,
            defaultValueCreator: bindable => new Dictionary<VisualStateGroup, VisualState>());

        static Dictionary<VisualStateGroup, VisualState> CurrentStates(BindableObject bindable)
        {
            return (Dictionary<VisualStateGroup, VisualState>)bindable.GetValue(CurrentStatesProperty);
        }

        public static IList<VisualStateGroup> GetVisualStateGroups(VisualElement visualElement)
        {
            return (IList<VisualStateGroup>)visualElement.GetValue(VisualStateGroupsProperty);
        }

        public static void SetVisualStateGroups(VisualElement visualElement, VisualStateGroupList value)
        {
            visualElement.SetValue(VisualStateGroupsProperty, value);
        }

        /// <summary>Leaves the current state of the group that has <paramref name="name"/> and applies that state's setters.</summary>
        public static bool GoToState(VisualElement visualElement, string name)
        {
            if (!visualElement.IsSet(VisualStateGroupsProperty))
                return false;
            var groups = (IList<VisualStateGroup>)visualElement.GetValue(VisualStateGroupsProperty);
            var current = CurrentStates(visualElement);
            foreach (var group in groups)
            {
                var target = group.States.FirstOrDefault(state => string.Equals(state.Name, name, StringComparison.Ordinal));
                if (target == null)
                    continue;
                current.TryGetValue(group, out var previous);
                if (previous == target)
                    return true;
                if (previous != null)
                {
                    foreach (var setter in previous.Setters)
                        setter.Unapply(visualElement);
                }
                current[group] = target;
                foreach (var setter in target.Setters)
                    setter.Apply(visualElement);
                return true;
            }
            return false;
        }
    }
}
