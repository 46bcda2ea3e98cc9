/*
 * Static helpers for transferring an instrument method between detector models. They walk the
 * symbol tree and the method's stages, time steps and symbol steps in enumeration order. The
 * helpers find a symbol's main device and its UV/VIS channels, mark which channels are switched to
 * acquisition, and collect wavelength steps or flag wavelengths at or beyond limits. They also
 * read and write numeric step values, hold per-model lists of lamp and analog-output symbol names,
 * and check data collection rate against response time and peak width. The methods keep no state
 * between calls; GetSourceUvVisChannelsAcquiring builds on GetSourceUvVisChannels, and the
 * wavelength checks read values through ExtractDoubleValue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Diagnostics;

using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;
using Brimerel.Vanquish.VWD;

using ISymbol = Mivotor.Chromeleon.DDK.V2.Symbols.Client.ISymbol;

namespace Mivotor.DDK.V2.VVWD.EditorPlugIn.MethodTransfer
{
  /// <summary>
  /// Every member is static, so the class is used without creating an instance.
  /// </summary>
  internal class MethodTranslationHelper
  {
    /// <summary>
    /// Full path of the instrument-wide acquisition-on symbol; a step with this path marks every
    /// listed channel as acquiring, not just one.
    /// </summary>
    private const string SystemAcqOn = "System.AcqOn";

    #region public methods 
    /// <summary>
    /// Get main device symbol of given child
    /// </summary>
    /// <param name="child"></param>
    /// <returns>main device symbol</returns>
    internal static ISymbol GetMainDevice(ISymbol child)
    {
      // Climbs until the current symbol's parent is of type Instrument, so the result is the
      // ancestor directly below the instrument. For instrument > detector > channel, starting at
      // channel gives detector. A symbol already directly under the instrument is returned
      // unchanged, null gives null, and with no Instrument ancestor the topmost symbol is
      // returned.
      ISymbol parent = child;
      while ((parent != null) && (parent.Parent != null) && (parent.Parent.Type != SymbolType.Instrument))
      {
        parent = parent.Parent;
      }
      return parent;
    }

    internal static ISymbol GetSubDevice(ISymbol root, string path)
    {
      // For D instruments, the parent of root is the device root symbol.
      if (root != null)
      {
        // Looks path up under root's parent, so the result is a sibling-level symbol of root;
        // root.Parent must not be null.
        return root.Parent.Child(path);
      }

      return null;
    }

    /// <summary>
    /// Get source UV/VIS channels from given source main device symbol. 
    /// There are channels in the main device and main UV/VIS device for UV companion case.
    /// </summary>
    /// <param name="sourceMainDevice"></param>
    /// <returns>List of source UV/VIS channels</returns>
    internal static List<Channel> GetSourceUvVisChannels(ISymbol sourceMainDevice)
    {
      List<Channel> channels = new List<Channel>();

      // Keeps only direct children that are channels and have a Wavelength child, so channels
      // without a wavelength are left out; a null sourceMainDevice throws.
      List<ISymbol> list = new List<ISymbol>(
                              sourceMainDevice.Children.Where(d => d is Mivotor.Chromeleon.DDK.V2.Symbols.Client.IChannel &&
                                                                   d.Child("Wavelength") != null
                                                              ));

      foreach (ISymbol channelSymbol in list)
      {
        // Every channel starts unflagged; IsAcquired is set only by
        // GetSourceUvVisChannelsAcquiring.
        channels.Add(new Channel(channelSymbol, false));
      }

      return channels;
    }

    /// <summary>
    /// Get source UV/VIS channels with necessary acquisition flag from given source main device symbol and method
    /// </summary>
    /// <param name="editMethod"></param>
    /// <param name="sourceMainDevice"></param>
    /// <returns>List of source UV/VIS channels with acquisition flag</returns>
    internal static List<Channel> GetSourceUvVisChannelsAcquiring(ISymbol sourceMainDevice, IEditMethod editMethod)
    {
      List<Channel> listChannels = GetSourceUvVisChannels(sourceMainDevice);

      // With no UV/VIS channels there is nothing to flag, so the whole method scan is skipped.
      if (listChannels.Count > 0)
      {
        foreach (IStage stage in editMethod.Stages)
        {
          foreach (ITimeStep timeStep in stage.TimeSteps)
          {
            foreach (ISymbolStep symbolStep in timeStep.SymbolSteps)
            {
              if (symbolStep != null && symbolStep.Symbol != null)
              {
                foreach (Channel channel in listChannels)
                {
                  // A channel matches an AcqOn step whose parent has the channel's name, and every
                  // channel matches the system AcqOn. Flags are only ever set to true, so repeated
                  // or late matches do no harm.
                  if ((symbolStep.Symbol.Name == "AcqOn" && symbolStep.Symbol.Parent.Name == channel.Name) ||
                     (symbolStep.Symbol.Path == MethodTranslationHelper.SystemAcqOn))
                  {
                    channel.IsAcquired = true;
                  }
                }
              }
            }
          }
        }
      }

      return listChannels;
    }

    /// <summary>
    /// Returns true at the first wavelength, scan start or scan end step whose value is 345 or
    /// less. Steps without a numeric value are skipped, and a null method gives false. For example,
    /// steps of 350 then 340 return true on the second step.
    /// </summary>
    internal static bool IsWavelengthBelowEqual345(IEditMethod editMethod)
    {
      if (editMethod == null)
      {
        return false;
      }

      foreach (IStage stage in editMethod.Stages)
      {
        foreach (ITimeStep timeStep in stage.TimeSteps)
        {
          foreach (ISymbolStep symbolStep in timeStep.SymbolSteps)
          {
            if (symbolStep != null && symbolStep.Symbol != null)
            {
              switch (symbolStep.Symbol.Name)
              {
                case "ScanStartWavelength":
                case "ScanEndWavelength":
                case "Wavelength":
                  double? doubleValue = ExtractDoubleValue(symbolStep);
                  if (doubleValue.HasValue)
                  {
                    if (doubleValue.Value <= 345)
                    {
                      return true;
                    }
                  }
                  break;
              }
            }
          }
        }
      }

      return false;
    }

    /// <summary>
    /// Check if any wavelength value exceed max range or not
    /// </summary>
    /// <param name="editMethod">Edit method</param>
    /// <param name="maximumRange">Maximum wavelength range</param>
    /// <param name="m_TargetDeviceSymbol">target device symbol</param>
    /// <returns></returns>
    internal static IList<TranslationActionStepChangeValue> IsWavelengthExceedingMaxRange(IEditMethod editMethod,
                                                                                          double maximumRange,
                                                                                          ISymbol m_TargetDeviceSymbol)
    {
      // A null method yields null rather than an empty list, so callers must tell "no method" from
      // "nothing exceeds".
      if (editMethod == null)
      {
        return null;
      }
      IList<TranslationActionStepChangeValue> actionStepChangeValueList = new List<TranslationActionStepChangeValue>();


      // Running 1-based index given to each change entry; it is incremented before the entry is
      // built, so the first entry gets 1.
      int actionStepChangeValueListCounter = 0;
      foreach (IStage stage in editMethod.Stages)
      {
        foreach (ITimeStep timeStep in stage.TimeSteps)
        {
          foreach (ISymbolStep symbolStep in timeStep.SymbolSteps)
          {
            if (symbolStep != null && symbolStep.Symbol != null)
            {
              switch (symbolStep.Symbol.Name)
              {
                case "ScanStartWavelength":
                case "ScanEndWavelength":
                case "Wavelength":
                  double? doubleValue = ExtractDoubleValue(symbolStep);
                  // A step with no numeric value gives null, and null compared with a double is
                  // false, so such steps are never listed. Only values strictly above maximumRange
                  // count, so a value equal to it is kept.
                  if (doubleValue > maximumRange)
                  {
                    actionStepChangeValueListCounter++;

                    // The as-cast yields null when the symbol is not a numeric property, and that
                    // null is passed on unchanged.
                    INumericProperty numericProperty = symbolStep.Symbol as INumericProperty;
                    // Each entry carries the step, its numeric property, maximumRange as the value
                    // to apply and the running index.
                    actionStepChangeValueList.Add(new TranslationActionStepChangeValue(symbolStep,
                                                                                       numericProperty,
                                                                                       maximumRange,
                                                                                       actionStepChangeValueListCounter,
                                                                                       true));
                  }
                  break;
              }
            }
          }
        }
      }

      return actionStepChangeValueList;
    }

    /// <summary>
    /// Get main device's model no
    /// </summary>
    /// <param name="mainDevice">main device</param>
    /// <returns>model no</returns>
    internal static string GetModelNo(ISymbol mainDevice)
    {
      // Returns an empty string when the device is null, has no ModelNo child, or that child is
      // not a string property.
      if (mainDevice != null)
      {
        IStringProperty modelNo = mainDevice.Child("ModelNo") as IStringProperty;
        if (modelNo != null)
        {
          return modelNo.Value;
        }
      }

      return string.Empty; // Return default model
    }

    /// <summary>
    /// Get main device's model type
    /// </summary>
    /// <param name="mainDevice">main device</param>
    /// <returns>model ttype</returns>
    internal static ModelSelectorModelType GetModelType(ISymbol mainDevice)
    {
      if (mainDevice != null)
      {
        INumericProperty modelType = mainDevice.Child("ModelType") as INumericProperty;
        if (modelType != null)
        {
          // A ModelType child with no value falls through to the default below, like a missing
          // child.
          if (modelType.Value != null)
          {
            // The stored numeric value is cast straight to the enum, so the number must match one
            // of its members.
            return (ModelSelectorModelType)modelType.Value.Value;
          }
        }
      }

      return ModelSelectorModelType.DualChannelDetector; // Return default model
    }

    /// <summary>
    /// Get wavelength steps after first AcOn of target device
    /// </summary>
    /// <param name="editMethod"></param>
    /// <param name="mainDeviceSymbol"></param>
    /// <returns>wavelength step list after first AcqOn of target device</returns>
    internal static List<ISymbolStep> GetWavelengthStepsAfterFirstAcqOn(IEditMethod editMethod, ISymbol mainDeviceSymbol)
    {
      // Trace.Assert reports a failed check but does not stop execution, so a null symbol still
      // throws at the path comparison below; editMethod itself is not checked.
      Trace.Assert(mainDeviceSymbol != null);

      bool acqOnFound = false;
      List<ISymbolStep> listSymbolStep = new List<ISymbolStep>();

      // Check symbol steps
      foreach (IStage stage in editMethod.Stages)
      {
        foreach (ITimeStep timeStep in stage.TimeSteps)
        {
          foreach (ISymbolStep symbolStep in timeStep.SymbolSteps)
          {
            if (symbolStep != null && symbolStep.Symbol != null)
            {
              ISymbol deviceSymbol;
              // When the step's parent is a Device, the device is taken one level higher. The
              // relative name below then keeps the parent's name, so such steps never equal plain
              // "AcqOn" or "Wavelength".
              if (symbolStep.Symbol.Parent.Type == SymbolType.Device)
              {
                deviceSymbol = symbolStep.Symbol.Parent.Parent;
              }
              else
              {
                deviceSymbol = symbolStep.Symbol.Parent;
              }

              // The pattern is anchored at the start, and Replace with count 1 strips only that
              // leading prefix. For example, device path "Instr.Det" and step path
              // "Instr.Det.Wavelength" give "Wavelength".
              Regex regex = new Regex("^" + deviceSymbol.Path + "\\.");
              string symbolName = regex.Replace(symbolStep.Symbol.Path, "", 1);

              ISymbol mainDevice = GetMainDevice(deviceSymbol);
              // Only steps belonging to the requested main device take part, compared by full
              // path.
              if (mainDevice.Path.Equals(mainDeviceSymbol.Path))
              {
                switch (symbolName)
                {
                  case "AcqOn":
                    // Only an AcqOn on a symbol that has a Wavelength child, a UV/VIS channel,
                    // arms collection. The flag is never reset, so every later Wavelength step of
                    // this device is collected across stages, while earlier ones are dropped.
                    if ((acqOnFound == false) && (symbolStep.Symbol.Parent.Child("Wavelength") != null))
                    {
                      acqOnFound = true;
                    }
                    break;

                  case "Wavelength":
                    if (acqOnFound == true)
                    {
                      listSymbolStep.Add(symbolStep);
                    }
                    break;
                }
              }
            }
          }
        }
      }

      return listSymbolStep;
    }
    /// <summary>
    /// Get symbol steps for given method and symbol name
    /// </summary>
    /// <param name="editMethod"></param>
    /// <param name="symbolName"></param>
    /// <returns>List of symbol steps</returns>
    internal static List<ISymbolStep> GetSymbolSteps(IEditMethod editMethod, string symbolName)
    {
      List<ISymbolStep> listSymbolStep = new List<ISymbolStep>();

      // Check symbol steps
      foreach (IStage stage in editMethod.Stages)
      {
        foreach (ITimeStep timeStep in stage.TimeSteps)
        {
          foreach (ISymbolStep symbolStep in timeStep.SymbolSteps)
          {
            // Matches the symbol's short name exactly and case-sensitively, across all stages in
            // order; a null method throws.
            if (symbolStep != null && symbolStep.Symbol != null && symbolStep.Symbol.Name.Equals(symbolName))
            {
              listSymbolStep.Add(symbolStep);
            }
          }
        }
      }

      return listSymbolStep;
    }

    /// <summary>
    /// Extract double value from IStep
    /// </summary>
    /// <param name="step">IStep</param>
    /// <returns>double value</returns>
    internal static double? ExtractDoubleValue(IStep step)
    {
      // Returns null for a step that is not a property step, whose value is not numeric, or whose
      // numeric value is itself null.
      IPropertyStep propertyStep = step as IPropertyStep;

      if (propertyStep != null)
      {
        Mivotor.Chromeleon.DDK.V2.Symbols.INumericSymbolValue numericSymbolValue = propertyStep.SymbolValue as Mivotor.Chromeleon.DDK.V2.Symbols.INumericSymbolValue;
        if (numericSymbolValue != null)
        {
          return numericSymbolValue.Value;
        }
      }

      return null;
    }

    /// <summary>
    /// Extract integer value from IStep
    /// </summary>
    /// <param name="step">IStep</param>
    /// <returns>integer value</returns>
    internal static int? ExtractInt32Value(IStep step)
    {
      IPropertyStep propertyStep = step as IPropertyStep;

      if (propertyStep != null)
      {
        Mivotor.Chromeleon.DDK.V2.Symbols.INumericSymbolValue numericSymbolValue = propertyStep.SymbolValue as Mivotor.Chromeleon.DDK.V2.Symbols.INumericSymbolValue;
        if (numericSymbolValue != null)
        {
          // Guards reading and converting the value; any exception there yields null instead of
          // escaping.
          try
          {
            // The explicit cast truncates toward zero, so 2.9 becomes 2, and a null value stays
            // null.
            return (int?)numericSymbolValue.Value;
          }
          catch (Exception)
          {
            return null;
          }
        }
      }

      return null;
    }

    /// <summary>
    /// Set value for IStep
    /// </summary>
    /// <param name="step"></param>
    /// <param name="numericValue"></param>
    /// <returns></returns>
    internal static bool SetDoubleValue(IStep step, double? numericValue)
    {
      IPropertyStep propertyStep = step as IPropertyStep;

      if (propertyStep != null)
      {
        Mivotor.Chromeleon.DDK.V2.Symbols.INumericSymbolValue numericSymbolValue = propertyStep.SymbolValue as Mivotor.Chromeleon.DDK.V2.Symbols.INumericSymbolValue;
        if (numericSymbolValue != null)
        {
          // A null value is written as given; true means the step held a numeric value and was
          // updated, false means nothing changed.
          numericSymbolValue.Value = numericValue;
          return true;
        }
      }

      return false;
    }

    /// <summary>
    /// Lamp symbol names, such as limits, warnings and lamp switches, given relative to a device.
    /// </summary>
    internal static readonly List<string> ListUvwdVisLampSymbols = new List<string>(new string[]
                                                                  {
                                                                    "VISLampOperationTime.Limit",
                                                                    "VISLampOperationTime.Warning",
                                                                    "VISRelIntensity.Limit",
                                                                    "VISRelIntensity.Warning",
                                                                    "AutoactivateVisible_Lamp",
                                                                    "Visible_Lamp"
                                                                  });
    internal static readonly List<string> ListUvwdUvLampSymbols = new List<string>(new string[]
                                                                  {
                                                                    "UVLampOperationTime.Limit",
                                                                    "UVLampOperationTime.Warning",
                                                                    "UVRelIntensity.Limit",
                                                                    "UVRelIntensity.Warning",
                                                                    "AutoactivateUV_Lamp",
                                                                    "UV_Lamp"
                                                                  });
    /// <summary>
    /// These fields point to the same two list instances as the lists above, so changing the
    /// contents through one name changes it for every model.
    /// </summary>
    internal static readonly List<string> ListVvwdVisLampSymbols = ListUvwdVisLampSymbols;
    internal static readonly List<string> ListVvwdUvLampSymbols = ListUvwdUvLampSymbols;
    internal static readonly List<string> ListUdadVisLampSymbols = ListUvwdVisLampSymbols;
    internal static readonly List<string> ListUdadUvLampSymbols = ListUvwdUvLampSymbols;
    internal static readonly List<string> ListVdadVisLampSymbols = ListUvwdVisLampSymbols;
    internal static readonly List<string> ListVdadUvLampSymbols = ListUvwdUvLampSymbols;

    /// <summary>
    /// Analog-output symbol names per model family; the lists are separate instances with different
    /// members, such as Analog*_Mode only in ListUvwdDac and Analog*_Direct only in ListVdadDac.
    /// </summary>
    internal static readonly List<string> ListVvwdDac = new List<string>(new string[]
                                                                  {
                                                                    "Analog1_Offset",
                                                                    "Analog1_Resolution",
                                                                    "Analog1_Range",
                                                                    "Analog2_Offset",
                                                                    "Analog2_Resolution",
                                                                    "Analog2_Range",
                                                                    "AnalogOut_AutoRange",
                                                                    "AnalogOut_Calibrate",
                                                                    "AnalogOut_Reset"
                                                                  });

    internal static readonly List<string> ListUvwdDac = new List<string>(new string[]
                                                                  {
                                                                    "Analog1_Mode",
                                                                    "Analog1_Offset",
                                                                    "Analog1_Range",
                                                                    "Analog2_Mode",
                                                                    "Analog2_Offset",
                                                                    "Analog2_Range"
                                                                  });

    internal static readonly List<string> ListVdadDac = new List<string>(new string[]
                                                                  {
                                                                    "Analog1_Direct",
                                                                    "Analog1_Offset",
                                                                    "Analog1_Range",
                                                                    "Analog1_Resolution",
                                                                    "Analog2_Direct",
                                                                    "Analog2_Offset",
                                                                    "Analog2_Range",
                                                                    "Analog2_Resolution",
                                                                    "AnalogOut_AutoRange",
                                                                    "AnalogOut_Calibrate",
                                                                    "AnalogOut_Reset"
                                                                  });

    internal static readonly List<string> ListUdadDac = new List<string>(new string[]
                                                                  {
                                                                    "Analog1_Offset",
                                                                    "Analog1_Range",
                                                                    "Analog1_Resolution",
                                                                    "Analog2_Offset",
                                                                    "Analog2_Range",
                                                                    "Analog2_Resolution",
                                                                  });
    #endregion // public methods

    #region private helper methods
    /// <summary>
    /// Returns warnings for a data collection rate, a response time and a peak width; a null rate
    /// gives an empty list, and several warnings can appear together.
    /// </summary>
    internal static List<ValidationError> ValidateDCR_ResponseTime(double? dcr, double? rt, double? peakWidth)
    {
      List<ValidationError> list = new List<ValidationError>();

      if (dcr == null)
        return list;

      // The ratio limits compare the scaled peak width with the response time, and the product
      // limits compare rate times scaled peak width.
      const double rt__pw_ratio_recommend_low = 2.4;
      const double rt__pw_ratio_warning_low = 15;
      const double dcr_pw_product_warning_low = 12;
      const double dcr_pw_product_warning_high = 60;

      // The low check skips a null or zero response time; the high check cannot fire for zero,
      // because the product is then 0. For example, rt 1 and dcr 1 give a product of 1, so the
      // small mismatch is added.
      if (rt != null && rt != 0 && rt * dcr < 2)
        list.Add(ValidationError.Warning_Err_RT_DCR_mismatch_small);
      else if (rt != null && rt*dcr > 20)
        list.Add(ValidationError.Warning_Err_RT_DCR_mismatch_exceed);

      if (peakWidth != null)
      {
        double pw = peakWidth.Value;
        // The peak width is raised to at least 0.001 before scaling, so the products and ratios
        // below never use zero or a tiny width.
        if (pw < 0.001)
        {
          pw = 0.001;
        }
        pw *= 60;
        // A null rt also passes this test, because null differs from 0. pw/rt is then null and
        // both ratio checks are false, but the rate checks still run.
        if (rt != 0)
        {
          // Example: peakWidth 0.1 becomes pw 6, and with rt 0.2 the ratio is 30, above 15, so a
          // short response time is reported; with dcr 10 the product is 60, which is not above 60.
          if (pw/rt > rt__pw_ratio_warning_low)
          {
            list.Add(ValidationError.Warning_Err_RT_short);
          }
          if (pw/rt < rt__pw_ratio_recommend_low)
          {
            list.Add(ValidationError.Warning_Err_RT_long);
          }
          if (dcr * pw < dcr_pw_product_warning_low)
          {
            list.Add(ValidationError.Warning_Err_DCR_low);
          }
          if (dcr*pw > dcr_pw_product_warning_high)
          {
            list.Add(ValidationError.Warning_Err_DCR_high);
          }
        }
      }

      return list;
    }

    #endregion // private helper methods

  }
}
