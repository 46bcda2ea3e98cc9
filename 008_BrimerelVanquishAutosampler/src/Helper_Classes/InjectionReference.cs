namespace Brimerel.Vanquish.Autosampler.Helper_Classes
{
  /// <summary>
  /// An enum describing the information source used to support processing of UDPs.
  /// </summary>
  internal enum InjectionReference
  {
    /// <summary>
    /// This information has been prepared for the current injection already.
    /// If no current injection status is available it is assumed to be prepared.
    /// </summary>
    This,

    /// <summary>
    /// This information has been prepared for the next injection.
    /// </summary>
    Next,
    Current = This,
    InjectPathOpen = This,
  }
}
