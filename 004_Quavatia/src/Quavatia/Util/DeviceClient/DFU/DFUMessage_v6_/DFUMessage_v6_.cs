/*
 * One outgoing firmware-update packet plus the reply parsed from the next notification.
 * SendMessageWithResponse writes ByteArray and waits on a task that OnMessageReceived completes,
 * so OnMessageReceived has to be attached to the characteristic's notifications for that wait to
 * finish.
 */
using System;
using System.Threading.Tasks;
using DalroVex;
using DalroVex.Bluetooth;
using static Quavatia.Util.DFUConstants;

namespace Quavatia.Util
{
    public class DFUMessage
    {
        public byte[] ByteArray { get; set; }
        public struct ResponseStruct
        {
            public byte Creator;
            public byte Status;
            public byte[] Data;
        }
        /// <summary>
        /// A mutable struct field overwritten in place; a notification of two bytes leaves Status
        /// and Data from the previous reply.
        /// </summary>
        public ResponseStruct Response;

        TCS<bool> ResponseTCS;
        TCS<bool> GetFreshResultTCS() => new TCS<bool>("Response", false, 3000);

        public async Task SendMessageWithResponse(AbstractBTCharacteristic characteristic)
        {
            // A fresh TCS is created before the write so a reply arriving right after it completes
            // this send's wait, not an earlier one.
            ResponseTCS = GetFreshResultTCS();
            await characteristic?.WriteValueAsync(ByteArray);
            await ResponseTCS.Task;
        }

        public async Task SendMessageWithoutResponse(AbstractBTCharacteristic characteristic)
        {
            await characteristic?.WriteValueAsyncWithoutResponse(ByteArray);
        }

        /// <summary>
        /// Layout: byte 1 is Creator, byte 2 Status, bytes from 3 on are Data; a 5-byte
        /// notification gives 2 data bytes, and a 3-byte one gives an empty array.
        /// </summary>
        public void OnMessageReceived(object sender, BTNotification notification)
        {
            int byteLength = notification.Bytes.Length;
            Response.Creator = notification.Bytes[1];
            if (byteLength > 2)
            {
                Response.Status = notification.Bytes[2];
                Response.Data = new byte[byteLength - 3];
                Buffer.BlockCopy(notification.Bytes, 3, Response.Data, 0, Response.Data.Length);
            }
            // TrySetResult lets extra notifications arrive without throwing.
            ResponseTCS.TrySetResult(true);
        }

    }
}
