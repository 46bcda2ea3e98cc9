/*
 * Exposes a pump's pressure reading and its lower and upper limits as one struct of double
 * properties, and keeps them in step with the instrument over the communication link. Init reads
 * the range, precision and unit from configuration, works out a factor from the configured unit to
 * psi, and builds the struct; it must run before the other members, which rely on the link and
 * properties it stores. Values sent to the device are multiplied by that factor and rounded to
 * integers, and integers coming back, from unsolicited status or from command callbacks, are
 * divided by it. Preflight events for the limits are passed on to subscribers, and
 * CheckPressureLimits checks a proposed pair of limits before they are applied.
 */
using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Symbols;
using Brimerel.Vanquish.Utils;
using CmHelpers;
using Brimerel.Vanquish.Pump.Properties;

namespace Brimerel.Vanquish.Pump;

internal class Pump4000_ModulePressure : IVanquish_Module
{
	private IVanquishPump_DriverInfo m_DriverInfo;

	private IVanquish_CommunicationLink m_CommLink;

	private IDevice m_DDKDevice;

	private string m_CfgPumpName;

	private string m_PressureName;

	private string m_InternalFlowName;

	private double m_PressureMinimum;

	private double m_PressureMaximum;

	private string m_PressureUnit;

	private int m_PressureDigits;

	/// <summary>
	/// Value of 1.0 configured unit expressed in psi, or 1.0 when the unit cannot be converted to
	/// psi; for bar this is about 14.5, so a 400 bar limit is sent as 5802.
	/// </summary>
	private double m_pressConvertFactor;

	private IStruct m_PressureStruct;

	private IDoubleProperty m_PressureValue;

	private IDoubleProperty m_PressureLowerLimit;

	private IDoubleProperty m_PressureUpperLimit;

	private Mivotor.Chromeleon.DDK.IDDK DDK
	{
		get
		{
			if (m_DriverInfo != null)
			{
				return m_DriverInfo.DDK;
			}
			return null;
		}
	}

	private VanquishPump_ConfigurationParser Cfg
	{
		get
		{
			if (m_DriverInfo != null)
			{
				return m_DriverInfo.Cfg;
			}
			return null;
		}
	}

	/// <summary>
	/// Multiplies the displayed value by the bar equivalent of one configured unit; null before
	/// Init or while the property holds no value.
	/// </summary>
	internal double? CurrentPressureInBar
	{
		get
		{
			if (m_PressureValue != null && m_PressureValue.Value.HasValue)
			{
				UnitConversion unitConversion = new UnitConversion();
				double factor = unitConversion.PhysUnitConvert(unitConversion.PhysUnitFindLatin(m_PressureUnit), UnitConversion.PhysUnitEnum.Prs_Bar, 1.0);
				return m_PressureValue.Value * factor;
			}
			return null;
		}
	}

	internal string PressureUnit => m_PressureUnit;

	internal int PressureDigits => m_PressureDigits;

	internal double PressureUpperLimit => m_PressureMaximum;

	/// <summary>
	/// Falls back to the configured maximum while the property is empty; Init must have created the
	/// property, or this throws.
	/// </summary>
	internal double PressureCurrentUpperLimit
	{
		get
		{
			if (m_PressureUpperLimit.Value.HasValue)
			{
				return m_PressureUpperLimit.Value.Value;
			}
			return m_PressureMaximum;
		}
	}

	/// <summary>
	/// Falls back to 0.0, not to the configured minimum, while the property is empty.
	/// </summary>
	internal double PressureCurrentLowerLimit
	{
		get
		{
			if (m_PressureLowerLimit.Value.HasValue)
			{
				return m_PressureLowerLimit.Value.Value;
			}
			return 0.0;
		}
	}

	internal double PressureUnitConvertFactor => m_pressConvertFactor;

	internal IProperty UpperLimitProperty => m_PressureUpperLimit;

	internal IProperty LowerLimitProperty => m_PressureLowerLimit;

	public IDevice DDKDevice => m_DDKDevice;

	public IEnumerable<IVanquish_Module> ChildModules => null;

	internal Pump4000_ModulePressure(string cfgPumpName, string pressureName, string internalFlowName)
	{
		m_CfgPumpName = cfgPumpName;
		m_PressureName = pressureName;
		m_InternalFlowName = internalFlowName;
	}

	public void Init(IDriverInfo driverInfo, IVanquish_CommunicationLink commLink, IDevice owner)
	{
		m_DriverInfo = driverInfo as IVanquishPump_DriverInfo;
		m_CommLink = commLink;
		m_DDKDevice = owner;
		// Configuration defaults apply when a key is absent: one decimal, bar, and a range of 0 to
		// 800.
		m_PressureDigits = Cfg.IntLimitParameter(m_CfgPumpName, "Pressure", "RangePrecision", 1);
		m_PressureUnit = Cfg.LimitParameter(m_CfgPumpName, "Pressure", "Unit", "bar");
		m_PressureMinimum = Cfg.DoubleLimitParameter(m_CfgPumpName, "Pressure", "Minimum", 0.0);
		m_PressureMaximum = Cfg.DoubleLimitParameter(m_CfgPumpName, "Pressure", "Maximum", 800.0);
		UnitConversion unitConversion = new UnitConversion();
		if (unitConversion.PhysUnitIsConvertible(UnitConversion.PhysUnitEnum.Prs_psi, unitConversion.PhysUnitFindLatin(m_PressureUnit)))
		{
			m_pressConvertFactor = unitConversion.PhysUnitConvert(unitConversion.PhysUnitFindLatin(m_PressureUnit), UnitConversion.PhysUnitEnum.Prs_psi, 1.0);
		}
		else
		{
			m_pressConvertFactor = 1.0;
		}
		// The value property and the two limit properties get separate type objects with the same
		// range, precision and unit; the two limits share one of them.
		ITypeDouble limitType = DDK.CreateDouble(m_PressureMinimum, m_PressureMaximum, m_PressureDigits);
		ITypeDouble limitWType = DDK.CreateDouble(m_PressureMinimum, m_PressureMaximum, m_PressureDigits);
		limitType.Unit = m_PressureUnit;
		limitWType.Unit = m_PressureUnit;
		m_PressureStruct = m_DDKDevice.CreateStruct(m_PressureName, Brimerel.Vanquish.Pump.Properties.Resources.HID_PressureStruct);
		m_PressureValue = m_PressureStruct.CreateStandardProperty(StandardPropertyID.Value, limitWType);
		m_PressureValue.HelpText = Brimerel.Vanquish.Pump.Properties.Resources.HID_PressureStruct;
		// Seeds the value with 0 and the limits with the configured range until the device reports
		// real numbers.
		m_PressureValue.Update(0.0);
		m_PressureLowerLimit = m_PressureStruct.CreateStandardProperty(StandardPropertyID.Low, limitType);
		m_PressureLowerLimit.HelpText = Brimerel.Vanquish.Pump.Properties.Resources.HID_LowerPressureLimit;
		m_PressureLowerLimit.OnSetProperty += OnSetPressureLowerLimit;
		m_PressureLowerLimit.OnPreflightSetProperty += m_PressureLowerLimit_OnPreflightSetProperty;
		m_PressureLowerLimit.Update(m_PressureMinimum);
		m_PressureUpperLimit = m_PressureStruct.CreateStandardProperty(StandardPropertyID.HighLimit, limitType);
		m_PressureUpperLimit.HelpText = Brimerel.Vanquish.Pump.Properties.Resources.HID_UpperPressureLimit;
		m_PressureUpperLimit.OnSetProperty += OnSetPressureUpperLimit;
		m_PressureUpperLimit.OnPreflightSetProperty += m_PressureUpperLimit_OnPreflightSetProperty;
		m_PressureUpperLimit.Update(m_PressureMaximum);
		// Reading the struct itself returns the current pressure value.
		m_PressureStruct.DefaultGetProperty = m_PressureValue;
	}

	public bool Connect()
	{
		try
		{
			// Throws when the unit string is not a PressureUnitEnum member; the catch then also
			// skips the limit clamping below, and Connect still reports success.
			PressureUnitEnum value = (PressureUnitEnum)Enum.Parse(typeof(PressureUnitEnum), m_PressureUnit);
			m_CommLink.TaskSend(new VanquishCommPackage("Prop.PressureUnit", (int)value, OnSetPressUnitCallback));
			// Stored limits outside the configured range are pulled back by sending the bound to
			// the device; the property only changes when the callback reports success.
			if (m_PressureUpperLimit != null && m_PressureUpperLimit.Value.HasValue && m_PressureUpperLimit.Value.Value > m_PressureMaximum)
			{
				SetPressureLimit(m_PressureMaximum, m_InternalFlowName + ".Pressure.UpperLimit");
			}
			if (m_PressureLowerLimit != null && m_PressureLowerLimit.Value.HasValue && m_PressureLowerLimit.Value.Value < m_PressureMinimum)
			{
				SetPressureLimit(m_PressureMinimum, m_InternalFlowName + ".Pressure.LowerLimit");
			}
		}
		catch (Exception e)
		{
			m_DriverInfo.DumpException("Pressure", e);
		}
		return true;
	}

	public bool Disconnect()
	{
		return true;
	}

	public bool ReadyForInject()
	{
		return true;
	}

	public string ModuleName()
	{
		return "";
	}

	public void OnStatusChange(VanquishCommPackage package)
	{
		// Replies to commands are handled by their own callbacks, so only unsolicited status is
		// read here.
		if (package == null || !package.IsUnsolicited)
		{
			return;
		}
		if (package.IsStatusFromProperty(m_InternalFlowName + ".Pressure"))
		{
			// The device sends integers in device units; dividing by the factor turns 5802 back
			// into about 400.0 bar. A status without a parameter leaves the property unchanged.
			int? intParameterFromResponse = VanquishUtilities.GetIntParameterFromResponse(package.Response);
			if (intParameterFromResponse.HasValue)
			{
				m_PressureValue.Update((int)intParameterFromResponse.Value / m_pressConvertFactor);
			}
		}
		else if (package.IsStatusFromProperty(m_InternalFlowName + ".Pressure.LowerLimit"))
		{
			int? intParameterFromResponse = VanquishUtilities.GetIntParameterFromResponse(package.Response);
			if (intParameterFromResponse.HasValue)
			{
				m_PressureLowerLimit.Update((int)intParameterFromResponse.Value / m_pressConvertFactor);
			}
		}
		else if (package.IsStatusFromProperty(m_InternalFlowName + ".Pressure.UpperLimit"))
		{
			int? intParameterFromResponse = VanquishUtilities.GetIntParameterFromResponse(package.Response);
			if (intParameterFromResponse.HasValue)
			{
				m_PressureUpperLimit.Update((int)intParameterFromResponse.Value / m_pressConvertFactor);
			}
		}
	}

	public void OnRevoked(Mivotor.Chromeleon.DDK.IPort_User port)
	{
	}

	/// <summary>
	/// Only forwards the request; the property keeps its old value until OnSetPressureLimitCallback
	/// confirms it.
	/// </summary>
	private void OnSetPressureLowerLimit(SetPropertyEventArgs args)
	{
		if (args is SetDoublePropertyEventArgs { NewValue: not null } setDoublePropertyEventArgs)
		{
			SetPressureLimit(setDoublePropertyEventArgs.NewValue.Value, m_InternalFlowName + ".Pressure.LowerLimit");
		}
	}

	private void OnSetPressureUpperLimit(SetPropertyEventArgs args)
	{
		if (args is SetDoublePropertyEventArgs { NewValue: not null } setDoublePropertyEventArgs)
		{
			SetPressureLimit(setDoublePropertyEventArgs.NewValue.Value, m_InternalFlowName + ".Pressure.UpperLimit");
		}
	}

	/// <summary>
	/// Does nothing before Init has stored a link. Convert.ToInt32 rounds to the nearest integer,
	/// with ties going to the even one.
	/// </summary>
	internal void SetPressureLimit(double newVal, string property)
	{
		if (m_CommLink != null)
		{
			m_CommLink.TaskSend(new VanquishCommPackage(property, Convert.ToInt32(newVal * m_pressConvertFactor), OnSetPressureLimitCallback));
		}
	}

	/// <summary>
	/// Picks the target property from the command ID; IDs naming neither limit are ignored.
	/// </summary>
	public void OnSetPressureLimitCallback(VanquishCommPackage cmd)
	{
		IDoubleProperty doubleProperty;
		if (cmd.ID.Contains("Pressure.LowerLimit"))
		{
			doubleProperty = m_PressureLowerLimit;
		}
		else
		{
			if (!cmd.ID.Contains("Pressure.UpperLimit"))
			{
				return;
			}
			doubleProperty = m_PressureUpperLimit;
		}
		// Unsolicited packages and results other than OK or FAILURE raise a warning; FAILURE
		// produces neither a message nor an update.
		if (cmd.IsUnsolicited || (cmd.Result != ECommunicationResults.cmrOK && cmd.Result != ECommunicationResults.cmrFAILURE))
		{
			m_DDKDevice.AuditMessage(AuditLevel.Warning, string.Format(Brimerel.Vanquish.Pump.Properties.Resources.CouldNotSetParameter, doubleProperty.Name));
		}
		else if (cmd.Result == ECommunicationResults.cmrOK)
		{
			// The echoed value is converted back from device units, so the property shows what was
			// actually sent after rounding.
			int num = Convert.ToInt32(cmd.Value);
			doubleProperty.Update(num / m_pressConvertFactor);
		}
	}

	/// <summary>
	/// On any non-OK result, the firmware response is parsed into a message, source and level, and
	/// is audited with the source prefix and the parsed level.
	/// </summary>
	public void OnSetPressUnitCallback(VanquishCommPackage cmd)
	{
		if (cmd.Result != ECommunicationResults.cmrOK)
		{
			ParseErrorMessage.ParseMessage(cmd.Response, m_CommLink.FirmwareErrorList, out var message, out var source, out var level);
			string prefixFromSource = m_CommLink.GetPrefixFromSource(source);
			m_DDKDevice.AuditMessage(level, string.Format(Brimerel.Vanquish.Pump.Properties.Resources.Error_ChangePressureUnit, prefixFromSource + message));
		}
	}

	/// <summary>
	/// Raised with the unchanged preflight arguments; nothing happens when no handler is attached.
	/// </summary>
	internal event PressurePreflightSet OnPreflightSetUpperPressure;

	internal event PressurePreflightSet OnPreflightSetLowerPressure;

	private void m_PressureUpperLimit_OnPreflightSetProperty(SetPropertyEventArgs args)
	{
		if (this.OnPreflightSetUpperPressure != null)
		{
			this.OnPreflightSetUpperPressure(args);
		}
	}

	private void m_PressureLowerLimit_OnPreflightSetProperty(SetPropertyEventArgs args)
	{
		if (this.OnPreflightSetLowerPressure != null)
		{
			this.OnPreflightSetLowerPressure(args);
		}
	}

	/// <summary>
	/// Returns true when the pair is rejected: either lower is above upper, or the gap between them
	/// is smaller than 5 bar.
	/// </summary>
	internal bool CheckPressureLimits(double lowerValue, double upperValue)
	{
		bool result = false;
		UnitConversion unitConversion = new UnitConversion();
		// 5 bar expressed in the configured unit; 0 when the unit cannot be converted from bar,
		// which leaves only the lower > upper check.
		double num = (unitConversion.PhysUnitIsConvertible(UnitConversion.PhysUnitEnum.Prs_Bar, unitConversion.PhysUnitFindLatin(m_PressureUnit)) ? unitConversion.PhysUnitConvert(UnitConversion.PhysUnitEnum.Prs_Bar, unitConversion.PhysUnitFindLatin(m_PressureUnit), 5.0) : 0.0);
		if (lowerValue > upperValue)
		{
			string text = string.Format(Brimerel.Vanquish.Pump.Properties.Resources.Pf_Err_Pressure_UpperLimit_Smaller_Lower_Limit, upperValue, lowerValue, PressureUnit);
			DDKDevice.AuditMessage(AuditLevel.Warning, text);
			result = true;
		}
		else if (lowerValue + num > upperValue)
		{
			string text2 = string.Format(Brimerel.Vanquish.Pump.Properties.Resources.Pf_Err_Pressure_UpperLimit_5bar_Lower_Limit, upperValue, lowerValue, PressureUnit);
			DDKDevice.AuditMessage(AuditLevel.Warning, text2);
			result = true;
		}
		return result;
	}
}
