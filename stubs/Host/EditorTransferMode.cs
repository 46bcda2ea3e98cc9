// Stand-in for the host program's method transfer: a source device's method taken over into a new method of the plug-in's device.
using System;
using System.Linq;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Extensions;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Hosting;

namespace Host
{
    /// <summary>
    /// <c>editor PLUGIN.dll SYMBOLS-FILE --transfer SOURCE-SYMBOLS-FILE SOURCE-METHOD-FILE</c>: starts the
    /// plug-in on a new method of its device, reads the source device (the first of the source symbols
    /// file) and its method (MethodFile format), runs the host's transfer (MethodTransfer: capability,
    /// target device, the plug-in's transfer page, translated steps, the page's actions) and prints
    /// what it did, the source method and the translated method.
    /// </summary>
    public static class EditorTransferMode
    {
        public static int Run(string[] args)
        {
            int at = Array.IndexOf(args, "--transfer");
            if (at != 2 || args.Length != 5)
            {
                Console.Error.WriteLine("usage: Host.exe editor PLUGIN.dll SYMBOLS-FILE --transfer SOURCE-SYMBOLS-FILE SOURCE-METHOD-FILE");
                return 2;
            }
            var session = EditorVerb.Start(args[0], args[1]);
            if (session == null)
                return 1;
            var plugIn = session.PlugIn as ISupportPlugInInfo;
            if (plugIn == null)
            {
                Console.WriteLine(session.PlugIn.GetType().FullName + " transfers no methods.");
                return 1;
            }
            session.Open();
            var source = SymbolFile.Read(args[3]).First();
            var sourceMethod = new EditMethod { SymbolTable = source.Parent };
            MethodFile.Read(args[4], source.Parent, sourceMethod);
            var transfer = new MethodTransfer((Symbol)session.Editor.Symbol);
            bool done = transfer.Run(plugIn, source, sourceMethod, session.Method, session.WizardPages.First(), Console.Out);
            Console.WriteLine("source method steps:");
            sourceMethod.Write(Console.Out);
            if (done)
            {
                Console.WriteLine("translated method steps:");
                session.Method.Write(Console.Out);
            }
            session.Close();
            return done ? 0 : 1;
        }
    }
}
