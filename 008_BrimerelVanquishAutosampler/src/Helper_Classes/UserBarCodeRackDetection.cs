using System;
using System.Linq;
using Mivotor.Chromeleon.Symbols;
using Brimerel.Vanquish.Autosampler.Modules;
using Brimerel.Vanquish.Autosampler.Properties;

namespace Brimerel.Vanquish.Autosampler.Helper_Classes
{
  /// <summary>
  /// This class contains help methods for detecting and processing user barcode rack detection
  /// runs.
  /// </summary>
  internal static class UserBarCodeRackDetection
  {
    /// <summary>
    /// The custom variable name for the user barcode injection custom variable.
    /// </summary>
    internal const string CM_System_UserBarCode = "CM_System_UserBarCode";
    
    /// <summary>
    /// The custom variable name for th relative injection position injection custom variable.
    /// </summary>
    internal const string CM_System_RelativeInjPos = "CM_System_RelativeInjPos";

    /// <summary>
    /// Determines if the run is an user barcode rack detection run. The user barcode will only be
    /// set to automatic barcode detection when both injection custom variables CM_System_UserBarCode
    /// and CM_System_RelativeInjPos are set.
    /// </summary>
    /// <param name="injectionPreflight">The current injection preflight.</param>
    /// <param name="userBarCode">
    /// The detected user barcode or empty when an regular run without user barcode detection run.
    /// </param>
    /// <param name="relativeInjPos">
    /// The detected relative injection position or empty when an regular run without user barcode
    /// detection run.
    /// </param>
    /// <returns>
    /// True if the run is detected to be an automatic user barcode detection, false when it is not.
    /// In both cases the parameters userBarCode and relativeInjPos are set accordingly. When
    /// parameters userBarCode or relativeInjPos are empty, it might be a misconfigured run.
    /// </returns>
    internal static bool IsAutomaticRackDetectionRun(
      ISamplePreflight injectionPreflight, out string userBarCode, out string relativeInjPos)
    {
      // Both outputs start empty, so every false return leaves them empty rather than unassigned.
      userBarCode = string.Empty;
      relativeInjPos = string.Empty;

      if (injectionPreflight == null ||
        injectionPreflight.CustomInjectionVariables == null ||
        injectionPreflight.CustomInjectionVariables.Count == 0)
      {
        return false;
      }

      // string.Equals(string) matches names ordinally and case-sensitively. When a name appears
      // more than once, the first entry wins.
      ICustomVariable userBarCodeCustomVariable = injectionPreflight.CustomInjectionVariables
        .FirstOrDefault(injVar => injVar.Name.Equals(CM_System_UserBarCode));

      ICustomVariable relativeInjPosCustomVariable = injectionPreflight.CustomInjectionVariables
        .FirstOrDefault(injVar => injVar.Name.Equals(CM_System_RelativeInjPos));

      // Both variables must exist. A run that carries only one of them is reported by
      // IsMisconfiguredAutomaticRackDetectionCustomVariables instead.
      if (userBarCodeCustomVariable == null || relativeInjPosCustomVariable == null)
      {
        return false;
      }

      userBarCode = userBarCodeCustomVariable.Text;
      relativeInjPos = relativeInjPosCustomVariable.Text;

      // True when at least one text is non-empty, so a caller can get true with one output still
      // empty. IsValidAutomaticRackDetectionRun rejects that case.
      return !string.IsNullOrEmpty(userBarCode) || !string.IsNullOrEmpty(relativeInjPos);
    }
    
    /// <summary>
    /// Determines if any of the two custom variables used for automatic user barcode detection are
    /// set.
    /// </summary>
    /// <param name="injectionPreflight">The current injection preflight.</param>
    /// <returns>
    /// True if any of the two custom variables are set, false when no injection custom variable is
    /// set.
    /// </returns>
    internal static bool IsAnyAutomaticRackDetectionCustomVariableSet(
      ISamplePreflight injectionPreflight)
    {
      if (injectionPreflight == null ||
        injectionPreflight.CustomInjectionVariables == null ||
        injectionPreflight.CustomInjectionVariables.Count == 0)
      {
        return false;
      }

      ICustomVariable userBarCodeCustomVariable = injectionPreflight.CustomInjectionVariables
        .FirstOrDefault(injVar => injVar.Name.Equals(CM_System_UserBarCode));

      ICustomVariable relativeInjPosCustomVariable = injectionPreflight.CustomInjectionVariables
        .FirstOrDefault(injVar => injVar.Name.Equals(CM_System_RelativeInjPos));

      // Presence alone counts here, even with empty text or a type other than text.
      if (userBarCodeCustomVariable != null || relativeInjPosCustomVariable != null)
      {
        return true;
      }

      return false;
    }

    /// <summary>
    /// Determines if any of the two custom variables used for automatic user barcode detection are
    /// misconfigured.
    /// </summary>
    /// <param name="injectionPreflight">The current injection preflight.</param>
    /// <returns>
    /// True if only one of the two custom variables is set or any of them is not a text variable,
    /// false when none or both are set as text variables.
    /// </returns>
    internal static bool IsMisconfiguredAutomaticRackDetectionCustomVariables(
      ISamplePreflight injectionPreflight)
    {
      if (injectionPreflight == null ||
        injectionPreflight.CustomInjectionVariables == null ||
        injectionPreflight.CustomInjectionVariables.Count == 0)
      {
        return false;
      }

      ICustomVariable userBarCodeCustomVariable = injectionPreflight.CustomInjectionVariables
        .FirstOrDefault(injVar => injVar.Name.Equals(CM_System_UserBarCode));

      ICustomVariable relativeInjPosCustomVariable = injectionPreflight.CustomInjectionVariables
        .FirstOrDefault(injVar => injVar.Name.Equals(CM_System_RelativeInjPos));

      if (userBarCodeCustomVariable == null && relativeInjPosCustomVariable == null)
      {
        return false;
      }

      // The variables are consistent only when both exist and both are text variables. Their text
      // content is not checked here.
      if (userBarCodeCustomVariable != null && relativeInjPosCustomVariable != null &&
        userBarCodeCustomVariable.Type == CustomVariableType.Text &&
        relativeInjPosCustomVariable.Type == CustomVariableType.Text)
      {
        return false;
      }

      // Reached when exactly one variable exists, or when both exist and at least one is not a
      // text variable.
      return true;
    }

    /// <summary>
    /// Determines if the run has valid custom variables for a user barcode detection run.
    /// </summary>
    /// <param name="injectionPreflight">The current injection preflight.</param>
    /// <param name="userBarCode">returned user barcode from preflight.</param>    
    /// <param name="relativeInjPos">returned relative inj position from preflight</param>
    /// <param name="errorMessage">
    /// When the passed custom variables are not valid for a user barcode detection run, false is
    /// returned and an error message is set.
    /// </param>
    /// <returns>
    /// True if the run has valid custom variables for conducting a user barcode detection run,
    /// otherwise false.
    /// </returns>
    internal static bool IsValidAutomaticRackDetectionRun(
      ISamplePreflight injectionPreflight, string userBarCode, string relativeInjPos, out string errorMessage)
    {
      // Both values must be non-empty. The preflight is only read when building the error message.
      if (!string.IsNullOrEmpty(userBarCode) && !string.IsNullOrEmpty(relativeInjPos))
      {
        errorMessage = string.Empty;
        return true;
      }

      string sequenceName = GetSimpleSequenceName(injectionPreflight);
      // The message joins the injection and sequence prefix with the variables-not-fully-set text
      // into one string.
      errorMessage = string.Format(
          AuditMessages.Error_InjectionInSequence_F, injectionPreflight.Number, sequenceName) +
        string.Format(
          AuditMessages.Error_CustomVariablesNotFullySet_F, CM_System_UserBarCode,
          CM_System_RelativeInjPos);

      return false;
    }

    private static string GetSimpleSequenceName(ISamplePreflight injectionPreflight)
    {
      // Returns the path segment before the last '/'. For example, "/Data/Seq1/Inj3" gives "Seq1",
      // and "Seq1/Inj3" gives "Seq1". LocalUrl must hold at least one '/', otherwise Substring
      // throws ArgumentOutOfRangeException.
      int lastIdx = injectionPreflight.LocalUrl.LastIndexOf('/');
      string path = injectionPreflight.LocalUrl.Substring(0, lastIdx);
      lastIdx = path.LastIndexOf('/');
      string result = path.Substring(lastIdx + 1);
      return result;
    }

    /// <summary>
    /// Determines if the passed relative position is in the correct format
    /// </summary>
    /// <param name="relativePosition">The relative vial position from the custom variable.</param>
    /// <returns>True if the format is correct, otherwise false</returns>
    internal static bool IsValidRelativeInjectPositionFormat(string relativePosition)
    {
      int vialPos;

      // Expects one uppercase letter A to Z followed by text that int.TryParse accepts. For
      // example, "B12" passes, while "b12" and "B" fail. The parsed number is discarded, so only
      // parseability counts.
      if (!string.IsNullOrEmpty(relativePosition) && relativePosition.Length >= 2 &&
        relativePosition[0] >= 'A' && relativePosition[0] <= 'Z' &&
        int.TryParse(relativePosition.Substring(1), out vialPos))
      {
        return true;
      }

      return false;
    }
  }
}
