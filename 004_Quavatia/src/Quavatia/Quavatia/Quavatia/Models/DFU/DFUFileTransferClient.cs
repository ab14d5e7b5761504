/*
 * Writes firmware images to a device in bootloader mode over two BLE characteristics. The control
 * point takes select, create, checksum and execute requests and answers through notifications; the
 * packet characteristic takes raw data. InitClient must succeed before TransferToDevice, since it
 * looks up both characteristics and routes control-point replies to the shared Message that every
 * request reuses. For each image the device is asked what it already holds, then the file goes out
 * in chunks of the device's maximum object size, one created, filled, checksummed and executed
 * object per chunk.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Force.Crc32;
using DalroVex;
using DalroVex.Bluetooth;
using Quavatia.Util;
using Quavatia.ViewModels;

namespace Quavatia.Models
{
    public class DFUFileTransferClient
    {
        public static Guid DFU_ServiceUuid { get; set; } = Guid.Parse("0000fe59-0000-1000-8000-00805f9b34fb");
        public static Guid DFUCP_CharacteristicUuid { get; set; } = Guid.Parse("8ec90001-f315-4f60-9fb8-838830daea50");
        public static Guid DFUP_CharacteristicUuid { get; set; } = Guid.Parse("8EC90002-F315-4F60-9FB8-838830DAEA50");

        private AbstractBTCharacteristic CPCharacteristic { get; set; }
        private AbstractBTCharacteristic PkgCharacteristic { get; set; }

        private BLEDeviceBase Device { get; set; }
        public int AmountOfFilesToTransfer { get; set; }
        private ProgressTracker UpdateProgress { get; }
        /// <summary>
        /// Counts non-null images started so far; shown with AmountOfFilesToTransfer in the
        /// progress text, for example 2/3.
        /// </summary>
        private int AmountOfTransferedFiles = 0;

        public DFUFileTransferClient(BLEDeviceBase device, ProgressTracker progressLogger)
        {
            Device = device;
            UpdateProgress = progressLogger;
        }

        private byte[] File { get; set; }
        /// <summary>
        /// Zero while no file is set.
        /// </summary>
        private uint Length => (uint)(File != null ? File.Length : 0);

        /// <summary>
        /// FirmwareType.Unknown is sent as a Command object, every other type as a Data object.
        /// </summary>
        private byte ObjectType => (Type == DFUConstants.FirmwareType.Unknown) ? (byte)DFUConstants.ObjectType.Command : (byte)DFUConstants.ObjectType.Data;

        private int Offset { get; set; }

        private int MaxPayloadSize { get; set; }

        private uint CRC32 { get; set; }

        private DFUConstants.FirmwareType Type { get; set; }

        /// <summary>
        /// One message object for all control-point requests; each reply overwrites its Response,
        /// so requests must not overlap.
        /// </summary>
        private DFUMessage Message = new DFUMessage();

        public async Task<bool> InitClient()
        {
            return await ListenToCharacteristics();
        }

        public async Task StopClient()
        {
            await StopListeningCharacteristics();
        }

        /// <summary>
        /// Returns true at once for a null file. Otherwise it repeats the status check plus
        /// transfer, 200 ms apart, until both succeed, so it only returns true or throws
        /// TaskCanceledException. The counter is bumped once before the loop, so retries don't
        /// change the progress label.
        /// </summary>
        public async Task<bool> TransferToDevice(byte[] file, DFUConstants.FirmwareType type, CancellationToken token)
        {
            if (file == null)
                return true;

            File = file;
            Type = type;
            AmountOfTransferedFiles += 1;

            while ((!await CheckStatus() || !await TransferData()))
            {
                PrintErrorOutput();

                if (token.IsCancellationRequested)
                    throw new System.Threading.Tasks.TaskCanceledException("Transfering Files");

                await Task.Delay(200);
            }
            return true;
        }

        /// <summary>
        /// Waits a second, then selects the current object type. A valid reply carries 12 bytes
        /// read with BitConverter: maximum object size at 0, bytes already received at 4, and their
        /// CRC at 8.
        /// </summary>
        private async Task<bool> CheckStatus()
        {
            await Task.Delay(1000);
            Message.ByteArray = new byte[] { DFUConstants.SelectObject, ObjectType };
            await Message.SendMessageWithResponse(CPCharacteristic);
            if (!Message.Response.Status.Equals(DFUConstants.ACKSuccess) || Message.Response.Data.Length != 3 * 4)
                return false;

            MaxPayloadSize = BitConverter.ToInt32(Message.Response.Data, 0);
            Offset = BitConverter.ToInt32(Message.Response.Data, 4);
            CRC32 = BitConverter.ToUInt32(Message.Response.Data, 8);

            return true;
        }

        private async Task<bool> TransferData()
        {
            // If the device already holds the whole file with a matching CRC, only Execute is
            // needed; any other state, including a partial upload, restarts from offset 0.
            if (Offset == Length && CRC32 == Crc32Algorithm.Compute(File))
            {
                if (!await Execute())
                    return false;

                return true;
            }
            else
            {
                Offset = 0;
                CRC32 = 0x0;
            }

            int totalNumberOfBytesToSend = (int)Length - Offset;
            byte[] fileToSend = new byte[totalNumberOfBytesToSend];

            Buffer.BlockCopy(File, Offset, fileToSend, 0, totalNumberOfBytesToSend);
            // The chunk count rounds up and is at least one, so an empty file still gets one empty
            // object. Example: 10000 bytes with a 4096-byte maximum gives ceil(2.44) = 3 chunks of
            // 4096, 4096 and 1808 bytes, reporting 33, 66 and 100 percent.
            int numberOfIterations = (int)Math.Max(1, Math.Ceiling((double)totalNumberOfBytesToSend / (double)MaxPayloadSize));

            int iterator = 0;
            while (iterator != numberOfIterations)
            {
                // A dropped link ends this attempt with false, and TransferToDevice's loop
                // retries.
                if (Device.Connection.Status != ConnectionStatus.Connected)
                    return false;

                int chunkLength = Math.Min(MaxPayloadSize, (totalNumberOfBytesToSend - (iterator * MaxPayloadSize)));

                if (!await SendCreate(chunkLength))
                    return false;

                Message.ByteArray = new byte[chunkLength];
                Buffer.BlockCopy(fileToSend, iterator * MaxPayloadSize, Message.ByteArray, 0, chunkLength);

                await Message.SendMessageWithoutResponse(PkgCharacteristic);

                // Each chunk is checksummed and executed before the next object is created.
                if (!await CheckCRC() || !await Execute())
                    return false;

                iterator++;

                //Update Progress Bar
                UpdateProgress.Update(ProgressTracker.ProgressStatus.Running, DFUConstants.DFUMessages[DFUConstants.DFUStatus.TransferingFiles] + $" {AmountOfTransferedFiles}/{AmountOfFilesToTransfer}", iterator * 100 / numberOfIterations);
            }
            return true;
        }

        /// <summary>
        /// The create request is six bytes: the opcode, the object type, then the 4-byte size from
        /// BitConverter copied in at index 2 in the machine's byte order.
        /// </summary>
        private async Task<bool> SendCreate(int size)
        {
            byte[] createSize = BitConverter.GetBytes(size);
            Message.ByteArray = new byte[] {
                DFUConstants.CreateObject,
                ObjectType,
                0x00,
                0x00,
                0x00,
                0x00
            };
            Buffer.BlockCopy(createSize, 0, Message.ByteArray, 2, createSize.Length);

            await Message.SendMessageWithResponse(CPCharacteristic);
            if (!Message.Response.Status.Equals(DFUConstants.ACKSuccess))
                return false;

            return true;
        }

        /// <summary>
        /// Expects 8 bytes: the device's received offset and its CRC. That CRC must equal the
        /// CRC-32 of the file's first Offset bytes; the comparison is made only while Offset is
        /// below the file length.
        /// </summary>
        private async Task<bool> CheckCRC()
        {
            Message.ByteArray = new byte[] { DFUConstants.GetChecksum };
            await Message.SendMessageWithResponse(CPCharacteristic);
            if (!Message.Response.Status.Equals(DFUConstants.ACKSuccess) || Message.Response.Data.Length != 2 * 4)
                return false;
            Offset = BitConverter.ToInt32(Message.Response.Data, 0);
            CRC32 = BitConverter.ToUInt32(Message.Response.Data, 4);
            if (Offset < File.Length && !(CRC32 == Crc32Algorithm.Compute(File, 0, Offset)))
                return false;
            return true;
        }

        private async Task<bool> Execute()
        {
            Message.ByteArray = new byte[] { DFUConstants.Execute };
            await Message.SendMessageWithResponse(CPCharacteristic);
            if (!Message.Response.Status.Equals(DFUConstants.ACKSuccess))
                return false;
            return true;
        }

        private void PNotificationHandler(object sender, BTNotification notification)
        {
        }

        /// <summary>
        /// Returns false without subscribing anything when either characteristic is missing, which
        /// makes the caller retry.
        /// </summary>
        private async Task<bool> ListenToCharacteristics()
        {
            CPCharacteristic = Device.GetCharacteristic(DFU_ServiceUuid, DFUCP_CharacteristicUuid);
            PkgCharacteristic = Device.GetCharacteristic(DFU_ServiceUuid, DFUP_CharacteristicUuid);
            if (CPCharacteristic == null || PkgCharacteristic == null)
                return false;

            CPCharacteristic.Notification += Message.OnMessageReceived;
            await CPCharacteristic.StartNotification();

            PkgCharacteristic.Notification += PNotificationHandler;
            await PkgCharacteristic.StartNotification();

            return true;
        }

        /// <summary>
        /// Null checks let this run even when ListenToCharacteristics never found the
        /// characteristics.
        /// </summary>
        private async Task StopListeningCharacteristics()
        {
            if (CPCharacteristic != null)
            {
                CPCharacteristic.Notification -= Message.OnMessageReceived;
                await CPCharacteristic.StopNotification();
            }
            if (PkgCharacteristic != null)
            {
                PkgCharacteristic.Notification -= PNotificationHandler;
                await PkgCharacteristic.StopNotification();
            }
        }

        private void PrintErrorOutput()
        {
            try
            {
                if (Message.Response.Data != null)
                {
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
