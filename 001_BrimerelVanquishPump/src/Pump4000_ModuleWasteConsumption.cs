/*
 * Tracks how full a pump's waste bottle is, either from firmware volume counters or from an SLM
 * connection, and writes audit warnings and errors as the limits are reached. Init creates the
 * device symbols (level, warning and error limits, remaining time) and subscribes to events, and
 * Connect then arms the checks. Status packages from the communication link fill per-flow-unit
 * counters, which UpdateValues turns into the level, the remaining time and limit messages.
 * Writing the level sends reset commands back to the firmware. When two flow units share bottles,
 * the counters, resets and batch-preflight estimates of both units are combined. While an SLM
 * channel is mapped to the waste, the level comes from SLM events and the counter path is skipped.
 */
using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.Symbols;
using CmHelpers;
using Brimerel.Vanquish.Utils;
using Brimerel.Vanquish.Pump.Helper_Classes;

namespace Brimerel.Vanquish.Pump
{
	/// <summary>
	/// This class implements an object that represents on or more properties related to the volume of waste.
	/// </summary>
	/// <remarks>
	/// Every time a module is connected/disconnected/modified, the object corresponding to this class
	/// gets an update with the parameters related to waste and creates/destroys/updates
	/// the corresponding symbols. This needs to be performed on  the  Connect().
	/// </remarks>
	internal class Pump4000_ModuleWasteConsumption : IVanquish_Module
	{
		#region Constants

		private const double CDisabled = 0;

		/// <summary>
		/// Value used for an unknown remaining time
		/// </summary>
		private const double c_unknown = 1000;

		/// <summary>
		/// Empty value
		/// </summary>
		private const double c_empty = 0;

		private const double c_elapsed = 0;

		/// <summary>
		/// infinite value is also a constant representing infinite value
		/// </summary>
		private const double c_infinite = 0;

		/// <summary>
		/// Number of milliliters per liter.
		/// </summary>
		private const double CMilliLitersPerLiter = 1000.0;

		#endregion

		/// <summary>
		/// Passed as a type to the warning-limit property created in Init; its only member maps 0
		/// to the name Disable.
		/// </summary>
		private enum Limits
		{
			Disable = 0,
		}

		#region Data members.

		/// <summary>
		/// Driver of the interface related with this object (created by all the interfaces)
		/// </summary>
		private IVanquishPump_DriverInfo m_Driver;
		/// <summary>
		/// Omni Driver information object
		/// </summary>
		private IDriverInfo m_DriverInfo;
		/// <summary>
		/// VanquishCommunication link to driver (interface)
		/// </summary>
		private IVanquish_CommunicationLink m_CommLink;
		/// <summary>
		/// The device on which this object creates  the properties for waste.
		/// </summary>
		private IDevice m_DDKDevice;

		/// <summary>
		/// Indexed by flow unit (ThisFlowUnitIndex or SecondFlowUnitIndex). An entry may be null
		/// when that unit is absent.
		/// </summary>
		private IVanquishPump_FlowHandlerModule[] m_flowHandlerModule;
		/// <summary>
		/// Symbol names built in the constructor from each unit's FlowIndex and matched against
		/// incoming status packages; they stay null where the unit entry is null.
		/// </summary>
		private string[] m_internalWellnessPolicyName;
		private string[] m_totalConsumptionName;
		private string[] m_resetCommand;
		private string[] m_internalFlowStr;

		/// <summary>
		/// Each property here receives every status package in OnStatusChange before the waste
		/// symbols are checked.
		/// </summary>
		private Queue<IVanquish_Property> m_parameterQueue;

		/// <summary>
		/// WasteLevel struct: its Value is the shown level and its ErrorLimit property backs
		/// m_prop_Limit.
		/// </summary>
		private IStruct m_struct;
		private IDoubleProperty m_prop_WasteValue;
		/// <summary>
		/// Warning limit given as a percentage of the error limit; WarningLimitInLiter turns it
		/// into a volume.
		/// </summary>
		private Vanquish_PropertyDouble m_prop_Warning;
		private Vanquish_PropertyDouble m_prop_Limit;
		/// <summary>
		/// Minutes until the error limit is reached at the current flow, or c_unknown when that
		/// cannot be computed.
		/// </summary>
		private IDoubleProperty m_prop_RemainTime;

		/// <summary>
		/// Per-unit counter value at the last reset, already divided by 1000. It is null until its
		/// status arrives or when the reply lacks the value.
		/// </summary>
		private double?[] m_valueLastReset;
		private double?[] m_currentValue;
		/// <summary>
		/// Per-unit flow, with the raw value divided by 1,000,000.
		/// </summary>
		private double?[] m_currentFlow;

		/// <summary>
		/// Flag that tells if the info from the module is used.
		/// </summary>
		private bool m_connected;
		/// <summary>
		/// Set once the warning message is written so it is not repeated on every status. Connect,
		/// a level write or a change to either limit clears it.
		/// </summary>
		private bool m_suppressWarning;
		/// <summary>
		/// Set once the error message is written. Only Connect, a level write or an error-limit
		/// change clear it.
		/// </summary>
		private bool m_suppressError;
		/// <summary>
		/// True only when bottles are shared and both units' devices have the same InstrumentMap.
		/// In that case both units' preflight updates are summed before the check.
		/// </summary>
		private bool m_sharedOnSameInstrument;

		private int m_flowUnitIndex;

		/// <summary>
		/// True only if shared bottles were requested and the other unit's entry exists. It decides
		/// whether both units' counters are summed and both units are reset.
		/// </summary>
		private bool m_sharedBottles;
		
		#endregion

		#region SLM Member
		/// <summary>
		/// May be null; then no SLM events are subscribed.
		/// </summary>
		private SlmConnection m_SlmConnection;
		/// <summary>
		/// Holds "Waste" while an SLM channel is mapped to the waste and is empty otherwise.
		/// SlmModeActive reads it.
		/// </summary>
		IStringProperty m_prop_SlmSource;

		/// <summary>
		/// Waste volume expected from the queued batch, summed from preflight updates. It stays
		/// null until ResetForBatchPreflightBegin sets it to 0.
		/// </summary>
		private double? m_solventNeededMilliLiter;
		/// <summary>
		/// Marks that the first of the two pumps' preflight updates has arrived when both share one
		/// instrument.
		/// </summary>
		private bool m_firstUpdateReceived;

		private bool m_blockCheckForSharedSync;

		/// <summary>
		/// Limits delivered by SLM events, used instead of the property values while SLM mode is
		/// active. A value of 0 means no limit.
		/// </summary>
		private double m_WarningLimitFromSLM;
		private double m_ErrorLimitFromSLM;
		#endregion

		#region Properties

		/// <summary>
		/// Null until Init stores the driver info.
		/// </summary>
		private IDDK DDK
		{
			get { return  m_DriverInfo?.DDK; }
		}

		private IDevice MainDDKDevice
		{
			get { return  m_DriverInfo?.DDKMainDevice; }
		}

		private VanquishPump_ConfigurationParser Cfg
		{
			get
			{
				if (m_Driver == null) return null;
				return m_Driver.Cfg;
			}
		}

		#endregion

		#region Contructor

		/// <summary>
		/// Needs at least two entries in flowHandlerModule, because the other unit's slot is always
		/// read, and a non-null entry at flowUnitIndex, whose handler Init uses.
		/// </summary>
		internal Pump4000_ModuleWasteConsumption(IVanquishPump_FlowHandlerModule[] flowHandlerModule, int flowUnitIndex, bool sharedBottles, SlmConnection slmConnection)
		{
			m_flowHandlerModule = flowHandlerModule;
			m_SlmConnection = slmConnection;
			
			m_internalFlowStr = new string[m_flowHandlerModule.Length];
			m_internalWellnessPolicyName = new string[m_flowHandlerModule.Length];
			m_totalConsumptionName = new string[m_flowHandlerModule.Length];
			m_resetCommand = new string[m_flowHandlerModule.Length];
			m_valueLastReset = new double?[m_flowHandlerModule.Length];
			m_currentValue = new double?[m_flowHandlerModule.Length];
			m_currentFlow = new double?[m_flowHandlerModule.Length];

			for (int i = 0; i < m_flowHandlerModule.Length; i++)
			{
				if (m_flowHandlerModule[i] != null)
				{
					// For FlowIndex 2 these become Flow2.Value, Flow2.WasteVolume,
					// Flow2.TotalVolume and Flow2.WasteVolumeReset.
					m_internalFlowStr[i] = string.Format("Flow{0:d}.Value", m_flowHandlerModule[i].FlowIndex);
					m_internalWellnessPolicyName[i] = string.Format("Flow{0:d}.WasteVolume", m_flowHandlerModule[i].FlowIndex);
					m_totalConsumptionName[i] = string.Format("Flow{0:d}.TotalVolume", m_flowHandlerModule[i].FlowIndex);
					m_resetCommand[i] = string.Format("Flow{0:d}.WasteVolumeReset", m_flowHandlerModule[i].FlowIndex);
				}
			}
			// Must be set before the next line, because SecondFlowUnitIndex is derived from it.
			m_flowUnitIndex = flowUnitIndex;
			m_sharedBottles = sharedBottles && m_flowHandlerModule[SecondFlowUnitIndex] != null;

			m_sharedOnSameInstrument = m_sharedBottles && m_flowHandlerModule[ThisFlowUnitIndex].DDKDevice.InstrumentMap == m_flowHandlerModule[SecondFlowUnitIndex].DDKDevice.InstrumentMap;
			m_parameterQueue = new Queue<IVanquish_Property>();
			m_connected = false;
		}

		#endregion

		#region IVanquish_Module Members

		/// <summary>
		/// Must run before Connect and before any status package arrives, because it creates the
		/// symbols that OnStatusChange and UpdateValues write to.
		/// </summary>
		public void Init(IDriverInfo driverInfo, IVanquish_CommunicationLink commLink, IDevice owner)
		{
			m_Driver = driverInfo as IVanquishPump_DriverInfo;
			m_DriverInfo = driverInfo;
			m_CommLink = commLink;
			m_DDKDevice = owner;
			UnitConversion UC = new UnitConversion();

			//
			// create the struct WasteLevel
			//
			ITypeDouble WasteType = DDK.CreateDouble(0.0, 100.0, 3);
			WasteType.Unit = UC.PhysUnitName(UnitConversion.PhysUnitEnum.ID_VOLM);
			WasteType.AddNamedValue("Empty", c_empty);
			// The limit type copies the level's range and digits. Disable and Infinite both name
			// 0, and a limit of 0 turns the limit checks off, since they require a positive limit.
			ITypeDouble WasteParamType = DDK.CreateDouble(WasteType.Minimum.Value, WasteType.Maximum.Value, WasteType.Digits);
			WasteParamType.AddNamedValue("Disable", c_empty);
			WasteParamType.Unit = WasteType.Unit;
			WasteParamType.AddNamedValue("Infinite", c_infinite);

			m_struct = owner.CreateStruct("WasteLevel", Properties.Resources.HID_WasteLevelStruct);
			m_prop_WasteValue = m_struct.CreateStandardProperty(StandardPropertyID.Value, WasteType);
			m_prop_WasteValue.HelpText = Properties.Resources.HID_WasteLevel;
			// Writable so a user can set the level. The write is turned into a reset command by
			// m_prop_Value_OnSetProperty.
			m_prop_WasteValue.Writeable = true;
			m_prop_WasteValue.AuditLevel = AuditLevel.Action | VanquishUtilities.AuditLog | VanquishUtilities.AuditTrail;
			m_prop_WasteValue.OnSetProperty += m_prop_Value_OnSetProperty;
			m_prop_WasteValue.Update(c_empty);
			m_struct.DefaultGetProperty = m_prop_WasteValue;
			m_struct.DefaultSetProperty = m_prop_WasteValue;

			m_prop_Warning = new Vanquish_PropertyDouble(DDK, owner, "WasteWarningLimit", Properties.Resources.HID_WasteLevelWarning, VanquishUtilities.AuditLog|VanquishUtilities.AuditTrail|AuditLevel.Action, 0.0, 100.0, 1, UC.PhysUnitName(UnitConversion.PhysUnitEnum.ID_PERCENT), typeof(Limits));
			// Tied to this unit's WasteVolume symbol, whose status reaches it through
			// OnStatusChange.
			m_prop_Warning.InitSymbol(commLink, m_internalWellnessPolicyName[ThisFlowUnitIndex], 5, false, 0.0, 10.0); // real default == 10%
			m_prop_Warning.ValueUpdated += new ValueUpdatedEventHandler(m_prop_Warning_ValueUpdated);
			m_prop_Warning.Property.Update(c_empty);

			IDoubleProperty prop_Limit = m_struct.CreateStandardProperty(StandardPropertyID.ErrorLimit, WasteParamType);
			prop_Limit.AuditLevel = AuditLevel.Action | VanquishUtilities.AuditLog | VanquishUtilities.AuditTrail;
			prop_Limit.HelpText = Properties.Resources.HID_WasteLevelError;
			// The struct's ErrorLimit property is wrapped so it follows the same WasteVolume
			// symbol as the warning limit.
			m_prop_Limit = new Vanquish_PropertyDouble(prop_Limit);
			m_prop_Limit.InitSymbol(commLink, m_internalWellnessPolicyName[ThisFlowUnitIndex], 6, false, 0.0, c_unknown);
			m_prop_Limit.ValueUpdated += new ValueUpdatedEventHandler(m_prop_Limit_ValueUpdated);
			m_prop_Limit.Property.Update(c_empty);

			// Remaining time in minutes, from 0 to 999.9, with the name Unknown for c_unknown.
			ITypeDouble timeType = DDK.CreateDouble(0.0, 999.9, 1);
			timeType.Unit = UC.PhysUnitName(UnitConversion.PhysUnitEnum.ID_MIN);
			timeType.AddNamedValue("Unknown", c_unknown);

			m_prop_RemainTime = m_DDKDevice.CreateProperty("WasteRemainTime", Properties.Resources.HID_RemainTimeWaste, timeType);
			m_prop_RemainTime.Writeable = false;
			m_prop_RemainTime.Update(c_unknown);

			// When both units share bottles on one instrument, both units' preflight handlers
			// report here so the batch estimate covers both pumps. Otherwise only this unit's
			// handler reports.
			if (m_sharedOnSameInstrument)
			{
				m_flowHandlerModule[ThisFlowUnitIndex].MyEluentConsumptionHandler.OnBatchPreflightEluentConsumptionUpdate += MyFlowRampHandler_OnBatchPreflightEluentConsumptionUpdate;
				m_flowHandlerModule[SecondFlowUnitIndex].MyEluentConsumptionHandler.OnBatchPreflightEluentConsumptionUpdate += MyFlowRampHandler_OnBatchPreflightEluentConsumptionUpdate;
			}
			else
			{
				m_flowHandlerModule[ThisFlowUnitIndex].MyEluentConsumptionHandler.OnBatchPreflightEluentConsumptionUpdate += MyFlowRampHandler_OnBatchPreflightEluentConsumptionUpdate;
			}

			if (m_SlmConnection != null)
			{
				m_SlmConnection.ErrorLimitChanged += M_SlmConnection_ErrorLimitChanged;
				m_SlmConnection.WarningLimitChanged += M_SlmConnection_WarningLimitChanged;
			}

			CreateSLMSourcePropertySubscribeToSlmEvents();
		}

		/// <summary>
		/// Connect to module, enable it, subscribe to updates from hardware
		/// </summary>
		/// <returns>True when successful</returns>
		public bool Connect()
		{
			// Clearing the suppress and block flags re-arms both limit messages. UpdateValues then
			// recomputes from any counters stored while disconnected.
			m_connected = true;
			m_suppressWarning = false;
			m_suppressError = false;
			m_blockCheckForSharedSync = false;
			UpdateValues();
			return true;
		}

		/// <summary>
		/// Disconnect and disable module so that it does not respond to parameter changes
		/// </summary>
		/// <returns>True when successful</returns>
		public bool Disconnect()
		{
			// Counters still update in OnStatusChange, but UpdateValues, limit handlers and
			// preflight checks stay idle until Connect.
			m_connected = false;
			return true;
		}

		/// <summary>
		/// Returns available to inject status
		/// </summary>
		/// <returns></returns>
		public bool ReadyForInject()
		{
			// Always true, so the waste level never holds back an injection. Overflow is reported
			// only through audit messages.
			return true;
		}

		public string ModuleName()
		{
			return "";
		}


		/// <inheritdoc />
		public IDevice DDKDevice
		{
			get { return m_DDKDevice; }
		}

		/// <summary>
		/// Callback from Comms link with updates from logical device (interface)
		/// </summary>
		/// <param name="package">Status object with updates from hardware</param>
		public void OnStatusChange(VanquishCommPackage package)
		{
			// Queued properties see every package first, whatever symbol it comes from.
			foreach (IVanquish_Property item in m_parameterQueue)
			{
				if (item == null) continue;

				item.UpdateParameter(package);
			}
			bool changeValue = false;
			// At most one branch handles a package. The other unit's symbols are matched only when
			// bottles are shared.
			if (package.IsStatusFromProperty(m_internalWellnessPolicyName[ThisFlowUnitIndex]))
			{
				// The reset counter is read from position 3 of the reply and divided by 1000 like
				// the other counters, so 2500 becomes 2.5.
				int? value_ul = VanquishUtilities.GetIntParameterFromResponse(package.Response, 3);
				m_valueLastReset[ThisFlowUnitIndex] = value_ul == null? (double?)null: value_ul.Value / CMilliLitersPerLiter;
				// In SLM mode the limits are held at 0, so firmware values must not overwrite
				// them.
				if (!SlmModeActive)
				{
					m_prop_Limit.UpdateParameter(package);
					m_prop_Warning.UpdateParameter(package);
				}

				changeValue = true;
			}
			else if (package.IsStatusFromProperty(m_totalConsumptionName[ThisFlowUnitIndex]))
			{
				int? value_ul = VanquishUtilities.GetIntParameterFromResponse(package.Response);
				m_currentValue[ThisFlowUnitIndex] = value_ul == null? (double?)null: value_ul.Value / CMilliLitersPerLiter;
				changeValue = true;
			}
			else if (package.IsStatusFromProperty(m_internalFlowStr[ThisFlowUnitIndex]))
			{
				int? value_nl = VanquishUtilities.GetIntParameterFromResponse(package.Response);
				// For example, 500000 becomes 0.5.
				m_currentFlow[ThisFlowUnitIndex] = value_nl == null ? (double?)null : value_nl.Value / 1000000.0; // per min;
				changeValue = true;
			}
			else if (m_sharedBottles && package.IsStatusFromProperty(m_internalWellnessPolicyName[SecondFlowUnitIndex]))
			{
				int? value_ul = VanquishUtilities.GetIntParameterFromResponse(package.Response, 3);
				m_valueLastReset[SecondFlowUnitIndex] = value_ul == null ? (double?)null : value_ul.Value / CMilliLitersPerLiter;
				changeValue = true;
			}
			else if (m_sharedBottles && package.IsStatusFromProperty(m_totalConsumptionName[SecondFlowUnitIndex]))
			{
				int? value_ul = VanquishUtilities.GetIntParameterFromResponse(package.Response);
				m_currentValue[SecondFlowUnitIndex] = value_ul == null ? (double?)null : value_ul.Value / CMilliLitersPerLiter;
				changeValue = true;
			}
			else if (m_sharedBottles && package.IsStatusFromProperty(m_internalFlowStr[SecondFlowUnitIndex]))
			{
				int? value_nl = VanquishUtilities.GetIntParameterFromResponse(package.Response);
				m_currentFlow[SecondFlowUnitIndex] = value_nl == null ? (double?)null : value_nl.Value / 1000000.0; // per min;
				changeValue = true;
			}

			// While disconnected the counters are stored but nothing is published or checked.
			if (changeValue && m_connected)
			{
				UpdateValues();
			}
		}

		public void OnRevoked(IPort_User port)
		{
			// Protocol says to remove all symbols delecated to,
			// but the symbols are removed when the Interface (driver) and its corresponding
			// modules are disposed.  And that happens when the devices is disabled.
		}

		public IEnumerable<IVanquish_Module> ChildModules
		{
			get { return null; }
		}

		#endregion

		/// <summary>
		/// Starts a new batch estimate: the accumulator becomes 0 and the two-pump handshake starts
		/// over.
		/// </summary>
		internal void ResetForBatchPreflightBegin()
		{
			m_solventNeededMilliLiter = 0.0;
			m_firstUpdateReceived = false;
		}

		private void MyFlowRampHandler_OnBatchPreflightEluentConsumptionUpdate(object sender, ConsumptionCalculationArgs args)
		{
			// A missing ConsumptionRateAfterBatch ends the update, even though only
			// TotalFlowInBatch is summed below.
			if (!m_connected || args == null || args.ConsumptionRateAfterBatch == null)
			{
				return;
			}
			IEluentConsumptionCalculation sendingConsumption = sender as IEluentConsumptionCalculation;
			bool from1Pump = sendingConsumption != null && sendingConsumption == m_flowHandlerModule[ThisFlowUnitIndex].MyEluentConsumptionHandler;
			m_Driver.DumpWithSource("WasteConsumptionCalculation", "BatchPreflightWasteUpdate in FlowUnit {0:d}: Solvent {1:f3} + {2:f3}, Update from {3} pump, Shared: {4}", ThisFlowUnitIndex + 1, m_solventNeededMilliLiter, args.TotalFlowInBatch, from1Pump? "this" : "other", m_sharedBottles ? m_sharedOnSameInstrument? (m_firstUpdateReceived ? "Second" : "First") : "Two instruments" : "No");
			// If ResetForBatchPreflightBegin has not run, the accumulator is null and stays null,
			// so the check below finds nothing to report.
			m_solventNeededMilliLiter = m_solventNeededMilliLiter + args.TotalFlowInBatch;
			// With shared bottles on one instrument, the first update only accumulates and the
			// check runs from the second update on. For example, 1500 and then 2500 arrive and the
			// check sees 4000.
			if (m_sharedOnSameInstrument && !m_firstUpdateReceived)
			{
				m_firstUpdateReceived = true;
			}
			else
			{
				PublishErrorWarningMessageIfWasteOverflowExpectedForQueue();
			}
		}

		private void PublishErrorWarningMessageIfWasteOverflowExpectedForQueue()
		{
			double? solventNeededLiter = (m_solventNeededMilliLiter / CMilliLitersPerLiter);
			// The check uses the room left below the error limit. For example, limit 10, level 7
			// and 4000 needed give 4 > 3, so an error is reported with 3 as the room left.
			if (ErrorLimitInLiter > 0 && m_prop_WasteValue.Value != null && solventNeededLiter != null && solventNeededLiter > (ErrorLimitInLiter - m_prop_WasteValue.Value))
			{
				ITypeDouble limitPropType = m_prop_Limit.Property.ValueType as ITypeDouble;
				string unit = limitPropType == null ? string.Empty : limitPropType.Unit;
				string errMsg = string.Empty;
				// If the level is already at or above the limit, the plain waste-level error is
				// written instead of the not-enough-room message.
				if (ErrorLimitInLiter > m_prop_WasteValue.Value.Value)
				{
					errMsg = string.Format(Properties.Resources.ErrPf_Not_EnoughWaste_F, solventNeededLiter, unit, ErrorLimitInLiter - m_prop_WasteValue.Value.Value);
				}
				else
				{
					errMsg = string.Format(Properties.Resources.ErrorWasteLevel_F, ErrorLimitInLiter, unit);
				}
				// Shared bottles report on the main device, and a single unit reports on its own
				// device.
				if (m_sharedBottles)
				{
					MainDDKDevice.AuditMessage(AuditLevel.Error, errMsg);
				}
				else
				{
					m_DDKDevice.AuditMessage(AuditLevel.Error, errMsg);
				}
			}
		}

		// Event from the property itself, its written in the DDK property, therefore its
		// sent by the connecting peer.
		private void m_prop_Value_OnSetProperty(SetPropertyEventArgs args)
		{
			// Writing a level L sends -L as the reset value, so writing 2.5 sends -2.5. Both flags
			// are cleared so the messages can fire again for the new level.
			SetDoublePropertyEventArgs doubleArgs = args as SetDoublePropertyEventArgs;
			if (doubleArgs.NewValue != null)
			{
				SendResetCommand(args.RunContext.UserInfo.Name, -doubleArgs.NewValue.Value);
				m_suppressWarning = false;
				m_suppressError = false;
			}
		}

		/// <summary>
		/// Subtracting 0.5 before the cast to int, which truncates toward zero, rounds a negative
		/// level to the nearest whole unit. For example, -2.5 gives -2500.5, which is sent as
		/// -2500. With shared bottles the value is halved and the same amount goes to both units:
		/// -2500 / 2 - 0.5 = -1250.5, sent as -1250 to each.
		/// </summary>
		private void SendResetCommand(string userName, double newLevel)
		{
			// Set/reset last reset with delta
			// Firmware command is  ul, therefore for Liters it's  * 1000 - 0.5;
			// The user name is quoted.
			int newLevelInMicroLiter = (m_sharedBottles? ((int)((newLevel * CMilliLitersPerLiter) / 2 - 0.5)): (int)(newLevel * CMilliLitersPerLiter - 0.5));
			// While the shared reset is in progress, the limit checks in UpdateValues are skipped.
			// Otherwise a status arriving between the two resets would pair one new reset value
			// with one old one. Any reply to the second unit's reset clears this flag.
			m_blockCheckForSharedSync = m_sharedBottles;
			// The arguments are the user name in double quotes, with any quotes inside it removed,
			// then a comma and the integer, for example "name",-2500.
			VanquishCommPackage package_First = new VanquishCommPackage(m_resetCommand[ThisFlowUnitIndex], "\"" + (userName ?? string.Empty).Replace("\"", string.Empty) + "\"," + Convert.ToString(newLevelInMicroLiter), OnSendResetCommandCallback);
			m_CommLink.TaskSend(package_First);
			
			if (m_sharedBottles)
			{
				VanquishCommPackage package_Second = new VanquishCommPackage(m_resetCommand[SecondFlowUnitIndex], "\"" + (userName ?? string.Empty).Replace("\"", string.Empty) + "\"," + Convert.ToString(newLevelInMicroLiter), OnSendResetCommandCallback);
				m_CommLink.TaskSend(package_Second);
			}
		}

		private void OnSendResetCommandCallback(VanquishCommPackage cmd)
		{
			// On an error the reply is handed to ParseErrorMessage, which writes its message.
			if (cmd.Result == ECommunicationResults.Error)
			{
				ParseErrorMessage.ParseAndWriteMessage(m_CommLink, cmd.Response);
			}
			if (cmd.IsStatusFromProperty(m_resetCommand[SecondFlowUnitIndex]))
			{
				m_blockCheckForSharedSync = false;
			}
		}



		/// <summary>
		/// A changed error limit re-arms both messages and re-evaluates against the new limit.
		/// </summary>
		private void m_prop_Limit_ValueUpdated(object sender, ValueUpdatedEventArgs args)
		{
			ValueUpdatedEventArgsDouble dArgs = args as ValueUpdatedEventArgsDouble;
			if (m_connected && dArgs != null)
			{
				m_suppressWarning = false;
				m_suppressError = false;
				UpdateValues();
			}
		}

		/// <summary>
		/// Only the warning is re-armed here, since the error threshold is unchanged.
		/// </summary>
		private void m_prop_Warning_ValueUpdated(object sender, ValueUpdatedEventArgs args)
		{
			ValueUpdatedEventArgsDouble dArgs = args as ValueUpdatedEventArgsDouble;
			if (m_connected && dArgs != null)
			{
				m_suppressWarning = false;
				UpdateValues();
			}
		}

		#region SLM

		/// <summary>
		/// Creates Waste_SlmSource, a string of up to 50 characters. SlmModeActive reads its value,
		/// so it has to exist before any channel mapping arrives.
		/// </summary>
		private void CreateSLMSourcePropertySubscribeToSlmEvents()
		{
			ITypeString valueType = m_Driver.DDK.CreateString(50);
			m_prop_SlmSource = m_DDKDevice.CreateProperty("Waste_SlmSource", Brimerel.Vanquish.Pump.Properties.Resources.HID_SlmChannel, valueType);
			m_prop_SlmSource.AuditLevel = AuditLevel.Control | AuditLevel.Audit | AuditLevel.Trace;
			if (m_SlmConnection != null)
			{
				m_SlmConnection.ChannelMappingChanged += SlmConnectionOnChannelMappingChanged;
			}

		}

		private void SlmConnectionOnChannelMappingChanged(SlmConnection.ChannelMappingChangedEventArgs args)
		{
			// The previous mode is captured first so that only a real change of mode triggers the
			// subscription work below.
			bool wasSlmActive = SlmModeActive;

			// The property holds "Waste" only if the mapping has a Waste entry that is not
			// NotUsed.
			if (args.ChannelMapping.ContainsKey("Waste") && args.ChannelMapping["Waste"] != SlmConnection.NotUsed)
			{
				m_prop_SlmSource.Update("Waste");
			}
			else
			{
				m_prop_SlmSource.Update(string.Empty);
			}

			if (m_SlmConnection != null && SlmModeActive != wasSlmActive)
			{
				if (SlmModeActive)
				{
					// On entering SLM mode the level comes from SLM events, and both firmware
					// limits are sent as 0 and shown as 0.
					m_SlmConnection.SolventLevelChanged += SlmConnectionOnFluidLevelChanged;
					m_prop_Warning.SendNewValue(0);
					m_prop_Warning.Property.Update(c_empty);
					m_prop_Limit.SendNewValue(0);
					m_prop_Limit.Property.Update(c_empty);
				}
				else
				{
					// On leaving SLM mode SLM levels are no longer taken, and the level is
					// recomputed from the firmware counters.
					m_SlmConnection.SolventLevelChanged -= SlmConnectionOnFluidLevelChanged;
					UpdateValues();
				}
			}
			NotifyDiagnosticsAboutSolventInformation();
		}

		private void SlmConnectionOnFluidLevelChanged(SlmConnection.SolventLevelChangedEventArgs args)
		{
			// Only events for the Waste channel count, and only while SLM mode is active.
			if (args != null && args.PumpChannel == "Waste" && SlmModeActive)
			{
				m_prop_WasteValue.Update(args.SolventLevel);
				NotifyDiagnosticsAboutSolventInformation();
			}
		}

		private void M_SlmConnection_WarningLimitChanged(SlmConnection.WarningLimitChangedEventArgs args)
		{
			if (args != null && args.PumpChannel == "Waste" && SlmModeActive)
			{
				// A null limit becomes 0. Limit events that arrive before SLM mode is active are
				// dropped.
				m_WarningLimitFromSLM = args.WarningLimit == null? 0 : args.WarningLimit.Value;
			}
		}

		private void M_SlmConnection_ErrorLimitChanged(SlmConnection.ErrorLimitChangedEventArgs args)
		{
			if (args != null && args.PumpChannel == "Waste" && SlmModeActive)
			{
				m_ErrorLimitFromSLM = args.ErrorLimit == null? 0 : args.ErrorLimit.Value;
				NotifyDiagnosticsAboutSolventInformation();
			}
		}

		public bool SlmModeActive
		{
			get
			{
				// Active when the source property holds a non-empty value that does not contain
				// NotUsed.
				return m_prop_SlmSource != null && !string.IsNullOrEmpty(m_prop_SlmSource.Value) && !m_prop_SlmSource.Value.Contains(SlmConnection.NotUsed);
			}
		}
		#endregion

		private void UpdateValues()
		{
			double? consumption = null;
			// In SLM mode the level and limits come from SLM events, so nothing here is recomputed
			// or checked.
			if (SlmModeActive)
			{
				return;
			}

			if (m_sharedBottles)
			{
				if (m_currentValue[ThisFlowUnitIndex] != null && m_valueLastReset[ThisFlowUnitIndex] != null &&
					m_currentValue[SecondFlowUnitIndex] != null && m_valueLastReset[SecondFlowUnitIndex] != null)
				{
					// For example, current values 12.0 and 8.0 with reset values 10.0 and 7.5 give
					// 2.5. A zero or negative result is shown as Empty.
					consumption = m_currentValue[ThisFlowUnitIndex] + m_currentValue[SecondFlowUnitIndex] - m_valueLastReset[ThisFlowUnitIndex] - m_valueLastReset[SecondFlowUnitIndex];
					if (consumption > 0.0)
					{
						m_prop_WasteValue.Update(consumption);
					}
					else
					{
						m_prop_WasteValue.Update(c_empty);
					}
					
					// Null if either unit's flow is unknown, which leads to Unknown below.
					double? totalFlow = m_currentFlow[ThisFlowUnitIndex] + m_currentFlow[SecondFlowUnitIndex];

					if (totalFlow != null && totalFlow.Value > 0.0)
					{
						// This takes the error-limit property's value. For example, limit 10,
						// consumption 9.4 and total flow 5 give 1000 * 0.6 / 5 = 120, which is
						// shown as 2.
						double warningLimit = (m_prop_Limit.Property.Value == null ? 0.0 : m_prop_Limit.Property.Value.Value);
						if (warningLimit > 0.0)
						{
							double tmpTime = ((CMilliLitersPerLiter * (warningLimit - consumption.Value)) / totalFlow.Value);
							if (tmpTime > 0.0)
							{
								m_prop_RemainTime.Update(tmpTime / 60.0);
							}
							else
							{
								m_prop_RemainTime.Update(0.0);
							}
						}
						else
						{
							m_prop_RemainTime.Update(c_unknown);
						}
					}
					else
					{
						m_prop_RemainTime.Update(c_unknown);
					}
				}
				else
				{
					// Until all four counters are known the level is cleared. A remaining time of
					// 0 is left as it is, and any positive time becomes Unknown.
					if (m_prop_WasteValue.Value != null)
					{
						m_prop_WasteValue.Update(null);
					}

					if (m_prop_RemainTime.Value != null)
					{
						// dirty fix
						if (m_prop_RemainTime.Value.Value > 0.0)
						{
							m_prop_RemainTime.Update(c_unknown);
						}
					}
				}
			}
			else if (m_currentValue[ThisFlowUnitIndex] != null && m_valueLastReset[ThisFlowUnitIndex] != null)
			{
				if (m_prop_WasteValue != null)
				{
					if (m_valueLastReset[ThisFlowUnitIndex] != null)
					{
						consumption = m_currentValue[ThisFlowUnitIndex] - m_valueLastReset[ThisFlowUnitIndex];
					}
					if (consumption > 0.0)
					{
						m_prop_WasteValue.Update(consumption);
					}
					else
					{
						m_prop_WasteValue.Update(c_empty);
					}
				}

				//default is unknown even if its values are not unknown
				if (m_prop_RemainTime != null)
				{
					// protection against divide with zero
					double? myFlow = m_currentFlow[ThisFlowUnitIndex];
					if (myFlow != null && myFlow.Value > 0)
					{
						// Same formula as the shared case, for one unit, but without requiring a
						// positive limit. A limit of 0 with a consumption of at least 0 therefore
						// shows 0 rather than Unknown.
						double warningLimit = (m_prop_Limit.Property.Value == null ? 0.0 : m_prop_Limit.Property.Value.Value);
						double tmpTime = (CMilliLitersPerLiter * (warningLimit - (m_currentValue[ThisFlowUnitIndex].Value - m_valueLastReset[ThisFlowUnitIndex].Value))) / myFlow.Value;
						if (tmpTime > 0.0)
						{
							m_prop_RemainTime.Update(tmpTime / 60.0);
						}
						else
						{
							m_prop_RemainTime.Update(c_empty); // Calculated to zero
						}
					}
					else
					{
						m_prop_RemainTime.Update(c_unknown);	// No consumption actually
					}
				}
			}
			else
			{
				// Reset, cannot know remaining time
				// protect by using !=  is because  the symbol OnSetValue quarriers the remote and to avoid host vs host
				// loops all setting should be filtered.
				if (m_prop_WasteValue.Value != null)
				{
					m_prop_WasteValue.Update(null);
				}

				if (m_prop_RemainTime.Value != null)
				{
					// dirty fix
					if (m_prop_RemainTime.Value.Value > 0.0)
					{
						m_prop_RemainTime.Update(c_unknown);
					}
				}
			}

			// Uses nullable arithmetic: if any counter involved is null the total is null and
			// neither message is raised.
			double? totalConsumption = (m_currentValue[ThisFlowUnitIndex]) - (m_valueLastReset[ThisFlowUnitIndex] == null ? (double?)null : m_valueLastReset[ThisFlowUnitIndex].Value);
			if (m_sharedBottles)
			{
				totalConsumption = totalConsumption + (m_currentValue[SecondFlowUnitIndex]) - (m_valueLastReset[SecondFlowUnitIndex] == null ? (double?)null : m_valueLastReset[SecondFlowUnitIndex].Value);
			}

			// For example, limit 10 and a total of 10.2 raise the Abort message once. Both flags
			// are then set, so neither message repeats until something re-arms them.
			if (!m_suppressError && !m_blockCheckForSharedSync && ErrorLimitInLiter > 0.0 && totalConsumption != null && totalConsumption.Value > ErrorLimitInLiter)
			{
				ITypeDouble limitPropType = m_prop_Limit.Property.ValueType as ITypeDouble;
				string errMsg = string.Format(Properties.Resources.ErrorWasteLevel_F, m_prop_Limit.Property.Value.Value, limitPropType.Unit);
				if (m_sharedBottles)
				{
					MainDDKDevice.AuditMessage(AuditLevel.Abort, errMsg);
				}
				else
				{
					m_flowHandlerModule[ThisFlowUnitIndex].DDKDevice.AuditMessage(AuditLevel.Abort, errMsg);
				}
				m_suppressError = true;
				m_suppressWarning = true;
			}

			// For example, limit 10 and a 10% warning give a threshold of 9, so a total of 9.3
			// warns once. The remaining time is added to the message when it is known.
			if (!m_suppressWarning && !m_blockCheckForSharedSync && ErrorLimitInLiter > 0.0 && WarningLimitInLiter > 0.0 && totalConsumption != null && totalConsumption.Value > WarningLimitInLiter)
			{
				ITypeDouble limitPropType = m_prop_Limit.Property.ValueType as ITypeDouble;
				string warningMsg = string.Empty;
				if (m_prop_RemainTime.Value != null && m_prop_RemainTime.Value.Value != c_unknown)
				{
					ITypeDouble timePropType = m_prop_RemainTime.ValueType as ITypeDouble;
					warningMsg = string.Format(Properties.Resources.WarningWasteLeveWithTime_F, m_prop_Limit.Property.Value.Value, limitPropType.Unit, m_prop_RemainTime.Value.Value, timePropType.Unit);
				}
				else
				{
					warningMsg = string.Format(Properties.Resources.WarningWasteLevel_F, m_prop_Limit.Property.Value.Value, limitPropType.Unit);
				}
				if (m_sharedBottles)
				{
					MainDDKDevice.AuditMessage(AuditLevel.Warning, warningMsg);
				}
				else
				{
					m_flowHandlerModule[ThisFlowUnitIndex].DDKDevice.AuditMessage(AuditLevel.Warning, warningMsg);
				}
				m_suppressWarning = true;
			}
			// Diagnostics are told about the current level after every recomputation.
			NotifyDiagnosticsAboutSolventInformation();
		}

		private int ThisFlowUnitIndex
		{
			get { return m_flowUnitIndex; }
		}

		private int SecondFlowUnitIndex
		{
			// Maps 0 to 1 and any other index to 0.
			get { return ThisFlowUnitIndex == 0 ? 1 : 0; }
		}

		/// <summary>
		/// Outside SLM mode the percentage is counted down from the limit, so limit 10 with 10%
		/// gives 10 - 1 = 9. A limit of 0 or an unknown percentage gives 0, which turns the warning
		/// off.
		/// </summary>
		private double WarningLimitInLiter
		{
			get
			{
				if (SlmModeActive)
				{
					return m_WarningLimitFromSLM;
				}
				double limit = ErrorLimitInLiter;
				if (limit == 0 || m_prop_Warning.Property.Value == null)
				{
					return 0;
				}
				return limit - limit * m_prop_Warning.Property.Value.Value / 100;
			}
		}

		/// <summary>
		/// Returns 0 when the limit property or its value is missing, which disables both limit
		/// checks.
		/// </summary>
		private double ErrorLimitInLiter
		{
			get
			{
				if (SlmModeActive)
				{
					return m_ErrorLimitFromSLM;
				}
				return m_prop_Limit == null || m_prop_Limit.Property.Value == null ? 0 : m_prop_Limit.Property.Value.Value;
			}
		}

		private void NotifyDiagnosticsAboutSolventInformation()
		{
			// The error limit is passed as null when it is not positive. The information goes to
			// every consumer registered on this unit's handler.
			SolventInformation info = new SolventInformation(-1, Properties.Resources.Waste, SlmModeActive, true, m_prop_WasteValue.Value, ErrorLimitInLiter > 0 ? ErrorLimitInLiter : (double?)null);
			foreach (ISolventInformationConsumer consumer in m_flowHandlerModule[ThisFlowUnitIndex].SolventInformationConsumers)
			{
				consumer.SolventAvailabilityChanged(info);
			}
		}
	}
}
