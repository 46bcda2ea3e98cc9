/*
 * Builds the text fragment that describes one tray for a 3D tray view: an outline, its placement
 * and fill colour, and a grid of vial positions with their numbering and naming. The constructor
 * fixes one of three kinds: a shelf tray at a numbered position, a coloured carousel micro-tray,
 * or a static carousel tray. Grid geometry comes from the per-type layout table.
 * TrayDescriptionSubString picks the shelf or carousel builder by whether a shelf position was
 * set, and PositionPrefix and Colour supply the label and fill both builders use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Brimerel.Vanquish.Autosampler.Modules;

namespace Brimerel.Vanquish.Autosampler.Helper_Classes
{
    class TrayDescriptionGenerator
    {
        /// <summary>
        /// Rotation in degrees, indexed by the integer value of the colour index; the carousel
        /// builder negates it. A colour value outside 0 to 4 throws IndexOutOfRangeException.
        /// </summary>
        private static double[] sColorAngle = new double[]
        {
              0.0,  // undefined               
            180.0,  // 1 : CAROUSEL_POSITION_BLUE
             90.0,  // 2 : CAROUSEL_POSITION_YELLOW
              0.0,  // 3 : CAROUSEL_POSITION_RED
            270.0,  // 4 : CAROUSEL_POSITION_GREEN
        };

        /// <summary>
        /// This is null for carousel and static trays. Together with m_totalShelfPositions it
        /// selects the shelf label, the black fill and the shelf builder; the total is only tested
        /// for presence and never used as a number.
        /// </summary>
        private int? m_shelfPosition;
        private int? m_totalShelfPositions;
        private VanquishRackTypes m_type;
        private TrayColorIndex m_colourIndex;
        /// <summary>
        /// Written as the start value of the enum entry, so the position numbering of this tray
        /// begins here.
        /// </summary>
        private int m_positionStartIdx;

        /// <summary>
        /// Layout per rack type. Every lookup uses the indexer, so a type missing from this table
        /// throws KeyNotFoundException. Six-number entries derive spacing from the first-position
        /// offset, and eight-number entries give it explicitly. Empty and Unknown are 0x0, so only
        /// an outline is drawn for them. The table is built again for each instance.
        /// </summary>
        private Dictionary<VanquishRackTypes, RackTypeLayoutDefinition> trayDefinitionDict =
            new Dictionary<VanquishRackTypes, RackTypeLayoutDefinition>
            {
// Default value assumes that we need to have no vial layout but the empty specifier
                { VanquishRackTypes.Empty,                  new RackTypeLayoutDefinition(0, 0,  false, 1.2, 1.1, 1.2)},
                { VanquishRackTypes.Unknown,                new RackTypeLayoutDefinition(0, 0,  false, 1.2, 1.1, 1.2)}, 

                { VanquishRackTypes.BrimerelVial54,           new RackTypeLayoutDefinition(6, 9,  true,  1.2, 0.7, 0.7)},
                { VanquishRackTypes.BrimerelVial96_6mm,       new RackTypeLayoutDefinition(8, 12, true,  0.6, 0.9, 0.9)},
                { VanquishRackTypes.BrimerelVial9,            new RackTypeLayoutDefinition(3, 3,  true,  2.3, 3.7, 1.6, 2.7, 2.7)},
                { VanquishRackTypes.BrimerelVial16,           new RackTypeLayoutDefinition(4, 4,  true,  1.5, 3.7, 1.6, 1.9, 1.9)},
                { VanquishRackTypes.BrimerelVial96_7mm,       new RackTypeLayoutDefinition(8, 12, true,  0.7, 0.9, 0.9)},
                { VanquishRackTypes.BrimerelVial96_8mm,       new RackTypeLayoutDefinition(8, 12, true,  0.8, 0.9, 0.9)},

                { VanquishRackTypes.Eppendorf40,            new RackTypeLayoutDefinition(5, 8,  true,  1.2, 0.7, 1.2)},
                { VanquishRackTypes.WellPlate96,            new RackTypeLayoutDefinition(8, 12, true,  0.9, 1.25, 1.05, 0.95, 0.95)}, 
                { VanquishRackTypes.WellPlate384,           new RackTypeLayoutDefinition(16, 24, false,0.33, 1.13, 0.83)}, 
                { VanquishRackTypes.BrimerelVial48,           new RackTypeLayoutDefinition(6, 8,  true,  1.2, 2.1, 1.6, TrayTypeDistortion.DtoH)},
                { VanquishRackTypes.WatersVial48,           new RackTypeLayoutDefinition(6, 8,  true,  1.2, 1.4, 1.0)},
                { VanquishRackTypes.WellPlate24,            new RackTypeLayoutDefinition(4, 6,  false, 2.0, 1.75, 1.35)}, 
                { VanquishRackTypes.StaticVials,            new RackTypeLayoutDefinition()},

            };

        /// <summary>
        /// Special micro-tray at certain CM7 carousel position
        /// </summary>
        /// <param name="shelfIdx"></param>
        /// <param name="totalShelfPositions"></param>
        /// <param name="type"></param>
        internal TrayDescriptionGenerator(int shelfIdx, int totalShelfPositions, VanquishRackTypes type, int posStartIdx)
        {
            // Shelf kind: the set shelf position makes PositionPrefix return a CHnn label, Colour
            // return black and the shelf builder be chosen.
            m_shelfPosition = shelfIdx;
            m_totalShelfPositions = totalShelfPositions;

            m_colourIndex = TrayColorIndex.Yellow;
            m_type = type;
            m_positionStartIdx = posStartIdx;
        }

        /// <summary>
        /// Special case for static trays
        /// </summary>
        internal TrayDescriptionGenerator(TrayColorIndex colorIdx, int posStartIdx)
        {
            // Static kind: the type is forced to StaticVials, so IsStaticTray is true and the
            // carousel builder emits the fixed three-tube outline instead of a grid.
            m_shelfPosition = null;
            m_totalShelfPositions = null;
            m_colourIndex = colorIdx;
            m_positionStartIdx = posStartIdx;

// Special case for static trays
            m_type = VanquishRackTypes.StaticVials;
        }

        internal TrayDescriptionGenerator(TrayColorIndex colorIdx, VanquishRackTypes type, int posStartIdx)
        {
            // Carousel micro-tray kind: with no shelf position the carousel builder draws the grid
            // of the given type; passing StaticVials here behaves like the static constructor.
            m_shelfPosition = null;
            m_totalShelfPositions = null;
            m_colourIndex = colorIdx;
            m_type = type;
            m_positionStartIdx = posStartIdx;
        }

        internal VanquishRackTypes Type
        {
            get
            {
                return m_type;
            }
        }

        internal int Rows
        {
            get
            {
                // The table is consulted on every call, and a type not in it throws.
                return trayDefinitionDict[m_type].Rows;
            }
        }

        internal int Columns
        {
            get
            {
                return trayDefinitionDict[m_type].Columns;
            }
        }

        internal int Vials
        {
            get
            {
                // Empty and Unknown count 0. StaticVials uses the default 3-column, 1-row layout,
                // so it counts 3, matching the three tubes drawn for a static tray.
                return Rows * Columns;
            }
        }

        internal bool IsStaticTray
        {
            get
            {
                return m_type == VanquishRackTypes.StaticVials;
            }
        }

        internal string PositionPrefix
        {
            get
            {
                if (m_shelfPosition.HasValue && m_totalShelfPositions.HasValue)
                {
                    // The shelf label comes before static and colour labels and is padded to two
                    // digits: shelf 5 gives CH05, shelf 12 gives CH12.
                    return string.Format("CH{0:d2}", m_shelfPosition.Value);
                }
                else if (IsStaticTray)
                {
                    // Static trays are prefixed with S plus the colour letter, so Green gives SG;
                    // a colour not listed gives an empty prefix.
                    switch (m_colourIndex)
                    {
                        case TrayColorIndex.Blue:
                            return "SB";

                        case TrayColorIndex.Green:
                            return "SG";

                        case TrayColorIndex.Red:
                            return "SR";

                        case TrayColorIndex.Yellow:
                            return "SY";

                        default:
                            return "";
                    }
                }
                else
                {
                    switch (m_colourIndex)
                    {
                        case TrayColorIndex.Blue:
                            return "B";

                        case TrayColorIndex.Green:
                            return "G";

                        case TrayColorIndex.Red:
                            return "R";

                        case TrayColorIndex.Yellow:
                            return "Y";

                        default:
                            return "";
                    }
                }
            }
        }

        internal void Colour(out double r, out double g, out double b)
        {
            // Shelf trays are always black; other trays get full-intensity primaries, with yellow
            // as red plus green, and an unlisted colour falls back to black.
            if (m_shelfPosition.HasValue && m_totalShelfPositions.HasValue)
            {
                r = 0.0;
                g = 0.0;
                b = 0.0;
            }
            else
            {
                switch (m_colourIndex)
                {
                    case TrayColorIndex.Blue:
                        r = 0;
                        g = 0;
                        b = 1;
                        break;

                    case TrayColorIndex.Green:
                        r = 0;
                        g = 1;
                        b = 0;
                        break;

                    case TrayColorIndex.Red:
                        r = 1;
                        g = 0;
                        b = 0;
                        break;

                    case TrayColorIndex.Yellow:
                        r = 1;
                        g = 1;
                        b = 0;
                        break;

                    default:
                        r = 0.0;
                        g = 0.0;
                        b = 0.0;
                        break;
                }
            }
        }

        internal string TrayDescriptionSubString
        {
            get
            {
                // This is the only public output; the shelf or carousel variant is chosen inside.
                return TrayDescriptionSubStringCM7;
            }
        }

#region private
        private string TrayDescriptionSubStringCM7
        {
            get
            {
                // Only the shelf position is checked here, while PositionPrefix and Colour test
                // both nullable values; the constructors always set both or neither.
                if (!m_shelfPosition.HasValue)
                {
                    return TrayDescriptionSubStringCM7Carousel;
                }
                else
                {
                    return TrayDescriptionSubStringCM7Shelf;
                }
            }
        }

        /// <summary>
        /// Rotates (x, y) counter-clockwise by angle degrees with the standard 2D rotation matrix,
        /// so 90 turns (1, 0) into (0, 1). A null in either input makes both results null through
        /// lifted arithmetic.
        /// </summary>
        private void Rotate(double angle, ref double? x, ref double? y)
        {
            double rad = (angle * (2 * Math.PI)) / 360;

            double? newx = x * Math.Cos(rad) + (-y) * Math.Sin(rad);
            double? newy = x * Math.Sin(rad) + y * Math.Cos(rad);

            x = newx;
            y = newy;
        }

        private string TrayDescriptionSubStringCM7Shelf
        {
            get
            {
                // Every shelf tray gets the same 12.6 by 8.5 outline, the nest width and depth
                // that RackTypeLayoutDefinition uses to derive spacing.
                double widthOfTray = 12.6;
                double depthOfTray = 8.5;

                double gap = 13.0;
                double gapY = 11.5;

                // Shelves form columns of three: integer division picks the column and modulo
                // picks the row. Shelf 1 gives x 16.5, y -17.25; shelf 4 gives x 29.5, y -17.25;
                // shelf 6 gives x 29.5, y 5.75.
                double shelfPosOffsetX = 16.5 + ((m_shelfPosition.Value - 1) / 3) * gap;
                double shelfPosOffsetY = (((double)m_shelfPosition.Value - 1) % 3 * gapY) - gapY * 1.5;

                StringBuilder b = new StringBuilder();

                // The same prefix serves as both the tray name and the PosPrefix value.
                b.Append("tray{\"");
                b.Append(PositionPrefix);
                b.Append("\"; PosPrefix{\"");
                b.Append(PositionPrefix);
                b.Append("\"}; ");
                // The outline is a rect from corner (x, y) to (x + width, y + depth), written with
                // invariant culture so decimals always use a dot.
                b.Append("pos{0.0;0.0}; form{rect;");

                double x = shelfPosOffsetX;
                double y = shelfPosOffsetY;

                b.Append(string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:f2};{1:f2};", x, y));

                x += widthOfTray;
                y += depthOfTray;
                b.Append(string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:f2};{1:f2}", x, y));

                b.Append("}; ");

                // Layouts with no rows or columns get only the outline; the closing "};" below
                // still ends the tray entry.
                if (trayDefinitionDict[m_type].Rows > 0 && trayDefinitionDict[m_type].Columns > 0)
                {
                    // Width and height are both VialSize, so vials are drawn as circles or
                    // squares.
                    double? d = trayDefinitionDict[m_type].VialSize;
                    double? f = trayDefinitionDict[m_type].VialSize;
                    string elli = trayDefinitionDict[m_type].HasRoundVials ? "elli" : "rect";

                    b.Append("tubes{form{");
                    b.Append(elli);
                    b.Append(string.Format(System.Globalization.CultureInfo.InvariantCulture, ";{0:f2};{1:f2} }}; ", d, f));
                    b.Append("rect{");

                    if (!string.IsNullOrEmpty(trayDefinitionDict[m_type].DistortionDefinition))
                    {
                        b.Append(trayDefinitionDict[m_type].DistortionDefinition);
                        b.Append("; ");
                    }

                    // The grid is written columns first, then rows.
                    b.Append(string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:d};", trayDefinitionDict[m_type].Columns));
                    b.Append(string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:d};", trayDefinitionDict[m_type].Rows));

                    x = shelfPosOffsetX + trayDefinitionDict[m_type].Pos1OffsetX;
                    y = shelfPosOffsetY + trayDefinitionDict[m_type].Pos1OffsetY;

                    // CHROM-7179 : 
                    // tray layout is sometimes pasted onto the injection vial with offset. 
                    // vial position is on the center point of a circle which represents the tray
                    // so we need to move it about half size of the faked vial a bit closer to left bottom

                    x -= trayDefinitionDict[m_type].VialSize / 2;
                    // Shifting by half a vial turns the first vial's centre into its lower-left
                    // corner. For offsets 0.9 and vial size 0.6 on shelf 1: x = 16.5 + 0.9 - 0.3 =
                    // 17.1, y = -17.25 + 0.9 - 0.3 = -16.65.
                    y -= trayDefinitionDict[m_type].VialSize / 2;

                    b.Append(string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:f2};{1:f2};", x, y));

                    // The spacing is written as is, without the shelf offset or the half-vial
                    // shift.
                    x = trayDefinitionDict[m_type].VialOffsetX;
                    y = trayDefinitionDict[m_type].VialOffsetY;

                    b.Append(string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:f2};{1:f2};", x, y));

                    // the "%Cy%%x%" naming convention is required for vials with round geometry,
                    // to get the microtray positioning correct
                    b.Append(string.Format(System.Globalization.CultureInfo.InvariantCulture, "enum{{SawH;{0:d} }}; ", m_positionStartIdx));
                    b.Append("name{SawH;\"");
                    // The three closing braces end the name, rect and tubes sections; the "};"
                    // appended afterwards closes the tray.
                    b.Append("%Cy%%x%\";1}}}");
                }

                b.Append("};");
                return b.ToString();
            }
        }

        private string TrayDescriptionSubStringCM7Carousel
        {
            get
            {
                // Carousel trays sit at x -8 and y 5.0 and are rotated by the negated angle for
                // their colour; static trays are moved 8.5 further left below.
                double posPosX = -8;
                double posRot = -sColorAngle[(int)m_colourIndex];

                double r = 0.0, g = 0.0, b = 0.0;
                Colour(out r, out g, out b);

                StringBuilder s = new StringBuilder();
                s.Append("tray{\"");
                // The tray name is the colour enum name, and static trays get "2" appended, so a
                // static Red tray is named Red2.
                s.Append(m_colourIndex.ToString());
                if (!IsStaticTray)
                {
                    #region generate micro-tray layout
                    string elli = trayDefinitionDict[m_type].HasRoundVials ? "elli" : "rect";

                    s.Append("\"; PosPrefix{\"");
                    s.Append(PositionPrefix);
                    s.Append("\"}; ");
                    // The f1 format writes -8 as -8.0.
                    s.Append(string.Format(System.Globalization.CultureInfo.InvariantCulture, "pos{{{0:f1}; 5.0}}; ", posPosX));
                    s.Append(string.Format(System.Globalization.CultureInfo.InvariantCulture, "rotate{{ {0:f1};0;0}}; ", posRot));
                    s.Append(string.Format(System.Globalization.CultureInfo.InvariantCulture, "fillcol{{ {0:f1};{1:f1};{2:f1} }}; ", r, g, b));
                    s.Append("form{rect;12.6;8.5}; ");
                    s.Append("tubes{form{");
                    s.Append(elli);
                    // Both vial dimensions reuse format item 0, so the same value is written
                    // twice.
                    s.Append(string.Format(System.Globalization.CultureInfo.InvariantCulture, ";{0:f2};{0:f2} }}; ", trayDefinitionDict[m_type].VialSize));
                    s.Append("rect{");

                    if (!string.IsNullOrEmpty(trayDefinitionDict[m_type].DistortionDefinition))
                    {
                        s.Append(trayDefinitionDict[m_type].DistortionDefinition);
                        s.Append("; ");
                    }

                    s.Append(string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:d};", trayDefinitionDict[m_type].Columns));
                    s.Append(string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:d};", trayDefinitionDict[m_type].Rows));

                    // CHROM-7179 : 
                    // tray layout is sometimes pasted onto the injection vial with offset. 
                    // vial position is on the center point of a circle which represents the tray
                    // so we need to move it about half size of the faked vial a bit closer to left bottom

                    double x = trayDefinitionDict[m_type].Pos1OffsetX - trayDefinitionDict[m_type].VialSize / 2;
                    double y = trayDefinitionDict[m_type].Pos1OffsetY - trayDefinitionDict[m_type].VialSize / 2;

                    // Half a vial is taken off the first offset. Example BrimerelVial54: 0.7 - 0.6 =
                    // 0.1 in both X and Y.
                    s.Append(string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:f2};{1:f2};", x, y));
                    // The spacing is written unchanged; for the 6-row, 9-column layout with 0.7
                    // offsets it is (12.6 - 1.4) / 8 = 1.40 and (8.5 - 1.4) / 5 = 1.42.
                    s.Append(string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:f2};{1:f2};", trayDefinitionDict[m_type].VialOffsetX, trayDefinitionDict[m_type].VialOffsetY));

                    // the "%Cy%%x%" naming convention is required for vials with round geometry,
                    // to get the microtray positioning correct
                    s.Append(string.Format(System.Globalization.CultureInfo.InvariantCulture, "enum{{SawH;{0:d} }}; ", m_positionStartIdx));
                    s.Append("name{SawH;\"");
                    // There are four closing braces here, one more than the shelf variant, because
                    // this branch also closes the tray and writes its own separator.
                    s.Append("%Cy%%x%\";1}}}};");
                    #endregion
                }
                else
                {
                    #region generate static tray layout
                    // Static trays end up at x -16.5.
                    posPosX -= 8.5;
                    s.Append("2\"; ");
                    s.Append("PosPrefix{\"");
                    s.Append(PositionPrefix);
                    s.Append("\"}; ");
                    s.Append(string.Format(System.Globalization.CultureInfo.InvariantCulture, "pos{{{0:f1};5.0}}; ", posPosX));
                    s.Append(string.Format(System.Globalization.CultureInfo.InvariantCulture, "rotate{{ {0:f1};0;0}}; ", posRot));
                    s.Append(string.Format(System.Globalization.CultureInfo.InvariantCulture, "fillcol{{ {0:f1};{1:f1};{2:f1} }}; ", r, g, b));

                    // start with a rough outline of the static carousel
                    s.Append("form{poly; 5; 3.0;3.5; 6.0; 0.0; 8.0; 0.0; 8.0; 7.0;6.0;7.0}; ");

                    // now add the tubes
                    s.Append("tubes{form{elli;2.0;2.0}; ");
                    // Three fixed 2.0 tubes named 1 to 3 are placed at set positions; this branch
                    // reads no layout table entry and no start index.
                    s.Append(string.Format(System.Globalization.CultureInfo.InvariantCulture, "tube{{\"1\"; pos{{{0:f1};0.3}}}}; ", 5.8));
                    s.Append(string.Format(System.Globalization.CultureInfo.InvariantCulture, "tube{{\"2\"; pos{{{0:f1};2.3}}}}; ", 3.9));
                    s.Append(string.Format(System.Globalization.CultureInfo.InvariantCulture, "tube{{\"3\"; pos{{{0:f1};4.3}}}}; ", 5.8));
                    // Closes the tubes section and then the tray.
                    s.Append("}}; ");
                    #endregion
                }
                return (s.ToString());
            }
        }
        #endregion
    }
}
