namespace Brimerel.Vanquish.Autosampler.ChargerControl
{
  /// <summary>
  /// List of tray positions as defined in each charger slot.
  /// </summary>
  internal enum TrayPositionList
  {
    A01 = 1,
    A02 = 2,
    A03 = 3,
    A04 = 4,
    A05 = 5,
    A06 = 6,
    A07 = 7,
    A08 = 8,
    A09 = 9,
    A10 = 10,
    A11 = 11,
    A12 = 12,
    A13 = 13,
    A14 = 14,
    A15 = 15,
    A16 = 16,
    A17 = 17,
    A18 = 18,
    A19 = 19,
    A20 = 20,
    /// <summary>
    /// Values skip 21 and 22: A01 to A20 map to 1 to 20, V is 23 and Park is 24.
    /// </summary>
    V = 23,
    Park = 24
  }
}
