// Stand-in for the host program's command symbol (behind ICommand): calls OnCommand when the host runs it, OnPreflightCommand when a program is checked.
using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Symbols;

namespace Mivotor.Chromeleon.Kit
{
    public class Command : Symbol, ICommand
    {
        private readonly List<Parameter> m_Parameters = new List<Parameter>();

        public Command(Device device, string name, string helpText)
            : base(device, name, helpText)
        {
        }

        public bool ImmediateNotReady { get; set; }
        public AuditLevel AuditLevel { get; set; }
        public event CommandEventHandler OnCommand;
        public event CommandEventHandler OnPreflightCommand;

        /// <summary>What the host itself does before and after the driver's handler (e.g. a channel's data).</summary>
        internal Action Before;
        internal Action After;

        public IList<Parameter> Parameters
        {
            get { lock (Device.Ddk.Lock) return m_Parameters.ToArray(); }
        }

        internal Parameter AddParameter(Parameter parameter)
        {
            lock (Device.Ddk.Lock)
                m_Parameters.Add(parameter);
            return parameter;
        }

        public IParameter FindParameter(string name)
        {
            foreach (Parameter parameter in Parameters)
                if (parameter.Name == name)
                    return parameter;
            return null;
        }

        /// <summary>The values of "name=value" texts, parsed by the parameters' types.</summary>
        public IDictionary<IParameter, IParameterValue> ParseValues(IEnumerable<string> texts)
        {
            var values = new Dictionary<IParameter, IParameterValue>();
            foreach (string text in texts)
            {
                string[] pair = text.Split(new[] { '=' }, 2);
                Parameter parameter = FindParameter(pair[0]) as Parameter;
                if (parameter == null || pair.Length < 2)
                    throw new ArgumentException(Name + " takes no parameter " + text);
                values[parameter] = parameter.Parse(pair[1]);
            }
            return values;
        }

        public void Run(RetentionTime retentionTime)
        {
            Run(retentionTime, null);
        }

        public void Run(RetentionTime retentionTime, IDictionary<IParameter, IParameterValue> values)
        {
            if (ImmediateNotReady)
                Device.MarkNotReady();
            if (Before != null)
                Before();
            CommandEventHandler handler = OnCommand;
            if (handler != null)
                handler(new CommandEventArgs(this, retentionTime, null, values));
            if (After != null)
                After();
        }

        internal void Preflight(IRunContext runContext, RetentionTime retentionTime, IDictionary<IParameter, IParameterValue> values)
        {
            CommandEventHandler handler = OnPreflightCommand;
            if (handler != null)
                handler(new CommandEventArgs(this, retentionTime, runContext, values));
        }
    }
}
