/// <summary>
/// Integer switch for PID sinus commutation: Off 0, On 1.
/// </summary>
public enum PIDSinusCommutation: int
{
    Off = 0,
    On = 1
};
