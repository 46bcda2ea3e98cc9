// Stand-in for the host kit's ICommandStep: a program line that runs a command.
namespace Mivotor.Chromeleon.Symbols
{
    public interface ICommandStep : IProgramStep
    {
        ICommand Command { get; }
        /// <summary>The value the step gives the parameter, or null.</summary>
        IParameterValue ParameterValue(IParameter parameter);
    }
}
