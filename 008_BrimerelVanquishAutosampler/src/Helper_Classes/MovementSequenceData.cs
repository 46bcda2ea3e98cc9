/*
 * Bundles one ISequenceData item for the movement module with the time it was created, read from
 * the supplied clock delegate, and a caller-given flag for whether the previous run had a
 * prepare-next-injection command. These are fixed at construction; only the inject-response flag
 * changes later.
 */
using System;
using Brimerel.Vanquish.Autosampler.Interfaces;
using Brimerel.Vanquish.Autosampler.Modules;

namespace Brimerel.Vanquish.Autosampler.Helper_Classes
{
  /// <summary>
  /// Help class for storing sequence data to be processed in the movement module.
  /// </summary>
  internal class MovementSequenceData
  {
    private DateTime m_createTime;
    private ISequenceData m_sequenceData;
    private bool m_bPreviousRunHasPrepNextInjection;
    private bool m_bPassedInjectResponse;

    internal MovementSequenceData(ISequenceData seqData, bool bPrevWithPrepCommand, MyCurrentTime now)
    {
      m_createTime = now.Invoke();
      m_sequenceData = seqData;
      m_bPassedInjectResponse = false;
      m_bPreviousRunHasPrepNextInjection = bPrevWithPrepCommand;
    }

    internal DateTime TimeCreated
    {
      get
      {
        return m_createTime;
      }
    }

    internal ISequenceData SequenceData
    {
      get
      {
        return m_sequenceData;
      }
    }

    /// <summary>
    /// The flag only goes from false to true; nothing in this class sets it back.
    /// </summary>
    internal void SetInjectResponsePassed()
    {
      m_bPassedInjectResponse = true;
    }

    internal bool PassedInjectResponse
    {
      get
      {
        return m_bPassedInjectResponse;
      }
    }

    internal bool PreviousRunwithPrepNextInjection
    {
      get
      {
        return m_bPreviousRunHasPrepNextInjection;
      }
    }
  }
}
