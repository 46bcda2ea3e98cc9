// Stand-in for the host kit's CommandEventArgs: what OnCommand receives (the retention time the command runs at,
// the command, its parameter values, the run it belongs to).
using System;
using System.Collections.Generic;

namespace Mivotor.Chromeleon.Symbols
{
    public class CommandEventArgs : EventArgs
    {
        private readonly IDictionary<IParameter, IParameterValue> m_Values;

        public CommandEventArgs(RetentionTime retentionTime)
            : this(retentionTime, null, null, null)
        {
        }

        public CommandEventArgs(RetentionTime retentionTime, ICommand command, IDictionary<IParameter, IParameterValue> values, IRunContext runContext)
        {
            RetentionTime = retentionTime;
            Command = command;
            m_Values = values ?? new Dictionary<IParameter, IParameterValue>();
            RunContext = runContext;
        }

        public RetentionTime RetentionTime { get; private set; }
        public ICommand Command { get; private set; }
        public IRunContext RunContext { get; private set; }

        /// <summary>The value given for a parameter, or null when none was given.</summary>
        public IParameterValue ParameterValue(IParameter parameter)
        {
            IParameterValue value;
            return parameter != null && m_Values.TryGetValue(parameter, out value) ? value : null;
        }
    }
}
