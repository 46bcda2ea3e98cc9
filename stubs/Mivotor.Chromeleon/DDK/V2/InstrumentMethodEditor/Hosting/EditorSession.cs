// Stand-in for the host program's method editor session (V2): starts the plug-in of a device on a new method and raises the page events.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Hosting
{
    public class EditorSession
    {
        /// <summary>Creates the plug-in class of the assembly whose DriverID is the device's driver id.</summary>
        public EditorSession(Symbol device, Assembly plugInAssembly)
        {
            // The attribute first: a type that cannot load (a page with a WPF field under Mono) is not asked about its interfaces.
            Type type = plugInAssembly.GetTypes().FirstOrDefault(t => t.GetCustomAttributes(typeof(V2.Driver.DriverIDAttribute), false).Cast<V2.Driver.DriverIDAttribute>().Any(a => a.ID == device.DriverId)
                && typeof(IInitEditorPlugIn).IsAssignableFrom(t));
            if (type == null)
                throw new InvalidOperationException(plugInAssembly.GetName().Name + " has no editor plug-in for driver " + device.DriverId + ".");
            PlugIn = (IInitEditorPlugIn)Activator.CreateInstance(type);
            Editor = new EditorPlugIn(device);
            Method = NewMethod(device, Editor);
        }

        /// <summary>A session of a plug-in the host has at hand (one that pages of a library stand in for).</summary>
        public EditorSession(Symbol device, IInitEditorPlugIn plugIn)
        {
            PlugIn = plugIn;
            Editor = new EditorPlugIn(device);
            Method = NewMethod(device, Editor);
        }

        private static EditMethod NewMethod(Symbol device, EditorPlugIn editor)
        {
            Symbol root = device;
            while (root.Parent != null)
                root = root.Parent;
            var method = new EditMethod { SymbolTable = root };
            editor.Method = method;
            return method;
        }

        public IInitEditorPlugIn PlugIn { get; private set; }
        public EditorPlugIn Editor { get; private set; }
        public EditMethod Method { get; private set; }
        /// <summary>The wizard pages of every device model, by rising order.</summary>
        public IList<Page> WizardPages { get; private set; }

        /// <summary>
        /// As the host does: the plug-in's information, its Initialize, a new method acquiring the initially activated
        /// channels of the selected detectors, then Initialize on every page, and the session opened.
        /// </summary>
        public void Open()
        {
            (PlugIn as Extensions.ISupportPlugInInfo)?.InitializePlugInInfo(Editor);
            PlugIn.Initialize(Editor);
            foreach (var detector in Editor.Detectors.Where(d => d.Selected))
                foreach (var channel in detector.Channels.Where(c => c.InitiallyActivated))
                    Method.SetChannelActivated(channel, true);
            WizardPages = Editor.Models.SelectMany(m => m.OrderedWizardPages).OrderBy(p => p.Key).Select(p => p.Value).ToList();
            var pages = WizardPages.Concat(Editor.Models.SelectMany(m => m.Views).SelectMany(v => v.Pages).Cast<Page>()).Distinct();
            foreach (var page in pages.ToList())
            {
                page.Method = Method;
                var init = page.Control as IInitPage;
                if (init == null)
                    throw new InvalidOperationException("page '" + page.Caption + "' is no IInitPage.");
                init.Initialize(page, Method);
                // Page controls nested in the page that are pages themselves are initialized with it.
                foreach (var nested in Nested(page.Control).OfType<IInitPage>())
                    nested.Initialize(page, Method);
            }
            Method.IsDeviceViewSessionOpen = true;
            foreach (var page in pages)
                page.RaiseSessionEnter();
        }

        private static IEnumerable<Control> Nested(Control control)
        {
            foreach (Control child in control.Controls)
            {
                yield return child;
                foreach (var grandChild in Nested(child))
                    yield return grandChild;
            }
        }

        /// <summary>The wizard's Finish: every page hears of it, then the method is validated as before it is saved.</summary>
        public MethodValidationArgs Finish()
        {
            foreach (var page in Editor.Models.SelectMany(m => m.Pages).ToList())
                page.RaiseWizardFinish();
            return Method.RaiseMethodValidation();
        }

        public void Close()
        {
            Method.IsDeviceViewSessionOpen = false;
            var pages = WizardPages.Concat(Editor.Models.SelectMany(m => m.Pages)).Distinct().ToList();
            foreach (var page in pages)
                page.RaiseSessionLeave();
            // The editor is closed: its pages' controls go with it.
            foreach (var page in pages)
                page.Control.Dispose();
        }
    }
}
