namespace Brimerel.Vanquish.Autosampler.Helper_Classes
{
  /// <summary>
  /// List of colors for the square tray in Vanquish samplers.
  /// </summary>
  public enum TrayColorIndex
  {
    /// <summary>
    /// Red serving vault.
    /// </summary>
    Red = 1,
    /// <summary>
    /// Green serving vault.
    /// </summary>
    Green = 2,
    /// <summary>
    /// Blue serving vault.
    /// </summary>
    Blue = 3,
    /// <summary>
    /// Yellow serving vault.
    /// </summary>
    Yellow = 4
  }
}
