/*
 * Checks a batch before it runs, keeps the running sequence preflight, and answers position and
 * volume queries for the current and next injection. When a batch preflight ends, the automatic
 * rack detection checks run first; then, on the core unit only, each sample's method is checked
 * for idle volume assignments. The sequence start, change and end handlers store or clear
 * m_currentSequencePf while holding m_spfSyncObject. The two position and volume getters read that
 * field under the same lock, apply any user barcode position exchange, and let values from the
 * method override those of the sample. UpdateSamplingParamsForNextInjection reads the next
 * sample's method and sends every changed preparation property to the device, with an audit entry
 * for each.
 */
#region Includes

using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Symbols;
using Brimerel.Vanquish.Utils;
using Brimerel.Vanquish.Autosampler.Helper_Classes;
using Brimerel.Vanquish.Autosampler.Interfaces;
using Brimerel.Automation.Motion.Devices.LightweightControllerClient;

#endregion Includes

namespace Brimerel.Vanquish.Autosampler.Modules
{
  internal partial class Vanquish_ModuleSamplerDevice : IVanquishSampler_InjectionUnit
  {

    /// <summary>
    /// Event handler for the batch preflight
    /// </summary>
    /// <param name="args"></param>
    void m_DDKSamplerDevice_OnBatchPreflightEnd(BatchPreflightEventArgs args)
    {
      // Runs on every injection unit, before the core unit test below, so rack detection errors
      // are audited even when the idle volume checks are skipped.
      ValidateAutomaticRackDetectionRun(args.BatchPreflight.Entries);
      // Idle volume checks run only on the core unit, and only when a default idle volume exists
      // to compare against.
      if (!this.IsCore || DefaultIdleVolume == null)
      {
        return;
      }
      // Starts from the device's current idle volume and is moved to each idle volume that a
      // method assigns, so every sample is compared with the value left in effect by the samples
      // before it.
      double? referenceIdleVolume = this.m_prop_IdleVolume.Value;
      IBatchEntryPreflightList samples = args.BatchPreflight.Entries;
      bool warnedWrongIdleVolume = false;
      bool warnedMissingIdleVolume = false;
      // Stays true until the first sample has been handled in the overlapping branch, so the wrong
      // idle volume error can only come from the second sample on.
      bool isOverlappingSequence = true;
      // represent samples and RunContext
      Dictionary<IRunContext, MethodAnalyzer> methodAnalyzers = new Dictionary<IRunContext, MethodAnalyzer>();
      bool hasAnyOverlappingMethod = false;
      foreach (IBatchEntryPreflight item in samples)
      {
        if (!item.RunContext.IsSample) continue;
        if (methodAnalyzers.ContainsKey(item.RunContext) == false)
        {
          MethodAnalyzer mAnalyzer = new MethodAnalyzer(item.RunContext.ProgramSteps, m_DDKSamplerDevice);
          // This first full pass is needed because the second pass must already know, at its first
          // sample, whether any method in the batch overlaps.
          hasAnyOverlappingMethod |= mAnalyzer.IsOverlappingMethod;
          methodAnalyzers[item.RunContext] = mAnalyzer;
        }
      }
      foreach (IBatchEntryPreflight item in samples)
      {
        if (item.RunContext.IsSample == false) continue;
        // Every sample context was added in the first pass, so this lookup succeeds for each
        // sample that reaches it.
        if (methodAnalyzers.ContainsKey(item.RunContext))
        {
          MethodAnalyzer mAnalyzer = methodAnalyzers[item.RunContext];

          // Evaluate if there is a new IdleVolume
          if (hasAnyOverlappingMethod)
          {
            // Example: the reference is 50, sample 1 assigns 50 and sample 2 assigns 100. Sample 2
            // gives newIdleVolume true and raises the error once, because warnedWrongIdleVolume
            // then blocks any repeat.
            bool newIdleVolume = (mAnalyzer.IdleVolume != null && mAnalyzer.IdleVolume != referenceIdleVolume);
            if (!isOverlappingSequence && newIdleVolume && warnedWrongIdleVolume == false)
            {
              string overlapMessage = String.Format(Properties.AuditMessages.Error_WrongIdleVolumeOverlapping, referenceIdleVolume.Value, this.m_prop_IdleVolume.DataType.Unit);
              m_DDKSamplerDevice.AuditMessage(AuditLevel.Error, overlapMessage);
              warnedWrongIdleVolume = true;
            }
            isOverlappingSequence = false;
          }

          // Audit warning messages
          if ((referenceIdleVolume != DefaultIdleVolume)
              && (mAnalyzer.IdleVolume == null) && warnedMissingIdleVolume == false)
          {
            m_DDKSamplerDevice.AuditMessage(AuditLevel.Warning, Properties.AuditMessages.Warning_MissingAssignmentOfIdleVolume);
            warnedMissingIdleVolume = true;
          }
          // Carries a method's idle volume forward to the following samples; samples without an
          // assignment leave the reference as it is.
          if (mAnalyzer.IdleVolume != null)
          {
            referenceIdleVolume = mAnalyzer.IdleVolume;
          }

        }
      }
    }

    /// <summary>
    /// The checks run in order, and the first two end the validation on failure, so a charger
    /// conflict or incomplete custom variables give exactly one error and nothing else is checked.
    /// </summary>
    void ValidateAutomaticRackDetectionRun(IBatchEntryPreflightList samples)
    {
      if (IsChargerConfiguredAndAutomaticRackDetectionDemanded(samples))
      {
        m_DDKSamplerDevice.AuditMessage(AuditLevel.Error, Properties.AuditMessages.Error_ChargerConfiguredAndAutomaticRackDetectionDemanded);
        return;
      }
      // Audit error messages
      if (IsMisconfiguredAutomaticRackDetectionCustomVariables(samples))
      {
        // The two names are passed as format arguments so the message can tell the user which
        // custom variables must exist.
        string message = String.Format(
          Properties.AuditMessages.Error_CustomVariablesNotFullyCreated_F,
          "CM_System_UserBarCode",
          "CM_System_RelativeInjPos");
        m_DDKSamplerDevice.AuditMessage(AuditLevel.Error, message);
        return;
      }

      // not allowing automatic rack detection together with UDP methods 
      ValidateAutomaticRackDetectionDemandedAndUdpMethod(samples);

      // trigger a check on rack availability for demanded barcodes
      int errorCounter = 0;
      // only the first n messages are audited
      List<string> issuedRackIds = new List<string>();
      // Up to four errors are audited one by one; the fifth error audits the too-many-errors
      // message instead and ends the loop, so the rest of the samples are not checked.
      int nMessages = 4;
      foreach (IBatchEntryPreflight item in samples)
      {
        if (item is ISamplePreflight)
        {
          // Samples that do not request automatic rack detection are skipped, and their rackId and
          // relativeInjectPosition outputs are not used.
          if (UserBarCodeRackDetection.IsAutomaticRackDetectionRun((ISamplePreflight)item, out string rackId, out string relativeInjectPosition))
          {
            if (!UserBarCodeRackDetection.IsValidAutomaticRackDetectionRun((ISamplePreflight)item, rackId, relativeInjectPosition, out string message))
            {
              if (++errorCounter > nMessages)
              {
                m_DDKSamplerDevice.AuditMessage(AuditLevel.Error, Properties.AuditMessages.Error_RackGuid_TooManyErrors);
                break;
              }
              else
                m_DDKSamplerDevice.AuditMessage(AuditLevel.Error, message);
            }
            else if (!UserBarCodeRackDetection.IsValidRelativeInjectPositionFormat(relativeInjectPosition))
            {
              if (++errorCounter > nMessages)
              {
                m_DDKSamplerDevice.AuditMessage(AuditLevel.Error, Properties.AuditMessages.Error_RackGuid_TooManyErrors);
                break;
              }
              else
                m_DDKSamplerDevice.AuditMessage(AuditLevel.Error, string.Format(Properties.AuditMessages.Error_RackGuid_InvalidRelativePosition_F, relativeInjectPosition));
            }
            else if (!issuedRackIds.Contains(rackId))
            {
              // focus on the first injection of a series demanding a rackId
              issuedRackIds.Add(rackId);
              m_trayCfg.CheckRackWithGuidAvailability(rackId, this.m_DDKSamplerDevice, false);
            }
          }
        }
      }
    }

    /// <summary>
    /// Only the first ISamplePreflight entry of each run of consecutive samples with the same
    /// method is checked. A method that comes back after another one is checked again and can give
    /// a second error.
    /// </summary>
    void ValidateAutomaticRackDetectionDemandedAndUdpMethod(IBatchEntryPreflightList samples)
    {
      IProgramSteps lastMethod = null;
      foreach (IBatchEntryPreflight item in samples)
      {
        if (item is ISamplePreflight)
        {
          ISamplePreflight sample = (ISamplePreflight)item;
          // Because IProgramSteps is an interface type, this comparison is by reference, so a
          // different instance counts as a new method.
          if (lastMethod != sample.RunContext.ProgramSteps)
          {
            lastMethod = sample.RunContext.ProgramSteps;
            if (IsAutomaticRackDetectionDemandedAndUDPMethod(sample))
            {
              string sequenceName = GetSimpleSequenceName(sample);
              // Joins the injection number and sequence name with the UDP error text, so the audit
              // names the sample that failed.
              string message = String.Format(Properties.AuditMessages.Error_InjectionInSequence_F, sample.Number, sequenceName) +
                String.Format(Properties.AuditMessages.Error_AutomaticRackDetection_NoUDPSupport);
              m_DDKSamplerDevice.AuditMessage(AuditLevel.Error, message);
            }
          }
        }
      }
    }

    /// <summary>
    /// Checks whether a Charger is configured and any one automatic rack detection custom variable is set for the first sample.
    /// Allow exceptionally deactivating automatic rack detection in this case.
    /// </summary>
    /// <param name="samples">Preflights of the current run</param>
    bool IsChargerConfiguredAndAutomaticRackDetectionDemanded(IBatchEntryPreflightList samples)
    {
      // Only the first ISamplePreflight entry is checked, and an empty list returns false at once.
      if (m_DriverInfo.Cfg.ChargerEnabled && samples.Any())
      {
        try
        {
          // First throws InvalidOperationException when no entry is an ISamplePreflight; that case
          // is caught below and returns false.
          return UserBarCodeRackDetection.IsAnyAutomaticRackDetectionCustomVariableSet((ISamplePreflight)samples.First(x => x is ISamplePreflight));
        }
        // Catch if no Sample is in the Preflight
        catch (InvalidOperationException)
        {
          // Nothing to do
        }
      }
      return false;
    }

    bool IsAutomaticRackDetectionDemandedAndUDPMethod(ISamplePreflight sample)
    {
      return UserBarCodeRackDetection.IsAnyAutomaticRackDetectionCustomVariableSet(sample)
        && UDPConsistencyChecks.HasUDPSteps(sample.RunContext.ProgramSteps);
    }


    /// <summary>
    /// Checks whether if not all automatic rack detection custom variables , UserBarcode and RelativeInjectPosition are correctly defined for the first sample
    /// If not allow exceptionally deactivating automatic rack detection, but audit info
    /// </summary>
    /// <param name="samples">Preflights of the current run</param>
    bool IsMisconfiguredAutomaticRackDetectionCustomVariables(IBatchEntryPreflightList samples)
    {
      // Same first-sample pattern as the charger check, but it does not depend on the
      // configuration.
      if (samples.Any())
      {
        try
        {
          return UserBarCodeRackDetection.IsMisconfiguredAutomaticRackDetectionCustomVariables((ISamplePreflight)samples.First(x => x is ISamplePreflight));
        }
        // Catch if no Sample is in the Preflight
        catch (InvalidOperationException)
        {
          // Nothing to do
        }
      }
      return false;
    }

    /// <summary>
    /// Signals to the sampler that a sequence has started 
    /// </summary>
    /// <param name="args"></param>    
    void m_DDKSamplerDevice_OnSequenceStart(SequencePreflightEventArgs args)
    {
      // Set for the whole sequence and cleared again in the sequence end handler.
      m_bValidPositionCheckAtSampleStart = true;

      // Only unit 1 sends Sequence.Start, so a system with several units sends the message once.
      if (m_injectionUnitNumber == 1)
      {
        // only for one unit needed because information is processed in base unit 
        m_CommLink.TaskSend("Sequence.Start");
      }

      // shall prevent inconsistent evaluation of current sequence preflight in 
      // event handlers and calls on key actions which trigger sample preparation
      System.Threading.Monitor.Enter(m_spfSyncObject);
      try
      {
        // Null args leave the previous preflight in place, so the position queries still find it.
        if (args != null)
        {
          // keep the last preflight such that information remains on slots
          // such that it can be catched up after end of sequence
          m_currentSequencePf = args.SequencePreflight;          
        }
      }
      catch
      {
      }
      finally
      {
        // Releasing the lock in finally keeps it from staying held if the assignment throws.
        System.Threading.Monitor.Exit(m_spfSyncObject);
      }
    }

    /// <summary>
    /// Signals to the sampler that a sequence has changed 
    /// </summary>
    /// <param name="args"></param>    
    void m_DDKSamplerDevice_OnSequenceChange(SequencePreflightEventArgs oldSequenceArgs, SequencePreflightEventArgs newSequenceArgs)
    {
      System.Threading.Monitor.Enter(m_spfSyncObject);
      try
      {
        // A null new preflight keeps the old one, so the getters do not lose their data during a
        // change.
        if (newSequenceArgs != null)
        {
          // seemingly sequence stop and start is not done -> need take over information of new sequence preflights
          m_currentSequencePf = newSequenceArgs.SequencePreflight;
        }
      }
      catch
      {
      }
      finally
      {
        System.Threading.Monitor.Exit(m_spfSyncObject);
      }
    }

    /// <summary>
    /// Signals to the sampler that a sequence has stopped
    /// </summary>
    /// <param name="args"></param>    
    void m_DDKSamplerDevice_OnSequenceEnd(SequencePreflightEventArgs args)
    {
      // Clears the flag that the sequence start handler set.
      m_bValidPositionCheckAtSampleStart = false;

      if (m_injectionUnitNumber == 1)
      {
        // only for one unit needed because information is processed in base unit 
        m_CommLink.TaskSend("Sequence.End");
      }

      // Audits an error when the sequence ends while sample preparation is still running or still
      // waiting for an inject response.
      if ((m_SamplingPrepStatus == SamplePreparationStatus.WaitingForInjectResponse)
        || (m_SamplingPrepStatus == SamplePreparationStatus.SamplePrepRunning))
      {
        m_DDKSamplerDevice.AuditMessage(AuditLevel.Error, Properties.AuditMessages.Error_SequenceEnded_PrepPending);
      }

      // shall prevent inconsistent evaluation of current sequence preflight in 
      // event handlers and calls on key actions which trigger sample preparation
      System.Threading.Monitor.Enter(m_spfSyncObject);
      try
      {
        // With null args the stored preflight stays in place even after the sequence has ended.
        if (args != null)
        {
          // no preflight anymore after end of sequence
          m_currentSequencePf = null;
        }
      }
      catch
      {
      }
      finally
      {
        System.Threading.Monitor.Exit(m_spfSyncObject);
      }
    }

    /// <summary>
    /// Checks for the end of CM main device sequence and if still dispensing the next sample
    /// is prepared. This is necessary so that some sample setting can work before the end of 
    /// device sequence.
    /// </summary>    
    bool IsLastSampleOfSequence {
      get {
        bool bRV = false;
        return bRV
          && (SequenceRunning)
          && (m_currentSequencePf != null)
          && (m_currentSequencePf.RunningSample != null)
          && (m_currentSequencePf.Samples != null)
          && (m_currentSequencePf.RunningSample == m_currentSequencePf.Samples[m_currentSequencePf.Samples.Count - 1]);
      }
    }

    /// <summary>
    /// The method returns the injection position and vol of the current injection held in the
    /// current sample preflight.
    /// To be executed in
    ///    Dispense_CallCommandReply_RequestPos
    /// </summary>
    /// <param name="position">Position is the vial of a tray within the maincpus tray triple.</param>
    /// <param name="volume">Volume in ul</param>
    /// <returns></returns>
    public bool GetPositionAndVolumeForThisInjection(out int? position, out double? volume)
    {
      // Both outputs are null on every false return.
      position = null;
      volume = null;

      // The lock keeps the sequence handlers from replacing m_currentSequencePf during this read;
      // early returns inside try still pass through finally and release it.
      System.Threading.Monitor.Enter(m_spfSyncObject);
      try
      {
        if ((m_currentSequencePf == null) || (m_currentSequencePf.RunningSample == null))
        {
          return false;
        }
        int? newPosition;
        // The sample must have a position string that converts to a tray index, and a valid inject
        // volume; otherwise the method returns false.
        if ((false == String.IsNullOrEmpty(m_currentSequencePf.RunningSample.Position))
            && (true == m_trayCfg.PositionStringToCmIndex(m_currentSequencePf.RunningSample.Position, out position)) && (position != null)
            && (IsValidVolume(m_currentSequencePf.RunningSample.InjectVolume)))
        {
          // Called with false here and with true in the next-injection variant. A non-null result
          // replaces the sample's position, and that new position is then checked for
          // injectability.
          newPosition = CheckForUserBarcodePositionExchange(false);
          if (newPosition != null) position = newPosition;
          if (m_trayCfg.InjectPossibleFromThisPosition((int)position, m_DDKSamplerDevice, true) == false)
          {
            return false;
          }

          volume = m_currentSequencePf.RunningSample.InjectVolume;
        }
        else
        {
          return false;
        }

        // Values assigned in the method override those of the sample. A method position also
        // clears newPosition, so no exchange message is audited; a method volume alone keeps that
        // message.
        if (GetPositionAndVolumeFromMethod(m_currentSequencePf.RunningSample.RunContext, out int? methodPosition, out double? methodVolume))
        {
          if (methodPosition != null)
          {
            newPosition = null;
            position = methodPosition;
          }
          if (methodVolume != null)
          {
            volume = methodVolume;
          }
        }

        if (newPosition != null)
        {
          // The message names the prepare command and gives the exchanged position as tray and
          // vial strings joined by a colon.
          m_DDKSamplerDevice.AuditMessage(AuditLevel.Message,
            String.Format(Properties.AuditMessages.Message_RackGuid_PreparePositionExchange_F,
                          this.m_cmd_PrepThisSample.Name,
                          m_trayCfg.GetTrayString((int)newPosition) + ":" + m_trayCfg.GetVialString((int)newPosition)));
        }
      }
      catch(Exception e)
      {
        // Exceptions are audited at Debug level with their stack trace.
        m_DDKSamplerDevice.AuditMessage(AuditLevel.Debug, e.StackTrace);
      }
      finally
      {
        System.Threading.Monitor.Exit(m_spfSyncObject);
      }

      return true;
    }

    /// <summary>
    /// The method returns the injection position and vol of the next injection held in the
    /// current sample preflight.
    /// To be executed in
    /// Dispense_CallCommandReply_ValidatePosAndVol
    /// </summary>
    /// <param name="position">Position is the vial of a tray within the maincpus tray triple.</param>
    /// <param name="volume">Volume in ul</param>
    /// <returns></returns>
    public bool GetPositionAndVolumeForNextInjection(out int? position, out double? volume)
    {
      position = null;
      volume = null;

      System.Threading.Monitor.Enter(m_spfSyncObject);
      try
      {
        // The next sample is at RunningIndex + 1. Example: with three samples and running index 2,
        // the count 3 is not greater than 3, so false is returned; with running index 1, sample 2
        // is used.
        if ((m_currentSequencePf == null)
            || (m_currentSequencePf.Samples == null)
            || (m_currentSequencePf.Samples.Count <= m_currentSequencePf.RunningIndex + 1))
        {
          return false;
        }

        ISamplePreflight nextSample = m_currentSequencePf.Samples[m_currentSequencePf.RunningIndex + 1];
        if (nextSample == null)
        {
          return false;
        }

        int? newPosition;
        if ((false == String.IsNullOrEmpty(nextSample.Position))
            && (true == m_trayCfg.PositionStringToCmIndex(nextSample.Position, out position)) && (position != null)
            && (IsValidVolume(nextSample.InjectVolume)))
        {
          newPosition = CheckForUserBarcodePositionExchange(true);
          if (newPosition != null) position = newPosition;
          if (m_trayCfg.InjectPossibleFromThisPosition((int)position, m_DDKSamplerDevice, true) == false)
          {
            return false;
          }
          volume = nextSample.InjectVolume;
        }
        else
        {
          return false;
        }

        // Unlike the current-injection variant, any position or volume found in the method clears
        // newPosition, so a volume-only method override also suppresses the exchange message.
        if (GetPositionAndVolumeFromMethod(nextSample.RunContext, out int? methodPosition, out double? methodVolume))
        {
          newPosition = null;
          if (methodPosition != null)
          {
            position = methodPosition;
          }
          if (methodVolume != null)
          {
            volume = methodVolume;
          }
        }

        if (newPosition != null)
        {          
          // Written to the next injection's audit trail, because the message belongs to the sample
          // being prepared and not to the one now running.
          AuditMessageToCorrectInjectionAuditTrail(Helper_Classes.InjectionReference.Next, AuditLevel.Message,
            String.Format(Properties.AuditMessages.Message_RackGuid_PreparePositionExchange_F,
                          this.m_cmd_PrepNextSample.Name,
                          m_trayCfg.GetTrayString((int)newPosition) + ":" + m_trayCfg.GetVialString((int)newPosition)));
        }
      }
      catch (Exception e)
      {
        m_DDKSamplerDevice.AuditMessage(AuditLevel.Debug, e.StackTrace);
      }
      finally
      {
        System.Threading.Monitor.Exit(m_spfSyncObject);
      }

      return true;
    }


    /// <summary>
    /// Returns true when an inject position or volume is assigned without a value, either as a
    /// property assignment or as an inject command parameter. Null programSteps count as known.
    /// </summary>
    bool HasUnknownSamplingParameter(IProgramSteps programSteps)
    {
      bool unknownSamplingParameter = false;
      if (programSteps == null)
        return false;
      // Scanning does not stop at the first unknown value; it continues until the first inject
      // command.
      foreach (IProgramStep step in programSteps)
      {
        IPropertyAssignmentStep propertyAssignmentStep = step as IPropertyAssignmentStep;
        if (propertyAssignmentStep != null)
        {
          if (propertyAssignmentStep.Property == m_injectHandler.PositionProperty)
          {
            IIntPropertyValue intPropertyValue = propertyAssignmentStep.Value as IIntPropertyValue;
            if (intPropertyValue != null)
            {
              if (intPropertyValue.Value == null) unknownSamplingParameter = true;
            }
          }
          else if (propertyAssignmentStep.Property == m_injectHandler.VolumeProperty)
          {
            IDoublePropertyValue doublePropertyValue = propertyAssignmentStep.Value as IDoublePropertyValue;
            if (doublePropertyValue != null)
            {
              if (doublePropertyValue.Value == null) unknownSamplingParameter = true;
            }
          }
        }
        ICommandStep commandStep = step as ICommandStep;
        if (commandStep != null)
        {
          if (commandStep.Command == m_injectHandler.InjectCommand)
          {
            IIntParameterValue intparValue = commandStep.ParameterValue(commandStep.Command.FindParameter("Position")) as IIntParameterValue;
            if (intparValue != null)
            {
              if (intparValue.Value == null) unknownSamplingParameter = true;
            }
            IDoubleParameterValue dblparValue = commandStep.ParameterValue(commandStep.Command.FindParameter("Volume")) as IDoubleParameterValue;
            if (dblparValue != null)
            {
              if (dblparValue.Value == null) unknownSamplingParameter = true;
            }
            // Steps after the first inject command are not examined.
            break;
          }
        }
      }
      return unknownSamplingParameter;
    }

    /// <summary>
    /// Returns the position and volume that the method sets before its first inject command. A
    /// later assignment replaces an earlier one, and the inject command parameters, read last, take
    /// precedence over property assignments.
    /// </summary>
    bool GetPositionAndVolumeFromMethod(IRunContext rc, out int? position, out double? volume)
    {
      position = null;
      volume = null;
      // Non-sample contexts give false with both outputs null.
      if (rc == null)
        return false;
      if (!rc.IsSample)
        return false;
      foreach (IProgramStep step in rc.ProgramSteps)
      {
        IPropertyAssignmentStep propertyAssignmentStep = step as IPropertyAssignmentStep;
        if (propertyAssignmentStep != null)
        {
          if (propertyAssignmentStep.Property == m_injectHandler.PositionProperty)
          {
            IIntPropertyValue intPropertyValue = propertyAssignmentStep.Value as IIntPropertyValue;
            if (intPropertyValue != null)
            {
              if (intPropertyValue.Value != null)
              {
                position = intPropertyValue.Value;
              }
            }
          }
          else if (propertyAssignmentStep.Property == m_injectHandler.VolumeProperty)
          {
            IDoublePropertyValue doublePropertyValue = propertyAssignmentStep.Value as IDoublePropertyValue;
            if (doublePropertyValue != null)
            {
              if (doublePropertyValue.Value != null)
              {
                volume = doublePropertyValue.Value;
              }
            }
          }
        }
        ICommandStep commandStep = step as ICommandStep;
        if (commandStep != null)
        {
          if (commandStep.Command == m_injectHandler.InjectCommand)
          {
            IIntParameterValue intparValue = commandStep.ParameterValue(commandStep.Command.FindParameter("Position")) as IIntParameterValue;
            if (intparValue != null)
            {
              if (intparValue.Value != null)
              {
                position = intparValue.Value;
              }
            }
            IDoubleParameterValue dblparValue = commandStep.ParameterValue(commandStep.Command.FindParameter("Volume")) as IDoubleParameterValue;
            if (dblparValue != null)
            {
              if (dblparValue.Value != null)
              {
                volume = dblparValue.Value;
              }
            }
            break;
          }
        }
      }
      // True when at least one of the two values was found, so callers must still check each
      // output for null.
      return (position != null) || (volume != null);
    }

    /// <summary>
    /// Check whether any of the Injector Unit sampling parameter-assignments 
    /// can be found in the method for the next injection and its value changes compared to the 
    /// parameter currently set in the sampler device.
    /// </summary>
    /// <returns></returns>
    bool UpdateSamplingParamsForNextInjection()
    {

      try
      {
        // Uses the same next-sample index rule as GetPositionAndVolumeForNextInjection.
        if ((m_currentSequencePf == null)
            || (m_currentSequencePf.Samples == null)
            || (m_currentSequencePf.Samples.Count <= m_currentSequencePf.RunningIndex + 1))
        {
          return false;
        }

        ISamplePreflight nextSample = m_currentSequencePf.Samples[m_currentSequencePf.RunningIndex + 1];
        if (nextSample == null)
        {
          return false;
        }

        // Unlike the position scan, every step of the method is read, including the steps after
        // the injection.
        foreach (IProgramStep step in nextSample.RunContext.ProgramSteps)
        {
          if (step is IPropertyAssignmentStep)
          {
            IPropertyAssignmentStep propStep = (IPropertyAssignmentStep)step;
            // NeedleHeight owned by the main device goes to the tray configuration's sample
            // height; the same name owned by the sampler goes to m_prop_SampleHeight below.
            if ((propStep.Property.Name == "NeedleHeight") && (propStep.Property.Owner == this.m_DDKMainDevice))
            {
              UpdatePreparingSamplingParam(propStep, m_trayCfg.SampleHeightProperty);
            }
            else if (propStep.Property.Owner == this.m_DDKSamplerDevice)
            {
              // Properties of the sampler that are not listed here are ignored. WashSpeed, Pump
              // and IdleVolume use their own update methods.
              switch (propStep.Property.Name)
              {
                case "DrawSpeed":
                  UpdatePreparingSamplingParam(propStep, this.m_prop_DrawSpeed);
                  break;
                case "DispenseSpeed":
                  UpdatePreparingSamplingParam(propStep, this.m_prop_DispenseSpeed);
                  break;
                case "InjectWashMode":
                  UpdatePreparingSamplingParam(propStep, this.m_prop_InjectWashMode);
                  break;
                case "WashSpeed":
                  UpdatePreparingSamplingWashSpeed(propStep);
                  break;
                case "WashTime":
                  UpdatePreparingSamplingParam(propStep, this.m_prop_InjectWashTime);
                  break;
                case "PunctureOffset":
                  UpdatePreparingSamplingParam(propStep, this.m_prop_PunctureOffset);
                  break;
                case "Pump":
                  this.UpdatePreparingSamplingPumpName(propStep);
                  break;
                case "NeedleHeight":
                  UpdatePreparingSamplingParam(propStep, this.m_prop_SampleHeight);
                  break;
                case "IdleVolume":
                  UpdatePreparingIdleVolume(propStep);
                  break;
                default:
                  break;
              }
            }
          }
        }
      }
      catch (Exception e)
      {
        // Any exception is audited at Debug level and gives false; on a completed scan the method
        // returns true, whether or not any value changed.
        m_DDKSamplerDevice.AuditMessage(AuditLevel.Debug, e.StackTrace);
        return false;
      }
      return true;
    }

    /// <summary>
    /// Sends and audits only when the method assigns a non-null value that differs from the current
    /// one, so an unchanged value gives no device traffic and no audit entry.
    /// </summary>
    private void UpdatePreparingSamplingParam(IPropertyAssignmentStep propStep, Vanquish_PropertyDouble dProp)
    {
      IDoublePropertyValue doublePropertyValue = propStep.Value as IDoublePropertyValue;
      if (doublePropertyValue != null)
      {
        if (doublePropertyValue.Value != null)
        {
          // Check for Change
          if (doublePropertyValue.Value.Value != dProp.Property.Value)
          {
            dProp.SendNewValue(doublePropertyValue.Value.Value);
            ITypeDouble t = dProp.Property.ValueType as ITypeDouble;
            // Builds a format such as "{0:f2}" from the type's digit count; with 2 digits, 1.5
            // becomes "1.50" in the audit text.
            string format = String.Format("{0}0:f{1:d}{2}", "{", t.Digits, "}");
            string sValue = String.Format(format, doublePropertyValue.Value.Value);
            AuditPrepParameterChanged(sValue, dProp.Property, t.Unit);
          }
        }
      }
    }
    /// <summary>
    /// Integer variant: it has the same change check, but the audit text comes from
    /// ConvertPropertyIntValueToString.
    /// </summary>
    private void UpdatePreparingSamplingParam(IPropertyAssignmentStep propStep, Vanquish_PropertyInt iProp)
    {
      IIntPropertyValue intPropertyValue = propStep.Value as IIntPropertyValue;
      if (intPropertyValue != null)
      {
        if (intPropertyValue.Value != null)
        {
          // Check for Change
          if (intPropertyValue.Value.Value != iProp.Property.Value)
          {
            iProp.SendNewValue(intPropertyValue.Value.Value);
            ITypeInt t = iProp.Property.ValueType as ITypeInt;
            string sValue = ConvertPropertyIntValueToString(iProp.Property, intPropertyValue.Value.Value);
            AuditPrepParameterChanged(sValue, iProp.Property, t.Unit);
          }
        }
      }
    }

    /// <summary>
    /// The method's WashSpeed is written to m_prop_WashPumpSpeed through
    /// SendNewWashSpeedPropertyValue under the name "WashPumpSpeed", and it is compared with that
    /// property's current value.
    /// </summary>
    private void UpdatePreparingSamplingWashSpeed(IPropertyAssignmentStep propStep)
    {
      IDoublePropertyValue doublePropertyValue = propStep.Value as IDoublePropertyValue;
      if (doublePropertyValue != null)
      {
        if (doublePropertyValue.Value != null)
        {
          // Check for Change
          if (doublePropertyValue.Value.Value != this.m_prop_WashPumpSpeed.Value)
          {
            SendNewWashSpeedPropertyValue(this.m_prop_WashPumpSpeed, "WashPumpSpeed", doublePropertyValue.Value.Value);
            ITypeDouble t = this.m_prop_WashPumpSpeed.ValueType as ITypeDouble;
            // Formats the value with the type's digit count, as in the double overload above.
            string sValue = String.Format("{0:f" + t.Digits + "}", doublePropertyValue.Value.Value);
            AuditPrepParameterChanged(sValue, this.m_prop_WashPumpSpeed, t.Unit);
          }
        }
      }
    }
  }


}
