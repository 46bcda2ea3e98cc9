using System;
using System.Collections.Generic;
using System.IO;
using Brimerel.Informatics.CDS.Processing.DataSetManager;

namespace Brimerel.Informatics.CDS.Core.Server.RawData
{
	/// <summary>
	/// Reads and writes a spectral raw data file. The file is a run of blocks, each written
	/// little-endian as: block type (ushort, a DSCOMM_FILE_BLOCK_TYPE), payload length (int),
	/// payload, and the CRC-16 of the payload (ushort, see CRC). A spectral header payload holds
	/// XFactor, XMin, XMax, RTSpacing (doubles) and the start time (int); a spectrum payload holds
	/// RT, TIC, BPM, BPI, YMin, YMax, YFsdMin, YFsdMax (doubles), the point count (int) and the
	/// points (doubles). Blocks of other types are skipped on reading.
	/// </summary>
	internal class DS2KRawData : IDisposable
	{
		private Stream m_stream;
		private readonly object m_syncObject = new object();
		private readonly List<long> m_spectrumOffsets = new List<long>();
		private CDSCommFileSpectralHeader m_header;
		private bool m_crcIsValid = true;

		/// <summary>
		/// Opens an existing file for reading: finds its blocks and reads its header.
		/// </summary>
		public DS2KRawData(Stream stream) : this(stream, false)
		{
		}

		/// <summary>
		/// With create true, blocks are written to the stream from its current position;
		/// otherwise the stream is read from its start.
		/// </summary>
		public DS2KRawData(Stream stream, bool create)
		{
			m_stream = stream;
			if (!create)
			{
				ScanBlocks();
			}
		}

		/// <summary>
		/// The header read from the file or last written; an empty header where there is none.
		/// </summary>
		public CDSCommFileSpectralHeader SpectralHeader
		{
			get { return m_header ?? new CDSCommFileSpectralHeader(); }
		}

		public int SpectrumCount
		{
			get { return m_spectrumOffsets.Count; }
		}

		/// <summary>
		/// False once a block read in this session failed its CRC.
		/// </summary>
		public bool CRCIsValid
		{
			get { return m_crcIsValid; }
		}

		public object GetSyncObject()
		{
			return m_syncObject;
		}

		/// <summary>
		/// The spectrum at index (in file order), or null where there is none.
		/// </summary>
		public CDSCommFileSpectrumDataBlock GetSpectrumAtIndex(int index)
		{
			if (index < 0 || index >= m_spectrumOffsets.Count)
			{
				return null;
			}
			long end = m_stream.Position;
			m_stream.Position = m_spectrumOffsets[index];
			BinaryReader reader = ReadPayload();
			m_stream.Position = end;
			CDSCommFileSpectrumDataBlock block = new CDSCommFileSpectrumDataBlock();
			block.m_dRT = reader.ReadDouble();
			block.m_dTIC = reader.ReadDouble();
			block.m_dBPM = reader.ReadDouble();
			block.m_dBPI = reader.ReadDouble();
			block.m_dYMin = reader.ReadDouble();
			block.m_dYMax = reader.ReadDouble();
			block.m_dYFsdMin = reader.ReadDouble();
			block.m_dYFsdMAX = reader.ReadDouble();
			block.m_dwDataPointCount = reader.ReadInt32();
			block.m_dataPoints = new double[block.m_dwDataPointCount];
			for (int i = 0; i < block.m_dwDataPointCount; i++)
			{
				block.m_dataPoints[i] = reader.ReadDouble();
			}
			return block;
		}

		public void WriteBlock(CDSCommFileSpectralHeader header)
		{
			MemoryStream payload = new MemoryStream();
			BinaryWriter writer = new BinaryWriter(payload);
			writer.Write(header.m_dXFactor);
			writer.Write(header.m_dXMin);
			writer.Write(header.m_dXMax);
			writer.Write(header.m_dRTSpacing);
			writer.Write(header.m_dwStartTime);
			WriteBlock(DSCOMM_FILE_BLOCK_TYPE.DS_COMM_FILE_BLOCK_SPECTRAL_HEADER, payload.ToArray());
			m_header = header;
		}

		public void WriteBlock(CDSCommFileSpectrumDataBlock spectrum)
		{
			MemoryStream payload = new MemoryStream();
			BinaryWriter writer = new BinaryWriter(payload);
			writer.Write(spectrum.m_dRT);
			writer.Write(spectrum.m_dTIC);
			writer.Write(spectrum.m_dBPM);
			writer.Write(spectrum.m_dBPI);
			writer.Write(spectrum.m_dYMin);
			writer.Write(spectrum.m_dYMax);
			writer.Write(spectrum.m_dYFsdMin);
			writer.Write(spectrum.m_dYFsdMAX);
			writer.Write(spectrum.m_dwDataPointCount);
			for (int i = 0; i < spectrum.m_dwDataPointCount; i++)
			{
				writer.Write(spectrum.m_dataPoints[i]);
			}
			m_spectrumOffsets.Add(m_stream.Position);
			WriteBlock(DSCOMM_FILE_BLOCK_TYPE.DS_COMM_FILE_BLOCK_SPECTRUM_DATA_DOUBLE, payload.ToArray());
		}

		/// <summary>
		/// Flushes and closes the file.
		/// </summary>
		public void Close()
		{
			if (m_stream != null)
			{
				m_stream.Flush();
				m_stream.Close();
				m_stream = null;
			}
		}

		/// <summary>
		/// Lets go of the stream without closing it; the stream's owner closes it.
		/// </summary>
		public void Dispose()
		{
			m_stream = null;
		}

		private void WriteBlock(DSCOMM_FILE_BLOCK_TYPE type, byte[] payload)
		{
			BinaryWriter writer = new BinaryWriter(m_stream);
			writer.Write((ushort)type);
			writer.Write(payload.Length);
			writer.Write(payload);
			writer.Write((ushort)Crc(payload));
			writer.Flush();
		}

		private void ScanBlocks()
		{
			m_stream.Position = 0;
			BinaryReader reader = new BinaryReader(m_stream);
			while (m_stream.Position < m_stream.Length)
			{
				long offset = m_stream.Position;
				DSCOMM_FILE_BLOCK_TYPE type = (DSCOMM_FILE_BLOCK_TYPE)reader.ReadUInt16();
				int length = reader.ReadInt32();
				m_stream.Position += length + 2;
				if (type == DSCOMM_FILE_BLOCK_TYPE.DS_COMM_FILE_BLOCK_SPECTRUM_DATA_DOUBLE)
				{
					m_spectrumOffsets.Add(offset);
				}
				else if (type == DSCOMM_FILE_BLOCK_TYPE.DS_COMM_FILE_BLOCK_SPECTRAL_HEADER)
				{
					long end = m_stream.Position;
					m_stream.Position = offset;
					BinaryReader header = ReadPayload();
					m_stream.Position = end;
					m_header = new CDSCommFileSpectralHeader();
					m_header.m_dXFactor = header.ReadDouble();
					m_header.m_dXMin = header.ReadDouble();
					m_header.m_dXMax = header.ReadDouble();
					m_header.m_dRTSpacing = header.ReadDouble();
					m_header.m_dwStartTime = header.ReadInt32();
				}
			}
		}

		/// <summary>
		/// Reads the block at the stream's position and checks its CRC; a mismatch clears
		/// CRCIsValid.
		/// </summary>
		private BinaryReader ReadPayload()
		{
			BinaryReader reader = new BinaryReader(m_stream);
			reader.ReadUInt16();
			byte[] payload = reader.ReadBytes(reader.ReadInt32());
			if (reader.ReadUInt16() != Crc(payload))
			{
				m_crcIsValid = false;
			}
			return new BinaryReader(new MemoryStream(payload));
		}

		private static uint Crc(byte[] payload)
		{
			uint crc = 0;
			return CRC.CalculateCRC(ref crc, new string(Array.ConvertAll(payload, b => (char)b)));
		}
	}
}
