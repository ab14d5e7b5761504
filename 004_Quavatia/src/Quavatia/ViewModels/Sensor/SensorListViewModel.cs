/*
 * View model for a sensor list that holds child sensor view models, either built from the model's
 * children through a factory or supplied ready-made, and passes RefreshEnable on to every child
 * after itself.
 */
using System;
using System.Linq;
using Quavatia.Models;
using System.Collections.Generic;
using Quavatia.ViewModels.Sensor.Interfaces;

namespace Quavatia.ViewModels.Sensor
{
    class SensorListViewModel : SensorViewModelBase, ISensorListViewModel
    {
        public SensorListViewModel(SensorListModel sensor, Func<SensorModelBase, ISensorViewModel> getViewModel = null) : base(sensor)
        {
            SensorList = sensor;

            Func<SensorModelBase, ISensorViewModel> getViewModelMethod 
                = getViewModel ?? (model => new SensorViewModelBase(model));

            // If the model's Children is null, the null-conditional skips the whole chain and
            // Children here stays null.
            Children = SensorList.Children
                ?.Select(child => getViewModelMethod(child)).ToList();
        } 
        public SensorListViewModel(SensorListModel sensor, IReadOnlyList<ISensorViewModel> children)  : base(sensor)
        {
            SensorList = sensor;
            Children = children;
        }


        public SensorListModel SensorList { get; }
        public IReadOnlyList<ISensorViewModel> Children { get; }

        public override void RefreshEnable()
        {
            base.RefreshEnable();
            // The list refreshes itself first, then each child in order.
            foreach (var child in Children) child.RefreshEnable();
        }
    }
}
