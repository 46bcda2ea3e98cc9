using System.Runtime.Serialization;

namespace Brimerel.TriPlus300HS.Device.StatusParameters
{
    /// <summary>
    /// Helper class to give information about vial in carousel
    /// </summary>
    [DataContract]
    public class VialInOven
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public VialInOven()
        {
            // Step starts as an empty string, not null, so a vial with no reported step still has
            // a usable step name. VialNumber and both times start at zero.
            Step = string.Empty;
        }

        /// <summary>
        /// Gets or sets the vial number
        /// </summary>
        [DataMember]
        public int VialNumber { get; set; }

        /// <summary>
        /// Gets or sets total time for this vial
        /// </summary>
        [DataMember]
        public double TotalTime { get; set; }

        /// <summary>
        /// Gets or sets elapsed time for this vial
        /// </summary>
        [DataMember]
        public double ElapsedTime { get; set; }

        /// <summary>
        /// Gets or sets the step name for this vial
        /// </summary>
        [DataMember]
        public string Step { get; set; }

        /// <summary>
        /// Current step constant
        /// </summary>
        [DataMember]
        public CarouselSlotStep StepConstant { get; set; }
    }
}
