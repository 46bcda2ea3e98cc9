// Stand-in for the host kit's CommandEventArgs: what OnCommand receives (the command, the retention time it runs at, its parameters' values, in a program the run context).
using System;
using System.Collections.Generic;

namespace Mivotor.Chromeleon.Symbols
{
    public class CommandEventArgs : EventArgs
    {
        private readonly IDictionary<IParameter, IParameterValue> m_Values;

        public CommandEventArgs(RetentionTime retentionTime)
            : this(null, retentionTime, null, null)
        {
        }

        public CommandEventArgs(ICommand command, RetentionTime retentionTime, IRunContext runContext, IDictionary<IParameter, IParameterValue> values)
        {
            Command = command;
            RetentionTime = retentionTime;
            RunContext = runContext;
            m_Values = values ?? new Dictionary<IParameter, IParameterValue>();
        }

        public ICommand Command { get; private set; }
        public RetentionTime RetentionTime { get; private set; }
        public IRunContext RunContext { get; private set; }

        public IParameterValue ParameterValue(IParameter parameter)
        {
            IParameterValue value;
            return parameter != null && m_Values.TryGetValue(parameter, out value) ? value : null;
        }
    }
}
