/// <summary>
/// Enum with a single member, Default, whose integer value is 6000.
/// </summary>
public enum PropValveDelayEN : int
{
    Default = 6000
};
