/*
 * Boolean setting that controls child settings. Whenever its Value changes, or its Children
 * collection is replaced or edited, each child's IsFatherEnabled is set to the switch's presented
 * value. That makes each child re-evaluate its visibility and enabled conditions.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Runtime.CompilerServices;

namespace Quavatia.ViewModels
{
    public class SwitchSetting : SettingViewModelBase<bool>
    {
        ObservableCollection<ISettingViewModelBase> _Children;
        public ObservableCollection<ISettingViewModelBase> Children
        {
            get => _Children;
            set
            {
                // Detaching from the old collection stops later edits to it from updating children
                // it no longer owns.
                if (_Children != null) _Children.CollectionChanged -= OnChildrenChanged;
                _Children = value;
                if (_Children != null) _Children.CollectionChanged += OnChildrenChanged;
                UpdateChildren();
            }
        }
        
        public SwitchSetting(bool defaultValue, string persistentStorageKey = null, [CallerMemberName] string settingName = null) : base(defaultValue, persistentStorageKey, settingName)
        {
            Type = SettingType.Switch;
            // The switch listens to its own change notifications so that children follow every
            // Value change.
            PropertyChanged += (sender, args) => { if (args.PropertyName == nameof(Value)) UpdateChildren(); };
        }

        void OnChildrenChanged(object sender, NotifyCollectionChangedEventArgs args) => UpdateChildren();

        // The children are enabled by this switch.
        void UpdateChildren()
        {
            if (Children == null) return;
            // The converted SettingValue is used rather than the raw stored Value.
            foreach (var child in Children) child.IsFatherEnabled = SettingValue;
        }
    }
}
