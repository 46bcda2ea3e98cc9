/*
 * Creates a service-level DDK device for one pump motor block and fills it with calibration
 * properties and commands. Which ones it creates depends on whether the pump is a Horizon pump and
 * on the pump model variant. Init must run first: it sets the driver info, the link and the
 * device, binds each property to a block-prefixed symbol on the communication link, and enqueues
 * it in m_ParameterQueue. Connect then sends the block's bulk parameter symbols with an empty
 * value. OnStatusChange hands each incoming package to the queued properties in turn. The command
 * handlers format values and send them through the link, and asynchronous callbacks audit failed
 * responses.
 */
using System;
using System.Collections.Generic;
using Brimerel.Vanquish.Utils;
using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.Symbols;
using Brimerel.Vanquish.Pump.Properties;
using CmHelpers;

namespace Brimerel.Vanquish.Pump
{
    class Pump4000_ModuleServicePumpBlock : IVanquish_Module
    {
        /// <summary>
        /// Audit level used only by the PID properties; every other property here uses
        /// AuditLevelEx.ServicePumpEntityAuditFlags. The value is an unchecked cast of a negative
        /// integer into the enum.
        /// </summary>
        private const AuditLevel PidAuditFlags = unchecked((AuditLevel)(-48));

        //Data:
        IVanquishPump_DriverInfo m_DriverInfo;
        IVanquish_CommunicationLink m_CommLink;
        IDevice m_device;
        IDevice m_owner;
        /// <summary>
        /// Holds every property Init creates, in creation order. OnStatusChange walks it in that
        /// order, so the order decides which property sees a package first. It stays null until
        /// Init runs.
        /// </summary>
        Queue<IVanquish_Property> m_ParameterQueue;

        //Properties:
        Vanquish_PropertyInt m_FlowAsymmetry;
        Vanquish_PropertyInt m_flowCalibValue;


        Vanquish_PropertyInt m_XValue;

        #region Buildup Pressure
        ICommand m_cmd_BuildupPressureDrv1;
        ICommand m_cmd_BuildupPressureDrv2;

        #endregion
        Vanquish_PropertyInt m_CamZero;

        Vanquish_PropertyInt m_VzValue;
        Vanquish_PropertyInt m_Vk0Value;
        Vanquish_PropertyInt m_V0Value;
        Vanquish_PropertyDouble m_SValue;
        Vanquish_PropertyInt m_CamRevolutions;

        #region Propvalves

        /// <summary>
        /// Created only for LPG and DGP pump types, with one entry per valve A to D. It stays null
        /// for every other type.
        /// </summary>
        Vanquish_PropertyInt[] m_prop_PropValveDelay;
        ICommand m_cmd_ResetPropValveDelays;
        #endregion


        //Block special Data:
        #region Block Data
        string m_blkAppendix;
        /// <summary>
        /// Passed to BlockAppendix to build the device name, and formatted into the symbol prefix
        /// below.
        /// </summary>
        private int m_motorIdx;
        /// <summary>
        /// Prefix of every symbol this block sends. For example, motorIdx 1 gives "Blk1." and the
        /// two-argument constructor with flowIdx 2 and motorIdx 1 gives "Flow2.Blk1.".
        /// </summary>
        private string m_motorBlockIdentStr;
        #endregion

        #region Block 1 PID Data 

        //Block 1 PID 
        Vanquish_PropertyInt[] m_PID_Blk1_P = new Vanquish_PropertyInt[2];
        /// <summary>
        /// Each PID array has index 0 for drive 1 and index 1 for drive 2. The arrays are filled
        /// only on Horizon pumps and otherwise keep null entries.
        /// </summary>
        Vanquish_PropertyInt[] m_PID_Blk1_I = new Vanquish_PropertyInt[2];
        Vanquish_PropertyInt[] m_PID_Blk1_D = new Vanquish_PropertyInt[2];
        Vanquish_PropertyInt[] m_PID_Blk1_FF1 = new Vanquish_PropertyInt[2];
        Vanquish_PropertyInt[] m_PID_Blk1_FF2 = new Vanquish_PropertyInt[2];
        Vanquish_PropertyInt[] m_PID_Blk1_FF3 = new Vanquish_PropertyInt[2];
        Vanquish_PropertyInt[] m_PID_Blk1_Sin = new Vanquish_PropertyInt[2];
        Vanquish_PropertyInt[] m_PID_Blk1_Encoder = new Vanquish_PropertyInt[2];
        #endregion

        #region Device Model Credentials
        /// <summary>
        /// Both accessors return null until Init has stored a driver info, and also when the object
        /// passed to Init was not an IVanquishPump_DriverInfo.
        /// </summary>
        IDDK DDK { get { return (null == m_DriverInfo) ? null : m_DriverInfo.DDK; } }
        VanquishPump_ConfigurationParser Cfg { get { return (null == m_DriverInfo) ? null : m_DriverInfo.Cfg; } }

        #endregion Device Model Credentials


        //Constructor:
        public Pump4000_ModuleServicePumpBlock(int motorIdx)
        {
            m_motorIdx = motorIdx;
            m_motorBlockIdentStr = string.Format("Blk{0:d}.", m_motorIdx);
        }

        public Pump4000_ModuleServicePumpBlock(int flowIdx, int motorIdx)
        {
            m_motorIdx = motorIdx;
            m_motorBlockIdentStr = string.Format("Flow{0:d}.Blk{1:d}.", flowIdx, m_motorIdx);
        }

        #region IVanquish_Module members

        public void Init(IDriverInfo driverInfo, IVanquish_CommunicationLink commLink, IDevice owner)
        {
            // The as cast yields null for any other driver info type, and the BlockAppendix call
            // on the next line dereferences the result. Init therefore requires an
            // IVanquishPump_DriverInfo.
            m_DriverInfo = driverInfo as IVanquishPump_DriverInfo;
            m_CommLink = commLink;
            
            // Define some utility to create block specific elements
            m_blkAppendix = m_DriverInfo.BlockAppendix(m_motorIdx);
            m_owner = owner;

            // this queue must contains all parameters for the given block
            m_ParameterQueue = new Queue<IVanquish_Property>();
            // The device name joins the owner name, "_Service_" and the block appendix, so each
            // block of the same owner gets its own device. The owner set on the next line ties it
            // to the pump device.
            m_device = DDK.CreateDeviceOnInstrument(m_owner.Name + "_Service_" + m_blkAppendix, Brimerel.Vanquish.Pump.Properties.Resources.HID_Debug_Device, owner.InstrumentMap);
            m_device.SetOwner(m_owner);
            m_device.AuditLevel = AuditLevelEx.ServicePumpEntityAuditFlags;

            #region Property Flowasymmetrie
            if (m_DriverInfo.Main.Driver.IsHorizonPump)
            {
                // Flow asymmetry exists only on Horizon pumps, in the range -2000 to 2000 ppm,
                // bound to the symbol "<prefix>FlowAsymmetry".
                m_FlowAsymmetry = new Vanquish_PropertyInt(DDK, m_device, "FlowAsymmetry", Brimerel.Vanquish.Pump.Properties.Resources.HID_Debug_Device,
                                                    AuditLevelEx.ServicePumpEntityAuditFlags, -2000, 2000, "ppm");
                if (m_FlowAsymmetry != null)
                {
                    m_FlowAsymmetry.InitSymbol(commLink, m_motorBlockIdentStr + "FlowAsymmetry", false);
                    m_ParameterQueue.Enqueue(m_FlowAsymmetry);
                }
            }
            #endregion Property Flowasymmetrie
            //Different min/max-values depending on the pump hardware.
            int CalibrationMin;
            int CalibrationMax;
            // Horizon pumps allow -5000 to 5000 ppm; all other pumps allow -20000 to 20000 ppm.
            // Both variants bind to "<prefix>FlowCalibration".
            if (m_DriverInfo.Main.Driver.IsHorizonPump)
            {
                CalibrationMin = -5000;
                CalibrationMax = 5000;
            }
            else
            {
                CalibrationMin = -20000;
                CalibrationMax = 20000;
            }

            m_flowCalibValue = new Vanquish_PropertyInt(DDK, m_device, "FlowCalibration", Brimerel.Vanquish.Pump.Properties.Resources.HID_FlowCalibration, 
                    AuditLevelEx.ServicePumpEntityAuditFlags, CalibrationMin, CalibrationMax, "ppm");
            if (m_flowCalibValue != null)
            {
                m_flowCalibValue.InitSymbol(commLink, m_motorBlockIdentStr + "FlowCalibration", false);
                m_ParameterQueue.Enqueue(m_flowCalibValue);
            }
            #region Property BuildupPressure
            if (m_DriverInfo.Main.Driver.IsHorizonPump)
            {
                // One type object serves the EndPressure parameter of both drive commands: 0 to
                // 2000 bar with three decimals. SendBuildUpPressure later scales this value by
                // 100.
                ITypeDouble BuildupPressureType = DDK.CreateDouble(0.0, 2000.0, 3);
                BuildupPressureType.Unit = UnitConversionEx.PhysUnitName(UnitConversion.PhysUnitEnum.HighPressure_bar);

                m_cmd_BuildupPressureDrv1 = m_device.CreateCommand("BuildupPressureDrv1", Brimerel.Vanquish.Pump.Properties.Resources.HID_Debug_Device);
                if (m_cmd_BuildupPressureDrv1 != null)
                {
                    m_cmd_BuildupPressureDrv1.AddParameter("EndPressure", Brimerel.Vanquish.Pump.Properties.Resources.HID_Debug_Device, BuildupPressureType);
                    m_cmd_BuildupPressureDrv1.OnCommand += new CommandEventHandler(m_cmd_BuildupPressureDrv1_OnCommand);
                }

                m_cmd_BuildupPressureDrv2 = m_device.CreateCommand("BuildupPressureDrv2", Brimerel.Vanquish.Pump.Properties.Resources.HID_Debug_Device);
                if (m_cmd_BuildupPressureDrv2 != null)
                {
                    m_cmd_BuildupPressureDrv2.AddParameter("EndPressure", Brimerel.Vanquish.Pump.Properties.Resources.HID_Debug_Device, BuildupPressureType);
                    m_cmd_BuildupPressureDrv2.OnCommand += new CommandEventHandler(m_cmd_BuildupPressureDrv2_OnCommand);
                }

                #region Block 1 PID

                    #region PID Setting for Horizon pump
                    // One pass per drive, i = 1 and 2. All eight PID properties of a drive share
                    // the symbol "<prefix>DrvN.SetPID", and the index argument 0 to 7 tells them
                    // apart. For example, motorIdx 1 and i = 2 give symbol "Blk1.Drv2.SetPID",
                    // property names "Drive2_PID_P" and so on, stored at array index 1.
                    for (int i = 1; i <= 2; i++)
                    {
                        string strCommandBase = string.Format("{0}Drv{1:d}.SetPID", m_motorBlockIdentStr, i);
                        string strDrivePrefix = string.Format("Drive{0:d}_", i);

                        m_PID_Blk1_P[i - 1] = new Vanquish_PropertyInt(m_DriverInfo.DDK, m_device, strDrivePrefix + "PID_P", "", PidAuditFlags, 0, 1000000);
                        m_PID_Blk1_P[i - 1].InitSymbol(commLink, strCommandBase, 0, true);
                        m_ParameterQueue.Enqueue(m_PID_Blk1_P[i - 1]);

                        m_PID_Blk1_I[i - 1] = new Vanquish_PropertyInt(m_DriverInfo.DDK, m_device, strDrivePrefix + "PID_I", "", PidAuditFlags, 0, 1000000);
                        m_PID_Blk1_I[i - 1].InitSymbol(commLink, strCommandBase, 1, true);
                        m_ParameterQueue.Enqueue(m_PID_Blk1_I[i - 1]);

                        m_PID_Blk1_D[i - 1] = new Vanquish_PropertyInt(m_DriverInfo.DDK, m_device, strDrivePrefix + "PID_D", "", PidAuditFlags, 0, 1000000);
                        m_PID_Blk1_D[i - 1].InitSymbol(commLink, strCommandBase, 2, true);
                        m_ParameterQueue.Enqueue(m_PID_Blk1_D[i - 1]);

                        m_PID_Blk1_FF1[i - 1] = new Vanquish_PropertyInt(m_DriverInfo.DDK, m_device, strDrivePrefix + "PID_FF1", "", PidAuditFlags, 0, 1000000);
                        m_PID_Blk1_FF1[i - 1].InitSymbol(commLink, strCommandBase, 3, true);
                        m_ParameterQueue.Enqueue(m_PID_Blk1_FF1[i - 1]);

                        m_PID_Blk1_FF2[i - 1] = new Vanquish_PropertyInt(m_DriverInfo.DDK, m_device, strDrivePrefix + "PID_FF2", "", PidAuditFlags, 0, 1000000);
                        m_PID_Blk1_FF2[i - 1].InitSymbol(commLink, strCommandBase, 4, true);
                        m_ParameterQueue.Enqueue(m_PID_Blk1_FF2[i - 1]);

                        m_PID_Blk1_FF3[i - 1] = new Vanquish_PropertyInt(m_DriverInfo.DDK, m_device, strDrivePrefix + "PID_FF3", "", PidAuditFlags, 0, 1000000);
                        m_PID_Blk1_FF3[i - 1].InitSymbol(commLink, strCommandBase, 5, true);
                        m_ParameterQueue.Enqueue(m_PID_Blk1_FF3[i - 1]);

                        // The sinus and encoder entries take their allowed values from the enum
                        // types PIDSinusCommutation and PIDEncodeMode instead of a numeric range.
                        m_PID_Blk1_Sin[i - 1] = new Vanquish_PropertyInt(m_DriverInfo.DDK, m_device, strDrivePrefix + "PID_Sinus", "", PidAuditFlags, typeof(PIDSinusCommutation));
                        m_PID_Blk1_Sin[i - 1].InitSymbol(commLink, strCommandBase, 6, true);
                        m_ParameterQueue.Enqueue(m_PID_Blk1_Sin[i - 1]);

                        m_PID_Blk1_Encoder[i - 1] = new Vanquish_PropertyInt(m_DriverInfo.DDK, m_device, strDrivePrefix + "PID_Encoder", "", PidAuditFlags, typeof(PIDEncodeMode));
                        m_PID_Blk1_Encoder[i - 1].InitSymbol(commLink, strCommandBase, 7, true);
                        m_ParameterQueue.Enqueue(m_PID_Blk1_Encoder[i - 1]);
                    }
                    #endregion
                #endregion
            }
            else
            {
                // Non-Horizon branch. The CamZero property is bound to the symbol
                // "<prefix>AdjComprStart", not to a symbol named after the property.
                m_CamZero = new Vanquish_PropertyInt(m_DriverInfo.DDK, m_device, "CamZero", Brimerel.Vanquish.Pump.Properties.Resources.HID_CamZero,
                                                AuditLevelEx.ServicePumpEntityAuditFlags, -5000, 5000);
                if (m_CamZero != null)
                {
                    m_CamZero.InitSymbol(commLink, m_motorBlockIdentStr + "AdjComprStart", false);
                    m_ParameterQueue.Enqueue(m_CamZero);
                }
                #region block 1 pump analyzer commands
                // VzValue, Vk0Value, V0Value and sValue share the symbol "<prefix>SetHeadParams"
                // at indices 0 to 3. Connect sends this symbol for non-Horizon pumps.
                m_VzValue = new Vanquish_PropertyInt(m_DriverInfo.DDK, m_device, "VzValue", Brimerel.Vanquish.Pump.Properties.Resources.HID_VZValue, 
                                            AuditLevelEx.ServicePumpEntityAuditFlags, 0, 1000000, UnitConversionEx.PhysUnitName(UnitConversion.PhysUnitEnum.FreqHill_HZ));
                if (m_VzValue != null)
                {
                    m_VzValue.InitSymbol(commLink, m_motorBlockIdentStr + "SetHeadParams", 0, true);
                    m_ParameterQueue.Enqueue(m_VzValue);
                }

                m_Vk0Value = new Vanquish_PropertyInt(m_DriverInfo.DDK, m_device, "Vk0Value", Brimerel.Vanquish.Pump.Properties.Resources.HID_Vk0Value,
                    AuditLevelEx.ServicePumpEntityAuditFlags, 0, 1000000, UnitConversionEx.PhysUnitName(UnitConversion.PhysUnitEnum.FreqHill_HZ));
                if (m_Vk0Value != null)
                {
                    m_Vk0Value.InitSymbol(commLink, m_motorBlockIdentStr + "SetHeadParams", 1, true);
                    m_ParameterQueue.Enqueue(m_Vk0Value);
                }

                m_V0Value = new Vanquish_PropertyInt(m_DriverInfo.DDK, m_device, "V0Value", Brimerel.Vanquish.Pump.Properties.Resources.HID_V0Value,
                                            AuditLevelEx.ServicePumpEntityAuditFlags, 0, 1000000, UnitConversionEx.PhysUnitName(UnitConversion.PhysUnitEnum.FreqHill_HZ));
                if (m_V0Value != null)
                {
                    m_V0Value.InitSymbol(commLink, m_motorBlockIdentStr + "SetHeadParams", 2, true);
                    m_ParameterQueue.Enqueue(m_V0Value);
                }

                m_SValue = new Vanquish_PropertyDouble(m_DriverInfo.DDK, m_device, "sValue", Brimerel.Vanquish.Pump.Properties.Resources.HID_sValue,
                                            AuditLevelEx.ServicePumpEntityAuditFlags, 0.0, 1.0E6, 4, UnitConversionEx.PhysUnitName(UnitConversion.PhysUnitEnum.Stiff));
                if (m_SValue != null)
                {
                    // Unlike the three integer head parameters, the double property passes a
                    // further 0 and 1.0E4 to InitSymbol. Its own range is 0 to 1.0E6 with four
                    // decimals.
                    m_SValue.InitSymbol(commLink, m_motorBlockIdentStr + "SetHeadParams", 3, true, 0, 1.0E4);
                    m_ParameterQueue.Enqueue(m_SValue);
                }

                // The upper limit is int.MaxValue - 1, so the range cannot overflow an int.
                m_CamRevolutions = new Vanquish_PropertyInt(DDK, m_device, "CamRevolutions", Brimerel.Vanquish.Pump.Properties.Resources.HID_CamRevolutions,
                                                AuditLevelEx.ServicePumpEntityAuditFlags, 0, int.MaxValue - 1);
                if (m_CamRevolutions != null)
                {
                    m_CamRevolutions.InitSymbol(commLink, m_motorBlockIdentStr + "CamRevolutions", true);
                    m_ParameterQueue.Enqueue(m_CamRevolutions);
                }
                #endregion
            }

            #endregion
            // These commands are not present in HPG
            if (m_DriverInfo.PumpType != PumpModelVariantEnums.HPG)
            {
                // XValue ranges from -5000 to 5000. For HPG pumps it is never created and m_XValue
                // stays null.
                m_XValue = new Vanquish_PropertyInt(DDK, m_device, "XValue", Brimerel.Vanquish.Pump.Properties.Resources.HID_XValue,
                                                AuditLevelEx.ServicePumpEntityAuditFlags, -5000, 5000);
                if (m_XValue != null)
                {
                    m_XValue.InitSymbol(commLink, m_motorBlockIdentStr + "XValue", false);
                    m_ParameterQueue.Enqueue(m_XValue);
                }
            }

            // Proportional valves calibration for LPG/DGP
            if (m_DriverInfo.PumpType == PumpModelVariantEnums.LPG || m_DriverInfo.PumpType == PumpModelVariantEnums.DGP)
            {
                // Each of the four valves takes its letter from its index: i = 0 gives property
                // "PropValveADelay" bound to "<prefix>DelayValveA", and i = 3 gives
                // "PropValveDDelay" bound to "<prefix>DelayValveD".
                m_prop_PropValveDelay = new Vanquish_PropertyInt[4];
                for (int i = 0; i < m_prop_PropValveDelay.Length; i++)
                {
                    string strPropValveName = string.Format("PropValve{0}Delay", (char)('A' + i));
                    // A new UnitConversion is created on each pass only to get the millisecond
                    // unit name.
                    UnitConversion unitConversion = new UnitConversion();
                    m_prop_PropValveDelay[i] = new Vanquish_PropertyInt(m_DriverInfo.DDK, m_device, strPropValveName, Brimerel.Vanquish.Pump.Properties.Resources.HID_PropValve_Delay,
                                                            AuditLevelEx.ServicePumpEntityAuditFlags,
                                                            0, 1000000, unitConversion.PhysUnitName(UnitConversion.PhysUnitEnum.Time_Millisecond), typeof(PropValveDelayEN));
                    if (m_prop_PropValveDelay[i] != null)
                    {
                        string strProp = string.Format("DelayValve{0}", (char)('A' + i));
                        m_prop_PropValveDelay[i].InitSymbol(m_CommLink, m_motorBlockIdentStr + strProp, false);
                        m_ParameterQueue.Enqueue(m_prop_PropValveDelay[i]);
                    }
                }

                // The reset command exists only on LPG and DGP pumps, together with the delay
                // properties its handler writes to.
                m_cmd_ResetPropValveDelays = m_device.CreateCommand("ResetPropValveDelays", Brimerel.Vanquish.Pump.Properties.Resources.HID_ResetPropDelays);
                m_cmd_ResetPropValveDelays.OnCommand += new CommandEventHandler(m_cmd_ResetPropValveDelays_OnCommand);
            }
        }

        /// <summary>
        /// Sends the bulk parameter symbols with nothing after "=" and no callback: one
        /// "&lt;prefix&gt;DrvN.SetPID=" per drive on Horizon pumps, otherwise one
        /// "&lt;prefix&gt;SetHeadParams=". It returns true whatever the link does.
        /// </summary>
        public bool Connect()
        {
            #region Connect

            if (m_DriverInfo.Main.Driver.IsHorizonPump)
            {
                for (int i = 1; i <= 2; i++)
                {
                    string strCommand = string.Format("{0}Drv{1:d}.SetPID=", m_motorBlockIdentStr, i);
                    m_CommLink.TaskSend(strCommand);
                }
            }
            else
            {
                m_CommLink.TaskSend(m_motorBlockIdentStr + "SetHeadParams=");
            }
            #endregion Connect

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
            // The module name is an empty string.
            return string.Empty;
        }

        /// <summary>
        /// Returns the owner passed to Init, not the service device Init creates. Audits made
        /// through this property therefore go to the owner.
        /// </summary>
        public IDevice DDKDevice
        {
            get
            {
                return m_owner;
            }
        }

        /// <summary>
        /// Offers the package to the queued properties in queue order and stops at the first one
        /// whose UpdateParameter returns true. Later properties never see that package, and null
        /// entries are skipped. It requires Init, because the queue is null before then.
        /// </summary>
        public void OnStatusChange(VanquishCommPackage package)
        {
            foreach (IVanquish_Property p in m_ParameterQueue)
            {
                if (null != p)
                {
                    if (p.UpdateParameter(package))
                    {
                        break;
                    }
                }
            }
        }

        #region IVanquish_Module Members


        public void OnRevoked(IPort_User port)
        {
        }

        /// <summary>
        /// Returns null rather than an empty sequence, so callers must check for null.
        /// </summary>
        public IEnumerable<IVanquish_Module> ChildModules
        {
            get { return null; }
        }

        #endregion

        #endregion IVanquish_Module members

        private void m_cmd_BuildupPressureDrv1_OnCommand(CommandEventArgs args)
        {
            SendBuildUpPressure(1, args);
            return;
        }

        private void m_cmd_BuildupPressureDrv2_OnCommand(CommandEventArgs args)
        {
            SendBuildUpPressure(2, args);
            return;
        }

        /// <summary>
        /// Reads EndPressure as a double, multiplies it by 100 and converts it to int. For example,
        /// 123.456 bar gives 12345.6, which rounds to 12346 and is sent as
        /// "Blk1.Drv1.BuildupPressure=12346". If the parameter is missing or is not a double value,
        /// nothing is sent.
        /// </summary>
        private void SendBuildUpPressure(int drvIndex, CommandEventArgs args)
        {
            IDoubleParameterValue endPressureParameter = args.ParameterValue(args.Command.FindParameter("EndPressure"))
                as IDoubleParameterValue;

            if (endPressureParameter != null)
            {
                int value = Convert.ToInt32(endPressureParameter.Value * 100.0);
                string valueToSend = string.Format("Drv{0:d}.BuildupPressure={1:d}", drvIndex, value);
                // The response is handled asynchronously in OnBuildupPressureCommandResponse, not
                // in this method.
                m_CommLink.TaskSend(new VanquishCommPackage(m_motorBlockIdentStr + valueToSend, new VanquishCommandCallback(this.OnBuildupPressureCommandResponse)));
            }
        }

        /// <summary>
        /// Success and OnErrorState are silent. A parse error audits a message on the owner and
        /// then writes the parsed firmware message through the link. Every other result audits
        /// only.
        /// </summary>
        public void OnBuildupPressureCommandResponse(VanquishCommPackage package)
        {
            switch (package.Result)
            {
                case ECommunicationResults.ParseError:
                    DDKDevice.AuditMessage(AuditLevel.Error, Brimerel.Vanquish.Pump.Properties.Resources.BuildupPressureCommandError);
                    ParseErrorMessage.ParseAndWriteMessage(m_CommLink, package.Response);
                    break;
                case ECommunicationResults.Success:
                case ECommunicationResults.OnErrorState:
                    break;
                default:
                    DDKDevice.AuditMessage(AuditLevel.Error, Brimerel.Vanquish.Pump.Properties.Resources.BuildupPressureCommandError);
                    break;
            }
        }

        /// <summary>
        /// Resets locally when any of the three firmware version parts is unknown, or when the
        /// version is below 1.29.7. For example, 1.28.9 or 1.29.6 reset locally, while 1.29.7 or
        /// 2.0.0 send the firmware command.
        /// </summary>
        private void m_cmd_ResetPropValveDelays_OnCommand(CommandEventArgs args)
        {
            bool calibToReset = !m_DriverInfo.Main.FirmwareMajorVersion.HasValue ||
                !m_DriverInfo.Main.FirmwareMinorVersion.HasValue || !m_DriverInfo.Main.FirmwareDevVersion.HasValue ||
                (m_DriverInfo.Main.FirmwareMajorVersion.Value < 1 ||
                 (m_DriverInfo.Main.FirmwareMajorVersion.Value == 1 && m_DriverInfo.Main.FirmwareMinorVersion.Value < 29) ||
                 (m_DriverInfo.Main.FirmwareMajorVersion.Value == 1 && m_DriverInfo.Main.FirmwareMinorVersion.Value == 29 && m_DriverInfo.Main.FirmwareDevVersion.Value < 7));
            if (calibToReset)
            {
                for (int i = 0; i < m_prop_PropValveDelay.Length; i++)
                {
                    // The local reset writes 6000 to each of the four delay properties one at a
                    // time.
                    m_prop_PropValveDelay[i].SendNewValue(6000);
                }
            }
            else
            {
                // Sends the reset command through the main driver's TaskSend rather than this
                // block's link. The outcome reaches OnPropValveCalibResetCB.
                VanquishCommPackage package = new VanquishCommPackage(m_motorBlockIdentStr + "ResetPropValveDelays", this.OnPropValveCalibResetCB);
                m_DriverInfo.Main.TaskSend(package);
            }
        }

        /// <summary>
        /// Uses the same result split as the buildup handler but audits on the service device. A
        /// parse error first writes the parsed message and then audits a specific error. Other
        /// failures other than OnErrorState audit a separate unexpected-error message.
        /// </summary>
        void OnPropValveCalibResetCB(VanquishCommPackage cmd)
        {
            if (ECommunicationResults.ParseError == cmd.Result)
            {
                ParseErrorMessage.ParseAndWriteMessage(m_CommLink, cmd.Response);
                m_device.AuditMessage(AuditLevel.Error, Brimerel.Vanquish.Pump.Properties.Resources.Error_CantResetPropValveCalibration);
            }
            else if (ECommunicationResults.OnErrorState != cmd.Result && ECommunicationResults.Success != cmd.Result)
            {
                m_device.AuditMessage(AuditLevel.Error, Brimerel.Vanquish.Pump.Properties.Resources.Error_CantResetPropValveCalibrationUnexpected);
            }
        }
    }
}
