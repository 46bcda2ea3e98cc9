/*
 * Estimates how long one wavelength scan cycle takes on one of two grating motors. GetScanDuration
 * checks the speed and scales nanometers by 10. CalcScanRepeatTime then turns the start and end
 * wavelengths of the chosen mode into motor positions and widens them by one step each way. It
 * adds the scan time for the speed to the time needed to move back to the start, adds 10 percent
 * and rounds the total up to a coarse grid. The constructor must build the fast-scan table first,
 * because the superfast estimate reads it.
 */
using System;

namespace Mivotor.DDK.V2.FLD3000.EditorPlugIn
{
  // <summary>
  // ScanTimeCalculator to calculate the min. wavelenght scan duration for Scan plugin
  // </summary>
  public class ScanTimeCalculator
  {
    /// <summary>
    /// Indexes m_Phi and m_A, so each value must be a valid index into both arrays.
    /// </summary>
    enum MotorIndex { Gmex = 0, Gmem = 1 };
    /// <summary>
    /// Values 0 to 3 are the only speeds GetScanDuration accepts; any other int makes it return -1.
    /// </summary>
    public enum ScanSpeeds { Superfast = 0, Fast = 1, Medium = 2, Slow = 3 };
    /// <summary>
    /// Sync sets both motors from one range plus an emission offset, but only the emission limits
    /// are timed.
    /// </summary>
    public enum ScanModes{Gmex =  1, Gmem = 2, Sync = 3};
    const int DataRepeatScanReserveTimePercent = 10;
    const int CFactorWavelengthNm = 10;
    const double Nex = 1200.0;
    const double Tex = 43.4;
    const double Cex = 79.57;
    const double Nem = 1200.0;
    const double Tem = 61.6;
    const double Cem = 79.57;
    const int NormalScanAccParam = 2100;
    const int SlowScanAccParam = 10500;

    /// <summary>
    /// Rounds up to a multiple of a step that grows with the value: 10 below 200, 20 below 600, 50
    /// below 2000, 100 below 5000, 200 below 10000, else 1000. The bucket is chosen from the
    /// unrounded value, so 123 becomes 130, 199 becomes 200 and 1234 becomes 1250. Adding step
    /// minus one before the integer division makes it round up, and exact multiples stay unchanged.
    /// </summary>
    static void FitScanRepeatTime(ref long repeatTime)
    {
      if (repeatTime < 200)
      {
        repeatTime += 9;
        repeatTime /= 10;
        repeatTime *= 10;
      }
      else if (repeatTime < 600)
      {
        repeatTime += 19;
        repeatTime /= 20;
        repeatTime *= 20;
      }
      else if (repeatTime < 2000)
      {
        repeatTime += 49;
        repeatTime /= 50;
        repeatTime *= 50;
      }
      else if (repeatTime < 5000)
      {
        repeatTime += 99;
        repeatTime /= 100;
        repeatTime *= 100;
      }
      else if (repeatTime < 10000)
      {
        repeatTime += 199;
        repeatTime /= 200;
        repeatTime *= 200;
      }
      else
      {
        repeatTime += 999;
        repeatTime /= 1000;
        repeatTime *= 1000;
      }
    }

    /// <summary>
    /// Per-step times for the normal ramp, largest first; CalcMoveTime reads only indices below
    /// m_AccParams[2].
    /// </summary>
    readonly ushort[] m_NormalAccTable =
                new ushort[]{   999, 566, 426, 354, 308, 276, 252, 233, 218, 205, 194, 185, 177, 170, 164, 158, 153, 
                                148, 144, 140, 136, 133, 130, 127, 124, 121, 119, 117, 115, 113, 111, 109, 107, 105, 
                                103, 102, 101, 100, 99, 98, 97, 96, 95, 94, 93, 92, 91, 90, 89, 89, 89, 89, 89, 89, 
                                89, 89, 89, 89, 89, 89, 89, 89, 89, 89, 89, 89, 89, 89, 89};
    /// <summary>
    /// The first m_FastscanAccParams[2] entries come from a tanh curve, and the remaining entries
    /// repeat the last of them.
    /// </summary>
    readonly ushort[] m_FastScanAccTable = new ushort[128];
    /// <summary>
    /// Index 0 is the per-step time after the ramp and index 2 is the ramp length in steps;
    /// CalcMoveTime reads both.
    /// </summary>
    readonly int[] m_AccParams =                                                // only for init of normal scans
                new int[] {89, 1000, 48, 3};
    /// <summary>
    /// Index 0 is the constant per-step time, index 1 the other level of the tanh curve and index 2
    /// the number of ramp entries. CalculateAccTable and CalculateFastScanTime both rely on this
    /// layout.
    /// </summary>
    readonly int[] m_FastscanAccParams =                                        // also for superfast scan 
                new int[] {210, 1000, 40};

    readonly double[] m_Phi = 
      new[] {4.688502295008018E-11, 4.688502295008018E-11 };
    readonly double[] m_A =
      new[] {2.0 * Math.Cos(0.3787364476827695) / 1200.0,
        2.0 * Math.Cos(0.5375614096142535) / 1200.0 };

    public ScanTimeCalculator()
    {
      CalculateAccTable();
    }

    /// <summary>
    /// Entry i is (1000 + 210) / 2 = 605 minus the rounded value of 395 * tanh((i - 20) / 5). At i
    /// = 20 tanh is 0, giving 605; at i = 30, tanh(2) is about 0.964, giving 605 - 381 = 224. The
    /// length guard avoids an index error if the parameter array has fewer than three entries.
    /// </summary>
    void CalculateAccTable()
    {
      if (m_FastscanAccParams.Length < 3)
        return;

      for (var i = 0; i < m_FastscanAccParams[2]; i++)
      {
        m_FastScanAccTable[i] =
                (ushort)((m_FastscanAccParams[1] + m_FastscanAccParams[0])/ 2 -
                (ushort)((m_FastscanAccParams[1] - m_FastscanAccParams[0])/ 2.0 *
                System.Math.Tanh(((double)i - (double)(m_FastscanAccParams[2])/ 2.0)/ 5.0) + 0.5));
      }

      for (var i = m_FastscanAccParams[2]; i < 128; i++)
      {
        m_FastScanAccTable[i] = m_FastScanAccTable[(m_FastscanAccParams[2])- 1];
      }
    }

    /// <summary>
    /// Calculate the move time
    /// </summary>
    /// <param name="from">the position</param>
    /// <param name="to">the end position</param>
    /// <returns>the time in ms</returns>
    int CalcMoveTime(ushort from, ushort to)
    {
      // Counts each table entry twice, once for the ramp up and once for the mirrored ramp down.
      // Up to 2 * 48 = 96 steps, it doubles the first steps / 2 entries and adds the middle entry
      // when steps is odd. Beyond 96 steps, it doubles the whole 48-entry ramp and adds 89 for
      // each further step. For 3 steps: 2 * 999 + 566 = 2564, and (2564 + 1000) / 1000 + 25 = 28.
      var time = 0;
      var steps = to - from;

      if (steps == 0)
      {
        return 0;
      }
      if (steps < 0)
      {
        steps = -steps;
      }
      if (steps <= 2 * m_AccParams[2])
      {
        for (var i = 0; i < steps / 2; ++i)
        {
          time += (2 * m_NormalAccTable[i]);
        }

        // For an odd step number the last step is added too
        if ((steps % 2) != 0)
        {
          time += m_NormalAccTable[steps/ 2];
        }
      }
      else
      {
        for (var i = 0; i < m_AccParams[2]; i++)
        {
          time += (2 * m_NormalAccTable[i]);
        }

        for (var i = 2 * m_AccParams[2]; i < steps; i++)
        {
          time += m_AccParams[0];
        }
      }

      /* Minimum wait time between running next scan is 40ms,
       * plus prevous scan's staying time (normal 25ms) and max 15ms delay
       * Otherwise, very high possibility that busy status is detected
       * possibly caused by firmware jitter in sending out MAXON_STOP
       */
      return (time + 1000) / 1000 + 25;
    }

    /// <summary>
    /// Sums the fast ramp twice and adds 210 for each of steps + 20 steps; the caller divides the
    /// total by 1000.
    /// </summary>
    int CalculateFastScanTime(int steps)
    {
      var time = 0;

      for (var i = 0; i < m_FastscanAccParams[2]; i++)
      {
        time += 2 * m_FastScanAccTable[i];
      }

      for (var i = 0; i < steps + 20; i++)
      {
        time += m_FastscanAccParams[0];
      }
      return time;
    }

    long CalculateScanMaxTime(ushort scanStartPos, ushort scanEndPos, ScanSpeeds speedMode)
    {
      // Counts both ends, so positions 100 to 110 give 11 steps.
      var steps = scanEndPos > scanStartPos ? scanEndPos - scanStartPos + 1 : scanStartPos - scanEndPos + 1;

      // Fast with 100 steps gives 102 * 2100 / 1000 = 214; Medium also divides by 1000, but Slow
      // multiplies by 110 without dividing. A speed outside the enum gives 0.
      switch (speedMode)
      {
        case ScanSpeeds.Superfast:
          return CalculateFastScanTime(steps) / 1000;
        case ScanSpeeds.Fast:
          return (steps + 2) * NormalScanAccParam / 1000;
        case ScanSpeeds.Medium:
          return (steps + 1) * SlowScanAccParam / 1000;
        case ScanSpeeds.Slow:
          return (steps + 1) * 110;
      }

      return 0;
    }

    /// <summary>
    /// Moves both limits one step outward along the scan direction; equal limits take the else
    /// branch.
    /// </summary>
    void SpreadScanStartEnd(ref ushort start, ref ushort end)
    {
      if (start < end)
      {
        start--;
        end++;
      }
      else
      {
        start++;
        end--;
      }
    }

    /// <summary>
    /// The wavelength arrives in tenths of a nanometer. The arcsine of the wavelength over the
    /// scaled m_A factor is divided by the scaled m_Phi factor and rounded with Floor(x + 0.5).
    /// Excitation counts down from 2060 and emission counts up from 460, and (step + 5) / 10 rounds
    /// to the nearest position at a tenth of that resolution.
    /// </summary>
    ushort TranslateGmWavelengthToPosition(MotorIndex gratingId, double wavelength)
    {
      var stepsPerRadian = m_Phi [(int)gratingId] * 1e6;
      var waveLengthStepAngel = m_A[(int) gratingId] * 1e6;

      var encoderStep = (int)Math.Floor(Math.Asin(wavelength / (waveLengthStepAngel * 10)) / stepsPerRadian + 0.5);
      if (gratingId == MotorIndex.Gmex)
        encoderStep = 2060 - encoderStep;
      else
        encoderStep = 460 + encoderStep;

      // Units: steps concerning V5 Def Device resolution
      return (ushort)(((int)encoderStep + 5) / 10);
    }

    /// <summary>
    /// Wavelengths of a motor that the mode does not use stay 0; they are still translated but
    /// never timed.
    /// </summary>
    long CalcScanRepeatTime(double startWvl, double endWvl, double offsetWvl, ScanSpeeds speed, int pmt, ScanModes scanMode)
    {
      long result;
      double wvlStartEx=0;
      double wvlEndEx=0;
      double wvlStartEm=0;
      double wvlEndEm=0;
      switch (scanMode)
      {
        case ScanModes.Gmex:
          wvlStartEx = startWvl;
          wvlEndEx = endWvl;
          break;
        case ScanModes.Gmem:
          wvlStartEm = startWvl;
          wvlEndEm = endWvl;
          break;
        case ScanModes.Sync:
          wvlStartEx = startWvl;
          wvlEndEx = endWvl;
          wvlStartEm = startWvl + offsetWvl;
          wvlEndEm = endWvl + offsetWvl;
          break;
      }
      
      var statExStart = TranslateGmWavelengthToPosition(MotorIndex.Gmex, wvlStartEx);
      var statExEnd = TranslateGmWavelengthToPosition(MotorIndex.Gmex, wvlEndEx);

      ushort statEmStart;
      ushort statEmEnd;

      // PMT 2 shifts both emission limits by 22 positions, while PMT 3 shifts only the end limit.
      switch (pmt)
      {
        case 2:
          statEmStart = (ushort)(TranslateGmWavelengthToPosition(MotorIndex.Gmem, wvlStartEm) + 11 * 2);
          statEmEnd = (ushort)(TranslateGmWavelengthToPosition(MotorIndex.Gmem, wvlEndEm) + 11 * 2);
          break;
        case 3:
          statEmStart = (ushort)TranslateGmWavelengthToPosition(MotorIndex.Gmem, wvlStartEm);
          statEmEnd = (ushort)(TranslateGmWavelengthToPosition(MotorIndex.Gmem, wvlEndEm) + 11 * 2);
          break;
        default:
          statEmStart = TranslateGmWavelengthToPosition(MotorIndex.Gmem, wvlStartEm);
          statEmEnd = TranslateGmWavelengthToPosition(MotorIndex.Gmem, wvlEndEm);
          break;
      }

      // Hack for V6: Spread the limits to avoid premature stops
      switch (scanMode)
      {
        case ScanModes.Gmex:
          SpreadScanStartEnd(ref statExStart, ref statExEnd);
          // Integer math scales the scan plus the move back by 110 / 100, so 214 + 28 = 242
          // becomes 266.
          result = 110 * (CalculateScanMaxTime(statExStart, statExEnd, speed) + CalcMoveTime(statExEnd, statExStart)) / 100;
          break;
        case ScanModes.Gmem:
          SpreadScanStartEnd(ref statEmStart, ref statEmEnd);
          result = 110 * (CalculateScanMaxTime(statEmStart, statEmEnd, speed) + CalcMoveTime(statEmEnd, statEmStart)) / 100;
          break;
        case ScanModes.Sync:
          SpreadScanStartEnd(ref statEmStart, ref statEmEnd);
          result = 110 * (CalculateScanMaxTime(statEmStart, statEmEnd, speed) + CalcMoveTime(statEmEnd, statEmStart)) / 100;
          break;
        default: result = 0;
          break;
      }

      // For example, 266 rounds up to 280.
      FitScanRepeatTime(ref result);

      return result;
    }

    /// <summary>
    /// Get the time duration needed for a wavelength scan
    /// </summary>
    /// <param name="startWl">the scan start wavelength in nanometers</param>
    /// <param name="endWl">the scan end wavelength in nanometers</param>
    /// <param name="offset">the scan offset wavelength in nanometers</param>
    /// <param name="speed">the scan speed</param>
    /// <returns>the scan duration</returns>
    public long GetScanDuration(double startWl, double endWl, double offset, int speed, double pmt, ScanModes scanType)
    {
      ScanSpeeds mySpeed;
      // Rejects ints outside 0 to 3 before the cast.
      if (Enum.IsDefined(typeof(ScanSpeeds), speed))
      {
        mySpeed = (ScanSpeeds)speed;
      }
      else
      {
        return -1;
      }

      // Truncating after the multiply gives tenths of a nanometer, so 350.57 nm becomes 3505; pmt
      // is also truncated to an int.
      return CalcScanRepeatTime((int)(startWl * CFactorWavelengthNm), (int)(endWl * CFactorWavelengthNm), (int)(offset * CFactorWavelengthNm), mySpeed, (int)pmt, scanType);
    }
  }
}
