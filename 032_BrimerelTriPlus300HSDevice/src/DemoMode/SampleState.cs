namespace Brimerel.TriPlus300HS.Device.DemoMode
{
    #region SampleState enum
    /// <summary>
    /// Processing state of a sample in demo mode.
    /// </summary>
    internal enum SampleState
    {
        /// <summary>
        /// NotInProcess
        /// </summary>
        NotInProcess = 0,
        /// <summary>
        /// MovingVialToOven
        /// </summary>
        MovingVialToOven = 1,
        /// <summary>
        /// Equilibration
        /// </summary>
        Equilibration = 2,
        /// <summary>
        /// Pressurization
        /// </summary>
        Pressurization = 3,
        /// <summary>
        /// PressureEquilibration
        /// </summary>
        PressureEquilibration = 4,
        /// <summary>
        /// LeakTest
        /// </summary>
        LeakTest = 5,
        /// <summary>
        /// LoopFilling
        /// </summary>
        LoopFilling = 6,
        /// <summary>
        /// LoopEquilibration
        /// </summary>
        LoopEquilibration = 7,
        /// <summary>
        /// Injecting
        /// </summary>
        Injecting = 8,
        /// <summary>
        /// VialVenting
        /// </summary>
        VialVenting = 9,
        /// <summary>
        /// Purge
        /// </summary>
        Purge = 10,
        /// <summary>
        /// RemoveVialFromOven
        /// </summary>
        RemoveVialFromOven = 11,
        /// <summary>
        /// Finished
        /// </summary>
        Finished = 12,
    }
    #endregion
}
