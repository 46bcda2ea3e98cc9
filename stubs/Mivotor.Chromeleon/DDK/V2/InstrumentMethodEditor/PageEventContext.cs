// Stand-in for the host kit's context of a page validation (V2).
namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor
{
    public enum PageEventContext
    {
        /// <summary>The user goes on to the next wizard page.</summary>
        Next,
        /// <summary>The host is about to write the method's rows (steps): the wizard's Finish.</summary>
        TagRows,
        /// <summary>The user goes back to the previous page.</summary>
        Previous,
        /// <summary>The method's settings are written (a method transfer's setpoint).</summary>
        MethodSetpoint,
    }
}
