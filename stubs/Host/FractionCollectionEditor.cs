// Stand-in for the fraction collector's editor plug-in that calls 007's pages (not in the project): it adds them for the fraction collection device as that plug-in does, and nothing more.
using System;
using System.Linq;
using System.Globalization;
using System.Reflection;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Hosting;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;
using Mivotor.InstrumentServerInterfaces;

namespace Host
{
    public sealed class FractionCollectionEditor : IInitEditorPlugIn
    {
        private const string Helpers = "Mivotor.DDK.V2.FractionCollection.Components.PlugInHelpers";
        private readonly Type m_Helpers;

        private FractionCollectionEditor(Type helpers)
        {
            m_Helpers = helpers;
        }

        /// <summary>True for 007's assembly: a library of pages, no plug-in of its own.</summary>
        public static bool Serves(Assembly assembly)
        {
            return assembly.GetType(Helpers) != null;
        }

        /// <summary>The session on the first device that collects fractions (it, or a sub-device of it, has CollectFractions).</summary>
        public static EditorSession Start(System.Collections.Generic.IList<Symbol> devices, Assembly assembly)
        {
            var device = devices.FirstOrDefault(d => d.Child("CollectFractions") != null || d.ChildrenOfType(SymbolType.Device).Any(s => s.Child("CollectFractions") != null));
            if (device == null)
            {
                Console.WriteLine("no fraction collection device in the symbols");
                return null;
            }
            return new EditorSession(device, new FractionCollectionEditor(assembly.GetType(Helpers)));
        }

        /// <summary>A device model and view for the fraction collector, and 007's three pages on its fraction collection (sub-)device.</summary>
        public void Initialize(IEditorPlugIn plugIn)
        {
            var model = plugIn.DeviceModels.Add(plugIn.Symbol, System.Drawing.SystemIcons.Application);
            var view = model.EditorDeviceViews.Add(EditorViewOrder.Detector);
            var device = (ISymbol)m_Helpers.GetMethod("FractionCollectionSubDevice").Invoke(null, new object[] { plugIn.Symbol }) ?? plugIn.Symbol;
            var context = m_Helpers.GetMethod("AddFractionCollectionPages").Invoke(null, new object[] { device, model, view, WizardPageOrder.General });
            context.GetType().GetEvent("SimulationCompleted").AddEventHandler(context, new EventHandler<EventArgs>((s, e) => PrintPreview(context)));
        }

        /// <summary>What the preview shows, as text: the chromatograms, the status, the fractions and tube messages of the simulated run.</summary>
        private static void PrintPreview(object context)
        {
            var chromatograms = (System.Collections.Generic.IEnumerable<IChromatogram>)context.GetType().GetProperty("SimulatedChromatograms").GetValue(context);
            Console.WriteLine("preview: " + string.Join(", ", chromatograms.Select(c => c.Name + (c.Error == null ? " (" + c.SignalReader.Count + " points)" : " (" + c.Error.Message + ")")))
                + "; " + context.GetType().GetProperty("ErrorMessage").GetValue(context));
            var first = chromatograms.FirstOrDefault(c => c.Error == null);
            if (first == null || first.Injection.AuditTrail.Messages == null)
                return;
            foreach (var message in first.Injection.AuditTrail.Messages)
                Console.WriteLine("  " + (message.Category == AuditTrailMessageCategory.FractionInfo
                    ? string.Format(CultureInfo.InvariantCulture, "fraction {0} tube {1}: {2:0.000}-{3:0.000} min, {4:0.###} of {5:0.###} ml ({6} to {7}){8}", message.FractionID, message.FractionPosition,
                        message.FractionStartTime, message.FractionEndTime, message.FractionVolume, message.MaximumVolume, message.FractionStartReason, message.FractionEndReason,
                        string.Concat((message.PeakDetectorInfos ?? new PeakDetectorFractionInfo[0]).Select(d => string.Format(CultureInfo.InvariantCulture, "; {0} delay {1:0.###} min{2}", d.PeakDetectorDeviceName, d.DelayTime, d.PeakDetected ? " peak" : ""))))
                    : message.ToString()));
        }
    }
}
