/*
 * Carries one notification's bytes, its creation time and an error text that defaults to empty.
 */
using System;
using System.IO;

namespace DalroVex.Bluetooth
{
    public class BTNotification : EventArgs
    {
        public byte[] Bytes { get; protected set; }
        public DateTimeOffset Timestamp { get; set; } = DateTimeOffset.Now;
        public string Error { get; set; } = "";

        public BTNotification(byte[] bytes)
        {
            Bytes = bytes;
        }
        /// <summary>
        /// Throws on null; otherwise each call returns a fresh reader starting at the first byte.
        /// </summary>
        public static BinaryReader GetReader(byte[] bytes)
        {
            if (bytes == null)
                throw new Exception("Bluetooth Notification has null byte[]");

            return new BinaryReader(new MemoryStream(bytes));
        }
    }
}
