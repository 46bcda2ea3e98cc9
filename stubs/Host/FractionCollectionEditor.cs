// Stand-in for the fraction collector's editor plug-in that calls 007's pages (not in the project): it adds them for the fraction collection device as that plug-in does, and nothing more.
using System;
using System.Linq;
using System.Reflection;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Hosting;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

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
            m_Helpers.GetMethod("AddFractionCollectionPages").Invoke(null, new object[] { device, model, view, WizardPageOrder.General });
        }
    }
}
