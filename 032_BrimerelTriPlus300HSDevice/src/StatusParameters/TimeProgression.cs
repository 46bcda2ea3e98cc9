using System.Runtime.Serialization;

namespace Brimerel.TriPlus300HS.Device.StatusParameters
{
    /// <summary>
    /// Time progression class
    /// </summary>
    [DataContract]
    public class TimeProgression
    {
        /// <summary>
        /// Gets or sets cycle time
        /// </summary>
        [DataMember]
        public double CycleTime { get; set; }

        /// <summary>
        /// Gets or sets total cycle time
        /// </summary>
        [DataMember]
        public double TotalCycleTime { get; set; }

        /// <summary>
        /// Gets or sets the elapsed time for the current action (equilibration, pressurization, etc.).
        /// </summary>
        [DataMember]
        public double CurrentActionElapsedTime { get; set; }

        /// <summary>
        /// Gets or sets total equilibration time
        /// </summary>
        [DataMember]
        public double TotalEquilibrationTime { get; set; }

        /// <summary>
        /// Gets or sets total pressurization time
        /// </summary>
        [DataMember]
        public double TotalPressurizationTime { get; set; }

        /// <summary>
        /// Gets or sets total press equilibration time
        /// </summary>
        [DataMember]
        public double TotalPressEquilibrationTime { get; set; }

        /// <summary>
        /// Gets or sets total loop fill time
        /// </summary>
        [DataMember]
        public double TotalLoopFillTime { get; set; }

        /// <summary>
        /// Gets or sets total loop equilibration time
        /// </summary>
        [DataMember]
        public double TotalLoopEquilibrationTime { get; set; }

        /// <summary>
        /// Gets or sets total injection time
        /// </summary>
        [DataMember]
        public double TotalInjectionTime { get; set; }

        /// <summary>
        /// Gets or sets total vial venting time
        /// </summary>
        [DataMember]
        public double TotalVialVentingTime { get; set; }

        /// <summary>
        /// Gets or sets total purge time
        /// </summary>
        [DataMember]
        public double TotalPurgeTime { get; set; }
    }
}
