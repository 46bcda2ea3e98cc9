using System.Diagnostics.CodeAnalysis;
using Mivotor.Chromeleon.Symbols;
namespace Brimerel.TriPlus300HS.Device.SymbolsHandler
{
    /// <summary>
    /// Class used to update and maintain informations about a vial in the carousel
    /// </summary>
    public class VialInOvenProperties
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public VialInOvenProperties()
        {
            // A new vial starts in the equilibration step and reports it until CurrentOvenStep is
            // set. UpdateStatus starts false, so nothing counts as published until a caller sets
            // it.
            CurrentOvenStep = CarouselSlotStep.VialEquilibration;
        }

        /// <summary>
        /// Vial number property
        /// </summary>
        public IIntProperty VialNumberProperty { get; [ExcludeFromCodeCoverage] set; }

        /// <summary>
        /// Total time property
        /// </summary>
        public IDoubleProperty TotalTimeProperty { get; [ExcludeFromCodeCoverage] set; }
        
        /// <summary>
        /// Elapsed time property
        /// </summary>
        public IDoubleProperty ElapsedTimeProperty { get; [ExcludeFromCodeCoverage] set; }

        /// <summary>
        /// Step property
        /// </summary>
        public IStringProperty StepProperty { get; [ExcludeFromCodeCoverage] set; }
        
        /// <summary>
        /// Whether or not this particular event has been published.
        /// </summary>
        internal bool UpdateStatus { get; set; }

        /// <summary>
        /// Gets or sets the current carousel slot step.
        /// </summary>
        internal CarouselSlotStep CurrentOvenStep { get; set; }
    }
}
