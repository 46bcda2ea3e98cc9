namespace Mivotor.DDK.V2.VVWD.EditorPlugIn.MethodTransfer
{
  using Chromeleon.DDK.V2.Driver;
  using Chromeleon.DDK.V2.InstrumentMethodEditor;
  using Chromeleon.DDK.V2.InstrumentMethodEditor.Extensions;
  using Chromeleon.DDK.V2.InstrumentMethodTransfer;
  using Chromeleon.DDK.V2.Symbols;
  using Chromeleon.DDK.V2.Symbols.Client;
  using System;
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.Diagnostics;
  using System.Linq;
  using System.Windows.Forms;
  using System.Windows.Forms.Design;

  using Brimerel.Vanquish.VWD;

  /// <summary>
  /// This class is the user control for the translation page.
  /// </summary>
  public partial class TranslatePageVvwd : UserControl, IInitTransferDevicePage
  {
    #region private data

    private IMethodTransferPage m_MethodTransferPage;

    private ISymbol m_TargetDeviceSymbol;

    private IEditMethod m_EditMethod;

    private readonly UserInfoFlags m_UserInfoFlags;

    private readonly TranslationFlags m_TranslationFlags;
    
    private readonly MethodTransferBase m_MethodTranslation;
    
    /// <summary>
    /// 'Key' is step that must be replaced, 'Int' is new Value
    /// </summary>
    private Dictionary<ISymbolStep, int> m_WavelengthStepsToReplace;

    /// <summary>
    /// The source device symbol
    /// </summary>
    private ISymbol m_SourceDeviceSymbol;

    #endregion private data

    #region methods
    internal TranslatePageVvwd(MethodTransferBase methodTranslation)
    {
      InitializeComponent();

      this.labelHint.Visible = false;

      this.m_UserInfoFlags = new UserInfoFlags();
      
      this.m_TranslationFlags = new TranslationFlags();
      
      this.m_MethodTranslation = methodTranslation;

      // Keyed by step instance, so each source step can be replaced only once per collection run.
      this.m_WavelengthStepsToReplace = new Dictionary<ISymbolStep, int>();
    }

    /// <summary>
    /// By the sequencer started translation mechanism, the method transfer plug in
    /// set the needs in this page.
    /// </summary>
    /// <param name="page">Page for builtin lists support (list csv imports/exports) </param>
    /// <param name="plugInSymbol">Vanquish symbol tree of plug in testing for available
    /// event actions (converts to plug in types)</param>
    /// <param name="editMethod">Method to be translated (read/write access)</param>
    /// <param name="sourceDeviceSymbol">The source device symbol</param>
    public void Initialize(IMethodTransferPage page, ISymbol plugInSymbol, IEditMethod editMethod, ISymbol sourceDeviceSymbol)
    {
      // Trace.Assert also fires in release builds. The source symbol is dereferenced later without
      // further checks.
      Trace.Assert(sourceDeviceSymbol != null);

      this.m_MethodTransferPage = page;
      this.m_SourceDeviceSymbol = sourceDeviceSymbol;
      this.m_TargetDeviceSymbol = plugInSymbol;
      this.m_EditMethod = editMethod;

      if (page is IPageHelpSupport)
      {
        (page as IPageHelpSupport).TopicId = Chromeleon.Help.HelpTopicId.SeqTranslationDialog;
      }

      // hide page and wait for run through translation of transfer actions
      page.Visible = false;

      // Setup page event methods
      page.PageValidationEvent += new EventHandler<PageValidationArgs>(this.OnPageValidationEvent);
      page.PageLeaveEvent += new EventHandler<PageLeaveArgs>(this.OnPageLeaveEvent);
      
      page.Title = Properties.Resources.TranslationUltimateTitle;

      page.Description = string.Format(Properties.Resources.TranslationUltimateDescription, 
                                       this.m_SourceDeviceSymbol == null ? string.Empty : this.m_SourceDeviceSymbol.Name, 
                                       MethodTranslationHelper.GetModelNo(this.m_SourceDeviceSymbol),
                                       this.m_TargetDeviceSymbol == null ? string.Empty : this.m_TargetDeviceSymbol.Name,
                                       MethodTranslationHelper.GetModelNo(this.m_TargetDeviceSymbol));

      this.labelHint.Text = string.Empty;

      // The flags are reset and rebuilt on every Initialize, so warnings from an earlier run do
      // not carry over.
      this.m_UserInfoFlags.ResetAll();
      // Init dereferences both device symbols, so the target symbol must be non-null here even
      // though the description above tolerates null.
      this.m_TranslationFlags.Init(sourceDeviceSymbol, this.m_TargetDeviceSymbol, this.m_EditMethod);
      this.UserInfoFlagSetStatus();

      // Makes the page visible when at least one wavelength exceeds the target maximum. The check
      // below depends on that visibility.
      this.CheckWavelengthSettings(sourceDeviceSymbol, page);

      // [VH-11639] Cleanup and setup actions and messages only if no problems found. Otherwise it's prepared again when page is left
      if (!page.Visible)
      {
        this.CleanupCollectionActionAndMessages();
        this.CollectionActionAndMessages();
      }
    }

    private void OnPageValidationEvent(object sender, PageValidationArgs args)
    {
      if (args.Context == PageEventContext.Next)
      {          
        // Any adaptor whose entered value is still out of range blocks Next. Other navigation
        // contexts are not validated.
        foreach (var control in this.panel1.Controls)
        {
          PropertyRangeAdaptor adaptor = control as PropertyRangeAdaptor;

          if (adaptor != null)
          {
            if (adaptor.ValueIsOutOfRange)
            {
              args.Fail(Properties.Resources.Err_WavelengthValuesOutOfRange);
              return;
            }
          }
        }
      }
    }

    private void OnPageLeaveEvent(object sender, PageLeaveArgs args)
    {
      // Clears the replacement map and all stored actions and messages before they are rebuilt
      // below. Without it, leaving the page a second time would throw in Dictionary.Add on an
      // already known step and would duplicate every action and message.
      this.CleanupCollectionActionAndMessages();
      
      foreach (var control in this.panel1.Controls)
      {
        PropertyRangeAdaptor adaptor = control as PropertyRangeAdaptor;
        
        if (adaptor != null)
        {
          // An action is recorded for every adaptor, including those with no new value.
          this.m_MethodTransferPage.StoredActions.AddPropertyStepAction(
            adaptor.StageName,
            adaptor.Time,
            adaptor.TargetSymbol as INumericProperty,
            adaptor.NewValue);

          if (adaptor.NewValue.HasValue)
          {
            // Must be filled before CollectionActionAndMessages runs, because AnalyzeDcr hands
            // this map to the property controller. The cast truncates, so 599.9 becomes 599.
            // Adaptors without a new value are recorded as actions above but never enter this map.
            this.m_WavelengthStepsToReplace.Add(adaptor.SourceSymbolStep, (int)adaptor.NewValue.Value);
          }
        }
      }

      // Runs only after the replacement map is complete, so the DCR analysis sees the wavelengths
      // the user entered and not the original ones.
      this.CollectionActionAndMessages();
    }

    private void UserInfoFlagSetStatus()
    {
      if (!this.m_TranslationFlags.TargetHasUvLamp || !this.m_TranslationFlags.TargetHasVisLamp)
      {
        // This is an else-if chain, so at most one lamp warning is raised. A missing vis lamp
        // takes precedence when both lamps are missing on the target.
        if (!this.m_TranslationFlags.TargetHasVisLamp && this.m_TranslationFlags.SourceHasVisLamp && this.m_TranslationFlags.EditMethodHasVisibleLampProperties)
        {
          this.m_UserInfoFlags.WarnTargetHasUvLampButNoVisLamp = true;
        }
        else if (!this.m_TranslationFlags.TargetHasUvLamp && this.m_TranslationFlags.SourceHasUvLamp && this.m_TranslationFlags.EditMethodHasUvLampProperties)
        {
          this.m_UserInfoFlags.WarnTargetHasVisLampButNoUvLamp = true;
        }
      }

      if (this.m_TranslationFlags.SourceHasDac && !this.m_TranslationFlags.TargetHasDac && this.m_TranslationFlags.EditMethodHasDacProperties)
      {
        this.m_UserInfoFlags.WarnDacPropertiesToBeRemoved = true;
      }

      // [VH-3513] target has only vis lamp, but method has uv lamp wavelengths (<= 345 nm), create an error
      if (this.m_TranslationFlags.TargetHasVisLamp && !this.m_TranslationFlags.TargetHasUvLamp && this.m_TranslationFlags.EditMethodHasWavelengthsBelowEqual345Nm)
      {
        this.m_UserInfoFlags.ErrWavelengthRangeVisLamp = true;
      }

      // If there are multiple channel acquisitions and one UV/VIS channel acquisition, that differ in one 
      // of the waveform settings (Wavelength, ScanStartWavelength or ScanEndWavelength), there is a warning 
      // message that adapting is not easy to handle and may lead to some manual checks in the method. 
      Dictionary<string, string> assignedChanels = this.GetUsedUvVisChannelTranslation();

      // Counts acquired source channels that have a non-empty default target path.
      int count = 0;

      foreach (KeyValuePair<string, string> item in assignedChanels)
      {
        if (!string.IsNullOrEmpty(item.Value))
        {
          ++count;
        }
      }

      // Requires wavelength switching after the first acquisition and more than one mapped
      // channel.
      if (this.m_TranslationFlags.IsWavelengthSwitchingAfterAcqOn && count > 1)
      {
        this.m_UserInfoFlags.WarnWavelengthSwitchesWhileMultichannelAcquisition = true;
      }
    }

    private void CleanupCollectionActionAndMessages()
    {
      this.m_WavelengthStepsToReplace.Clear();

      // Removes every stored action and message on the page, so a rerun starts from empty lists.
      this.m_MethodTransferPage.StoredActions.RemoveAll();
      this.m_MethodTransferPage.Messages.Clear();
    }

    /// <summary>
    /// Translates method parts and collects actions
    /// </summary>
    private void CollectionActionAndMessages()
    {
      // [VS-2144] Standby: Analyze method and 'calculate' actions
      List<IMethodTransferAction> transferActionsStandby = this.AnalyzeStandby(this.m_TargetDeviceSymbol, this.m_EditMethod, this.m_SourceDeviceSymbol);

      if (transferActionsStandby != null && transferActionsStandby.Count > 0)
      {
        // Add to translation page warnings and actions
        foreach (IMethodTransferAction action in transferActionsStandby)
        {
          this.m_MethodTransferPage.StoredActions.AddAction(action);
        }
      }

      // UDAD/UVWD/VDAD/VVWD
      if (this.m_TranslationFlags.EditMethodHasScanSpeed)
      {
        this.m_MethodTranslation.TranslateSymbolValueScanSpeed(this.m_MethodTransferPage, this.m_SourceDeviceSymbol, this.m_TargetDeviceSymbol, this.m_EditMethod);
      }

      // UDAD/UVWD/VDAD/VVWD
      if (this.m_TranslationFlags.EditMethodHasBaselineBehavior)
      {
        this.m_MethodTranslation.TranslateSymbolValueBaselineBehavior(this.m_MethodTransferPage, this.m_SourceDeviceSymbol, this.m_TargetDeviceSymbol, this.m_EditMethod);
      }
      
      // UDAD/UVWD/VDAD/VVWD: DCR MAX Increase to e.g. 80 Hz only prompting on send to Vanquish: Info and warning should happen regardless of the setting.
      List<IMethodTransferAction> transferActions = this.AnalyzeDcr(this.m_TargetDeviceSymbol, this.m_EditMethod, this.m_SourceDeviceSymbol, SeparationMethodStage.DeviceCommands);
      // Stays null when the instrument setup DCR needs no change. The checks below then use the
      // DCR already in the method.
      double? dcr = null;
      if (transferActions != null && 1 <= transferActions.Count)
      {
        // AnalyzeDcr only creates TranslationActionStepChangeValue actions, so this cast holds.
        // Only the first action's value is used, taken from the instrument setup stage.
        dcr = (transferActions[0] as TranslationActionStepChangeValue).Value;
      }

      // Any validation error from the DCR, response time and peak width combination switches to
      // recalculating RT and PW. Otherwise the plain DCR adaptation and time constant correction
      // in the else branch apply.
      if (CheckTranslationOfDcrRtRaisingInfo(this.m_SourceDeviceSymbol, this.m_EditMethod, dcr).Count > 0)
      {
        // Transfer new DCR dependent props
        AssignNewDcrRtPw(this.m_MethodTransferPage, this.m_SourceDeviceSymbol, this.m_TargetDeviceSymbol,
          this.m_EditMethod, dcr);

        // UDAD/UVWD/VDAD/VVWD: Add warning that instrument dependent method values will be removed and transferred to client
        // [VHPS-3060] text; [VH-11286] add new permanency level to message
        this.m_MethodTransferPage.Messages.AddMessage(AuditLevel.Warning, string.Format(Properties.Resources.WarningRemoveDcrTcPwAfterInstrumentSetupStage));

        // After all the new values are known the DcrTcPw can be removed
        this.m_MethodTransferPage.StoredActions.AddAction(new TranslationAction(TranslationActionTypes.RemoveDcrTcPwAfterInstrumentSetupStage));
      }
      else
      {
        // UDAD/UVWD/VDAD/VVWD: Perfom DCR check
        List<IMethodTransferAction> transferActionsDcr = this.AnalyzeDcr(this.m_TargetDeviceSymbol, this.m_EditMethod, this.m_SourceDeviceSymbol);
        if (transferActionsDcr != null && transferActionsDcr.Count > 0)
        {
          // message
          this.m_MethodTransferPage.Messages.AddMessage(AuditLevel.Warning, Properties.Resources.Warn_DataCollectionRate_WillBeAdapted);

          // add actions
          foreach (IMethodTransferAction action in transferActionsDcr)
          {
            this.m_MethodTransferPage.StoredActions.AddAction(action);
          }
        }

        // UDAD/UVWD/VDAD/VVWD: Time constant > 0. 
        if (this.m_TranslationFlags.EditMethodHasTimeConstant)
        {
          this.m_MethodTransferPage.Messages.AddMessage(AuditLevel.Warning, string.Format(Properties.Resources.WarningCorrectResponseTime));
          // Reached only when the DCR, RT and PW check raised nothing. The response time is then
          // corrected by a factor instead of being recalculated.
          this.m_MethodTransferPage.StoredActions.AddAction(new TranslationAction(TranslationActionTypes.CorrectResponseTimeByFactor));
        }
      }      
      // Fill up table with information what to expect after translation
      // a.) Print information about source device
      string commercialNameSource = this.GetCommercialName(this.m_SourceDeviceSymbol);        
      // b.) Print information about target device
      string commercialNameTarget = this.GetCommercialName(this.m_TargetDeviceSymbol);

      // Collect additional messages for user
      this.AddUserInfoMessages(this.m_MethodTransferPage, commercialNameSource, commercialNameTarget);           
    }   
  
    private void AddUserInfoMessages(IMethodTransferPage page, string commercialNameSource, string commercialNameTarget)
    {
        if (this.m_UserInfoFlags.WarnWavelengthSwitchesWhileMultichannelAcquisition)
        {
          //// VH-3512 Method with multiple wavelength switching and current device is in multichannel acquisition mode.
          page.Messages.AddMessage(AuditLevel.Error, string.Format(Properties.Resources.Error_MethodWavelengthSwitchingMultipleChannelAcquisition, commercialNameSource, commercialNameTarget));
        }

        // [VH-3513] target has only vis lamp, but method has uv lamp wavelengths (<= 345 nm)                
        if (this.m_UserInfoFlags.ErrWavelengthRangeVisLamp)
        {
          page.Messages.AddMessage(AuditLevel.Warning, Properties.Resources.Warn_WavelengthRangeNoVisLampConfigured);
        }

        //// VH-3508 source device has vis lamp, target device has none, and method uses vis lamp properties
        if (this.m_UserInfoFlags.WarnTargetHasUvLampButNoVisLamp)
        {
          page.Messages.AddMessage(AuditLevel.Warning, string.Format(Properties.Resources.Warn_TargetHasUvLampButNoVisLamp, commercialNameSource, commercialNameTarget));
        }

        //// VH-3508 source device has uv lamp, target device has none, and method uses uv lamp properties
        if (this.m_UserInfoFlags.WarnTargetHasVisLampButNoUvLamp)
        {
          page.Messages.AddMessage(AuditLevel.Warning, string.Format(Properties.Resources.Warn_TargetHasVisLampButNoUvLamp, commercialNameSource, commercialNameTarget));
        }

        //// VH-3508 source device has dac, target device doesn't, and method uses dac properties
        if (this.m_UserInfoFlags.WarnDacPropertiesToBeRemoved)
        {
          page.Messages.AddMessage(AuditLevel.Warning, string.Format(Properties.Resources.Warn_TargetDacPropertiesToBeRemoved, commercialNameSource, commercialNameTarget));  
        }
    }

    /// <summary>
    /// Assigns DCR, calculates new PW and RT properties
    /// </summary>
    /// <param name="page">MethodTransferPage</param>
    /// <param name="sourceMainDevice">mainSymbol of source device</param>
    /// <param name="targetMainDevice">mainSymbol of target device</param>
    /// <param name="editMethod">Instrument method</param>
    /// <param name="newDcr">New DCR value, if it has to be changed</param>
    private void AssignNewDcrRtPw(IMethodTransferPage page, ISymbol sourceMainDevice, ISymbol targetMainDevice, IEditMethod editMethod, double? newDcr)
    {      
      ISymbol sourceSymbolDcr = sourceMainDevice.Child("Data_Collection_Rate");                
      ISymbol sourceSymbolTc = sourceMainDevice.Child("TimeConstant");
      ISymbol sourceSymbolRt = sourceMainDevice.Child("ResponseTime");                    
      ISymbol sourceSymbolPw = sourceMainDevice.Child("PeakWidth");

      List<ISymbolStep> stepListDcr = null;
      List<ISymbolStep> stepListTc = null;
      List<ISymbolStep> stepListRt = null;
      List<ISymbolStep> stepListPw = null;

      if (sourceSymbolDcr != null)
      {
        stepListDcr = Utils.ScriptGetAllSymbolSteps(editMethod, sourceSymbolDcr.Path, SeparationMethodStage.DeviceCommands);        
      }

      if (sourceSymbolTc != null)
      {
        stepListTc = Utils.ScriptGetAllSymbolSteps(editMethod, sourceSymbolTc.Path, SeparationMethodStage.DeviceCommands);
      }

      if (sourceSymbolRt != null)
      {
        stepListRt = Utils.ScriptGetAllSymbolSteps(editMethod, sourceSymbolRt.Path, SeparationMethodStage.DeviceCommands);
      }

      if (sourceSymbolPw != null)
      {
        stepListPw = Utils.ScriptGetAllSymbolSteps(editMethod, sourceSymbolPw.Path, SeparationMethodStage.DeviceCommands);
      }
      
      double? dcrNew = null;
      double? pwNew = null;
      double? rtNew = null;

      if (newDcr.HasValue)
      {
        dcrNew = newDcr;
        // newDcr comes from an action on a DCR step in the instrument setup stage, so at least one
        // DCR step is expected here.
        page.StoredActions.AddAction(new TranslationActionStepChangeValue(stepListDcr[0], this.m_TargetDeviceSymbol.Child("Data_Collection_Rate") as INumericProperty, dcrNew, 0));
      }
      else if (stepListDcr != null && 0 < stepListDcr.Count)
      {
        dcrNew = MethodTranslationHelper.ExtractDoubleValue(stepListDcr[0]);        
      }

      if (dcrNew.HasValue)
      {
        ISymbol targetSymbolDcr = targetMainDevice.Child("Data_Collection_Rate");
        ISymbol targetSymbolRt = targetMainDevice.Child("ResponseTime");
        ISymbol targetSymbolPw = targetMainDevice.Child("PeakWidth");
        ISymbol targetSymbolModelType = targetMainDevice.Child("ModelType");

        // calculate new possible pw and rt from import DCR        
        DcrCalculatorVVWD calculator = new DcrCalculatorVVWD(targetSymbolDcr as INumericProperty, targetSymbolRt as INumericProperty, targetSymbolPw as INumericProperty, targetSymbolModelType as INumericProperty, editMethod);
        // The invariant culture keeps '.' as the decimal separator, so 12.5 is passed as "12.5"
        // and not "12,5".
        calculator.CalcFromDcr(dcrNew.Value.ToString(System.Globalization.CultureInfo.InvariantCulture));
        pwNew = calculator.CalcPeakWidth();
        rtNew = calculator.CalcResponseTime();

        // An existing PW step is changed in place. Otherwise the target's default property value
        // is set.
        if (stepListPw != null && 0 < stepListPw.Count)
        {
          page.StoredActions.AddAction(new TranslationActionStepChangeValue(stepListPw[0], this.m_TargetDeviceSymbol.Child("PeakWidth") as INumericProperty, pwNew, 0));
        }
        else
        {
          // instrument method has no pw step (maybe instrument was not connected / online) so property is changed in default instrument method
          page.StoredActions.AddPropertyStepAction(targetSymbolPw as INumericProperty, pwNew);
        }

        if (stepListRt != null && 0 < stepListRt.Count)
        {          
          page.StoredActions.AddAction(new TranslationActionStepChangeValue(stepListRt[0], this.m_TargetDeviceSymbol.Child("ResponseTime") as INumericProperty, rtNew, 0));
        }
        else
        {
          // instrument method has no rt step (maybe instrument was not connected / online) so property is changed in default instrument method
          page.StoredActions.AddPropertyStepAction(targetSymbolRt as INumericProperty, rtNew);                   
        }       
      }

      // Dcr not available in method, but tc available that will lead to an overtaking of rt from client
      if (!dcrNew.HasValue && stepListTc != null && 0 < stepListTc.Count)
      {        
        double? tcNew = MethodTranslationHelper.ExtractDoubleValue(stepListTc[0]);
        if (tcNew.HasValue)
        {
          // The response time is 2.2 times the time constant, so a time constant of 0.5 gives 1.1.
          rtNew = tcNew.Value * 2.2;
        }

        if (rtNew.HasValue)
        {
          page.StoredActions.AddAction(new TranslationActionStepChangeValue(stepListTc[0], this.m_TargetDeviceSymbol.Child("ResponseTime") as INumericProperty, rtNew, 0));          
        }     
      }
    }

    /// <summary>
    /// Checks whether instrument is maybe in open stopped flow mode by checking method settings with STBY=1 or just from LightSource_Shutter settings.
    /// </summary>
    /// <returns>Actions</returns>
    private List<IMethodTransferAction> AnalyzeStandby(ISymbol plugInSymbol, IEditMethod editMethod, ISymbol sourceDeviceSymbol)
    {
      List<IMethodTransferAction> transferActionsStandby = new List<IMethodTransferAction>();

      if ((plugInSymbol == null) || (editMethod == null) || (sourceDeviceSymbol == null))
      {
        // Callers treat null the same as an empty list.
        return null;
      }

      foreach (IStage stage in editMethod.Stages)
      {
        foreach (ITimeStep timeStep in stage.TimeSteps)
        {
          // how often Standby is used in this time step
          int numberOfStandbyUsageInSameTimeStepOfStandby = 0;

          foreach (ISymbolStep symbolStep in timeStep.SymbolSteps)
          {
            if ((symbolStep != null) && (symbolStep.Symbol != null) && (symbolStep.Symbol.Name == "Standby"))
            {
              // [VHPS-5025]
              IMethodTransferAction action = TranslateStandby(symbolStep, this.m_TargetDeviceSymbol, numberOfStandbyUsageInSameTimeStepOfStandby);

              if (action != null)
              {
                transferActionsStandby.Add(action);
              }
              
              // Incremented even when no action was created, keeping the index equal to the step's
              // position among Standby steps.
              ++numberOfStandbyUsageInSameTimeStepOfStandby;
            }
          }
        }
      }

      return transferActionsStandby;      
    }

    /// <summary>
    /// [VHPS-5025] if source device has Standby in it's method check for translation to sibling element - if translation available then do translation; 
    /// [VHPS-5026] let user know the result of this
    /// </summary>
    private TranslationActionStepChangeValue TranslateStandby(ISymbolStep sourceSymbolStep, ISymbol targetSymbol, int numOccurrenceInSameTimeStepOfStandby)
    {
      double? newValue = null;
      IPropertyStep source = sourceSymbolStep as IPropertyStep;

      double? oldValue = MethodTranslationHelper.ExtractDoubleValue(sourceSymbolStep);

      // [VHPS-5025] Iff value is 0 or 1, then there's a translation, else not
      if (source.ValueExpression.ValueAsConstantDouble.HasValue)
      {
        // Only constant values 0 and 1 translate. Any other value, or a non-constant expression,
        // produces no action.
        if (oldValue == 0.0)
        {
          newValue = 0.0;
        }
        else if (oldValue == 1.0)
        {
          newValue = 1.0;
        }
      }

      // Without a numeric Shutter property on the target, no Standby step is translated.
      INumericProperty targetNumeric = targetSymbol == null ? null : targetSymbol.Child("Shutter") as INumericProperty;

      // We need old value('LightSource_Shutter'[STBY] = x) and new value 'Shutter'=x for this action
      if (oldValue != null && targetNumeric != null && newValue != null)
      {
        return new TranslationActionStepChangeValue(
          source,
          this.m_TargetDeviceSymbol.Child("Shutter") as INumericProperty,
          newValue,
          numOccurrenceInSameTimeStepOfStandby);
      }

      return null;
    }

    /// <summary>
    /// Gets UDAD/VDAD/UVWD/VVWD some model number
    /// </summary>
    /// <param name="root">The Vanquish root symbol</param>
    /// <returns>returns an empty string if there is no model number</returns>
    private string GetCommercialName(ISymbol root)
    {
      if (root == null)
      {
        return string.Empty;
      }

      // A missing or non-string ModelNo yields an empty name in the messages.
      IStringProperty name = root.Child("ModelNo") as IStringProperty;
      if (name != null)
      {
        return name.Value;
      }

      return string.Empty;
    }

    /// <summary>
    /// Finds actions according to DCR issue and value range problem. Actions guarantee,
    /// that all wavelengths in the method can be used on PDADs with e.g. wavelength Max = 400nm
    /// </summary>
    /// <param name="plugInSymbol">Vanquish symbol tree of plug in testing for available
    /// event actions (converts to plug in types)</param>
    /// <param name="editMethod">Method to be translated (read/write access)</param>
    /// <param name="sourceDeviceSymbol">Source device symbol of imported method</param>
    /// <param name="stage">Optionally. If stage is not known, all stages are used.</param>
    /// <returns>Actions to guarantee DCR limitation and value range limitation</returns>
    private List<IMethodTransferAction> AnalyzeDcr(ISymbol plugInSymbol,
      IEditMethod editMethod, ISymbol sourceDeviceSymbol, SeparationMethodStage? stage = null)
    {
      if ((plugInSymbol == null) || (editMethod == null) || (sourceDeviceSymbol == null))
      {
        return null;
      }

      List<IMethodTransferAction> transferActions = new List<IMethodTransferAction>();

      // Gets used channels list
      List<Channel> uvVisChannelUsed = MethodTranslationHelper.GetSourceUvVisChannelsAcquiring(sourceDeviceSymbol, editMethod);
          
      // prepare property controller and try to write new symbol (within actions collection)
      MethodPropertyController propertyController = new MethodPropertyController(plugInSymbol, sourceDeviceSymbol, uvVisChannelUsed);      

      // Initializes controller symbols
      propertyController.InitializePropertiesForSyntaxCheck(plugInSymbol, editMethod, this.m_WavelengthStepsToReplace);

      IEnumerable<ITimeStep> allTimeSteps = null;
      if (stage != null)
      {
        allTimeSteps = editMethod.Stages.GetStage((SeparationMethodStage)stage).TimeSteps;
      }
      else
      {
        // Get all method wavelengths and base on them the max dcr value
        allTimeSteps = editMethod.Stages.GetAllTimeSteps();
        // Null means there are no time steps, so there is no DCR work. The caller treats null like
        // an empty result.
        if (allTimeSteps == null)
        {
          return null;
        }
      }

      // Materialized once so that both passes below walk the same sequence of time steps.
      List<ITimeStep> allList = allTimeSteps.ToList();

      foreach (ITimeStep timeStep in allList)
      {
        foreach (ISymbolStep timeStepStep in timeStep.SymbolSteps)
        {
          // Each step is tracked first and then checked. The check scope follows the stage
          // argument, either instrument setup only or all stages.
          propertyController.TrackSteps(timeStepStep, sourceDeviceSymbol);

          if (stage != null)
          {
            propertyController.CheckInInstrumentSetupStage();
          }
          else
          {
            propertyController.CheckAllStages();
          }
        }
      }

      // Find minimum
      double? candidateTrsh = null;
      // Keeps the smallest calculated maximum. A null entry is taken only while no candidate
      // exists and is replaced by the next value. For example, {null, 80, 40, 100} gives 40.
      foreach (double? dcr in propertyController.CalculatedMaxDcr)
      {
        if (!candidateTrsh.HasValue || dcr < candidateTrsh)
        {
          candidateTrsh = dcr;
        }
      }

      // Setup transfer actions (VH-3509, VH-3510)
      foreach (ITimeStep timeStep in allList)
      {
        // The occurrence index restarts for every time step.
        int counter = 0;
        foreach (ISymbolStep timeStepStep in timeStep.SymbolSteps)
        {            
          IPropertyStep propStep = timeStepStep as IPropertyStep;   
          if (propStep != null)
          {
            INumericSymbolValue symbolValue = propStep.SymbolValue as INumericSymbolValue;
            if (symbolValue != null)
            {
              if (timeStepStep.Symbol.Name.Equals("Data_Collection_Rate"))
              {
                if (symbolValue.Value != null && candidateTrsh != null)
                {
                  // No problem
                  bool isValid = candidateTrsh >= symbolValue.Value.Value && IsInLegalValues(this.m_TargetDeviceSymbol.Child("Data_Collection_Rate"), symbolValue.Value.Value);

                  if (!isValid)
                  {
                    double? newValue = GetRoundUpToClosestDcrInRange(this.m_TargetDeviceSymbol.Child("Data_Collection_Rate"), symbolValue.Value.Value, candidateTrsh.Value);
                    if (newValue != null)
                    {
                      // Add translation action step change value: insert relevant derived method property (DCR)      
                      transferActions.Add(new TranslationActionStepChangeValue(propStep, this.m_TargetDeviceSymbol.Child("Data_Collection_Rate") as INumericProperty, newValue, counter));
                    }
                  }
                }                
                
                // Counts only numeric DCR steps within this time step, whether or not an action
                // was created. The index passed above is therefore the step's position among DCR
                // steps in its time step.
                ++counter;
              }
            }
          }
        }
      }

      // Return collection of actions
      return transferActions;
    }

    private bool IsInLegalValues(ISymbol symbol, double value)
    {
      // Returns false for non-numeric symbols and for properties without discrete values.
      bool valid = false;

      INumericProperty numericProperty = symbol as INumericProperty;
      if (numericProperty != null)
      {
        if (numericProperty.DataType.DiscreteValues != null)
        {
          IDiscreteValue<double> dVal = numericProperty.DataType.DiscreteValues.Find(value);
          if (dVal != null)
          {
            valid = true;
          }
        }
      }

      return valid;
    }

    private double? GetRoundUpToClosestDcrInRange(ISymbol symbol, double valueToBeValidated, double maxPossibleDcr)
    {
      bool valid = false;

      INumericProperty numericProperty = symbol as INumericProperty;
      if (numericProperty != null)
      {
        IDiscreteValue<double> dVal = numericProperty.DataType.DiscreteValues.Find(valueToBeValidated);
        if (dVal != null)
        {
          valid = true;
        }

        // Values above the maximum return the maximum itself, without checking it against the
        // discrete list.
        if (valueToBeValidated > maxPossibleDcr)
        {
          return maxPossibleDcr;
        }

        if (valid)
        {
          return valueToBeValidated;
        }

        // Takes the first discrete value in enumeration order that is at or above the input and
        // not above the maximum. It rounds up only if DiscreteValues is in ascending order. For
        // example, {1, 2, 5, 10, 20, 50, 100} with maximum 50 and input 7 gives 10.
        List<IDiscreteValue<double>> list = numericProperty.DataType.DiscreteValues.Where(value => value.Value <= maxPossibleDcr).ToList();
        foreach (IDiscreteValue<double> value in list)
        {
          if (value.Value - valueToBeValidated >= 0.0)
          {
            return value.Value;
          }
        }

        // When no allowed value reaches the input, the last value not above the maximum is used.
        // When none lies at or below the maximum, the result is null and no action is created.
        if (list.Count > 0)
        {
          return list.Last().Value;
        }
      }

      return null;
    }


    private List<ValidationError> CheckTranslationOfDcrRtRaisingInfo(ISymbol sourceMainDevice, IEditMethod editMethod, double? newDcr = null)
    {      
      ISymbol sourceSymbolDcr = sourceMainDevice.Child("Data_Collection_Rate");
      ISymbol sourceSymbolTc = sourceMainDevice.Child("TimeConstant");
      ISymbol sourceSymbolRt = sourceMainDevice.Child("ResponseTime");
      ISymbol sourceSymbolPw = sourceMainDevice.Child("PeakWidth");

      List<ISymbolStep> stepListDcr = null;
      List<ISymbolStep> stepListTc = null;
      List<ISymbolStep> stepListRt = null;
      List<ISymbolStep> stepListPw = null;

      if (sourceSymbolDcr != null)
      {
        stepListDcr = Utils.ScriptGetAllSymbolSteps(editMethod, sourceSymbolDcr.Path, SeparationMethodStage.DeviceCommands);
      }

      if (sourceSymbolTc != null)
      {
        stepListTc = Utils.ScriptGetAllSymbolSteps(editMethod, sourceSymbolTc.Path, SeparationMethodStage.DeviceCommands);
      }

      if (sourceSymbolRt != null)
      {
        stepListRt = Utils.ScriptGetAllSymbolSteps(editMethod, sourceSymbolRt.Path, SeparationMethodStage.DeviceCommands);
      }

      if (sourceSymbolPw != null)
      {
        stepListPw = Utils.ScriptGetAllSymbolSteps(editMethod, sourceSymbolPw.Path, SeparationMethodStage.DeviceCommands);
      }

      double? dcrNew = null;
      double? pwNew = null;      
      double? rtNew = null;

      if (newDcr.HasValue)
      {
        dcrNew = newDcr;
      }
      else if (stepListDcr != null && 0 < stepListDcr.Count)
      {
        dcrNew = MethodTranslationHelper.ExtractDoubleValue(stepListDcr[0]);        
      }

      if (stepListPw != null && 0 < stepListPw.Count)
      {
        pwNew = MethodTranslationHelper.ExtractDoubleValue(stepListPw[0]);
      }
      
      if (stepListRt != null && 0 < stepListRt.Count)
      {
        rtNew = MethodTranslationHelper.ExtractDoubleValue(stepListRt[0]);
      }
      else if (stepListTc != null && 0 < stepListTc.Count)
      {             
        double? tcNew = MethodTranslationHelper.ExtractDoubleValue(stepListTc[0]);
        if (tcNew.HasValue)
        {
          // Uses the same 2.2 factor as AssignNewDcrRtPw. A ResponseTime step takes precedence
          // over a TimeConstant step.
          rtNew = tcNew.Value * 2.2;
        }        
      }

      // A non-empty result makes CollectionActionAndMessages recalculate RT and PW.
      return MethodTranslationHelper.ValidateDCR_ResponseTime(dcrNew, rtNew, pwNew);
    }

    private Dictionary<string, string> GetUsedUvVisChannelTranslation()
    {
      Dictionary<string, string> assignedChanels = new Dictionary<string, string>();

      List<Channel> sourceUvVisChannelList = MethodTranslationHelper.GetSourceUvVisChannelsAcquiring(this.m_SourceDeviceSymbol, this.m_EditMethod);

      foreach (Channel channel in sourceUvVisChannelList)
      {
        // Only channels that are acquired are mapped.
        if (channel.IsAcquired)
        {
          string assignedEquivalent = this.m_MethodTransferPage.DefaultTargetDevicePath(channel.Path);
          // Dictionary.Add throws if two acquired channels share a path.
          assignedChanels.Add(channel.Path, assignedEquivalent);
        }
      }

      return assignedChanels;
    }

    /// <summary>
    /// Goes through all stages and time steps to create PropertyRangeAdaptor for given Property.
    /// </summary>
    /// <param name="sourceNumericProperty">Property to check for and create new PropertyRangeAdaptors</param>
    /// <returns>IEnuerable with PropertyRangeAdaptors</returns>
    private IEnumerable<PropertyRangeAdaptor> CreatePropertyRangeAdaptors(INumericProperty sourceNumericProperty)
    {                        
      // Search for PropertySteps with the given Property and iterate over all time and stage steps
      foreach (IStage stage in this.m_EditMethod.Stages)
      {
        foreach (ITimeStep timeStep in stage.TimeSteps)
        {                
          // Paths are compared exactly, so differing case does not match.
          var symbolSteps = timeStep.SymbolSteps.Where(s => s.Symbol.Path.Equals(sourceNumericProperty.Path, StringComparison.InvariantCulture));

          // The foreach casts each matching step to IPropertyStep and throws if a step with this
          // path is of another kind.
          foreach (IPropertyStep symbolStep in symbolSteps)
          {
            INumericSymbolValue val = symbolStep.SymbolValue as INumericSymbolValue;

            if (val != null)
            {
              if (val.Value.HasValue)
              {
                double value = val.Value.Value;
                // The target property is found through the page's default device mapping of the
                // source parent. An unmapped parent yields no adaptor.
                ISymbol symbol = this.m_MethodTransferPage.DefaultTargetDevice(sourceNumericProperty.Parent.Path);
                INumericProperty targetNumericProperty = symbol == null ? null : symbol.Child(sourceNumericProperty.Name) as INumericProperty;

                if (targetNumericProperty != null)
                {
                  if (targetNumericProperty.DataType.Range != null)
                  {
                    // Only the target maximum is checked. Values below the range minimum produce
                    // no adaptor.
                    if (value > targetNumericProperty.DataType.Range.Maximum)
                    {
                      // String is build with help of NumericFormatInfo and has unit appended
                      string fullValueString = string.Format("{0} {1}", sourceNumericProperty.DataType.ToString(value, NumericFormatInfo.DefaultFormat), sourceNumericProperty.DataType.DefaultUnit);
                      // The sequence is lazy and is evaluated only while CheckWavelengthSettings
                      // adds the controls.
                      yield return new PropertyRangeAdaptor(stage.Name, timeStep.Time, fullValueString, targetNumericProperty, symbolStep);
                    }
                  }
                }
              }
            }
          }                 
        }        
      }
    }

    /// <summary>
    /// Create controls for properties, that have specified range for producing an error.
    /// </summary>
    /// <param name="sourceDeviceSymbol">Source device.</param>
    /// <param name="page">Translation page</param>
    private void CheckWavelengthSettings(ISymbol sourceDeviceSymbol, IMethodTransferPage page)
    {
      List<ISymbol> waveLengthSymbols = new List<ISymbol>();

      if (sourceDeviceSymbol.Child("ScanStartWavelength") != null)
      {
        waveLengthSymbols.Add(sourceDeviceSymbol.Child("ScanStartWavelength"));
      }
      if (sourceDeviceSymbol.Child("ScanEndWavelength") != null)
      {
        waveLengthSymbols.Add(sourceDeviceSymbol.Child("ScanEndWavelength"));
      }

      // Add wavelength-channel wavelengths
      IEnumerable<ISymbol> channels = sourceDeviceSymbol.ChildrenOfType(SymbolType.Channel);
      foreach (ISymbol symbol in channels)
      {
        if (symbol.Child("Wavelength") != null)
        {
          waveLengthSymbols.Add(symbol.Child("Wavelength"));
        }
      }
      
      // Create PropertyRangeValidators
      this.panel1.SuspendLayout();
      int verticalPosition = 0;

      foreach (var symbol in waveLengthSymbols.OfType<INumericProperty>())
      {        
        foreach (var property in this.CreatePropertyRangeAdaptors(symbol))
        {
          // Stacks the adaptors vertically in the order they are created, keeping their X
          // position.
          property.Location = new System.Drawing.Point(property.Location.X, verticalPosition);
          verticalPosition += property.Height;
          this.panel1.Controls.Add(property);
        }                        
      }

      this.panel1.ResumeLayout();

      // panel1 receives no controls from the designer, so a count above zero means at least one
      // wavelength exceeds the target range.
      if (this.panel1.Controls.Count > 0)
      {
        page.Visible = true;
      }
    }
    #endregion methods
  
    #region private classes

    /// <summary>
    /// Class contains flags to collect information about a method translation, which are used for
    /// adding messages to the TranslatePageVvwd.
    /// </summary>
    private class UserInfoFlags
    {          
      internal bool WarnWavelengthSwitchesWhileMultichannelAcquisition { get; set; }
      
      internal bool WarnTargetHasUvLampButNoVisLamp { get; set; }
      
      internal bool WarnTargetHasVisLampButNoUvLamp { get; set; }
      
      internal bool WarnDacPropertiesToBeRemoved { get; set; }

      internal bool ErrWavelengthRangeVisLamp { get; set; }

      internal void ResetAll()
      {        
        this.WarnWavelengthSwitchesWhileMultichannelAcquisition = false;
        this.WarnTargetHasUvLampButNoVisLamp = false;
        this.WarnTargetHasVisLampButNoUvLamp = false;
        this.WarnDacPropertiesToBeRemoved = false;
        this.ErrWavelengthRangeVisLamp = false;
      }
    }

    /// <summary>
    /// Class contains flags, if the method translation is useful or not.
    /// </summary>
    private class TranslationFlags
    {
      internal bool TargetHasUvLamp { get; private set; }

      internal bool TargetHasVisLamp { get; private set; }

      internal bool TargetHasDac { get; private set; }

      internal bool SourceHasUvLamp { get; private set; }

      internal bool SourceHasVisLamp { get; private set; }

      internal bool SourceHasDac { get; private set; }

      internal bool EditMethodHasTimeConstant { get; private set; }

      internal bool EditMethodHasScanSpeed { get; private set; }

      internal bool EditMethodHasBaselineBehavior { get; private set; }

      internal bool IsWavelengthSwitchingAfterAcqOn { get; private set; }

      internal bool EditMethodHasVisibleLampProperties { get; private set; }

      internal bool EditMethodHasUvLampProperties { get; private set; }

      internal bool EditMethodHasDacProperties { get; private set; }

      internal bool EditMethodHasWavelengthsBelowEqual345Nm { get; private set; }

      /// <summary>
      /// IsWavelengthSwitchingAfterAcqOn is not cleared here. Init assigns it unconditionally right
      /// after the reset.
      /// </summary>
      private void ResetAll()
      {
        this.TargetHasUvLamp = false;
        this.TargetHasVisLamp = false;
        this.TargetHasDac = false;
        this.SourceHasUvLamp = false;
        this.SourceHasVisLamp = false;
        this.SourceHasDac = false;
        this.EditMethodHasTimeConstant = false;
        this.EditMethodHasScanSpeed = false;
        this.EditMethodHasVisibleLampProperties = false;
        this.EditMethodHasUvLampProperties = false;
        this.EditMethodHasDacProperties = false;
        this.EditMethodHasWavelengthsBelowEqual345Nm = false;
        this.EditMethodHasBaselineBehavior = false;
      }

      internal void Init(ISymbol sourceMainSymbol, ISymbol targetMainSymbol, IEditMethod editMethod)
      {
        this.ResetAll();

        // TRACK FIRST ACQUISITION ON IN METHOD WITH CHANGED WAVELENGTH
        // VH-3512 Method with multiple wavelength switching
        List<ISymbolStep> steps = MethodTranslationHelper.GetWavelengthStepsAfterFirstAcqOn(editMethod, sourceMainSymbol);

        this.IsWavelengthSwitchingAfterAcqOn = steps.Count > 0;

        this.TargetHasUvLamp = targetMainSymbol.Child("UV_Lamp") != null;
        this.TargetHasVisLamp = targetMainSymbol.Child("Visible_Lamp") != null;
        // The presence of Analog1_Offset marks a device as having analog outputs.
        this.TargetHasDac = targetMainSymbol.Child("Analog1_Offset") != null;

        this.SourceHasUvLamp = sourceMainSymbol.Child("UV_Lamp") != null;
        this.SourceHasVisLamp = sourceMainSymbol.Child("Visible_Lamp") != null;
        this.SourceHasDac = sourceMainSymbol.Child("Analog1_Offset") != null;

        this.EditMethodHasTimeConstant = Utils.HasMethodSteps(sourceMainSymbol as IDevice, "TimeConstant", editMethod);
        this.EditMethodHasScanSpeed = Utils.HasMethodSteps(sourceMainSymbol as IDevice, "ScanSpeed", editMethod);
        this.EditMethodHasBaselineBehavior = Utils.HasMethodSteps(sourceMainSymbol as IDevice, "BaselineBehavior", editMethod);

        // The method counts as using the vis lamp if it references a symbol from any of the four
        // model lists.
        this.EditMethodHasVisibleLampProperties = (Utils.ScriptGetSymbols(editMethod, sourceMainSymbol.Path, MethodTranslationHelper.ListUdadVisLampSymbols).Count > 0 || Utils.ScriptGetSymbols(editMethod, sourceMainSymbol.Path, MethodTranslationHelper.ListVdadVisLampSymbols).Count > 0 || Utils.ScriptGetSymbols(editMethod, sourceMainSymbol.Path, MethodTranslationHelper.ListVvwdVisLampSymbols).Count > 0 || Utils.ScriptGetSymbols(editMethod, sourceMainSymbol.Path, MethodTranslationHelper.ListUvwdVisLampSymbols).Count > 0);
        this.EditMethodHasUvLampProperties = (Utils.ScriptGetSymbols(editMethod, sourceMainSymbol.Path, MethodTranslationHelper.ListUdadUvLampSymbols).Count > 0 || Utils.ScriptGetSymbols(editMethod, sourceMainSymbol.Path, MethodTranslationHelper.ListVdadUvLampSymbols).Count > 0 || Utils.ScriptGetSymbols(editMethod, sourceMainSymbol.Path, MethodTranslationHelper.ListVvwdUvLampSymbols).Count > 0 || Utils.ScriptGetSymbols(editMethod, sourceMainSymbol.Path, MethodTranslationHelper.ListUvwdUvLampSymbols).Count > 0);
        this.EditMethodHasDacProperties = (Utils.ScriptGetSymbols(editMethod, sourceMainSymbol.Path, MethodTranslationHelper.ListUdadDac).Count > 0 || Utils.ScriptGetSymbols(editMethod, sourceMainSymbol.Path, MethodTranslationHelper.ListVdadDac).Count > 0 || Utils.ScriptGetSymbols(editMethod, sourceMainSymbol.Path, MethodTranslationHelper.ListVvwdDac).Count > 0 || Utils.ScriptGetSymbols(editMethod, sourceMainSymbol.Path, MethodTranslationHelper.ListUvwdDac).Count > 0);

        // [VH-3513] check for wavelength < = 345 nm
        this.EditMethodHasWavelengthsBelowEqual345Nm = MethodTranslationHelper.IsWavelengthBelowEqual345(editMethod);
      }
    }
    #endregion
  }
}
