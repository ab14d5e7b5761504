/*
 * Builds the factory for a model ID that is matched by a BLE profile filter combined with a
 * geographic region check. Apart from the filter, every piece is reused: the network GUI from
 * QE2008W_S_Builder and all other constructors, including the S header image, from QE2008WBuilder.
 */
using DalroVex;
using System.Text;
using Syncfusion.XForms.Graphics;
using Syncfusion.XForms.ComboBox;

using Quavatia.Views;
using Quavatia.Models.Devices;
using Quavatia.Models.Devices.Scanning;
using Quavatia.Util;
using Quavatia.ViewModels;
using Quavatia.CustomControls;
using Quavatia.Resx;
using Quavatia.ViewModels.SystemSpecific.QE;
using Quavatia.Views.SystemSpecific.QE.QE2008;
using Quavatia.Models;

namespace Quavatia.Devices
{
    class QE2008W_S_GPS_Builder
    {
        /// <summary>
        /// The model ID flows into the filter, both client Identifiers and both view model
        /// constructors.
        /// </summary>
        public static string DeviceModelID = "QEGS";

        /// <summary>
        /// The unqualified Filter resolves to this class's method, so the profile filter adds the
        /// region check, unlike the plain DeviceProfileFilter used by the other builders.
        /// </summary>
        public static DeviceFactory Factory => new MultiDeviceFactory
        {
            Filter = Filter(DeviceProfile.Manufacturer.Alrania, DeviceModelID),

            ComDeviceConstructor = QE2008WBuilder.DeviceConstructor,

            NetworkMenuHeaderConstructor = QE2008WBuilder.NetworkMenuHeaderConstructor("QE2008W_S.png"),

            NetworkClientConstructor = QE2008WBuilder.NetworkClientConstructor(DeviceModelID),

            NetworkGuiConstructor = QE2008W_S_Builder.NetworkGuiConstructor,

            NetworkDeviceViewModelConstructor = QE2008WBuilder.NetworkViewModelConstructor(DeviceModelID, "QE2008-W-S Set", hasStandalonePopup: false),

            StandAloneClientConstructor = QE2008WBuilder.StandAloneClientConstructor(DeviceModelID),

            StandAloneMenuHeaderConstructor = QE2008WBuilder.StandAloneMenuHeaderConstructor("QE2008W_S.png"),

            StandAloneGuiConstructor = QE2008WBuilder.StandAloneGuiConstructor,

            StandAloneDeviceViewModelConstructor = QE2008WBuilder.StandAloneViewModelConstructor(DeviceModelID)
        };

        /// <summary>
        /// Same profile as QE2008WBuilder.Filter, with the model ID as ASCII bytes, plus the Asia
        /// region passed to DeviceProfileAndGPSFilter.
        /// </summary>
        public static DeviceProfileAndGPSFilter Filter(DeviceProfile.Manufacturer manId, string deviceID)
        {
            return new DeviceProfileAndGPSFilter(

                App.DeviceScanner.BLEManager,

                new DeviceProfile
                {
                    ManufacturerID = manId,
                    DeviceModelID = Encoding.ASCII.GetBytes(deviceID)
                },
                GeoLocationHelper.Region.Asia);
        }

    }
}
