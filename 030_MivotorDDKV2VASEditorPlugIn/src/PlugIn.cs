/*
 * Builds the instrument method editor for a sampler driver and wires its method transfer.
 * Initialize registers a main device model and walks the child standalone devices that have an
 * "Inject" symbol. For each one it creates a general page, and where the symbol supports them,
 * user-defined program, inject preparation and method transfer pages; each injector gets its own
 * device model only when more than one exists. Selection changes on an injector enable or disable
 * its pages through InjectorDevice_OnApplyDeviceSelection. InitializePlugInInfo separately
 * subscribes the method transfer events, which route by source driver ID to one of three transfer
 * helpers.
 */
using System;
using System.ComponentModel;
using Mivotor.Chromeleon.DDK.V2.Driver;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Extensions;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodTransfer;
using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;
using Mivotor.DDK.V2.VAS.EditorPlugIn.MethodTransfer;
using Mivotor.DDK.V2.VAS.EditorPlugIn.Properties;

namespace Mivotor.DDK.V2.VAS.EditorPlugIn
{
    /// <summary>
    /// This ID also appears as the first case in every transfer switch below, so methods from the
    /// same driver type go to the VanquishMethodTransfer helper.
    /// </summary>
    [DriverID("Brimerel.Vanquish.Autosampler")]
    public class PlugIn : IInitEditorPlugIn, ISupportPlugInInfo
    {
        /// <summary>
        /// Model for the device symbol itself; it holds the temperature page and, with a single
        /// injector, every sampler page as well.
        /// </summary>
        private IDeviceModel m_DeviceModelMain;
        /// <summary>
        /// Filled in the order injector children are enumerated; with a single injector, slot 0 is
        /// the same object as m_DeviceModelMain.
        /// </summary>
        private IDeviceModel[] m_DeviceModelSamplers;

        /// <summary>
        /// Parallel to the page arrays by index; the selection handler compares the sender with
        /// slot 1 to find which injector changed.
        /// </summary>
        private IInjectorDevice[] m_InjectorDevice;
        private GeneralPage[] m_GeneralPage;
        private UserDefinedProgramPage[] m_UserDefinedProgramPage;
        private InjectPreparationControlPage[] m_InjectPreparationControlPage;
        private VanquishMethodTransferControlPage[] m_MethodTransferPage;

        /// <summary>
        /// One page shared by both injectors; it stays null unless the symbol has both TempCtrl and
        /// Temperature.Nominal children.
        /// </summary>
        private TemperatureControlPage m_TemperatureControlPage;

        // Method transfer
        private VanquishMethodTransfer m_VanquishMethodTransfer;
        /// <summary>
        /// The two Ultimate helpers are created only when exactly one target sampler device is
        /// found, and the events that use them are subscribed only in that case.
        /// </summary>
        private UltimateWPSTransfer m_UltimateWPSTransfer;
        private UltimateACCTransfer m_UltimateACCTransfer;
        
        public void Initialize(IEditorPlugIn plugIn)
        {
            m_DeviceModelMain = plugIn.DeviceModels.Add(plugIn.Symbol, DeviceIcon.Sampler);
            // This view takes the temperature page and every method transfer page, even when
            // injectors get views of their own.
            IEditorDeviceView pages = m_DeviceModelMain.EditorDeviceViews.Add(EditorViewOrder.LocalMethod);

            // Every per-injector array has two slots, so at most two injector children are
            // expected under the device symbol.
            m_DeviceModelSamplers = new IDeviceModel[2];
            m_InjectorDevice = new IInjectorDevice[2];
            m_GeneralPage = new GeneralPage[2];
            m_UserDefinedProgramPage = new UserDefinedProgramPage[2];
            m_InjectPreparationControlPage = new InjectPreparationControlPage[2];
            m_MethodTransferPage = new VanquishMethodTransferControlPage[2];

            //two different injection devices should get there own editor
            bool sepDeviceModelsNeeded = (NoOfInjectDevices(plugIn.Symbol) > 1);
            // Counts only injector children, so slots stay contiguous even when other standalone
            // devices come between them.
            int idx = 0;
            foreach (ISymbol symbol in plugIn.Symbol.ChildrenOfType(SymbolType.StandaloneDevice))
            {
                if (symbol.Child("Inject") == null)
                    continue; // not an injection device

                // Example: two injector children give each its own model and view; one injector
                // reuses m_DeviceModelMain and the main view.
                m_DeviceModelSamplers[idx] = sepDeviceModelsNeeded
                    ? plugIn.DeviceModels.Add(symbol, DeviceIcon.Sampler)
                    : m_DeviceModelMain;

                IEditorDeviceView samplerPage = 
                    sepDeviceModelsNeeded
                        ? m_DeviceModelSamplers[idx].EditorDeviceViews.Add(EditorViewOrder.LocalMethod)
                        : pages;

                // The component supplies the injector device the pages bind to; subscribing here
                // lets its selection changes reach this plug-in.
                BasicInjectorComponent basicInjector = new BasicInjectorComponent(m_DeviceModelSamplers[idx], symbol);
                m_InjectorDevice[idx] = basicInjector.InjectorDevice;
                m_InjectorDevice[idx].OnApplyDeviceSelection += InjectorDevice_OnApplyDeviceSelection;

                m_GeneralPage[idx] =
                    new GeneralPage(
                        m_InjectorDevice[idx],
                        sepDeviceModelsNeeded); // We need the InjectorDevice here

                // The page is bound to the injector's own symbol when models are separate,
                // otherwise to the main device symbol.
                IPage pageGeneral = m_DeviceModelSamplers[idx].CreatePage(
                    m_GeneralPage[idx],
                    Mivotor.DDK.V2.VAS.EditorPlugIn.Properties.Resources.PageCaptionGeneral,
                    sepDeviceModelsNeeded ? symbol : plugIn.Symbol);

                // Each page is registered twice: as a wizard page and as a page of the editor
                // view.
                m_DeviceModelSamplers[idx].WizardPages.Add(pageGeneral, WizardPageOrder.General);
                samplerPage.Pages.Add(pageGeneral);

                // This page appears only when the whole device has exactly one injector, so it
                // never exists alongside separate device models.
                if ((NoOfInjectDevices(plugIn.Symbol) == 1) && Utils.HasChildrenUDPCommands(symbol))
                {
                    // The constructor takes the general page, so the general page has to be
                    // created before this one.
                    m_UserDefinedProgramPage[idx] = new UserDefinedProgramPage(m_GeneralPage[idx], m_InjectorDevice[idx]); // We need the GeneralModelPage here

                    IPage userDefinedProgram = m_DeviceModelSamplers[idx].CreatePage(
                        m_UserDefinedProgramPage[idx],
                        Mivotor.DDK.V2.VAS.EditorPlugIn.Properties.Resources.PageCaptionUserDefinedProgram,
                        plugIn.Symbol);
                    m_DeviceModelSamplers[idx].WizardPages.Add(userDefinedProgram, WizardPageOrder.General);
                    samplerPage.Pages.Add(userDefinedProgram);
                }

                // Needs both prepare commands as ICommand symbols; see InjectPreparationSupported.
                if (InjectPreparationSupported(symbol))
                {
                    m_InjectPreparationControlPage[idx] = new InjectPreparationControlPage(m_InjectorDevice[idx]);
                    IPage pageInjectPrepareControl = m_DeviceModelSamplers[idx].CreatePage(
                        m_InjectPreparationControlPage[idx],
                        Mivotor.DDK.V2.VAS.EditorPlugIn.Properties.Resources.PageCaptionInjectPreparation,
                        plugIn.Symbol);
                    m_DeviceModelSamplers[idx].WizardPages.Add(pageInjectPrepareControl, WizardPageOrder.General);
                    samplerPage.Pages.Add(pageInjectPrepareControl);
                }

                // Only devices whose ModelNo starts with "VC" get a method transfer page.
                if (VanquishCoreDevice(symbol))
                {
                    m_MethodTransferPage[idx] = new VanquishMethodTransferControlPage(plugIn, symbol);
                    IPage pageMethodTransfer = m_DeviceModelSamplers[idx].CreatePage(
                        m_MethodTransferPage[idx],
                        Mivotor.DDK.V2.VAS.EditorPlugIn.Properties.Resources.PageCaptionMethodTransfer,
                        plugIn.Symbol);
                    m_DeviceModelSamplers[idx].WizardPages.Add(pageMethodTransfer, WizardPageOrder.General);
                    pages.Pages.Add(pageMethodTransfer);
                }

                // Advanced only after an injector child has been handled, keeping idx equal to the
                // number of injectors seen so far.
                ++idx;
            }

            m_TemperatureControlPage = null;
            // Both children must exist; if either is missing the page stays null and the handler
            // and Dispose skip it.
            if (plugIn.Symbol.Child("TempCtrl") != null && plugIn.Symbol.Child("Temperature.Nominal") != null)
            { 
                m_TemperatureControlPage = new TemperatureControlPage();
                IPage pageTemperature = m_DeviceModelMain.CreatePage(
                    m_TemperatureControlPage,
                    Mivotor.DDK.V2.VAS.EditorPlugIn.Properties.Resources.PageCaptionTemperatureControl,
                    plugIn.Symbol);
                m_DeviceModelMain.WizardPages.Add(pageTemperature, WizardPageOrder.General);
                pages.Pages.Add(pageTemperature);
            }
        }

        /// <summary>
        /// Turns the pages of the injector that raised the event on or off according to its
        /// Selected state.
        /// </summary>
        private void InjectorDevice_OnApplyDeviceSelection(object sender, DeviceSelectionChangeArgs e)
        {
            IInjectorDevice injectorDevice = sender as IInjectorDevice;

            // Any sender that is not slot 1, including a null from a failed cast, maps to index 0.
            int index = 
                m_InjectorDevice[1] != null && injectorDevice == m_InjectorDevice[1]
                ? 1
                : 0;

            // Slots are null-checked because the optional pages exist only when their symbols were
            // found during Initialize.
            if (m_GeneralPage[index] != null)
            {
                m_GeneralPage[index].Enabled = m_InjectorDevice[index].Selected;
                // Only the general page is also hidden from or shown in the wizard; the other
                // pages are just enabled or disabled.
                m_GeneralPage[index].ShowInWizard(m_InjectorDevice[index].Selected);
            }

            if (m_UserDefinedProgramPage[index] != null)
            {
                m_UserDefinedProgramPage[index].Enabled = m_InjectorDevice[index].Selected;
            }

            if (m_InjectPreparationControlPage[index] != null)
            {
                m_InjectPreparationControlPage[index].Enabled = m_InjectorDevice[index].Selected;
            }
            if (m_MethodTransferPage[index] != null)
            {
                m_MethodTransferPage[index].Enabled = m_InjectorDevice[index].Selected;
            }

            if (m_TemperatureControlPage != null)
            {
                // Enabled while either injector is selected; for example, slot 0 deselected and
                // slot 1 selected still enables it.
                m_TemperatureControlPage.Enabled = (( m_InjectorDevice[0] !=null && m_InjectorDevice[0].Selected )||( m_InjectorDevice[1]!=null && m_InjectorDevice[1].Selected ));
            }
        }

        /// <summary>
        /// Sets up method transfer for the device; it returns early without subscribing any event
        /// when the target sampler count is not exactly one.
        /// </summary>
        public void InitializePlugInInfo(IEditorPlugInInfo editorPlugInInfo)
        {
            // The cast result is first used after the count check, so an early return never
            // reaches it.
            ITransferPlugInInfo plugInfo = editorPlugInInfo as ITransferPlugInInfo;
            
            // Always created, because its TargetSamplerDeviceCount decides whether transfer is
            // supported at all.
            m_VanquishMethodTransfer = new VanquishMethodTransfer(editorPlugInInfo.Symbol);

            // We can handle only Vanquish systems with one eluent module (Viper or Core) 
            if (m_VanquishMethodTransfer.TargetSamplerDeviceCount != 1)
                return;

            m_UltimateWPSTransfer = new UltimateWPSTransfer(editorPlugInInfo.Symbol);
            m_UltimateACCTransfer = new UltimateACCTransfer(editorPlugInInfo.Symbol);

            // Subscribed after all three helpers exist, so every handler below can rely on its
            // helper being set.
            plugInfo.MethodTransferInfo.OnQueryTranslationCapabilities += InfoOnQueryTranslationCapabilities;
            plugInfo.MethodTransferInfo.OnQueryTargetDevice += InfoOnQueryTargetDevice;
            plugInfo.MethodTransferInfo.OnTranslateSymbol += InfoOnTranslateSymbol;
            plugInfo.MethodTransferInfo.OnCreateDevicePage += InfoOnCreateDevicePage;
            plugInfo.MethodTransferInfo.OnExecuteTransferAction += InfoOnExecuteTransferAction;
        }

        /// <summary>
        /// Reports how each known source driver can be translated; for any other ID Result is left
        /// as the caller set it.
        /// </summary>
        private void InfoOnQueryTranslationCapabilities(object sender, QueryTranslationCapabilitiesEventArgs queryArgs)
        {
            switch (queryArgs.SourceDriverID)
            {
                case "Brimerel.Vanquish.Autosampler": // BrimerelUltimate Vanquish AS
                    queryArgs.Result = TranslationCapability.IrresistibleTranslation;
                    break;
                case "WPS-3000": // BrimerelUltimate AS
                    queryArgs.Result = TranslationCapability.IrresistibleTranslation; 
                    break;
                case "ACC-3000": // BrimerelUltimate ACC
                case "ACC-3000T":
                    queryArgs.Result = TranslationCapability.MappedTranslation;
                    break;
            }
        }

        /// <summary>
        /// Lets the helper that matches the source driver choose the target device; unknown IDs
        /// leave the arguments untouched.
        /// </summary>
        private void InfoOnQueryTargetDevice(object sender, QueryTargetDeviceEventArgs queryArgs)
        {
            switch (queryArgs.SourceDriverID)
            {
                case "Brimerel.Vanquish.Autosampler":
                    m_VanquishMethodTransfer.GetTranslateTarget(queryArgs);
                    break;
                case "WPS-3000":
                    m_UltimateWPSTransfer.GetTranslateTarget(queryArgs);
                    break;
                case "ACC-3000":
                case "ACC-3000T":
                    m_UltimateACCTransfer.GetTranslateTarget(queryArgs);
                    break;
            }

        }

        /// <summary>
        /// Same routing as the target query, so a source driver is translated by the same helper
        /// that chose its target.
        /// </summary>
        private void InfoOnTranslateSymbol(object sender, TranslateSymbolEventArgs args)
        {
            switch (args.SourceDriverID)
            {
                case "Brimerel.Vanquish.Autosampler":
                    m_VanquishMethodTransfer.TranslateSymbol(args);
                    break;
                case "WPS-3000":
                    m_UltimateWPSTransfer.TranslateSymbol(args);
                    break;
                case "ACC-3000":
                case "ACC-3000T":
                    m_UltimateACCTransfer.TranslateSymbol(args);
                    break;
            }
        }

        /// <summary>
        /// All three source families share one page type, each built around the helper for its own
        /// driver.
        /// </summary>
        private void InfoOnCreateDevicePage(object sender, CreateDevicePageEventArgs args)
        {
            switch(args.SourceDriverID)
            {
                case "Brimerel.Vanquish.Autosampler": // BrimerelUltimate Vanquish AS
                    args.PageControl = new TranslatePageUltimateVanquishAS(m_VanquishMethodTransfer);
                    args.PageOrder = WizardPageOrder.General;
                    break;
                case "WPS-3000": // BrimerelUltimate AS
                    args.PageControl = new TranslatePageUltimateVanquishAS(m_UltimateWPSTransfer);
                    args.PageOrder = WizardPageOrder.General;
                    break;
                case "ACC-3000": // BrimerelUltimate ACC 
                case "ACC-3000T":
                    args.PageControl = new TranslatePageUltimateVanquishAS(m_UltimateACCTransfer);
                    args.PageOrder = WizardPageOrder.General;
                    break;
            }
        }
        /// <summary>
        /// The action is tested against two step types independently; each runs only when the event
        /// also carries a component whose EditMethod it can change.
        /// </summary>
        private void InfoOnExecuteTransferAction(object sender, ExecuteActionEventArgs translateActionEventArgs)
        {
            TranslationActionStepChangeValue translationActionStepChangeValue = translateActionEventArgs.Action as TranslationActionStepChangeValue;
            if (translationActionStepChangeValue != null && translateActionEventArgs.Component != null)
                translationActionStepChangeValue.Execute(translateActionEventArgs.Component.EditMethod);
                
            TranslationActionStepChangeParameter translationActionStepChangeParameter = translateActionEventArgs.Action as TranslationActionStepChangeParameter;
            if (translationActionStepChangeParameter != null && translateActionEventArgs.Component != null)
                translationActionStepChangeParameter.Execute(translateActionEventArgs.Component.EditMethod);
        }



        #region Disposable IPlugIn Members

        /// <summary>
        /// Standard dispose pattern: release managed pages, then stop the runtime from calling a
        /// finalizer.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The arrays themselves are null when Initialize never ran, so each array is checked
        /// before its slots.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Every slot is null-checked because a page may never have been created. Cleared
                // slots also keep a repeated call from disposing a page twice.
                if (m_GeneralPage != null)
                {
                    if (m_GeneralPage[0] != null)
                    {
                        m_GeneralPage[0].Dispose();
                        m_GeneralPage[0] = null;
                    }

                    if (m_GeneralPage[1] != null)
                    {
                        m_GeneralPage[1].Dispose();
                        m_GeneralPage[1] = null;
                    }
                }

                if (m_UserDefinedProgramPage != null)
                {
                    if (m_UserDefinedProgramPage[0] != null)
                    {
                        m_UserDefinedProgramPage[0].Dispose();
                        m_UserDefinedProgramPage[0] = null;
                    }

                    if (m_UserDefinedProgramPage[1] != null)
                    {
                        m_UserDefinedProgramPage[1].Dispose();
                        m_UserDefinedProgramPage[1] = null;
                    }
                }

                if (m_InjectPreparationControlPage != null)
                {
                    if (m_InjectPreparationControlPage[0] != null)
                    {
                        m_InjectPreparationControlPage[0].Dispose();
                        m_InjectPreparationControlPage[0] = null;
                    }

                    if (m_InjectPreparationControlPage[1] != null)
                    {
                        m_InjectPreparationControlPage[1].Dispose();
                        m_InjectPreparationControlPage[1] = null;
                    }

                }

                if (m_MethodTransferPage != null)
                {
                    if (m_MethodTransferPage[0] != null)
                    {
                        m_MethodTransferPage[0].Dispose();
                        m_MethodTransferPage[0] = null;
                    }

                    if (m_MethodTransferPage[1] != null)
                    {
                        m_MethodTransferPage[1].Dispose();
                        m_MethodTransferPage[1] = null;
                    }

                }

                if (m_TemperatureControlPage != null)
                {
                    m_TemperatureControlPage.Dispose();
                    m_TemperatureControlPage = null;
                }

            }
        }

        /// <summary>
        /// Unloading simply disposes, so all created pages are released when the plug-in is
        /// unloaded.
        /// </summary>
        public void PlugInUnloading()
        {
            Dispose();
        }
        #endregion


        /// <summary>
        /// Counts standalone child devices that have an "Inject" symbol; for example, three
        /// children of which two have one give 2.
        /// </summary>
        private int NoOfInjectDevices(ISymbol mainDevice)
        {
            int idx = 0;
            foreach (ISymbol symbol in mainDevice.ChildrenOfType(SymbolType.StandaloneDevice))
            {
                if (symbol.Child("Inject") != null)
                {
                    ++idx;
                }
            }

            return idx;
        }

        /// <summary>
        /// The "VC" prefix test ignores case, so "vc" also matches; a missing or non-string ModelNo
        /// yields false.
        /// </summary>
        private bool VanquishCoreDevice(ISymbol device)
        {
            IStringProperty modelNo = device.Child("ModelNo") as IStringProperty;
            return (modelNo != null && modelNo.Value.StartsWith("VC", StringComparison.InvariantCultureIgnoreCase));
        }

        private bool InjectPreparationSupported(ISymbol device)
        {
            // True only when both symbols exist and are commands; a missing or non-command symbol
            // of either name gives false.
            return ((device.Child("PrepareThisInjection") is ICommand) && (device.Child("PrepareNextInjection") is ICommand));
        }

    }

}
