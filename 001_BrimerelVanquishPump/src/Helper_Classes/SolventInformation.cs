using System;

namespace Brimerel.Vanquish.Pump.Helper_Classes
{
    /// <summary> Provides infomation about a solvent, to be used for solvent draw and tube flush. Exception: Waste index,
    /// which is supported for better flexibility. Waste index range is -1.
    /// </summary>
    internal class SolventInformation
    {
        /// <summary> Waste considered as a solvent index is -1.
        /// </summary>
        internal const int WasteIndex = -1;
        
        /// <summary> Solvent name, as in UI as set by user, or, if no name has been set, a default name.
        /// For lacking of a string resource for "Waste", string is hardcoded, not localized.
        /// </summary> 
        internal string UserName { get; private set; }
        /// <summary> Base 0 solvent index, index -1 represents waste, consistent with property services solvent indices.
        /// </summary>
        internal int Index { get; private set; }
        /// <summary> Indicates whether solvent is in selection mode for SLM and thus appears in CCV.
        /// </summary> 
        internal bool SlmModeActive { get; private set; }
        /// <summary> Indicates whether solvent is currently in use, i.e. the current value for RackPosition
        /// in property services. 
        /// </summary> 
        internal bool IsCurrentlyUsed { get; private set; }
        /// <summary> Liters currently available in solvent container. 
        /// </summary> 
        internal double? FillLevelLiter { get; private set; }
        /// <summary> Liters available in solvent container at which an error should be raised.
        /// </summary> 
        internal double? ErrorLevelLiter { get; private set; }
        /// <summary> Returns true of FillLevelLiter is reached the ErrorLevelLiter, when set. Waste
        /// is just the other way around.
        /// </summary> 
        internal bool IsErrorLevelReached
        {
            // Reports false unless both the fill level and the error level are known.
            get
            {
                if (FillLevelLiter.HasValue)
                {
                    if (ErrorLevelLiter.HasValue)
                    {
                        // A solvent bottle drains, so the error is reached at or below the level.
                        // Waste fills up, so it is reached at or above it. Fill 0.5 with error 0.5
                        // is true for a solvent; fill 9.0 with error 8.0 is true for waste.
                        if (Index != WasteIndex)
                        {
                            return FillLevelLiter.Value <= ErrorLevelLiter.Value;
                        }
                        else
                        {
                            return FillLevelLiter.Value >= ErrorLevelLiter.Value;
                        }
                    }
                }
                return false;
            }

        }

        /// <summary> Create new solvent information class.
        /// </summary>
        /// <param name="index">Solvent index. Based 0, exception waste, which has index -1.</param>
        /// <param name="userName">User visible name.</param>
        /// <param name="slmModeActive">Property SolventRackIsActive</param>
        /// <param name="isCurrentlyUsed">Property RackPosition</param>
        /// <param name="fillLevelLiter">Property SolventBottleFillLevel</param>
        /// <param name="errorLevelLiter">Property BottleErrorLevel</param>
        internal SolventInformation(int index, string userName, bool slmModeActive, bool isCurrentlyUsed, double? fillLevelLiter, double? errorLevelLiter)
        {
            // Values are stored as given, without range checks. Index -1 marks waste.
            Index = index;
            UserName = userName;
            SlmModeActive = slmModeActive;
            IsCurrentlyUsed = isCurrentlyUsed;
            FillLevelLiter = fillLevelLiter;
            ErrorLevelLiter = errorLevelLiter;
        }
    }
}
