// Stand-in for the host program's command line of a program (behind ICommandStep).
using Mivotor.Chromeleon.Symbols;

namespace Mivotor.Chromeleon.Kit
{
    public class CommandStep : ICommandStep
    {
        public CommandStep(RetentionTime retention, ICommand command)
        {
            Retention = retention;
            Command = command;
        }

        public RetentionTime Retention { get; private set; }
        public ICommand Command { get; private set; }

        /// <summary>The steps of this kit give no parameter values.</summary>
        public IParameterValue ParameterValue(IParameter parameter)
        {
            return null;
        }
    }
}
