namespace Brimerel.Vanquish.Autosampler.ChargerControl
{
  /// <summary>
  /// List of defined shelf types
  /// </summary>
  internal enum ShelfTypeList
  {
    /// <summary>
    /// Values match the number in each name. None is 1, so zero is not a member.
    /// </summary>
    None = 1,
    Shelf_9L = 9,
    Shelf_20L = 20
  }
}
