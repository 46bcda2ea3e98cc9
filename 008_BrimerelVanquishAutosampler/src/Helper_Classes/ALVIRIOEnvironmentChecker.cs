using System;
using Mivotor.Chromeleon.Symbols;
using Brimerel.Vanquish.Autosampler.Modules;
using Brimerel.Vanquish.Autosampler.Properties;

namespace Brimerel.Vanquish.Autosampler.Helper_Classes
{
  /// <summary>
  /// Helper class for rack removal due to rapid inject calls.
  /// </summary>
  /// <remarks>
  /// When single sample sequences follow each other rapidly, the rack is not discharged right
  /// after the inject response but only after a configurable delay.
  /// </remarks>
  internal class ALVIRIOEnvironmentChecker
  {
    private bool m_bIsDual;
    private bool m_bPotentialALVIRIO;
    private int m_currentSamplesCount;
    private DateTime? m_BeginHystereses;
    private MyCurrentTime m_MyTime;
    private bool m_bInAnalysis;
    private double m_alvirioDelayTime;

    internal ALVIRIOEnvironmentChecker(bool bIsDual, MyCurrentTime MyTime, int alvirioDelayTime)
    {
      m_bIsDual = bIsDual;
      m_MyTime = MyTime;
      m_bPotentialALVIRIO = false;
      m_bInAnalysis = false;
      m_BeginHystereses = null;
      m_currentSamplesCount = 0;
      m_alvirioDelayTime = Convert.ToDouble(alvirioDelayTime);
    }

    /// <summary>
    /// Tracks sample-count transitions. A change from 0 to 1 marks a possible rapid single-sample
    /// run, a change from 1 to 0 starts the delay timer, and any count above 1 cancels both.
    /// </summary>
    internal void SequenceUpdate(int noSamples)
    {
      if (noSamples > 1)
      {
        // most probably real multi sample sequence - no need to check
        m_bPotentialALVIRIO = false;
        m_BeginHystereses = null;
      }
      else if (noSamples == 1 && m_currentSamplesCount == 0)
      {
        m_bPotentialALVIRIO = true;
      }
      else if (noSamples == 0)
      {
        // The timer starts only when the previous count was 1 and the flag is still set.
        if ((m_currentSamplesCount == 1) && m_bPotentialALVIRIO)
        {
          m_BeginHystereses = m_MyTime.Invoke();
        }
      }

      m_currentSamplesCount = noSamples;
      // Every sequence update ends the in-analysis state set by ReceivedInjectResponse.
      m_bInAnalysis = false;
    }

    internal void ReceivedInjectResponse()
    {
      m_bInAnalysis = true;
    }

    /// <summary>
    /// This getter has a side effect: once the delay has elapsed, it clears the timer. Later reads
    /// then return false until the next 1-to-0 transition. The flag itself stays set until a count
    /// above 1 arrives.
    /// </summary>
    internal bool DelayRackRemoval
    {
      get
      {
        if (m_bIsDual)
        {
          return false;
        }

        if (m_bPotentialALVIRIO)
        {
          if (m_bInAnalysis)
          {
              return true;
          }

          if (m_BeginHystereses != null)
          {
            TimeSpan waitTime = m_MyTime.Invoke() - m_BeginHystereses.Value;
            if (waitTime.TotalSeconds < m_alvirioDelayTime)
            {
              return true;
            }

            // reset fields
            m_BeginHystereses = null;
            return false;
          }
        }

        return false;
      }
    }
  }
}
