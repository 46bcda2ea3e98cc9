using System;
using System.Linq;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.DDK.V2.UVDxx0.EditorPlugIn
{
  /// <summary>
  /// Recommends a data collection rate for a peak width: about 20 data points across the peak
  /// (rate = 20 / (peak width in s)), raised to the next preferred rate the detector offers.
  /// </summary>
  internal class DcrCalculator
  {
    /// <summary>Data points wanted across a peak.</summary>
    private const double PointsPerPeak = 20;
    private const double SecondsPerMinute = 60;

    /// <summary>Rates offered when the property's type names none of its own (Hz).</summary>
    private static readonly double[] StandardRates = { 0.1, 0.2, 0.5, 1, 2, 2.5, 5, 10, 20, 25, 50, 100, 200 };

    /// <param name="componentSymbol">The detector; its Data_Collection_Rate is the property recommended.</param>
    public DcrCalculator(ISymbol componentSymbol)
    {
      DcrProperty = componentSymbol.Child("Data_Collection_Rate") as INumericProperty;
      if (DcrProperty == null)
      {
        throw new ArgumentException(componentSymbol.Path + " has no numeric Data_Collection_Rate.", "componentSymbol");
      }
    }

    public INumericProperty DcrProperty { get; private set; }

    /// <summary>The rates the property takes: its type's discrete values, else the standard rates in its range, rising.</summary>
    public double[] GetPreferredValues(INumericProperty property)
    {
      var type = property.DataType;
      var values = type.DiscreteValues != null && type.DiscreteValues.Any()
        ? type.DiscreteValues.Select(v => v.Value)
        : StandardRates.Where(rate => type.Range == null || (rate >= type.Range.Minimum && rate <= type.Range.Maximum));
      return values.Distinct().OrderBy(v => v).ToArray();
    }

    /// <summary>The preferred rate for a peak width (min): the lowest one that gives 20 points, else the highest; null for a width of 0 or less.</summary>
    public double? CalcValue(double peakWidthMinutes, INumericProperty property)
    {
      var rates = GetPreferredValues(property);
      if (peakWidthMinutes <= 0 || rates.Length == 0)
      {
        return null;
      }
      double wanted = PointsPerPeak / (peakWidthMinutes * SecondsPerMinute);
      return rates.Where(rate => rate >= wanted - 1e-9).DefaultIfEmpty(rates.Last()).First();
    }

    /// <summary>The peak width (min) a rate suits, the inverse of the rule; null without a rate.</summary>
    public double? GetPeakWidth(double? dataCollectionRate)
    {
      if (!dataCollectionRate.HasValue || dataCollectionRate.Value <= 0)
      {
        return null;
      }
      return PointsPerPeak / (dataCollectionRate.Value * SecondsPerMinute);
    }
  }
}
