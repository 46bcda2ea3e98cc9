namespace Brimerel.Vanquish.VWD
{
    /// <summary>
    /// Each value must match the instrument symbol name exactly, case included, so a symbol can be
    /// found by name. The constant names are not always the same as their values:
    /// DataCollectionRate maps to "Data_Collection_Rate" with underscores. Do not align the string
    /// with the constant name. The @ prefix changes nothing here, since none of the strings contain
    /// escape characters.
    /// </summary>
    static internal class CMSymbolName
    {
        /// <summary>
        /// AcqOn symbol name
        /// </summary> 
        public const string AcqOn = @"AcqOn";

        /// <summary>
        /// Autozero symbol name
        /// </summary> 
        public const string Autozero = @"Autozero";

        /// <summary>
        /// Baseline Behavior symbol name
        /// </summary>
        public const string BaselineBehavior = @"BaselineBehavior";

        /// <summary>
        /// Data collection rate symbol name
        /// </summary> 
        public const string DataCollectionRate = @"Data_Collection_Rate";

        /// <summary>
        /// Duration symbol name
        /// </summary> 
        public const string Duration = @"Duration";

        /// <summary>
        /// Equilibration symbol name
        /// </summary> 
        public const string Equilibration = @"Equilibration";

        /// <summary>
        /// Internal name symbol name
        /// </summary> 
        public const string InternalName = @"InternalName";

        /// <summary>
        /// Model no symbol name
        /// </summary> 
        public const string ModelNo = @"ModelNo";

        /// <summary>
        /// Model type symbol name
        /// </summary> 
        public const string ModelType = @"ModelType";

        /// <summary>
        /// Peak width symbol name
        /// </summary> 
        public const string PeakWidth = @"PeakWidth";

        /// <summary>
        /// Qualification symbol name
        /// </summary> 
        public const string Qualification = @"Qualification";

        /// <summary>
        /// Ready symbol name
        /// </summary> 
        public const string Ready = @"Ready";

        /// <summary>
        /// Response time symbol name
        /// </summary> 
        public const string ResponseTime = @"ResponseTime";

        /// <summary>
        /// Scan symbol name
        /// </summary> 
        public const string Scan = @"Scan";

        /// <summary>
        /// Scan baseline symbol name
        /// </summary> 
        public const string ScanBaseline = @"ScanBaseline";

        /// <summary>
        /// Scan step duration symbol name
        /// </summary> 
        public const string ScanStepDuration = @"ScanStepDuration";

        /// <summary>
        /// Scan start wavelength symbol name
        /// </summary> 
        public const string ScanStartWavelength = @"ScanStartWavelength";

        /// <summary>
        /// Scan end wavelength symbol name
        /// </summary> 
        public const string ScanEndWavelength = @"ScanEndWavelength";

        /// <summary>
        /// Scan speed symbol name
        /// </summary> 
        public const string ScanSpeed = @"ScanSpeed";

        /// <summary>
        /// Service symbol name
        /// </summary> 
        public const string Service = @"Service";

        /// <summary>
        /// Signal symbol name
        /// </summary> 
        public const string Signal = @"Signal";

        /// <summary>
        /// State symbol name
        /// </summary> 
        public const string State = @"State";

        /// <summary>
        /// UV lamp operation time name
        /// </summary> 
        public const string UVLampOperationTime = @"UVLampOperationTime";

        /// <summary>
        /// VIS lamp operation time name
        /// </summary> 
        public const string VISLampOperationTime = @"VISLampOperationTime";

        /// <summary>
        /// Wavelength symbol name
        /// </summary> 
        public const string Wavelength = @"Wavelength";

        /// <summary>
        /// Standby symbol name
        /// </summary> 
        public const string Standby = @"Standby";

        /// <summary>
        /// Time constant symbol name
        /// </summary> 
        public const string TimeConstant = @"TimeConstant";
    }
}
