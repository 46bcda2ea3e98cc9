// Stand-in for the host kit's command parameters: named values a command takes ("do Dev.Cmd Speed=5").
namespace Mivotor.Chromeleon.Symbols
{
    public interface IParameter : ISymbol
    {
        IDataType DataType { get; }
        IDataType ValueType { get; }
        bool Required { get; set; }
        AuditLevel AuditLevel { get; set; }
    }

    public interface IIntParameter : IParameter
    {
    }

    public interface IDoubleParameter : IParameter
    {
    }

    public interface IStringParameter : IParameter
    {
    }

    public interface IParameterValue
    {
        IParameter Parameter { get; }
    }

    public interface IIntParameterValue : IParameterValue
    {
        int? Value { get; }
    }

    public interface IDoubleParameterValue : IParameterValue
    {
        double? Value { get; }
    }

    /// <summary>A string property's value in a program.</summary>
    public interface IStringPropertyValue : IPropertyValue
    {
        string Value { get; }
    }

    public interface IStringParameterValue : IParameterValue
    {
        string Value { get; }
    }
}
