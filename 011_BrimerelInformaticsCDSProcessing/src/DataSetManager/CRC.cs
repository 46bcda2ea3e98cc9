/*
 * Computes a 16-bit CRC over strings with polynomial 0x1021, one character per step through a
 * 256-entry lookup table. CalculateCRC uses the static crc_table. InitCRCTable builds a table of
 * the same layout bit by bit, and WriteCRCTable dumps such a table to a text file in eight-per-row
 * form.
 */
namespace Brimerel.Informatics.CDS.Processing.DataSetManager
{
	class CRC
	{
        /// <summary>
        /// The x16 term is left out; it drops away when each result is masked to 16 bits.
        /// </summary>
        private const uint CRC_POLYNOMIAL = 0x1021;
        private const int CRC_NUM_BITS = 16;
        /// <summary>
        /// Shifting a byte left by CRC_NUM_BITS - CRC_NUM_BITS_PER_CHAR = 8 places it in the top
        /// half of the 16-bit word.
        /// </summary>
        private const int CRC_NUM_BITS_PER_CHAR = 8; // (8bits to a char=255)

        // returns a calculated CRC-16
        // Polynomial  =  0x1021 = x16 + x12 + x5 + 1
        public static uint CalculateCRC(ref uint iif_crc, string S)
        {
            // The running value is updated in place through ref, and the return value equals it.
            // Passing the same variable again continues one CRC across several strings, and the
            // starting value is whatever the caller supplies.
            string pStrChar = S;
            for (int i = 0; i < S.Length; i++)
            {
                char ch = pStrChar[i];
                // Each step shifts the CRC left 8 bits within 16 bits and XORs in the table entry
                // indexed by the old top byte XOR the character. The index only stays within 0-255
                // for character codes up to 255. Example: CRC 0 and character 1 give index 1, so
                // the CRC becomes table[1].
                iif_crc = (((iif_crc << 8) & 0xFFFF) ^ CRC.crc_table[((iif_crc >> 8) & 0xFF) ^ ch]) & 0xFFFF;
            }

            return (iif_crc);
        }

        // create and initialise CRC table
        public static uint[] InitCRCTable()
        {
            // create a byte wide table
            uint[] crcTable = new uint[256];

            // Entry i is the CRC of the single byte i from a zero start, which is what
            // CalculateCRC looks up.
            for (uint i = 0; i <= 255; i++)       /* for each byte..*/
            {
                uint wrd;

                uint b = i << (CRC_NUM_BITS - CRC_NUM_BITS_PER_CHAR);
                /* align byte with top of word */

                int j = CRC_NUM_BITS_PER_CHAR; /* for each byte bit.. */

                // Runs eight times, once per bit. For i = 1, b starts at 0x0100 and shifts up to
                // 0x8000 in seven steps. The eighth step sees the top bit set and gives 0x10000 ^
                // 0x1021 = 0x11021.
                while (--j >= 0)
                {

                    /* check the word carry bit against the top bit of the shifted byte
                     * if these bits differ, CRC <-CRC shifted left one bit
                     * (also exclusive-or it with the polynomial)
                     * else, just shift the CRC one bit */

                    b = ((b & (1 << (CRC_NUM_BITS - 1))) > 0) ? (b << 1) ^ CRC_POLYNOMIAL : b << 1;

                }

                // b is not masked inside the loop, so bits above 16 build up; they never feed back
                // into the lower 16 and are dropped here. For i = 1 this leaves 0x1021.
                wrd = b & 0x0000FFFF;

                crcTable[i] = wrd;
            }
            return (crcTable);
        }
        /// <summary>
        /// Creates or overwrites "CRCTable.txt" in the current directory and reads the first 256
        /// entries, so the array must hold at least that many.
        /// </summary>
        public static void WriteCRCTable(uint[] crcTable)
        {
            // Writing out just for avoiding generating this array in C code and writing out - all done for debugging.
            System.IO.StreamWriter sw;
            sw = System.IO.File.CreateText("CRCTable.txt");

            for (uint i = 0; i <= 255; i++)
            {
                sw.Write(string.Format("0x{0:x4},", crcTable[i]));
                // Starts a new line after every eighth entry (i & 7 == 7) and puts two spaces
                // between entries otherwise.
                if ((i & 0x7) == 0x7)
                    sw.WriteLine();
                else
                    sw.Write("  ");

            }

            sw.Close();
        }
        /// <summary>
        /// The lookup CalculateCRC indexes by byte. Entry 1 is 0x1021, the value InitCRCTable
        /// produces for byte 1.
        /// </summary>
        static uint[] crc_table = {
                              0x0000,  0x1021,  0x2042,  0x3063,  0x4084,  0x50a5,  0x60c6,  0x70e7,
                              0x8108,  0x9129,  0xa14a,  0xb16b,  0xc18c,  0xd1ad,  0xe1ce,  0xf1ef,
                              0x1231,  0x0210,  0x3273,  0x2252,  0x52b5,  0x4294,  0x72f7,  0x62d6,
                              0x9339,  0x8318,  0xb37b,  0xa35a,  0xd3bd,  0xc39c,  0xf3ff,  0xe3de,
                              0x2462,  0x3443,  0x0420,  0x1401,  0x64e6,  0x74c7,  0x44a4,  0x5485,
                              0xa56a,  0xb54b,  0x8528,  0x9509,  0xe5ee,  0xf5cf,  0xc5ac,  0xd58d,
                              0x3653,  0x2672,  0x1611,  0x0630,  0x76d7,  0x66f6,  0x5695,  0x46b4,
                              0xb75b,  0xa77a,  0x9719,  0x8738,  0xf7df,  0xe7fe,  0xd79d,  0xc7bc,
                              0x48c4,  0x58e5,  0x6886,  0x78a7,  0x0840,  0x1861,  0x2802,  0x3823,
                              0xc9cc,  0xd9ed,  0xe98e,  0xf9af,  0x8948,  0x9969,  0xa90a,  0xb92b,
                              0x5af5,  0x4ad4,  0x7ab7,  0x6a96,  0x1a71,  0x0a50,  0x3a33,  0x2a12,
                              0xdbfd,  0xcbdc,  0xfbbf,  0xeb9e,  0x9b79,  0x8b58,  0xbb3b,  0xab1a,
                              0x6ca6,  0x7c87,  0x4ce4,  0x5cc5,  0x2c22,  0x3c03,  0x0c60,  0x1c41,
                              0xedae,  0xfd8f,  0xcdec,  0xddcd,  0xad2a,  0xbd0b,  0x8d68,  0x9d49,
                              0x7e97,  0x6eb6,  0x5ed5,  0x4ef4,  0x3e13,  0x2e32,  0x1e51,  0x0e70,
                              0xff9f,  0xefbe,  0xdfdd,  0xcffc,  0xbf1b,  0xaf3a,  0x9f59,  0x8f78,
                              0x9188,  0x81a9,  0xb1ca,  0xa1eb,  0xd10c,  0xc12d,  0xf14e,  0xe16f,
                              0x1080,  0x00a1,  0x30c2,  0x20e3,  0x5004,  0x4025,  0x7046,  0x6067,
                              0x83b9,  0x9398,  0xa3fb,  0xb3da,  0xc33d,  0xd31c,  0xe37f,  0xf35e,
                              0x02b1,  0x1290,  0x22f3,  0x32d2,  0x4235,  0x5214,  0x6277,  0x7256,
                              0xb5ea,  0xa5cb,  0x95a8,  0x8589,  0xf56e,  0xe54f,  0xd52c,  0xc50d,
                              0x34e2,  0x24c3,  0x14a0,  0x0481,  0x7466,  0x6447,  0x5424,  0x4405,
                              0xa7db,  0xb7fa,  0x8799,  0x97b8,  0xe75f,  0xf77e,  0xc71d,  0xd73c,
                              0x26d3,  0x36f2,  0x0691,  0x16b0,  0x6657,  0x7676,  0x4615,  0x5634,
                              0xd94c,  0xc96d,  0xf90e,  0xe92f,  0x99c8,  0x89e9,  0xb98a,  0xa9ab,
                              0x5844,  0x4865,  0x7806,  0x6827,  0x18c0,  0x08e1,  0x3882,  0x28a3,
                              0xcb7d,  0xdb5c,  0xeb3f,  0xfb1e,  0x8bf9,  0x9bd8,  0xabbb,  0xbb9a,
                              0x4a75,  0x5a54,  0x6a37,  0x7a16,  0x0af1,  0x1ad0,  0x2ab3,  0x3a92,
                              0xfd2e,  0xed0f,  0xdd6c,  0xcd4d,  0xbdaa,  0xad8b,  0x9de8,  0x8dc9,
                              0x7c26,  0x6c07,  0x5c64,  0x4c45,  0x3ca2,  0x2c83,  0x1ce0,  0x0cc1,
                              0xef1f,  0xff3e,  0xcf5d,  0xdf7c,  0xaf9b,  0xbfba,  0x8fd9,  0x9ff8,
                              0x6e17,  0x7e36,  0x4e55,  0x5e74,  0x2e93,  0x3eb2,  0x0ed1,  0x1ef0,
     };
    }
}
