// Stand-in for the host kit's ICommand: a command symbol; the host calls OnCommand when it is run.
namespace Mivotor.Chromeleon.Symbols
{
    public interface ICommand : ISymbol
    {
        bool ImmediateNotReady { get; set; }
        event CommandEventHandler OnCommand;
        /// <summary>Raised when a preflight meets the command in a program.</summary>
        event CommandEventHandler OnPreflightCommand;
        AuditLevel AuditLevel { get; set; }
        IDevice Device { get; }
        string HelpText { get; set; }
        IIntParameter AddParameter(string name, string helpText, ITypeInt dataType);
        IDoubleParameter AddParameter(string name, string helpText, ITypeDouble dataType);
        IStringParameter AddParameter(string name, string helpText, ITypeString dataType);
        IParameter FindParameter(string name);
    }
}
