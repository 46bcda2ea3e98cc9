/*
 * Supplies placeholder firmware revision strings for the demo diagnostic, and is created once by
 * DemoDiagnostic. Because the setters are private, the wrappers created here are the only ones
 * this object ever exposes, and no member of this class writes them again.
 */
namespace Brimerel.TriPlus300HS.Device.DemoMode
{
    using MasterSHSControlLib;

    /// <summary>
    /// Demo mode implementation of <see cref="FirmwareRevision" />
    /// </summary>
    internal class DemoFirmwareRevision : FirmwareRevision
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DemoFirmwareRevision" /> class.
        /// </summary>
        internal DemoFirmwareRevision()
        {
            // Each revision gets its own wrapper instance, and an object initializer is used only
            // where a value is preset.
            this.AsMainBoard = new StringParameterWrapper();
            this.AsMotionBoard = new StringParameterWrapper();
            this.Gas = new StringParameterWrapper();
            // MainBoard is the only revision given a value, the text Demo; the other seven keep
            // whatever a new StringParameterWrapper starts with.
            this.MainBoard = new StringParameterWrapper { Value = "Demo" };
            this.Motor = new StringParameterWrapper();
            this.OsRevision = new StringParameterWrapper();
            this.Remote = new StringParameterWrapper();
            this.Brimerel = new StringParameterWrapper();
        }

        /// <inheritdoc />
        public StringParameter AsMainBoard { get; private set; }

        /// <inheritdoc />
        public StringParameter AsMotionBoard { get; private set; }

        /// <inheritdoc />
        public StringParameter Gas { get; private set; }

        /// <inheritdoc />
        public StringParameter MainBoard { get; private set; }

        /// <inheritdoc />
        public StringParameter Motor { get; private set; }

        /// <inheritdoc />
        public StringParameter OsRevision { get; private set; }

        /// <inheritdoc />
        public StringParameter Remote { get; private set; }

        /// <inheritdoc />
        public StringParameter Brimerel { get; private set; }
    }
}
