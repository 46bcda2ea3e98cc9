/*
 * Runs a two-step, manually started external rack transfer as a state machine kept in the
 * published ExternalRackTransferStatus property. PrepareExternalTransfer is accepted only from
 * Idle. It locks the injection units and waits until they report ready and the left door has
 * settled closed. It then optionally turns the carousel to the chosen segment, locks the table and
 * sets ReadyToTransfer. ExternalTransferCompleted is accepted only from ReadyToTransfer and either
 * records a reported error or unlocks the table, runs a barcode scan, optionally applies a rack
 * type to the remembered segment and returns to Idle. Both long steps run on background threads
 * that poll flags cleared by communication callbacks, and m_bInErrorState, once set, is cleared
 * only by Init or Reset.
 */
using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.Symbols;
using Brimerel.Vanquish.Utils;
using Brimerel.Vanquish.Autosampler.Properties;
using CmHelpers;

namespace Brimerel.Vanquish.Autosampler.Modules
{
    /// <summary>
    /// Carries the optional carousel position from the prepare command to the preparation thread; a
    /// null position means the carousel is not turned before the table is locked.
    /// </summary>
    internal class PrepareRackTransferInfo
    {
        private int? m_rackPosition;

        internal PrepareRackTransferInfo()
        {
            m_rackPosition = null;
        }

        internal PrepareRackTransferInfo(int? posInfo)
        {
            m_rackPosition = posInfo;
        }

        internal bool MoveRack { get { return m_rackPosition.HasValue; } }

        /// <summary>
        /// Throws when no position was given, so callers test MoveRack first, as
        /// OnThreadPrepareForRackTransfer does.
        /// </summary>
        internal int RackPosition { get 
        {
            if (m_rackPosition.HasValue)
                return m_rackPosition.Value;
            else
                throw new Exception("No rack movement specified");
        } }
    }

    /// <summary>
    /// Carries the optional rack type from the completion command to the completion thread; without
    /// a value the tray type is left unchanged.
    /// </summary>
    internal class RackTransferCompletedInfo
    {
        private int? m_rackTypeInfo;

        internal RackTransferCompletedInfo()
        {
            m_rackTypeInfo = null;
        }

        internal RackTransferCompletedInfo(int? rackTypeInfo)
        {
            m_rackTypeInfo = rackTypeInfo;
        }

        internal bool RackTypeSet { get { return m_rackTypeInfo.HasValue; } }

        /// <summary>
        /// Throws when no value was given; it is read only after RackTypeSet has been checked.
        /// </summary>
        internal int RackType
        {
            get
            {
                if (m_rackTypeInfo.HasValue)
                    return m_rackTypeInfo.Value;
                else
                    throw new Exception("No rack type specified");
            }
        }
    }

    internal class Vanquish_ModuleExternalRackTransfer : IVanquish_Module, IVanquish_ModReadyCause
    {
        private IDevice m_DDKMainDevice;
        private IVanquish_CommunicationLink m_CommLink;
        private IVanquishSampler_DriverInfo m_DriverInfo;
        private Boolean m_bInErrorState;
        /// <summary>
        /// Segment name chosen by the last prepare command and read later by the completion thread
        /// to set the tray type; it is reset to null at each prepare and stays null when no
        /// position was given.
        /// </summary>
        private String m_transferRackSegment;

        /// <summary>
        /// Status property whose integer value is one of EExternalTransferStatus; ReadyForInject,
        /// NotReadyCause and the command status checks all read it, and background threads write
        /// it.
        /// </summary>
        private IIntProperty m_rackTransferStatus;

        /// <summary>
        /// Indexed by position minus one, so positions 1 to 4 map to the same names given to the
        /// Position parameter type in Init.
        /// </summary>
        private static string[] c_racksegments = new String[] { "Red", "Green", "Blue", "Yellow" };
        
        private enum EExternalTransferStatus
        { 
            Idle = 0,
            TransferRequested,
            ReadyToTransfer,
            TransferInCompletion,
            TransferError
        }

        /// <summary>
        /// Treats a missing property, a missing value or an integer outside the enum as
        /// TransferError.
        /// </summary>
        private EExternalTransferStatus CurrentTransferStatus
        {
            get
            {
                if (m_rackTransferStatus != null && m_rackTransferStatus.Value.HasValue &&
                            Enum.IsDefined(typeof(EExternalTransferStatus), m_rackTransferStatus.Value.Value))
                    return (EExternalTransferStatus)m_rackTransferStatus.Value.Value;
                else
                    return EExternalTransferStatus.TransferError;
            }
        }

        public System.Collections.Generic.IEnumerable<IVanquish_Module> ChildModules
        {
            get { return null; }
        }

        public bool Connect()
        {
            return true;
        }

        public IDevice DDKDevice
        {
            get { return m_DDKMainDevice; }
        }

        /// <summary>
        /// A transfer that is not Idle when the link goes down is marked TransferError, which keeps
        /// injection blocked until Reset.
        /// </summary>
        public bool Disconnect()
        {
            if (m_rackTransferStatus.Value.HasValue &&
                    m_rackTransferStatus.Value.Value != (int)EExternalTransferStatus.Idle)
                m_rackTransferStatus.Update((int)EExternalTransferStatus.TransferError);

            return true;
        }

        /// <summary>
        /// Must run before any other member, since the rest use m_DriverInfo and
        /// m_rackTransferStatus; it registers both commands and the status property on the owner
        /// device and subscribes to its broadcasts.
        /// </summary>
        public void Init(IDriverInfo driver, IVanquish_CommunicationLink commLink, IDevice owner)
        {
            m_DDKMainDevice = owner;
            m_CommLink = commLink;
            m_bInErrorState = false;
            m_DriverInfo = driver as IVanquishSampler_DriverInfo;

            ICommand cmdPrepareRackTransfer = m_DDKMainDevice.CreateCommand("PrepareExternalTransfer", Resources.HID_PrepareExternalTransfer);
            cmdPrepareRackTransfer.AuditLevel = (AuditLevel)(Symbol.AC_Control | Symbol.AC_UI | Symbol.AC_Export);

            // The type limits Position to 1..4 with the same names as c_racksegments, keeping the
            // index in the prepare handler inside the array.
            ITypeInt PositionType = m_DriverInfo.DDK.CreateInt(1, 4);
            PositionType.AddNamedValue("Red", 1);
            PositionType.AddNamedValue("Green", 2);
            PositionType.AddNamedValue("Blue", 3);
            PositionType.AddNamedValue("Yellow", 4);

            IIntParameter parPostion = cmdPrepareRackTransfer.AddParameter("Position", Resources.HID_PrepareExternalTransfer_Position, PositionType);
            parPostion.Required = true;
            parPostion.AuditLevel = (AuditLevel)(Symbol.AC_Control | Symbol.AC_UI | Symbol.AC_Export);

            cmdPrepareRackTransfer.OnPreflightCommand += new CommandEventHandler(cmdPrepareRackTransfer_OnPreflightCommand);
            cmdPrepareRackTransfer.OnCommand += new CommandEventHandler(cmdPrepareRackTransfer_OnCommand);

            ICommand cmdRackTransferCompleted = m_DDKMainDevice.CreateCommand("ExternalTransferCompleted", Resources.HID_ExternalTransferCompleted);
            cmdRackTransferCompleted.AuditLevel = (AuditLevel)(Symbol.AC_Control | Symbol.AC_UI | Symbol.AC_Export);

            // Rack type values come from VanquishWritableRackTypes; the parameter is optional, so
            // a completion without it keeps the current tray type.
            ITypeInt rackType = PropertyHelpers.CreateIntFromEnum(m_DriverInfo.DDK, typeof(VanquishWritableRackTypes));

            IIntParameter parRackType = cmdRackTransferCompleted.AddParameter("RackType", Resources.HID_ExternalTransferCompleted_RackType, rackType);
            parRackType.Required = false;

            // Optional error text of up to 256 characters; a non-empty value turns the completion
            // into a failure report.
            ITypeString errorType = m_DriverInfo.DDK.CreateString(256);

            IStringParameter parErrorType = cmdRackTransferCompleted.AddParameter("Error", Resources.HID_ExternalTransferCompleted_Error, errorType);
            parErrorType.Required = false;

            cmdRackTransferCompleted.OnPreflightCommand += new CommandEventHandler(cmdRackTransferCompleted_OnPreflightCommand);
            cmdRackTransferCompleted.OnCommand += new CommandEventHandler(cmdRackTransferCompleted_OnCommand);


            m_rackTransferStatus = PropertyHelpers.CreateIntProperty(m_DriverInfo.DDK, m_DDKMainDevice,
                                                "ExternalRackTransferStatus", Resources.HID_ExternalTransferStatus,
                                                (AuditLevel)(Symbol.AC_Control | Symbol.AC_UI | Symbol.AC_Export),
                                                typeof(EExternalTransferStatus), false);

            // Starting in Idle makes ReadyForInject true right after Init.
            m_rackTransferStatus.Update((int)EExternalTransferStatus.Idle);

            m_DDKMainDevice.OnBroadcast += new BroadcastEventHandler(m_DDKMainDevice_OnBroadcast);
        }

        public String ModuleName()
        {
            return "ExternalRackTransfer";
        }

        public void OnRevoked(IPort_User port)
        {

        }

        public void OnStatusChange(Utils.VanquishCommPackage package)
        {

        }

        /// <summary>
        /// Injection is allowed only in Idle; an active transfer, an error or a property without
        /// value blocks it.
        /// </summary>
        public bool ReadyForInject()
        {
            return (m_rackTransferStatus.Value.HasValue && m_rackTransferStatus.Value.Value == (int)EExternalTransferStatus.Idle);
        }

        /// <summary>
        /// At run start or setup preparation, any status other than Idle latches the error flag and
        /// sets TransferError. The flag is OR-ed, so an earlier error is kept, and the units are
        /// then asked to refresh their readiness.
        /// </summary>
        private void m_DDKMainDevice_OnBroadcast(BroadcastEventArgs args)
        {
            if (args == null) return;
            Broadcast type = args.Broadcast;
            if (type == Broadcast.OnRunBegin || type == Broadcast.OnStateSetupPrepare)
            {
                m_bInErrorState |= !ReadyForInject();

                if (m_bInErrorState)
                    m_rackTransferStatus.Update((int)EExternalTransferStatus.TransferError);

                ForceReadyUpdate();
            }
        }

        /// <summary>
        /// Returns an empty string in Idle, "RackTransferError" on error, the module name while a
        /// transfer is in progress and "Unknown" when the property has no value.
        /// </summary>
        public string NotReadyCause
        {
            get 
            {
                string cause = "";
                if (m_rackTransferStatus.Value.HasValue)
                {
                    switch ((EExternalTransferStatus)m_rackTransferStatus.Value.Value)
                    {
                        case EExternalTransferStatus.Idle:
                            break;
                        case EExternalTransferStatus.TransferError:
                            cause = "RackTransferError";
                            break;
                        case EExternalTransferStatus.TransferInCompletion:
                        case EExternalTransferStatus.ReadyToTransfer:
                        case EExternalTransferStatus.TransferRequested:
                            cause = ModuleName();
                            break;
                    }
                }
                else
                {
                    cause = "Unknown";
                }
                return cause;
            }
        }

        /// <summary>
        /// Returns everything to its starting point: sends an unlock (0) to the table, forgets the
        /// segment, sets Idle, clears the error latch, refreshes readiness and unlocks the
        /// injection units.
        /// </summary>
        internal void Reset()
        {
            TaskLockCarousel(0);
            m_transferRackSegment = null;
            m_rackTransferStatus.Update((int)EExternalTransferStatus.Idle);
            m_bInErrorState = false;
            ForceReadyUpdate();
            LockInjectionUnits(false);
        }

        /// <summary>
        /// The manual, error-latch and Idle checks run in that order, and the first failure writes
        /// an audit error and aborts. TransferRequested is then set before the thread starts, so a
        /// second prepare fails the Idle check.
        /// </summary>
        private void cmdPrepareRackTransfer_OnCommand(CommandEventArgs args)
        {
            if (!CheckForManual(args))
                return;

            if (!CheckForTransferError(args))
                return;

            if (!CheckForCorrectStatus(args, EExternalTransferStatus.Idle, AuditMessages.Error_RackTransfer_NoReadyForTransferStart))
                return;

            m_transferRackSegment = null;
            m_rackTransferStatus.Update((int)EExternalTransferStatus.TransferRequested);
            ForceReadyUpdate();

            IIntParameterValue pposition = args.ParameterValue(args.Command.FindParameter("Position")) as IIntParameterValue;

            PrepareRackTransferInfo prepareInfo = new PrepareRackTransferInfo(pposition?.Value);

            // Example: Position 3 selects c_racksegments[2], "Blue"; without a value the segment
            // stays null.
            if (pposition != null && pposition.Value.HasValue)
                m_transferRackSegment = c_racksegments[pposition.Value.Value - 1];

            // Preparation waits on hardware, so it runs on its own thread and the command handler
            // returns at once.
            System.Threading.Thread OnThreadRun = new System.Threading.Thread(OnThreadPrepareForRackTransfer);
            if (OnThreadRun != null)
                OnThreadRun.Start(prepareInfo);
        }

        /// <summary>
        /// Passes only from ReadyToTransfer and sets TransferInCompletion at once, so a repeated
        /// completion command fails the status check.
        /// </summary>
        private void cmdRackTransferCompleted_OnCommand(CommandEventArgs args)
        {
            if (!CheckForManual(args))
                return;

            if (!CheckForTransferError(args))
                return;

            if (!CheckForCorrectStatus(args, EExternalTransferStatus.ReadyToTransfer, AuditMessages.Error_RackTransfer_NoReadyForTransfer))
                return;

            m_rackTransferStatus.Update((int)EExternalTransferStatus.TransferInCompletion);
            ForceReadyUpdate();

            IIntParameterValue rtpos = args.ParameterValue(args.Command.FindParameter("RackType")) as IIntParameterValue;
            IStringParameterValue perr = args.ParameterValue(args.Command.FindParameter("Error")) as IStringParameterValue;

            // No error text, or an empty one, means success and starts the completion thread.
            // Otherwise the error is latched, TransferError is set, and the table and injection
            // units are unlocked right here.
            if (perr == null || String.IsNullOrEmpty(perr.Value))
            {
                RackTransferCompletedInfo completedInfo = new RackTransferCompletedInfo(rtpos?.Value);
                System.Threading.Thread OnThreadRun = new System.Threading.Thread(OnThreadRackTransferCompleted);
                if (OnThreadRun != null)
                    OnThreadRun.Start(completedInfo);
            }
            else
            {
                m_bInErrorState = true;
                m_DDKMainDevice.AuditMessage(AuditLevel.AC_Error, string.Format(AuditMessages.Error_ExternalRackTransferFailed_F, perr.Value));
                m_rackTransferStatus.Update((int)EExternalTransferStatus.TransferError);
                ForceReadyUpdate();

                TaskLockCarousel(0);
                LockInjectionUnits(false);
            }
        }

        /// <summary>
        /// Runs on a background thread; each pass sleeps 200 ms and the loop ends only when all
        /// injection units are ready and the door counts as closed.
        /// </summary>
        private void OnThreadPrepareForRackTransfer(Object prepareParams)
        {
            m_DDKMainDevice.AuditMessage(AuditLevel.AC_FYI, AuditMessages.Message_RackTransfer_WaitingForInjectionUnitsReady);
            LockInjectionUnits(true);

            Boolean bDoorOpen = false;
            Boolean bStartOpen = m_DriverInfo.Main.LeftDoorOpen;
            DateTime doorTimer = DateTime.UtcNow;

            // If the door was open when waiting began, a closed reading counts only after 2000 ms
            // without an open reading, because doorTimer restarts at each open reading. Example:
            // last seen open at t=1000 ms and closed at t=1200 ms, it is still treated as open
            // until t=3000 ms. If the door began closed, a closed reading counts at once.
            do
            {
                bDoorOpen = m_DriverInfo.Main.LeftDoorOpen;
                if (!bDoorOpen)
                {
                    TimeSpan ts = DateTime.UtcNow - doorTimer;
                    if (bStartOpen && ts.TotalMilliseconds < 2000)
                    {
                        bDoorOpen = true;
                    }
                }
                else
                {
                    doorTimer = DateTime.UtcNow;
                }

                System.Threading.Thread.Sleep(200);
            } while (!InjectionUnitsReadyForTransfer || bDoorOpen);

            m_DDKMainDevice.AuditMessage(AuditLevel.AC_FYI, AuditMessages.Message_RackTransfer_InjectionUnitsReady);

            PrepareRackTransferInfo preparationParams = prepareParams as PrepareRackTransferInfo;
            // The carousel turns only when a position was given; WaitForCarouselCompleted blocks
            // until MoveCarouselCallback clears the rotation flag.
            if (preparationParams != null && preparationParams.MoveRack)
            { 
                TaskMoveCarouselToWindow(preparationParams.RackPosition);
                WaitForCarouselCompleted();
            }
                
            // The table is locked (1) only if the carousel move latched no error, and the thread
            // waits for the lock callback before going on.
            if (!m_bInErrorState)
            {
                TaskLockCarousel(1);
                WaitForLockTaskCompleted();
            }

            // The final status follows the latch; on error the injection units stay locked until
            // Reset, since completion is refused outside ReadyToTransfer.
            if (!m_bInErrorState)
            {
                m_rackTransferStatus.Update((int)EExternalTransferStatus.ReadyToTransfer);
                m_DDKMainDevice.AuditMessage(AuditLevel.AC_FYI, AuditMessages.Message_RackTransfer_ReadyForTransfer);
            }
            else
                m_rackTransferStatus.Update((int)EExternalTransferStatus.TransferError);

            // now waiting for tray transfer on user request
        }

        /// <summary>
        /// Unlocks the table and waits for the callback before starting the barcode scan, then
        /// polls every 50 ms until the scan ends.
        /// </summary>
        private void OnThreadRackTransferCompleted(Object prepareParams)
        {
            m_DDKMainDevice.AuditMessage(AuditLevel.AC_FYI, AuditMessages.Message_RackTransfer_UnlockCarousel);

            TaskLockCarousel(0);
            WaitForLockTaskCompleted();

            m_DriverInfo.Main.TriggerBarcodeScan();
            while (m_DriverInfo.Main.IsBarcodeScanRunning)
                System.Threading.Thread.Sleep(50);

            RackTransferCompletedInfo completionParams = prepareParams as RackTransferCompletedInfo;
            // The rack type is applied only when given and when the tray configuration allows it
            // for the stored segment, which is passed as stored.
            if (completionParams != null && 
                completionParams.RackTypeSet &&
                m_DriverInfo.Main.TrayConfiguration.CheckIfExplicitTrayTypeSetIsAllowed(completionParams.RackType, m_transferRackSegment))
            {
                m_DriverInfo.Main.TrayConfiguration.InternalSetVASTrayType(m_transferRackSegment, completionParams.RackType);
            }

            if (!m_bInErrorState)
            {
                m_rackTransferStatus.Update((int)EExternalTransferStatus.Idle);
                m_DDKMainDevice.AuditMessage(AuditLevel.AC_FYI, AuditMessages.Message_RackTransfer_TransferCompleted);
            }
            else
                m_rackTransferStatus.Update((int)EExternalTransferStatus.TransferError);

            // The injection units are unlocked whether or not an error was latched.
            LockInjectionUnits(false);
        }


        #region Pre Commad Tests
        /// <summary>
        /// Preflight runs the same checks only to write audit errors; a failed manual check does
        /// not stop the later checks here, unlike in the command handler.
        /// </summary>
        private void cmdPrepareRackTransfer_OnPreflightCommand(CommandEventArgs args)
        {
            CheckForManual(args);
            if (!CheckForTransferError(args))
                return;

            CheckForCorrectStatus(args, EExternalTransferStatus.Idle, AuditMessages.Error_RackTransfer_NoReadyForTransferStart);
        }

        private void cmdRackTransferCompleted_OnPreflightCommand(CommandEventArgs args)
        {
            CheckForManual(args);
            if (!CheckForTransferError(args))
                return;

            CheckForCorrectStatus(args, EExternalTransferStatus.ReadyToTransfer, AuditMessages.Error_RackTransfer_NoReadyForTransfer);
        }


        /// <summary>
        /// Applies only to manual ready checks or execution; a status without value passes.
        /// </summary>
        private Boolean CheckForCorrectStatus(CommandEventArgs args, EExternalTransferStatus corrStatus, String errMessage)
        {
            if ((args.RunContext.IsReadyCheck || args.RunContext.IsExecution) && args.RunContext.IsManual)
            {
                if (m_rackTransferStatus.Value.HasValue && m_rackTransferStatus.Value.Value != (int)corrStatus)
                {
                    m_DDKMainDevice.AuditMessage(AuditLevel.AC_Error, errMessage);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// In ready checks and execution the command is refused outside manual control; other
        /// contexts pass.
        /// </summary>
        Boolean CheckForManual(CommandEventArgs args)
        {
            if (args.RunContext.IsReadyCheck || args.RunContext.IsExecution)
            {
                if (!args.RunContext.IsManual)
                {
                    m_DDKMainDevice.AuditMessage(AuditLevel.AC_Error, AuditMessages.Error_PrepareExternalRackTransfer_OnlyManual);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// In ready checks and execution the command is refused while the error latch is set; only
        /// Reset clears it.
        /// </summary>
        Boolean CheckForTransferError(CommandEventArgs args)
        {
            if (args.RunContext.IsReadyCheck || args.RunContext.IsExecution)
            {
                if (m_bInErrorState)
                {
                    m_DDKMainDevice.AuditMessage(AuditLevel.AC_Error, AuditMessages.Error_PrepareExternalRackTransfer_InErrorState);
                    return false;
                }
            }
            return true;
        }
        #endregion

        /// <summary>
        /// Polls every 100 ms until valve switching ends, then sends the move. The rotation flag is
        /// set before sending so that a quick callback clearing it is not overwritten.
        /// </summary>
        private void TaskMoveCarouselToWindow(int posIdx)
        {
            while (m_DriverInfo.Main.ValveSwitching)
            {
                System.Threading.Thread.Sleep(100);
            }

            m_bCarouselInRotation = true;

            VanquishCommPackage package = new VanquishCommPackage("Sampler.TrayToCharger", posIdx, MoveCarouselCallback);
            m_CommLink.TaskSend(package);
        }

        private Boolean m_bCarouselInRotation;

        /// <summary>
        /// Busy only writes an FYI message and leaves the flag set, so waiting goes on until a
        /// later callback. Success clears the flag, while an error or any other result clears it
        /// and latches the error.
        /// </summary>
        void MoveCarouselCallback(VanquishCommPackage cmd)
        {
            if (cmd.Result == ECommunicationResults.Success)
            {
                m_bCarouselInRotation = false;
            }
            else if (cmd.Result == ECommunicationResults.Busy)
            {
                m_DDKMainDevice.AuditMessage(AuditLevel.AC_FYI, AuditMessages.Message_RotateCarouselForRackTransfer);
                return;
            }
            else if (cmd.Result == ECommunicationResults.HasError)
            {
                ParseErrorMessage.ParseAndWriteMessage(m_CommLink, cmd.Response);
                m_DDKMainDevice.AuditMessage(AuditLevel.AC_Error, AuditMessages.Error_RotateCarouselForRackTransfer);
                m_bCarouselInRotation = false;
                m_bInErrorState = true;
            }
            else
            {
                m_bCarouselInRotation = false;
                m_bInErrorState = true;
            }
        }

        private void WaitForCarouselCompleted()
        {
            while (m_bCarouselInRotation)
            {
                System.Threading.Thread.Sleep(50);
            }
        }


        /// <summary>
        /// Called with 1 to lock before a transfer and with 0 to unlock; the waiting flag is set
        /// before sending for the same reason as in TaskMoveCarouselToWindow.
        /// </summary>
        private void TaskLockCarousel(int lockMe)
        {
            m_bWaitingForLock = true;

            VanquishCommPackage package = new VanquishCommPackage("TableLock", lockMe, LockCarouselCallback);
            m_CommLink.TaskSend(package);
        }

        Boolean m_bWaitingForLock;

        /// <summary>
        /// Success passes the integer in the response to the tray configuration's lock property.
        /// Error and any result other than Busy latch the error, and every result, Busy included,
        /// clears the waiting flag.
        /// </summary>
        private void LockCarouselCallback(VanquishCommPackage cmd)
        {
            if (cmd.Result == ECommunicationResults.Success)
            {
                Int32? lockinfo = VanquishUtilities.GetIntParameterFromResponse(cmd.Response);
                m_DriverInfo.Main.TrayConfiguration.UpdateLockProperty(lockinfo);
            }
            else if (cmd.Result == ECommunicationResults.HasError)
            {
                m_DDKMainDevice.AuditMessage(AuditLevel.AC_Error, Int32.Parse(cmd.Value) == 1 ? AuditMessages.Error_PrepareSamplerForTrayMovement : AuditMessages.Error_PrepareSamplerForTrayMovement);
                m_bInErrorState = true;
            }
            else if (cmd.Result != ECommunicationResults.Busy)
            {
                m_bInErrorState = true;
            }
            m_bWaitingForLock = false;
        }

        private void WaitForLockTaskCompleted()
        {
            while (m_bWaitingForLock)
            {
                System.Threading.Thread.Sleep(50);
            }
        }

        /// <summary>
        /// Each non-null injection unit re-evaluates its ready property, so status changes here
        /// become visible through the units.
        /// </summary>
        private void ForceReadyUpdate()
        {
            foreach (IVanquishSampler_InjectionUnit unit in m_DriverInfo.Main.Samplers)
                if (unit != null)
                    unit.ForceReadyPropertyUpdate();
        }

        private void LockInjectionUnits(Boolean bLock)
        {
            foreach (IVanquishSampler_InjectionUnit unit in m_DriverInfo.Main.Samplers)
                if (unit != null)
                    unit.UpdateLockInjectionUnit(bLock);
        }

        /// <summary>
        /// True only when every non-null unit reports ReadyForRackTransfer; with no units it is
        /// true.
        /// </summary>
        private Boolean InjectionUnitsReadyForTransfer
        {
            get 
            {
                Boolean bRes = true;
                foreach (IVanquishSampler_InjectionUnit unit in m_DriverInfo.Main.Samplers)
                    if (unit != null)
                        bRes &= unit.ReadyForRackTransfer;

                return bRes;
            }
        }
    }
}
