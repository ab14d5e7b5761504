using System;
using System.Linq;
using System.Threading.Tasks;
using System.IO;
using System.Diagnostics;
using System.Collections.Generic;
using Xamarin.Forms.Internals;
using System.Threading.Channels;
using DalroVex.Bluetooth;


namespace Quavatia.Models
{
    /// <summary>
    /// Contains the BLE interaction logic concerning the synchronized, burst-type measurement operations.
    /// </summary>
    class BurstMeasurementClient : Devices.BLEClients.TransferClient
    {
        // Commands.
        public static byte[] INIT_STRAIN_ACQUISITION = new byte[1] { 1 };
        /// <summary>
        /// Each command is written as its byte followed by one argument byte: the duration in
        /// seconds for acquisition, or the sensor index for transfer.
        /// </summary>
        public static byte[] INIT_TRANSFER = new byte[1] { 3 };

        /// <summary>
        /// The measurement type handled by the burst acquisition.
        /// </summary>
        private MeasurementType MeasurementType = MeasurementType.Strain;


        /// <summary>
        /// Gets the collection of sensors to be used for synchronization.
        /// </summary>
        public Func<IEnumerable<SensorModelBase>> GetSensors { get; set; }

        /// <summary>
        /// Gets the sensors to be used for the synchronization procedure.
        /// </summary>
        private IEnumerable<SensorModelBase> Sensors;

        /// <summary>
        /// Gets the sensors that are capable of synchronization.
        /// </summary>
        private List<SensorModelBase> ConnectedAndEnabledSensors;

        /// <summary>
        /// Gets the burst length reported by each sensor, indexed by its position in the sensor collection.
        /// </summary>
        private uint[] BurstLengths;

        /// <summary>
        /// Gets the maximum number of measured points across all burst sensors.
        /// </summary>
        private uint MaxNumberOfPoints { get { return BurstLengths.Max() / 4; } }

        /// <summary>
        /// Will store the received data points from the sensors.
        /// </summary>
        private List<DataPoint[]> StoredBursts;


        /// <summary>
        /// Gets/sets the action to be invoked when the step of synchronizing sensors has been reached. <see cref="ClientBase"/> class notes and <see cref="Devices.BLEClients.ClientDefinitions.TransferClientControl.ConnectToSensorsAndSynchronize(Acquisition.AcquisitionMode)"/> for usage examples.
        /// </summary>
        public Func<Task<bool>> SynchronizeSensors { get; set; }

        /// <summary>
        /// Gets/sets the action to be invoked when the step of synchronizing sensors has been successful, and it is time to write commands to the associated characteristics.
        /// </summary>
        public Func<Task<bool>> StopSync { get; set; }

        /// <summary>
        /// Async task to read required information and instructions from appropriate characteristics to perform a burst acquisition of data.
        /// </summary>
        /// <param name="type">
        /// The measurement type to be acquired.
        /// </param>
        /// <param name="seconds">
        /// The duration of the acquisition in seconds.
        /// </param>
        /// <returns>
        /// True if the burst measurement was successful.
        /// </returns>
        public async Task<bool> BurstAcquisition(MeasurementType type, int seconds)
        {
            // Kept for PopulateModel, which selects each sensor's measurement of this type.
            MeasurementType = type;

            // The whole sync and length-report phase gets five times the acquisition length, so 10
            // s allows 50 000 ms. Seconds must fit in a byte (0 to 255), because Convert.ToByte
            // throws OverflowException otherwise.
            using (var cancellation = new System.Threading.CancellationTokenSource(seconds * 5 * 1000))
            {
                // Tries to wait for each sensor to be synced.
                while (!cancellation.Token.IsCancellationRequested && !(await SynchronizeSensors?.Invoke()))
                {
                }

                // A timeout during synchronization returns false before any command is written.
                if (cancellation.Token.IsCancellationRequested)
                    return false;

                // If the sensors reach a state in which they are sync'ed...
                if (await StopSync?.Invoke())
                {
                    // Read buffer to empty input channels.
                    while (InfoDataChannel.Reader.Count > 0)
                        await InfoDataChannel.Reader.ReadAsync(cancellation.Token);

                    // Try to write to the burst acquisition characteristic to init the calibration/acquisition procedure on the QE2008 side via the enhanced control client service actions.
                    if (await WriteCharacteristic?.WriteValueAsync(Concat(INIT_STRAIN_ACQUISITION, new byte[1] { Convert.ToByte(seconds) })))
                    {
                        // Obtain the sensors...
                        Sensors = GetSensors?.Invoke();

                        // This is a (seemingly redundant, but used to ensure sensor read order) step to ensure the given sensors are initially ready to receive data.
                        ConnectedAndEnabledSensors = Sensors.Where((s) => s.IsReady).ToList();

                        // When no sensor is ready, false is returned even though the acquisition
                        // command has already been sent.
                        if (ConnectedAndEnabledSensors.Count == 0)
                            return false;

                        // Finds the sensors with an enabled status.
                        var sensors = Sensors.Where(s => s.Status != global::Quavatia.Models.SensorStatus.Disconnected).ToList();
                        // Indexed by position in the whole sensor collection, disconnected sensors
                        // included, because byte 0 of each report is taken as that position.
                        BurstLengths = new UInt32[Sensors.Count()];
                        // Counts reports from sensors that are not disconnected. A repeated report
                        // from the same sensor counts again.
                        int counter = 0;

                        // Assumes it will be able to receive the global burst length from all sensors that are active.
                        while (counter != sensors.Count)
                        {
                            // A notification of the wrong length, a type byte other than 2, or the
                            // timeout ends the wait, and the method then returns false. The stored
                            // length is offsets 6 to 9 read as a UInt32 plus one, so a report of
                            // 399 gives 400.
                            try
                            {
                                // Wait for a burst length report to come in.
                                var infoBytes = (await InfoDataChannel.Reader.ReadAsync(cancellation.Token))?.Bytes;

                                // If data can be read...
                                if (infoBytes != null && infoBytes.Length == DataInfo.NotificationLength)
                                {
                                    // Specifically, we need to read bytes 7-10 to determine the total burst length.
                                    if (infoBytes[1] == 2)
                                    {
                                        // Assuming the burst length from the sensors is more or less global, the first will do.
                                        BurstLengths[infoBytes[0]] = BitConverter.ToUInt32(infoBytes.Skip(6).Take(4).ToArray(), 0) + 1;

                                        // The length is stored for any reported index. An index
                                        // beyond the collection throws IndexOutOfRangeException,
                                        // which is not caught here.
                                        if (sensors.Contains(Sensors.ElementAt(infoBytes[0])))
                                            ++counter;
                                    }
                                    else break;
                                }
                                else break;
                            }
                            catch (OperationCanceledException)
                            {
                                break;
                            }
                        }

                        if (counter == sensors.Count)
                            return true;
                        else
                            return false;
                    }
                    else return false;
                }
                else return false;
            }
        }

        /// <summary>
        /// Reads the aggregated measurements from the associated sensors, and sets the result status accordingly.
        /// </summary>
        /// <param name="status">Contains the processing status of the overall procedure.</param>
        /// <returns>Waiting task to monitor event completion.</returns>
        public async Task<bool> ReadBurstMeasurements(ViewModels.SystemSpecific.QE.QE2008.BurstStatus status)
        {
            Stopwatch stopwatch = Stopwatch.StartNew();
            // Becomes true once at least one info/stream pair has been received.
            bool readOK = false;

            // Read buffer to empty input channels.
            while (InfoDataChannel.Reader.Count > 0)
                await InfoDataChannel.Reader.ReadAsync();

            // Both channels are drained so that stale notifications are not paired with this
            // transfer.
            while (StreamChannel.Reader.Count > 0)
                await StreamChannel.Reader.ReadAsync();

            if (await SetCommunicationModeFast())
            {
                // Holds one entry per sensor in collection order, null where nothing was read, so
                // a DataInfo's SensorIndex addresses it directly.
                StoredBursts = new List<DataPoint[]>(Sensors.Count());

                // Info and stream notifications are kept in pairs at the same position and decoded
                // only after every sensor has been transferred.
                List<DataInfo> receivedDataInfos = new List<DataInfo>();
                List<byte[]> receivedByteStreams = new List<byte[]>();

                foreach (SensorModelBase sensor in Sensors)
                {
                    // Sensors that were not ready when the acquisition started get a null burst.
                    if (!ConnectedAndEnabledSensors.Contains(sensor))
                    {
                        StoredBursts.Add(null);
                        continue;
                    }

                    // This is the position in the full collection, matching the BurstLengths index
                    // and the byte sent with INIT_TRANSFER.
                    var sensorIndex = Sensors.IndexOf(sensor);

                    // Update the progress status overall progress, not individual sensor progress.
                    status.Update(ViewModels.SystemSpecific.QE.QE2008.BurstStatus.BurstProcessStatus.Retrieving, ConnectedAndEnabledSensors.IndexOf(sensor) + 1, ConnectedAndEnabledSensors.Count);

                    // Write the byte to signal retrieval from a specific sensor.
                    // Data will be written on a different characteristic in data notifications.
                    if (await WriteCharacteristic?.WriteValueAsync(Concat(INIT_TRANSFER, new byte[1] { (byte)sensorIndex })))
                    {
                        // Will indicate when all burst data from a particular sensor has been read.
                        var endOfMeasurements = false;
                        
                        // This will represent the total number of bytes recevied for the sensor.
                        // The QE2008 will continuously stream notifications back if n == the total burst length.
                        var receivedBytesCount = 0;

                        // Pre-initialized to the exact number of bytes that will be accumulated.
                        StoredBursts.Add(new DataPoint[BurstLengths[sensorIndex] / 4]);

                        // Each pass reads one info notification, then one stream notification, and
                        // treats them as a pair. The transfer ends when half the received byte
                        // count equals the burst length, so a length of 400 needs 800 bytes. The
                        // test is equality, so the count must hit that value exactly.
                        while (!endOfMeasurements)
                        {
                            DataInfo dataInfo = new DataInfo((await InfoDataChannel.Reader.ReadAsync()).Bytes);
                            receivedDataInfos.Add(dataInfo);

                            byte[] stream = (await StreamChannel.Reader.ReadAsync()).Bytes;
                            receivedByteStreams.Add(stream);
                            receivedBytesCount += stream.Length;

                            endOfMeasurements = receivedBytesCount / 2 == BurstLengths[sensorIndex];

                            readOK = true;
                        }
                    }
                    else StoredBursts.Add(null);
                }

                // Data points will be stored in arrays, and thus indexed explictly, where array index represents the nth burst measurement.
                System.Threading.Tasks.Parallel.For(0, receivedDataInfos.Count(), index =>
                {
                    // Each info is decoded together with the stream received at the same position.
                    StoreMeasurements(receivedDataInfos.ElementAt(index), receivedByteStreams.ElementAt(index));
                });

                await SetCommunicationModeSlow();
            }

            return readOK;
        }

        /// <summary>
        /// This method assumes that the values contain/require only UInt32s with no indication of whether they are one or the other.
        /// </summary>
        /// <param name="info">Information associating the bytes of interest to a sensor and data type.</param>
        /// <param name="bytes">The bytes received to be interpreted.</param>
        private bool StoreMeasurements(DataInfo info, byte[] bytes)
        {
            var readOK = false;
            // StoredBursts holds one entry per sensor, so SensorIndex selects that sensor's array.
            var dps = StoredBursts.ElementAt(info.SensorIndex);

            if (dps == null)
                return false;
            
            using (BinaryReader reader = BTNotification.GetReader(bytes))
            {
                // Values are 4 bytes each and the range is inclusive, so StartIndex 0 and EndIndex
                // 76 fill points 0 to 19.
                for (uint i = info.StartIndex / 4; i <= (info.EndIndex / 4); i++)
                {
                    try
                    {
                        dps[(int)i].SensorIndex = info.SensorIndex;

                        // Type 0 fills timestamps and type 1 fills values. Any other type only
                        // sets SensorIndex and reads nothing.
                        switch (info.SelectedType)
                        {
                            case 0:
                                dps[(int)i].Timestamp = reader.ReadUInt32();
                                readOK = true;
                                break;
                            case 1:
                                dps[(int)i].Value = reader.ReadSingle();
                                readOK = true;
                                break;
                        }
                    }
                    catch (EndOfStreamException)
                    {
                        // A stream shorter than the range stops at the last complete value.
                        break;
                    }
                }
            }
            return readOK;
        }

        /// <summary>
        /// Eventhandler to handle measurements that can be presented in the UI context.
        /// </summary>
        public event EventHandler<Devices.BLEClients.MeasurementArgs> HandledMeasurements;


        ///MeasurementModel(s) Timestamp: gets then sets itself to the greatest timestamp value which is also the least upper bound of the minimum upper bound.
        ///Burst collections are sorted smallest to greatest getting the least upper bound of the minimum upper bound.
        /// <summary>
        /// Performs the more complex operation of extracting values from the appropriate data objects stored in the instance and sending these back to the objects of the managed AcquisitionModel to which they belong (in terms of measurement type).
        /// </summary>
        public void PopulateModel(double? referenceTime)
        {
            Stopwatch stopWatch = Stopwatch.StartNew();

            // First, we preprocess the data to get the bursts themselves truncated in a unique way.
            var processedBursts = GetTruncatedBursts(StoredBursts);

            // There will at least be two burst measurement sensors, but what we have to do is minimize the time so that the earlier measurements are more complete.
            double? relativeTime = processedBursts.Where(burst => burst != null && burst.Length > 0).Select(dpa => dpa[0].Timestamp).Min() - referenceTime;

            int numberOfSensors = Sensors.Count();

            // Will store the measurement model reference for each given sensor, which can be used for updates...  provided it is ready/connected.
            var measurementModels = Sensors.Select(s => s.IsReady ? s.Measurements.FirstOrDefault(meas => meas.Type == MeasurementType) : null);
            
            // Every model starts the replay at NaN.
            measurementModels.Where(meas => meas != null).ForEach((meas) => meas.Ticks = Double.NaN);
            // Throws InvalidOperationException when no ready sensor has a measurement of this
            // type.
            var defaultMeasValue = (measurementModels.FirstOrDefault(meas => meas != null)?.Ticks).Value;

            // Null bursts are left out, so a queue's position need not equal its sensor index.
            // Results are mapped back through each point's own SensorIndex.
            List<Queue<DataPoint>> dataPointQueues = processedBursts.Where(burst => burst != null).Select(burst => new Queue<DataPoint>(burst)).ToList();

            // The stored data is released once it is copied into the queues, so each burst can be
            // replayed only once.
            StoredBursts.Clear();
            StoredBursts.TrimExcess();
            processedBursts.Clear();
            processedBursts.TrimExcess();

            // An empty queue contributes a default point. Min ignores null timestamps, so the
            // first window starts at the earliest head.
            DataPoint[] topDataPoints = dataPointQueues.Select((burst) => { return burst.Count > 0 ? burst.Peek() : (DataPoint)default; }).ToArray();
            UInt32? minUpperTimestamp = topDataPoints.Min((dp) => dp.Timestamp);

            bool measurementsHandled = false;

            // Now, using this algorithm, we can conserve the order of the measurements (neither dropping/adding the effective number), but staggering them temporally, and averaging them where it makes sense.
            while (dataPointQueues.Any((queue) => queue.Count > 0))
            {
                UInt32? upperBound = minUpperTimestamp;

                // Defines the offset such that values with a time occuring between the minUpperTimestamp and the lowerBound are averaged to form the data point.
                UInt32 offsetModifier = 1000;
                // Each pass covers [upperBound, upperBound + 1000). Starting at 5000, the windows
                // are 5000 to 6000, then 6000 to 7000. Windows without points still advance,
                // update timestamps and may raise the event.
                UInt32? lowerBound = upperBound + offsetModifier;
                
                // Will store the aggregated data points at each sensor index to be given to the appropriate model afterwards.
                DataPoint[] aggregatedDataPoints = new DataPoint[dataPointQueues.Count];

                for (int i = 0; i < dataPointQueues.Count; i++)
                {
                    // If there are no data points to check, simply skip.
                    if (dataPointQueues[i].Count <= 0)
                        continue;

                    var topDataPoint = dataPointQueues[i].Peek();
                    List<DataPoint> dataPoints = new List<DataPoint>();

                    // Now, there should always be at least one.
                    // Collect the values between the min time and the offset.
                    do
                    {
                        // Queues are sorted ascending, so the first point outside the window ends
                        // collection for this sensor.
                        if (upperBound <= topDataPoint.Timestamp && topDataPoint.Timestamp < lowerBound)
                        {
                            dataPoints.Add(dataPointQueues[i].Dequeue());
                            // An emptied queue yields default(DataPoint), and the loop condition
                            // relies on its Timestamp being null.
                            topDataPoint = dataPointQueues[i].Count > 0 ? dataPointQueues[i].Peek() : default(DataPoint);
                        }
                        else break;
                    }
                    while (topDataPoint.Timestamp != null);

                    // Handles the case where we actually have to group measurements together before adding to the model, by simply taking the average.
                    DataPoint aggregatedDataPoint = default;

                    // Several points in one window are averaged into the first one, which keeps
                    // its timestamp and sensor index. For example, values 2 and 4 give 3.
                    if (dataPoints.Count > 0)
                    {
                        aggregatedDataPoint = dataPoints[0];

                        // Handle a single data point that is the only value in it.
                        if (dataPoints.Count > 1)
                            aggregatedDataPoint.Value = dataPoints.Average((s) => s.Value);
                    }

                    // A queue with no point in this window leaves a default entry, which the null
                    // Value check below skips.
                    aggregatedDataPoints[i] = aggregatedDataPoint;
                }

                // Scale all timestamps the so that timestamp t -> Float(t - relativeFirstMeasurement), or reset if there are no data points for the relevant sensors/types.
                var timestamp = (float?)(upperBound - relativeTime.GetValueOrDefault());
                // All ready models share one timestamp: the window start minus relativeTime, which
                // is the earliest burst start less referenceTime. A window at 5000 with earliest
                // start 4000 and reference 1000 gives 2000. A null referenceTime leaves the raw
                // timestamp.
                measurementModels.Where(meas => meas != null).ForEach((meas) => meas.Timestamp = timestamp);

                foreach (var dataPoint in aggregatedDataPoints)
                {
                    // This might not necessarily happen - the sequence can be such that a calibrated sensor may end up being moved into the 'left-behind' sensors, with a calibration constant of 1, and appear as a data point with a default value(0, or possibly the latest value under some assumptions).
                    if (dataPoint.Value != null)
                    {
                        // measurementModels has one entry per sensor, so the point's SensorIndex
                        // selects its model.
                        var measurementModel = measurementModels.ElementAt(dataPoint.SensorIndex);
                        measurementModel.Ticks = (double)dataPoint.Value;
                    }
                }

                // Once measurements have been handled around the same time point, the handler is informed so that the UI can be updated.
                if (measurementsHandled || !measurementModels.Any((meas) => meas != null && meas.Ticks == defaultMeasValue))
                {
                    // Once raised, the event fires for every later window as well.
                    measurementsHandled = true;
                    HandledMeasurements?.Invoke(this, new Devices.BLEClients.MeasurementArgs(MeasurementType));
                }

                minUpperTimestamp = lowerBound;
            }

            stopWatch.Stop();
        }

        // This function partitions the data by truncating timestamps that are <= the max of the min of all displaced burst data, to then <= the min of all truncated burst ordered sets.
        /// <summary>
        /// Truncate lists, i.e. remove null, and sort, so that the lists have the shorted balanced out.
        /// </summary>
        /// <param name="storedBursts">Stored burst data points from a device.</param>
        private List<DataPoint[]> GetTruncatedBursts(List<DataPoint[]> storedBursts)
        {
            // Bursts are sorted by timestamp, and null or empty ones become null.
            List<DataPoint[]> data = storedBursts.Select((DataPoint[] sb) => sb == null || sb.Count() <= 0 ? null : sb.OrderBy((dp) => dp.Timestamp).ToArray()).ToList();
            // Max is the latest first timestamp and Min is the earliest last one, which is the
            // span covered by every burst. Bursts over 100 to 900 and 300 to 1200 give 300 to 900.
            // If every burst is null, .Value throws InvalidOperationException.
            var sharedTime = (Max: (float)data.Where((burst) => burst != null).Select((dpa) => dpa[0].Timestamp).Max().Value, Min: (float)data.Where((burst) => burst != null).Select(dpa => dpa[dpa.Length - 1].Timestamp).Min().Value);

            List<DataPoint[]> truncatedData = new List<DataPoint[]>(storedBursts.Count);

            for (int i = 0; i < data.Count; i++)
            {
                // Points before the span are skipped, and taking stops at the first point after
                // it, with both bounds inclusive. If the bursts do not overlap, each one becomes
                // empty.
                if (data[i] != null)
                    truncatedData.Add(data[i].SkipWhile((dp) => (float?)dp.Timestamp < sharedTime.Max).TakeWhile((dp) => (float?)dp.Timestamp <= sharedTime.Min).ToArray());
                else truncatedData.Add(null);
            }

            return truncatedData;
        }

        /// <summary>
        /// Combine two arrays into one.
        /// </summary>
        /// <param name="firstArray">First array.</param>
        /// <param name="secondArray">Second array.</param>
        private byte[] Concat(byte[] firstArray, byte[] secondArray)
        {
            // Array.Resize copies into a new array when the length changes, so the static command
            // arrays are left unchanged. An empty second array would return the first array
            // itself.
            byte[] result = firstArray;
            Array.Resize(ref result, firstArray.Length + secondArray.Length);
            System.Buffer.BlockCopy(secondArray, 0, result, firstArray.Length, secondArray.Length);
            return result;
        }
    }
}
