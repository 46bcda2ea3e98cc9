// Stand-in for the host program's command line of a program (behind ICommandStep).
using System.Collections.Generic;
using Mivotor.Chromeleon.Symbols;

namespace Mivotor.Chromeleon.Kit
{
    /// <summary>
    /// A program step's time, command and values; ParameterValue gives null for null or absent
    /// parameters.
    /// </summary>
    public class CommandStep : ICommandStep
    {
        public CommandStep(RetentionTime retention, ICommand command)
            : this(retention, command, null)
        {
        }

        public CommandStep(RetentionTime retention, ICommand command, IDictionary<IParameter, IParameterValue> values)
        {
            Retention = retention;
            Command = command;
            Values = values ?? new Dictionary<IParameter, IParameterValue>();
        }

        public RetentionTime Retention { get; private set; }
        public ICommand Command { get; private set; }
        public IDictionary<IParameter, IParameterValue> Values { get; private set; }

        public IParameterValue ParameterValue(IParameter parameter)
        {
            IParameterValue value;
            return parameter != null && Values.TryGetValue(parameter, out value) ? value : null;
        }
    }
}
