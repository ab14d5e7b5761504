/*
 * Runs a step-by-step calibration check on a bending beam, comparing a target strain sensor
 * against a reference sensor. Process(step) is the state machine: each step sets the prompt,
 * button, colour and animation properties the page binds to, and may register actions in
 * PostUpdateTasks. Update runs on every OnStrainValuesUpdated message, refreshes both shown
 * sensors and then runs those actions, which recolour the reference background and, once a strain
 * condition holds, advance to the next step under Mutex. Steps 3 to 8 close and open the beam
 * three times each, step 9 waits for a stable reading at the check point, and step 10 picks
 * success (11) or failure (13). Updates only arrive after SubscribeToNotifications, and
 * UnsubscribeFromNotifications stops them.
 */
using static Quavatia.CustomControls.BendingBeamAnimation;
using Quavatia.Models;
using Quavatia.Models.Devices;
using Quavatia.Models.Devices.BLEClients;
using Quavatia.Models.Sensors;
using Quavatia.Styles;
using Quavatia.ViewModels.Sensor;
using Quavatia.ViewModels.SystemSpecific.QE.QE2008;
using Quavatia.Views.SystemSpecific.QE.Bending_Beam_Calibration;
using SkiaSharp.Views.Forms;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using FlowDirection = Xamarin.Forms.FlowDirection;

namespace Quavatia.ViewModels.SystemSpecific.QE.Bending_Beam_Calibration
{
    internal class CalibrationCheckProcedureViewModel : ViewModelBase
    {
        #region FIELDS

        /// <summary>
        /// Fixed sensor instances created once in the constructor. The step 1 popup chooses which
        /// target becomes TargetSensor, and BendingBeamReferenceSensor then becomes
        /// ReferenceSensor. Step 12 compares TargetSensor against these fields to pick the report's
        /// model name.
        /// </summary>
        private SensorViewModelBase BendingBeamReferenceSensor;
        private SensorViewModelBase GoldenReferenceSensor;
        private SensorViewModelBase QE1008CTargetSensor;
        private SensorViewModelBase QE1008WTargetSensor;
        private SensorViewModelBase QE2008WTargetSensor;

        /// <summary>
        /// The two sensors the page shows and Update feeds. Each points at one of the fields above
        /// or at a placeholder created at step 0 or on subscribe.
        /// </summary>
        private SensorViewModelBase _ReferenceSensor;
        private SensorViewModelBase _TargetSensor;

        private bool _CanProceed;


        private string _DisplayedMessage;


        /// <summary>
        /// Advanced by incrementing, both in ProcessStepForward and in the condition callbacks.
        /// Process itself reads it only for the step 2 message.
        /// </summary>
        private int _CurrentStep;
        private string _NextButtonLabel;
        private bool _IsNextButtonVisible;
        private bool _IsPrevButtonVisible;

        private Color _ReferenceBackgroundColor;
        private Color _TestSensorBackgroundColor;

        private Direction _AnimationDirection;

        /// <summary>
        /// Serializes the condition callbacks so only one at a time can advance the step. A
        /// callback queued behind another finds its action gone from PostUpdateTasks and does
        /// nothing.
        /// </summary>
        private SemaphoreSlim Mutex = new SemaphoreSlim(1);
        /// <summary>
        /// Actions run after every strain update. Each step clears or refills this list, so
        /// membership here is how a pending callback tells whether its step is still current.
        /// </summary>
        private List<Action> PostUpdateTasks = new List<Action>();

        /// <summary>
        /// Strain, in με, that the reference must exceed while the beam is closed in steps 3, 5 and
        /// 7. It is also the top of the background opacity scale in those steps.
        /// </summary>
        private double SensorConditioningThreshold = 200;
        /// <summary>
        /// Strain value the reference must hold steadily at step 9 before reference and target are
        /// compared.
        /// </summary>
        private double CalibrationCheckPoint = 200;
        /// <summary>
        /// Largest absolute difference between reference and target Ticks that step 10 accepts as a
        /// pass.
        /// </summary>
        private double PassCriteria = 4;
        /// <summary>
        /// Collects reference readings for the stability check at step 9. It is recreated at steps
        /// 3, 9 and 10.
        /// </summary>
        private List<double> ReferenceMeasurementBuffer;
        private List<double> TestMeasurementBuffer;

        #endregion

        #region PUBLIC PROPERTIES

        public SensorViewModelBase ReferenceSensor
        {
            get => this._ReferenceSensor;
            set
            {
                if (value != this._ReferenceSensor)
                {
                    this._ReferenceSensor = value;
                    this.OnPropertyChanged("ReferenceSensor");
                }
            }
        }

        public SensorViewModelBase TargetSensor
        {
            get => this._TargetSensor;
            set
            {
                if (value != this._TargetSensor)
                {
                    this._TargetSensor = value;
                    this.OnPropertyChanged("TargetSensor");
                }
            }
        }

        public bool CanProceed
        {
            get => this._CanProceed;
            set
            {
                if (value != this._CanProceed)
                {
                    this._CanProceed = value;
                    this.OnPropertyChanged("CanProceed");
                }
            }
        }

        /// <summary>
        /// Builds a new list on each read. QE2008WTargetSensor is not in it, so CanProceed and
        /// SubscribeToNotifications handle it separately.
        /// </summary>
        public List<SensorViewModelBase> SensorsList => new List<SensorViewModelBase>
        { BendingBeamReferenceSensor, QE1008CTargetSensor, QE1008WTargetSensor, GoldenReferenceSensor };


        #endregion


        #region EVENTS


        public string DisplayedMessage
        {
            get { return this._DisplayedMessage; }
            set
            {
                if (value != this._DisplayedMessage)
                {
                    this._DisplayedMessage = value;
                    this.OnPropertyChanged("DisplayedMessage");
                }
            }
        }


        public int CurrentStep
        {
            get { return this._CurrentStep; }
            set
            {
                if (value != this._CurrentStep)
                {
                    this._CurrentStep = value;
                    this.OnPropertyChanged("CurrentStep");
                    // The cancel predicate needs CurrentStep > 0, so every step change
                    // re-evaluates whether cancelling is allowed.
                    this.CancelTestCommand?.ChangeCanExecute();
                }
            }
        }


        public string NextButtonLabel
        {
            get => this._NextButtonLabel;
            set
            {
                if (value != this._NextButtonLabel)
                {
                    this._NextButtonLabel = value;
                    this.OnPropertyChanged("NextButtonLabel");
                }
            }
        }


        public bool IsNextButtonVisible
        {
            get => this._IsNextButtonVisible;
            set
            {
                if (value != this._IsNextButtonVisible)
                {
                    this._IsNextButtonVisible = value;
                    this.OnPropertyChanged("IsNextButtonVisible");
                }
            }
        }


        public bool IsPrevButtonVisible
        {
            get => this._IsPrevButtonVisible;
            set
            {
                if (value != this._IsPrevButtonVisible)
                {
                    this._IsPrevButtonVisible = value;
                    this.OnPropertyChanged("IsPrevButtonVisible");
                }
            }
        }

        public Color ReferenceBackgroundColor
        {
            get => this._ReferenceBackgroundColor;
            set
            {
                if (value != this._ReferenceBackgroundColor)
                {
                    this._ReferenceBackgroundColor = value;
                    this.OnPropertyChanged("ReferenceBackgroundColor");
                }
            }
        }


        public Color TestSensorBackgroundColor
        {
            get => this._TestSensorBackgroundColor;
            set
            {
                if (value != this._TestSensorBackgroundColor)
                {
                    this._TestSensorBackgroundColor = value;
                    this.OnPropertyChanged("TestSensorBackgroundColor");
                }
            }
        }


        public Direction AnimationDirection
        {
            get => this._AnimationDirection;
            set
            {
                if (value != this._AnimationDirection)
                {
                    this._AnimationDirection = value;
                    this.OnPropertyChanged("AnimationDirection");
                }
            }
        }


        /// <summary>
        /// Next button: increments CurrentStep and runs the step for the new value.
        /// </summary>
        public Command ProcessStepForward { get; }

        public Command CancelTestCommand { get; }

        /// <summary>
        /// Handed on to the step 1 configuration popup, together with CancelMapWirelessSensor.
        /// </summary>
        public Func<SensorModelBase, Task<bool>> MapWirelessSensor { get; set; }

        public Action CancelMapWirelessSensor { get; set; }


        /// <summary>
        /// Builds a new delegate on each access. ResetBBSensors is invoked without a null check, so
        /// it must be assigned before step 3 or 9 runs. The QE2008W reset runs only once a client
        /// has been set.
        /// </summary>
        private Action ResetAll => new Action(() =>
        {
            this.ResetBBSensors();
            this.ResetQE2008WSensor?.Invoke();
        });

        public Action ResetBBSensors { get; set; }

        private Action ResetQE2008WSensor { get; set; }

        private QEStandAloneClient _QE2008WClient;

        public QEStandAloneClient QE2008WClient
        {
            get => this._QE2008WClient;
            set
            {
                if (value != this._QE2008WClient)
                {
                    this._QE2008WClient = value;
                    // From here on, ResetAll also resets through this client's ResetAction.
                    this.ResetQE2008WSensor = this.QE2008WClient.ResetAction;
                    this.OnPropertyChanged("QE2008WClient");
                }
            }
        }


        #endregion

        #region Constructor

        /// <summary>
        /// Creates the candidate sensors and the placeholders, shows step 0 and builds the two
        /// commands. Process(0) is not awaited, but the step 0 branch contains no await, so it
        /// completes before the constructor continues.
        /// </summary>
        public CalibrationCheckProcedureViewModel()
        {

            this.BendingBeamReferenceSensor = new SensorViewModelBase(new SensorModelBase
            {
                Measurements =
                {
                    new MeasurementModel{ Type = MeasurementType.Strain },
                }
            })
            {
                Label = "Reference",
            };

            this.GoldenReferenceSensor = new SensorViewModelBase(new SensorModelBase
            {
                Measurements =
                {
                    new MeasurementModel{ Type = MeasurementType.Strain },
                }
            })
            {
                Label = "Reference",
            };

            this.QE1008CTargetSensor = new SensorViewModelBase(new SensorModelBase
            {
                Measurements =
                {
                    new MeasurementModel{ Type = MeasurementType.Strain },
                }
            })
            {
                Label = "Sensor",
            };
            this.QE1008WTargetSensor = new SensorViewModelBase(new SensorModelBase
            {
                Measurements =
                {
                    new MeasurementModel{ Type = MeasurementType.Strain },
                }
            })
            {
                Label = "Sensor",
            };

            this.QE2008WTargetSensor = new QE2008SensorViewModel(new QE2008Sensor
            {
                Measurements =
                {
                    new MeasurementModel{ Type = MeasurementType.Strain },
                }
            })
            {
                Label = "Sensor",
            };

            this.CurrentStep = 0;
            this.NextButtonLabel = "START";
            this.IsNextButtonVisible = true;
            this.IsPrevButtonVisible = false;
            this.ReferenceBackgroundColor = Color.Transparent;
            this.TestSensorBackgroundColor = Color.Transparent;
            this.AnimationDirection = Direction.None;

            // Placeholders shown until step 1 selects real sensors. They are not in SensorsList,
            // so CanProceed does not depend on their status.
            this.ReferenceSensor = new SensorViewModelBase(new SensorModelBase
            {
                Measurements =
                {
                    new MeasurementModel{ Type = MeasurementType.Strain },
                }
            })
            {
                Label = "Reference",
            };

            this.TargetSensor = new SensorViewModelBase(new SensorModelBase
            {
                Measurements =
                {
                    new MeasurementModel{ Type = MeasurementType.Strain },
                }
            })
            {
                Label = "Sensor",
            };

            // Adds this filter only to the bending beam reference's strain measurement; no filter
            // is added to the other sensors here.
            this.BendingBeamReferenceSensor.GetMeasurement[MeasurementType.Strain].Measurement.Filters.Add(
                new MapBendingBeamFilter());

            this.Process(this.CurrentStep);


            this.ProcessStepForward = new Command(async () =>
            {
                // ++ reads and writes the property, so the setter notifies and refreshes
                // CancelTestCommand before Process sees the new value.
                await this.Process(++this.CurrentStep);
            });

            this.CancelTestCommand = new Command(async () =>
            {
                // Clearing first means any condition callback still waiting on Mutex fails its
                // Contains check, so it cannot move the procedure forward after the cancel.
                this.PostUpdateTasks.Clear();
                if (this.QE2008WClient != null)
                    await this.QE2008WClient?.StopAsync();
                this.CurrentStep = 0;
                await this.Process(0);
            }, () => this.CurrentStep > 0);
        }

        #endregion

        #region Procedure

        /// <summary>
        /// Applies one step of the procedure. Several steps reuse others: 4, 6 and 8 start from
        /// step 2, and 5 and 7 are step 3 again. Some steps set CurrentStep themselves (10
        /// increments it, 12 resets to 0, 13 sets -1, 14 sets 8), so that the next Next press lands
        /// on the intended step.
        /// </summary>
        public async Task Process(int step)
        {
            switch (step)
            {
                case 0:
                    // Fresh placeholders replace an earlier run's chosen sensors, so Update no
                    // longer feeds those.
                    this.ReferenceSensor = new SensorViewModelBase(new SensorModelBase
                    {
                        Measurements =
                        {
                            new MeasurementModel{ Type = MeasurementType.Strain },
                        }
                    })
                    {
                        Label = "Reference",
                    };

                    this.TargetSensor = new SensorViewModelBase(new SensorModelBase
                    {
                        Measurements =
                        {
                            new MeasurementModel{ Type = MeasurementType.Strain },
                        }
                    })
                    {
                        Label = "Sensor",
                    };
                    this.DisplayedMessage = "Press start to launch the sensor check";
                    this.TestSensorBackgroundColor = Color.Transparent;
                    this.ReferenceBackgroundColor = Color.Transparent;
                    this.NextButtonLabel = "START";
                    this.IsNextButtonVisible = true;
                    this.IsPrevButtonVisible = false;
                    this.AnimationDirection = Direction.None;
                    break;

                case 1:
                    this.NextButtonLabel = "Next";
                    this.DisplayedMessage = "Press Next to continue";
                    // Stays false until the next Update recomputes it from the chosen sensors'
                    // status.
                    this.CanProceed = false;

                    // Choosing a target in the popup also switches the reference to the bending
                    // beam reference. SetQE2008Client goes through the QE2008WClient setter, which
                    // rebinds the reset action; a client that is not a QEStandAloneClient becomes
                    // null through the as cast.
                    App.AppModel.SetPagePopupContentAction(
                        view: new CalibrationProcedureConfigurationPopupContent()
                        {
                            BindingContext = new CalibrationProcedureConfigViewModel(
                                this.QE1008CTargetSensor, this.QE1008WTargetSensor, this.QE2008WTargetSensor)
                            {
                                IsVisible = true,
                                SetTargetSensor = (sensor) =>
                                {
                                    this.TargetSensor = sensor;
                                    this.ReferenceSensor = this.BendingBeamReferenceSensor;
                                },
                                MapQE1008WirelessSensor = this.MapWirelessSensor,
                                CancelMapWirelessSensor = this.CancelMapWirelessSensor,
                                SetQE2008Client = (qe2008Client) => this.QE2008WClient = qe2008Client as QEStandAloneClient,
                            }
                        });
                    break;

                case 2:
                    this.NextButtonLabel = "Next";
                    // The trailing instruction appears only when this runs as step 2 or step 8.
                    // When steps 4 and 6 reuse this case, opening the beam is detected
                    // automatically instead.
                    this.DisplayedMessage = "Open the beam completely" + 
                        (this.CurrentStep == 2 || this.CurrentStep == 8 ? 
                        " and then press Next" : "");
                    this.AnimationDirection = Direction.Up;
                    this.IsNextButtonVisible = true;
                    this.IsPrevButtonVisible = false;
                    this.ReferenceBackgroundColor = Color.Transparent;
                    // Removes the previous step's condition action, so any of its callbacks still
                    // queued on Mutex will not advance a second time.
                    this.PostUpdateTasks.Clear();
                    break;

                case 3:
                    this.PostUpdateTasks.Clear();

                    // Checks are cleared before the reset, and none are registered during the
                    // one-second delay, so readings taken in that time advance nothing.
                    this.ResetAll();
                    await Task.Delay(1000);

                    this.DisplayedMessage = $"Close the beam until the Reference sensor goes above {SensorConditioningThreshold} με";
                    this.AnimationDirection = Direction.Down;
                    this.IsNextButtonVisible = false;
                    this.IsPrevButtonVisible = true;

                    ReferenceMeasurementBuffer = new List<double>();
                    // Declared before it is assigned so the callback can refer to its own delegate
                    // and check that it is still registered.
                    Action checkConditionAction = null;
                    // Uses the overload without a buffer, so it passes as soon as a single reading
                    // exceeds 200 με. Every further update above that level calls onPassed again,
                    // which is why the callback takes Mutex and checks membership.
                    checkConditionAction = () => this.CheckCondition(Condition.GreaterThan, this.ReferenceSensor, SensorConditioningThreshold,
                           onPassed: async () =>
                           {
                               await this.Mutex.WaitAsync();
                               // Process(++CurrentStep) clears PostUpdateTasks (step 4 does so
                               // through step 2), so a second callback that was waiting finds this
                               // action gone.
                               if (this.PostUpdateTasks.Contains(checkConditionAction))
                                   await this.Process(++this.CurrentStep);
                               this.Mutex.Release();
                           });
                    this.PostUpdateTasks.Add(checkConditionAction);
                    this.PostUpdateTasks.Add(() =>
                    {
                        // Red rises from transparent at 0 με to opaque at 200 με. For example, 100
                        // gives (100·255)/200 = 127.5, which Convert.ToByte rounds to 128. Outside
                        // 0..200 the method returns null and the current colour is kept.
                        this.ReferenceBackgroundColor = this.ManageBackgroundColorOpacity(
                            this.ReferenceSensor.GetMeasurement[MeasurementType.Strain].Measurement.Ticks, Styles.Colors.AlraniaRedLight, 0,
                            SensorConditioningThreshold, minValueEqualsCeroOpacity: true) ?? this.ReferenceBackgroundColor;
                    });
                    break;

                case 4:
                    // Reuses step 2 for the open-beam prompt and animation, which also clears the
                    // closing step's actions. The lines after it then hide Next and set the
                    // colour.
                    await this.Process(2);
                    this.IsNextButtonVisible = false;
                    this.ReferenceBackgroundColor = Color.LightGreen;

                    Action checkConditionAction1 = null;
                    // Passes once a reading falls below 10, meaning the beam has been opened
                    // again, and moves on to the next step.
                    checkConditionAction1 = () => this.CheckCondition(Condition.SmallerThan, this.ReferenceSensor, 10,
                           onPassed: async () =>
                           {
                               await this.Mutex.WaitAsync();
                               if (this.PostUpdateTasks.Contains(checkConditionAction1))
                                   await this.Process(++this.CurrentStep);
                               this.Mutex.Release();
                           });
                    this.PostUpdateTasks.Add(checkConditionAction1);
                    this.PostUpdateTasks.Add(() =>
                    {
                        // Green follows the reading: opaque at 200 με, transparent at 0.
                        this.ReferenceBackgroundColor = this.ManageBackgroundColorOpacity(
                            this.ReferenceSensor.GetMeasurement[MeasurementType.Strain].Measurement.Ticks, Color.LightGreen, 0,
                            SensorConditioningThreshold, minValueEqualsCeroOpacity: true) ?? this.ReferenceBackgroundColor;
                    });
                    break;

                case 5:
                    // Steps 5 and 7 repeat the closing phase. Its callback increments whatever
                    // CurrentStep holds, so it advances to 6 or 8.
                    await this.Process(3);
                    break;

                case 6:
                    await this.Process(2);
                    this.IsNextButtonVisible = false;
                    this.ReferenceBackgroundColor = Color.LightGreen;

                    Action checkConditionAction2 = null;
                    checkConditionAction2 = () => this.CheckCondition(Condition.SmallerThan, this.ReferenceSensor, 10, 
                        onPassed: async () =>
                        {
                            await this.Mutex.WaitAsync();
                            if (this.PostUpdateTasks.Contains(checkConditionAction2))
                                 await this.Process(++this.CurrentStep);
                            this.Mutex.Release();
                        });
                    this.PostUpdateTasks.Add(checkConditionAction2);
                    this.PostUpdateTasks.Add(() =>
                    {
                        this.ReferenceBackgroundColor = this.ManageBackgroundColorOpacity(
                            this.ReferenceSensor.GetMeasurement[MeasurementType.Strain].Measurement.Ticks, Color.LightGreen, 0,
                            SensorConditioningThreshold, minValueEqualsCeroOpacity: true) ?? this.ReferenceBackgroundColor;
                    });
                        break;

                case 7:
                    await this.Process(3);
                    break;

                case 8:
                    // Step 8 is the last opening. Step 2 with CurrentStep 8 shows the Next button
                    // and its instruction, and no condition action is added, so only Next leads to
                    // step 9.
                    await this.Process(2);
                    this.ReferenceBackgroundColor = Color.LightGreen;
                    this.PostUpdateTasks.Add(() =>
                    {
                        this.ReferenceBackgroundColor = this.ManageBackgroundColorOpacity(
                            this.ReferenceSensor.GetMeasurement[MeasurementType.Strain].Measurement.Ticks, Color.LightGreen, 0,
                            SensorConditioningThreshold, minValueEqualsCeroOpacity: true) ?? this.ReferenceBackgroundColor;
                    });
                    break;

                case 9:
                    // Unlike step 3, the reset comes before the clear; either way, no action is
                    // registered until after the one-second delay.
                    this.ResetAll();
                    this.PostUpdateTasks.Clear();

                    await Task.Delay(1000);

                    this.DisplayedMessage = $"Close the beam until the Reference sensor shows exactly {CalibrationCheckPoint} με and remains stable";
                    this.AnimationDirection = Direction.Down;
                    this.IsNextButtonVisible = false;
                    this.IsPrevButtonVisible = true;

                    ReferenceMeasurementBuffer = new List<double>();
                    Action checkConditionAction3 = null;
                    // Uses the buffered overload with a window of 20 and a tolerance of 0.5: it
                    // passes when the 20 most recent readings all lie within 199.5..200.5 με.
                    checkConditionAction3 = () => this.CheckCondition(Condition.RemainsStableAt, this.ReferenceSensor, this.CalibrationCheckPoint,
                           onPassed: async () =>
                           {
                               await this.Mutex.WaitAsync();
                               if (this.PostUpdateTasks.Contains(checkConditionAction3))
                                   await this.Process(++this.CurrentStep);
                               this.Mutex.Release();
                           }, this.ReferenceMeasurementBuffer, 20, 0.5f);
                    this.PostUpdateTasks.Add(checkConditionAction3);

                    // The three colour actions run in order, so a later one overrides an earlier
                    // one. They give red rising from 0 to 199, red fading from 200.5 (opaque) to
                    // 400 (transparent), and green within 0.5 of 200.
                    this.PostUpdateTasks.Add(() =>
                    {
                        this.ReferenceBackgroundColor = this.ManageBackgroundColorOpacity(
                            this.ReferenceSensor.GetMeasurement[MeasurementType.Strain].Measurement.Ticks, Styles.Colors.AlraniaRedLight, 0, this.CalibrationCheckPoint - 1,
                            minValueEqualsCeroOpacity: true) ?? this.ReferenceBackgroundColor;
                    });

                    this.PostUpdateTasks.Add(() =>
                    {
                        // For 300 με the alpha is 255 − (99.5·255)/199.5 ≈ 127.8, which rounds to
                        // 128.
                        this.ReferenceBackgroundColor = this.ManageBackgroundColorOpacity(
                            this.ReferenceSensor.GetMeasurement[MeasurementType.Strain].Measurement.Ticks, Styles.Colors.AlraniaRedLight, this.CalibrationCheckPoint + 0.5, 2 * this.CalibrationCheckPoint,
                            minValueEqualsCeroOpacity: false) ?? this.ReferenceBackgroundColor;
                    });

                    this.PostUpdateTasks.Add(() =>
                    {
                        // Readings between 199 and 199.5 match none of the three ranges and keep
                        // the last colour.
                        if (Math.Abs(this.ReferenceSensor.GetMeasurement[MeasurementType.Strain].Measurement.Ticks -
                            this.CalibrationCheckPoint) <= 0.5f)
                            this.ReferenceBackgroundColor = Color.LightGreen;
                    });
                    break;


                case 10:
                    // Reached from the stability callback while it holds Mutex. Clearing stops
                    // further callbacks from any step 9 action.
                    this.PostUpdateTasks.Clear();

                    this.DisplayedMessage = $"Checking... Please wait a few seconds";
                    this.AnimationDirection = Direction.None;
                    this.IsNextButtonVisible = false;
                    this.IsPrevButtonVisible = false;
                    this.TestMeasurementBuffer = new List<double>();
                    this.ReferenceMeasurementBuffer = new List<double>();

                    // Decides on the single latest reading of each sensor. For reference 200.3 and
                    // target 197.1, the difference of 3.2 is within PassCriteria 4, so the
                    // procedure goes to step 11; a difference of 4.1 goes to step 13.
                    if (Math.Abs(this.ReferenceSensor.GetMeasurement[MeasurementType.Strain].Measurement.Ticks -
                        this.TargetSensor.GetMeasurement[MeasurementType.Strain].Measurement.Ticks) <= PassCriteria)
                        await this.Process(++this.CurrentStep);
                    else
                        await this.Process(13);
                    break;

                case 11:
                    this.PostUpdateTasks.Clear();

                    this.DisplayedMessage = $"Service check succeeded";
                    this.TestSensorBackgroundColor = Color.LightGreen;
                    // Pressing Next now increments to step 12, which creates the report.
                    this.NextButtonLabel = "Create Report";
                    this.CanProceed = true;
                    this.IsNextButtonVisible = true;
                    this.IsPrevButtonVisible = false;
                    break;

                case 12:

                    // The model name comes from which candidate field TargetSensor is. Any target
                    // other than the two QE1008 sensors is reported as QE2008-W.
                    var reportCreationViewModel = new ReportCreationViewModel(
                        this.TargetSensor == this.QE1008CTargetSensor ? "QE1008-C" :
                        this.TargetSensor == this.QE1008WTargetSensor ? "QE1008-W" :
                        "QE2008-W");

                    // For the QE2008W target, the serial number is taken from the client's
                    // configuration and locked. With no client or configuration it is null.
                    if (this.TargetSensor == this.QE2008WTargetSensor)
                    {
                        reportCreationViewModel.SerialNumber.IsEnabled = false;
                        reportCreationViewModel.SerialNumber.Value = this.QE2008WClient?.ConfigViewModel?.SerialNumber;
                    }

                    App.AppModel.SetPagePopupContentAction(
                        view: new ReportCreationPopup
                        {
                            BindingContext = reportCreationViewModel
                        });

                    // Set before Process(0) because step 0 does not touch CurrentStep itself.
                    this.CurrentStep = 0;
                    if (this.QE2008WClient != null)
                        await this.QE2008WClient?.StopAsync();
                    this.CanProceed = true;
                    await this.Process(0);
                    break;

                case 13:
                    this.PostUpdateTasks.Clear();

                    if (this.QE2008WClient != null)
                        await this.QE2008WClient?.StopAsync();

                    this.DisplayedMessage = $"Service check failed";
                    this.TestSensorBackgroundColor = Styles.Colors.AlraniaRedLight;
                    this.NextButtonLabel = "Finish";
                    this.CanProceed = true;
                    // -1 makes the Finish press increment to 0, which reruns step 0. It also
                    // disables CancelTestCommand, whose predicate needs a step above 0.
                    this.CurrentStep = -1;
                    this.IsNextButtonVisible = true;
                    this.IsPrevButtonVisible = false;
                    break;

                case 14:
                    this.PostUpdateTasks.Clear();

                    this.DisplayedMessage = "Reference went out of bounds. Please open the beam and press Next";
                    // Sets 8 without running step 8, so the next Next press runs step 9 and
                    // restarts the approach to the check point.
                    this.CurrentStep = 8;
                    this.IsNextButtonVisible = true;
                    this.IsPrevButtonVisible = false;
                    break;
            }
        }

        /// <summary>
        /// Condition kinds are split across the two CheckCondition overloads; each overload ignores
        /// the kinds it does not list.
        /// </summary>
        enum Condition { GreaterThan, SmallerThan, AvgEqualTo, AvgNotEqualTo, MeasurementCountGreaterThan, RemainsStableAt, InRangeFrom };

        /// <summary>
        /// Each call appends the sensor's current strain to buffer, then tests the most recent
        /// avgWindowSize entries. Nothing passes until the buffer holds a full window; the buffer
        /// keeps growing, but only its tail is examined. Reverse&lt;double&gt;() names the type so
        /// LINQ's Enumerable.Reverse yields a reversed sequence, instead of List.Reverse reordering
        /// the buffer in place.
        /// </summary>
        private void CheckCondition(Condition type, SensorViewModelBase sensor, double targetValue, Action onPassed, List<double> buffer, int avgWindowSize = 0, float epsilon = 0f)
        {
            double newMeasurement = sensor.GetMeasurement[MeasurementType.Strain].Measurement.Ticks;

            switch (type)
            {
                case Condition.AvgEqualTo:
                    buffer?.Add(newMeasurement);

                    if (buffer?.Count >= avgWindowSize)
                    {
                        // With window 3 and buffer [190, 199, 200, 201], the tail 201, 200, 199
                        // averages 200. A target of 200 then passes for any epsilon above 0,
                        // because the test is strict.
                        double currentAverage = buffer?.Reverse<double>().Take(avgWindowSize).Average() ?? 0;

                        if (Math.Abs(targetValue - currentAverage) < epsilon)
                            onPassed?.Invoke();
                    }
                    break;

                case Condition.AvgNotEqualTo:
                    buffer?.Add(newMeasurement);

                    if (buffer?.Count >= avgWindowSize)
                    {
                        double currentAverage = buffer?.Reverse<double>().Take(avgWindowSize).Average() ?? 0;

                        if (Math.Abs(targetValue - currentAverage) > epsilon)
                            onPassed?.Invoke();
                    }
                    break;

                case Condition.MeasurementCountGreaterThan:
                    buffer?.Add(newMeasurement);
                    
                    // Here targetValue acts as a count: it passes once more readings than
                    // targetValue have been collected.
                    if (buffer.Count > targetValue)
                        onPassed?.Invoke();
                    break;

                case Condition.RemainsStableAt:
                    buffer?.Add(newMeasurement);

                    if (buffer?.Count >= avgWindowSize)
                    {
                        // The tolerance applies to every reading, not to the average. With target
                        // 200 and epsilon 0.5, a single reading of 199.4 in the window blocks the
                        // pass until it drops out of the last 20.
                        bool isStable = buffer?.Reverse<double>().Take(avgWindowSize).All((val) => Math.Abs(targetValue - val) <= epsilon) ?? false;
                        if (isStable)
                            onPassed?.Invoke();
                    }
                    break;
            }
        }


        /// <summary>
        /// Checks only the latest reading and keeps no history; steps 3, 4 and 6 use this overload.
        /// Each update that still satisfies the condition invokes onPassed again.
        /// </summary>
        private void CheckCondition(Condition type, SensorViewModelBase sensor, double targetValue, Action onPassed, float epsilon = 0f)
        {
            double newMeasurement = sensor.GetMeasurement[MeasurementType.Strain].Measurement.Ticks;

            switch (type)
            {
                case Condition.GreaterThan:
                    if (newMeasurement > targetValue)
                        onPassed?.Invoke();
                    break;

                case Condition.SmallerThan:
                    if (newMeasurement < targetValue)
                        onPassed?.Invoke();
                    break;

                case Condition.InRangeFrom:
                    double difference = Math.Abs(newMeasurement - targetValue);
                    // The test is inclusive, so with epsilon 0 only an exact match passes.
                    if (difference <= epsilon)
                        onPassed?.Invoke();
                    break;
            }
        }


        /// <summary>
        /// Maps a value inside [minValue, maxValue] linearly onto an alpha from 0 to 255, rising
        /// with the value when minValueEqualsCeroOpacity is true and falling otherwise. It applies
        /// that alpha to desiredEndColor through the SkiaSharp colour conversions. Values outside
        /// the range return null, which callers pair with ?? to keep the current colour.
        /// </summary>
        private Color? ManageBackgroundColorOpacity(double newValue, Color desiredEndColor, double minValue, double maxValue, bool minValueEqualsCeroOpacity)
        {
            if (newValue <= maxValue && newValue >= minValue)
            {
                byte newOpacity = 0x00;
                if (minValueEqualsCeroOpacity)
                    newOpacity = Convert.ToByte(((newValue - minValue) * 255) / (maxValue - minValue));
                else
                    newOpacity = Convert.ToByte((-(newValue - minValue) * 255) / (maxValue - minValue) + 255);

                return desiredEndColor.ToSKColor().WithAlpha(newOpacity).ToFormsColor();
            }
            else
            {
                return null;
            }
        }

        #endregion

        #region NOTIFICATIONS SUBSCRIPTIONS

        /// <summary>
        /// Resets the procedure to step 0 with fresh placeholders before listening.
        /// UnsubscribeFromNotifications runs first, which also stops any QE2008W client, so a
        /// repeated call removes the earlier subscriptions before adding new ones.
        /// </summary>
        internal async Task SubscribeToNotifications()
        {
            this.ReferenceSensor = new SensorViewModelBase(new SensorModelBase
            {
                Measurements =
                {
                    new MeasurementModel{ Type = MeasurementType.Strain },
                }
            })
            {
                Label = "Reference",
            };

            this.TargetSensor = new SensorViewModelBase(new SensorModelBase
            {
                Measurements =
                {
                    new MeasurementModel{ Type = MeasurementType.Strain },
                }
            })
            {
                Label = "Sensor",
            };

            this.PostUpdateTasks.Clear();
            this.CurrentStep = 0;
            await this.Process(0);
            await this.UnsubscribeFromNotifications();
            // QE2008WTargetSensor is not in SensorsList, so its enable state is refreshed
            // separately.
            this.SensorsList.ForEach((s) => s.RefreshEnable());
            this.QE2008WTargetSensor.RefreshEnable();

            // Strain notifications from any device client drive Update, which is what makes the
            // current step's condition actions run.
            MessagingCenter.Subscribe<DeviceClientBase, MeasurementArgs>(this, "OnStrainValuesUpdated",
            (s, args) => this.Update(MeasurementType.Strain));

            // Battery notifications only reach the QE2008W target, and only if its view model
            // implements the battery interface.
            MessagingCenter.Subscribe<DeviceClientBase>(this, "OnBatteryStatusesUpdated",
                (s) => (this.QE2008WTargetSensor as Sensor.Interfaces.IBatteryStatusViewModel)?.UpdateBatteryStatus());
        }

        internal async Task UnsubscribeFromNotifications()
        {
            if (this.QE2008WClient != null)
                await this.QE2008WClient?.StopAsync();
            MessagingCenter.Unsubscribe<DeviceClientBase, MeasurementArgs>(this, "OnStrainValuesUpdated");
            MessagingCenter.Unsubscribe<DeviceClientBase>(this, "OnBatteryStatusesUpdated");
        }

        /// <summary>
        /// Feeds new readings to the two shown sensors, runs the current step's actions, then
        /// recomputes CanProceed. The actions run from a ToList copy because a passing condition
        /// can advance the step; Process then clears and refills PostUpdateTasks while this loop is
        /// still running, and changing a List during foreach throws.
        /// </summary>
        public void Update(MeasurementType type)
        {
            // A new formatter with no unit conversion is built for each update.
            var measurementFormatter = new MeasurementFormatter(new NoUnitsConversion(), new StorageModelSync<bool>(true, null) { IsEnabled = true });
            this.ReferenceSensor.MeasurementsUpdated(type, measurementFormatter);
            this.TargetSensor.MeasurementsUpdated(type, measurementFormatter);
            foreach (var task in this.PostUpdateTasks.ToList())
                task();

            // True when neither shown sensor is a SensorsList candidate (e.g. the step 0
            // placeholders), or when both shown sensors are available. Example: the bending beam
            // reference plus a QE1008-C target whose status is NotAvailable gives false.
            this.CanProceed = !(this.SensorsList.Contains(this.ReferenceSensor) || this.SensorsList.Contains(this.TargetSensor)) ||
                (this.ReferenceSensor.Status != SensorStatus.NotAvailable && this.TargetSensor.Status != SensorStatus.NotAvailable);
        }

        #endregion

    }
}
