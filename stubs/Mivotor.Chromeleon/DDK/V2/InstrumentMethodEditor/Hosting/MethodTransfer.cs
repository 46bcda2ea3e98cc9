// Stand-in for the host program's method transfer wizard (V2): asks a plug-in how to take a source device's method over, shows its page, translates the steps and runs the page's actions.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.DDK.V2.Driver;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Extensions;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodTransfer;
using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Hosting
{
    public class MethodTransfer : ITransferPlugInInfo, IMethodTransferInfo, IMethodTransferPage, IMethodTransferMessages, IStoredActions
    {
        private readonly Symbol m_Target;
        private readonly Dictionary<string, string> m_DeviceMap = new Dictionary<string, string>();
        private readonly List<Action<EditMethod>> m_PropertyActions = new List<Action<EditMethod>>();

        /// <param name="target">The target device, the plug-in's symbol.</param>
        public MethodTransfer(Symbol target)
        {
            m_Target = target;
            Messages = new List<string>();
            Actions = new List<IMethodTransferAction>();
        }

        public ISymbol Symbol { get { return m_Target; } }
        public IMethodTransferInfo MethodTransferInfo { get { return this; } }
        public string Title { get; set; }
        public string Description { get; set; }
        public bool Visible { get; set; }
        /// <summary>The messages for the user, "Warning: text" or "Error: text".</summary>
        public List<string> Messages { get; private set; }
        public List<IMethodTransferAction> Actions { get; private set; }
        IMethodTransferMessages IMethodTransferPage.Messages { get { return this; } }
        IStoredActions IMethodTransferPage.StoredActions { get { return this; } }

        public event EventHandler<QueryTranslationCapabilitiesEventArgs> OnQueryTranslationCapabilities;
        public event EventHandler<QueryTargetDeviceEventArgs> OnQueryTargetDevice;
        public event EventHandler<TranslateSymbolEventArgs> OnTranslateSymbol;
        public event EventHandler<CreateDevicePageEventArgs> OnCreateDevicePage;
        public event EventHandler<ExecuteActionEventArgs> OnExecuteTransferAction;
        public event EventHandler<PageValidationArgs> PageValidationEvent;
        public event EventHandler<PageLeaveArgs> PageLeaveEvent;

        public void AddMessage(AuditLevel level, string text)
        {
            Messages.Add(level + ": " + text);
        }

        void IMethodTransferMessages.Clear()
        {
            Messages.Clear();
        }

        public void AddAction(IMethodTransferAction action)
        {
            Actions.Add(action);
        }

        public void AddPropertyStepAction(INumericProperty property, double? value)
        {
            AddPropertyStepAction(null, MethodTime.Zero, property, value);
        }

        /// <summary>Sets the property's step in the stage of that name (the settings' stage for null) at that time (made when missing; no value removes it).</summary>
        public void AddPropertyStepAction(string stageName, MethodTime time, INumericProperty property, double? value, string description = null)
        {
            if (property == null)
                return;
            m_PropertyActions.Add(method =>
            {
                var stage = stageName == null ? method.Stage(SeparationMethodStage.DeviceCommands) : method.Cast<Stage>().FirstOrDefault(s => s.Name == stageName);
                if (stage == null)
                    return;
                var timeStep = stage.GetTimeStep(time.Minutes, value.HasValue);
                var step = timeStep == null ? null : timeStep.SymbolSteps.OfType<SymbolStep>().FirstOrDefault(s => s.Symbol == property);
                if (!value.HasValue)
                    step?.Remove();
                else if (step == null)
                    timeStep.SymbolSteps.Add(new SymbolStep(property) { Value = value });
                else
                    step.Value = value;
            });
        }

        public void AddPropertyStepAction(string stageName, MethodTime time, IStringProperty property, string value, string description)
        {
            if (property == null)
                return;
            m_PropertyActions.Add(method =>
            {
                var stage = stageName == null ? method.Stage(SeparationMethodStage.DeviceCommands) : method.Cast<Stage>().FirstOrDefault(s => s.Name == stageName);
                if (stage == null)
                    return;
                var timeStep = stage.GetTimeStep(time.Minutes, true);
                var step = timeStep.SymbolSteps.OfType<SymbolStep>().FirstOrDefault(s => s.Symbol == property);
                if (step == null)
                    timeStep.SymbolSteps.Add(step = new SymbolStep(property));
                step.Text = value;
            });
        }

        public void RemoveAll()
        {
            Actions.Clear();
            m_PropertyActions.Clear();
        }

        public IDevice DefaultTargetDevice(string sourceDevicePath)
        {
            string path = DefaultTargetDevicePath(sourceDevicePath);
            return path == null ? null : Root(m_Target).Find(path) as IDevice;
        }

        public string DefaultTargetDevicePath(string sourceDevicePath)
        {
            string path;
            return m_DeviceMap.TryGetValue(sourceDevicePath, out path) ? path : null;
        }

        /// <summary>
        /// As the host's transfer wizard does: the plug-in's information, its capability for the
        /// source driver, the target device, its page (initialized on the source method, then left
        /// with Next when it shows), the source steps translated into the target method, and the
        /// page's actions run on it. Writes each stage to the log; false when the plug-in declines.
        /// </summary>
        public bool Run(ISupportPlugInInfo plugIn, Symbol sourceDevice, EditMethod sourceMethod, EditMethod targetMethod, IEditorComponent component, TextWriter log)
        {
            plugIn.InitializePlugInInfo(this);
            var capability = new QueryTranslationCapabilitiesEventArgs { SourceDriverID = sourceDevice.DriverId, Result = TranslationCapability.NotPossible };
            OnQueryTranslationCapabilities?.Invoke(this, capability);
            log.WriteLine("translation from " + sourceDevice.DriverId + ": " + capability.Result);
            if (capability.Result == TranslationCapability.NotPossible)
                return false;
            var query = new QueryTargetDeviceEventArgs { SourceDriverID = sourceDevice.DriverId, SourceDevice = sourceDevice as IDevice, EditMethod = targetMethod };
            OnQueryTargetDevice?.Invoke(this, query);
            m_DeviceMap[sourceDevice.Path] = string.IsNullOrEmpty(query.DefaultTargetDevicePath) ? m_Target.Path : query.DefaultTargetDevicePath;
            log.WriteLine("target of " + sourceDevice.Path + ": " + m_DeviceMap[sourceDevice.Path] + " (" + query.MatchLevel + ")");

            var pageArgs = new CreateDevicePageEventArgs { SourceDriverID = sourceDevice.DriverId };
            OnCreateDevicePage?.Invoke(this, pageArgs);
            var page = pageArgs.PageControl as IInitTransferDevicePage;
            if (page != null)
            {
                Visible = true;
                page.Initialize(this, m_Target, sourceMethod, sourceDevice);
                if (Visible)
                {
                    var validation = new PageValidationArgs(PageEventContext.Next);
                    PageValidationEvent?.Invoke(this, validation);
                    log.WriteLine("page " + Title + ": " + (validation.FailMessage == null ? "ok" : "failed: " + validation.FailMessage));
                    PageLeaveEvent?.Invoke(this, new PageLeaveArgs());
                }
                log.WriteLine("page title: " + Title);
                log.WriteLine("page description: " + Description);
            }

            foreach (var step in sourceMethod.AllSteps().ToList())
                Translate(sourceDevice, step, targetMethod, log);
            foreach (var action in Actions)
            {
                log.WriteLine("action: " + action.Description);
                OnExecuteTransferAction?.Invoke(this, new ExecuteActionEventArgs { Action = action, Component = component });
            }
            foreach (var action in m_PropertyActions)
                action(targetMethod);
            foreach (string message in Messages)
                log.WriteLine("message: " + message);
            if (pageArgs.PageControl != null)
                pageArgs.PageControl.Dispose();
            return true;
        }

        /// <summary>A step of the source device goes where the plug-in says (nowhere for an empty path); any other step keeps its path.</summary>
        private void Translate(Symbol sourceDevice, SymbolStep step, EditMethod targetMethod, TextWriter log)
        {
            var symbol = (Symbol)step.Symbol;
            string targetPath = symbol.Path;
            if (Below(symbol, sourceDevice))
            {
                string mapped = m_DeviceMap[sourceDevice.Path];
                // The same path below the mapped device, unless the plug-in says otherwise.
                var args = new TranslateSymbolEventArgs { SourceSymbol = symbol, SourceDriverID = sourceDevice.DriverId, MappedTargetDevicePath = mapped,
                    TargetSymbolPath = mapped + symbol.Path.Substring(sourceDevice.Path.Length) };
                OnTranslateSymbol?.Invoke(this, args);
                targetPath = args.TargetSymbolPath ?? string.Empty;
            }
            var target = targetPath.Length == 0 ? null : Root(m_Target).Find(targetPath);
            if (target == null)
            {
                log.WriteLine("dropped: " + symbol.Path + (targetPath.Length == 0 ? "" : " (no " + targetPath + " in the target)"));
                return;
            }
            var stage = targetMethod.Stage(((Stage)step.Owner.Stage).Kind);
            stage.GetTimeStep(step.Owner.Time, true).SymbolSteps.Add(new SymbolStep(target) { Value = step.Value, Text = step.Text });
        }

        private static bool Below(Symbol symbol, Symbol device)
        {
            for (var s = symbol; s != null; s = s.Parent)
                if (s == device)
                    return true;
            return false;
        }

        private static Symbol Root(Symbol symbol)
        {
            while (symbol.Parent != null)
                symbol = symbol.Parent;
            return symbol;
        }
    }
}
