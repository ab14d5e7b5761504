/*
 * Wraps a characteristic so a caller can attach one handler and switch notifications on and off.
 * The handler is subscribed before notifications start and removed after they stop.
 */
namespace DalroVex.Bluetooth
{
    public class BTCharacteristicInterface
    {
        protected AbstractBTCharacteristic Characteristic { get; set; }
        /// <summary>
        /// This is read on each Start and Stop call, so replace it only while notifications are
        /// off, or the old handler stays subscribed.
        /// </summary>
        public AbstractBTCharacteristic.NotificationDelegate NotificationHandler { get; set; } = (sender, notification) => { };

        public BTCharacteristicInterface(AbstractBTCharacteristic characteristic)
        {

            Characteristic = characteristic;
        }


        public void StartNotification()
        {
            Characteristic.Notification += NotificationHandler;
            Characteristic.StartNotification();
        }
        public void StopNotification()
        {
            Characteristic.StopNotification();
            Characteristic.Notification -= NotificationHandler;
        }
    }
}
