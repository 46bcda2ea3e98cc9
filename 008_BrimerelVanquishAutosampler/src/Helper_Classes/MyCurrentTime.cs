using System;

namespace Brimerel.Vanquish.Autosampler.Helper_Classes
{
  /// <summary>
  /// Supplies the current time.
  /// </summary>
  public delegate DateTime MyCurrentTime();
}
