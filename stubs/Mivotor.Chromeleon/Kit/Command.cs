// Stand-in for the host program's command (behind ICommand): runs the driver's handler with the parameter values given.
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Symbols;

namespace Mivotor.Chromeleon.Kit
{
    /// <summary>
    /// Holds a command's parameters and runs it. Run turns "name=value" texts into values and
    /// throws ArgumentException for a text without '=', an unknown name or a missing required
    /// parameter. It then marks the device not ready if ImmediateNotReady is set, and calls Before,
    /// the OnCommand handlers and After, in that order. Last, it raises the device's sync, using a
    /// manual run context when none is given. Preflight only raises OnPreflightCommand.
    /// </summary>
    public class Command : Symbol, ICommand
    {
        private readonly List<Parameter> m_Parameters = new List<Parameter>();

        public Command(Device device, string name, string helpText)
            : base(device, name, helpText)
        {
        }

        public bool ImmediateNotReady { get; set; }
        public AuditLevel AuditLevel { get; set; }
        IDevice ICommand.Device { get { return Device; } }
        public event CommandEventHandler OnCommand;
        public event CommandEventHandler OnPreflightCommand;

        /// <summary>What the host itself does before and after the driver's handler (e.g. a channel's data).</summary>
        internal Action Before;
        internal Action After;

        public IList<Parameter> Parameters { get { return m_Parameters.ToArray(); } }

        public IIntParameter AddParameter(string name, string helpText, ITypeInt dataType)
        {
            return Add(new Parameter(name, helpText, (DataType)dataType));
        }

        public IDoubleParameter AddParameter(string name, string helpText, ITypeDouble dataType)
        {
            return Add(new Parameter(name, helpText, (DataType)dataType));
        }

        public IStringParameter AddParameter(string name, string helpText, ITypeString dataType)
        {
            return Add(new Parameter(name, helpText, (DataType)dataType));
        }

        public IParameter FindParameter(string name)
        {
            foreach (Parameter p in m_Parameters)
                if (p.Name == name)
                    return p;
            return null;
        }

        private Parameter Add(Parameter parameter)
        {
            m_Parameters.Add(parameter);
            return parameter;
        }

        public void Run(RetentionTime retentionTime)
        {
            Run(retentionTime, new string[0], null);
        }

        /// <summary>Runs the command with "name=value" parameters, in a manual run unless a run context is given.</summary>
        public void Run(RetentionTime retentionTime, string[] parameters, IRunContext runContext)
        {
            Run(retentionTime, Values(parameters), runContext);
        }

        /// <summary>Runs the command with parameter values, in a manual run unless a run context is given.</summary>
        public void Run(RetentionTime retentionTime, IDictionary<IParameter, IParameterValue> values, IRunContext runContext)
        {
            CommandEventArgs args = new CommandEventArgs(retentionTime, this, values, runContext ?? RunContext.Manual());
            if (ImmediateNotReady)
                Device.MarkNotReady();
            if (Before != null)
                Before();
            CommandEventHandler handler = OnCommand;
            if (handler != null)
                handler(args);
            if (After != null)
                After();
            Device.RaiseSync(retentionTime, args.RunContext);
        }

        /// <summary>A preflight meets the command in a program.</summary>
        public void Preflight(RetentionTime retentionTime, IRunContext runContext)
        {
            Preflight(retentionTime, runContext, null);
        }

        public void Preflight(RetentionTime retentionTime, IRunContext runContext, IDictionary<IParameter, IParameterValue> values)
        {
            CommandEventHandler handler = OnPreflightCommand;
            if (handler != null)
                handler(new CommandEventArgs(retentionTime, this, values, runContext));
        }

        /// <summary>The values of "name=value" texts, as a program step gives them.</summary>
        public IDictionary<IParameter, IParameterValue> ParseValues(IEnumerable<string> parameters)
        {
            return Values(parameters.ToArray());
        }

        private IDictionary<IParameter, IParameterValue> Values(string[] parameters)
        {
            Dictionary<IParameter, IParameterValue> values = new Dictionary<IParameter, IParameterValue>();
            foreach (string text in parameters)
            {
                int equals = text.IndexOf('=');
                Parameter parameter = equals < 0 ? null : (Parameter)FindParameter(text.Substring(0, equals));
                if (parameter == null)
                    throw new ArgumentException(Name + " takes no parameter " + text);
                values[parameter] = parameter.ToValue(text.Substring(equals + 1));
            }
            foreach (Parameter p in m_Parameters)
                if (p.Required && !values.ContainsKey(p))
                    throw new ArgumentException(Name + " needs the parameter " + p.Name);
            return values;
        }
    }
}
