namespace Brimerel.TriPlus300HS.Device.DemoMode
{
    using MasterSHSControlLib;

    /// <summary>
    /// Demo mode implementation of <see cref="Diagnostic" />
    /// </summary>
    internal class DemoDiagnostic : Diagnostic
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DemoDiagnostic" /> class.
        /// </summary>
        internal DemoDiagnostic()
        {
            // Both objects are created once. The private setters mean the same instances are
            // returned for the life of this diagnostic.
            this.FirmwareRevision = new DemoFirmwareRevision();
            this.SerialNumbers = new DemoSerialNumbers();
        }

        /// <inheritdoc />
        public FirmwareRevision FirmwareRevision { get; private set; }

        /// <inheritdoc />
        public SerialNumbers SerialNumbers { get; private set; }
    }
}
