/*
 * Byte codes and enums for the device firmware update protocol: operation opcodes, result and
 * extended error codes, object and firmware types, plus app-level result, progress and status
 * enums with user-facing status messages. The byte constants at the top alias enum members so a
 * plain byte is available where a cast would otherwise be needed. Enums with explicit values
 * mirror bytes exchanged with the device, so those values must not be renumbered; the enums
 * without explicit values are only used inside the app.
 */
using System.Collections.Generic;

namespace Quavatia.Util
{
    public static class DFUConstants
    {
        /// <summary>
        /// Unlike the constants below it, this is static readonly rather than const, so it can't
        /// serve as a switch case label or attribute argument.
        /// </summary>
        public static readonly byte EnterBootloader = 0x01;   // buttonless DFU: enter the bootloader
        /// <summary>
        /// Defined from the enum members, so each constant always matches its Operations or Results
        /// value.
        /// </summary>
        public const byte SelectObject = (byte)Operations.ObjectSelect;
        public const byte CreateObject = (byte)Operations.ObjectCreate;
        public const byte GetChecksum = (byte)Operations.CRCGet;
        public const byte Execute = (byte)Operations.ObjectExecute;
        public const byte ACKSuccess = (byte)Results.Success;

        public enum DeviceSelector : int
        {
            DFU,
            QE
        }


        public enum ObjectType : byte
        {
            Invalid = 0x00,
            Command = 0x01,
            Data = 0x02
        }

        /// <summary>
        /// Values are the operation bytes themselves; numbering is not contiguous (no 0x05), so
        /// members can't be derived by counting.
        /// </summary>
        public enum Operations : byte
        {
            ProtocolVersion = 0x00,
            ObjectCreate = 0x01,
            ReceiptNotifSet = 0x02,
            CRCGet = 0x03,
            ObjectExecute = 0x04,
            ObjectSelect = 0x06,
            MTUGet = 0x07,
            ObjectWrite = 0x08,
            Ping = 0x09,
            HardwareVersion = 0x0A,
            FirmwareVersion = 0x0B,
            Abort = 0x0C,
            Response = 0x60,
            Invalid = 0xFF
        }

        /// <summary>
        /// ACKSuccess above equals Success (0x01).
        /// </summary>
        public enum Results : byte
        {
            Invalid = 0x00,
            Success = 0x01,
            OpCodeNotSupported = 0x02,
            InvalidParameter = 0x03,
            InsufficientResources = 0x04,
            InvalidObject = 0x05,
            UnsupportedType = 0x07,
            OperationNotPermitted = 0x08,
            OperationFailed = 0x0A,
            ExtendedError = 0x0B
        }


        public enum FirmwareType : byte
        {
            Softdevice = 0x00,
            Application = 0x01,
            Bootloader = 0x02,
            Unknown = 0xFF
        }

        public enum ExtendedErrorCode : byte
        {
            NoError = 0x00,
            InvalidErrorCode = 0x01,
            WrongCommandFormat = 0x02,
            UnknownCommand = 0x03,
            InitCommandInvalid = 0x04,
            FwVersionFailure = 0x05,
            HwVersionFailure = 0x06,
            SdVersionFailure = 0x07,
            SignatureMissing = 0x08,
            WrongHashType = 0x09,
            HashFailed = 0x0A,
            WrongSignatureType = 0x0B,
            VerificationFailed = 0x0C,
            InsufficientSpace = 0x0D
        }


        /// <summary>
        /// No explicit values: these enums are app-level outcomes and progress steps, not protocol
        /// bytes.
        /// </summary>
        public enum ResultMessage
        {
            TimedOut,
            FailedConnection,
            UpdateFailed,
            Success,
            UptoDate,
            NewFWAvailable
        }
        public enum ProgressMessage
        {
            UpdatingFirmware,
            EnteringDFU,
            ConnectingDFU,
            Transfering,
            Finished
        }
        public enum DFUStatus
        {
            NoWifi,
            NewFWAvailable,
            FWUptoDate,
            UpdateCompleted,
            FailedInProcess,
            EnteringDFU,
            ConnectingDFU,
            TransferingFiles,
            ConnectingToSensor,
            DeviceNotFound
        }

        /// <summary>
        /// Holds one entry for each of the ten DFUStatus members; a new status needs an entry here
        /// or the dictionary indexer throws KeyNotFoundException. The setter allows the whole table
        /// to be replaced.
        /// </summary>
        public static Dictionary<DFUStatus, string> DFUMessages { get; set; } = new Dictionary<DFUStatus, string>
        {
            { DFUStatus.NoWifi, "No internet connection: the firmware can't be checked" },
            { DFUStatus.NewFWAvailable, "New firmware available" },
            { DFUStatus.FWUptoDate, "The firmware is up to date" },
            { DFUStatus.UpdateCompleted, "Firmware update completed" },
            { DFUStatus.FailedInProcess, "The firmware update failed" },
            { DFUStatus.EnteringDFU, "Entering update mode" },
            { DFUStatus.ConnectingDFU, "Connecting in update mode" },
            { DFUStatus.TransferingFiles, "Transferring files" },
            { DFUStatus.ConnectingToSensor, "Connecting to the sensor" },
            { DFUStatus.DeviceNotFound, "Device not found" }
        };


    }
}
