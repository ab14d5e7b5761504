using System.Threading.Tasks;

namespace DalroVex.Bluetooth
{
    /// <summary>
    /// Notification is raised with this characteristic as sender. The Task&lt;bool&gt; results
    /// report whether the operation succeeded.
    /// </summary>
    public abstract class AbstractBTCharacteristic
    {
        public event NotificationDelegate Notification;
        protected virtual void OnNotification(BTNotification notification)
        {
            Notification?.Invoke(this, notification);
        }
        public delegate void NotificationDelegate(object sender, BTNotification notification);

        /// <summary>
        /// Notifications reach subscribers only through OnNotification, which subclasses call.
        /// </summary>
        public abstract Task<bool> StartNotification();

        /// <summary>
        /// StartNotification should work in most cases that need it, but some hardware wants you to request Indication instead.
        /// </summary>
        /// <returns></returns>
        public abstract Task<bool> StartNotificationIndicate();
        public abstract Task<bool> StopNotification();
        public abstract Task<bool> WriteValueAsync(byte[] bytes);
        public abstract Task<bool> WriteValueAsyncWithoutResponse(byte[] bytes);
        public abstract Task<byte[]> ReadValueAsync();
    }
}
