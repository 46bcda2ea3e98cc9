using System;
using Brimerel.DataImport.Utilities;

namespace Brimerel.Informatics.CDS.Processing.CDSDataDefinitions
{
    /// <summary>
    /// Members combine by bitwise OR. PP_PK_IS_RIDER and PP_PK_IS_PARENT are composite masks rather
    /// than single bits, so one peak value can match several names.
    /// </summary>
    [Flags]
    internal enum PeakFeaturesValues
    {
        /// <summary>
        /// This is the zero value, and HasFlag(PP_PK_NO_FEATURES) returns true for every value.
        /// Test for "no features" by comparing the value to zero.
        /// </summary>
        [EnumDisplayName("")]
        PP_PK_NO_FEATURES = 0x0000,      //!< Peaks with no special features. 
        [EnumDisplayName("N")]
        PP_PK_NEGATIVE = 0x0001,         /**  @brief The peak is negative. 
                                              * @details Usually this is because the main peak was negative, so all the peaks are negative.
                                              */
        [EnumDisplayName("BV")]
        PP_PK_GROUP_START = 0x0002,        /**  @brief Start of a group of overlapping peaks.  
                                              * @details There can be @ref PP_PK_GROUP_START without a @ref PP_PK_GROUP_END, 
                                              * or @ref PP_PK_GROUP_END without a @ref PP_PK_GROUP_START.  However, the only 
                                              * valid combination is the one pair of 
                                              * @ref PP_PK_GROUP_START, @ref PP_PK_GROUP_END for each group.
                                              * 
                                              * Ideally peak groups are not required, but they can form when a peak is integrated 
                                              * incorrectly, for instance where the tangent skim does not operate correctly.
                                              * 
                                              * Peak groups can be easily identified, and a tangent skim can subsequently be 
                                              * added to correct the error.  After using a tangent skim the integration can be 
                                              * recalculated so that the @ref PP_PK_GROUP_START or @ref PP_PK_GROUP_END flags 
                                              * do not appear as often.                                                                                                                     
                                              */
        [EnumDisplayName("VB")]
        PP_PK_GROUP_END = 0x0004,          ///< End of a group of overlapping peaks
        /// <summary>
        /// The display code S is shared by front and back shoulders, so the code alone does not say
        /// which side.
        /// </summary>
        [EnumDisplayName("S")]
        PP_PK_IS_FRONT_SHOULDER = 0x0008,  /**  @brief Peak is a front shoulder.
                                              * @details @ref PP_PK_IS_FRONT_SHOULDER - the peak is a shoulder on the nose with increasing elution 
                                              * time
                                              */
        [EnumDisplayName("")]
        PP_PK_HAS_FRONT_SHOULDER = 0x0010, ///< Peak has a front shoulder
        [EnumDisplayName("S")]
        PP_PK_IS_BACK_SHOULDER = 0x0020,   //!< Peak is a back shoulder
        [EnumDisplayName("")]
        PP_PK_HAS_BACK_SHOULDER = 0x0040,  /**  @brief Peak has a back shoulder. 
                                              * @details @ref PP_PK_HAS_FRONT_SHOULDER & @ref PP_PK_HAS_BACK_SHOULDER - the peak has a shoulder on the nose.
                                              */
        [EnumDisplayName("K")]
        PP_PK_IS_FRONT_RIDER = 0x0080,     //!< Peak is a front rider
        /// <summary>
        /// The display code P is shared with PP_PK_HAS_BACK_RIDER, and K is shared by both rider
        /// members. Display codes therefore do not map back to a single flag.
        /// </summary>
        [EnumDisplayName("P")]
        PP_PK_HAS_FRONT_RIDER = 0x0100,    //!< Peak has a front rider
        [EnumDisplayName("K")]
        PP_PK_IS_BACK_RIDER = 0x0200,      //!< Peak is a back rider
        /// <summary>
        /// 0x280 = PP_PK_IS_FRONT_RIDER 0x80 | PP_PK_IS_BACK_RIDER 0x200. HasFlag with this mask
        /// needs both bits set; to test for either, use (value &amp; PP_PK_IS_RIDER) != 0.
        /// </summary>
        [EnumDisplayName("")]
        PP_PK_IS_RIDER = 0x280,            //!< Peak is a rider
        /// <summary>
        /// PP_PK_IS_PARENT below is 0x500, which is this flag 0x400 | PP_PK_HAS_FRONT_RIDER 0x100.
        /// The same both-bits rule applies when testing it.
        /// </summary>
        [EnumDisplayName("P")]
        PP_PK_HAS_BACK_RIDER = 0x0400,     /**  @brief Peak has a back rider
                                              * @details @ref PP_PK_IS_RIDER - the peak is a rider on another peak
                                              */
        [EnumDisplayName("")]
        PP_PK_IS_PARENT = 0x0500,           /**  @brief Peak is the parent of riders. 
                                              * @details @ref PP_PK_HAS_BACK_RIDER - the peak can have riders on its tail
                                              * @ref PP_PK_IS_PARENT - the peak can be a parent of another rider
                                              */
        [EnumDisplayName("")]
        PP_PK_HAS_NO_APEX = 0x0800,         /**  @brief Peak has no apex. 
                                              * @details Found a grouping of peaks without apices - usually this is combined with the group start/stop flags, to form a merge.
                                              */
        [EnumDisplayName("R2")]
        PP_PK_PASS2_REJECT = 0x1000,        /**  @brief Peak was rejected in the second processing pass. 
                                              * @details Low level software peaks that do not exceed 3 times the noise are not validated, and have to be rejected on a second pass through the data.
                                              * For these peaks, @ref PP_PK_HAS_NO_APEX should be unset, so indicating they are valid, but the @ref PP_PK_PASS2_REJECT flag is also set indicating they failed the second pass.
                                              */
        [EnumDisplayName("T")]
        PP_PK_FAILED_PASS4 = 0x2000,        /**  @brief Peak failed processing pass 4. 
                                              * @details PASS 4 REJECT - used when Negative Peak Processing is enabled, and the negative data set does not return the same peak, giving a derivative which would not be expected.
                                              * This allows a peak to be quantified even if the negative processing suggests that there is an integration problem.
                                              * Details refers to negative peak processing, which is an advance option.                                                   
                                              */
        [EnumDisplayName("U")]
        PP_PK_PASS3_MODIFIED = 0x4000,      //!< The peak was modified on processing pass 3
        /// <summary>
        /// 0x8000 is the highest bit used here, and the int underlying type leaves room above it.
        /// </summary>
        [EnumDisplayName("")]
        PP_PK_IN_GROUP = 0x8000,            //!< The peak is part of a group
    }
}
