/*
 * Defines the kinds of block that can appear in the raw data file and a set of range codes. Each
 * block kind is a separate bit, so [Flags] lets several kinds be combined into one mask and tested
 * with a bitwise AND.
 */
using System;

namespace Brimerel.Informatics.CDS.Core.Server.RawData
{
	[Flags]
	internal enum DSCOMM_FILE_BLOCK_TYPE
	{
		DS_COMM_FILE_BLOCK_HEADER       = 0x0001,
		DS_COMM_FILE_BLOCK_DATA         = 0x0002,
		DS_COMM_FILE_BLOCK_RELAY        = 0x0004,
		DS_COMM_FILE_BLOCK_TTL          = 0x0008,
		DS_COMM_FILE_BLOCK_BUTT         = 0x0010,
		DS_COMM_FILE_BLOCK_TRAILER      = 0x0020,
		DS_COMM_FILE_BLOCK_ABORT        = 0x0040,	
		DS_COMM_FILE_BLOCK_8BYTE_DATA   = 0x0080,	// for unused 8 byte array
		DS_COMM_FILE_BLOCK_SPECTRAL_HEADER		= 0x0100,	// for CDSCommFileSpectralHeader
		DS_COMM_FILE_BLOCK_SPECTRUM_DATA_INT	= 0x0200,	// for CDSCommFileSpectrumDataBlock
		DS_COMM_FILE_BLOCK_SPECTRUM_DATA_DOUBLE	= 0x0400,	// for CDSCommFileSpectrumDataBlock
		DS_COMM_FILE_BLOCK_INJECTION_INFO = 0x0800,	// for CDSCommFileInjectionInfo
		DS_COMM_FILE_BLOCK_CRC_TRAILER		= 0x1000,	// for ds spectrum raw file Trailer check.
		DS_COMM_FILE_BLOCK_VAR_DATA			= 0x2000,
		DS_COMM_FILE_BLOCK_VAR_8BYTE_DATA	= 0x4000,	// for unused 8 byte array

		/// <summary>
		/// Sets all sixteen low bits, so it matches every defined kind and also the bits that no
		/// member uses.
		/// </summary>
		DS_COMM_FILE_ALL_BLOCK_TYPES   = 0xFFFF,
        /// <summary>
        /// FIRST and LAST are aliases for the lowest and highest single-bit kinds, 0x0001 and
        /// 0x4000.
        /// </summary>
        DS_COMM_FILE_FIRST_BLOCK_TYPE = DS_COMM_FILE_BLOCK_HEADER,
        DS_COMM_FILE_LAST_BLOCK_TYPE = DS_COMM_FILE_BLOCK_VAR_8BYTE_DATA
    };

	internal enum DSCOMM_RANGE_TYPE
	{
		DS_COMM_RANGE_ONE  = 0x0001,
		DS_COMM_RANGE_TWO  = 0x0002,
		DS_COMM_RANGE_FIVE = 0x0004,
		DS_COMM_RANGE_TEN  = 0x0008
	};
}
