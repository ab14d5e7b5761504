/*
 * A Frame-based list item that attaches one ElasticViewBehavior once a native renderer exists, and
 * sizes its height and label fonts from shared Parameters values.
 */
using System.Linq;
using System.Runtime.CompilerServices;
using Quavatia.Behaviors;
using Quavatia.Styles;
using Quavatia.Util;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Quavatia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DeviceListItem : Frame, IElasticView
    {
        public DeviceListItem()
        {
            InitializeComponent();
        }

        protected override void OnPropertyChanged([CallerMemberName]string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            // This runs on every property change but acts only when the Renderer property changes,
            // matched case-insensitively.
            if (propertyName.Equals("Renderer", System.StringComparison.OrdinalIgnoreCase))
            {
                var hasRenderer = DependencyService.Get<IRendererResolver>()
                                          .HasRenderer(this);

                // The behavior is attached only when the resolver reports a renderer for this
                // view.
                if (hasRenderer)
                {
                    // Matches are copied with ToList so that Behaviors is not changed while it is
                    // being enumerated; clearing them first leaves exactly one ElasticViewBehavior
                    // after repeated renderer changes.
                    var behaviourToRemove = Behaviors.Where(bh => bh is ElasticViewBehavior).ToList();

                    foreach (var behavior in behaviourToRemove)
                        Behaviors.Remove(behavior);

                    Behaviors.Add(new ElasticViewBehavior());
                }
            }
        }

        public void Rearrange()
        {
        }

        public void Resize()
        {
            // Values are read from Parameters at call time, so calling Resize again reapplies them
            // after they change.
            HeightRequest = Parameters.DeviceListItemSize;
            DeviceName.FontSize = Parameters.FontSizeMedium;
            BatteryLevelLabel.FontSize = Parameters.FontSizeTiny;
            NetworkID.FontSize = Parameters.FontSizeSmall;
            NumberofDevices.FontSize = Parameters.FontSizeSmall;
            FirmwareVersion.FontSize = Parameters.FontSizeTiny;
        }
    }
}
