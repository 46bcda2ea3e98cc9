/*
 * Implements the editor plug-in for a UV detector driver. Initialize builds the device model,
 * registers its channels and creates three pages (channel settings, time table, scan), placing
 * them in the method wizard and the integrated editor view. InitializePlugInInfo creates four
 * translation helpers and hooks method-transfer events; each event is routed by source driver ID
 * to one helper. The page controls get this object through Init and call back into the internal
 * members to enable pages, insert an Autozero step, or read and write the BaselineBehavior step in
 * the preparation stage of the edited method. The Detector property and the page helpers rely on
 * fields set in Initialize.
 */
using Mivotor.Chromeleon.DDK.V2.Driver;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Extensions;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodTransfer;
using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;
using Mivotor.DDK.V2.VVWD.EditorPlugIn.MethodTransfer;
using Mivotor.DDK.V2.VVWD.EditorPlugIn.Properties;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ISymbol = Mivotor.Chromeleon.DDK.V2.Symbols.Client.ISymbol;

namespace Mivotor.DDK.V2.VVWD.EditorPlugIn
{
   /// <summary>
   /// Binds the plug-in to this driver ID, which is also the ID the transfer handlers route to the
   /// same-model helper.
   /// </summary>
   [DriverID("Brimerel.Vanquish.VWD")]
   public class PlugIn : IInitEditorPlugIn, ISupportPlugInInfo
   {
      /// <summary>
      /// Child symbol name used to find the baseline behavior property under the component symbol;
      /// shared by every baseline helper below.
      /// </summary>
      private const string BaselineBehavior = "BaselineBehavior";

      /// <summary>
      /// Filled by RegisterSystemComponents: channels with a Wavelength child go to the signal
      /// list, the rest to the auxiliary list.
      /// </summary>
      private readonly List<ISymbol> m_RegisteredSignalChannels = new List<ISymbol>();
      private readonly List<ISymbol> m_RegisteredAuxChannels = new List<ISymbol>();
      /// <summary>
      /// Holds the step last created by CreateStepBaselineBehavior; each creation overwrites it.
      /// </summary>
      private IPropertyStep m_BaselineStep;
      private BasicDetectorComponent m_DetectorComponent;
      private IPage m_TimeTablePage;
      private IPage m_ScanPage;
      private ChannelsPage m_ChannelsPageControl;
      private TimeTablePage m_TimeTablePageControl;
      private ScanPage m_ScanPageControl;
      /// <summary>
      /// One helper per source family, all built from the plug-in symbol. The query, translate and
      /// page-creation handlers share them, so the wizard page and the symbol translation work on
      /// the same instance.
      /// </summary>
      private Mivotor.DDK.V2.VVWD.EditorPlugIn.MethodTransfer.MethodTransferBase m_MethodTranslationVdad;
      private Mivotor.DDK.V2.VVWD.EditorPlugIn.MethodTransfer.MethodTransferBase m_MethodTranslationUdad;
      private Mivotor.DDK.V2.VVWD.EditorPlugIn.MethodTransfer.MethodTransferBase m_MethodTranslationVvwd;
      private Mivotor.DDK.V2.VVWD.EditorPlugIn.MethodTransfer.MethodTransferBase m_MethodTranslationUvwd;

      /// <summary>
      /// Provide information for the method copy from other instrument/driver
      /// </summary>
      /// <param name="editorPlugInInfo"></param>
      public void InitializePlugInInfo(IEditorPlugInInfo editorPlugInInfo)
      {
         // Init Helper for VDAD/UDAD to VWD/UVWD translation
         m_MethodTranslationVdad = new MethodTranslationVdad(editorPlugInInfo.Symbol);
         m_MethodTranslationUdad = new MethodTranslationUdad(editorPlugInInfo.Symbol);
         m_MethodTranslationVvwd = new MethodTranslationVvwd(editorPlugInInfo.Symbol);
         m_MethodTranslationUvwd = new MethodTranslationUvwd(editorPlugInInfo.Symbol);

         // Handlers are attached only when the host info also implements ITransferPlugInInfo;
         // otherwise the helpers exist but receive no events.
         if (editorPlugInInfo is ITransferPlugInInfo)
         {
            var t = (editorPlugInInfo as ITransferPlugInInfo);
            t.MethodTransferInfo.OnQueryTranslationCapabilities += InfoOnQueryTranslationCapabilities;
            t.MethodTransferInfo.OnQueryTargetDevice += InfoOnQueryTargetDevice;
            t.MethodTransferInfo.OnTranslateSymbol += InfoOnTranslateSymbol;
            t.MethodTransferInfo.OnCreateDevicePage += InfoOnCreateDevicePage;
            t.MethodTransferInfo.OnExecuteTransferAction += InfoOnExecuteTransferAction;
         }
      }

      /// <summary>
      /// Any unlisted source ID leaves Result untouched, so the host's default capability stays in
      /// effect.
      /// </summary>
      private void InfoOnQueryTranslationCapabilities(object sender, QueryTranslationCapabilitiesEventArgs queryArgs)
      {
         var sourceDriverId = queryArgs.SourceDriverID;

         // We can translate from Vanquish devices (DAD, MWD, VWD) or from the 3000 series (DAD, MWD, VWD)
         if (sourceDriverId == "Brimerel.Vanquish.DAD"
             || sourceDriverId == "Brimerel.Vanquish.MWD"
             || sourceDriverId == "Mivotor.DAD3000"
             || sourceDriverId == "Mivotor.MWD3000"
             || sourceDriverId == "Brimerel.Vanquish.VWD"
             || sourceDriverId == "Mivotor.VWD3000"
             )
         {
            queryArgs.Result = TranslationCapability.Possible;
         }
      }

      private void InfoOnQueryTargetDevice(object sender, QueryTargetDeviceEventArgs queryArgs)
      {
         var sourceDriverId = queryArgs.SourceDriverID;
         // Uses the same ID-to-helper mapping as InfoOnTranslateSymbol and InfoOnCreateDevicePage;
         // a new source ID must be added to all three and to the capability list. For example
         // "Mivotor.MWD3000" goes to the Udad helper.
         switch (sourceDriverId)
         {
            case "Brimerel.Vanquish.DAD":
            case "Brimerel.Vanquish.MWD":
               m_MethodTranslationVdad.GetTranslateTarget(queryArgs);
               break;
            case "Mivotor.DAD3000":
            case "Mivotor.MWD3000":
               m_MethodTranslationUdad.GetTranslateTarget(queryArgs);
               break;
            case "Brimerel.Vanquish.VWD":
               m_MethodTranslationVvwd.GetTranslateTarget(queryArgs);
               break;
            case "Mivotor.VWD3000":
               m_MethodTranslationUvwd.GetTranslateTarget(queryArgs);
               break;
            default:
               break;
         }
      }

      private void InfoOnTranslateSymbol(object sender, TranslateSymbolEventArgs args)
      {
         var sourceDriverId = args.SourceDriverID;
         // Unknown source IDs leave args unchanged, so no symbol is translated for them.
         switch (sourceDriverId)
         {
            case "Brimerel.Vanquish.DAD":
            case "Brimerel.Vanquish.MWD":
               m_MethodTranslationVdad.TranslateSymbol(args);
               break;
            case "Mivotor.DAD3000":
            case "Mivotor.MWD3000":
               m_MethodTranslationUdad.TranslateSymbol(args);
               break;
            case "Brimerel.Vanquish.VWD":
               m_MethodTranslationVvwd.TranslateSymbol(args);
               break;
            case "Mivotor.VWD3000":
               m_MethodTranslationUvwd.TranslateSymbol(args);
               break;
            default:
               break;
         }
      }

      private void InfoOnCreateDevicePage(object sender, CreateDevicePageEventArgs args)
      {
         var sourceDriverId = args.SourceDriverID;
         switch (sourceDriverId)
         {
            case "Brimerel.Vanquish.DAD":
            case "Brimerel.Vanquish.MWD":
               args.PageControl = new TranslatePageVvwd(m_MethodTranslationVdad);
               break;
            case "Mivotor.DAD3000":
            case "Mivotor.MWD3000":
               args.PageControl = new TranslatePageVvwd(m_MethodTranslationUdad);
               break;
            case "Brimerel.Vanquish.VWD":
               args.PageControl = new TranslatePageVvwd(m_MethodTranslationVvwd);
               break;
            case "Mivotor.VWD3000":
               args.PageControl = new TranslatePageVvwd(m_MethodTranslationUvwd);
               break;
            default:
               break;
         }
         // PageOrder is set for every ID, even when no PageControl was assigned above.
         args.PageOrder = WizardPageOrder.DetectorImpl;
      }

      /// <summary>
      /// The two type tests run one after the other, step-change action first. Without a component
      /// nothing runs, because the edit method is taken from it.
      /// </summary>
      private void InfoOnExecuteTransferAction(object sender, ExecuteActionEventArgs translateActionEventArgs)
      {
         var preProcessAction = translateActionEventArgs.Action as TranslationActionStepChangeValue;
         if (preProcessAction != null && translateActionEventArgs.Component != null)
            preProcessAction.Execute(translateActionEventArgs.Component.EditMethod);
         var postProcessAction = translateActionEventArgs.Action as TranslationAction;
         if (postProcessAction != null && translateActionEventArgs.Component != null)
            postProcessAction.Execute(translateActionEventArgs.Component.EditMethod);
      }

      /// <summary>
      /// Order matters: the detector component must exist before RegisterSystemComponents adds
      /// channels, and channels must be registered before GetPropertyColumns inspects the first
      /// one.
      /// </summary>
      public void Initialize(IEditorPlugIn plugIn)
      {
         IDeviceModel deviceModel = plugIn.DeviceModels.Add(plugIn.Symbol, DeviceIcon.UvDetector);
         m_DetectorComponent = new BasicDetectorComponent(deviceModel);
         m_DetectorComponent.Detector.OnApplyDetectorSelection += OnApplyDetectorSelection;
         // Init components
         RegisterSystemComponents(plugIn, deviceModel);

         // create detection channel pages
         IList<ChannelGridColumnInfo> columns = GetPropertyColumns();

         // The channel and time table pages share the same column list.
         ChannelsPage channelsPageControl = new ChannelsPage(m_DetectorComponent.Detector, columns);
         var pageChannels = deviceModel.CreatePage(
            channelsPageControl, Resources.PageCaptionChannelSettings, plugIn.Symbol);
         m_ChannelsPageControl = channelsPageControl;

         var timeTablePageControl = new TimeTablePage(m_DetectorComponent.Detector, columns);
         m_TimeTablePage = deviceModel.CreatePage(
            timeTablePageControl, Resources.PageCaptionTimeTableSettings, plugIn.Symbol);
         m_TimeTablePageControl = timeTablePageControl;

         // create scan page
         var scanPageControl = new ScanPage(m_DetectorComponent.Detector);
         m_ScanPage = deviceModel.CreatePage(
            scanPageControl, Resources.PageCaptionScanSettings, plugIn.Symbol);
         m_ScanPageControl = scanPageControl;

         // create stand alone method wizard
         deviceModel.WizardPages.Add(pageChannels, WizardPageOrder.DetectorImpl);
         deviceModel.WizardPages.Add(m_TimeTablePage, WizardPageOrder.DetectorImpl);

         // create integrated method editor view
         var deviceView = deviceModel.EditorDeviceViews.Add(EditorViewOrder.DetectorImpl);
         deviceView.Pages.Add(pageChannels);
         deviceView.Pages.Add(m_TimeTablePage);
         deviceView.Pages.Add(m_ScanPage);

         // Init runs after every page and its field exist, because the controls call back into
         // EnableTimeTablePage, EnableScanPage and DeleteAllScanParameters, which check those
         // fields.
         m_ChannelsPageControl.Init(this);
         m_TimeTablePageControl.Init(this);
         m_ScanPageControl.Init(this);

         // Disable time table page depending on the current detector
         if (!Utils.IsWavelengthSwitchingOnAnyChannel(m_DetectorComponent.Detector, m_DetectorComponent.DeviceComponent.EditMethod)
             || Utils.CountChannelsWithAcqOn(m_DetectorComponent.Detector, m_DetectorComponent.DeviceComponent.EditMethod) == 1)
         {
            // The time table stays enabled only when some channel switches wavelength and the
            // number of acquiring channels is not exactly 1. For example, two acquiring channels
            // with switching keep it enabled; one acquiring channel disables it and strips the
            // stage run wavelengths.
            EnableTimeTablePage(false);
         }
      }

      private void OnApplyDetectorSelection(object sender, DetectorSelectionChangedArgs e)
      {
         // Selection changes act only in Analysis mode; other modes ignore the event.
         if (m_DetectorComponent.DeviceComponent.EditMethod.Mode != EditMode.Analysis)
            return;

         m_DetectorComponent.DeviceComponent.SetEnabled(
            m_DetectorComponent.Detector.Selected, e.UpdateScript);
         // Deselecting also disables the time table, which removes the stage run wavelengths;
         // selecting again does not re-enable it here.
         if (!m_DetectorComponent.Detector.Selected)
            EnableTimeTablePage(false);
      }

      /// <summary>
      /// Toggles both the page and its component; does nothing before Initialize has created the
      /// page.
      /// </summary>
      internal void EnableScanPage(bool enabled)
      {
         if (m_ScanPage != null)
         {
            m_ScanPage.Enabled = enabled;
            m_ScanPage.Component.Enabled = enabled;
         }
      }

      /// <summary>
      /// Each target is null-checked, so calls made before Initialize change nothing.
      /// </summary>
      internal void EnableTimeTablePage(bool enabled)
      {
         if (m_TimeTablePageControl != null)
            m_TimeTablePageControl.Enabled = enabled;
         if (m_TimeTablePage != null)
         {
            m_TimeTablePage.Enabled = enabled;
            m_TimeTablePage.Component.Enabled = enabled;
         }
         // Only disabling changes the script: stage run wavelength steps are removed, and enabling
         // does not restore them.
         if (!enabled && m_DetectorComponent != null && m_DetectorComponent.Detector != null
             && m_DetectorComponent.DeviceComponent != null && m_DetectorComponent.DeviceComponent.EditMethod != null)
         {
            Utils.ScriptRemoveStageRunWavelengths(m_DetectorComponent.Detector, m_DetectorComponent.DeviceComponent.EditMethod);
         }
      }

      internal void DeleteAllScanParameters()
      {
         if (m_ScanPage != null)
         {
            // Deactivates the scan page control, but only when the scan page has been created.
            m_ScanPageControl.ActivateDeactivatePage(false);
         }
      }

      //from CM3. Initial column chooser.
      private IList<ChannelGridColumnInfo> GetPropertyColumns()
      {
         var columns = new List<ChannelGridColumnInfo>();

         // With no channels the grid gets no extra columns; otherwise the first channel alone
         // decides whether a Wavelength column is added.
         if (m_DetectorComponent.Detector.Channels.Count == 0)
            return columns;

         //Wavelength channel
         if (m_DetectorComponent.Detector.Channels[0].Symbol.Child("Wavelength") != null)
            columns.Add(new ChannelGridColumnInfo("Wavelength", Resources.PropertyNameWavelength, true));

         return columns;
      }

      /// <summary>
      /// Get the symbol for the detector corresponding to the plugIn
      /// </summary>
      public IDetector Detector
      {
         get
         {
            return m_DetectorComponent.Detector;
         }
      }

      private void RegisterSystemComponents(IEditorPlugIn plugIn, IDeviceModel deviceModel)
      {
         foreach (ISymbol channelSymbol in plugIn.Symbol.ChildrenOfType(SymbolType.Channel))
         {
            // Channels below the LogonAdmin audit level are skipped entirely and are registered as
            // neither signal nor auxiliary.
            if (channelSymbol.AuditLevel >= SessionLevel.LogonAdmin)
            {
               if (IsDetectionChannel(channelSymbol))
               {
                  // register channels
                  m_DetectorComponent.Detector.Channels.Add(channelSymbol);
                  m_RegisteredSignalChannels.Add(channelSymbol);
               }
               else
               {
                  // register aux channels
                  m_DetectorComponent.AddAuxiliaryChannel(channelSymbol);
                  m_RegisteredAuxChannels.Add(channelSymbol);
               }
            }
         }
      }

      internal bool IsRefMeasChannel(ISymbol symbol)
      {
         // True only for a channel without a Wavelength child whose additional information has a
         // first ';'-separated field starting with "MappedToFirmwareChannel=". For example
         // "MappedToFirmwareChannel=2;x" gives true, while "x;MappedToFirmwareChannel=2" gives
         // false.
         if (symbol is IChannel && !IsDetectionChannel(symbol))
         {
            string firmwareDef = symbol.GetAdditionalInformation();
            if (firmwareDef != null)
            {
               string[] options = firmwareDef.Split(';');
               if (options.Length >= 1)
               {
                  if (options[0].StartsWith("MappedToFirmwareChannel="))
                  {
                     return true;
                  }
               }
            }
         }
         return false;
      }

      private static bool IsDetectionChannel(ISymbol symbol)
      {
         // A symbol counts as a detection channel exactly when it is an IChannel with a Wavelength
         // child.
         return symbol is IChannel && symbol.Child("Wavelength") != null;
      }

      internal void CreateAutozero(IPage page)
      {
         if (page == null)
         {
            return;
         }
         IEditMethod edit = page.Component.EditMethod;
         if (edit == null)
         {
            return;
         }
         // Links the Autozero command before the inject preparation stage; nothing happens without
         // a page or an edit method.
         var autozero = page.Component.Symbol.Child("Autozero") as ICommand;
         // from CM3, insert autozero at the inject preparation stage
         edit.CreateStepLink(autozero, page.Component, SeparationMethodStage.InjectPreparation, StepLinkPosition.Before);
      }

      private void CreateStepBaselineBehavior(IPage page, Brimerel.Vanquish.VWD.BaselineBehaviorMode baselineBehaviorMode)
      {
         if (page == null)
         {
            return;
         }
         IEditMethod edit = page.Component.EditMethod;
         if (edit == null)
         {
            return;
         }
         ISymbol baselineBehaviorSymbol = page.Component.Symbol.Child(BaselineBehavior);
         // A step is created only when the symbol exists and has neither timed nor initial steps,
         // so repeated calls do not add duplicates.
         if (baselineBehaviorSymbol != null && !edit.Queries.HasTimedSteps(baselineBehaviorSymbol) && !edit.Queries.HasInitialSteps(baselineBehaviorSymbol))
         {
            m_BaselineStep = edit.CreateStep(baselineBehaviorSymbol, page.Component) as IPropertyStep;
            if (m_BaselineStep != null)
            {
               ((INumericSymbolValue)m_BaselineStep.SymbolValue).Value = (double)baselineBehaviorMode;
               IStage preStage = edit.Stages.GetStage(SeparationMethodStage.Preparation, true);
               // The step goes into the first time step of the preparation stage; if that stage is
               // absent or has no time steps, the step is created but not inserted.
               if (preStage != null && preStage.TimeSteps.Count > 0)
               {
                  preStage.TimeSteps[0].SymbolSteps.Add(m_BaselineStep);
               }
            }
         }
      }

      internal void CreateOrReplaceStepBaselineBehavior(IPage page, Brimerel.Vanquish.VWD.BaselineBehaviorMode baselineBehaviorMode)
      {
         if (page == null)
         {
            return;
         }
         IEditMethod edit = page.Component.EditMethod;
         if (edit == null)
         {
            return;
         }
         // Check if there is a BaselineBehavior step in PreStage.
         List<ISymbolStep> steps = Utils.ScriptGetAllSymbolSteps(edit, Detector.Symbol.Child(BaselineBehavior).Path, SeparationMethodStage.Preparation);
         // Counts BaselineBehavior steps in the preparation stage: zero creates a new step, one or
         // more updates the value of the first.
         if (steps.Count == 0)
         {
            // No baseline behavior step in PreStage exists -> create new one.
            CreateStepBaselineBehavior(page, baselineBehaviorMode);
         }
         else if (steps.Count > 0)
         {
            // At least one Baseline behavior exists -> replace value.
            ReplaceStepBaselineBehavior(page, baselineBehaviorMode);
         }
      }

      private void ReplaceStepBaselineBehavior(IPage page, Brimerel.Vanquish.VWD.BaselineBehaviorMode baselineBehaviorMode)
      {
         if (page == null)
         {
            return;
         }
         IEditMethod edit = page.Component.EditMethod;
         if (edit == null)
         {
            return;
         }
         var baselineBehaviorSymbol = page.Component.Symbol.Child(BaselineBehavior);
         // Replacement requires an initial step for the symbol; without one the call does nothing.
         if (baselineBehaviorSymbol != null && edit.Queries.HasInitialSteps(baselineBehaviorSymbol))
         {
            var baselineBehaviorStep = Utils.ScriptGetAllSymbolSteps(edit, page.Component.Symbol.Child(BaselineBehavior).Path, SeparationMethodStage.Preparation)[0] as IPropertyStep;
            if (baselineBehaviorStep != null)
            {
               var symbolValue = baselineBehaviorStep.SymbolValue as INumericSymbolValue;
               if (symbolValue != null)
               {
                  // The stored value is truncated to int before comparing, and it is rewritten
                  // only when the mode differs, so an unchanged mode leaves the method untouched.
                  if (symbolValue.Value != null && (!baselineBehaviorMode.Equals((Brimerel.Vanquish.VWD.BaselineBehaviorMode)(int)symbolValue.Value.Value)))
                  {
                     symbolValue.Value = (double)baselineBehaviorMode;
                  }
               }
            }
         }
      }

      /// <summary>
      /// Returns null when the page, edit method, symbol, initial step or value is missing.
      /// Otherwise it reads the first preparation-stage step's value, truncated to int; for example
      /// 1.0 gives mode 1.
      /// </summary>
      internal Brimerel.Vanquish.VWD.BaselineBehaviorMode? GetFirstStepBaselineBehavior(IPage page)
      {
         if (page == null)
         {
            return null;
         }
         IEditMethod edit = page.Component.EditMethod;
         if (edit == null)
         {
            return null;
         }
         var baselineBehaviorSymbol = page.Component.Symbol.Child(BaselineBehavior);
         if (baselineBehaviorSymbol != null && edit.Queries.HasInitialSteps(baselineBehaviorSymbol))
         {
            var baselineBehaviorStep = Utils.ScriptGetAllSymbolSteps(edit, page.Component.Symbol.Child(BaselineBehavior).Path, SeparationMethodStage.Preparation)[0] as IPropertyStep;
            if (baselineBehaviorStep != null)
            {
               var symbolValue = baselineBehaviorStep.SymbolValue as INumericSymbolValue;
               if (symbolValue != null)
               {
                  if (symbolValue.Value != null)
                  {
                     return (Brimerel.Vanquish.VWD.BaselineBehaviorMode)(int)symbolValue.Value.Value;
                  }
               }
            }
         }
         return null;
      }
   }
}
