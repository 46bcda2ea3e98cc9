/*
 * Holds the geometry of one rack type: its grid of rows and columns, vial size and shape, the
 * offset of the first position, the spacing between positions and an optional distortion tag.
 * Spacing is either passed in directly or derived from the first-position offset by spreading the
 * remaining nest width and depth evenly. All values are set only by the constructors and exposed
 * read-only.
 */
using Brimerel.Vanquish.Autosampler.Modules;

namespace Brimerel.Vanquish.Autosampler.Helper_Classes
{
    class RackTypeLayoutDefinition
    {
        int m_noCols;
        int m_noRows;
        double m_vialSize;
        double m_pos1OffsetX;
        double m_pos1OffsetY;
        double m_vialOffsetX;
        double m_vialOffsetY;
        bool m_hasRoundVials;

        TrayTypeDistortion m_distort;

        internal RackTypeLayoutDefinition()
        {
            // The parameterless default is a 1-row, 3-column round-vial layout with vial size 2.2;
            // offsets and spacing stay 0 and the distortion keeps the enum's default value.
            m_noCols = 3;
            m_noRows = 1;
            m_vialSize = 2.2;
            m_hasRoundVials = true;
        }

        /// <summary>
        /// Arguments come as rows, then columns, then the first-position offsets; the distortion
        /// defaults to None.
        /// </summary>
        internal RackTypeLayoutDefinition(int noRows, int noCols, 
            bool hasRoundVials, double vialSize,
            double pos1OffX, double pos1OffY)
            : this (noRows, noCols, hasRoundVials, vialSize, pos1OffX, pos1OffY, TrayTypeDistortion.None)
        {
        }

        internal RackTypeLayoutDefinition(int noRows, int noCols,
            bool hasRoundVials, double vialSize,
            double pos1OffX, double pos1OffY, TrayTypeDistortion distort)
        {
            m_noCols = noCols;
            m_noRows = noRows;
            m_hasRoundVials = hasRoundVials;
            m_vialSize = vialSize;
            m_pos1OffsetX = pos1OffX;
            m_pos1OffsetY = pos1OffY;

            m_distort = distort;

            // The first and last vial sit pos1OffX in from each side of the 12.6 wide nest, and
            // the rest is split into noCols-1 gaps; for 12 columns with offset 0.9: (12.6 - 1.8) /
            // 11 ≈ 0.98.
            if (noCols > 1)
                m_vialOffsetX = (12.6 - 2 * pos1OffX) / (noCols-1);
            else
                m_vialOffsetX = 0.1;          // avoid divide by zero, size of nest is 1.26cm 

            // The same rule applies over the 8.5 depth; for 8 rows with offset 0.9: (8.5 - 1.8) /
            // 7 ≈ 0.96. A single row or column, or zero, gets the placeholder spacing 0.1.
            if (noRows > 1)
                m_vialOffsetY = (8.5 - 2 * pos1OffY) / (noRows-1);
            else
                m_vialOffsetY = 0.1;            // anti-divide by zero

        }

        /// <summary>
        /// Used when the spacing is given explicitly rather than derived; the distortion here is
        /// always None.
        /// </summary>
        internal RackTypeLayoutDefinition(int noRows, int noCols,
            bool hasRoundVials, double vialSize,
            double pos1OffX, double pos1OffY,
            double vialOffX, double vialOffY)
        {
            m_noCols = noCols;
            m_noRows = noRows;
            m_hasRoundVials = hasRoundVials;
            m_vialSize = vialSize;
            m_pos1OffsetX = pos1OffX;
            m_pos1OffsetY = pos1OffY;
            m_vialOffsetX = vialOffX;
            m_vialOffsetY = vialOffY;

            m_distort = TrayTypeDistortion.None;
        }

        internal int Rows
        {
            get
            {
                return m_noRows;
            }
        }

        internal int Columns
        {
            get
            {
                return m_noCols;
            }
        }

        internal int Vials
        {
            get
            {
                // Computed from the grid, so a layout with zero rows or columns reports 0 vials.
                return m_noCols * m_noRows; 
            }
        }

        internal double VialSize
        {
            get
            {
                return m_vialSize;
            }
        }

        internal bool HasRoundVials
        {
            get
            {
                return m_hasRoundVials;
            }
        }

        internal double Pos1OffsetX
        {
            get
            {
                return m_pos1OffsetX;
            }
        }

        internal double Pos1OffsetY
        {
            get
            {
                return m_pos1OffsetY;
            }
        }

        internal double VialOffsetX
        {
            get
            {
                return m_vialOffsetX;
            }
        }

        internal double VialOffsetY
        {
            get
            {
                return m_vialOffsetY;
            }
        }

        internal string DistortionDefinition
        {
            get
            {
                // None maps to an empty string so callers can skip the distortion entry with
                // IsNullOrEmpty; any other value is emitted under its enum name.
                if (m_distort == TrayTypeDistortion.None)
                    return "";

                return m_distort.ToString();
            }
        }
    }
}
