// Stand-in for the host kit's ICommand: a command symbol; the host calls OnCommand when it is run.
namespace Mivotor.Chromeleon.Symbols
{
    public interface ICommand : ISymbol
    {
        bool ImmediateNotReady { get; set; }
        event CommandEventHandler OnCommand;
        /// <summary>Raised for each run of the command while a program is checked.</summary>
        event CommandEventHandler OnPreflightCommand;
        AuditLevel AuditLevel { get; set; }
        /// <summary>The command's parameter of that name, or null.</summary>
        IParameter FindParameter(string name);
    }
}
