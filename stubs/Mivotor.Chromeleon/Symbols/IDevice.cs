// Stand-in for the host kit's IDevice: a device of the symbol tree, with its properties, commands, structs and audit trail.
namespace Mivotor.Chromeleon.Symbols
{
    public interface IDevice : ISymbol
    {
        IStringProperty CreateProperty(string name, string helpText, ITypeString dataType);
        IIntProperty CreateProperty(string name, string helpText, ITypeInt dataType);
        IDoubleProperty CreateProperty(string name, string helpText, ITypeDouble dataType);
        IStringProperty CreateStandardProperty(StandardPropertyID id, ITypeString dataType);
        IIntProperty CreateStandardProperty(StandardPropertyID id, ITypeInt dataType);
        ICommand CreateCommand(string name, string helpText);
        IStruct CreateStruct(string name, string helpText);
        void AuditMessage(AuditLevel level, string text);
        /// <summary>Raised at the end of a preflight check of a program.</summary>
        event PreflightEventHandler OnPreflightEnd;
    }
}
