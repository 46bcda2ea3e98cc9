/*
 * Controls an instrument with a vial carousel, heated zones and carrier-gas control through a
 * master device object. Initialize connects and loads a local method copy, m_CurrentMethod, which
 * callers edit and then send whole with SendMethod. SendMethodToInstrument groups property
 * assignments by property and maps each onto a method parameter, writing gating parameters before
 * the values they gate, then sends and throws one DriverException naming every write that failed.
 * StartAnalysis queues vials and starts a run; parameter change handlers then count purges to end
 * the subsequence and raise InjectionDone, PurgeFinished and AlarmChanged.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using Mivotor.Chromeleon.Symbols;
using MasterSHSControlLib;
using Brimerel.Drivers.Libraries;
using Brimerel.TriPlus300HS.Configuration;
using Brimerel.TriPlus300HS.Device.Properties;
using Brimerel.TriPlus300HS.Device.SequenceManagerTools;
using Brimerel.TriPlus300HS.Device.StatusParameters;
using Brimerel.TriPlus300HS.Device.SymbolsHandler;
using System.Text;

namespace Brimerel.TriPlus300HS.Device.DeviceControl
{
    internal partial class TriPlus300HS : ITriPlus300HS, IDisposable
    {
        #region FIELDS

        private bool m_disposed;
        /// <summary>
        /// Highest row index the rate table writers accept: indexes 0 through 25 are written, so a
        /// table holds at most 26 rows, and a row beyond that marks the send as failed.
        /// </summary>
        private const int MaxRateTableRows = 25;

        /// <summary>
        /// Connection to the device: status monitors, setup values, diagnostics, the alarm list and
        /// the commands for connecting, sending methods and running sequences all go through this
        /// object.
        /// </summary>
        private IMasterDevice m_MasterDevice;
        /// <summary>
        /// Working copy of the device method, taken from GetMethodManagerCopy in Initialize and in
        /// GetConfigurationParameters. Setters and direct controls change its parameters locally,
        /// and nothing reaches the device until SendMethod is called with the whole copy, so taking
        /// a fresh copy discards unsent edits.
        /// </summary>
        private IMethodManager m_CurrentMethod;

        private delegate void DoDirectControlDelegate(object value);
        /// <summary>
        /// Maps each direct-control command to the handler that DoDirectControl runs; commands
        /// without an entry are ignored there.
        /// </summary>
        private readonly Dictionary<DirectControlCommand, DoDirectControlDelegate> m_DirectControlDictionary;
        /// <summary>
        /// Translates the device analysis state into the driver's AnalysisStatus; a state missing
        /// from this map makes GetAnalysisStatus throw.
        /// </summary>
        private readonly Dictionary<analysisStateConstants, AnalysisStatus> m_AnalysisStatus;
        /// <summary>
        /// Rebuilt at the start of each SendMethodToInstrument: each property that received
        /// assignments maps to its assignments in arrival order, and the getters read only the last
        /// one.
        /// </summary>
        private Dictionary<IProperty, List<SetPropertyEventArgs>> m_PropertyMethodDictionary;
        /// <summary>
        /// Gates InjectionDone: set when StartAnalysis starts a run and cleared once the purge
        /// handler finds the subsequence finished.
        /// </summary>
        private bool m_CheckInjection;

        private readonly _IParameterEvents_Event m_IsRemoteStartingOutParamChanged;
        private readonly _IParameterEvents_Event m_IsPurgingStatusParamChanged;
        private readonly _IParameterEvents_Event m_IsAbortingStatusParamChanged;

        /// <summary>
        /// Runs expected in the current subsequence, EndIndex minus StartIndex plus one;
        /// IsSubsequenceFinished compares it with the finished count.
        /// </summary>
        private int m_RunNumberInSubsequence;
        /// <summary>
        /// Runs counted as done, raised at each end of purge by 1 or by the subsequence repetition
        /// count.
        /// </summary>
        private int m_RunInSubsequenceFinished;

        /// <summary>
        /// Error text built during a send: a header line followed by one line per failed parameter
        /// name, thrown as the DriverException message when the flag below is set.
        /// </summary>
        private StringBuilder m_MethodParameterListError;
        /// <summary>
        /// Set by SafePropertyAssignment or by an out-of-range rate row; once set, the rate table
        /// loop skips further segments.
        /// </summary>
        private bool m_AnExceptionOccuredinTheSendMethod;
        /// <summary>
        /// Analysis status from the previous poll; with m_PreviousMissingVial it lets a missing
        /// vial number be reported only when something changes.
        /// </summary>
        private AnalysisStatus m_PreviousAnalysisStatus;
        private int m_PreviousMissingVial;
        private Subsequence m_CurrentSubsequence;
        /// <summary>
        /// Set by AbortAnalysis so WaitReady stops waiting; SendMethodToInstrument clears it before
        /// its own wait.
        /// </summary>
        private bool m_AnalysisAborted;
        /// <summary>
        /// Pressure unit read from setup in Initialize; m_DigitsPerPressureUnit gives the rounding
        /// digits for pressure values in that unit.
        /// </summary>
        private PressureUnitType m_UsedPressureUnitType;
        private Dictionary<PressureUnitType, int> m_DigitsPerPressureUnit;
        /// <summary>
        /// Detail text per abort type for the alarm raised when the device aborts; types without an
        /// entry give an empty detail text.
        /// </summary>
        private readonly Dictionary<AbortTypes, string> m_AbortTypesErrorMessages;

        /// <summary>
        /// Number of device alarms already reported. ReportAlarm reads only indexes from here up to
        /// the current count, and Initialize resets it to 0.
        /// </summary>
        private int m_HandledAlarms;

        #endregion

        #region CONSTRUCTORS
        #endregion

        #region METHODS

        /// <summary>
        /// Encodes true as 1 and false as 0 for the integer fields of the status object.
        /// </summary>
        private static int BoolToInt(bool value)
        {
            return value ? 1 : 0;
        }

        /// <summary>
        /// Any nonzero value counts as true, so 2 and -1 both give true; only 0 gives false.
        /// </summary>
        internal static bool IntToBool(int value)
        {
            return value != 0;
        }

        /// <summary>
        /// Converts whole degrees to the integer scale the setpoint calls take: multiply by 100,
        /// then add 27315. For example 25 gives 2500 + 27315 = 29815, and 0 gives 27315.
        /// </summary>
        internal static int DegreToMiliKelvin(int temperature)
        {
            return (temperature*100) + 27315;
        }

        #region DirectControls

        /// <summary>
        /// Switches oven temperature control on or off. The value goes through Convert.ToInt32, so
        /// any convertible number works and nonzero means on. The whole method is sent only when
        /// the flag actually changes; if it already matches, nothing is sent and nothing is thrown.
        /// </summary>
        private void SetOvenTemperatureController(object value)
        {
            var controlState = IntToBool(System.Convert.ToInt32(value));
            if(m_CurrentMethod.DeviceMethodManager.Cycle.Temperatures.OvenTemperatureEnable.Value != controlState)
            {
                m_CurrentMethod.DeviceMethodManager.Cycle.Temperatures.OvenTemperatureEnable.Value = controlState;
                m_MasterDevice.SendMethod((MethodManager)m_CurrentMethod);
                // When the shared error flag is set, the collected parameter names become the
                // exception message.
                if (m_AnExceptionOccuredinTheSendMethod)
                    throw new DriverException(m_MethodParameterListError.ToString());
            }
        }

        /// <summary>
        /// Same pattern as the oven switch, applied to the manifold enable flag: send only on a
        /// change, then throw the collected error list if the flag is set.
        /// </summary>
        private void SetManifoldTemperatureController(object value)
        {
            var controlState = IntToBool(System.Convert.ToInt32(value));
            if (m_CurrentMethod.DeviceMethodManager.Cycle.Temperatures.ManifoldTemperatureEnable.Value != controlState)
            {
                m_CurrentMethod.DeviceMethodManager.Cycle.Temperatures.ManifoldTemperatureEnable.Value = controlState;
                m_MasterDevice.SendMethod((MethodManager)m_CurrentMethod);
                if (m_AnExceptionOccuredinTheSendMethod)
                    throw new DriverException(m_MethodParameterListError.ToString());
            }
        }

        /// <summary>
        /// Same pattern again for the transfer line enable flag.
        /// </summary>
        private void SetTransferLineTemperatureController(object value)
        {
            var controlState = IntToBool(System.Convert.ToInt32(value));
            if (m_CurrentMethod.DeviceMethodManager.Cycle.Temperatures.TransferLineTemperatureEnable.Value != controlState)
            {
                m_CurrentMethod.DeviceMethodManager.Cycle.Temperatures.TransferLineTemperatureEnable.Value = controlState;
                m_MasterDevice.SendMethod((MethodManager)m_CurrentMethod);
                if (m_AnExceptionOccuredinTheSendMethod)
                    throw new DriverException(m_MethodParameterListError.ToString());
            }
        }

        /// <summary>
        /// Sets the oven setpoint in degrees. The value is unboxed with (int), so it must be a
        /// boxed int; any other boxed type throws InvalidCastException. If control is off, it is
        /// switched on, the nominal is stored in degrees and the whole method is sent. If control
        /// is already on, the cached nominal is updated and only the converted setpoint goes to the
        /// device, e.g. 150 becomes 15000 + 27315 = 42315.
        /// </summary>
        private void SetOvenTemperature(object value)
        {
            // Computed up front but used only on the branch where control is already enabled.
            var valueInMilliKelvin = DegreToMiliKelvin((int)value);
            if (!m_CurrentMethod.DeviceMethodManager.Cycle.Temperatures.OvenTemperatureEnable.Value)
            {
                m_CurrentMethod.DeviceMethodManager.Cycle.Temperatures.OvenTemperatureEnable.Value = true;
                ((m_CurrentMethod.DeviceMethodManager.Cycle.Temperatures.OvenTemperature as DoubleParameter)).Value = (int)value;
                m_MasterDevice.SendMethod((MethodManager) m_CurrentMethod);
                if(m_AnExceptionOccuredinTheSendMethod)
                    throw new DriverException(m_MethodParameterListError.ToString());
            }
            else
            {
                (m_CurrentMethod.DeviceMethodManager.Cycle.Temperatures.OvenTemperature as DoubleParameter).Value = (int)value;
                m_MasterDevice.OvenTemperatureSet(valueInMilliKelvin);
            }
        }

        /// <summary>
        /// Same two paths as the oven setpoint for the manifold: either enable and send the whole
        /// method, or update the cached nominal and send only the converted value through
        /// ValveTemperatureSet.
        /// </summary>
        private void SetManifoldTemperature(object value)
        {
            var valueInMilliKelvin = DegreToMiliKelvin((int)value);
            if (!m_CurrentMethod.DeviceMethodManager.Cycle.Temperatures.ManifoldTemperatureEnable.Value)
            {
                m_CurrentMethod.DeviceMethodManager.Cycle.Temperatures.ManifoldTemperatureEnable.Value = true;
                ((m_CurrentMethod.DeviceMethodManager.Cycle.Temperatures.ManifoldTemperature as DoubleParameter)).Value = (int)value;
                m_MasterDevice.SendMethod((MethodManager) m_CurrentMethod);
                if(m_AnExceptionOccuredinTheSendMethod)
                    throw new DriverException(m_MethodParameterListError.ToString());
            }
            else
            {
                (m_CurrentMethod.DeviceMethodManager.Cycle.Temperatures.ManifoldTemperature as DoubleParameter).Value = (int)value;
                m_MasterDevice.ValveTemperatureSet(valueInMilliKelvin);
            }
        }

        /// <summary>
        /// Same two paths for the transfer line, using TransferLineTemperatureSet when control is
        /// already on.
        /// </summary>
        private void SetTransferLineTemperature(object value)
        {
            var valueInMilliKelvin = DegreToMiliKelvin((int)value);
            if (!m_CurrentMethod.DeviceMethodManager.Cycle.Temperatures.TransferLineTemperatureEnable.Value)
            {
                m_CurrentMethod.DeviceMethodManager.Cycle.Temperatures.TransferLineTemperatureEnable.Value = true;
                ((m_CurrentMethod.DeviceMethodManager.Cycle.Temperatures.TransferLineTemperature as DoubleParameter)).Value = (int)value;
                m_MasterDevice.SendMethod((MethodManager) m_CurrentMethod);
                if(m_AnExceptionOccuredinTheSendMethod)
                    throw new DriverException(m_MethodParameterListError.ToString());
            }
            else
            {
                (m_CurrentMethod.DeviceMethodManager.Cycle.Temperatures.TransferLineTemperature as DoubleParameter).Value = (int)value;
                m_MasterDevice.TransferLineTemperatureSet(valueInMilliKelvin);
            }
        }

        #endregion
        #region Monitoring

        /// <summary>
        /// Picks the running sub-state from monitor flags in a fixed order: equilibration,
        /// pressurization, loop fill, injection, purge, pause. The first true flag wins, so if both
        /// pressurization and purge read true, Pressurization is returned; when none is true the
        /// result stays Running.
        /// </summary>
        private Status GetRunningStatus()
        {
            Status localStatusRunning = Status.Running;
            if (m_MasterDevice.Monitor.IsEquilibration.Value)
            {
                localStatusRunning = Status.Equilibration;
            }
            else if (m_MasterDevice.Monitor.IsPressurization.Value)
            {
                localStatusRunning = Status.Pressurization;
            }
            else if (m_MasterDevice.Monitor.IsLoopFill.Value)
            {
                localStatusRunning = Status.LoopTime;
            }
            else if (m_MasterDevice.Monitor.IsInjection.Value)
            {
                localStatusRunning = Status.Injection;
            }
            else if (m_MasterDevice.Monitor.IsPurging.Value)
            {
                localStatusRunning = Status.Purge;
            }
            else if (m_MasterDevice.Monitor.IsPaused.Value)
            {
                localStatusRunning = Status.Pause;
            }

            return localStatusRunning;
        }

        /// <summary>
        /// Reads the device analysis state and maps it through m_AnalysisStatus. An unmapped state
        /// raises DriverException carrying the state value instead of returning a default.
        /// </summary>
        private AnalysisStatus GetAnalysisStatus()
        {
            var analysisState = m_MasterDevice.GetAnalysisState();
            if (!m_AnalysisStatus.ContainsKey(analysisState))
                throw new DriverException(Resources.ANewAnalysisStateHasBeenAdded,analysisState);

            return m_AnalysisStatus[analysisState];
        }

        /// <summary>
        /// Derives the overall status with a fixed priority: demo mode first, then NotConnected
        /// without a connection, then Abort, the running sub-state, Ready, and Waiting when none of
        /// these monitor flags is set. Demo mode wins even while a connection exists.
        /// </summary>
        private Status GetStatus()
        {
            Status localStatus = Status.NotConnected;
            if (m_MasterDevice.DemoMode)
            {
                localStatus = Status.DemoMode;
            }
            else if (m_MasterDevice.IsConnected.Value)
            {
                if (m_MasterDevice.Monitor.IsAborting.Value)
                {
                    localStatus = Status.Abort;
                }
                else if (m_MasterDevice.Monitor.IsRunning.Value)
                {
                    localStatus = GetRunningStatus();
                }
                else if (m_MasterDevice.Monitor.IsReady.Value)
                {
                    localStatus = Status.Ready;
                }
                else
                {
                    localStatus = Status.Waiting;
                }
            }
            return localStatus;
        }

        /// <summary>
        /// Raises InjectionDone only while a run is being watched and the remote start-out flag
        /// currently reads true, so a change to false raises nothing.
        /// </summary>
        private void isRemoteStartingOut_valueChanged()
        {
            if (m_CheckInjection && m_MasterDevice.Monitor.IsRemoteStartingOut.Value && InjectionDone != null)
            {
                InjectionDone(this, new EventArgs());
            }
        }

        /// <summary>
        /// Raises PurgeFinished when it has subscribers; it runs at every end of purge, including
        /// the last one of a subsequence.
        /// </summary>
        private void OnPurgeFinished()
        {
            if (PurgeFinished != null)
            {
                PurgeFinished(this, new EventArgs());
            }
        }

        /// <summary>
        /// Acts only when the purging flag has turned false, i.e. at the end of a purge. With a
        /// nonzero cycle repetition type and UNIQUE puncture, one purge counts as the whole
        /// repetition count, otherwise as one run. With StartIndex 4 and EndIndex 9, six runs are
        /// expected; with repetition 3 and unique puncture the second purge reaches 6, otherwise
        /// the sixth purge does.
        /// </summary>
        private void isPurgingState_valueChanged()
        {
            if (!m_MasterDevice.Monitor.IsPurging.Value)
            {
                if (m_CurrentMethod.DeviceMethodManager.Cycle.RepetitionType.Value != 0 &&
                    (InjectType)m_CurrentMethod.DeviceMethodManager.Cycle.Inject.Puncture.Value == InjectType.UNIQUE)
                {
                    m_RunInSubsequenceFinished += m_CurrentSubsequence.Repetition;
                }
                else
                {
                    m_RunInSubsequenceFinished += 1;
                }
                // Once finished, the device sequence is closed and injection checks stop, so later
                // start-out changes raise no InjectionDone; PurgeFinished is still raised
                // afterward.
                if (IsSubsequenceFinished())
                {
                    m_MasterDevice.EndDeviceSequence();
                    m_CheckInjection = false;
                }

                OnPurgeFinished();
            }
        }

        /// <summary>
        /// When the device starts aborting with an abort type other than None, raises AlarmChanged
        /// with a single error-level alarm whose details come from GetAbortTypeErrorMessage. The
        /// flag turning false, or a None type, raises nothing.
        /// </summary>
        private void isAbortingStatus_valueChanged()
        {
            if (m_MasterDevice.Monitor.IsAborting.Value)
            {
                var abortType = m_MasterDevice.Monitor.AbortType.Value;
                if ((AlarmChanged != null) && (AbortTypes)abortType != AbortTypes.None)
                 AlarmChanged(this, new AlarmChangedEventArgs(new List<AlarmInfo>
                 {
                     new AlarmInfo(Resources.RunAbortedBySampler, GetAbortTypeErrorMessage(abortType), AuditLevel.Error)
                 }));
            }
        }

        /// <summary>
        /// Reports device alarms not yet handled. It raises nothing without subscribers, without a
        /// device or alarm manager, with no alarms, or when the count is not above m_HandledAlarms.
        /// It does not update m_HandledAlarms itself; GetStatusParameters does that after calling
        /// it.
        /// </summary>
        private void ReportAlarm()
        {
            if (AlarmChanged != null && m_MasterDevice != null && m_MasterDevice.AlarmManager != null && m_MasterDevice.AlarmManager.AlarmCount > 0)
            {
                var start = 0;
                var alarmCountTmp = m_MasterDevice.AlarmManager.AlarmCount;

                if (alarmCountTmp <= m_HandledAlarms)
                {
                    return;
                }
                // Reading begins at m_HandledAlarms, the first index not yet handled. With 4 handled
                // and 6 present, indexes 4 and 5 are read. With none handled, reading starts at 0.
                if (m_HandledAlarms > 0)
                {
                    start = m_HandledAlarms;
                }
                var alarms = new List<AlarmInfo>(alarmCountTmp);

                for (var index = start; index < alarmCountTmp; index++)
                {
                    // An IndexOutOfRangeException for one index is swallowed, so the loop goes on
                    // and later indexes are still read.
                    try
                    {
                        var alarm = (Alarm)m_MasterDevice.AlarmManager.Alarms[(short)index];
                        if (alarm != null)
                        {
                            // Severity mapping: action timeouts are dropped, information and
                            // warnings become Normal, and hardware faults and errors become Error;
                            // any other alarm type is left out because the switch has no default
                            // case.
                            switch (alarm.AlarmType)
                            {
                                case StatusErrorType.ActionTimeOut:
                                    break;
                                case StatusErrorType.Information:
                                case StatusErrorType.StatusWorning:
                                    alarms.Add(new AlarmInfo(
                                        alarm.Timestamp, alarm.Message, alarm.Details, AuditLevel.Normal));
                                    break;
                                case StatusErrorType.HardwareFault:
                                case StatusErrorType.HardwareError:
                                    alarms.Add(new AlarmInfo(
                                        alarm.Timestamp, alarm.Message, alarm.Details, AuditLevel.Error));
                                    break;
                            }
                        }
                    }
                    catch (IndexOutOfRangeException)
                    {
                        //does nothing -> catch away
                    }
                }                
                // Raised even when every new alarm was filtered out, in which case the list is
                // empty.
                AlarmChanged(this, new AlarmChangedEventArgs(alarms));
            }
        }

        #endregion
        #region SendMethod

        /// <summary>
        /// Takes the last assignment for the property as an int assignment. The result is true only
        /// when that last entry is an int assignment holding a value; an earlier int entry is not
        /// used if a later one has another type or no value.
        /// </summary>
        private bool GetAssignedProperty(IProperty property, out SetIntPropertyEventArgs intProperty)
        {
            intProperty = null;
            List<SetPropertyEventArgs> assignments;
            if (GetAssignedProperty(property, out assignments))
            {
                intProperty = assignments[assignments.Count - 1] as SetIntPropertyEventArgs;
            }
            if(intProperty != null)
                return intProperty.NewValue.HasValue;
            return false;
        }

        /// <summary>
        /// Double counterpart of the int overload: only the last entry counts, and it must be a
        /// double assignment that carries a value.
        /// </summary>
        private bool GetAssignedProperty(IProperty property, out SetDoublePropertyEventArgs doubleProperty)
        {
            doubleProperty = null;
            List<SetPropertyEventArgs> assignments;
            if (GetAssignedProperty(property, out assignments))
            {
                doubleProperty = assignments[assignments.Count - 1] as SetDoublePropertyEventArgs;
            }
            if (doubleProperty != null)
                return doubleProperty.NewValue.HasValue;
            return false;
        }

        /// <summary>
        /// Looks up all assignments made to the property during this send. A null property or one
        /// never assigned gives false with a null list; an empty list also gives false.
        /// </summary>
        private bool GetAssignedProperty(IProperty property, out List<SetPropertyEventArgs> assignments)
        {
            assignments = null;
            if(property != null && m_PropertyMethodDictionary.ContainsKey(property))
            {
                assignments = m_PropertyMethodDictionary[property];
            }
            return assignments != null && assignments.Count > 0;
        }

        /// <summary>
        /// Callback holding one parameter write, so SafePropertyAssignment can run it inside its
        /// catch.
        /// </summary>
        private delegate void AssignProperty();

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes",
            Justification = "We need to catch Exception because we do not have access to exception thrown by the device")]
        private void SafePropertyAssignment(string propertyName, AssignProperty assignProperty)
        {
            try
            {
                assignProperty();
            }
            catch (Exception)
            {
                m_AnExceptionOccuredinTheSendMethod = true;
                m_MethodParameterListError.AppendLine(propertyName);
            }
        }

        /// <summary>
        /// Copies the last int assignment into a choice parameter; without a usable assignment
        /// nothing is written and the method keeps its current value.
        /// </summary>
        private void SetAValueAsIntToTheMethod(ChoiceParameter parameterValueToSet, IProperty property)
        {
            SetIntPropertyEventArgs intProperty;
            if (GetAssignedProperty(property, out intProperty))
            {
                this.SafePropertyAssignment(intProperty.Property.Name, () =>
                {
                    parameterValueToSet.Value = intProperty.NewValue.Value;
                });
            }
        }

        /// <summary>
        /// Writes the given value instead of the assigned one, but still only when the property has
        /// a usable int assignment; the assignment only decides whether to write.
        /// </summary>
        private void SetAValueAsIntToTheMethod(ChoiceParameter parameterValueToSet, IProperty property, int value)
        {
            SetIntPropertyEventArgs intProperty;
            if (GetAssignedProperty(property, out intProperty))
            {
                this.SafePropertyAssignment(intProperty.Property.Name, () =>
                {
                    parameterValueToSet.Value = value;
                });
            }
        }

        /// <summary>
        /// Casts the assigned int to FlowMode, converts it with ToShsFlowMode and stores that as
        /// the choice value; a failing conversion inside the callback is recorded like any other
        /// write error.
        /// </summary>
        private void SetFlowModeToTheMethod(ChoiceParameter parameterValueToSet, IProperty property)
        {
            SetIntPropertyEventArgs intProperty;
            if (GetAssignedProperty(property, out intProperty))
            {
                this.SafePropertyAssignment(intProperty.Property.Name, () =>
                {
                    parameterValueToSet.Value = (int)((FlowMode)intProperty.NewValue.Value).ToShsFlowMode();
                });
            }
        }

        /// <summary>
        /// Writes the bool only when control is true; otherwise the parameter keeps its current
        /// value in the method.
        /// </summary>
        private void SetAValueAsBoolToTheMethodWithAControl(BooleanParameter parameterValueToSet, IProperty property, bool control)
        {
            if (control)
            {
                SetAValueAsBoolToTheMethod(parameterValueToSet, property);
            }
        }

        /// <summary>
        /// Booleans arrive as int assignments and go through IntToBool, so any nonzero value
        /// enables.
        /// </summary>
        private void SetAValueAsBoolToTheMethod(BooleanParameter parameterValueToSet, IProperty property)
        {
            SetIntPropertyEventArgs intProperty;
            if (GetAssignedProperty(property, out intProperty))
            {
                this.SafePropertyAssignment(intProperty.Property.Name, () =>
                {
                    parameterValueToSet.Value = IntToBool(intProperty.NewValue.Value);
                });
            }
        }

        /// <summary>
        /// Casts the ready parameter to DoubleParameter inside the callback, so if the cast yields
        /// null the resulting exception is caught and recorded under the property name.
        /// </summary>
        private void SetAValueAsIntToTheMethodWithAControl(DoubleReadyParameter parameterValueToSet, IProperty property, bool control)
        {
            SetIntPropertyEventArgs intProperty;
            if (control && GetAssignedProperty(property, out intProperty))
            {
                this.SafePropertyAssignment(intProperty.Property.Name, () =>
                {
                    (parameterValueToSet as DoubleParameter).Value = intProperty.NewValue.Value;
                });
            }
        }

        /// <summary>
        /// Writes the int assignment into a double parameter when control is true; the int widens
        /// to double.
        /// </summary>
        private void SetAValueAsIntToTheMethodWithAControl(DoubleParameter parameterValueToSet, IProperty property, bool control)
        {
            SetIntPropertyEventArgs intProperty;
            if (control && GetAssignedProperty(property, out intProperty))
            {
                this.SafePropertyAssignment(intProperty.Property.Name, () =>
                {
                    parameterValueToSet.Value = intProperty.NewValue.Value;
                });
            }
        }

        /// <summary>
        /// Choice variant: with control false no assignment is looked up at all.
        /// </summary>
        private void SetAValueAsIntToTheMethodWithAControl(ChoiceParameter parameterValueToSet, IProperty property, bool control)
        {
            if (control)
            {
                SetAValueAsIntToTheMethod(parameterValueToSet, property);
            }
        }

        /// <summary>
        /// Writes the last double assignment, rounded to the given digits when digits is set and
        /// unrounded when it is null. With 2 digits, 0.1256 becomes 0.13 and 0.1249 becomes 0.12.
        /// </summary>
        private void SetAValueAsDoubleToTheMethod(DoubleParameter parameterValueToSet, IProperty property, Nullable<int> digits)
        {
            SetDoublePropertyEventArgs doubleProperty;
            if (GetAssignedProperty(property, out doubleProperty))
            {
                this.SafePropertyAssignment(doubleProperty.Property.Name, () =>
                {
                    parameterValueToSet.Value = digits == null ? doubleProperty.NewValue.Value : Math.Round(doubleProperty.NewValue.Value, (int)digits);
                });
            }
        }

        private void SetAValueAsDoubleToTheMethod(DoubleParameter parameterValueToSet, IProperty property)
        {
            SetAValueAsDoubleToTheMethod(parameterValueToSet, property, null);
        }

        /// <summary>
        /// Double variant with rounding digits; the pressure parameters pass
        /// GetDigitsForPressureProperty here.
        /// </summary>
        private void SetAValueAsDoubleToTheMethodWithAControl(DoubleParameter parameterValueToSet, IProperty property, bool control, Nullable<int> digits)
        {
            if (control)
            {
                SetAValueAsDoubleToTheMethod(parameterValueToSet, property, digits);
            }
        }

        private void SetAValueAsDoubleToTheMethodWithAControl(DoubleParameter parameterValueToSet, IProperty property, bool control)
        {
            if (control)
            {
                SetAValueAsDoubleToTheMethod(parameterValueToSet, property);
            }
        }

        /// <summary>
        /// Translates the driver's shaking value into the protocol code by finding the dictionary
        /// key whose value matches. The lookup runs inside the callback, so any exception from it
        /// is recorded rather than thrown.
        /// </summary>
        private void SetShakingParameterToTheMethod(ITriPlus300HSAllProperties allProperties)
        {
            SetIntPropertyEventArgs intProperty;
            if (GetAssignedProperty(allProperties.ShakingProperty, out intProperty))
            {
                this.SafePropertyAssignment(intProperty.Property.Name, () =>
                {
                    m_CurrentMethod.DeviceMethodManager.Cycle.Equilibration.Shaking.Value =
                        (int)ParametersDictionaries.ShakingDictionary.FindKeyByValue((ShakingFromDriver)intProperty.NewValue.Value);
                });
            }
        }

        /// <summary>
        /// Same key-by-value translation for vial size, stored in the cycle's vial parameter.
        /// </summary>
        private void SetVialSizeParameterToTheMethod(ITriPlus300HSAllProperties allProperties)
        {
            SetIntPropertyEventArgs intProperty;
            if (GetAssignedProperty(allProperties.VialSizeProperty, out intProperty))
            {
                this.SafePropertyAssignment(intProperty.Property.Name, () =>
                {
                    m_CurrentMethod.DeviceMethodManager.Cycle.Others.Vial.Value =
                        (int)ParametersDictionaries.VialSizeDictionary.FindKeyByValue((VialSizeFromDriver)intProperty.NewValue.Value);
                });
            }
        }

        /// <summary>
        /// Translates the GC-not-ready action with a key-by-value lookup that runs before
        /// SafePropertyAssignment, so only the final write is guarded.
        /// </summary>
        private void SetGCNotReadyActionParameterToTheMethod(ITriPlus300HSAllProperties allProperties)
        {
            ActionFromProtocol newValue;
            SetIntPropertyEventArgs intProperty;
            if (GetAssignedProperty(allProperties.GCNotReadyActionProperty, out intProperty))
            {
                newValue = ParametersDictionaries.GCNotReadyActionsDictionary.FindKeyByValue((GCNotReadyActionFromDriver)intProperty.NewValue.Value);
                this.SafePropertyAssignment(intProperty.Property.Name, () =>
                {
                    m_CurrentMethod.DeviceMethodManager.MethodSequenceActions.RemoteAction.Value =
                        (int)newValue;
                });
            }
        }

        /// <summary>
        /// Applies the barcode error action only when the property was assigned, barcode is enabled
        /// in setup, and the method's BarcodeReading flag is on. That flag is read after
        /// SendMethodToInstrument has applied the barcode-reading assignment, so a new value in the
        /// same send counts.
        /// </summary>
        private void SetBarcodeReadErrorActionParameterToTheMethod(ITriPlus300HSAllProperties allProperties)
        {
            ActionFromProtocol newValue;
            SetIntPropertyEventArgs intProperty;
            if (GetAssignedProperty(allProperties.BarcodeReadErrorActionProperty, out intProperty) && m_MasterDevice.Setup.EnableBarcode.Value && 
                m_CurrentMethod.DeviceMethodManager.Cycle.Others.BarcodeReading.Value)
            {
                newValue = ParametersDictionaries.BarcodeReadErrorActionsDictionary.FindKeyByValue((BarcodeErrorActionFromDriver)intProperty.NewValue.Value);
                this.SafePropertyAssignment(intProperty.Property.Name, () =>
                {
                    m_CurrentMethod.DeviceMethodManager.MethodSequenceActions.BarCodeAction.Value =
                        (int)newValue;
                });
            }
        }

        /// <summary>
        /// Fills the rate table only when control is true.
        /// </summary>
        private void SetValuesAsRateTableToTheMethodWithAControl(IRateTable rateTable, IProperty property, bool control,
            ITriPlus300HSAllProperties allProperties)
        {
            if (control)
            {
                SetValuesAsRateTableToTheMethod(rateTable, property, allProperties);
            }
        }

        /// <summary>
        /// Turns a list of ramp assignments into rate table rows of start value, hold time and
        /// rate. Flat segments (start and end within 0.000001) lasting at least 0.0002 minutes add
        /// to the hold time; shorter flat ones add to ramp time. Each changing segment closes a
        /// row: rate is the absolute start-minus-end difference over the accumulated ramp time,
        /// rounded and then scaled. A final row with rate 0 carries the remaining hold.
        /// </summary>
        private void SetValuesAsRateTableToTheMethod(IRateTable rateTable, IProperty property, ITriPlus300HSAllProperties allProperties)
        {
            List<SetPropertyEventArgs> assignments;
            if (GetAssignedProperty(property, out assignments))
            {
                var startValue = 0d;
                var timeInRamp = .0;
                var timeInFlat = .0;
                short index = 0;
                var factor = 1.0;
                var digit = 2;
                // For carrier nominal pressure in bar, rates are rounded to 4 digits and then
                // multiplied by 1000, so 0.01234 becomes 0.0123 and then 12.3; every other
                // property keeps 2 digits and factor 1.
                if (property == allProperties.CarrierNominalPressureProperty)
                {
                    var prop = property as IDoubleProperty;
                    if (prop != null && prop.DataType.Unit == PressureUnitTypeEnglishString.GetText(PressureUnitType.Bar))
                    {
                        factor = 1000.0;
                        digit = 4;
                    }
                }

                // Example: flat 40 for 2 min, ramp 40 to 100 over 6 min, flat 100 for 3 min. The
                // first flat sets start 40 and hold 2; the ramp gives rate 60 / 6 = 10 and writes
                // row 0 as (40, 2, 10), then start becomes 100 and both sums reset; the last flat
                // sets hold 3, and after the loop row 1 is (100, 3, 0).
                foreach (var assignment in assignments)
                {
                    var value = assignment as SetDoubleRampEventArgs;
                    // Entries that are not ramps, lack a start, end or duration, or come after an
                    // error was flagged are skipped without writing.
                    if (value != null && value.StartValue.HasValue && value.EndValue.HasValue &&
                        value.Duration != null && !m_AnExceptionOccuredinTheSendMethod)
                    {
                        if (Math.Abs(value.StartValue.Value - value.EndValue.Value) <= 0.000001)
                        {
                            if (value.Duration.Minutes >= 0.0002)
                            {
                                startValue = value.StartValue.Value;
                                timeInFlat += value.Duration.Minutes;
                            }
                            else
                                timeInRamp += value.Duration.Minutes;
                        }
                        else
                        {
                            timeInRamp += value.Duration.Minutes;
                            startValue = value.StartValue.Value;
                            // A zero accumulated ramp time gives rate 0 instead of a division by
                            // zero.
                            var rate = (timeInRamp > 0) ? Math.Abs((value.StartValue.Value - value.EndValue.Value) / timeInRamp) : 0;
                            rate = Math.Round(rate, digit);
                            rate = rate * factor;

                            // Hold time is rounded to 2 digits before the row is written.
                            timeInFlat = Math.Round(timeInFlat, 2);

                            SetValuesAsRateRowToTheMethod(property.Name, rateTable, index, startValue, timeInFlat, rate);
                            index++;
                            // The next row starts from this segment's end value, and both time
                            // sums restart for it.
                            startValue = value.EndValue.Value;
                            timeInFlat = 0;
                            timeInRamp = 0;
                        }
                    }
                }

                // The closing row is written only while the index is still within the table; past
                // 25 it is dropped.
                if (index <= MaxRateTableRows)
                {
                    timeInFlat = Math.Round(timeInFlat, 2);
                    SetValuesAsRateRowToTheMethod(property.Name, rateTable, index, startValue, timeInFlat, 0);
                }
            }
        }

        /// <summary>
        /// Writes one row at rowIndex into the three parallel arrays. Indexes 0 through 25 are
        /// accepted; anything else records the name as failed and sets the error flag, which also
        /// stops the table loop from handling later segments.
        /// </summary>
        private void SetValuesAsRateRowToTheMethod(string valueName, IRateTable rateTable, short rowIndex, double value, double time, double rate)
        {
            if (rowIndex >= 0 && rowIndex <= MaxRateTableRows)
            {
                rateTable.Value[rowIndex] = value;
                rateTable.Time[rowIndex] = time;
                rateTable.Rate[rowIndex] = rate;
            }
            else 
            {
                m_AnExceptionOccuredinTheSendMethod = true;
                m_MethodParameterListError.AppendLine(valueName);
            }
        }

        #endregion 
        #region InterfaceITriPlus300HS

        /// <summary>
        /// Compares runs counted at purge ends with the runs expected, using &gt;= so a count that
        /// jumps past the target by a repetition step still ends the subsequence.
        /// </summary>
        public bool IsSubsequenceFinished()
        {
            return m_RunInSubsequenceFinished >= m_RunNumberInSubsequence;
        }

        /// <summary>
        /// Reconnects to the given address: disconnects first, resets the alarm count, connects
        /// over a socket and polls the connection every 20 ms for up to 1000 tries, about 20
        /// seconds. On timeout it disconnects and throws. After connecting it locks touch input,
        /// loads the method copy and the pressure unit, and builds the digits table: 4 for bar, 3
        /// for psi, 2 for kPa.
        /// </summary>
        public void Initialize(string mIpAddress)
        {
            var timeout = 1000;
            m_HandledAlarms = 0;
            m_MasterDevice.Disconnect();
            m_MasterDevice.SetIpAddress(mIpAddress);
            m_MasterDevice.Connect(CommunicationType.SOCKET);

            while (!m_MasterDevice.IsConnected.Value && timeout > 0)
            {
                timeout--;
                Thread.Sleep(20);
            }

            if (timeout <= 0)
            {
                m_MasterDevice.Disconnect();
                throw new DriverException(string.Format(CultureInfo.CurrentCulture,Resources.UnableToConnectToTriPlus300HS));
            }
            m_MasterDevice.LockTouchInput = true;
            // Later calls read m_CurrentMethod and m_DigitsPerPressureUnit, so Initialize must
            // have succeeded before sends, status reads or direct controls.
            m_CurrentMethod = m_MasterDevice.GetMethodManagerCopy();
            m_UsedPressureUnitType = (PressureUnitType)m_MasterDevice.Setup.PressureUnit.Value;
            m_DigitsPerPressureUnit = new Dictionary<PressureUnitType, int>(3);
            m_DigitsPerPressureUnit.Add(PressureUnitType.Bar, 4);
            m_DigitsPerPressureUnit.Add(PressureUnitType.Psi, 3);
            m_DigitsPerPressureUnit.Add(PressureUnitType.Kpa, 2);
        }

        /// <summary>
        /// Dispatches to the handler registered for the command, passing the value unchanged; an
        /// unknown command does nothing and raises no error.
        /// </summary>
        public void DoDirectControl(DirectControlCommand directControlCommand, object value)
        {
            if (m_DirectControlDictionary.ContainsKey(directControlCommand))
            {
                m_DirectControlDictionary[directControlCommand](value);
            }
        }

        /// <summary>
        /// Reloads the method copy from the device first, discarding any unsent local edits, then
        /// fills the configuration from setup values, diagnostics and the method's sequence
        /// actions. The three action values are translated through the protocol-to-driver
        /// dictionaries.
        /// </summary>
        public void GetConfigurationParameters(ConfigurationParameters configuration)
        {
            m_CurrentMethod = m_MasterDevice.GetMethodManagerCopy();

            configuration.SHSFirmwareVersion = m_MasterDevice.Diagnostic.FirmwareRevision.MainBoard.Value;
            configuration.SHSSerialNumber = m_MasterDevice.Diagnostic.SerialNumbers.Shs.Value;
            configuration.TrayCapacity = (TrayCapacityType)m_MasterDevice.Setup.TrayCapacity.Value;
            configuration.Barcode = m_MasterDevice.Setup.EnableBarcode.Value;
            configuration.StartOut = (RelayStateType)m_MasterDevice.Setup.RemoteLogicStartout.Value;
            configuration.ReadyIn = (RelayStateType)m_MasterDevice.Setup.RemoteLogicReady.Value;
            configuration.SamplerType = m_MasterDevice.Setup.IsMasterASControl.Value ? ASSamplerType.AS : ASSamplerType.None;
            configuration.LeakTest = ParametersDictionaries.LeakTestInRunActionsDictionary[
                (ActionFromProtocol)m_CurrentMethod.DeviceMethodManager.MethodSequenceActions.LeakTestAction.Value];
            configuration.MissingVial = ParametersDictionaries.MissingVialInRunActionsDictionary[
                (ActionFromProtocol)m_CurrentMethod.DeviceMethodManager.MethodSequenceActions.MissingVialAction.Value];
            configuration.WrongVialSize = ParametersDictionaries.WrongVialSizeActionsDictionary[
                (ActionFromProtocol)m_CurrentMethod.DeviceMethodManager.MethodSequenceActions.WrongVialAction.Value];
            configuration.PressureUnit = (PressureUnitType)m_MasterDevice.Setup.PressureUnit.Value;
            configuration.CarrierGasControl = (CarrierGasControlType)m_MasterDevice.Setup.CarrierControl.Value;
        }

        /// <summary>
        /// Writes the three sequence actions back as protocol codes, found by value in the same
        /// dictionaries GetConfigurationParameters reads, then sends the whole method copy, so any
        /// other unsent edits in it go along. A fixed 2-second sleep follows the send.
        /// </summary>
        public void SendConfigurationParameters(ConfigurationParameters configuration)
        {
            m_CurrentMethod.DeviceMethodManager.MethodSequenceActions.LeakTestAction.Value =
                (int)ParametersDictionaries.LeakTestInRunActionsDictionary.FindKeyByValue(configuration.LeakTest);
            m_CurrentMethod.DeviceMethodManager.MethodSequenceActions.MissingVialAction.Value =
                (int)ParametersDictionaries.MissingVialInRunActionsDictionary.FindKeyByValue(configuration.MissingVial);
            m_CurrentMethod.DeviceMethodManager.MethodSequenceActions.WrongVialAction.Value =
                (int)ParametersDictionaries.WrongVialSizeActionsDictionary.FindKeyByValue(configuration.WrongVialSize);
            m_MasterDevice.SendMethod((MethodManager)m_CurrentMethod);
            Thread.Sleep(2000);
        }

        /// <summary>
        /// Fills the status object from two sources: method settings come from the cached
        /// m_CurrentMethod, not a fresh read, and live readings come from the device monitor. It
        /// ends by reporting any change in the alarm count.
        /// </summary>
        public void GetStatusParameters(TriPlus300HSStatusParameters statusParameters)
        {
            //Getting method parameters for oven(cycle) communication
            statusParameters.AuxiliaryGas = (GasType)m_MasterDevice.Setup.StrippingGas.Value;
            statusParameters.CarrierGasControl = (CarrierGasControlType)m_MasterDevice.Setup.CarrierControl.Value;
            statusParameters.TempConditioning = m_MasterDevice.Setup.TempConditioningTime.Value;

            statusParameters.OvenTemperatureControl = BoolToInt(
                m_CurrentMethod.DeviceMethodManager.Cycle.Temperatures.OvenTemperatureEnable.Value);
            statusParameters.OvenTemperatureNominal = (int)((m_CurrentMethod.DeviceMethodManager.Cycle.Temperatures
                .OvenTemperature as DoubleParameter)).Value;
            statusParameters.ManifoldTemperatureNominal = (int)((m_CurrentMethod.DeviceMethodManager.Cycle.Temperatures
                .ManifoldTemperature as DoubleParameter)).Value;
            statusParameters.ManifoldTemperatureControl = BoolToInt(
                m_CurrentMethod.DeviceMethodManager.Cycle.Temperatures.ManifoldTemperatureEnable.Value);
            statusParameters.TransferLineTemperatureNominal = (int)((m_CurrentMethod.DeviceMethodManager.Cycle.Temperatures
                .TransferLineTemperature as DoubleParameter)).Value;
            statusParameters.TransferLineTemperatureControl = BoolToInt(
                m_CurrentMethod.DeviceMethodManager.Cycle.Temperatures.TransferLineTemperatureEnable.Value);

            statusParameters.LoopFillMode = m_CurrentMethod.DeviceMethodManager.Cycle.Loop.FillMode.Value;
            statusParameters.LoopRate = m_CurrentMethod.DeviceMethodManager.Cycle.Loop.Rate.Value;
            statusParameters.LoopFillTime = m_CurrentMethod.DeviceMethodManager.Cycle.Loop.FillTime.Value;
            statusParameters.LoopEquilibrationTime = m_CurrentMethod.DeviceMethodManager.Cycle.Loop.EquilibrationTime.Value;
            statusParameters.VialEquilibrationTime = m_CurrentMethod.DeviceMethodManager.Cycle.Equilibration.EquilibrationTime.Value;
            statusParameters.Shaking = ParametersDictionaries.ShakingDictionary[
                (ShakingFromProtocol)m_CurrentMethod.DeviceMethodManager.Cycle.Equilibration.Shaking.Value];
            statusParameters.InjectTime = m_CurrentMethod.DeviceMethodManager.Cycle.Inject.Time.Value;
            statusParameters.InjectionMode = m_CurrentMethod.DeviceMethodManager.Cycle.Inject.RepetitionType.Value;
            statusParameters.Puncture = m_CurrentMethod.DeviceMethodManager.Cycle.Inject.Puncture.Value;
            statusParameters.InjectionNumber = (int)m_CurrentMethod.DeviceMethodManager.Cycle.Inject.MHIInjectionNo.Value;
            statusParameters.PurgeTime = m_CurrentMethod.DeviceMethodManager.Cycle.Purge.Time.Value;
            statusParameters.PurgeFlow = m_CurrentMethod.DeviceMethodManager.Cycle.Purge.Flow.Value;
            statusParameters.GCCycleTime = m_CurrentMethod.DeviceMethodManager.Cycle.Others.GcTime.Value;
            statusParameters.BarcodeReading = BoolToInt(m_CurrentMethod.DeviceMethodManager.Cycle.Others.BarcodeReading.Value);
            statusParameters.VialSize = ParametersDictionaries.VialSizeDictionary[
                (VialSizeFromProtocol)m_CurrentMethod.DeviceMethodManager.Cycle.Others.Vial.Value];
            statusParameters.PressurizationMode = m_CurrentMethod.DeviceMethodManager.Cycle.Pressures.AuxiliaryMode.Value;
            statusParameters.AuxVolume = (int)m_CurrentMethod.DeviceMethodManager.Cycle.Pressures.AuxiliaryVolume.Value;
            statusParameters.AuxTime = m_CurrentMethod.DeviceMethodManager.Cycle.Pressures.AuxiliaryTime.Value;
            statusParameters.AuxPressure = m_CurrentMethod.DeviceMethodManager.Cycle.Pressures.AuxiliaryPressure.Value;
            statusParameters.AuxFlow = (int)((m_CurrentMethod.DeviceMethodManager.Cycle.Pressures.AuxiliaryFlow as
                DoubleParameter)).Value;
            statusParameters.PressureEquilibrationTime = m_CurrentMethod.DeviceMethodManager.Cycle.Pressures.PressureEquilibrationTime.Value;
            statusParameters.GCNotReady = ParametersDictionaries.GCNotReadyActionsDictionary[
                (ActionFromProtocol)m_CurrentMethod.DeviceMethodManager.MethodSequenceActions.RemoteAction.Value];
            statusParameters.SHSCycleTime = m_CurrentMethod.DeviceMethodManager.Cycle.CycleTime.Value;
            statusParameters.PiiTime = m_CurrentMethod.DeviceMethodManager.Cycle.PiiTime.Value;
            statusParameters.BarcodeReadErrorAction = ParametersDictionaries.BarcodeReadErrorActionsDictionary[
                (ActionFromProtocol)m_CurrentMethod.DeviceMethodManager.MethodSequenceActions.BarCodeAction.Value];
            statusParameters.WaitForManifoldTempReady = BoolToInt(m_CurrentMethod.DeviceMethodManager.Cycle.Temperatures
                .ManifoldTemperature.ReadyConditions.Value);
            statusParameters.WaitForTransferLineTempReady = BoolToInt(m_CurrentMethod.DeviceMethodManager.Cycle.Temperatures
                .TransferLineTemperature.ReadyConditions.Value);
            statusParameters.LoopPressure = m_CurrentMethod.DeviceMethodManager.Cycle.Loop.Pressure.Value;
            statusParameters.VialVenting = BoolToInt(m_CurrentMethod.DeviceMethodManager.Cycle.Inject.EnableVent.Value);
            statusParameters.ExpectedEquilibrationTimeForEachVial = m_CurrentMethod.DeviceMethodManager.Cycle.Equilibration.EquilibrationTime.Value;

            // Carrier settings are copied only when carrier control is enabled; with None these
            // fields keep whatever the object already held.
            if (statusParameters.CarrierGasControl != CarrierGasControlType.None)
            {
                statusParameters.CarrierGas = (GasType)m_CurrentMethod.DeviceMethodManager.CarrierControl.CarrierGasType.Value;
                statusParameters.CarrierColumnType = m_CurrentMethod.DeviceMethodManager.CarrierControl.ColumnType.Value;
                statusParameters.CarrierColumnOutput = m_CurrentMethod.DeviceMethodManager.CarrierControl.ColumnOutput.Value;
                statusParameters.ColumnDiameter = m_CurrentMethod.DeviceMethodManager.CarrierControl.Diameter.Value;
                statusParameters.ColumnLength = m_CurrentMethod.DeviceMethodManager.CarrierControl.Length.Value;
                statusParameters.FilmThickness = m_CurrentMethod.DeviceMethodManager.CarrierControl.FilmThickness.Value;
                statusParameters.MaxPressure = m_CurrentMethod.DeviceMethodManager.CarrierControl.MaxPressure.Value;
                statusParameters.SHSFlow = m_CurrentMethod.DeviceMethodManager.CarrierControl.Flow.Value;
                statusParameters.CarrierCtrl = m_CurrentMethod.DeviceMethodManager.CarrierControl.PressFlowControl.Value;
            }
            // Flow control reports the GC flow mode and the injection values; pressure control
            // reports the control mode and the first row of the pressure rate table as the nominal
            // pressure.
            if (statusParameters.CarrierGasControl == CarrierGasControlType.Flow)
            {
                statusParameters.InjectionFlow = m_CurrentMethod.DeviceMethodManager.CarrierControl.InjectionFlow.Value;
                statusParameters.InjectionTime = m_CurrentMethod.DeviceMethodManager.CarrierControl.FlowTime.Value;
                statusParameters.FlowMode = (int)m_CurrentMethod.DeviceMethodManager.CarrierControl.GCFlowMode.Value;
                statusParameters.GCFlow = m_CurrentMethod.DeviceMethodManager.CarrierControl.GCFlow.Value;
                statusParameters.GCPressure = m_CurrentMethod.DeviceMethodManager.CarrierControl.GCPressure.Value;
            }
            else
                if (statusParameters.CarrierGasControl == CarrierGasControlType.Pressure)
                {
                    statusParameters.FlowMode = m_CurrentMethod.DeviceMethodManager.CarrierControl.ControlMode.Value;
                    statusParameters.SHSPressure = m_CurrentMethod.DeviceMethodManager.CarrierControl.PressRateTable.Value[0];
                }
            statusParameters.Status = GetStatus();
            statusParameters.OvenTemperatureReady = BoolToInt(m_MasterDevice.Monitor.SetOvenTemperature.IsReady.Value);
            statusParameters.OvenTemperatureValue = m_MasterDevice.Monitor.ActualOvenTemperature.Value;
            statusParameters.ManifoldTemperatureReady = BoolToInt(m_MasterDevice.Monitor.SetManifoldTemperature.IsReady.Value);
            statusParameters.ManifoldTemperatureValue = m_MasterDevice.Monitor.ActualManifoldTemperature.Value;
            statusParameters.TransferLineTemperatureReady =
                BoolToInt(m_MasterDevice.Monitor.SetTransferLineTemperature.IsReady.Value);
            statusParameters.TransferLineTemperatureValue = m_MasterDevice.Monitor.ActualTransferLineTemperature.Value;
            statusParameters.IsVialVenting = BoolToInt(m_MasterDevice.Monitor.IsVialVenting.Value);
            statusParameters.CarrierPressure = m_MasterDevice.Monitor.ActualCarrierPress.Value;
            statusParameters.CarrierFlow = m_MasterDevice.Monitor.ActualCarrierFlow.Value;
            statusParameters.SamplingPosition = (int)m_MasterDevice.Monitor.CarouselMonitor.SamplingPosition.Value;

            statusParameters.TimeProgression.CycleTime = m_MasterDevice.Monitor.CycleTime.Value;
            statusParameters.TimeProgression.TotalCycleTime = m_MasterDevice.Monitor.TotalCycleTime.Value;
            statusParameters.TimeProgression.CurrentActionElapsedTime = m_MasterDevice.Monitor.ActualActionElapsedTime.Value;
            statusParameters.TimeProgression.TotalEquilibrationTime = m_MasterDevice.Monitor.TotalEquilibrationTime.Value;
            statusParameters.TimeProgression.TotalPressurizationTime = m_MasterDevice.Monitor.TotalPressurization.Value;
            statusParameters.TimeProgression.TotalPressEquilibrationTime = m_MasterDevice.Monitor.TotalPressEquilibrationTime.Value;
            statusParameters.TimeProgression.TotalLoopFillTime = m_MasterDevice.Monitor.TotalLoopFill.Value;
            statusParameters.TimeProgression.TotalLoopEquilibrationTime = m_MasterDevice.Monitor.TotalLoopEquilibrationTime.Value;
            statusParameters.TimeProgression.TotalInjectionTime = m_MasterDevice.Monitor.TotalInjectionTime.Value;
            statusParameters.TimeProgression.TotalVialVentingTime = m_MasterDevice.Monitor.TotalVialVentingTime.Value;
            statusParameters.TimeProgression.TotalPurgeTime = m_MasterDevice.Monitor.TotalPurgeTime.Value;

            statusParameters.CurrentVialPressure = m_MasterDevice.Monitor.ActualLoopPressure.Value;
            statusParameters.CurrentAuxFlow = m_MasterDevice.Monitor.ActualAuxFlow.Value;

            // Device carousel slots are numbered from 1, so VialInOven[0] reads slot 1; the loop
            // length comes from the status object, not from the device.
            for (var i = 0; i < statusParameters.VialInOven.Count; i++)
            {
                var vialInCarrousel = m_MasterDevice.Monitor.CarouselMonitor.CarouselSlot[i + 1];
                statusParameters.VialInOven[i].ElapsedTime = vialInCarrousel.ElapsedTime.Value;
                statusParameters.VialInOven[i].TotalTime = vialInCarrousel.TotalTime.Value;
                statusParameters.VialInOven[i].Step = vialInCarrousel.Step.Value;
                statusParameters.VialInOven[i].VialNumber = (int)vialInCarrousel.VialNumber.Value;
                statusParameters.VialInOven[i].StepConstant = ConvertCarouselSlotStepConstants(vialInCarrousel.GetVialStepConstant());
            }

            // Any change in the count, including a drop, triggers ReportAlarm and then sets the
            // handled count to the current value. After a drop ReportAlarm reports nothing, but
            // the lower count becomes the new starting point.
            if (m_MasterDevice.AlarmManager.AlarmCount != m_HandledAlarms)
            {
                ReportAlarm();
                m_HandledAlarms = m_MasterDevice.AlarmManager.AlarmCount;
            }
        }

        /// <summary>
        /// Keeps the previous status from the object, reads the new one, and reports a missing vial
        /// only in states other than Completed, Starting and Running. ErrorVialNumber is rewritten
        /// only when the state or the vial number differs from the last poll: an unchanged error
        /// state with vial 12 writes nothing, and vial 13 on the next poll updates it.
        /// </summary>
        public void GetAnalysisStatusParameters(TriPlus300HSStatusParameters statusParameters)
        {
            m_PreviousAnalysisStatus = statusParameters.AnalysisStatus;
            statusParameters.AnalysisStatus = GetAnalysisStatus();

            int missingVial = (int)m_MasterDevice.Monitor.LastMissingVial.Value;
            if ((statusParameters.AnalysisStatus != AnalysisStatus.Completed)
                && (statusParameters.AnalysisStatus != AnalysisStatus.Starting)
                && (statusParameters.AnalysisStatus != AnalysisStatus.Running))
            {
                if ((m_PreviousAnalysisStatus != statusParameters.AnalysisStatus) || (m_PreviousMissingVial != missingVial))
                {
                    m_PreviousMissingVial = missingVial;
                    statusParameters.ErrorVialNumber = missingVial;
                }
            }
        }

        /// <summary>
        /// Polls the status every 100 ms until it is Ready or Waiting, five minutes have passed, or
        /// AbortAnalysis has set the aborted flag. It returns without an error in every case, so
        /// callers go on even after the timeout.
        /// </summary>
        private void WaitReady()
        {
            DateTime now = DateTime.Now;
            DateTime end = now.AddMinutes(5);

            Status localStatus = GetStatus();
            while (localStatus != Status.Ready && localStatus != Status.Waiting && end > DateTime.Now && !m_AnalysisAborted)
            {
                Thread.Sleep(100);
                localStatus = GetStatus();
            }
        }

        /// <summary>
        /// Applies the assignment list to the method copy and sends it. It waits for readiness,
        /// resets the error state, groups assignments by property, then writes parameters in a
        /// fixed order. Each enable, type or mode parameter is written before the parameters it
        /// gates, because the gate is read back from the method after that write. Failed writes are
        /// collected, and a DriverException listing them follows the send.
        /// </summary>
        public void SendMethodToInstrument(ITriPlus300HSAllProperties allProperties, IList<SetPropertyEventArgs> list)
        {
            // Clears an earlier abort so this wait is not skipped.
            m_AnalysisAborted = false;
            WaitReady();

            m_AnExceptionOccuredinTheSendMethod = false;
            m_MethodParameterListError = new StringBuilder();
            m_MethodParameterListError.Append(Resources.FollowingParametersAreReadOnlyAndCanNotBeSentToTheInstrument);
            m_MethodParameterListError.AppendLine();

            // Grouping keeps arrival order per property, so the getters use the latest assignment.
            m_PropertyMethodDictionary = new Dictionary<IProperty, List<SetPropertyEventArgs>>();
            foreach (var message in list)
            {
                if (m_PropertyMethodDictionary.ContainsKey(message.Property))
                {
                    m_PropertyMethodDictionary[message.Property].Add(message);
                }
                else
                {
                    m_PropertyMethodDictionary.Add(message.Property, new List<SetPropertyEventArgs> { message });
                }
            }

            // The enable flag is written first and then read back as the control of the next call,
            // so enabling a zone and setting its nominal in one send both take effect, while a
            // disabled zone keeps its old nominal.
            SetAValueAsBoolToTheMethod(m_CurrentMethod.DeviceMethodManager.Cycle.Temperatures.OvenTemperatureEnable,
                allProperties.OvenTemperatureControlProperty);          
            SetAValueAsIntToTheMethodWithAControl(m_CurrentMethod.DeviceMethodManager.Cycle.Temperatures.OvenTemperature,
                allProperties.OvenTemperatureNominalProperty,
                m_CurrentMethod.DeviceMethodManager.Cycle.Temperatures.OvenTemperatureEnable.Value);

            SetAValueAsBoolToTheMethod(m_CurrentMethod.DeviceMethodManager.Cycle.Temperatures.ManifoldTemperatureEnable,
                allProperties.ManifoldTemperatureControlProperty);
            SetAValueAsIntToTheMethodWithAControl(m_CurrentMethod.DeviceMethodManager.Cycle.Temperatures.ManifoldTemperature,
                allProperties.ManifoldTemperatureNominalProperty,
                m_CurrentMethod.DeviceMethodManager.Cycle.Temperatures.ManifoldTemperatureEnable.Value);

            SetAValueAsBoolToTheMethod(m_CurrentMethod.DeviceMethodManager.Cycle.Temperatures.TransferLineTemperatureEnable,
                allProperties.TransferLineTemperatureControlProperty);
            SetAValueAsIntToTheMethodWithAControl(m_CurrentMethod.DeviceMethodManager.Cycle.Temperatures.TransferLineTemperature,
                allProperties.TransferLineTemperatureNominalProperty,
                m_CurrentMethod.DeviceMethodManager.Cycle.Temperatures.TransferLineTemperatureEnable.Value);

            // Carrier settings are applied only when carrier control is configured in setup.
            var carrierPressureControlType = (CarrierGasControlType)m_MasterDevice.Setup.CarrierControl.Value;

            if (carrierPressureControlType != CarrierGasControlType.None)
            {
                SetValuesAsRateTableToTheMethod(m_CurrentMethod.DeviceMethodManager.CarrierControl.OvenTempRateTable,
                    allProperties.GCNominalTemperatureProperty,
                    allProperties);
                SetAValueAsIntToTheMethod(m_CurrentMethod.DeviceMethodManager.CarrierControl.CarrierGasType,
                    allProperties.CarrierGasProperty);
                SetAValueAsIntToTheMethod(m_CurrentMethod.DeviceMethodManager.CarrierControl.ColumnType,
                    allProperties.CarrierColumnTypeProperty);

                // Column type is read back after its assignment: capillary columns take output,
                // diameter, length and film thickness, and other types take only the maximum
                // pressure.
                var columnTypeProp = (ColumnType)m_CurrentMethod.DeviceMethodManager.CarrierControl.ColumnType.Value;
                
                if (columnTypeProp == ColumnType.Capillary)
                {
                    SetAValueAsIntToTheMethod(m_CurrentMethod.DeviceMethodManager.CarrierControl.ColumnOutput,
                        allProperties.CarrierColumnOutputProperty);
                    SetAValueAsDoubleToTheMethod(m_CurrentMethod.DeviceMethodManager.CarrierControl.Diameter,
                        allProperties.ColumnDiameterProperty);
                    SetAValueAsDoubleToTheMethod(m_CurrentMethod.DeviceMethodManager.CarrierControl.Length,
                        allProperties.ColumnLengthProperty);
                    SetAValueAsDoubleToTheMethod(m_CurrentMethod.DeviceMethodManager.CarrierControl.FilmThickness,
                        allProperties.FilmThicknessProperty);
                }
                else
                {
                    SetAValueAsDoubleToTheMethod(m_CurrentMethod.DeviceMethodManager.CarrierControl.MaxPressure,
                    allProperties.MaxPressureProperty);
                }

                Nullable<bool> pressureFlowControl = null;
                SetAValueAsBoolToTheMethod(m_CurrentMethod.DeviceMethodManager.CarrierControl.PressFlowControl,
                    allProperties.CarrierCtrlProperty);
                // Flow-mode and rate settings apply only when the pressure/flow control flag is on
                // after its own assignment.
                pressureFlowControl = m_CurrentMethod.DeviceMethodManager.CarrierControl.PressFlowControl.Value;

                if (pressureFlowControl.HasValue && pressureFlowControl.Value)
                {
                    // The flow mode parameter differs by control type: GCFlowMode under flow
                    // control, ControlMode otherwise; it is written only for capillary columns.
                    var flowMode = carrierPressureControlType == CarrierGasControlType.Flow
                                       ? m_CurrentMethod.DeviceMethodManager.CarrierControl.GCFlowMode
                                       : m_CurrentMethod.DeviceMethodManager.CarrierControl.ControlMode;
                    if (columnTypeProp == ColumnType.Capillary)
                    {
                        SetFlowModeToTheMethod(flowMode,
                            allProperties.FlowModeProperty);
                    }

                    if (carrierPressureControlType == CarrierGasControlType.Flow)
                    {
                        SetAValueAsDoubleToTheMethod(m_CurrentMethod.DeviceMethodManager.CarrierControl.InjectionFlow,
                            allProperties.InjectionFlowProperty);
                        SetAValueAsDoubleToTheMethod(m_CurrentMethod.DeviceMethodManager.CarrierControl.FlowTime,
                            allProperties.InjectionTimeProperty);
                        SetAValueAsDoubleToTheMethod(m_CurrentMethod.DeviceMethodManager.CarrierControl.Flow,
                            allProperties.CarrierNominalFlowProperty);

                        // Under flow control, capillary columns in PressureW mode get a GC
                        // pressure, and every other case gets a GC flow.
                        if (flowMode.Value == (int)FlowModeStrings.PressureW && columnTypeProp == ColumnType.Capillary)
                        {
                            SetAValueAsDoubleToTheMethod(m_CurrentMethod.DeviceMethodManager.CarrierControl.GCPressure,
                                allProperties.GCPressureProperty);
                        }
                        else
                        {
                            SetAValueAsDoubleToTheMethod(m_CurrentMethod.DeviceMethodManager.CarrierControl.GCFlow,
                                allProperties.GCFlowProperty);
                        }
                    }
                    else
                        if (flowMode.Value == (int)FlowModeStrings.PressureW && columnTypeProp == ColumnType.Capillary)
                        {
                            // Under pressure control the nominal is a rate program: the pressure
                            // rate table for capillary columns in PressureW mode, the flow rate
                            // table otherwise.
                            SetValuesAsRateTableToTheMethod(m_CurrentMethod.DeviceMethodManager.CarrierControl.PressRateTable,
                                allProperties.CarrierNominalPressureProperty,
                                allProperties);
                        }
                        else
                        {
                            SetValuesAsRateTableToTheMethod(m_CurrentMethod.DeviceMethodManager.CarrierControl.FlowRateTable,
                                allProperties.CarrierNominalFlowProperty,
                                allProperties);
                        }
                }
            }
            
            // Loop fill mode is written first; it then selects the rate for PressConstFlow, the
            // fill time for Time, and the pressure for every mode except Time.
            SetAValueAsIntToTheMethod(m_CurrentMethod.DeviceMethodManager.Cycle.Loop.FillMode,
                allProperties.LoopFillModeProperty);
            SetAValueAsDoubleToTheMethodWithAControl(m_CurrentMethod.DeviceMethodManager.Cycle.Loop.Rate,
                allProperties.LoopRateProperty,
                m_CurrentMethod.DeviceMethodManager.Cycle.Loop.FillMode.Value == (int)LoopFillModes.PressConstFlow);
            SetAValueAsDoubleToTheMethodWithAControl(m_CurrentMethod.DeviceMethodManager.Cycle.Loop.FillTime,
                allProperties.LoopFillTimeProperty,
                m_CurrentMethod.DeviceMethodManager.Cycle.Loop.FillMode.Value == (int)LoopFillModes.Time);
            SetAValueAsDoubleToTheMethod(m_CurrentMethod.DeviceMethodManager.Cycle.Loop.EquilibrationTime,
                allProperties.LoopEquilibrationTimeProperty);
            // Pressure values are rounded to the digits of the setup unit, e.g. 4 for bar.
            SetAValueAsDoubleToTheMethodWithAControl(m_CurrentMethod.DeviceMethodManager.Cycle.Loop.Pressure,
                allProperties.LoopPressureProperty,
                m_CurrentMethod.DeviceMethodManager.Cycle.Loop.FillMode.Value != (int)LoopFillModes.Time,
                GetDigitsForPressureProperty());
            SetAValueAsDoubleToTheMethod(m_CurrentMethod.DeviceMethodManager.Cycle.Equilibration.EquilibrationTime,
                allProperties.VialEquilibrationTimeProperty);
            SetShakingParameterToTheMethod(allProperties);
            SetAValueAsDoubleToTheMethod(m_CurrentMethod.DeviceMethodManager.Cycle.Inject.Time,
                allProperties.InjectTimeProperty);
            // Repetition type gates the next three writes: venting unless SEAMLESS, puncture for
            // SEQUENTIAL, injection count for SEAMLESS.
            SetAValueAsIntToTheMethod(m_CurrentMethod.DeviceMethodManager.Cycle.Inject.RepetitionType,
                allProperties.InjectionModeProperty);
            SetAValueAsBoolToTheMethodWithAControl(m_CurrentMethod.DeviceMethodManager.Cycle.Inject.EnableVent,
                allProperties.VialVentingProperty,
                m_CurrentMethod.DeviceMethodManager.Cycle.Inject.RepetitionType.Value != (int)BracketingType.SEAMLESS);
            SetAValueAsIntToTheMethodWithAControl(m_CurrentMethod.DeviceMethodManager.Cycle.Inject.Puncture,
                allProperties.PunctureProperty,
                m_CurrentMethod.DeviceMethodManager.Cycle.Inject.RepetitionType.Value == (int)BracketingType.SEQUENTIAL);
            SetAValueAsIntToTheMethodWithAControl(m_CurrentMethod.DeviceMethodManager.Cycle.Inject.MHIInjectionNo,
                allProperties.InjectionNumberProperty,
                m_CurrentMethod.DeviceMethodManager.Cycle.Inject.RepetitionType.Value == (int)BracketingType.SEAMLESS);
            SetAValueAsDoubleToTheMethod(m_CurrentMethod.DeviceMethodManager.Cycle.Purge.Time,
                allProperties.PurgeTimeProperty);
            SetAValueAsDoubleToTheMethod(m_CurrentMethod.DeviceMethodManager.Cycle.Purge.Flow,
                allProperties.PurgeFlowProperty);
            SetAValueAsDoubleToTheMethod(m_CurrentMethod.DeviceMethodManager.Cycle.Others.GcTime,
                allProperties.GCCycleTimeProperty);
            SetVialSizeParameterToTheMethod(allProperties);
            // Barcode reading is written only when barcode is enabled in setup; the error action
            // after it also needs the method flag on.
            SetAValueAsBoolToTheMethodWithAControl(m_CurrentMethod.DeviceMethodManager.Cycle.Others.BarcodeReading,
                allProperties.BarcodeReadingProperty,
                m_MasterDevice.Setup.EnableBarcode.Value);
            SetBarcodeReadErrorActionParameterToTheMethod(allProperties);
            // Auxiliary mode gates what follows: volume for VolumeConstFlow, time for
            // VolumeConstFlow or Time, pressure for any mode but VolumeConstFlow, flow for
            // ConstFlow.
            SetAValueAsIntToTheMethod(m_CurrentMethod.DeviceMethodManager.Cycle.Pressures.AuxiliaryMode,
                allProperties.PressurizationModeProperty);
            SetAValueAsIntToTheMethodWithAControl(m_CurrentMethod.DeviceMethodManager.Cycle.Pressures.AuxiliaryVolume,
                allProperties.AuxVolumeProperty,
                m_CurrentMethod.DeviceMethodManager.Cycle.Pressures.AuxiliaryMode.Value == (int)LoopAuxiliaryModes.VolumeConstFlow);
            SetAValueAsDoubleToTheMethodWithAControl(m_CurrentMethod.DeviceMethodManager.Cycle.Pressures.AuxiliaryTime,
                allProperties.AuxTimeProperty,
                m_CurrentMethod.DeviceMethodManager.Cycle.Pressures.AuxiliaryMode.Value == (int)LoopAuxiliaryModes.VolumeConstFlow ||
                m_CurrentMethod.DeviceMethodManager.Cycle.Pressures.AuxiliaryMode.Value == (int)LoopAuxiliaryModes.Time);
            SetAValueAsDoubleToTheMethodWithAControl(m_CurrentMethod.DeviceMethodManager.Cycle.Pressures.AuxiliaryPressure,
                allProperties.AuxPressureProperty,
                m_CurrentMethod.DeviceMethodManager.Cycle.Pressures.AuxiliaryMode.Value != (int)LoopAuxiliaryModes.VolumeConstFlow,
                GetDigitsForPressureProperty());
            SetAValueAsIntToTheMethodWithAControl(m_CurrentMethod.DeviceMethodManager.Cycle.Pressures.AuxiliaryFlow,
                allProperties.AuxFlowProperty,
                m_CurrentMethod.DeviceMethodManager.Cycle.Pressures.AuxiliaryMode.Value == (int)LoopAuxiliaryModes.ConstFlow);
            SetAValueAsDoubleToTheMethod(m_CurrentMethod.DeviceMethodManager.Cycle.Pressures.PressureEquilibrationTime,
                allProperties.PressureEquilibrationTimeProperty);
            SetGCNotReadyActionParameterToTheMethod(allProperties);
            // Ready conditions for manifold and transfer line are written only when that zone's
            // temperature control is enabled.
            SetAValueAsBoolToTheMethodWithAControl(
                m_CurrentMethod.DeviceMethodManager.Cycle.Temperatures.ManifoldTemperature.ReadyConditions,
                allProperties.WaitForManifoldTempReadyProperty,
                m_CurrentMethod.DeviceMethodManager.Cycle.Temperatures.ManifoldTemperatureEnable.Value);
            SetAValueAsBoolToTheMethodWithAControl(
                m_CurrentMethod.DeviceMethodManager.Cycle.Temperatures.TransferLineTemperature.ReadyConditions,
                allProperties.WaitForTransferLineTempReadyProperty,
                m_CurrentMethod.DeviceMethodManager.Cycle.Temperatures.TransferLineTemperatureEnable.Value);

            // The method is sent even when some writes failed; the exception comes only after the
            // send.
            m_MasterDevice.SendMethod((MethodManager)m_CurrentMethod);

            if (m_AnExceptionOccuredinTheSendMethod)
                throw new DriverException(m_MethodParameterListError.ToString());
        }

        /// <summary>
        /// Waits for readiness, opens a device sequence, replaces the vial queue with the
        /// subsequence's vials in list order, sets the expected run count, resets the finished
        /// count, enables injection checks and autorun, then starts with the repetition count. Vial
        /// numbers and the repetition are cast to short.
        /// </summary>
        public void StartAnalysis(Subsequence subsequence)
        {
            try
            {
                WaitReady();
                m_CurrentSubsequence = subsequence;
                m_MasterDevice.BeginDeviceSequence();
                m_MasterDevice.ClearQueueVial();
                foreach (var vial in subsequence.VialList)
                {
                    m_MasterDevice.QueueVial((short)vial);
                }
                // StartIndex 1 and EndIndex 10 give 10 expected runs.
                m_RunNumberInSubsequence = subsequence.EndIndex - subsequence.StartIndex + 1;
                m_RunInSubsequenceFinished = 0;
                m_CheckInjection = true;
                m_MasterDevice.AutorunEnable = true;
                m_MasterDevice.StartCustomAnalysis((short)subsequence.Repetition);
            }
            catch (Exception ex)
            {
                // Any failure is rethrown as DriverException whose text is the start-failure
                // header followed by the original message; the original exception object is not
                // attached.
                StringBuilder message = new StringBuilder();
                message.AppendLine(string.Format(CultureInfo.CurrentCulture, Resources.UnableToStartAnalysis));
                message.Append(ex.Message);
                throw new DriverException(message.ToString());
            }
        }

        /// <summary>
        /// Aborts on the device, closes the sequence, then sets the flag that ends any WaitReady
        /// loop in progress and makes later WaitReady calls return at once until
        /// SendMethodToInstrument clears it.
        /// </summary>
        public void AbortAnalysis()
        {
            m_MasterDevice.AbortAnalysis();
            m_MasterDevice.EndDeviceSequence();
            m_AnalysisAborted = true;
        }

        /// <summary>
        /// Sends a single end-of-cycle request; no local counters or flags change here.
        /// </summary>
        public void StopSequenceAfterCurrentSample()
        {
            m_MasterDevice.EndCycleAnalysis();
        }

        /// <summary>
        /// Returns the monitor's barcode string as it stands at call time.
        /// </summary>
        public string ReadBarCode()
        {
            return m_MasterDevice.Monitor.CurrentBarcodeStr.Value;
        }

        /// <summary>
        /// Raised at each end of purge through OnPurgeFinished.
        /// </summary>
        public event EventHandler PurgeFinished;
        /// <summary>
        /// Raised while injection checks are on, when the remote start-out flag reads true.
        /// </summary>
        public event EventHandler InjectionDone;
        /// <summary>
        /// Raised by ReportAlarm with newly read alarms and by the abort handler with a single
        /// error alarm.
        /// </summary>
        public event EventHandler<AlarmChangedEventArgs> AlarmChanged;

        #endregion

        /// <summary>
        /// Rounding digits for pressure values in the setup unit: 4 for bar, 3 for psi, 2 for kPa,
        /// and 3 for any other unit. The table is built in Initialize.
        /// </summary>
        private int GetDigitsForPressureProperty()
        {
            if(m_DigitsPerPressureUnit.ContainsKey(m_UsedPressureUnitType))
                return m_DigitsPerPressureUnit[m_UsedPressureUnitType];
            return 3;
        }

        /// <summary>
        /// Rounds the monitor value with Convert.ToInt32, which rounds to the nearest integer with
        /// halves going to even, so 2.6 gives 3 and 2.5 gives 2. A value that is no defined abort
        /// type, or a type without a message, gives an empty string.
        /// </summary>
        private string GetAbortTypeErrorMessage(double value)
        {
            var intValue = Convert.ToInt32(value);
            if (Enum.IsDefined(typeof (AbortTypes), intValue))
            {
                var type = (AbortTypes) intValue;
                if (m_AbortTypesErrorMessages.ContainsKey(type))
                    return m_AbortTypesErrorMessages[type];
            }
            return string.Empty;    
        }

        /// <summary>
        /// Translates each of the device's ten carousel step constants one to one into a driver
        /// step; any other constant maps to Unknown instead of throwing.
        /// </summary>
        private static CarouselSlotStep ConvertCarouselSlotStepConstants(CarouselSlotStepConstants step)
        {
            switch (step)
            {
                case CarouselSlotStepConstants.TQVialEquilibrationStep:
                    return CarouselSlotStep.VialEquilibration;
                case CarouselSlotStepConstants.TQVialPressurizationStep:
                    return CarouselSlotStep.VialPressurizationStep;
                case CarouselSlotStepConstants.TQVialPressEquilibrationStep:
                    return CarouselSlotStep.VialPressEquilibrationStep;
                case CarouselSlotStepConstants.TQLoopFillStep:
                    return CarouselSlotStep.LoopFillStep;
                case CarouselSlotStepConstants.TQLoopEquilibrationStep:
                    return CarouselSlotStep.LoopEquilibrationStep;
                case CarouselSlotStepConstants.TQInjectionStep:
                    return CarouselSlotStep.InjectionStep;
                case CarouselSlotStepConstants.TQVialVentingStep:
                    return CarouselSlotStep.VialVentingStep;
                case CarouselSlotStepConstants.TQPurgeStep:
                    return CarouselSlotStep.PurgeStep;
                case CarouselSlotStepConstants.TQVialRemovingVialStep:
                    return CarouselSlotStep.VialRemovingVialStep;
                case CarouselSlotStepConstants.TQVialEndStep:
                    return CarouselSlotStep.VialEndStep;
                default:
                    return CarouselSlotStep.Unknown;
            }
        }

        #region Dispose
        /// <summary>
        /// Runs only when Dispose() was never called, because Dispose suppresses finalization; it
        /// passes false to the shared disposal routine.
        /// </summary>
        ~TriPlus300HS()
        {
            Dispose(false);
        }

        /// <summary>
        /// Passes true to the shared disposal routine and then suppresses finalization, so the
        /// finalizer does not run a second pass.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
        #endregion

    }
}
