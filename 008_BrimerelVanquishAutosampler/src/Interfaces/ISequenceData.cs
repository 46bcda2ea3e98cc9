/*
 * Exposes a sequence's injections as a list, and UpdateInjection replaces a single injection by
 * its index.
 */
using System.Collections.Generic;

using Brimerel.Vanquish.Autosampler.Helper_Classes;

namespace Brimerel.Vanquish.Autosampler.Interfaces
{
  internal interface ISequenceData
  {
    IList<InjectionData> Injections
    {
      get;
    }

    void UpdateInjection(int index, InjectionData newData);
  }
}
