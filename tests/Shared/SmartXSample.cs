using System;
using System.IO;
using System.Linq;
using Host;
using Host.SmartX;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Hosting;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX;

namespace SmartX.Tests
{
    /// <summary>A SmartX plug-in started by the smartx start on a part's shipped sample, or on a changed copy of it.</summary>
    public class SmartXSample
    {
        public SmartXSample(Type plugIn, string symbols, string method, string[] settings)
        {
            Host = SmartXVerb.Start(plugIn.Assembly.Location, symbols, method);
            foreach (string setting in settings)
                SmartXVerb.Apply(Host, setting);
        }

        public SmartXHost Host { get; private set; }

        /// <summary>The steps of a stage of the method built, "minutes  step"; empty when the stage is missing.</summary>
        public string[] Steps(SmartXMethodType kind, string stage)
        {
            var found = Host.Build(kind).StageList.FirstOrDefault(s => s.Name == stage);
            return found == null ? new string[0] : found.TimeSteps.Cast<TimeStep>()
                .SelectMany(t => t.SymbolSteps.Select(s => t.Time.ToString("0.000", System.Globalization.CultureInfo.InvariantCulture) + "  " + s)).ToArray();
        }

        public string[] Stages(SmartXMethodType kind)
        {
            return Host.Build(kind).StageList.Select(s => s.Name).ToArray();
        }

        public ValueNode Value(SmartXMethodType kind, string id)
        {
            return (ValueNode)Host.FindNode(kind, id);
        }

        /// <summary>A copy of a sample file with one text replaced.</summary>
        public static string Changed(string samples, string file, string text, string by)
        {
            string path = Path.Combine(Path.GetTempPath(), "smartx-" + Guid.NewGuid().ToString("N") + Path.GetExtension(file));
            File.WriteAllText(path, File.ReadAllText(Path.Combine(samples, file)).Replace(text, by));
            return path;
        }

        /// <summary>A part's sample folder, samples/PART of the checkout.</summary>
        public static string SampleFolder(string part)
        {
            return Path.Combine(Root(), "samples", part);
        }

        private static string Root()
        {
            var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!File.Exists(Path.Combine(dir.FullName, "Program.sln")))
                dir = dir.Parent;
            return dir.FullName;
        }
    }
}
