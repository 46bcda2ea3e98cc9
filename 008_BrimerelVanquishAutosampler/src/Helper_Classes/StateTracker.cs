/*
 * Holds plain flags and counters with defaults: whether a UDP section is open, counts of UDP
 * begin, end, execute and action steps and of inject and PrepareThisInjection steps, two optional
 * modes and a stage number. It has no logic, so callers decide what each value means.
 */
namespace Brimerel.Vanquish.Autosampler.Helper_Classes
{
    /// <summary>
    /// Gathers and encalpsulates some states helpful for later actions and decisions.
    /// </summary>
    internal class StateTracker
    {
        internal bool withinUDPSection { get; set; } = false;
        internal int nofUDP_Begin { get; set; } = 0;
        internal int nofUDP_End { get; set; } = 0;
        internal int nofUDP_Execute { get; set; } = 0;
        internal int nofUDP_Actions { get; set; } = 0;

        /// <summary>
        /// Null until a caller assigns a mode.
        /// </summary>
        internal int? injectMode { get; set; } = null;
        internal int? udpMode { get; set; } = null;

        internal int nofInject { get; set; } = 0;
        internal int nofPrepareThisInjection { get; set; } = 0;

        internal int stageNumber { get; set; } = 0;
    }
}
