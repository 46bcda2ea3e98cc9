namespace Brimerel.Informatics.CDS.Processing.CDSCurveFittingUtilities.Properties {
    /// <summary>
    ///   Een sterk getypte resourceklasse, bedoeld om lokale tekenreeksen enzovoort op te zoeken.
    /// </summary>
    // Deze klasse is automatisch gegenereerd door de klasse StronglyTypedResourceBuilder
    // door middel van een hulpprogramma zoals ResGen of Visual Studio.
    // Als u een lid wilt toevoegen of verwijderen, bewerkt u het .ResX-bestand en voert u vervolgens ResGen
    // opnieuw uit met de optie /str of bouwt u uw VS-project opnieuw.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal partial class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   Retourneert de in de cache opgeslagen ResourceManager-instantie die deze klasse gebruikt.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Brimerel.Informatics.CDS.Processing.CDSCurveFittingUtilities.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overschrijft de CurrentUICulture-eigenschap van de huidige thread voor alle
        ///   resourcezoekopdrachten met behulp van deze sterk getypte resourceklasse.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Hiermee zoekt u een gelokaliseerde tekenreeks die lijkt op Extrapolation not allowed with less than 2 data
        ///points..
        /// </summary>
        internal static string CF_DataDoesNotSpan {
            get {
                return ResourceManager.GetString("CF_DataDoesNotSpan", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Hiermee zoekt u een gelokaliseerde tekenreeks die lijkt op Data not sorted for calculation, sort the data..
        /// </summary>
        internal static string CF_DataNotSorted {
            get {
                return ResourceManager.GetString("CF_DataNotSorted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Hiermee zoekt u een gelokaliseerde tekenreeks die lijkt op Duplicate x values found.
        /// </summary>
        internal static string CF_DuplicateXValues {
            get {
                return ResourceManager.GetString("CF_DuplicateXValues", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Hiermee zoekt u een gelokaliseerde tekenreeks die lijkt op This function supports a maximum of 1000 points.
        /// </summary>
        internal static string CF_ExceedsMaximumPoints {
            get {
                return ResourceManager.GetString("CF_ExceedsMaximumPoints", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Hiermee zoekt u een gelokaliseerde tekenreeks die lijkt op Extrapolation attempted above data limits (x = 
        ///{0}).
        /// </summary>
        internal static string CF_ExtrapolationAbove {
            get {
                return ResourceManager.GetString("CF_ExtrapolationAbove", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Hiermee zoekt u een gelokaliseerde tekenreeks die lijkt op Extrapolation cannot be made below data limits (x =
        ///{0}).
        /// </summary>
        internal static string CF_ExtrapolationBelow {
            get {
                return ResourceManager.GetString("CF_ExtrapolationBelow", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Hiermee zoekt u een gelokaliseerde tekenreeks die lijkt op Interpolation attempted at x = {0}, in a data set with duplicate x values..
        /// </summary>
        internal static string CF_ExtrapolationEqual {
            get {
                return ResourceManager.GetString("CF_ExtrapolationEqual", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Hiermee zoekt u een gelokaliseerde tekenreeks die lijkt op Please add a point, you must have at least 2 points in the curve fit..
        /// </summary>
        internal static string CF_InsufficientPointsAvSlope {
            get {
                return ResourceManager.GetString("CF_InsufficientPointsAvSlope", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Hiermee zoekt u een gelokaliseerde tekenreeks die lijkt op Cannot fit the data with the selected curve type because there isn&apos;t enough data. .
        /// </summary>
        internal static string CF_InsufficientPointsCurve {
            get {
                return ResourceManager.GetString("CF_InsufficientPointsCurve", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Hiermee zoekt u een gelokaliseerde tekenreeks die lijkt op Cannot fit the data with the selected curve type because of overfitting.
        ///Please remove one or more points, or select another curve type.
        /// </summary>
        internal static string CF_InsufficientPointsCurveOverfit {
            get {
                return ResourceManager.GetString("CF_InsufficientPointsCurveOverfit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Hiermee zoekt u een gelokaliseerde tekenreeks die lijkt op Please add more points, you must have at least 2 points in the curve fit..
        /// </summary>
        internal static string CF_InsufficientPointsSelectedCurve {
            get {
                return ResourceManager.GetString("CF_InsufficientPointsSelectedCurve", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Hiermee zoekt u een gelokaliseerde tekenreeks die lijkt op Please add more points, a spline curve needs at least 3 values..
        /// </summary>
        internal static string CF_InsufficientPointsSplineCurve {
            get {
                return ResourceManager.GetString("CF_InsufficientPointsSplineCurve", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Hiermee zoekt u een gelokaliseerde tekenreeks die lijkt op Please add more points, a stepped curve needs at least 3 values..
        /// </summary>
        internal static string CF_InsufficientPointsSteppedCurve {
            get {
                return ResourceManager.GetString("CF_InsufficientPointsSteppedCurve", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Hiermee zoekt u een gelokaliseerde tekenreeks die lijkt op Invalid axis! 1 = X-axis and 2 = y-axis.
        /// </summary>
        internal static string CF_InvalidAxes {
            get {
                return ResourceManager.GetString("CF_InvalidAxes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Hiermee zoekt u een gelokaliseerde tekenreeks die lijkt op Invalid moment order value supplied.
        /// </summary>
        internal static string CF_InvalidMomentOrder {
            get {
                return ResourceManager.GetString("CF_InvalidMomentOrder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Hiermee zoekt u een gelokaliseerde tekenreeks die lijkt op TransformationType type supplied is not valid. This transform type is not yet supported.
        ///
        ///Syntax: RawValue = CurveTransformBack(CurveTransformForw(RawValue)).
        /// </summary>
        internal static string CF_InvalidTransformationType {
            get {
                return ResourceManager.GetString("CF_InvalidTransformationType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Hiermee zoekt u een gelokaliseerde tekenreeks die lijkt op The TransformationType passed in does not have a valid value..
        /// </summary>
        internal static string CF_InvalidTransformationTypePassed {
            get {
                return ResourceManager.GetString("CF_InvalidTransformationTypePassed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Hiermee zoekt u een gelokaliseerde tekenreeks die lijkt op data point = 0--indicates an error..
        /// </summary>
        internal static string CF_NoDataPoint {
            get {
                return ResourceManager.GetString("CF_NoDataPoint", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Hiermee zoekt u een gelokaliseerde tekenreeks die lijkt op The x value is not unique in the data set..
        /// </summary>
        internal static string CF_NoUniqueX {
            get {
                return ResourceManager.GetString("CF_NoUniqueX", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Hiermee zoekt u een gelokaliseerde tekenreeks die lijkt op The maximum number of iterations has been reached. Please examine the data set x and y values for anomalies..
        /// </summary>
        internal static string CF_TooManyIterations {
            get {
                return ResourceManager.GetString("CF_TooManyIterations", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Hiermee zoekt u een gelokaliseerde tekenreeks die lijkt op Unknown Curve type..
        /// </summary>
        internal static string CF_UnknownCurveType {
            get {
                return ResourceManager.GetString("CF_UnknownCurveType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Hiermee zoekt u een gelokaliseerde tekenreeks die lijkt op Please replicate one point on each side of the calibration point..
        /// </summary>
        internal static string CF_UseReplicatesSpline {
            get {
                return ResourceManager.GetString("CF_UseReplicatesSpline", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Hiermee zoekt u een gelokaliseerde tekenreeks die lijkt op Please replicate the calibration point..
        /// </summary>
        internal static string CF_UseReplicatesStepped {
            get {
                return ResourceManager.GetString("CF_UseReplicatesStepped", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Hiermee zoekt u een gelokaliseerde tekenreeks die lijkt op A (Y - Diff) calculated was undefined. A possible cause is a zero divide..
        /// </summary>
        internal static string CF_ZeroDivide {
            get {
                return ResourceManager.GetString("CF_ZeroDivide", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Hiermee zoekt u een gelokaliseerde tekenreeks die lijkt op A moment calculated resulted in 0--the calculation has been cancelled..
        /// </summary>
        internal static string CF_ZeroResult {
            get {
                return ResourceManager.GetString("CF_ZeroResult", resourceCulture);
            }
        }
    }
}
