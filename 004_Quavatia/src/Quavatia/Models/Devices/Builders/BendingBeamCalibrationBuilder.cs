/*
 * Bundles everything needed to recognise and build the bending beam calibration tool into a
 * DeviceFactory. Filter matches advertisements from the QE manufacturer whose model ID equals the
 * ASCII bytes of DeviceModelID. DeviceConstructor fetches the BLE device for a scanned stem, and
 * ClientConstructor wraps it in a BendingBeamClient. GuiConstructor builds the calibration view
 * model and wires it into that client. Each property getter builds a new object on every access,
 * so a caller that needs one shared instance must keep the result.
 */
using DalroVex;
using DalroVex.Bluetooth;
using Quavatia.CustomControls;
using Quavatia.Models.Devices.BLEClients;
using Quavatia.Models.Sensors.Interfaces;
using Quavatia.ViewModels;
using Quavatia.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Xamarin.Forms;
using static Quavatia.DeviceFactory;

namespace Quavatia.Models.Devices.Builders
{
    public static class BendingBeamCalibrationBuilder
    {
        /// <summary>
        /// The ID that this device should show in the advertisement data
        /// when broadcasting
        /// </summary>
        public static string DeviceModelID = "BEAM";

        public static DeviceFactory Factory
        {
            get
            {
                return new DeviceFactory
                {
                    Filter = Filter,
                    ComDeviceConstructor = DeviceConstructor,
                    ClientConstructor = ClientConstructor,
                    GuiConstructor = GuiConstructor,
                    DeviceMenuHeaderConstructor = MenuHeaderViewConstructor,
                    DeviceVMConstructor = ViewModelConstructor
                };
            }
        }

        public static DalroVex.DeviceProfileFilter Filter
        {
            get
            {
                // The model ID is compared as raw ASCII bytes, so changing DeviceModelID changes
                // which advertisements are accepted as well as the ID given to DeviceViewModel.
                return new DalroVex.DeviceProfileFilter(App.DeviceScanner.BLEManager,
                            new DalroVex.DeviceProfile
                            {
                                ManufacturerID = DalroVex.DeviceProfile.Manufacturer.QE,
                                DeviceModelID = System.Text.Encoding.ASCII.GetBytes(DeviceModelID)
                            });
            }
        }

        public static DeviceFactory.MenuHeaderConstructor MenuHeaderViewConstructor
        {
            get
            {
                return new DeviceFactory.MenuHeaderConstructor(() =>
                    new Quavatia.Views.DeviceStatusView
                    {
                        ImageSource = "alrania_logo.png"
                    });
            }
        }

        public static DeviceFactory.UIConstructor GuiConstructor
        {
            get
            {
                // The client is cast with "as", so any client that is not a BendingBeamClient
                // becomes null and the first dereference below throws NullReferenceException.
                return new DeviceFactory.UIConstructor((client) =>
                {
                    // The view model and client are linked both ways. The view model calls into
                    // the client to reset, map and cancel mapping, while the client reads sensors
                    // through the view model and sets its CanProceed.
                    var calibrationProcedureVM = new Quavatia.ViewModels.SystemSpecific.QE.Bending_Beam_Calibration.CalibrationCheckProcedureViewModel();
                    calibrationProcedureVM.ResetBBSensors = async () => await (client as BendingBeamClient).ResetAll();
                    calibrationProcedureVM.MapWirelessSensor = (client as BendingBeamClient).MapSensor;
                    calibrationProcedureVM.CancelMapWirelessSensor = (client as BendingBeamClient).CancelMapping;

                    (client as BendingBeamClient).CalibrationVM = calibrationProcedureVM;
                    (client as BendingBeamClient).GetSensorsModels = () => calibrationProcedureVM.SensorsList.Select(vm => vm.Sensor);

                    var result = new MenuItemStack();
                    result.AddItem(
                        new MenuItemViewModel
                        {
                            Label = "Sensor check",
                            View = new Views.SystemSpecific.QE.Bending_Beam_Calibration.CalibrationProcedureView { BindingContext = calibrationProcedureVM },
                            OnSelectionChanged = async value =>
                            {
                                // The calibration view's notifications are subscribed only while
                                // its menu item is selected and are dropped when it is deselected.
                                if (value)
                                    await calibrationProcedureVM.SubscribeToNotifications();
                                else
                                    await calibrationProcedureVM.UnsubscribeFromNotifications();
                            }
                        });

                    return result;
                });
            }
        }

        public static DeviceFactory.DeviceClientConstructor ClientConstructor
        {
            get
            {
                return new DeviceFactory.DeviceClientConstructor((device) =>
                {
                    // A device that is not a BLEDeviceBase reaches the client constructor as null.
                    var client = new BendingBeamClient(device as BLEDeviceBase)
                    {
                        Identifier = "Bending Beam Calibration Tool",
                    };
                    return client;
                });
            }
        }

        public static DalroVex.ComImplConstructor DeviceConstructor
        {
            get
            {
                return new DalroVex.ComImplConstructor((stem) =>
                {
                    // Looks up the BLE device for the scanned stem through the shared scanner's
                    // BLE manager.
                    return App.DeviceScanner.BLEManager.GetBleDevice(stem);
                });
            }
        }

        public static DeviceFactory.VMConstructor ViewModelConstructor
        {
            get
            {
                return new DeviceFactory.VMConstructor(args =>
                        {
                            return new DeviceViewModel(args, DeviceModelID)
                            {
                                AdditionalInfo = new AdvertisementInfo(args.Stem)
                                {
                                    ParseBinaryInfo = new Func<byte[], Dictionary<string, object>>(binary =>
                                    {
                                        // The advertisement's first byte is the battery level, so
                                        // the payload needs at least one byte; {0x4B} gives a
                                        // level of 75. The charge state is always set to
                                        // Discharging, whatever the payload holds.
                                        var dict = new Dictionary<string, object>();
                                        dict.Add("BatteryLevel",
                                            new BatteryViewModel
                                            {
                                                BatteryLevel = binary[0],
                                                BatteryChargeState = StatusEnum.Discharging
                                            });

                                        return dict;
                                    })
                                }
                            };
                        });
            }
        }
    }
}
