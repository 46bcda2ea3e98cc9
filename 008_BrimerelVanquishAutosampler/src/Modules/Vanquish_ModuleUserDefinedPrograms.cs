/*
 * Turns the UDP_ script commands of a sample's method into firmware command strings, collects them
 * in one queue, and later sends them to the autosampler and starts them. Each UDP_ command handler
 * reads its parameter values, checks position parameters against the tray configuration, and
 * enqueues one formatted package; UDP_Begin clears the queue first and UDP_End closes the
 * definition. UDP_Execute, or PrepareUdpForNextInjection followed by StartUdpExecuteThread, hands
 * the queue to a background thread. That thread resolves delayed charger positions, sends the
 * queued packages, waits for the UdpEnd reply and then sends UdpExecute. Boolean flags shared by
 * command handlers, firmware callbacks, the broadcast handler and the worker thread track whether
 * a definition is open, ready, running or aborted, while sequence events keep the current sequence
 * under a lock.
 */
#region using

using System;
using System.Collections.Generic;
using System.Threading;
using System.Linq;

using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.Symbols;
using Brimerel.Vanquish.Utils;
using Brimerel.Vanquish.Autosampler;
using Brimerel.Vanquish.Autosampler.Interfaces;
using Brimerel.Vanquish.Autosampler.Helper_Classes;


#endregion

namespace Brimerel.Vanquish.Autosampler.Modules
{
    /// <summary>
    /// This module/class handles the UDPs for the autosampler, both liquid handling UDPs and injection UDPs.
    /// 
    /// There is one UserDefinedProgram instance per autosampler.
    /// 
    /// The UDP object serves the UDP functions at different times during a sequence
    /// 
    /// 1) It gets the UDP definition from a method and send it to the instrument. This definition is stored in the instrument 
    ///    until it gets overwritten or until it get resetted explicitly or by abort or end of sequence or end of analysis.
    ///    This phase is independent of any syringe movement. 
    ///    The definition of the UDPs can be done before the drain step in the initial sample.
    ///    
    /// 2) Send UDP execute command. If the execution happens not immediate (for example because of the drain step), the
    ///    firmware will buffer the UDP Execute command and wait until it can be processed. From this point of view it
    ///    is a regular instrument command.
    ///    
    /// 3) At once the first syringe related command within the UDP gets processed by the firmware, the UDP execution starts.
    ///    This means that during the execution of the UDP within the firmware no further commands as Init, Draw or Dispense
    ///    are possible, but commands as trayShake which can be useful for cooling a tray while a long UDP is running.
    ///    If during the execution of the UDP an Abort is send the UDPs needs to be resetted by the UDP Buildingblock
    /// 
    /// </summary>
    class Vanquish_ModuleUserDefinedPrograms : IVanquish_Module
    {
        #region members

        /// <summary>
        /// Device that owns this module, set in Init. Every UDP_ command is created on it, its
        /// sequence and broadcast events drive this module, and its DelayTermination flag is
        /// switched on while a UDP program runs in the firmware and off on every exit path of the
        /// worker thread.
        /// </summary>
        IDevice m_ddkInjectionUnitDev;

        /// <summary>
        /// List of the definition commands built by the Add methods during Init. Begin, End and
        /// Execute are control commands and are not part of it.
        /// </summary>
        private List<ICommand> m_updDefinitionCommands = new List<ICommand>();
        /// <summary>
        /// Firmware packages of the UDP being defined, in send order. UDP_Begin clears it and adds
        /// UdpBegin, each definition step adds one package, UDP_End adds UdpEnd. The worker thread
        /// resolves placeholders, hands the whole queue to TaskSend in one call and then clears it.
        /// The OnCommand handlers of the running sample and PrepareUdpForNextInjection for the next
        /// sample both fill this same queue, so only one definition can be collected at a time.
        /// </summary>
        private Queue<VanquishCommPackage> m_currentUDPCommandDefinition = new Queue<VanquishCommPackage>();

        /// <summary>
        /// Device prefix placed in front of most firmware command strings, e.g.
        /// Sampler2.UdpWait=5000 for the second unit.
        /// </summary>
        private string m_usbPrefixID;
        /// <summary>
        /// Driver info cast from the IDriverInfo handed to Init. It provides the DDK type factory,
        /// the tray configuration used for position checks and conversion, the sampler device used
        /// for audit messages, abort handling and cleanup, and the configuration that tells whether
        /// the charger is enabled.
        /// </summary>
        private IVanquishSampler_DriverInfo m_driverInfo;

        /// <summary>
        /// Link used for sending: the worker thread passes the queued packages and the UdpExecute
        /// package to it, and the rejection parsers read its FirmwareErrorList to turn firmware
        /// replies into audit texts and levels.
        /// </summary>
        private IVanquish_CommunicationLinkBL m_commLink;

        /// <summary>
        /// Save this one for replacing the InjectPosition in the UDPs if the UDPs refer to this injection.
        /// </summary>
        private int m_injectionUnitNumber;

        /// <summary>
        /// The interface information object is created in the component and transferred here for working with it.
        /// Type of the sample vol parameter in volunits is also transferred by this information object.
        /// </summary>
        private IUDPInformation m_udpTransferInfo;
        /// <summary>
        /// True from AnalysisStarted or RunTest until AnalyzeEnded or SequenceSemiEnded. In the
        /// shown code it is only read by the SequenceAboutToForceTerminate case, which logs a note
        /// when a UDP is running inside an analysis.
        /// </summary>
        private bool m_bInAnalysis;
        /// <summary>
        /// Abort request seen by the worker thread. Set by AnalyzeAbort (unless a firmware abort
        /// error was already recorded), by the exit broadcast, and by a control reply that is
        /// neither Completed, Busy nor Rejected. The thread checks it before sending, during the
        /// idle volume wait and after the send, and then leaves without UdpExecute. Cleared by
        /// Connect and SequenceSemiEnded.
        /// </summary>
        private bool m_bExtAbortPending;
        /// <summary>
        /// Set by PrepareUdpForNextInjection after the next sample's steps were queued, cleared
        /// when an analysis starts or when UDP_Execute reports a stored error. While set,
        /// Disturbance rejections are logged as Note, and AnalyzeEnded keeps
        /// m_bUDPAbortErrorOccurred so that the next injection's UDP_Execute can still report it.
        /// </summary>
        private bool m_bPrepareNextInjectionPending;
        /// <summary>
        /// Set when a firmware rejection of a definition or control package parses to Disturbance
        /// level. It makes the worker thread stop before UdpExecute and makes AnalyzeAbort skip its
        /// own abort steps. It is cleared by that AnalyzeAbort, by AnalyzeEnded when no
        /// next-injection preparation is pending, by UDP_Execute after reporting it, and by
        /// Connect.
        /// </summary>
        private bool m_bUDPAbortErrorOccurred;
        /// <summary>
        /// Tells AnalyzeEnded to call OnAutomaticCleanupAfterDraw on the sampler device. Set when a
        /// running UDP is aborted by abort, exit or end of analysis, or when an execute reply is an
        /// error; cleared at AnalyzeEnded after the cleanup and at SequenceSemiEnded.
        /// </summary>
        private bool m_bAutomaticCleanupRequired;

        /// <summary>
        /// Placeholder for an absolute position that is converted to the firmware position right before sending.
        /// </summary>
        public const string AbsPosPlaceholder = "__ABSPOS__";

        #endregion members

        #region constructor

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="injectionUnitNumber">Number of the injection unit</param>
        /// <param name="udpTransferInfo">UDP information object</param>
        public Vanquish_ModuleUserDefinedPrograms(int injectionUnitNumber, IUDPInformation udpTransferInfo)
        {
            // Unit 1 maps to Sampler; every other number, including 0 or 3, maps to Sampler2.
            m_usbPrefixID = injectionUnitNumber == 1 ? "Sampler" : "Sampler2";
            m_udpTransferInfo = udpTransferInfo;
            // Taken here, before Init runs, because the draw, dispense and mix volume parameters
            // use this type and UDP_PrepareLiquidHandling copies its unit.
            m_sampleVolType = m_udpTransferInfo.TypeSampleVolume;
            // Kept for looking up this unit's sampler device, which the volume limit, audit
            // routing, abort handling and cleanup all go through.
            m_injectionUnitNumber = injectionUnitNumber;
        }

        #endregion constructor

        #region  IVanquish_Module

        /// <summary>
        /// This module has no sub-modules; callers receive null rather than an empty sequence.
        /// </summary>
        public IEnumerable<IVanquish_Module> ChildModules
        {
            get { return null; }
        }

        /// <summary>
        /// Clears the definition, execution, analysis and abort flags so that a new connection
        /// starts with no open, ready or running UDP. The package queue keeps its content; the next
        /// UdpBegin clears it before anything new is queued.
        /// </summary>
        public Boolean Connect()
        {
            m_bInUDPDefinition = false;
            m_bUDPReadyForExec = false;
            m_bUDPRunning = false;
            m_bUDPEndResponsePending = false;

            m_bInAnalysis = false;
            m_bExtAbortPending = false;

            m_bUDPAbortErrorOccurred = false;
            m_bPrepareNextInjectionPending = false;
            return true;
        }

        public IDevice DDKDevice
        {
            get { return m_ddkInjectionUnitDev; }
        }

        /// <summary>
        /// Nothing is held that needs releasing, so disconnecting always reports success.
        /// </summary>
        public Boolean Disconnect()
        {
            return true;
        }

        /// <summary>
        /// Must run before any UDP command is used: the device and driver info stored here are
        /// needed to create every command and parameter type, and the event subscriptions
        /// afterwards feed m_currentSequence and the broadcast flags.
        /// </summary>
        public void Init(IDriverInfo driver, IVanquish_CommunicationLink commLink, IDevice owner)
        {
            // Both casts yield null for other implementations; the driver info is read immediately
            // by AddUDPControlCommands through m_driverInfo.DDK.
            m_driverInfo = driver as IVanquishSampler_DriverInfo;
            m_commLink = commLink as IVanquish_CommunicationLinkBL;
            m_ddkInjectionUnitDev = owner;
            // Commands are created before any event is subscribed, so a broadcast or sequence
            // event never finds the command fields unset.
            AddUDPControlCommands();

            // Interesting events
            m_ddkInjectionUnitDev.OnPreflightEnd += new PreflightEventHandler(m_ddkInjectionUnitDev_OnPreflightEnd);
            // Sequence start and change store the sequence preflight and sequence end clears it;
            // InjPositionOfCurrentInjection and both blank-run properties read it.
            m_ddkInjectionUnitDev.OnSequenceStart += new SequencePreflightEventHandler(m_ddkInjectionUnitDev_OnSequenceStart);
            m_ddkInjectionUnitDev.OnSequenceChange += new SequenceChangeEventHandler(m_ddkInjectionUnitDev_OnSequenceChange);
            m_ddkInjectionUnitDev.OnSequenceEnd += new SequencePreflightEventHandler(m_ddkInjectionUnitDev_OnSequenceEnd);
            // Broadcasts set and clear the analysis, abort and cleanup flags; see
            // m_ddkInjectionUnitDev_OnBroadcast.
            m_ddkInjectionUnitDev.OnBroadcast += new BroadcastEventHandler(m_ddkInjectionUnitDev_OnBroadcast);
        }

        public String ModuleName()
        {
            return "UDP";
        }

        public void OnRevoked(IPort_User port)
        { }

        public void OnStatusChange(VanquishCommPackage package)
        {
        }

        #endregion IVanquish_Module

        #region public

        #region UDP handling

        /// <summary>
        /// Returns true if no UDP is running.
        /// </summary>
        /// <returns>False if the autosampler is running within a UDP, otherwise true.</returns>
        public bool ReadyForInject()
        {
            // Only the running flag counts, so an open or queued but not yet executed definition
            // still reports ready. m_bUDPRunning turns true when the worker thread starts a
            // non-blank UDP and afterwards follows whether the UdpExecute reply is Busy.
            return !m_bUDPRunning;
        }

        #region create the udp command objects

        /// <summary>
        /// Create the UDP Definition UDP commands and add them to the m_updDefinitionCommands list.
        /// </summary>
        private void AddUDPControlCommands()
        {
            // create control commands 
            m_cmdUDPBegin = m_ddkInjectionUnitDev.CreateCommand("UDP_Begin", global::Brimerel.Vanquish.Autosampler.Properties.Resources.HID_UDPBegin);
            // Begin, End and Execute are the three control commands; unlike the definition
            // commands below they are not added to m_updDefinitionCommands.
            m_cmdUDPBegin.AuditLevel = AuditLevel.NoAuditTrail;

            ITypeInt modeTypeUDPBeginMode = m_driverInfo.DDK.CreateInt(0, 1);
            // Mode 0 means LiquidHandling and 1 means Inject; EnqueueUdpBegin sends the number
            // itself, e.g. Sampler.UdpBegin=1, and sends 0 when the step has no Mode value.
            modeTypeUDPBeginMode.AddNamedValue("LiquidHandling", 0);
            modeTypeUDPBeginMode.AddNamedValue("Inject", 1);
            m_cmdUDPBegin.AddParameter("Mode", global::Brimerel.Vanquish.Autosampler.Properties.Resources.HID_UDPBeginMode, modeTypeUDPBeginMode);
            // Begin, End and Execute each get their own handler; their replies are evaluated by
            // the shared UDPControlCommandHandler.
            m_cmdUDPBegin.OnCommand += new CommandEventHandler(m_cmdUDPBegin_OnCommand);

            m_cmdUDPEnd = m_ddkInjectionUnitDev.CreateCommand("UDP_End", global::Brimerel.Vanquish.Autosampler.Properties.Resources.HID_UDPEnd);
            m_cmdUDPEnd.AuditLevel = AuditLevel.NoAuditTrail;
            m_cmdUDPEnd.OnCommand += new CommandEventHandler(m_cmdUDPEnd_OnCommand);

            m_cmdUDPExec = m_ddkInjectionUnitDev.CreateCommand("UDP_Execute", global::Brimerel.Vanquish.Autosampler.Properties.Resources.HID_UDPExecute);
            m_cmdUDPExec.AuditLevel = AuditLevel.NoAuditTrail;
            // ImmediateNotReady is set only on UDP_Execute among the commands created in this
            // class.
            m_cmdUDPExec.ImmediateNotReady = true;
            m_cmdUDPExec.OnCommand += new CommandEventHandler(m_cmdUDPExecute_OnCommand);

            // The shared parameter types must exist before the definition commands below, which
            // pass them to AddParameter.
            CreateUDPParameterTypes();

            // Each call creates one definition command on the device and subscribes its OnCommand
            // handler; the calls do not depend on each other, only on the shared types above.
            AddUDPUdpInVialMixCommand();
            AddUDPUdpInNeedleMixCommand();
            AddUDPOutputCommand();
            AddUDPWaitInputCommand();
            AddUDPRackShakeMixCommand();
            AddUDPSwitchValveCommand();
            AddUDPDrawCommand();
            AddUDPDispenseCommand();
            AddUDPWaitCommand();
            AddUDPNeedleWashCommand();
            AddUDPPrepareLiquidHandlingCommand();
            AddUDPPrepareInjectCommand();
        }

        /// <summary>
        /// Builds the parameter types reused by several commands; the sample volume type comes from
        /// the constructor instead.
        /// </summary>
        private void CreateUDPParameterTypes()
        {
            // create parameter types
            m_positionOffsetType = m_driverInfo.DDK.CreateInt(0, 1000);
            // Needle heights from 0 to 30000 in steps; the enqueue methods send the integer
            // unchanged, e.g. 15000 stays 15000.
            m_needleHeightType = m_driverInfo.DDK.CreateInt(0, 30000);
            m_needleHeightType.Unit = CmHelpers.UnitConversionEx.PhysUnitName(CmHelpers.UnitConversion.PhysUnitEnum.enumPhysUnitSteps);
            // Speed from 0.05 to 20 with three decimals, in the µl/s unit. The enqueue methods
            // multiply by 1000, so 0.05 becomes 50 and 20 becomes 20000 in the command string.
            m_drawSpeedType = m_driverInfo.DDK.CreateDouble(0.05, 20, 3);
            m_drawSpeedType.Unit = CmHelpers.UnitConversionEx.PhysUnitName(CmHelpers.UnitConversion.PhysUnitEnum.enumPhysUnitUlPerSec);
            // Wait duration in seconds with three decimals; EnqueueUdpWait turns it into integer
            // milliseconds, e.g. 1.5 s is sent as 1500.
            m_durationType = m_driverInfo.DDK.CreateDouble(0, 2147483.648, 3);
            m_durationType.Unit = CmHelpers.UnitConversionEx.PhysUnitName(CmHelpers.UnitConversion.PhysUnitEnum.enumPhysUnitSeconds);
        }

        private void AddUDPDrawCommand()
        {
            m_cmdUDPDraw = m_ddkInjectionUnitDev.CreateCommand("UDP_Draw", global::Brimerel.Vanquish.Autosampler.Properties.Resources.HID_UDPDraw);
            // Draw and Dispense share one parameter set and the same handlers; only the command
            // name selects the position type, the speed and height titles, and the Draw or
            // Dispense keyword in the firmware string.
            InitDrawDispenseCommands(m_cmdUDPDraw);
        }

        private void AddUDPDispenseCommand()
        {
            m_cmdUDPDispense = m_ddkInjectionUnitDev.CreateCommand("UDP_Dispense", global::Brimerel.Vanquish.Autosampler.Properties.Resources.HID_UDPDispense);
            InitDrawDispenseCommands(m_cmdUDPDispense);
        }

        private void InitDrawDispenseCommands(ICommand cmd)
        {
            cmd.AuditLevel = AuditLevel.NoAuditTrail;
            // The position generation type is passed to TypeSamplePosition, so the Position
            // parameter of Draw and Dispense can get different value lists.
            PositionGenerationType positionGenerationType = cmd.Name.StartsWith("UDP_Dispense") ? PositionGenerationType.UdpDispense : PositionGenerationType.UdpDraw;

            IIntParameter positionParameter = cmd.AddParameter("Position", global::Brimerel.Vanquish.Autosampler.Properties.Resources.HID_UDP_Param_Position, m_udpTransferInfo.TypeSamplePosition(positionGenerationType));
            positionParameter.AuditLevel = AuditLevel.NoAuditTrail;
            // All five parameters are optional. An omitted value becomes an empty field in the
            // firmware string, except that an omitted position with an omitted offset sends flag 0
            // and an empty position.
            positionParameter.Required = false;

            // Relative position, 0 to 1000, checked against the current injection position by the
            // OnCommand handler.
            IIntParameter posOffsetParameter = cmd.AddParameter("PosOffset", global::Brimerel.Vanquish.Autosampler.Properties.Resources.HID_UDP_Param_PosOffset, m_positionOffsetType);
            posOffsetParameter.AuditLevel = AuditLevel.NoAuditTrail;
            posOffsetParameter.Required = false;

            // Volume uses the sample volume type handed in by the constructor, so its unit follows
            // the component's setting.
            IDoubleParameter volumeParameter = cmd.AddParameter("Volume", global::Brimerel.Vanquish.Autosampler.Properties.Resources.HID_UDP_Param_Volume, m_sampleVolType);
            volumeParameter.AuditLevel = AuditLevel.NoAuditTrail;
            volumeParameter.Required = false;

            string speedParameterTitle = positionGenerationType == PositionGenerationType.UdpDraw ? global::Brimerel.Vanquish.Autosampler.Properties.Resources.HID_UDP_Param_DrawSpeed : global::Brimerel.Vanquish.Autosampler.Properties.Resources.HID_UDP_Param_DispenseSpeed;

            // One speed type serves both directions; the title says draw or dispense speed.
            IDoubleParameter speedParameter = cmd.AddParameter("Speed", speedParameterTitle, m_drawSpeedType);
            speedParameter.AuditLevel = AuditLevel.NoAuditTrail;
            speedParameter.Required = false;

            string heightParameterTitle = positionGenerationType == PositionGenerationType.UdpDraw ? global::Brimerel.Vanquish.Autosampler.Properties.Resources.HID_UDP_Param_SampleHeightDraw : global::Brimerel.Vanquish.Autosampler.Properties.Resources.HID_UDP_Param_SampleHeightDispense;
            IIntParameter needleHeightParameter = cmd.AddParameter("NeedleHeight", heightParameterTitle, m_needleHeightType);
            needleHeightParameter.AuditLevel = AuditLevel.NoAuditTrail;
            needleHeightParameter.Required = false;

            // Registered before the handlers are attached; the list is not read elsewhere in this
            // class.
            m_updDefinitionCommands.Add(cmd);

            // OnCommand validates and queues the package, while OnPreflightCommand only reports
            // the Position and PosOffset conflict.
            cmd.OnCommand += new CommandEventHandler(m_cmdUDPDrawDispense_OnCommand);
            cmd.OnPreflightCommand += new CommandEventHandler(m_cmdUDPDrawDispense_OnPreflightCommand);
        }

        /// <summary>
        /// Preflight check for Draw and Dispense: a Disturbance is written when Position and
        /// PosOffset both carry a value. It changes no state and queues nothing.
        /// </summary>
        private void m_cmdUDPDrawDispense_OnPreflightCommand(CommandEventArgs args)
        {
            if (args != null)
            {
                IIntParameter intParameterPos = args.Command.FindParameter("Position") as IIntParameter;
                IIntParameterValue paramValuePos = args.ParameterValue(intParameterPos) as IIntParameterValue;
                IIntParameter intParameterPosOffset = args.Command.FindParameter("PosOffset") as IIntParameter;
                IIntParameterValue paramValuePosOffset = args.ParameterValue(intParameterPosOffset) as IIntParameterValue;

                // Absolute and relative position must not be used at the same time.
                if (paramValuePos != null && paramValuePos.Value != null && paramValuePosOffset != null && paramValuePosOffset.Value != null)
                {
                    AuditMessageToCorrectInjectionAuditTrail(InjectionReference.This, AuditLevel.Disturbance, global::Brimerel.Vanquish.Autosampler.Properties.AuditMessages.Error_UDP_CantSetAbsoluteAndRelativePosition);
                }
            }
        }

        /// <summary>
        /// Runs when a UDP_Draw or UDP_Dispense step executes for the running sample. When the
        /// preparation already queued the definition it only logs and returns. Otherwise non-blank
        /// injections get their absolute position and offset checked against the tray
        /// configuration, and one UdpDraw or UdpDispense package is queued only if every check
        /// passed.
        /// </summary>
        private void m_cmdUDPDrawDispense_OnCommand(CommandEventArgs args)
        {
            // UDPsWereProcessedAlready is true whenever the sample preparation status is not
            // Pending, so this handler queues only while the preparation is pending.
            if (UDPsWereProcessedAlready)
            { AuditTrailMessageUDPsWereProcessedAlready(args.Command.Name); return; }

            if (args != null)
            {

                // This information is required for consistency checks here and also in the udp commands.
                List<string> issuesForUDPAbsPos = new List<string>();
                bool bHasErrors = false;
                string issueForUDPAbsPos = string.Empty;

                // Position param. This is optional
                IIntParameter parameterInjPosition = args.Command.FindParameter("Position") as IIntParameter;
                IIntParameterValue paramValueInjPosition = args.ParameterValue(parameterInjPosition) as IIntParameterValue;
                // For blank runs without an injection vial no checks are made; the worker thread
                // later skips such a UDP entirely.
                if (!IsThisInjectionBlankRun && paramValueInjPosition != null && paramValueInjPosition.Value != null)
                {
                    // Both checks run and |= keeps any earlier failure, so bHasErrors ends true if
                    // either returns false.
                    bHasErrors |= !UDPConsistencyChecks.UDPAbsPositionConsistency(args.Command.Name, InjPositionOfCurrentInjection, (int)paramValueInjPosition.Value, parameterInjPosition.DataType.NamedValues, out issueForUDPAbsPos);
                    bHasErrors |= !UDPConsistencyChecks.UDPAbsPositionRackAvailableConsistency(IsThisInjectionBlankRun, args, m_driverInfo.Main.TrayConfiguration.CurrentRackTypeDefinitionsFromCarousel(), m_driverInfo.Main.TrayConfiguration.CurrentChargerRackTypes, out issuesForUDPAbsPos);
                }

                // PosOffset param. This is optional
                IIntParameter parameterInjPosOffset = args.Command.FindParameter("PosOffset") as IIntParameter;
                IIntParameterValue paramValuePosOffset = args.ParameterValue(parameterInjPosOffset) as IIntParameterValue;
                if (!IsThisInjectionBlankRun && paramValuePosOffset != null && paramValuePosOffset.Value != null)
                {
                    // The offset is judged relative to the current injection position: for a
                    // carousel position against the rack type at that position, for a charger
                    // position against the current charger rack types. The Position parameter's
                    // named values are passed to both checks.
                    if (!m_driverInfo.Main.TrayConfiguration.IsChargerPosition(InjPositionOfCurrentInjection))
                        bHasErrors |= !UDPConsistencyChecks.UDPCarouselPositionOffsetConsistency(args.Command.Name, InjPositionOfCurrentInjection, (int)paramValuePosOffset.Value, parameterInjPosition.DataType.NamedValues, m_driverInfo.Main.TrayConfiguration.GetRackTypeFromPosition(InjPositionOfCurrentInjection), out issueForUDPAbsPos);
                    else
                        bHasErrors |= !UDPConsistencyChecks.UDPChargerPositionOffsetConsistency(args.Command.Name, InjPositionOfCurrentInjection, (int)paramValuePosOffset.Value, parameterInjPosition.DataType.NamedValues, m_driverInfo.Main.TrayConfiguration.CurrentChargerRackTypes, out issueForUDPAbsPos);

                }

                // vol param
                IDoubleParameter parameterVol = args.Command.FindParameter("Volume") as IDoubleParameter;
                IDoubleParameterValue paramValueVol = args.ParameterValue(parameterVol) as IDoubleParameterValue;

                // Speed param
                IDoubleParameter parameterSampleSpeed = args.Command.FindParameter("Speed") as IDoubleParameter;
                IDoubleParameterValue paramValueSampleSpeed = args.ParameterValue(parameterSampleSpeed) as IDoubleParameterValue;

                // sample height
                IIntParameter parameterSampleNeedleHeight = args.Command.FindParameter("NeedleHeight") as IIntParameter;
                IIntParameterValue paramValueSampleNeedleHeight = args.ParameterValue(parameterSampleNeedleHeight) as IIntParameterValue;

                // Case-sensitive exact comparison; any other name, in practice UDP_Dispense,
                // builds a Dispense package.
                bool isDraw = (args.Command.Name.CompareTo("UDP_Draw") == 0);

                // On a failed check nothing is queued for this step, so the definition sent later
                // lacks it; only audit messages are written.
                if (bHasErrors)
                {
                    // The single message comes from the position or offset check and is written as
                    // it is.
                    if (issueForUDPAbsPos.Length > 0)
                    {
                        AuditMessageToCorrectInjectionAuditTrail(InjectionReference.This, AuditLevel.Disturbance, issueForUDPAbsPos);
                    }

                    if (issuesForUDPAbsPos.Count > 0)
                    {
                        foreach (string issueForUDPAbsPos2 in issuesForUDPAbsPos)
                        {
                            // Rack availability messages get the command name in front, e.g.
                            // UDP_Draw: followed by the message.
                            AuditMessageToCorrectInjectionAuditTrail(InjectionReference.This, AuditLevel.Disturbance, args.Command.Name + ": " + issueForUDPAbsPos2);
                        }
                    }
                }
                else
                {
                    // The delayed flag is not evaluated here; the package carries the placeholder
                    // and the original position itself.
                    bool posWasDelayed;
                    EnqueueUdpDrawDispense(out posWasDelayed, isDraw, paramValuePosOffset, paramValueInjPosition, paramValueVol,
                        paramValueSampleSpeed, paramValueSampleNeedleHeight);
                }
            }
        }

        /// <summary>
        /// Prepare-next-injection path: reads the same parameters from a program step of the next
        /// sample and queues the package without the consistency checks done in the OnCommand
        /// handler.
        /// </summary>
        private void EnqueueUdpDrawDispense(ICommandStep commandStep)
        {
            if (commandStep != null)
            {
                bool isDraw = (commandStep.Command.Name.CompareTo("UDP_Draw") == 0);

                IIntParameter paramPos = commandStep.Command.FindParameter("Position") as IIntParameter;
                IIntParameterValue paramValuePos = commandStep.ParameterValue(paramPos) as IIntParameterValue;

                IIntParameter paramOffset = commandStep.Command.FindParameter("PosOffset") as IIntParameter;
                IIntParameterValue paramValueOffset = commandStep.ParameterValue(paramOffset) as IIntParameterValue;

                IDoubleParameter paramVolume = commandStep.Command.FindParameter("Volume") as IDoubleParameter;
                IDoubleParameterValue paramValueVolume = commandStep.ParameterValue(paramVolume) as IDoubleParameterValue;

                IDoubleParameter paramSpeed = commandStep.Command.FindParameter("Speed") as IDoubleParameter;
                IDoubleParameterValue paramValueSpeed = commandStep.ParameterValue(paramSpeed) as IDoubleParameterValue;

                IIntParameter paramNeedleHeight = commandStep.Command.FindParameter("NeedleHeight") as IIntParameter;
                IIntParameterValue paramValueNeedleHeight = commandStep.ParameterValue(paramNeedleHeight) as IIntParameterValue;

                bool posWasDelayed;
                EnqueueUdpDrawDispense(out posWasDelayed, isDraw, paramValueOffset, paramValuePos, paramValueVolume, paramValueSpeed, paramValueNeedleHeight);
            }
        }

        /// <summary>
        /// Formats one draw or dispense package with the fields offset flag, position, volume,
        /// speed, needle height. With a PosOffset value the flag is 1 and the offset is sent;
        /// otherwise with a Position value the flag is 0 and the converted position is sent; with
        /// neither the flag is 0 and the position field stays empty. The out flag reports that a
        /// charger position was left as placeholder.
        /// </summary>
        private void EnqueueUdpDrawDispense(out bool bPosSettingDelayed, bool bIsDraw, IIntParameterValue posOffsetParamValue, IIntParameterValue posParamValue, IDoubleParameterValue volumeParamValue, IDoubleParameterValue speedParamValue, IIntParameterValue needleHeightParamValue)
        {
            bPosSettingDelayed = false;
            string udpPosOffset = "0", udpPos = "";
            // An offset takes precedence over an absolute position when both are given; the
            // preflight check only reports that conflict.
            if ((posOffsetParamValue != null) && (posOffsetParamValue.Value != null))
            {
                udpPosOffset = "1";
                // The offset is sent unchanged, e.g. offset 3 gives the fields 1,3.
                udpPos = Convert.ToString((int)posOffsetParamValue.Value);
            }
            else
            {
                if ((posParamValue != null) && (posParamValue.Value != null))
                {
                    udpPosOffset = "0";
                    // Positive values are real tray positions: they are converted to firmware
                    // positions now, or left as the placeholder when they lie in the charger.
                    if ((int)posParamValue.Value > 0)
                    {
                        // HandleAbsolutePositionParams returns false exactly when it wrote the
                        // placeholder, hence the negation.
                        bPosSettingDelayed = !HandleAbsolutePositionParams((int)posParamValue.Value, out udpPos);
                    }
                    else
                    {
                        // Special (non-positive) positions are shifted by 2 for the firmware.
                        udpPos = Convert.ToString((int)(posParamValue.Value + 2));
                    }
                }
            }

            // Volume, speed and height stay empty strings when not given, so the firmware gets an
            // empty field in that slot.
            string udpVol = "";
            if (volumeParamValue != null && volumeParamValue.Value != null)
            {
                // Volume times 1000, rounded to an integer: 2.5 becomes 2500. Convert.ToInt32
                // rounds exact halves to the even neighbour.
                udpVol = Convert.ToString(Convert.ToInt32((double)(volumeParamValue.Value) * 1000));
            }

            string udpSpeed = "";
            if (speedParamValue != null && speedParamValue.Value != null)
            {
                // Speed uses the same factor: 1.25 becomes 1250.
                udpSpeed = Convert.ToString(Convert.ToInt32((double)(speedParamValue.Value) * 1000));
            }

            string udpNeedleHeight = "";
            if (needleHeightParamValue != null && needleHeightParamValue.Value != null)
            {
                udpNeedleHeight = Convert.ToString((int)(needleHeightParamValue.Value));
            }

            // Example with offset 3, volume 10, speed 5 and no height on unit 1:
            // Sampler.UdpDraw=1,3,10000,5000, followed by an empty last field after the final
            // comma.
            string udpCmdString = String.Format(m_usbPrefixID + ".Udp{0}={1},{2},{3},{4},{5}",
                bIsDraw ? "Draw" : "Dispense", udpPosOffset, udpPos, udpVol, udpSpeed, udpNeedleHeight);
            // Every definition package reports its reply to OnUDPDefinitionSend.
            VanquishCommPackage pkgUdpDefinition = new VanquishCommPackage(udpCmdString, new VanquishCommandCallback(OnUDPDefinitionSend));
            // The original tray position travels with the package so that the worker thread can
            // replace the placeholder once the rack transfer has provided a tray color index.
            if (bPosSettingDelayed)
            {
                // hand Position value on via CustomData
                VanquishCommPackageCustomDataUDP customData = new VanquishCommPackageCustomDataUDP(posParamValue.Value, null);
                pkgUdpDefinition.CustomData = customData;
            }
            // Packages are only queued here; nothing reaches the instrument until the worker
            // thread sends the queue.
            m_currentUDPCommandDefinition.Enqueue(pkgUdpDefinition);
        }

        /// <summary>
        /// Creates the UDP InVialMix command 
        /// </summary>
        private void AddUDPUdpInVialMixCommand()
        {
            m_cmdUDPInVialMix = m_ddkInjectionUnitDev.CreateCommand("UDP_InVialMix", global::Brimerel.Vanquish.Autosampler.Properties.Resources.HID_UDPInVialMix);
            m_cmdUDPInVialMix.AuditLevel = AuditLevel.NoAuditTrail;

            // Same optional absolute and relative position pair as draw and dispense, with the
            // in-vial mix position type.
            IIntParameter parameterInjPosition = m_cmdUDPInVialMix.AddParameter("Position", global::Brimerel.Vanquish.Autosampler.Properties.Resources.HID_UDP_Param_InVialMixPosition, m_udpTransferInfo.TypeSamplePosition(PositionGenerationType.UdpInVialMix));
            parameterInjPosition.AuditLevel = AuditLevel.NoAuditTrail;
            parameterInjPosition.Required = false;

            IIntParameter parameterInjPosOffset = m_cmdUDPInVialMix.AddParameter("PosOffset", global::Brimerel.Vanquish.Autosampler.Properties.Resources.HID_UDP_Param_PosOffset, m_positionOffsetType);
            parameterInjPosOffset.AuditLevel = AuditLevel.NoAuditTrail;
            parameterInjPosOffset.Required = false;

            // Mix volume uses the sample volume type, draw and dispense speeds use the shared
            // speed type, heights the shared height type.
            IDoubleParameter paramMixVol = m_cmdUDPInVialMix.AddParameter("Volume", global::Brimerel.Vanquish.Autosampler.Properties.Resources.HID_UDP_Param_MixVolume, m_sampleVolType);
            paramMixVol.AuditLevel = AuditLevel.NoAuditTrail;
            paramMixVol.Required = false;

            IDoubleParameter paramMixDrawSpeed = m_cmdUDPInVialMix.AddParameter("DrawSpeed", global::Brimerel.Vanquish.Autosampler.Properties.Resources.HID_UDP_Param_DrawSpeed, m_drawSpeedType);
            paramMixDrawSpeed.AuditLevel = AuditLevel.NoAuditTrail;
            paramMixDrawSpeed.Required = false;

            IIntParameter paramDrawHeight = m_cmdUDPInVialMix.AddParameter("DrawNeedleHeight", global::Brimerel.Vanquish.Autosampler.Properties.Resources.HID_UDP_Param_SampleHeightDraw, m_needleHeightType);
            paramDrawHeight.AuditLevel = AuditLevel.NoAuditTrail;
            paramDrawHeight.Required = false;

            IDoubleParameter paramMixDispenseSpeed = m_cmdUDPInVialMix.AddParameter("DispenseSpeed", global::Brimerel.Vanquish.Autosampler.Properties.Resources.HID_UDP_Param_DispenseSpeed, m_drawSpeedType);
            paramMixDispenseSpeed.AuditLevel = AuditLevel.NoAuditTrail;
            paramMixDispenseSpeed.Required = false;

            IIntParameter paramDispenseHeight = m_cmdUDPInVialMix.AddParameter("DispenseNeedleHeight", global::Brimerel.Vanquish.Autosampler.Properties.Resources.HID_UDP_Param_SampleHeightDispense, m_needleHeightType);
            paramDispenseHeight.AuditLevel = AuditLevel.NoAuditTrail;
            paramDispenseHeight.Required = false;

            // Cycles from 1 to 50; this type is created for this command alone.
            ITypeInt cycleType = m_driverInfo.DDK.CreateInt(1, 50);
            IIntParameter paramCycles = m_cmdUDPInVialMix.AddParameter("Cycles", global::Brimerel.Vanquish.Autosampler.Properties.Resources.HID_UDP_Param_InVialMixCycles, cycleType);
            paramCycles.AuditLevel = AuditLevel.NoAuditTrail;
            paramCycles.Required = false;
            // Registered like the other definition commands before its handlers are attached.
            m_updDefinitionCommands.Add(m_cmdUDPInVialMix);
            m_cmdUDPInVialMix.OnCommand += new CommandEventHandler(m_cmdUDPInVialMix_OnCommand);

            // As for draw and dispense, the preflight handler only reports Position and PosOffset
            // given together.
            m_cmdUDPInVialMix.OnPreflightCommand += new CommandEventHandler(m_cmdUDPInVialMix_OnPreflightCommand);
        }

        /// <summary>
        /// Debug note written instead of queueing when a step's package was already queued by the
        /// prepare path.
        /// </summary>
        private void AuditTrailMessageUDPsWereProcessedAlready(string commandName)
        {
            AuditMessageToCorrectInjectionAuditTrail(InjectionReference.This, AuditLevel.Debug, string.Format("UDP handling: Udp command {0} was processed already via prepare next injection.", commandName));
        }

        /// <summary>
        /// Same validation flow as the draw and dispense handler; when every check passes it queues
        /// one UdpInVialMix package with eight fields.
        /// </summary>
        private void m_cmdUDPInVialMix_OnCommand(CommandEventArgs args)
        {
            if (UDPsWereProcessedAlready)
            { AuditTrailMessageUDPsWereProcessedAlready(args.Command.Name); return; }

            if (args != null)
            {
                // This information is required for consistency checks here and also in the udp commands.
                List<string> issuesForUDPAbsPos = new List<string>();
                bool bHasErrors = false;
                string issueForUDPAbsPos = string.Empty;

                // Position param. This is optional
                IIntParameter parameterInjPosition = args.Command.FindParameter("Position") as IIntParameter;
                IIntParameterValue paramValueInjPosition = args.ParameterValue(parameterInjPosition) as IIntParameterValue;
                // Absolute position checks, skipped for blank runs; a failing check blocks
                // queueing for this step.
                if (!IsThisInjectionBlankRun && paramValueInjPosition != null && paramValueInjPosition.Value != null)
                {
                    bHasErrors |= !UDPConsistencyChecks.UDPAbsPositionConsistency(args.Command.Name, InjPositionOfCurrentInjection, (int)paramValueInjPosition.Value, parameterInjPosition.DataType.NamedValues, out issueForUDPAbsPos);
                    bHasErrors |= !UDPConsistencyChecks.UDPAbsPositionRackAvailableConsistency(IsThisInjectionBlankRun, args, m_driverInfo.Main.TrayConfiguration.CurrentRackTypeDefinitionsFromCarousel(), m_driverInfo.Main.TrayConfiguration.CurrentChargerRackTypes, out issuesForUDPAbsPos);
                }

                // PosOffset param. This is optional
                IIntParameter parameterInjPosOffset = args.Command.FindParameter("PosOffset") as IIntParameter;
                IIntParameterValue paramValuePosOffset = args.ParameterValue(parameterInjPosOffset) as IIntParameterValue;
                // Relative offset checks, again relative to the current injection position and
                // split between carousel and charger.
                if (!IsThisInjectionBlankRun && paramValuePosOffset != null && paramValuePosOffset.Value != null)
                {
                    if (!m_driverInfo.Main.TrayConfiguration.IsChargerPosition(InjPositionOfCurrentInjection))
                        bHasErrors |= !UDPConsistencyChecks.UDPCarouselPositionOffsetConsistency(args.Command.Name, InjPositionOfCurrentInjection, (int)paramValuePosOffset.Value, parameterInjPosition.DataType.NamedValues, m_driverInfo.Main.TrayConfiguration.GetRackTypeFromPosition(InjPositionOfCurrentInjection), out issueForUDPAbsPos);
                    else
                        bHasErrors |= !UDPConsistencyChecks.UDPChargerPositionOffsetConsistency(args.Command.Name, InjPositionOfCurrentInjection, (int)paramValuePosOffset.Value, parameterInjPosition.DataType.NamedValues, m_driverInfo.Main.TrayConfiguration.CurrentChargerRackTypes, out issueForUDPAbsPos);

                }

                // mix vol param
                IDoubleParameter parameterMixVol = args.Command.FindParameter("Volume") as IDoubleParameter;
                IDoubleParameterValue paramValueVol = args.ParameterValue(parameterMixVol) as IDoubleParameterValue;

                // Draw Speed param
                IDoubleParameter parameterMixDrawSpeed = args.Command.FindParameter("DrawSpeed") as IDoubleParameter;
                IDoubleParameterValue paramValueMixDrawSpeed = args.ParameterValue(parameterMixDrawSpeed) as IDoubleParameterValue;

                // Draw needle height
                IIntParameter parameterNeedleDrawHeight = args.Command.FindParameter("DrawNeedleHeight") as IIntParameter;
                IIntParameterValue paramValueNeedleDrawHeight = args.ParameterValue(parameterNeedleDrawHeight) as IIntParameterValue;

                // Dispense Speed param
                IDoubleParameter parameterMixDispenseSpeed = args.Command.FindParameter("DispenseSpeed") as IDoubleParameter;
                IDoubleParameterValue paramValueMixDispenseSpeed = args.ParameterValue(parameterMixDispenseSpeed) as IDoubleParameterValue;

                // Dispense needle height
                IIntParameter parameterNeedleDispenseHeight = args.Command.FindParameter("DispenseNeedleHeight") as IIntParameter;
                IIntParameterValue paramValueNeedleDispenseHeight = args.ParameterValue(parameterNeedleDispenseHeight) as IIntParameterValue;

                // cycles param
                IIntParameter parameterCycles = args.Command.FindParameter("Cycles") as IIntParameter;
                IIntParameterValue paramValueCycles = args.ParameterValue(parameterCycles) as IIntParameterValue;

                // A failed check writes the messages and leaves this step out of the definition.
                if (bHasErrors)
                {
                    if (!string.IsNullOrEmpty(issueForUDPAbsPos))
                    {
                        AuditMessageToCorrectInjectionAuditTrail(InjectionReference.This, AuditLevel.Disturbance, issueForUDPAbsPos);
                    }

                    if (issuesForUDPAbsPos.Count > 0)
                    {
                        foreach (string issueForUDPAbsPos2 in issuesForUDPAbsPos)
                        {
                            AuditMessageToCorrectInjectionAuditTrail(InjectionReference.This, AuditLevel.Disturbance, args.Command.Name + ": " + issueForUDPAbsPos2);
                        }
                    }
                }
                else
                {
                    bool posWasDelayed;
                    // Queues the package; the delayed flag stays unused because the package
                    // carries its own placeholder data.
                    EnqueueUdpInVialMix(out posWasDelayed, paramValuePosOffset, paramValueInjPosition,
                        paramValueVol, paramValueMixDrawSpeed, paramValueNeedleDrawHeight, paramValueMixDispenseSpeed,
                        paramValueNeedleDispenseHeight, paramValueCycles);
                }
            }
        }

        /// <summary>
        /// Prepare-next-injection path for the in-vial mix, without the consistency checks.
        /// </summary>
        private void EnqueueUdpInVialMix(ICommandStep commandStep)
        {
            if (commandStep != null)
            {
                IIntParameter paramInjPos = commandStep.Command.FindParameter("Position") as IIntParameter;
                IIntParameterValue paramValueInjPos = commandStep.ParameterValue(paramInjPos) as IIntParameterValue;

                IIntParameter paramInjPosOffset = commandStep.Command.FindParameter("PosOffset") as IIntParameter;
                IIntParameterValue paramValueInjPosOffset = commandStep.ParameterValue(paramInjPosOffset) as IIntParameterValue;

                IDoubleParameter paramMixVol = commandStep.Command.FindParameter("Volume") as IDoubleParameter;
                IDoubleParameterValue paramValueMixVol = commandStep.ParameterValue(paramMixVol) as IDoubleParameterValue;

                IDoubleParameter paramMixDrawSpeed = commandStep.Command.FindParameter("DrawSpeed") as IDoubleParameter;
                IDoubleParameterValue paramValueMixDrawSpeed = commandStep.ParameterValue(paramMixDrawSpeed) as IDoubleParameterValue;

                IIntParameter paramMixDrawNeedleHeight = commandStep.Command.FindParameter("DrawNeedleHeight") as IIntParameter;
                IIntParameterValue paramValueMixDrawNeedleHeight = commandStep.ParameterValue(paramMixDrawNeedleHeight) as IIntParameterValue;

                IDoubleParameter paramMixDispenseSpeed = commandStep.Command.FindParameter("DispenseSpeed") as IDoubleParameter;
                IDoubleParameterValue paramValueMixDispenseSpeed = commandStep.ParameterValue(paramMixDispenseSpeed) as IDoubleParameterValue;

                IIntParameter paramMixDispenseNeedleHeight = commandStep.Command.FindParameter("DispenseNeedleHeight") as IIntParameter;
                IIntParameterValue paramValueMixDispenseNeedleHeight = commandStep.ParameterValue(paramMixDispenseNeedleHeight) as IIntParameterValue;

                IIntParameter paramCycles = commandStep.Command.FindParameter("Cycles") as IIntParameter;
                IIntParameterValue paramValueCycles = commandStep.ParameterValue(paramCycles) as IIntParameterValue;

                bool posWasDelayed;
                EnqueueUdpInVialMix(out posWasDelayed, paramValueInjPosOffset, paramValueInjPos, paramValueMixVol, paramValueMixDrawSpeed, paramValueMixDrawNeedleHeight,
                    paramValueMixDispenseSpeed, paramValueMixDispenseNeedleHeight, paramValueCycles);
            }
        }

        /// <summary>
        /// Fields: offset flag, position, volume, draw speed, draw height, dispense speed, dispense
        /// height, cycles. The position is handled as in EnqueueUdpDrawDispense, including the
        /// placeholder for charger positions and the shift of special positions.
        /// </summary>
        private void EnqueueUdpInVialMix(out bool bPosSettingDelayed, IIntParameterValue posOffsetParamValue, IIntParameterValue posParamValue,
            IDoubleParameterValue volumeParamValue, IDoubleParameterValue drawSpeedParamValue,
            IIntParameterValue drawNeedleHeighParamValue, IDoubleParameterValue dispenseSpeedParamValue,
            IIntParameterValue dispenseNeedleHeighParamValue, IIntParameterValue cyclesParamValue)
        {
            bPosSettingDelayed = false;
            string udpPosOffset = "0", udpPos = "";
            if ((posOffsetParamValue != null) && (posOffsetParamValue.Value != null))
            {
                udpPosOffset = "1";
                udpPos = Convert.ToString((int)posOffsetParamValue.Value);
            }
            else
            {
                if ((posParamValue != null) && (posParamValue.Value != null))
                {
                    udpPosOffset = "0";
                    if ((int)posParamValue.Value > 0)
                    {
                        bPosSettingDelayed = !HandleAbsolutePositionParams((int)posParamValue.Value, out udpPos);
                    }
                    else
                    {
                        // Special (non-positive) positions are shifted by 2 for the firmware.
                        udpPos = Convert.ToString((int)(posParamValue.Value + 2));
                    }
                }
            }

            string udpLoopMixVol = string.Empty;
            if (volumeParamValue != null && volumeParamValue.Value != null)
            {
                // Volume and both speeds are multiplied by 1000 and rounded; heights and cycles
                // are sent as given.
                udpLoopMixVol = Convert.ToString(Convert.ToInt32((double)(volumeParamValue.Value) * 1000));
            }

            string udpLoopMixDrawSpeed = string.Empty;
            if (drawSpeedParamValue != null && drawSpeedParamValue.Value != null)
            {
                udpLoopMixDrawSpeed = Convert.ToString(Convert.ToInt32((double)(drawSpeedParamValue.Value) * 1000));
            }

            string udpLoopMixDrawHeight = string.Empty;
            if (drawNeedleHeighParamValue != null && drawNeedleHeighParamValue.Value != null)
            {
                udpLoopMixDrawHeight = Convert.ToString((int)(drawNeedleHeighParamValue.Value));
            }

            string udpLoopMixDispenseSpeed = string.Empty;
            if (dispenseSpeedParamValue != null && dispenseSpeedParamValue.Value != null)
            {
                udpLoopMixDispenseSpeed = Convert.ToString(Convert.ToInt32((double)(dispenseSpeedParamValue.Value) * 1000));
            }

            string udpLoopMixDispenseHeight = string.Empty;
            if (dispenseNeedleHeighParamValue != null && dispenseNeedleHeighParamValue.Value != null)
            {
                udpLoopMixDispenseHeight = Convert.ToString((int)(dispenseNeedleHeighParamValue.Value));
            }

            string udpLoopMixCycles = string.Empty;
            if (cyclesParamValue != null && cyclesParamValue.Value != null)
            {
                udpLoopMixCycles = Convert.ToString((int)(cyclesParamValue.Value));
            }

            // Example: Position 0, volume 5, cycles 3 and no other values give
            // Sampler.UdpInVialMix=0,2,5000,,,,,3, because 0 is shifted to 2 and the four empty
            // fields stay in place.
            string udpCmdString = String.Format(m_usbPrefixID + ".UdpInVialMix={0},{1},{2},{3},{4},{5},{6},{7}",
                udpPosOffset, udpPos, udpLoopMixVol, udpLoopMixDrawSpeed, udpLoopMixDrawHeight, udpLoopMixDispenseSpeed, udpLoopMixDispenseHeight, udpLoopMixCycles);

            VanquishCommPackage pkgUdpDefinition = new VanquishCommPackage(udpCmdString, new VanquishCommandCallback(OnUDPDefinitionSend));
            // Only a charger position left as placeholder needs the original value for later
            // resolution.
            if (bPosSettingDelayed)
            {
                // hand Position value on via CustomData
                VanquishCommPackageCustomDataUDP customData = new VanquishCommPackageCustomDataUDP(posParamValue.Value, null);
                pkgUdpDefinition.CustomData = customData;
            }
            m_currentUDPCommandDefinition.Enqueue(pkgUdpDefinition);
        }

        /// <summary>
        /// Check only for errors.
        /// </summary>
        /// <param name="args"></param>
        private void m_cmdUDPInVialMix_OnPreflightCommand(CommandEventArgs args)
        {
            if (args != null)
            {
                IIntParameter intParameterPos = args.Command.FindParameter("Position") as IIntParameter;
                IIntParameterValue paramValuePos = args.ParameterValue(intParameterPos) as IIntParameterValue;
                IIntParameter intParameterPosOffset = args.Command.FindParameter("PosOffset") as IIntParameter;
                IIntParameterValue paramValuePosOffset = args.ParameterValue(intParameterPosOffset) as IIntParameterValue;

                // Absolute and relative position must not be used at the same time.
                if (paramValuePos != null && paramValuePos.Value != null && paramValuePosOffset != null && paramValuePosOffset.Value != null)
                {
                    AuditMessageToCorrectInjectionAuditTrail(InjectionReference.This, AuditLevel.Disturbance, global::Brimerel.Vanquish.Autosampler.Properties.AuditMessages.Error_UDP_CantSetAbsoluteAndRelativePosition);
                }
            }
        }

        /// <summary>
        /// Creates the UDP InNeedleMix command 
        /// </summary>
        private void AddUDPUdpInNeedleMixCommand()
        {
            // The in-needle mix has no position parameters, so it needs neither consistency checks
            // nor placeholder handling.
            m_cmdUDPInNeedleMix = m_ddkInjectionUnitDev.CreateCommand("UDP_InNeedleMix", global::Brimerel.Vanquish.Autosampler.Properties.Resources.HID_UDPInNeedleMix);
            m_cmdUDPInNeedleMix.AuditLevel = AuditLevel.NoAuditTrail;

            IDoubleParameter paraMixVol = m_cmdUDPInNeedleMix.AddParameter("Volume", global::Brimerel.Vanquish.Autosampler.Properties.Resources.HID_UDP_Param_MixVolume, m_sampleVolType);
            paraMixVol.AuditLevel = AuditLevel.NoAuditTrail;
            paraMixVol.Required = false;
            IDoubleParameter paraMixDrawSpeed = m_cmdUDPInNeedleMix.AddParameter("DrawSpeed", global::Brimerel.Vanquish.Autosampler.Properties.Resources.HID_UDP_Param_DrawSpeed, m_drawSpeedType);
            paraMixDrawSpeed.AuditLevel = AuditLevel.NoAuditTrail;
            paraMixDrawSpeed.Required = false;
            IDoubleParameter paraMixDispenseSpeed = m_cmdUDPInNeedleMix.AddParameter("DispenseSpeed", global::Brimerel.Vanquish.Autosampler.Properties.Resources.HID_UDP_Param_DispenseSpeed, m_drawSpeedType);
            paraMixDispenseSpeed.AuditLevel = AuditLevel.NoAuditTrail;
            paraMixDispenseSpeed.Required = false;

            // Cycles from 1 to 50.
            ITypeInt cycleType = m_driverInfo.DDK.CreateInt(1, 50);
            IIntParameter paraCycles = m_cmdUDPInNeedleMix.AddParameter("Cycles", global::Brimerel.Vanquish.Autosampler.Properties.Resources.HID_UDP_Param_InNeedleMixCycles, cycleType);
            paraCycles.AuditLevel = AuditLevel.NoAuditTrail;
            paraCycles.Required = false;
            m_updDefinitionCommands.Add(m_cmdUDPInNeedleMix);
            m_cmdUDPInNeedleMix.OnCommand += new CommandEventHandler(m_cmdUDPInNeedlelMix_OnCommand);
        }

        /// <summary>
        /// Queues directly; there is nothing to validate against the tray.
        /// </summary>
        private void m_cmdUDPInNeedlelMix_OnCommand(CommandEventArgs args)
        {
            if (UDPsWereProcessedAlready)
            { AuditTrailMessageUDPsWereProcessedAlready(args.Command.Name); return; }

            if (args != null)
            {
                // mix vol  param
                IDoubleParameter paraMixVol = args.Command.FindParameter("Volume") as IDoubleParameter;
                IDoubleParameterValue paramValueMixVol = args.ParameterValue(paraMixVol) as IDoubleParameterValue;

                // mix draw speed param
                IDoubleParameter paraMixDrawSpeed = args.Command.FindParameter("DrawSpeed") as IDoubleParameter;
                IDoubleParameterValue paramValueMixDrawSpeed = args.ParameterValue(paraMixDrawSpeed) as IDoubleParameterValue;

                // mix dispense speed param
                IDoubleParameter paraMixDispenseSpeed = args.Command.FindParameter("DispenseSpeed") as IDoubleParameter;
                IDoubleParameterValue paramValueMixDispenseSpeed = args.ParameterValue(paraMixDispenseSpeed) as IDoubleParameterValue;

                // cycles param
                IIntParameter parameterCycles = args.Command.FindParameter("Cycles") as IIntParameter;
                IIntParameterValue paramValueCycles = args.ParameterValue(parameterCycles) as IIntParameterValue;

                EnqueueUdpInNeedleMix(paramValueMixVol, paramValueMixDrawSpeed, paramValueMixDispenseSpeed, paramValueCycles);
            }
        }

        /// <summary>
        /// Prepare-next-injection path for the in-needle mix.
        /// </summary>
        private void EnqueueUdpInNeedleMix(ICommandStep commandStep)
        {
            if (commandStep != null)
            {
                IDoubleParameter paramMixVol = commandStep.Command.FindParameter("Volume") as IDoubleParameter;
                IDoubleParameterValue paramValueMixVol = commandStep.ParameterValue(paramMixVol) as IDoubleParameterValue;
                IDoubleParameter paramMixDrawSpeed = commandStep.Command.FindParameter("DrawSpeed") as IDoubleParameter;
                IDoubleParameterValue paramValueMixDrawSpeed = commandStep.ParameterValue(paramMixDrawSpeed) as IDoubleParameterValue;
                IDoubleParameter paramMixDispenseSpeed = commandStep.Command.FindParameter("DispenseSpeed") as IDoubleParameter;
                IDoubleParameterValue paramValueMixDispenseSpeed = commandStep.ParameterValue(paramMixDispenseSpeed) as IDoubleParameterValue;
                IIntParameter paramCycles = commandStep.Command.FindParameter("Cycles") as IIntParameter;
                IIntParameterValue paramValueCycles = commandStep.ParameterValue(paramCycles) as IIntParameterValue;
                EnqueueUdpInNeedleMix(paramValueMixVol, paramValueMixDrawSpeed, paramValueMixDispenseSpeed, paramValueCycles);
            }
        }

        /// <summary>
        /// The firmware field order differs from the parameter order: volume, cycles, draw speed,
        /// dispense speed. Example: volume 2, draw speed 1, dispense speed 4 and 5 cycles give
        /// Sampler.UdpInNeedleMix=2000,5,1000,4000.
        /// </summary>
        private void EnqueueUdpInNeedleMix(IDoubleParameterValue volumeParamValue, IDoubleParameterValue drawSpeedParamValue, IDoubleParameterValue dispenseSpeedParamValue, IIntParameterValue cyclesParamValue)
        {
            string udpMixInNeedleVol = string.Empty;
            if (volumeParamValue != null && volumeParamValue.Value != null)
            {
                udpMixInNeedleVol = Convert.ToString(Convert.ToInt32((double)(volumeParamValue.Value) * 1000));
            }
            string udpMixInNeedleDrawSpeed = string.Empty;
            if (drawSpeedParamValue != null && drawSpeedParamValue.Value != null)
            {
                udpMixInNeedleDrawSpeed = Convert.ToString(Convert.ToInt32((double)(drawSpeedParamValue.Value) * 1000));
            }
            string udpMixInNeedleDispenseSpeed = string.Empty;
            if (dispenseSpeedParamValue != null && dispenseSpeedParamValue.Value != null)
            {
                udpMixInNeedleDispenseSpeed = Convert.ToString(Convert.ToInt32((double)(dispenseSpeedParamValue.Value) * 1000));
            }
            string udpMixInNeedleCycles = string.Empty;
            if (cyclesParamValue != null && cyclesParamValue.Value != null)
            {
                udpMixInNeedleCycles = Convert.ToString((int)(cyclesParamValue.Value));
            }

            string udpCmdString = String.Format(m_usbPrefixID + ".UdpInNeedleMix={0},{1},{2},{3}",
                udpMixInNeedleVol, udpMixInNeedleCycles, udpMixInNeedleDrawSpeed, udpMixInNeedleDispenseSpeed);

            VanquishCommPackage pkgUdpDefinition = new VanquishCommPackage(udpCmdString, new VanquishCommandCallback(OnUDPDefinitionSend));
            m_currentUDPCommandDefinition.Enqueue(pkgUdpDefinition);
        }


        /// <summary>
        /// Output has port 1 or 2 and state 0 or 1, both optional.
        /// </summary>
        private void AddUDPOutputCommand()
        {
            m_cmdUDPOutput = m_ddkInjectionUnitDev.CreateCommand("UDP_Output", global::Brimerel.Vanquish.Autosampler.Properties.Resources.HID_UDPOutput);
            m_cmdUDPOutput.AuditLevel = AuditLevel.NoAuditTrail;

            ITypeInt outputPortType = m_driverInfo.DDK.CreateInt(1, 2);
            IIntParameter parameterOutPort = m_cmdUDPOutput.AddParameter("Port", global::Brimerel.Vanquish.Autosampler.Properties.Resources.HID_UDP_Param_OutputPort, outputPortType);
            parameterOutPort.AuditLevel = AuditLevel.NoAuditTrail;
            parameterOutPort.Required = false;

            // The state gets its named values from OnOffType only when the driver info is a
            // VanquishSampler_Driver; otherwise it accepts 0 and 1 without names.
            ITypeInt outputStateType = m_driverInfo.DDK.CreateInt(0, 1);
            VanquishSampler_Driver driverVanquishInj = m_driverInfo as VanquishSampler_Driver;
            if (driverVanquishInj != null)
            { driverVanquishInj.AddNamedValues(outputStateType, typeof(OnOffType)); }
            IIntParameter parameterOutState = m_cmdUDPOutput.AddParameter("State", global::Brimerel.Vanquish.Autosampler.Properties.Resources.HID_UDP_Param_OutputState, outputStateType);
            parameterOutState.AuditLevel = AuditLevel.NoAuditTrail;
            parameterOutState.Required = false;
            m_updDefinitionCommands.Add(m_cmdUDPOutput);
            m_cmdUDPOutput.OnCommand += new CommandEventHandler(m_cmdUDPOutput_OnCommand);
        }

        /// <summary>
        /// Queues the output package without checks.
        /// </summary>
        private void m_cmdUDPOutput_OnCommand(CommandEventArgs args)
        {
            if (UDPsWereProcessedAlready)
            { AuditTrailMessageUDPsWereProcessedAlready(args.Command.Name); return; }

            if (args != null)
            {
                IIntParameterValue intParameterPort = args.ParameterValue(args.Command.FindParameter("Port")) as IIntParameterValue;
                IIntParameterValue intParameterState = args.ParameterValue(args.Command.FindParameter("State")) as IIntParameterValue;

                EnqueueUdpOutput(intParameterPort, intParameterState);
            }
        }

        private void EnqueueUdpOutput(ICommandStep commandStep)
        {
            if (commandStep != null)
            {
                IIntParameterValue intParameterPort = commandStep.ParameterValue(commandStep.Command.FindParameter("Port")) as IIntParameterValue;
                IIntParameterValue intParameterState = commandStep.ParameterValue(commandStep.Command.FindParameter("State")) as IIntParameterValue;

                EnqueueUdpOutput(intParameterPort, intParameterState);
            }
        }

        /// <summary>
        /// Example: port 2 and state 1 give Sampler.UdpOutput=2,1; a missing value leaves its field
        /// empty, e.g. Sampler.UdpOutput=2,.
        /// </summary>
        private void EnqueueUdpOutput(IIntParameterValue intParameterPort, IIntParameterValue intParameterState)
        {
            string portNumber = string.Empty;
            string portState = string.Empty;

            if (intParameterPort != null && intParameterPort.Value != null)
            {
                portNumber = ((int)intParameterPort.Value).ToString();
            }

            if (intParameterState != null && intParameterState.Value != null)
            {
                portState = ((int)intParameterState.Value).ToString();
            }

            string udpCmdString = String.Format(m_usbPrefixID + ".UdpOutput={0},{1}",
                portNumber, portState);
            m_currentUDPCommandDefinition.Enqueue(new VanquishCommPackage(udpCmdString, new VanquishCommandCallback(OnUDPDefinitionSend)));
        }


        /// <summary>
        /// Creates UDP WaitInput command
        /// </summary>
        private void AddUDPWaitInputCommand()
        {
            // WaitInput has the same port and state layout as Output, with its own titles and
            // firmware keyword.
            m_cmdUDPWaitInput = m_ddkInjectionUnitDev.CreateCommand("UDP_WaitInput", global::Brimerel.Vanquish.Autosampler.Properties.Resources.HID_UDPWaitInput);
            m_cmdUDPWaitInput.AuditLevel = AuditLevel.NoAuditTrail;

            ITypeInt outputPortType = m_driverInfo.DDK.CreateInt(1, 2);
            IIntParameter parameterOutPort = m_cmdUDPWaitInput.AddParameter("Port", global::Brimerel.Vanquish.Autosampler.Properties.Resources.HID_UDP_Param_WaitInputPort, outputPortType);
            parameterOutPort.AuditLevel = AuditLevel.NoAuditTrail;
            parameterOutPort.Required = false;

            ITypeInt outputStateType = m_driverInfo.DDK.CreateInt(0, 1);
            VanquishSampler_Driver driverVanquishInj = m_driverInfo as VanquishSampler_Driver;
            if (driverVanquishInj != null)
            { driverVanquishInj.AddNamedValues(outputStateType, typeof(OnOffType)); }
            IIntParameter parameterOutState = m_cmdUDPWaitInput.AddParameter("State", global::Brimerel.Vanquish.Autosampler.Properties.Resources.HID_UDP_Param_WaitInputState, outputStateType);
            parameterOutState.AuditLevel = AuditLevel.NoAuditTrail;
            parameterOutState.Required = false;
            m_updDefinitionCommands.Add(m_cmdUDPWaitInput);
            m_cmdUDPWaitInput.OnCommand += new CommandEventHandler(m_cmdUDPWaitInput_OnCommand);
        }

        private void m_cmdUDPWaitInput_OnCommand(CommandEventArgs args)
        {
            if (UDPsWereProcessedAlready)
            { AuditTrailMessageUDPsWereProcessedAlready(args.Command.Name); return; }

            if (args != null)
            {
                IIntParameterValue intParameterPort = args.ParameterValue(args.Command.FindParameter("Port")) as IIntParameterValue;
                IIntParameterValue intParameterState = args.ParameterValue(args.Command.FindParameter("State")) as IIntParameterValue;

                EnqueueUdpWaitInput(intParameterPort, intParameterState);
            }
        }

        private void EnqueueUdpWaitInput(ICommandStep commandStep)
        {
            if (commandStep != null)
            {
                IIntParameterValue intParameterPort = commandStep.ParameterValue(commandStep.Command.FindParameter("Port")) as IIntParameterValue;
                IIntParameterValue intParameterState = commandStep.ParameterValue(commandStep.Command.FindParameter("State")) as IIntParameterValue;

                EnqueueUdpWaitInput(intParameterPort, intParameterState);
            }
        }

        /// <summary>
        /// Example: port 1 and state 0 give Sampler.UdpWaitInput=1,0.
        /// </summary>
        private void EnqueueUdpWaitInput(IIntParameterValue intParameterPort, IIntParameterValue intParameterState)
        {
            string udpWaitInputPort = string.Empty;
            string udpWaitInputState = string.Empty;

            if (intParameterPort != null && intParameterPort.Value != null)
            {
                udpWaitInputPort = ((int)intParameterPort.Value).ToString();
            }

            if (intParameterState != null && intParameterState.Value != null)
            {
                udpWaitInputState = ((int)intParameterState.Value).ToString();
            }

            string udpCmdString = String.Format(m_usbPrefixID + ".UdpWaitInput={0},{1}",
                udpWaitInputPort, udpWaitInputState);
            m_currentUDPCommandDefinition.Enqueue(new VanquishCommPackage(udpCmdString, new VanquishCommandCallback(OnUDPDefinitionSend)));
        }


        /// <summary>
        /// Created UDP tray shake for autosampler tray.
        /// </summary>
        private void AddUDPRackShakeMixCommand()
        {
            m_cmdUDPRackShakeMix = m_ddkInjectionUnitDev.CreateCommand("UDP_RackShakeMix", global::Brimerel.Vanquish.Autosampler.Properties.Resources.HID_UDPRackShakeMix);
            m_cmdUDPRackShakeMix.AuditLevel = AuditLevel.NoAuditTrail;

            // Cycles
            ITypeInt cycleType = m_driverInfo.DDK.CreateInt(0, 50);
            VanquishSampler_Driver driverVanquishInj = m_driverInfo as VanquishSampler_Driver;
            if (driverVanquishInj != null)
            { driverVanquishInj.AddNamedValues(cycleType, typeof(TrayShakeCycles)); }

            IIntParameter parameterCycles = m_cmdUDPRackShakeMix.AddParameter("Cycles", global::Brimerel.Vanquish.Autosampler.Properties.Resources.HID_UDP_Param_RackShakeMixCycles, cycleType);
            parameterCycles.AuditLevel = AuditLevel.NoAuditTrail;
            parameterCycles.Required = false;

            // Amplitude
            ITypeInt distanceType = m_driverInfo.DDK.CreateInt(10, 100);
            distanceType.Unit = "Step";
            if (driverVanquishInj != null)
            { driverVanquishInj.AddNamedValues(distanceType, typeof(TrayShakeAmplitudes)); }

            IIntParameter parameterDistance = m_cmdUDPRackShakeMix.AddParameter("Amplitude", global::Brimerel.Vanquish.Autosampler.Properties.Resources.HID_UDP_Param_RackShakeMixAmplitude, distanceType);
            parameterDistance.AuditLevel = AuditLevel.NoAuditTrail;
            parameterDistance.Required = false;

            // Speed
            ITypeInt speedType = m_driverInfo.DDK.CreateInt(250, 1000);
            speedType.Unit = "µs/Step";
            speedType.AddNamedValue("Default", 800);

            IIntParameter parameterSpeed = m_cmdUDPRackShakeMix.AddParameter("Speed", global::Brimerel.Vanquish.Autosampler.Properties.Resources.HID_UDP_Param_RackShakeMixSpeed, speedType);
            parameterSpeed.AuditLevel = AuditLevel.NoAuditTrail;
            parameterSpeed.Required = false;

            m_updDefinitionCommands.Add(m_cmdUDPRackShakeMix);
            m_cmdUDPRackShakeMix.OnCommand += new CommandEventHandler(m_cmdUDPRackShakeMix_OnCommand);
        }

        /// <summary>
        /// Queues the tray shake package without checks.
        /// </summary>
        private void m_cmdUDPRackShakeMix_OnCommand(CommandEventArgs args)
        {
            if (UDPsWereProcessedAlready)
            { AuditTrailMessageUDPsWereProcessedAlready(args.Command.Name); return; }

            if (args != null)
            {
                IIntParameterValue intParameterCycles = args.ParameterValue(args.Command.FindParameter("Cycles")) as IIntParameterValue;
                IIntParameterValue intParameterDistance = args.ParameterValue(args.Command.FindParameter("Amplitude")) as IIntParameterValue;
                IIntParameterValue intParameterSpeed = args.ParameterValue(args.Command.FindParameter("Speed")) as IIntParameterValue;

                EnqueueUdpRackShakeMix(intParameterCycles, intParameterDistance, intParameterSpeed);
            }
        }

        private void EnqueueUdpRackShakeMix(ICommandStep commandStep)
        {
            if (commandStep != null)
            {
                IIntParameterValue intParameterCycles = commandStep.ParameterValue(commandStep.Command.FindParameter("Cycles")) as IIntParameterValue;
                IIntParameterValue intParameterDistance = commandStep.ParameterValue(commandStep.Command.FindParameter("Amplitude")) as IIntParameterValue;
                IIntParameterValue intParameterSpeed = commandStep.ParameterValue(commandStep.Command.FindParameter("Speed")) as IIntParameterValue;

                EnqueueUdpRackShakeMix(intParameterCycles, intParameterDistance, intParameterSpeed);
            }
        }

        /// <summary>
        /// All three fields are optional and sent as plain integers.
        /// </summary>
        private void EnqueueUdpRackShakeMix(IIntParameterValue intParameterCycles, IIntParameterValue intParameterDistance, IIntParameterValue intParameterSpeed)
        {
            string rackShakeUDPCycles = string.Empty;
            string rackShakeUDPSamplerDistance = string.Empty;
            string rackShakeUDPSamplerSpeed = string.Empty;

            if (intParameterCycles != null && intParameterCycles.Value != null)
            {
                rackShakeUDPCycles = ((int)intParameterCycles.Value).ToString();
            }

            if (intParameterDistance != null && intParameterDistance.Value != null)
            {
                rackShakeUDPSamplerDistance = ((int)intParameterDistance.Value).ToString();
            }

            if (intParameterSpeed != null && intParameterSpeed.Value != null)
            {
                rackShakeUDPSamplerSpeed = ((int)intParameterSpeed.Value).ToString();
            }

            // Example: 5 cycles, amplitude 20 and speed 800 give Sampler.TrayShake=5,20,800.
            string udpCmdString = String.Format("Sampler.TrayShake={0},{1},{2}",
                rackShakeUDPCycles, rackShakeUDPSamplerDistance, rackShakeUDPSamplerSpeed);
            m_currentUDPCommandDefinition.Enqueue(new VanquishCommPackage(udpCmdString, new VanquishCommandCallback(OnUDPDefinitionSend)));
        }


        /// <summary>
        /// Created UDP switch valve
        /// </summary>
        private void AddUDPSwitchValveCommand()
        {
            m_cmdUDPSwitchValve = m_ddkInjectionUnitDev.CreateCommand("UDP_SwitchValve", global::Brimerel.Vanquish.Autosampler.Properties.Resources.HID_UDPSwitchValve);
            m_cmdUDPSwitchValve.AuditLevel = AuditLevel.NoAuditTrail;

            // Valve position 1 is named Bypass and 2 Inject.
            ITypeInt valvePositionMIType = m_driverInfo.DDK.CreateInt(1, 2);
            valvePositionMIType.AddNamedValue("Bypass", 1);
            valvePositionMIType.AddNamedValue("Inject", 2);

            IIntParameter parameterCmdValvePosition = m_cmdUDPSwitchValve.AddParameter("Position", global::Brimerel.Vanquish.Autosampler.Properties.Resources.HID_ValvePositionParameter, valvePositionMIType);
            parameterCmdValvePosition.AuditLevel = AuditLevel.NoAuditTrail;
            // The only required parameter among the definition commands besides the wait duration,
            // so a step always carries a position.
            parameterCmdValvePosition.Required = true;

            m_updDefinitionCommands.Add(m_cmdUDPSwitchValve);
            m_cmdUDPSwitchValve.OnCommand += new CommandEventHandler(m_cmdUDPSwitchValve_OnCommand);
        }

        private void m_cmdUDPSwitchValve_OnCommand(CommandEventArgs args)
        {
            if (UDPsWereProcessedAlready)
            { AuditTrailMessageUDPsWereProcessedAlready(args.Command.Name); return; }

            if (args != null)
            {
                IIntParameterValue paraCmdValvePosition = args.ParameterValue(args.Command.FindParameter("Position")) as IIntParameterValue;

                EnqueueUdpSwitchValve(paraCmdValvePosition);
            }
        }

        /// <summary>
        /// Prepare-next-injection overload, called under this name by PrepareUdpForNextInjection.
        /// </summary>
        private void EnqueueuUdpSwitchValve(ICommandStep commandStep)
        {
            if (commandStep != null)
            {
                IIntParameterValue paraCmdValvePosition = commandStep.ParameterValue(commandStep.Command.FindParameter("Position")) as IIntParameterValue;

                EnqueueUdpSwitchValve(paraCmdValvePosition);
            }
        }

        /// <summary>
        /// Example: Inject on unit 1 gives Sampler.Valve=2; the package is queued inside the UDP
        /// like every other definition step.
        /// </summary>
        private void EnqueueUdpSwitchValve(IIntParameterValue intParameterPosition)
        {
            string udpCmdValvePosition = string.Empty;

            if (intParameterPosition != null && intParameterPosition.Value != null)
            {
                udpCmdValvePosition = ((int)intParameterPosition.Value).ToString();
            }

            string udpCmdString = String.Format(m_usbPrefixID + ".Valve={0}", udpCmdValvePosition);
            m_currentUDPCommandDefinition.Enqueue(new VanquishCommPackage(udpCmdString, new VanquishCommandCallback(OnUDPDefinitionSend)));
        }


        /// <summary>
        /// Creates the UDP Wait command 
        /// </summary>
        private void AddUDPWaitCommand()
        {
            m_cmdUDPWait = m_ddkInjectionUnitDev.CreateCommand("UDP_Wait", global::Brimerel.Vanquish.Autosampler.Properties.Resources.HID_UDPWait);
            m_cmdUDPWait.AuditLevel = AuditLevel.NoAuditTrail;

            IDoubleParameter durationParameter = m_cmdUDPWait.AddParameter("Duration", global::Brimerel.Vanquish.Autosampler.Properties.Resources.HID_UDP_Param_Duration, m_durationType);
            durationParameter.AuditLevel = AuditLevel.NoAuditTrail;
            // The duration is required, yet both wait handlers still check for a value before
            // queueing.
            durationParameter.Required = true;

            m_updDefinitionCommands.Add(m_cmdUDPWait);
            m_cmdUDPWait.OnCommand += new CommandEventHandler(m_cmdUDPWait_OnCommand);
        }

        private void m_cmdUDPWait_OnCommand(CommandEventArgs args)
        {
            if (UDPsWereProcessedAlready)
            { AuditTrailMessageUDPsWereProcessedAlready(args.Command.Name); return; }

            if (args != null)
            {
                IDoubleParameter intParameterDuration = args.Command.FindParameter("Duration") as IDoubleParameter;
                IDoubleParameterValue paramValueDuration = args.ParameterValue(intParameterDuration) as IDoubleParameterValue;

                // Without a duration no UdpWait package is queued at all, whereas the other
                // commands send empty fields.
                if ((paramValueDuration != null) && (paramValueDuration.Value != null))
                {
                    EnqueueUdpWait(paramValueDuration);
                }
            }
        }

        private void EnqueueUdpWait(ICommandStep commandStep)
        {
            if (commandStep != null)
            {
                IDoubleParameter intParameterDuration = commandStep.Command.FindParameter("Duration") as IDoubleParameter;
                IDoubleParameterValue paramValueDuration = commandStep.ParameterValue(intParameterDuration) as IDoubleParameterValue;

                if ((paramValueDuration != null) && (paramValueDuration.Value != null))
                {
                    EnqueueUdpWait(paramValueDuration);
                }
            }
        }

        /// <summary>
        /// Callers guarantee a non-null value. Seconds become integer milliseconds: 2.5 s gives
        /// Sampler.UdpWait=2500.
        /// </summary>
        private void EnqueueUdpWait(IDoubleParameterValue durationParamValue)
        {

            int durationAsInt = Convert.ToInt32((double)durationParamValue.Value * 1000.0);
            string udpCmdString = String.Format(m_usbPrefixID + ".UdpWait={0:d}", durationAsInt);
            m_currentUDPCommandDefinition.Enqueue(new VanquishCommPackage(udpCmdString, new VanquishCommandCallback(OnUDPDefinitionSend)));
        }

        /// <summary>
        /// Create UDP needle wash command
        /// </summary>
        private void AddUDPNeedleWashCommand()
        {
            // create control commands 
            m_cmdUdpNeedleWash = m_ddkInjectionUnitDev.CreateCommand("UDP_NeedleWash", global::Brimerel.Vanquish.Autosampler.Properties.Resources.HID_UDPNeedleWash);
            m_cmdUdpNeedleWash.AuditLevel = AuditLevel.NoAuditTrail;

            // Wash duration from 0.001 to 3600 s; 0.001 s is sent as 1 ms.
            ITypeDouble durationTypeDbl = m_driverInfo.DDK.CreateDouble(0.001, 3600, 3);
            durationTypeDbl.Unit = CmHelpers.UnitConversionEx.PhysUnitName(CmHelpers.UnitConversion.PhysUnitEnum.enumPhysUnitSeconds);

            IDoubleParameter durationParameter = m_cmdUdpNeedleWash.AddParameter("Duration", global::Brimerel.Vanquish.Autosampler.Properties.Resources.HID_UDP_Param_NeedleWashDuration, durationTypeDbl);
            durationParameter.AuditLevel = AuditLevel.NoAuditTrail;
            durationParameter.Required = false;

            // Depth from 0 to 49000 steps.
            ITypeInt depthTypeInt = m_driverInfo.DDK.CreateInt(0, 49000);
            depthTypeInt.Unit = CmHelpers.UnitConversionEx.PhysUnitName(CmHelpers.UnitConversion.PhysUnitEnum.enumPhysUnitSteps);

            IIntParameter depthParameter = m_cmdUdpNeedleWash.AddParameter("Depth", global::Brimerel.Vanquish.Autosampler.Properties.Resources.HID_UDP_Param_NeedleDepth, depthTypeInt);
            depthParameter.AuditLevel = AuditLevel.NoAuditTrail;
            depthParameter.Required = false;

            m_updDefinitionCommands.Add(m_cmdUdpNeedleWash);
            m_cmdUdpNeedleWash.OnCommand += new CommandEventHandler(m_cmdUdpNeedleWash_OnCommand);
        }

        private void m_cmdUdpNeedleWash_OnCommand(CommandEventArgs args)
        {
            if (UDPsWereProcessedAlready)
            { AuditTrailMessageUDPsWereProcessedAlready(args.Command.Name); return; }

            if (args != null)
            {
                IDoubleParameter durationParameter = args.Command.FindParameter("Duration") as IDoubleParameter;
                IDoubleParameterValue durationParamValue = args.ParameterValue(durationParameter) as IDoubleParameterValue;

                IIntParameter needleDepthParameter = args.Command.FindParameter("Depth") as IIntParameter;
                IIntParameterValue needleDepthParamValue = args.ParameterValue(needleDepthParameter) as IIntParameterValue;

                EnqueueUdpNeedleWash(durationParamValue, needleDepthParamValue);
            }
        }

        private void EnqueueUdpNeedleWash(ICommandStep commandStep)
        {
            if (commandStep != null)
            {
                IDoubleParameter durationParameter = commandStep.Command.FindParameter("Duration") as IDoubleParameter;
                IDoubleParameterValue durationParamValue = commandStep.ParameterValue(durationParameter) as IDoubleParameterValue;

                IIntParameter needleDepthParameter = commandStep.Command.FindParameter("Depth") as IIntParameter;
                IIntParameterValue needleDepthParamValue = commandStep.ParameterValue(needleDepthParameter) as IIntParameterValue;

                EnqueueUdpNeedleWash(durationParamValue, needleDepthParamValue);
            }
        }

        /// <summary>
        /// Example: 10 s with no depth gives Sampler.UdpNeedleWash=10000,20000, because a missing
        /// depth is filled with 20000 while a missing duration stays empty.
        /// </summary>
        private void EnqueueUdpNeedleWash(IDoubleParameterValue durationParamValue, IIntParameterValue needleDepthParamValue)
        {
            string udpNeedleWashMixDuration = "";
            if (durationParamValue != null && durationParamValue.Value != null)
            {
                udpNeedleWashMixDuration = Convert.ToString(Convert.ToInt32((double)(durationParamValue.Value) * 1000)); // transport it in ms
            }
            string udpNeedleWashMixDepth = "";
            if (needleDepthParamValue != null && needleDepthParamValue.Value != null)
            {
                udpNeedleWashMixDepth = Convert.ToString((int)(needleDepthParamValue.Value));
            }
            else
            { udpNeedleWashMixDepth = Convert.ToString(20000); }


            string udpCmdString = String.Format(m_usbPrefixID + ".UdpNeedleWash={0},{1}",
                udpNeedleWashMixDuration, udpNeedleWashMixDepth);
            m_currentUDPCommandDefinition.Enqueue(new VanquishCommPackage(udpCmdString, new VanquishCommandCallback(OnUDPDefinitionSend)));
        }

        /// <summary>
        /// Create UDP prepare liquid handling command
        /// </summary>
        private void AddUDPPrepareLiquidHandlingCommand()
        {
            m_cmdUdpPrepareLiquidHandling = m_ddkInjectionUnitDev.CreateCommand("UDP_PrepareLiquidHandling", global::Brimerel.Vanquish.Autosampler.Properties.Resources.HID_UDPPrepareLiquidHandling);
            m_cmdUdpPrepareLiquidHandling.AuditLevel = AuditLevel.NoAuditTrail;
            m_updDefinitionCommands.Add(m_cmdUdpPrepareLiquidHandling);

            // The volume limit depends on the sampler: 250 when the device reports IsCore,
            // otherwise 100, both with two decimals and the sample volume unit. The sampler device
            // must already be reachable when Init runs.
            ITypeDouble durationTypeDbl = m_driverInfo.Main.SamplerDevice(m_injectionUnitNumber).IsCore ?
                m_driverInfo.DDK.CreateDouble(0.01, 250, 2) : m_driverInfo.DDK.CreateDouble(0.01, 100, 2);
            durationTypeDbl.Unit = m_sampleVolType.Unit;

            IDoubleParameter volumeParameter = m_cmdUdpPrepareLiquidHandling.AddParameter("Volume",
                global::Brimerel.Vanquish.Autosampler.Properties.Resources.HID_UDP_Param_Volume, durationTypeDbl);
            volumeParameter.AuditLevel = AuditLevel.NoAuditTrail;
            volumeParameter.Required = false;

            m_updDefinitionCommands.Add(m_cmdUdpPrepareLiquidHandling);
            m_cmdUdpPrepareLiquidHandling.OnCommand += new CommandEventHandler(m_cmdUdpPrepareLiquidHandling_OnCommand);
        }

        /// <summary>
        /// Queues the package without checks.
        /// </summary>
        private void m_cmdUdpPrepareLiquidHandling_OnCommand(CommandEventArgs args)
        {
            if (UDPsWereProcessedAlready)
            { AuditTrailMessageUDPsWereProcessedAlready(args.Command.Name); return; }

            if (args != null)
            {
                IDoubleParameter volumeParameter = args.Command.FindParameter("Volume") as IDoubleParameter;
                IDoubleParameterValue volumeParamValue = args.ParameterValue(volumeParameter) as IDoubleParameterValue;

                EnqueueUdpPrepareLiquidHandling(volumeParamValue);
            }
        }

        private void EnqueueUdpPrepareLiquidHandling(ICommandStep commandStep)
        {
            if (commandStep != null)
            {
                IDoubleParameter volumeParameter = commandStep.Command.FindParameter("Volume") as IDoubleParameter;
                IDoubleParameterValue volumeParamValue = commandStep.ParameterValue(volumeParameter) as IDoubleParameterValue;

                EnqueueUdpPrepareLiquidHandling(volumeParamValue);
            }
        }

        /// <summary>
        /// The value is sent times 1000: 25 becomes Sampler.UdpPrepareLiquidHandling=25000.
        /// </summary>
        private void EnqueueUdpPrepareLiquidHandling(IDoubleParameterValue volumeParamValue)
        {
            string udpPrepareLiquidHandlingDuration = "";
            if (volumeParamValue != null && volumeParamValue.Value != null)
            {
                udpPrepareLiquidHandlingDuration = Convert.ToString(Convert.ToInt32((double)(volumeParamValue.Value) * 1000));
            }

            string udpCmdString = String.Format(m_usbPrefixID + ".UdpPrepareLiquidHandling={0}",
                udpPrepareLiquidHandlingDuration);
            m_currentUDPCommandDefinition.Enqueue(new VanquishCommPackage(udpCmdString, new VanquishCommandCallback(OnUDPDefinitionSend)));
        }


        /// <summary>
        /// Create UDP prepare inject command
        /// </summary>
        private void AddUDPPrepareInjectCommand()
        {
            // create control commands 
            m_cmdUdpPrepareInject = m_ddkInjectionUnitDev.CreateCommand("UDP_PrepareInject", global::Brimerel.Vanquish.Autosampler.Properties.Resources.HID_UDPPrepareInject);
            m_cmdUdpPrepareInject.AuditLevel = AuditLevel.NoAuditTrail;
            m_updDefinitionCommands.Add(m_cmdUdpPrepareInject);

            m_updDefinitionCommands.Add(m_cmdUdpPrepareInject);
            m_cmdUdpPrepareInject.OnCommand += new CommandEventHandler(m_cmdUdpPrepareInject_OnCommand);
        }

        /// <summary>
        /// Queues the parameterless package without checks.
        /// </summary>
        private void m_cmdUdpPrepareInject_OnCommand(CommandEventArgs args)
        {
            if (UDPsWereProcessedAlready)
            { AuditTrailMessageUDPsWereProcessedAlready(args.Command.Name); return; }

            if (args != null)
            {
                EnqueueUdpPrepareInject();
            }
        }

        private void EnqueueUdpPrepareInject(ICommandStep commandStep)
        {
            if (commandStep != null)
            {
                EnqueueUdpPrepareInject();
            }
        }

        /// <summary>
        /// No parameters, so the string has no equals sign, e.g. Sampler.UdpPrepareInject.
        /// </summary>
        private void EnqueueUdpPrepareInject()
        {
            m_currentUDPCommandDefinition.Enqueue(new VanquishCommPackage(m_usbPrefixID + ".UdpPrepareInject",
                new VanquishCommandCallback(OnUDPDefinitionSend)));
        }

        /// <summary>
        /// Reply handler for every definition package. Only a result other than Completed matters:
        /// a Rejected reply with response text is parsed against the firmware error list, any other
        /// failure is reported as unknown error at Disturbance level. The message goes to the
        /// running injection's audit trail, followed by the sent string at Debug level.
        /// </summary>
        private void OnUDPDefinitionSend(VanquishCommPackage cmd)
        {
            if (cmd.Result != ECommunicationResults.Completed)
            {
                string fwMessage = Brimerel.Vanquish.Autosampler.Properties.AuditMessages.Error_Unknown;
                Mivotor.Chromeleon.Symbols.AuditLevel fwMsgAuditLevel = AuditLevel.Disturbance;
                string fwMsgFullSource = null;
                if (cmd.Result == ECommunicationResults.Rejected && cmd.HasResponse)
                {
                    ParseErrorMessage.ParseMessage(cmd.Response, m_commLink.FirmwareErrorList, out fwMessage, out fwMsgFullSource, out fwMsgAuditLevel);
                }
                string auditMessageText_F = String.Format(Brimerel.Vanquish.Autosampler.Properties.AuditMessages.Error_UDP_DefinitionRejected_F, fwMessage);
                // The flag takes the level of the latest failing reply, so a rejection parsed
                // below Disturbance sets it false again. When true, the worker thread stops before
                // UdpExecute.
                m_bUDPAbortErrorOccurred = (fwMsgAuditLevel == AuditLevel.Disturbance);

                // During a pending next-injection preparation a Disturbance is logged as Note, so
                // the running injection is not disturbed; UDP_Execute of the next injection
                // reports the error later.
                AuditMessageToCorrectInjectionAuditTrail(InjectionReference.This, m_bUDPAbortErrorOccurred && m_bPrepareNextInjectionPending ? AuditLevel.Note : fwMsgAuditLevel, auditMessageText_F);
                AuditMessageToCorrectInjectionAuditTrail(InjectionReference.This, AuditLevel.Debug, cmd.SendString);
            }
        }


        void m_ddkInjectionUnitDev_OnPreflightEnd(PreflightEventArgs args)
        {
        }

        #endregion create the udp command objects

        #region OnBroadcast handler

        /// <summary>
        /// Maps system broadcasts onto the flags. Aborts and exit stop a running UDP through the
        /// sampler device and request cleanup; AnalyzeEnded stops a UDP still running and performs
        /// the requested cleanup once; SequenceSemiEnded resets the definition state; analysis
        /// start marks the analysis.
        /// </summary>
        private void m_ddkInjectionUnitDev_OnBroadcast(BroadcastEventArgs args)
        {
            switch (args.Broadcast)
            {
                case Broadcast.SequenceAboutToForceTerminate:
                    {
                        // Only a note; the force-terminate request itself is not acted on here.
                        if (m_bInAnalysis && m_bUDPRunning)
                        {
                            AuditMessageToCorrectInjectionAuditTrail(InjectionReference.This, AuditLevel.Note, global::Brimerel.Vanquish.Autosampler.Properties.AuditMessages.Error_UDP_Prep_StopAfterCurrentInjection);
                        }
                        break;
                    }

                case Broadcast.AnalyzeAbort:
                    {
                        // If the error handling already signaled a firmware abort UDPs already aborted. no more actions needed.
                        if (!m_bUDPAbortErrorOccurred)
                        {
                            // Seen by the worker thread, which then drops the queue or stops
                            // before UdpExecute.
                            m_bExtAbortPending = true;
                            if (m_bUDPRunning == true)
                            {
                                // Only a UDP that the firmware reported as Busy is aborted on the
                                // device; a definition not yet executed is handled by the worker
                                // thread through the abort flag.
                                m_driverInfo.Main.SamplerDevice(m_injectionUnitNumber).HandleAbortError();
                                m_bUDPRunning = false; // UDPs were aborted by abort -> not running any longer
                                m_bAutomaticCleanupRequired = true;
                            }
                        }
                        else
                        {
                            // The firmware error already aborted the UDP; clearing the flag lets
                            // the next abort be processed normally.
                            m_bUDPAbortErrorOccurred = false;
                        }
                        break;
                    }

                case Broadcast.ChromeleonExit:
                    {
                        // Unlike AnalyzeAbort, exit does not look at m_bUDPAbortErrorOccurred.
                        m_bExtAbortPending = true;
                        if (m_bUDPRunning == true)
                        {
                            m_driverInfo.Main.SamplerDevice(m_injectionUnitNumber).HandleAbortError();
                            m_bUDPRunning = false; // UDPs were aborted by abort -> not running any longer
                            m_bAutomaticCleanupRequired = true;
                        }
                        break;
                    }

                case Broadcast.SequenceSemiEnded:
                    {
                        // End of sequence resets the definition state so the next sequence starts
                        // without an open Begin or an awaited End reply; m_bUDPRunning and
                        // m_bPrepareNextInjectionPending keep their values.
                        m_bInAnalysis = false;
                        m_bExtAbortPending = false;
                        m_bInUDPDefinition = false;
                        m_bUDPReadyForExec = false;
                        m_bUDPEndResponsePending = false;
                        m_bAutomaticCleanupRequired = false;
                        break;
                    }

                case Broadcast.AnalyzeEnded:
                    {
                        m_bInAnalysis = false;
                        // A UDP still running at the end of an analysis is aborted the same way as
                        // on abort.
                        if (m_bUDPRunning == true)
                        {
                            m_driverInfo.Main.SamplerDevice(m_injectionUnitNumber).HandleAbortError();
                            m_bUDPRunning = false; // UDPs were aborted by end action -> not running any longer
                            m_bAutomaticCleanupRequired = true;
                        }

                        // Cleanup runs if this abort, an earlier abort or an execute error
                        // requested it, and the request is cleared either way.
                        if (m_bAutomaticCleanupRequired)
                        {
                            m_driverInfo.Main.SamplerDevice(m_injectionUnitNumber).OnAutomaticCleanupAfterDraw();
                        }
                        m_bAutomaticCleanupRequired = false;

                        // A rejection from a prepared next-injection definition must survive until
                        // that injection's UDP_Execute reports it, so the flag is cleared only
                        // when no preparation is pending.
                        if (!m_bPrepareNextInjectionPending)
                        {
                            m_bUDPAbortErrorOccurred = false;
                        }
                        break;
                    }

                case Broadcast.AnalysisStarted:
                case Broadcast.RunTest:
                    {
                        // A new analysis or test run ends the pending state of the previous
                        // preparation.
                        m_bInAnalysis = true;
                        m_bPrepareNextInjectionPending = false;
                        break;
                    }
            }
        }
        #endregion OnBroadcast handler

        #region UDP control commands

        /// <summary>
        /// Opens a definition for the running sample. A second Begin without End is refused with a
        /// Disturbance; a running UDP only produces a Disturbance message and the definition still
        /// opens. The Mode value is then queued as UdpBegin.
        /// </summary>
        private void m_cmdUDPBegin_OnCommand(CommandEventArgs args)
        {
            if (UDPsWereProcessedAlready)
            { AuditTrailMessageUDPsWereProcessedAlready(args.Command.Name); return; }

            if (m_bUDPRunning)
            {
                AuditMessageToCorrectInjectionAuditTrail(InjectionReference.This, AuditLevel.Disturbance, global::Brimerel.Vanquish.Autosampler.Properties.AuditMessages.Error_UDP_CantDefine_Running);
            }
            // m_bInUDPDefinition stays set until UdpEnd is queued, the Begin or End reply fails,
            // or the sequence ends.
            if (!m_bInUDPDefinition)
            {
                m_bInUDPDefinition = true;
                m_bUDPReadyForExec = false;
            }
            else
            {
                AuditMessageToCorrectInjectionAuditTrail(InjectionReference.This, AuditLevel.Disturbance, global::Brimerel.Vanquish.Autosampler.Properties.AuditMessages.Error_UDP_SecondBegin);
                return;
            }

            if (args != null)
            {
                IIntParameter intParameterMode = args.Command.FindParameter("Mode") as IIntParameter;
                IIntParameterValue paramValueMode = args.ParameterValue(intParameterMode) as IIntParameterValue;

                EnqueueUdpBegin(paramValueMode);
            }
        }

        /// <summary>
        /// Prepare-next-injection variant with the same open-definition checks, reading Mode from
        /// the next sample's program step.
        /// </summary>
        private void EnqueueUdpBegin(ICommandStep commandStep)
        {
            if (m_bUDPRunning)
            {
                AuditMessageToCorrectInjectionAuditTrail(InjectionReference.This, AuditLevel.Disturbance, global::Brimerel.Vanquish.Autosampler.Properties.AuditMessages.Error_UDP_CantDefine_Running);
            }
            if (!m_bInUDPDefinition)
            {
                m_bInUDPDefinition = true;
                m_bUDPReadyForExec = false;
            }
            else
            {
                AuditMessageToCorrectInjectionAuditTrail(InjectionReference.This, AuditLevel.Disturbance, global::Brimerel.Vanquish.Autosampler.Properties.AuditMessages.Error_UDP_SecondBegin);
                return;
            }

            if (commandStep != null)
            {
                IIntParameter intParameterMode = commandStep.Command.FindParameter("Mode") as IIntParameter;
                IIntParameterValue paramValueMode = commandStep.ParameterValue(intParameterMode) as IIntParameterValue;

                EnqueueUdpBegin(paramValueMode);
            }
        }

        /// <summary>
        /// Clearing drops packages of any earlier unsent definition, so UdpBegin is always the
        /// first package the worker thread sends.
        /// </summary>
        private void EnqueueUdpBegin(IIntParameterValue paramValueMode)
        {
            if (m_currentUDPCommandDefinition.Count > 0)
            {
                m_currentUDPCommandDefinition.Clear();
            }

            int udpMode = 0;
            if (paramValueMode != null && paramValueMode.Value != null)
            {
                udpMode = (int)paramValueMode.Value;
            }

            // Example: Mode Inject on unit 2 gives Sampler2.UdpBegin=1; the reply goes to
            // OnUDPControlBeginCB.
            VanquishCommPackage pkgUdpDefinition = new VanquishCommPackage(String.Format(m_usbPrefixID + ".UdpBegin={0:d}", udpMode), new VanquishCommandCallback(OnUDPControlBeginCB));
            m_currentUDPCommandDefinition.Enqueue(pkgUdpDefinition);
        }

        /// <summary>
        /// A reply other than Completed or Busy closes the open definition and blocks execution.
        /// </summary>
        private void OnUDPControlBeginCB(VanquishCommPackage cmd)
        {
            if (!UDPControlCommandHandler(m_cmdUDPBegin.Name, cmd))
            {
                m_bInUDPDefinition = false;
                m_bUDPReadyForExec = false;
            }
        }

        /// <summary>
        /// Closes the definition of the running sample; whether it is a blank run decides whether
        /// an End reply is awaited.
        /// </summary>
        private void m_cmdUDPEnd_OnCommand(CommandEventArgs args)
        {
            if (UDPsWereProcessedAlready)
            { AuditTrailMessageUDPsWereProcessedAlready(args.Command.Name); return; }

            EnqueueUdpEnd(IsThisInjectionBlankRun);
        }

        /// <summary>
        /// Queues UdpEnd. For a real injection the pending flag is set and the worker thread waits
        /// for OnUDPControlEndCB to set m_bUDPReadyForExec. For a blank run nothing is awaited and
        /// ready is set at once, since the worker thread skips blank runs anyway. Without an open
        /// Begin only an error is written and nothing is queued.
        /// </summary>
        private void EnqueueUdpEnd(bool isBlankRun)
        {
            if (m_bInUDPDefinition)
            {
                VanquishCommPackage pkgUdpDefinition = new VanquishCommPackage(m_usbPrefixID + ".UdpEnd", new VanquishCommandCallback(OnUDPControlEndCB));
                m_currentUDPCommandDefinition.Enqueue(pkgUdpDefinition);

                if (!isBlankRun)
                {
                    m_bInUDPDefinition = false;
                    m_bUDPEndResponsePending = true; // wait for the end response before executing
                }
                else
                {
                    m_bInUDPDefinition = false;
                    m_bUDPEndResponsePending = false;
                    m_bUDPReadyForExec = true;
                    
                }
            }
            else
            {
                AuditMessageToCorrectInjectionAuditTrail(InjectionReference.This, AuditLevel.Disturbance, global::Brimerel.Vanquish.Autosampler.Properties.AuditMessages.Error_UDP_EndWithoutBegin);
            }
        }

        /// <summary>
        /// Reply to UdpEnd: success allows execution, failure closes the definition. In both cases
        /// the pending flag is cleared, which ends the worker thread's wait loop.
        /// </summary>
        private void OnUDPControlEndCB(VanquishCommPackage cmd)
        {
            if (!UDPControlCommandHandler(m_cmdUDPEnd.Name, cmd))
            {
                m_bInUDPDefinition = false;
                m_bUDPReadyForExec = false;
            }
            else
            {
                m_bUDPReadyForExec = true;
            }
            m_bUDPEndResponsePending = false;

            // Dump time needed for sending the UDP definition
            try
            {
                // Time from the start of TaskSend on the worker thread until this reply; any
                // failure while writing the dump is ignored.
                TimeSpan timeDiff = DateTimeOffset.Now - m_timeForUDPSendStart;
                m_driverInfo.DumpWithSource(m_ddkInjectionUnitDev.Name, String.Format("It took {0:f3} s to send the UDP definition", timeDiff.TotalSeconds));
            }
            catch { }
        }

        /// <summary>
        /// If the UDPs were already processed by the prepare path, a Disturbance rejection stored
        /// during that preparation is reported now in this injection's audit trail and both flags
        /// reset, then the handler returns without executing. Otherwise the worker thread is
        /// started for the running injection.
        /// </summary>
        private void m_cmdUDPExecute_OnCommand(CommandEventArgs args)
        {
            if (UDPsWereProcessedAlready)
            {
                if (m_bUDPAbortErrorOccurred && m_bPrepareNextInjectionPending)
                {
                    AuditMessageToCorrectInjectionAuditTrail(InjectionReference.This, AuditLevel.Disturbance, global::Brimerel.Vanquish.Autosampler.Properties.AuditMessages.Error_UDP_Execution);
                    m_bUDPAbortErrorOccurred = false;
                    m_bPrepareNextInjectionPending = false;
                }
                AuditMessageToCorrectInjectionAuditTrail(InjectionReference.This, AuditLevel.Debug, string.Format("UDP handling: c command {0} was processed already via prepare NEXT or THIS injection.", "UDP_Execute"));
                return;
            }

            StartUdpExecuteThread(InjectionReference.This);
        }

        /// <summary>
        /// UDPRunning is set on the transfer info before the thread starts, so callers see a
        /// running UDP even if the thread exits at once. The background thread does not keep the
        /// process alive.
        /// </summary>
        internal void StartUdpExecuteThread(InjectionReference injectionReference)
        {
            m_udpTransferInfo.UDPRunning = true;

            // Start the thread that sends the UDPs.
            UDPExecuteThreadInformation udpThreadInfo = new UDPExecuteThreadInformation(injectionReference);
            Thread udpExecWorker = new Thread(OnRunningUDPExecThreadFunc);
            udpExecWorker.IsBackground = true;
            udpExecWorker.Start(udpThreadInfo);
        }

        /// <summary>
        /// Worker thread: leaves on an empty queue, an abort or a blank run, waits for the idle
        /// volume update, resolves charger placeholders, sends the queue, waits up to two seconds
        /// for the End reply and then sends UdpExecute. Most exit paths clear the running flags and
        /// DelayTermination.
        /// </summary>
        private void OnRunningUDPExecThreadFunc(object udpInfoObject)
        {
            UDPExecuteThreadInformation udpThreadInfo = udpInfoObject as UDPExecuteThreadInformation;
            // An empty queue means no definition was collected; the thread ends with UDPRunning
            // false and UDPSuccess left as before.
            if (udpThreadInfo == null || m_currentUDPCommandDefinition.Count == 0)
            {
                m_bUDPRunning = false;
                m_ddkInjectionUnitDev.DelayTermination = false;
                m_udpTransferInfo.UDPRunning = false;
                m_bUDPReadyForExec = false;
                return;
            }

            // Abort was requested before the UDPs were sent
            if (m_bExtAbortPending)
            {
                m_bUDPRunning = false;
                m_ddkInjectionUnitDev.DelayTermination = false;
                m_udpTransferInfo.UDPRunning = false;
                m_bUDPReadyForExec = false;
                m_currentUDPCommandDefinition.Clear();
                return;
            }

            string thisInjectionOrNextInjectionString = (udpThreadInfo.InjectionReference == InjectionReference.Next) ? "NEXT" : "THIS";
            AuditMessageToCorrectInjectionAuditTrail(udpThreadInfo.InjectionReference, AuditLevel.Debug, string.Format("UDP handling: OnRunningUDPExecThreadFunc started for {0} injection", thisInjectionOrNextInjectionString));

            // Blank runs skip the UDPs.
            if ((udpThreadInfo.InjectionReference == InjectionReference.Next && !IsNextInjectionBlankRun) ||
                (udpThreadInfo.InjectionReference == InjectionReference.This && !IsThisInjectionBlankRun))
            {
                // Set before sending so ReadyForInject reports false while the definition is
                // transferred.
                m_bUDPRunning = true;

                // Wait until a running idle volume update has completed.
                if (m_udpTransferInfo.IdleVolumeUpdateRunning)
                {
                    AuditMessageToCorrectInjectionAuditTrail(udpThreadInfo.InjectionReference, AuditLevel.Debug, "UDP handling: Execution delayed because idle volume update is running");
                    // Polls every 10 ms; an abort during the wait drops the queue.
                    do
                    {
                        Thread.Sleep(10);  // Sync precision 10 ms
                        if (m_bExtAbortPending)
                        {
                            m_bUDPRunning = false;
                            m_ddkInjectionUnitDev.DelayTermination = false;
                            m_udpTransferInfo.UDPRunning = false;
                            m_bUDPReadyForExec = false;
                            m_currentUDPCommandDefinition.Clear();
                            return;
                        }
                    }
                    while (m_udpTransferInfo.IdleVolumeUpdateRunning);
                }
                m_udpTransferInfo.InitiatePressureUpdate();

                // Obtain relevant values for the UDP pos correction
                int? samplePosition; double? injVol;
                TrayColorIndex? trayColorIndex = null;

                // Position and volume come from the next or the running sample, matching the
                // thread's injection reference.
                if (udpThreadInfo.InjectionReference == InjectionReference.Next)
                {
                    m_udpTransferInfo.GetPositionAndVolumeForNextInjection(out samplePosition, out injVol);
                }
                else
                {
                    m_udpTransferInfo.GetPositionAndVolumeForThisInjection(out samplePosition, out injVol);
                }

                // Make sure rack transfers are completed before the UDPs are sent
                if (samplePosition != null && injVol != null)
                    m_udpTransferInfo.EnsureRackTransfersCompleted((int)samplePosition, out trayColorIndex);

                // Replace the absolute position placeholder with the firmware position.
                foreach (VanquishCommPackage pkg in m_currentUDPCommandDefinition)
                {
                    // Only packages holding the placeholder and the original position are
                    // resolved; the tray color index from the rack transfer lets a charger
                    // position map to the rack now present. Example:
                    // Sampler.UdpDraw=0,__ABSPOS__,10000,, becomes Sampler.UdpDraw=0 followed by
                    // the firmware position and the remaining fields.
                    if (pkg.ID.Contains(AbsPosPlaceholder) && pkg.CustomData != null)
                    {
                        if (!(pkg.CustomData is VanquishCommPackageCustomDataUDP))
                        {
                            throw new Exception("UDP command custom data is not an object of the expected class. Therefore AbsPosPlaceholder could not be replaced.");
                        }

                        int cmPositionValue = Convert.ToInt32(((VanquishCommPackageCustomDataUDP)pkg.CustomData).PositionValue);
                        int firmwarePositionValue = m_driverInfo.Main.TrayConfiguration.CMPos2FirmwarePos(cmPositionValue, trayColorIndex);
                        pkg.ID = pkg.ID.Replace(AbsPosPlaceholder, Convert.ToString(firmwarePositionValue));
                    }
                    // CustomData of every package is then replaced by the injection reference, so
                    // reply handlers write to the matching audit trail; the stored position is no
                    // longer needed.
                    pkg.CustomData = new VanquishCommPackageCustomDataUDP(udpThreadInfo.InjectionReference);

                    AuditMessageToCorrectInjectionAuditTrail(udpThreadInfo.InjectionReference, AuditLevel.Debug, "SendString: " + pkg.SendString);
                }

                // Send to sampler
                m_timeForUDPSendStart = DateTimeOffset.Now;
                // The whole queue goes out in one call; replies are handled by the callbacks
                // attached at queue time.
                m_commLink.TaskSend(m_currentUDPCommandDefinition);

                m_currentUDPCommandDefinition.Clear();

                // Waits at most 20 × 100 ms = 2 s for OnUDPControlEndCB to clear the pending flag;
                // for blank runs the flag is never set, so the loop ends at once.
                int o; for (o = 20; m_bUDPEndResponsePending && (o > 0); o--) Thread.Sleep(100);
                if (m_bUDPEndResponsePending)     // possibly busy
                {
                    // On timeout the UDP is marked unsuccessful and not executed.
                    AuditMessageToCorrectInjectionAuditTrail(udpThreadInfo.InjectionReference, AuditLevel.Disturbance, global::Brimerel.Vanquish.Autosampler.Properties.AuditMessages.Error_UDP_UDPEndResponsePending);
                    m_udpTransferInfo.UDPSuccess = false;
                    m_udpTransferInfo.UDPRunning = false;
                    return;
                }

                // do we have an error during this thread. If so leave the thread because we surely lost the end or can't send the exec command
                if (m_bExtAbortPending || m_bUDPAbortErrorOccurred)
                {
                    m_bUDPRunning = false;
                    m_ddkInjectionUnitDev.DelayTermination = false;
                    m_udpTransferInfo.UDPSuccess = false;
                    m_udpTransferInfo.UDPRunning = false;
                    m_bUDPReadyForExec = false;
                    return;
                }

                // before UDP execute we must be sure that the last udp definition was given succesfully 
                // in this case now m_bUDPReadyForExec must be true
                if (m_bUDPReadyForExec)
                {
                    // Reset before sending, so another execute needs a new successful End reply.
                    m_bUDPReadyForExec = false;

                    // sending the UDP execute to the firmware.
                    VanquishCommPackage pkgUdpExec = new VanquishCommPackage(m_usbPrefixID + ".UdpExecute", new VanquishCommandCallback(OnUDPControlExecuteCallback));
                    // The reference lets OnUDPControlExecuteCallback write to the matching audit
                    // trail.
                    pkgUdpExec.CustomData = new VanquishCommPackageCustomDataUDP(udpThreadInfo.InjectionReference);
                    m_commLink.TaskSend(pkgUdpExec);
                }
                else
                {
                    // The End reply failed, so the definition in the firmware is not executed.
                    AuditMessageToCorrectInjectionAuditTrail(udpThreadInfo.InjectionReference, AuditLevel.Disturbance, global::Brimerel.Vanquish.Autosampler.Properties.AuditMessages.Error_UDP_NotReadyForExec);
                    m_bUDPRunning = false;
                    m_ddkInjectionUnitDev.DelayTermination = false;
                    m_udpTransferInfo.UDPSuccess = false;
                    m_udpTransferInfo.UDPRunning = false;
                }
            }
            else
            {
                // Blank run: nothing is sent, the queue is dropped and the UDP counts as
                // successful.
                AuditMessageToCorrectInjectionAuditTrail(udpThreadInfo.InjectionReference, AuditLevel.Information, global::Brimerel.Vanquish.Autosampler.Properties.AuditMessages.Message_SkipUDPBlank);
                m_bUDPRunning = false;
                m_ddkInjectionUnitDev.DelayTermination = false;
                m_udpTransferInfo.UDPSuccess = true;
                m_udpTransferInfo.UDPRunning = false;
                m_bUDPReadyForExec = false;
                m_currentUDPCommandDefinition.Clear();
            }
        }

        /// <summary>
        /// Reply to UdpExecute. Busy means the program started and Completed that it finished;
        /// m_bUDPRunning and DelayTermination follow the Busy state, so termination is delayed
        /// while the program runs. Any other result is logged as Note, marks the UDP failed and
        /// requests cleanup at AnalyzeEnded.
        /// </summary>
        private void OnUDPControlExecuteCallback(VanquishCommPackage cmd)
        {
            UDPControlCommandHandler(m_cmdUDPExec.Name, cmd);
            // notify running state
            m_bUDPRunning = (cmd.Result == ECommunicationResults.Busy);
            // set ChromeleonDevice.DelayTermination = for current running injected sample
            m_ddkInjectionUnitDev.DelayTermination = m_bUDPRunning;
            InjectionReference injectionReference = InjectionReferenceFromVanquishCommPackage(cmd);

            // The sampler device receives every execute reply so it can track the busy state under
            // the label UDP Running.
            if (m_driverInfo.Main.SamplerDevice(m_injectionUnitNumber) != null)
            {
                m_driverInfo.Main.SamplerDevice(m_injectionUnitNumber).HandleBusyCommands(cmd, "UDP Running"); 
            }

            if (cmd.Result == ECommunicationResults.Busy)
            {
                AuditMessageToCorrectInjectionAuditTrail(injectionReference, AuditLevel.Information, global::Brimerel.Vanquish.Autosampler.Properties.AuditMessages.Message_UDP_ProgramStarted);
            }
            else if (cmd.Result == ECommunicationResults.Completed)
            {
                AuditMessageToCorrectInjectionAuditTrail(injectionReference, AuditLevel.Information, global::Brimerel.Vanquish.Autosampler.Properties.AuditMessages.Message_UDP_ProgramCompleted);
                m_udpTransferInfo.UDPSuccess = true;
                m_udpTransferInfo.UDPRunning = false;
            }
            else
            {
                AuditMessageToCorrectInjectionAuditTrail(injectionReference, AuditLevel.Note, global::Brimerel.Vanquish.Autosampler.Properties.AuditMessages.Error_UDP_Execution);
                m_bAutomaticCleanupRequired = true;
                m_udpTransferInfo.UDPSuccess = false;
                m_udpTransferInfo.UDPRunning = false;
            }
        }

        /// <summary>
        /// common function called from all UDP definition and control commands
        /// </summary>
        /// <returns></returns>
        private bool UDPControlCommandHandler(string cmdName, VanquishCommPackage cmd)
        {
            if (cmd.Result == ECommunicationResults.Completed)
            {
                return true;
            }
            else if (cmd.Result == ECommunicationResults.Busy)
            {
                return true;
            }
            else if (cmd.Result == ECommunicationResults.Rejected)
            {
                string fwMessage = null;
                Mivotor.Chromeleon.Symbols.AuditLevel fwMsgAuditLevel = default(Mivotor.Chromeleon.Symbols.AuditLevel);
                string fwMessageSource = null;
                if (!ParseErrorMessage.ParseMessage(cmd.Response, m_commLink.FirmwareErrorList, out fwMessage, out fwMessageSource, out fwMsgAuditLevel))
                {
                    fwMessage = Brimerel.Vanquish.Autosampler.Properties.AuditMessages.Error_UDP_OtherError;
                }
                string auditMessageText_F = String.Format(Brimerel.Vanquish.Autosampler.Properties.AuditMessages.Error_UDPControlCommandFailed_F, cmdName, fwMessage);
                m_bUDPAbortErrorOccurred = (fwMsgAuditLevel == AuditLevel.Disturbance);
                // As for definition rejections, a Disturbance during a pending preparation is
                // written as Note.
                AuditMessageToCorrectInjectionAuditTrail(InjectionReferenceFromVanquishCommPackage(cmd), (m_bUDPAbortErrorOccurred && m_bPrepareNextInjectionPending) ? AuditLevel.Note : fwMsgAuditLevel, auditMessageText_F);
            }
            else
            {
                string str = String.Format(Brimerel.Vanquish.Autosampler.Properties.AuditMessages.Error_UDPControlCommandFailed_F, cmdName, Brimerel.Vanquish.Autosampler.Properties.AuditMessages.Error_UDP_OtherError);
                AuditMessageToCorrectInjectionAuditTrail(InjectionReferenceFromVanquishCommPackage(cmd), AuditLevel.Disturbance, str);

                // fail -> abort
                m_bExtAbortPending = true;
            }
            return false;
        }

        #endregion UDP control commands
        #endregion UDP handling
        #endregion public

        #region private

        /// <summary>
        /// Converts an absolute position to the firmware position. For charger positions the conversion is delayed
        /// and the placeholder __ABSPOS__ is used instead.
        /// </summary>
        /// <param name="cmpos"></param>
        /// <param name="posString"></param>
        /// <returns>Returns true if the position string was set already. If false the placeholder was set and the position is resolved later.</returns>
        private bool HandleAbsolutePositionParams(int cmpos, out string posString)
        {
            // Only with the charger enabled and a charger position is the conversion delayed;
            // otherwise CMPos2FirmwarePos runs at queue time without a tray color index.
            if (m_driverInfo.Cfg.ChargerEnabled && m_driverInfo.Main.TrayConfiguration.IsChargerPosition(cmpos))
            {
                posString = AbsPosPlaceholder;

                return false;
            }
            else
            {
                int pos = m_driverInfo.Main.TrayConfiguration.CMPos2FirmwarePos(cmpos, null);
                posString = Convert.ToString(pos);

                return true;
            }
        }

        /// <summary>
        /// Provides the injection reference of the package or injection This as default.
        /// </summary>
        /// <param name="cmd"></param>
        /// <returns></returns>
        internal static InjectionReference InjectionReferenceFromVanquishCommPackage(VanquishCommPackage cmd)
        {
            InjectionReference injectionReference = InjectionReference.This;
            VanquishCommPackageCustomDataUDP udpData = (cmd.CustomData as VanquishCommPackageCustomDataUDP);
            if (udpData != null)
            {
                if (udpData.InjectionReference != null)
                    injectionReference = (InjectionReference)udpData.InjectionReference;
            }
            return injectionReference;
        }

        /// <summary>
        /// Audit trail methods must go to the right injection!
        /// If a UDP is running in the prepare next injection mode the messages must be archived in the NEXT injection audit trail
        /// If this Udp was chosed manually or a this injection Udp was started from the runbutton the messages must go into the THIS injection audit trail
        /// </summary>
        private void AuditMessageToCorrectInjectionAuditTrail(InjectionReference injectionReference, AuditLevel auditLevel, string auditMessage)
        {
            // When the sampler device is not a Vanquish_ModuleSamplerDevice the message is not
            // written anywhere.
            Vanquish_ModuleSamplerDevice samplerDevice = m_driverInfo.Main.SamplerDevice(m_injectionUnitNumber) as Vanquish_ModuleSamplerDevice;
            if (samplerDevice != null)
            {
                samplerDevice.AuditMessageToCorrectInjectionAuditTrail(injectionReference, auditLevel, auditMessage);
            }
        }

        #endregion private

        #region For CM Samples

        /// <summary>
        /// Replaces the stored sequence under the lock that every reader below also takes.
        /// </summary>
        private void m_ddkInjectionUnitDev_OnSequenceChange(SequencePreflightEventArgs oldSequenceArgs, SequencePreflightEventArgs newSequenceArgs)
        {
            lock (m_sequencePreflightAccessSyncObj)
            {
                m_currentSequence = newSequenceArgs.SequencePreflight;
            }
        }

        private void m_ddkInjectionUnitDev_OnSequenceStart(SequencePreflightEventArgs args)
        {
            lock (m_sequencePreflightAccessSyncObj)
            {
                m_currentSequence = args.SequencePreflight;
            }
        }

        /// <summary>
        /// Called when the sequence is finished. Resets the current sequence.
        /// </summary>
        private void m_ddkInjectionUnitDev_OnSequenceEnd(SequencePreflightEventArgs args)
        {
            lock (m_sequencePreflightAccessSyncObj)
            {
                m_currentSequence = null;
            }
        }

        /// <summary>
        /// Position of the running sample: an inject position found in its program steps takes
        /// precedence, otherwise the sample's own position; empty when no sequence or sample is
        /// running. The position and offset checks use it as reference.
        /// </summary>
        private string InjPositionOfCurrentInjection
        {
            get
            {
                lock (m_sequencePreflightAccessSyncObj)
                {
                    if (m_currentSequence != null && m_currentSequence.RunningSample != null)
                    {
                        // Inject position from the script, otherwise the sample position
                        string injPos = MethodUtils.InjectPositionFromScript(((IBatchEntryPreflight)m_currentSequence.RunningSample).RunContext.ProgramSteps);
                        if (string.IsNullOrEmpty(injPos))
                            return m_currentSequence.RunningSample.Position;
                        else
                            return injPos;
                    }
                    else
                    {
                        return string.Empty;
                    }
                }
            }
        }

        /// <summary>
        /// True only for a running Blank sample whose Inject step does not have the blank inject
        /// option set to 1. A Blank sample with that option injects from a vial and is treated as a
        /// real injection; other sample types are never blank runs.
        /// </summary>
        private bool IsThisInjectionBlankRun
        {
            get
            {
                bool b_blankRun = false;
                lock (m_sequencePreflightAccessSyncObj)
                {
                    if (m_currentSequence != null && m_currentSequence.RunningSample != null && m_currentSequence.RunningSample.SampleType == SampleType.Blank)
                    {
                        bool bHasInjVial = false;
                        foreach (object progStep in ((IBatchEntryPreflight)m_currentSequence.RunningSample).RunContext.ProgramSteps)
                        {
                            ICommandStep cmdStep = progStep as ICommandStep;
                            if (cmdStep != null)
                            {
                                // The Inject step is found by the standard command name; the first
                                // match with option 1 ends the search.
                                if (cmdStep.Command.Name.CompareTo(StandardCommandID.Inject.ToString()) == 0)
                                {
                                    IParameter parameterBlankInjectOption = cmdStep.Command.FindParameter(StandardPropertyID.InjectBlankInjectionOption.ToString());
                                    IIntParameterValue paramValueBlankInjectOption = cmdStep.ParameterValue(parameterBlankInjectOption) as IIntParameterValue;
                                    if (paramValueBlankInjectOption != null)
                                    {
                                        if (paramValueBlankInjectOption.Value != null &&
                                            (int)paramValueBlankInjectOption.Value == 1) // This injection as blank
                                        {
                                            bHasInjVial = true;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        b_blankRun = !bHasInjVial;
                    }
                }
                return b_blankRun;
            }
        }

        /// <summary>
        /// Same rule for the sample after RunningIndex, using MethodUtils.HasBlankInjectOption;
        /// false when there is no next sample.
        /// </summary>
        private bool IsNextInjectionBlankRun
        {
            get
            {
                bool isNextBlankRun = false;
                lock (m_sequencePreflightAccessSyncObj)
                {
                    if (m_currentSequence != null && ((m_currentSequence.RunningIndex) + 1) < m_currentSequence.Samples.Count()
                    && m_currentSequence.Samples[m_currentSequence.RunningIndex + 1] != null && m_currentSequence.Samples[m_currentSequence.RunningIndex + 1].SampleType == SampleType.Blank &&
                    !MethodUtils.HasBlankInjectOption(m_currentSequence.Samples[m_currentSequence.RunningIndex + 1].RunContext.ProgramSteps))
                    {
                        isNextBlankRun = true;
                    }
                }
                return isNextBlankRun;
            }
        }

        /// <summary>
        /// "prepare next injection": Queues the UDP definition of the next sample's method.
        /// </summary>
        /// <param name="currentSequencePf"></param>
        /// <returns>False if there is no next sample or an error occurred.</returns>
        internal bool PrepareUdpForNextInjection(ISequencePreflight currentSequencePf)
        {
            try
            {
                // Example: 5 samples with RunningIndex 4 leave no next sample, so the method
                // returns false without queueing.
                if (currentSequencePf == null || currentSequencePf.Samples == null || currentSequencePf.Samples.Count() <= (currentSequencePf.RunningIndex + 1))
                {
                    return false;
                }
                ISamplePreflight nextSamplePf = currentSequencePf.Samples[currentSequencePf.RunningIndex + 1];
                if (nextSamplePf == null)
                    return false;
                foreach (object progStep in ((IBatchEntryPreflight)nextSamplePf).RunContext.ProgramSteps)
                {
                    ICommandStep cmdStep = progStep as ICommandStep;
                    if (cmdStep != null)
                    {
                        switch (cmdStep.Command.Name)
                        {
                            case "UDP_Begin":
                                EnqueueUdpBegin(cmdStep);
                                break;
                            case "UDP_End":
                                // End uses the next sample's blank state, not the running one's.
                                EnqueueUdpEnd(IsNextInjectionBlankRun); // checks the NEXT injection
                                break;
                            case "UDP_Draw":
                                EnqueueUdpDrawDispense(cmdStep);
                                break;
                            case "UDP_Dispense":
                                EnqueueUdpDrawDispense(cmdStep);
                                break;
                            case "UDP_InVialMix":
                                EnqueueUdpInVialMix(cmdStep);
                                break;
                            case "UDP_InNeedleMix":
                                EnqueueUdpInNeedleMix(cmdStep);
                                break;
                            case "UDP_Output":
                                EnqueueUdpOutput(cmdStep);
                                break;
                            case "UDP_WaitInput":
                                EnqueueUdpWaitInput(cmdStep);
                                break;
                            case "UDP_RackShakeMix":
                                EnqueueUdpRackShakeMix(cmdStep);
                                break;
                            case "UDP_SwitchValve":
                                EnqueueuUdpSwitchValve(cmdStep);
                                break;
                            case "UDP_Wait":
                                EnqueueUdpWait(cmdStep);
                                break;
                            case "UDP_NeedleWash":
                                EnqueueUdpNeedleWash(cmdStep);
                                break;
                            case "UDP_PrepareLiquidHandling":
                                EnqueueUdpPrepareLiquidHandling(cmdStep);
                                break;
                            case "UDP_PrepareInject":
                                EnqueueUdpPrepareInject(cmdStep);
                                break;
                        }
                    }
                }

                // success. but pending
                m_bPrepareNextInjectionPending = true;
            }
            catch (Exception exc)
            {
                // Any exception writes the stack trace at Debug level and reports failure;
                // packages queued before it stay in the queue.
                AuditMessageToCorrectInjectionAuditTrail(InjectionReference.This, AuditLevel.Debug, exc.StackTrace);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Gates every UDP_ OnCommand handler: only a Pending sample preparation status lets them
        /// queue packages.
        /// </summary>
        internal bool UDPsWereProcessedAlready
        {
            get
            {
                return m_udpTransferInfo.SamplePreparationStatus != SamplePreparationStatus.Pending;
            }
        }
        #endregion For CM Samples

        #region Members

        // Command Objects UDP Definition
        /// <summary>
        /// Creates the UDPBegin command
        /// </summary>
        ICommand m_cmdUDPBegin;

        /// <summary>
        /// Creates the UDPEnd command 
        /// </summary>
        ICommand m_cmdUDPEnd;

        /// <summary>
        /// Creates the UDPExec command 
        /// </summary>
        ICommand m_cmdUDPExec;

        /// <summary>
        /// Creates the UDP Draw command 
        /// </summary>
        ICommand m_cmdUDPDraw;

        /// <summary>
        /// Creates the UDP Dispense command 
        /// </summary>
        ICommand m_cmdUDPDispense;

        /// <summary>
        /// Creates the UDP InVialMix command 
        /// </summary>
        ICommand m_cmdUDPInVialMix;

        /// <summary>
        /// Creates the UDP InNeedleMix command 
        /// </summary>
        ICommand m_cmdUDPInNeedleMix;

        /// <summary>
        /// Creates the UDP Output command 
        /// </summary>
        ICommand m_cmdUDPOutput;

        /// <summary>
        /// Creates the UDP WaitInput command 
        /// </summary>
        ICommand m_cmdUDPWaitInput;

        /// <summary>
        /// Creates the UDP RackShakeMix command 
        /// </summary>
        ICommand m_cmdUDPRackShakeMix;

        /// <summary>
        ///  Creates the UDP SwitchValve command 
        /// </summary>
        ICommand m_cmdUDPSwitchValve;

        /// <summary>
        /// Creates the UDP Wait command 
        /// </summary>
        ICommand m_cmdUDPWait;

        /// <summary>
        /// Create UDP needle wash command 
        /// </summary>
        ICommand m_cmdUdpNeedleWash;

        /// <summary>
        /// Create UDP prepare liquid handling command 
        /// </summary>
        ICommand m_cmdUdpPrepareLiquidHandling;

        /// <summary>
        /// Create UDP prepare inject command 
        /// </summary>
        ICommand m_cmdUdpPrepareInject;

        // Parameter types shared by the UDP commands
        private ITypeDouble m_sampleVolType = null;
        /// <summary>
        /// Offsets from 0 to 1000, sent unchanged after the flag 1.
        /// </summary>
        private ITypeInt m_positionOffsetType = null;
        private ITypeInt m_needleHeightType = null;
        private ITypeDouble m_drawSpeedType = null;
        private ITypeDouble m_durationType = null;

        // Parameter of the OnRunningUDPExecThreadFunc thread
        class UDPExecuteThreadInformation
        {
            public UDPExecuteThreadInformation(InjectionReference inj)
            {
                InjectionReference = inj;
            }
            /// <summary>
            /// Tells the worker thread whether it serves the running or the next injection.
            /// </summary>
            public InjectionReference InjectionReference { get; set; }
        };

        /// <summary>
        /// Definition state shared by handlers, callbacks and the worker thread: an open Begin, a
        /// successful End reply, a program running in the firmware, and an awaited End reply.
        /// </summary>
        private bool m_bInUDPDefinition;
        private bool m_bUDPReadyForExec;
        private bool m_bUDPRunning;
        private bool m_bUDPEndResponsePending;
        /// <summary>
        /// Set by the worker thread just before TaskSend; OnUDPControlEndCB dumps the elapsed
        /// seconds.
        /// </summary>
        private DateTimeOffset m_timeForUDPSendStart;

        /// <summary>
        /// The currently running sequence
        /// </summary>
        private ISequencePreflight m_currentSequence;
        /// <summary>
        /// Guards m_currentSequence between the sequence event handlers and the properties that
        /// read it.
        /// </summary>
        private readonly object m_sequencePreflightAccessSyncObj = new object();

        #endregion Members
    }
}
