/// <summary>
/// Two integer encode modes for the PID: Linear 0, Motor 1.
/// </summary>
public enum PIDEncodeMode: int
{
    Linear = 0,
    Motor = 1
};
