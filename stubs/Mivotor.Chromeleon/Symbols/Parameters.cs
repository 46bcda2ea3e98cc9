// Stand-in for the host kit's command parameters and their values in a program (IParameter, IIntParameter, ...).
namespace Mivotor.Chromeleon.Symbols
{
    public interface IParameter
    {
        string Name { get; }
    }

    public interface IIntParameter : IParameter
    {
    }

    public interface IDoubleParameter : IParameter
    {
    }

    public interface IParameterValue
    {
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
}
