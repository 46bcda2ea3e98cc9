/*
 * Maps each rack type to a fixed grid of rows and columns in the constructor, keeps the type
 * alongside, and exposes all three read-only. IsValidRack treats a rack as usable only when its
 * grid has at least one position, which excludes Empty, Unknown and any type the switch does not
 * list.
 */
namespace Brimerel.Vanquish.Autosampler.Modules
{
    /// <summary> A connected sampler can have racks with types and existing/empty positions. </summary>
    /// <remarks>
    /// Unknown or empty rack types get zero columns and rows. The IsValidRack static method can be called to check if the rack has any position.
    /// </remarks>
    internal class RackTypeDefinition
    {
        // position and size of racks
        int m_noCols;
        int m_noRows;
        /// <summary>
        /// Kept so the VanquishRackType property returns exactly the value the definition was built
        /// from; nothing in this class changes it, or the grid, after construction.
        /// </summary>
        VanquishRackTypes m_vanquishRackType;

        internal RackTypeDefinition(VanquishRackTypes vanquishRackType)
        {
            m_vanquishRackType = vanquishRackType;

            switch (m_vanquishRackType)
            {
                // Empty and Unknown both give a 0 by 0 grid, so IsValidRack reports them as
                // invalid.
                case VanquishRackTypes.Empty:
                    m_noRows = 0;
                    m_noCols = 0;
                    break;
                case VanquishRackTypes.Unknown:
                    m_noRows = 0;
                    m_noCols = 0;
                    break;
                // Rows times columns gives the position count, e.g. 6 × 9 = 54 here; for
                // WellPlate384 below, 16 × 24 = 384.
                case VanquishRackTypes.BrimerelVial54:
                    m_noRows = 6;
                    m_noCols = 9;
                    break;
                case VanquishRackTypes.BrimerelVial48:
                    m_noRows = 8;
                    m_noCols = 6;
                    break;
                // The three BrimerelVial96 variants and WellPlate96 share the same 8 by 12 grid,
                // so only VanquishRackType tells them apart.
                case VanquishRackTypes.BrimerelVial96_6mm:
                    m_noRows = 8;
                    m_noCols = 12;
                    break;
                case VanquishRackTypes.BrimerelVial16:
                    m_noRows = 4;
                    m_noCols = 4;
                    break;
                case VanquishRackTypes.BrimerelVial9:
                    m_noRows = 3;
                    m_noCols = 3;
                    break;
                case VanquishRackTypes.BrimerelVial96_7mm:
                    m_noRows = 8;
                    m_noCols = 12;
                    break;
                case VanquishRackTypes.BrimerelVial96_8mm:
                    m_noRows = 8;
                    m_noCols = 12;
                    break;
                case VanquishRackTypes.Eppendorf40:
                    m_noRows = 5;
                    m_noCols = 8;
                    break;
                case VanquishRackTypes.WatersVial48:
                    m_noRows = 6;
                    m_noCols = 8;
                    break;
                case VanquishRackTypes.WellPlate96:
                    m_noRows = 8;
                    m_noCols = 12;
                    break;
                case VanquishRackTypes.WellPlate384:
                    m_noRows = 16;
                    m_noCols = 24;
                    break;
                case VanquishRackTypes.WellPlate24:
                    m_noRows = 4;
                    m_noCols = 6;
                    break;
                case VanquishRackTypes.StaticVials:
                    m_noRows = 1;
                    m_noCols = 3;
                    break;
                // Any enum value without its own case gets a 0 by 0 grid rather than an exception.
                default:
                    m_noRows = 0;
                    m_noCols = 0;
                    break;
            }
        }


        internal VanquishRackTypes VanquishRackType
        {
            get
            {
                return m_vanquishRackType;
            }
        }

        internal int Columns
        {
            get
            {
                return m_noCols;
            }
        }

        internal int Rows
        {
            get
            {
                return m_noRows;
            }
        }

        /// <summary>
        /// Expects a non-null definition; the product is zero whenever either dimension is zero,
        /// e.g. StaticVials gives 1 × 3 = 3 and is valid, Unknown gives 0 × 0 and is not.
        /// </summary>
        internal static bool IsValidRack(RackTypeDefinition rackTypeDefinition)
        {
            return rackTypeDefinition.Columns * rackTypeDefinition.Rows != 0;
        }
    }
}
