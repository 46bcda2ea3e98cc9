// Stand-in for the host program's command line of a program (behind ICommandStep).
using System.Collections.Generic;
using Mivotor.Chromeleon.Symbols;

namespace Mivotor.Chromeleon.Kit
{
    public class CommandStep : ICommandStep
    {
        private readonly IDictionary<IParameter, IParameterValue> m_Values;

        public CommandStep(RetentionTime retention, ICommand command)
            : this(retention, command, null)
        {
        }

        public CommandStep(RetentionTime retention, ICommand command, IDictionary<IParameter, IParameterValue> values)
        {
            Retention = retention;
            Command = command;
            m_Values = values ?? new Dictionary<IParameter, IParameterValue>();
        }

        public RetentionTime Retention { get; private set; }
        public ICommand Command { get; private set; }
        public IDictionary<IParameter, IParameterValue> Values { get { return m_Values; } }

        public IParameterValue ParameterValue(IParameter parameter)
        {
            IParameterValue value;
            return parameter != null && m_Values.TryGetValue(parameter, out value) ? value : null;
        }
    }
}
