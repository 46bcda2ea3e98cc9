namespace Mivotor.ELS2100Driver
{
  using System;
  using System.IO.Ports;
  using System.Text;

  internal class ELSCommunication
  {

    #region Private Members
    private const int  m_DefaultMethodIdentifier = 0;
    private const string m_sDefaultMethodIdentifier = "00"; // many uses, therefore cached, and not multiplied
    /// <summary>
    /// The receive buffers are shared. Each decoder reads whatever the latest receive left, so a
    /// decode must directly follow its own command on this instance. The body size,
    /// Rcv_BL_Extended, is the largest body accepted.
    /// </summary>
    private char[] m_ReceiveHeader = new char[ELS_HeaderLength];
    private char[] m_ReceiveBody = new char[Rcv_BL_Extended];
    private string m_ComPortName = "Com1";

    #endregion Private Members

    #region Private Constants

    // command headers
    private const string Cmd_H_SetOperationalMode = "010000";
    private const string Cmd_H_SetEvaporatorTemperature = "010100";
    private const string Cmd_H_SetNebulizerTemperature = "010200";
    private const string Cmd_H_SetGasFlowRate = "010300";
    private const string Cmd_H_Autozero = "010400";
    private const string Cmd_H_GetStatus = "010500";
    private const string Cmd_H_GetEvaporatorProgrammedTemperature = "010600";
    private const string Cmd_H_GetNebulizerProgrammedTemperature = "010700";
    private const string Cmd_H_GetProgrammedFlowRate = "010800";
    private const string Cmd_H_GetActualEvaporatorTemperature = "010900";
    private const string Cmd_H_GetActualNebulizerTemperature = "010A00";
    private const string Cmd_H_GetActualFlowRate = "010B00";
    private const string Cmd_H_GetAnalogVoltage = "010C00";
    private const string Cmd_H_SetLightSourceIntensity = "010D00";
    private const string Cmd_H_GetLightSourceIntensity = "010E00";
    private const string Cmd_H_SetActiveMethod = "010F00";
    private const string Cmd_H_GetActiveMethod = "011000";
    private const string Cmd_H_LockKeypad = "011100";
    private const string Cmd_H_ClearError = "011200";
    private const string Cmd_H_GetErrorCode = "011400";
    private const string Cmd_H_GetFirmwareVersion = "011500";
    private const string Cmd_H_SetPMTGain = "011600";
    private const string Cmd_H_GetPMTGain = "011700";
    private const string Cmd_H_SetSmoothWidth = "011800";
    private const string Cmd_H_GetSmoothWidth = "011900";
    private const string Cmd_H_SetDeviceIdentifier = "011A00";
    private const string Cmd_H_GetDeviceIdentifier = "011B00";
    private const string Cmd_H_GetBufferedData = "018000";
    private const string Cmd_H_RepeatBufferedData = "018100";
    private const string Cmd_H_ResetBuffer = "018200";

    // command bodies
    private const string Cmd_BS_SetOperationalMode = "000000";
    private const string Cmd_BS_SetEvaporatorTemperature = "000000";
    private const string Cmd_BS_SetNebulizerTemperature = "000000";
    private const string Cmd_BS_SetGasFlowRate = "";
    private const string Cmd_B_Autozero = "00000000";
    private const string Cmd_B_GetStatus = "";
    private const string Cmd_B_GetEvaporatorProgrammedTemperature = "";
    private const string Cmd_B_GetNebulizerProgrammedTemperature = "";
    private const string Cmd_B_GetProgrammedFlowRate = "";
    private const string Cmd_B_GetActualEvaporatorTemperature = "";
    private const string Cmd_B_GetActualNebulizerTemperature = "";
    private const string Cmd_B_GetActualFlowRate = "";
    private const string Cmd_B_GetAnalogVoltage = "";
    private const string Cmd_BS_SetLightSourceIntensity = "000000";
    private const string Cmd_B_GetLightSourceIntensity = "";
    private const string Cmd_BS_SetActiveMethod = "000000";
    private const string Cmd_B_GetActiveMethod = "";
    private const string Cmd_BS_LockKeypad = "000000";
    private const string Cmd_B_ClearError = "00000000";
    private const string Cmd_B_GetErrorCode = "";
    private const string Cmd_B_GetFirmwareVersion = "";
    private const string Cmd_BS_SetPMTGain = "";
    private const string Cmd_B_GetPMTGain = "";
    private const string Cmd_BS_SetSmoothWidth = "000000";
    private const string Cmd_B_GetSmoothWidth = "";
    private const string Cmd_BS_SetDeviceIdentifier = "000000";
    private const string Cmd_B_GetDeviceIdentifier = "";
    private const string Cmd_B_GetBufferedData = "";
    private const string Cmd_B_RepeatBufferedData = "";
    private const string Cmd_B_ResetBuffer = "";

    // control characters
    private const byte STX = 2;
    private const byte ETX = 3;
    private const char cSTX = '\u0002';
    private const char cETX = '\u0003';
    private const char cACK = '\u0006';
    /// <summary>
    /// In ReceiveDatagramHeader, cNACK leads to Err_UnrecognizedCommand and cNACK0 to
    /// Err_CommandCannotBePerformed.
    /// </summary>
    private const char cNACK = '\u0015';
    private const char cNACK0 = '\u0018';

    // status bits
    private const int ModeBit = 1;
    private const int ErrorBit = 2;
    private const int ReadyBit = 4;
    private const int AutozeroBit = 8;
    private const int CooledEvaporatorBit = 16;

    // timing and datagram lengths
    private const int TransmittionJitter = 120;
    /// <summary>
    /// The header is STX plus six characters. TransmittionJitter and ELS_CommandAcknowledgeTime are
    /// in milliseconds.
    /// </summary>
    private const int ELS_HeaderLength = 7;
    private const int ELS_CommandAcknowledgeTime = 80;
    private const int ELS_MaxSendDatagramLength = 36;
    private const int ELS_MaxSendBodyLength = 29;
    /// <summary>
    /// A normal reply body is eight hex data characters, two checksum characters and a trailing
    /// byte.
    /// </summary>
    private const int Rcv_BL_Normal = 11;
    private const int Rcv_BL_Extended = 29;

    #endregion Private Constants

    #region Constructors

    /// <summary>
    /// Constructor
    /// </summary>
    public ELSCommunication(string port)
    {
      this.ComPortName = port;
      // TransmittionTime assumes exactly this 19200 baud 8N1 setting. The port is not opened here;
      // Connect does that.
      this.ComPort = new SerialPort(this.ComPortName, 19200, System.IO.Ports.Parity.None, 8, System.IO.Ports.StopBits.One);
    }

    #endregion Constructors

    #region Public Constants and Properties

    public const int MaxSamplesInBuffer = 8;

    public int DefaultMethodIdentifier
    {
      get { return m_DefaultMethodIdentifier; }
    }


    #endregion Public Constants and Properties

    /// <summary>
    /// Reset at the start of each command and filled with details on failure; the text often starts
    /// with ", " or ": " so it can be appended.
    /// </summary>
    internal string DebugMessage { get; private set; }

    string ComPortName
    {
      get { return m_ComPortName; }
      set { m_ComPortName = value; }
    }

    SerialPort m_ComPort;

    SerialPort ComPort
    {
      get { return m_ComPort; }
      set { m_ComPort = value; }
    }

    #region private string/binary value processing

    /// <summary>
    /// Converts the integer into two hexadecimal ascii chaars, which make up a byte in ELS Serial Interface.
    /// </summary>
    /// <param name="Value">0...255</param>
    /// <returns>Hex ascii as string</returns>
    private string Make_b0b0(int Value)
    {
      // X2 sets a minimum width only. Values 0..255 give exactly two characters, but 256 gives
      // "100" and -1 gives "FFFFFFFF", which lengthens the frame. Callers must stay within 0..255.
      return string.Format("{0:X2}", Value);
    }

    /// <summary>
    /// Converts IEEE floating Point number into four hexadecimal ascii chars, which make up four byte in ELS Serial Interface in lowendian logical order.
    /// </summary>
    /// <param name="Value"></param>
    /// <returns>Hex ascii as string</returns>
    private string Make_b3b3b2b2b1b1b0b0(double Value)
    {
      // BitConverter yields host byte order, least significant first on little-endian machines.
      // Walking the array backwards sends the most significant byte first. The value is narrowed
      // to single precision; 1.0 becomes "3F800000".
      byte[] Array = BitConverter.GetBytes((float)Value);

      string sString = "";

      for (int a = Array.Length - 1; a >= 0; a--)
      {
        string hexASCII = string.Format("{0:X2}", Array[a]);
        sString += hexASCII;
      }
      return sString;
    }

    /// <summary>
    /// Converts four hexadecimal ascii chars, which make up four byte in ELS Serial Interface in lowendian logical order
    /// into IEEE floating Point internal number.
    /// </summary>
    /// <returns>Value</returns>
    private double Decode_b3b3b2b2b1b1b0b0()
    {
      // The eight characters in body[0..7] arrive most significant byte first and are rebuilt in
      // little-endian order for BitConverter, mirroring Make_b3b3b2b2b1b1b0b0. "3F800000" decodes
      // to 1.0.
      byte b0 = MakeByteFromNibbles(m_ReceiveBody[6], m_ReceiveBody[7]);
      byte b1 = MakeByteFromNibbles(m_ReceiveBody[4], m_ReceiveBody[5]);
      byte b2 = MakeByteFromNibbles(m_ReceiveBody[2], m_ReceiveBody[3]);
      byte b3 = MakeByteFromNibbles(m_ReceiveBody[0], m_ReceiveBody[1]);
      return BitConverter.ToSingle(new byte[] { b0, b1, b2, b3 }, 0);
    }

    /// <summary>
    /// Converts four hexadecimal ascii chars, which make up two bytes in ELS Serial Interface in lowendian logical order,
    /// into internal numbers.
    /// </summary>
    private void Decode_b1b1b0b0(ref int b1, ref int b0)
    {
      // Values are right-aligned in the eight-character data field: b0 is always the last two
      // characters and b1 the two before them.
      b1 = MakeByteFromNibbles(m_ReceiveBody[4], m_ReceiveBody[5]);
      b0 = MakeByteFromNibbles(m_ReceiveBody[6], m_ReceiveBody[7]);
    }

    /// <summary>
    /// Converts six hexadecimal ascii chars, which make up three bytes in ELS Serial Interface in lowendian logical order,
    /// into internal numbers.
    /// </summary>
    private void Decode_b2b2b1b1b0b0(ref int b2, ref int b1, ref int b0)
    {
      b2 = MakeByteFromNibbles(m_ReceiveBody[2], m_ReceiveBody[3]);
      b1 = MakeByteFromNibbles(m_ReceiveBody[4], m_ReceiveBody[5]);
      b0 = MakeByteFromNibbles(m_ReceiveBody[6], m_ReceiveBody[7]);
    }

    /// <summary>
    /// Converts two hexadecimal ascii chars, which make up one byte in ELS Serial Interface in lowendian logical order,
    /// into internal numbers.
    /// </summary>
    private int Decode_b0b0()
    {
      // Only the last data byte is read; the six characters before it are not looked at.
      return MakeByteFromNibbles(m_ReceiveBody[6], m_ReceiveBody[7]);
    }

    /// <summary>
    /// Converts two hexadecimal ascii chars into a real byte.
    /// </summary>
    /// <returns>byte</returns>
    private byte MakeByteFromNibbles(char HexAsciiHigh, char HexAsciiLow)
    {
      return (byte)((MakeByteFromChar(HexAsciiHigh) << 4) + MakeByteFromChar(HexAsciiLow));
    }

    /// <summary>
    /// Converts one hexadecimal ascii char into a nibble (4bit).
    /// </summary>
    /// <returns>byte</returns>
    private byte MakeByteFromChar(char HexAscii)
    {
      if (HexAscii >= '0' && HexAscii <= '9')
        return (byte)(HexAscii - '0');
      if (HexAscii >= 'A' && HexAscii <= 'F')
        return (byte)(HexAscii - 'A' + 10);
      if (HexAscii >= 'a' && HexAscii <= 'f')
        return (byte)(HexAscii - 'a' + 10);
      // Any character that is not a hex digit decodes as 0 without error, so a corrupted digit
      // gives a wrong value unless the checksum catches it.
      return 0;
    }
    #endregion private string processing

    #region private RS232 transmission

    /// <summary>
    /// Calculates transmission time on runtime at selected baudrate and asssuming 8N1 mode.
    /// </summary>
    private int TransmittionTime(int bytesToTransmit)
    {
	    // At 19200 baud with 8N1, each byte is 10 bits, which gives 1920 bytes per second. The
	    // result is milliseconds, rounded to nearest: 36 bytes take 18.75, rounded to 19 ms; 6
	    // bytes take 3.125, rounded to 3 ms. The divisor must change with the baud rate set in the
	    // constructor.
	    return (int) (bytesToTransmit*1000.0/1920 + 0.5);	// at 19200, assumed 8N1
	  }//TransmittionTime

    /// <summary>
    /// Creates an ELS command with ELS header and appends checksum.
    /// </summary>
    /// <param name="Array">command string</param>
    /// <returns>MakeCommandString</returns>
    private byte[] MakeCommandString(string Array)
    {
      // The frame is STX, the payload characters, two hex checksum characters and ETX, so a
      // six-character payload becomes 10 bytes.
      byte[] ByteArray = new byte[Array.Length + 1 + 2 + 1];

      ByteArray[0] = STX;

      int ByteArrayIndex = 0;
      ushort Checksum = 0;

      // Each char is narrowed to its low byte, so payloads must be ASCII. The checksum covers only
      // the payload, not STX or ETX.
      foreach (byte Char in Array)
      {
        ByteArrayIndex++;
        ByteArray[ByteArrayIndex] = Char;
        Checksum += Char;
      }

      // The 16-bit sum is folded by adding its high byte to its low byte. For "010500": 4 x 0x30 +
      // 0x31 + 0x35 = 0x126, folded 0x26 + 0x01 = 0x27, sent as "27". A carry out of the fold is
      // dropped by the byte cast, e.g. 0x1FF becomes 0x100 and then 0x00. ReceiveDatagramBody must
      // fold the same way.
      Checksum = (byte)(((Checksum & 0xFF)) + ((Checksum & 0xFF00) >> 8));

      ByteArrayIndex++;
      string HexAscii = string.Format("{0:X2}", Checksum);
      ByteArray[ByteArrayIndex++] = (byte)HexAscii[0];
      ByteArray[ByteArrayIndex++] = (byte)HexAscii[1];

      ByteArray[ByteArrayIndex] = ETX;

      return ByteArray;
    }//MakeCommandString

    /// <summary>
    /// cleans serial receive port for unexpected data.
    /// </summary>
    /// <param name="Error">error code</param>
    /// <returns>operation succeeded</returns>
    private bool CheckInBuffer(ref ComError Error)
    {
      int startTicks, bytesReceived;
      // With nothing pending this returns at once and leaves Error untouched.
      if (ComPort.BytesToRead == 0)
        return true;

      startTicks = Environment.TickCount;
      bytesReceived = 0;
      // it appears that under old GPRS network, data may be received for a long time!
      do // this loop gets executed only as long TransmittionJitter
      {
        // Input is discarded every 10 ms until a poll finds the line quiet. If bytes are still
        // arriving after about TransmittionJitter (120 ms), this gives up, so a stale reply is
        // never read as the answer to the next command.
        ComPort.DiscardInBuffer();
        System.Threading.Thread.Sleep(10);
        if (ComPort.BytesToRead == 0)
          return true; // sometimes it is very empty...
        bytesReceived += ComPort.BytesToRead; // for diagnostics
      }// Let's be very patient here due to unreliable GPRS...
      while ((Environment.TickCount - startTicks < TransmittionJitter))
        ;
      Error = ComError.Err_PortReceivesUnexpectedData;
      DebugMessage = string.Format(", wait time {0}, received {1}", (Environment.TickCount - startTicks), bytesReceived);
      return false;
    }//CheckInBuffer

    /// <summary>
    /// cleans serial port in and outgoing buffers.
    /// It checks if transmission has succeeded.
    /// </summary>
    /// <param name="Error">error code</param>
    /// <returns>operation succeeded</returns>
    private bool CheckComBuffers(ref ComError Error)
    {
      // Bytes still queued mean an earlier write has not fully left the port.
      int TotalByteCount = ComPort.BytesToWrite;
      if (TotalByteCount != 0)
      {
        // This waits for the queued bytes plus jitter: 10 bytes take 5 + 120 = 125 ms. An
        // unchanged count afterwards means nothing went out; a smaller count means the line is too
        // slow. Either way, the rest is discarded.
        System.Threading.Thread.Sleep(TransmittionTime(TotalByteCount) + TransmittionJitter);  // wait for transmission to complete
        int RemainingByteCount = ComPort.BytesToWrite;
        if (RemainingByteCount != 0)
        {
          if (RemainingByteCount == TotalByteCount)
            Error = ComError.Err_PortTransmittionFailed;
          else
            Error = ComError.Err_PortTransmittionTransmittionTooSlow;
          ComPort.DiscardOutBuffer(); // shall not be too long at 19200 baud
          return false;
        }
        // Bytes that just went out may still draw a reply. Waiting for the longest datagram plus
        // the acknowledge time (19 + 80 + 120 = 219 ms) lets that reply arrive, so CheckInBuffer
        // flushes it.
        System.Threading.Thread.Sleep(TransmittionTime(ELS_MaxSendDatagramLength) + ELS_CommandAcknowledgeTime + TransmittionJitter);  // wait for command response
      }

      return CheckInBuffer(ref Error);
    }//CheckComBuffers

    /// <summary>
    /// Reads datagram known as command.
    /// </summary>
    /// <param name="Error">error code</param>
    /// <param name="ReceiveHeaderLength">number of header bytes received</param>
    /// <returns>operation succeeded</returns>
    private bool ReceiveDatagramHeader(ref ComError Error, out int ReceiveHeaderLength)
    {
      // Every deadline in this method counts from this point, not from STX arrival. Time spent
      // waiting for STX therefore shortens the window left for the rest of the header.
      int startTicks = System.Environment.TickCount;

      for (int i = 0; i < ELS_HeaderLength; i++)
        m_ReceiveHeader[i] = '\0';
      ReceiveHeaderLength = 0;

      
      int garbageBytes = 0;
      // wait for STX at least 100ms, may be more if garbage arrives after STX (otherwise we get err8 though almost right).
      do
      {
        // experiment for error 8 (right message but error) pole rate is 1ms; 
        // no difference using sleep 0 (CPU must be fast enough)
        System.Threading.Thread.Sleep(1); // this failure is also observed at high workstation performance 

        if (ComPort.BytesToRead != 0)
        {
          m_ReceiveHeader[0] = (char)ComPort.ReadByte();
          switch (m_ReceiveHeader[0])
          {
          // A single-byte reply completes the exchange. ACK succeeds; the two negative bytes fail,
          // each with its own error code.
          case cACK:
            ReceiveHeaderLength = 1;
            return true;
          case cNACK:
            ReceiveHeaderLength = 1;
            Error = ComError.Err_UnrecognizedCommand;
            return false;
          case cNACK0:
            ReceiveHeaderLength = 1;
            Error = ComError.Err_CommandCannotBePerformed;
            return false;
          case cSTX:
            ReceiveHeaderLength = 1;
            // In a do-while, continue jumps to the condition, which now fails because the length
            // is 1. The loop ends with STX kept as the first header byte.
            continue; // found STX, waiting for ETX for unclear time until timeout, then: fail.
          // A byte that is none of the expected lead bytes is dropped, and the wait for STX goes
          // on, up to 200 ms in total.
          default:
            ReceiveHeaderLength = 0;
            garbageBytes++;
            break;
          }
        }
        // while no STX, but garbage or nothing is in buffer, continue
      } while ((Environment.TickCount - startTicks < 200) && ReceiveHeaderLength == 0);

      if (ReceiveHeaderLength == 0) // no STX, no ACK/NAK...
      {
        DebugMessage = garbageBytes > 0 ? string.Format(", Bytes skipped: {0}", garbageBytes): string.Format(", Wait time: {0}", (Environment.TickCount - startTicks));
        Error = ComError.Err_TimeoutWhileWaitingForCommandResponse;
        return false;
      }
      else  // ACK/NAK or STX with or without garbage
      {
        // After STX, six more header characters are needed.
        int bytesRequested = ReceiveHeaderLength == 1 ? ELS_HeaderLength - ReceiveHeaderLength : ELS_HeaderLength;
        // the STX + garbage case... or normal case
        int receivedBytesInBuffer = ComPort.BytesToRead;
        // ETX arrived before ELS_HeaderLength, but maybe current other TX is active
        while ((Environment.TickCount - startTicks < ELS_CommandAcknowledgeTime + TransmittionTime(bytesRequested) + TransmittionJitter) && receivedBytesInBuffer < bytesRequested)
        {
          System.Threading.Thread.Sleep(1 + TransmittionTime(ELS_HeaderLength - receivedBytesInBuffer));
          receivedBytesInBuffer = ComPort.BytesToRead;
        }// command execution time and timeout
        if (receivedBytesInBuffer < bytesRequested)  // or waited for, but did not get
        {
          DebugMessage = string.Format("Bytes expected {0}, available {1}, wait time {2}", bytesRequested, receivedBytesInBuffer, (Environment.TickCount - startTicks));
          Error = ComError.Err_HeaderCouldNotBeReceived;
          return false;
        }//didn't receive in time
        // This reads header[1..6]; any bytes after them stay in the port for ReceiveDatagramBody.
        while (ReceiveHeaderLength < ELS_HeaderLength)
        {
          m_ReceiveHeader[ReceiveHeaderLength++] = (char)ComPort.ReadByte();
        }
      }
      return true;
    }

    /// <summary>
    /// Send command and verifies reception of datagram header.
    /// </summary>
    /// <param name="Array">command string</param>
    /// <param name="Error">error code</param>
    /// <returns>operation succeeded</returns>
    private bool SendCommand(string Array, ref ComError Error, out int ReceiveHeaderLength)
    {
      // Error and DebugMessage are reset, so a success reports Err_NoError whatever the caller
      // passed in.
      Error = ComError.Err_NoError;
      ReceiveHeaderLength = 0;
      DebugMessage = string.Empty;

      // Only these port-related exceptions are turned into error codes; any other exception
      // reaches the caller.
      try
      {
        // Stale input and unsent output are dealt with first, so the header read below cannot pick
        // up a reply to an earlier command.
        if (!CheckComBuffers(ref Error))
          return false;

        byte[] ByteArray = MakeCommandString(Array);

        ComPort.Write(ByteArray, 0, ByteArray.Length);

        // Polling for the reply starts only once the frame should have left the port.
        System.Threading.Thread.Sleep(TransmittionTime(ByteArray.Length));

        if (!ReceiveDatagramHeader(ref Error, out ReceiveHeaderLength)) // should take ELS_CommandAcknowledgeTime + ELS_MaxReceiveLength + ELS_OverallTime
        {
          // now we wait up to ELS_CommandAcknowledgeTime for STX, until we see whether the instrument
          // is considered to be busy (reported to UI, CommunicationError and resolved with Autodetect!).
          if (Error == ComError.Err_TimeoutWhileWaitingForCommandResponse)
          {
            // After a timeout, a status request is sent and its reply is left unread for the next
            // command's input flush. The original failure is still returned.
            ByteArray = MakeCommandString(Cmd_H_GetStatus);
            ComPort.Write(ByteArray, 0, ByteArray.Length);
            System.Threading.Thread.Sleep(TransmittionTime(ByteArray.Length) + ELS_CommandAcknowledgeTime + TransmittionJitter);
          }
          return false;
        }
      }
      catch (InvalidOperationException ie) { DebugMessage = string.Format(": {0}", ie); Error = ComError.Err_PortException;  return false; }
      catch (System.IO.IOException iie) { DebugMessage = string.Format(": {0}", iie); Error = ComError.Err_PortException; return false; }
      catch (UnauthorizedAccessException ue) { DebugMessage = string.Format(": {0}", ue); Error = ComError.Err_PortException; return false; }
      catch (TimeoutException te) { DebugMessage = string.Format(": {0}", te); Error = ComError.Err_TimeoutWhileWaitingForCommandResponse; return false; }

      return true;
    }//SendCommand

    /// <summary>
    /// Verifies reception of datagram header.
    /// </summary>
    /// <param name="sCommand">command string for comparison with received headers</param>
    /// <param name="HeaderLength">expected header length - maybe received more, but cannot be too short</param>
    /// <param name="Error">error code</param>
    /// <returns>operation succeeded</returns>
    private bool VerifyHeader(string sCommand, int HeaderLength, ref ComError Error)
    {
      // A lone ACK or negative reply arrives here with length 1 and fails as a length mismatch.
      if (HeaderLength != ELS_HeaderLength)
      {
        DebugMessage = string.Format("Bytes expected {0}, received {1}", ELS_HeaderLength, HeaderLength);
        Error = ComError.Err_IncorrectHeaderLength;
        return false;

      }

      string sRecv = new string(m_ReceiveHeader);
      // This is an exact comparison, so all six header characters must equal the command header
      // that was sent.
      string sExpected = cSTX + sCommand; // new header = STX + sCommandHeader + ReceiveBodyLength(2byte, n/a for H) + two index bytes (n/a for H)
      if (sExpected != sRecv)
      {
        DebugMessage = string.Format("Command expected {0}, received {1}", sExpected, sRecv);
        Error = ComError.Err_HeaderMismatch;
        return false;
      }
      return true;

    }//VerifyHeader

    /// <summary>
    /// Verifies ACK or not
    /// </summary>
    /// <param name="Error">error code</param>
    /// <param name="HeaderLength">how much we received, expect 1</param>
    /// <returns>operation succeeded</returns>
    private bool VerifyAck(ref ComError Error, int HeaderLength)
    {
      // Only a lone ACK passes; a full datagram in reply counts as failure.
      if (HeaderLength != 1 || m_ReceiveHeader[0] != cACK)
      {
        DebugMessage = "No ACK received";
        return false;
      }
      return true;//
    }//VerifyAck
    /// <summary>
    /// Reads datagram known as response.
    /// We expect the header to have been received or we even not know where it it is yet.
    /// We don't really know how much can be in the buffer yet,
    /// hence, we cannot not calculate any time out based on it's length.
    /// Instead, we assume we were waiting sufficiently long.
    /// </summary>
    /// <param name="Error">error code</param>
    /// <returns>operation succeeded</returns>
    private bool ReceiveDatagramBody(ref ComError Error, int ExpectedBodyLength)
    {
      // The body deadline is counted from here; for 11 bytes it is 6 + 120 = 126 ms.
      int startTicks = Environment.TickCount;
      ushort Checksum;
      string sChecksum;

      // Only the expected length is cleared; characters beyond it keep earlier content and are not
      // read.
      for (int a = 0; a < ExpectedBodyLength; a++)
        m_ReceiveBody[a] = '\0';

      try
      {
        // It seems that sometimes the BytesToRead remains 0 even though the response
        // has been received some time ago!
        int receivedBytesInBuffer = ComPort.BytesToRead;
        while ((Environment.TickCount - startTicks < TransmittionTime(ExpectedBodyLength) + TransmittionJitter) && receivedBytesInBuffer < ExpectedBodyLength)
        {
          System.Threading.Thread.Sleep(1 + TransmittionTime(ExpectedBodyLength - receivedBytesInBuffer));
          receivedBytesInBuffer = ComPort.BytesToRead;
        }
        if (receivedBytesInBuffer < ExpectedBodyLength)  // or waited for, but did not get
        {
          DebugMessage = string.Format("Bytes expected {0}, available {1}, wait time {2}", ExpectedBodyLength, receivedBytesInBuffer, (Environment.TickCount - startTicks));
          Error = ComError.Err_BodyCouldNotBeReceived;
          return false;
        }//didn't receive in time
        for (int a = 0; a < ExpectedBodyLength; a++)
        {
          m_ReceiveBody[a] = (char)ComPort.ReadByte();
        }
      }
      catch (InvalidOperationException ie)
      { DebugMessage = string.Format(": {0}", ie); Error = ComError.Err_PortException; return false; }
      catch (System.IO.IOException iie)
      { DebugMessage = string.Format(": {0}", iie); Error = ComError.Err_PortException; return false; }
      catch (UnauthorizedAccessException ue)
      { DebugMessage = string.Format(": {0}", ue); Error = ComError.Err_PortException; return false; }
      catch (TimeoutException te)
      { DebugMessage = string.Format(": {0}", te); Error = ComError.Err_TimeoutWhileWaitingForCommandResponse; return false; }

      Checksum = 0;
      // The checksum covers everything after STX: the six header characters and the body up to the
      // two checksum characters and the final byte. The fold matches MakeCommandString.
      for (int a = 1; a < ELS_HeaderLength; a++)
      {
        Checksum += (byte)m_ReceiveHeader[a];
      }
      for (int a = 0; a < ExpectedBodyLength - 3; a++)
      {
        Checksum += (byte)m_ReceiveBody[a];
      }

      Checksum = (byte)(((Checksum & 0xFF)) + ((Checksum & 0xFF00) >> 8));
      sChecksum = string.Format("{0:X2}", Checksum);
      // The checksum is compared as uppercase hex characters, so lowercase digits from the device
      // count as a mismatch.
      if ((byte)m_ReceiveBody[ExpectedBodyLength - 3] != (byte)sChecksum[0] || (byte)m_ReceiveBody[ExpectedBodyLength - 2] != (byte)sChecksum[1])
      {
        DebugMessage = string.Format("Checksum expected {0}, received {2}{1}", sChecksum, m_ReceiveBody[ExpectedBodyLength - 3], m_ReceiveBody[ExpectedBodyLength - 2]);
        Error = ComError.Err_CheckSumMismatch;
        return false;
      }
      return true;
    }//ReceiveDatagramBody


    #endregion private RS232 transmission

    #region Wrappers for RS232 for calls with different results but same amoung of processing

    private bool Execute_Expect_ACK(string sCommand, ref ComError Error)
    {
      int HeaderLength = 0;
      if (!SendCommand(sCommand, ref Error, out HeaderLength))
        return false;
      if (!VerifyAck(ref Error, HeaderLength))
        return false;
      return true;
    }//Execute__Expect_ACK

    /// <summary>
    /// Every message reply is read as a normal 11-byte body; only buffered data takes its length
    /// from the header.
    /// </summary>
    private bool Execute_Expect_Message(string sCommand, string sCommandHeader, ref ComError Error)
    {
      int ReceiveHeaderLength = 0;
      if (!SendCommand(sCommand, ref Error, out ReceiveHeaderLength))
        return false;
      if (!VerifyHeader(sCommandHeader, ReceiveHeaderLength, ref Error))
        return false;
      if (!ReceiveDatagramBody(ref Error, Rcv_BL_Normal))
        return false;
      return true;

    }//Execute_Expect_Message

    #endregion Wrappers for RS232

    #region public calls to RS232

    /// <summary>
    /// Opens the Com Port.
    /// </summary>
    /// <returns></returns>
    public bool Connect()
    {
      DebugMessage = string.Empty;
      try
      {
        // Opening is skipped when the port is already open, so Connect can be called again.
        if (!this.ComPort.IsOpen)
          this.ComPort.Open();
        // Output is dropped, 160 ms is allowed for anything still in flight, and then input is
        // dropped, so the first command starts on a quiet line. Any exception returns false with
        // its text in DebugMessage.
        this.ComPort.DiscardOutBuffer();
        System.Threading.Thread.Sleep(160);
        this.ComPort.DiscardInBuffer();
      }
      catch (Exception ex)
      {
        DebugMessage = string.Format(", {0}", ex);
        return false;
      }
      return true;
    }//Connect

    /// <summary>
    /// Closes the Com Port.
    /// </summary>
    /// <returns></returns>
    public bool Disconnect()
    {
      DebugMessage = string.Empty;
      try
      {
        if (this.ComPort.IsOpen)
          this.ComPort.Close();
      }
      catch (Exception ex)
      {
        DebugMessage = string.Format(", {0}", ex);
        return false;
      }
      return true;
    }//Disconnect

    /// <summary>
    /// Switching operational mode between standby and ready mode.
    /// </summary>
    /// <param name="Error">error code</param>
    /// <param name="bSwitchToStandby">switching</param>
    /// <returns>operation succeeded</returns>
    public bool SetOperationalMode(ref ComError Error, bool bSwitchToStandby)
    {
      // Standby sends 0 and Ready sends 1, matching status Bit0. Six zeros plus two hex characters
      // fill the eight-character field whose last byte Decode_b0b0 reads back.
      string sCommand = Cmd_H_SetOperationalMode + "000000" + Make_b0b0(bSwitchToStandby ? 0 : 1);
      return Execute_Expect_ACK(sCommand, ref Error);

    }//SetOperationalMode

    /// <summary>
    /// Set the gain of PMT.
    /// </summary>
    /// <param name="Error">error code</param>
    /// <param name="Gain">programmed value of PMT gain 0 through 100</param>
    /// <returns>operation succeeded</returns>
    public bool SetPMTGain(ref ComError Error, double Gain)
    {
      // The float fills all eight characters, so no zero prefix is sent.
      string sCommand = Cmd_H_SetPMTGain + Make_b3b3b2b2b1b1b0b0(Gain);
      return Execute_Expect_ACK(sCommand, ref Error);

    }//SetPMTGain

    /// <summary>
    /// Set light source intensity. 
    /// </summary>
    /// <param name="Error">error code</param>
    /// <param name="LightSourceIntensity">value of light source intensity 0 (off) through 100</param>
    /// <returns>operation succeeded</returns>
    public bool SetLightSourceIntensity(ref ComError Error, int LightSourceIntensity)
    {
      // As with the other single-byte setters, values outside 0..255 change the frame length (see
      // Make_b0b0).
      string sCommand = Cmd_H_SetLightSourceIntensity + "000000" + Make_b0b0(LightSourceIntensity);
      return Execute_Expect_ACK(sCommand, ref Error);

    }//SetLightSourceIntensity

    /// <summary>
    /// Set smooth width.
    /// </summary>
    /// <param name="Error">error code</param>
    /// <param name="SmoothWidth">programmed value of smooth width 0 through 99</param>
    /// <returns>operation succeeded</returns>
    public bool SetSmoothWidth(ref ComError Error, int SmoothWidth)
    {
      string sCommand = Cmd_H_SetSmoothWidth + "000000" + Make_b0b0(SmoothWidth);
      return Execute_Expect_ACK(sCommand, ref Error);

    }//SetSmoothWidth

    /// <summary>
    /// Set a device identifier. 
    /// </summary>
    /// <param name="Error">error code</param>
    /// <param name="DeviceIdentifier">device name, range 0..255</param>
    /// <returns>operation succeeded</returns>
    public bool SetDeviceIdentifier(ref ComError Error, int DeviceIdentifier)
    {
      string sCommand = Cmd_H_SetDeviceIdentifier + "000000" + Make_b0b0(DeviceIdentifier);
      return Execute_Expect_ACK(sCommand, ref Error);

    }//SetDeviceIdentifier

    /// <summary>
    /// Set the active method. 
    /// ELS 2100 can store more than one method; these methods can be selected and used. 
    /// </summary>
    /// <param name="Error">error code</param>
    /// <param name="Method">method select range 0 to 9</param>
    /// <returns>operation succeeded</returns>
    public bool SetActiveMethod(ref ComError Error, int Method)
    {
      string sCommand = Cmd_H_SetActiveMethod + "000000" + Make_b0b0(Method);
      return Execute_Expect_ACK(sCommand, ref Error);

    }//SetActiveMethod

    /// <summary>
    /// Lock or unlock keypad of ELS 2100.  
    /// </summary>
    /// <param name="Error">error code</param>
    /// <param name="bLock">lock, if true</param>
    /// <returns>operation succeeded</returns>
    public bool LockKeypad(ref ComError Error, bool bLock)
    {
      string sCommand = Cmd_H_LockKeypad + "000000" + Make_b0b0(bLock ? 1 : 0);
      return Execute_Expect_ACK(sCommand, ref Error);

    }//LockKeypad

    /// <summary>
    /// Set the temperature of evaporator.   
    /// </summary>
    /// <param name="Error">error code</param>
    /// <param name="Temperature">range minimum + continuing evaporator temperature of each model to 120 degrees celsium.</param>
    /// <returns>operation succeeded</returns>
    public bool SetEvaporatorTemperature(ref ComError Error, int Temperature)
    {
      string sCommand = Cmd_H_SetEvaporatorTemperature + "000000" + Make_b0b0(Temperature);
      return Execute_Expect_ACK(sCommand, ref Error);

    }//SetEvaporatorTemperature

    /// <summary>
    /// Set the temperature of nebulizer.   
    /// </summary>
    /// <param name="Error">error code</param>
    /// <param name="Temperature">range minimum + continuing nebulizer temperature of each model to maximum temperature of each model.</param>
    /// <returns>operation succeeded</returns>
    public bool SetNebulizerTemperature(ref ComError Error, int Temperature)
    {
      string sCommand = Cmd_H_SetNebulizerTemperature + "000000" + Make_b0b0(Temperature);
      return Execute_Expect_ACK(sCommand, ref Error);

    }//SetNebulizerTemperature

    /// <summary>
    /// Set the gas flow rate.  
    /// </summary>
    /// <param name="Error">error code</param>
    /// <param name="GasFlowRate">range 0.8...3.0 l/min</param>
    /// <returns>operation succeeded</returns>
    public bool SetGasFlowRate(ref ComError Error, double GasFlowRate)
    {
      // The rate is sent as an offset above 0.8 l/min, so 0.8..3.0 becomes 0.0..2.2 and rates
      // below 0.8 give a negative float. In single precision, 1.5 is sent as about 0.69999999 and
      // reads back as about 1.4999999.
      string sCommand = Cmd_H_SetGasFlowRate + Make_b3b3b2b2b1b1b0b0(GasFlowRate - 0.8);
      return Execute_Expect_ACK(sCommand, ref Error);

    }//SetGasFlowRate

    /// <summary>
    /// Sets the automatic zero elution point calibration to start for normal mode of ELS2100 at a 100% water elution point.
    /// </summary>
    /// <param name="Error">error code</param>
    /// <returns>operation succeeded</returns>
    public bool Autozero(ref ComError Error)
    {
      string sCommand = Cmd_H_Autozero + Cmd_B_Autozero;
      return Execute_Expect_ACK(sCommand, ref Error);

    }//Autozero

    /// <summary>
    /// Clear communication and instrument error detected on ELS2100.  
    /// </summary>
    /// <param name="Error">error code</param>
    /// <returns>operation succeeded</returns>
    public bool ClearError(ref ComError Error)
    {
      string sCommand = Cmd_H_ClearError + Cmd_B_ClearError;
      return Execute_Expect_ACK(sCommand, ref Error);

    }//ClearError

    /// <summary>
    /// Initializes the buffer that stores data. 
    /// </summary>
    /// <param name="Error">error code</param>
    /// <returns>operation succeeded</returns>
    public bool ResetBuffer(ref ComError Error)
    {
      string sCommand = Cmd_H_ResetBuffer +Cmd_B_ResetBuffer;
      return Execute_Expect_ACK(sCommand, ref Error);

    }//ResetBuffer

    /// <summary>
    /// Reads instrumental status of ELS 2100. 
    /// </summary>
    /// <param name="Error">error code</param>
    /// <param name="bStandby">Operational mode Standby</param>
    /// <param name="bError">Error was detected by instument</param>
    /// <param name="bReady">Instrument in ready mode</param>
    /// <param name="bAutozeroBusy">Auto zero at water eltuion</param>
    /// <param name="bCooledEvaporator">Stabilized evaporator temperatur</param>
    /// <param name="ErrorCode">Detailed info about instrumental error; ignore if error is unset.</param>
    /// <returns>operation succeeded</returns>
    public bool GetStatus(ref ComError Error, ref bool bStandby, ref bool bError, ref bool bReady, ref bool bAutozeroBusy, ref bool bCooledEvaporator, ref ElsError ErrorCode)
    {
      string sCommand = Cmd_H_GetStatus + Cmd_B_GetStatus;
      if (!Execute_Expect_Message(sCommand, Cmd_H_GetStatus, ref Error))
        return false;

	    //	Status bits:  
        //	Bit0 = Operational mode (0: Standby, 1: Ready) 
        //	Bit1 = Error_detected 
        //	Bit2 = Ready 
        //	Bit3 = Autozero_busy 
        //	Bit4 = Cooled_evaporator 

	    int statusBits = 0;
	    int errCode = 0;
      // errCode takes body[4..5] and statusBits body[6..7], so the error code is the byte just
      // before the status byte.
      this.Decode_b1b1b0b0(ref errCode, ref statusBits);

      // The cast is not range-checked; an unknown code passes through as an undefined ElsError
      // value.
      ErrorCode = (ElsError) errCode;
      // Standby is the inverse of Bit0, where a set bit means Ready mode. bReady comes from Bit2,
      // separately from the mode.
      bStandby = ((statusBits & ModeBit) != 0) ? false : true;
	    bError = (statusBits & ErrorBit) != 0;
	    bReady = (statusBits & ReadyBit) != 0;
      bAutozeroBusy = (statusBits & AutozeroBit) != 0;
      bCooledEvaporator = (statusBits & CooledEvaporatorBit) != 0;
      return true;
    }//GetStatus

    /// <summary>
    /// Reads actual temperature of nebulizer as a floating point value.
    /// </summary>
    /// <param name="Error">error code</param>
    /// <param name="NebulizerTemperatureActual">value</param>
    /// <returns>operation succeeded</returns>
    public bool GetActualNebulizerTemperature(ref ComError Error, ref double NebulizerTemperatureActual)
    {
      string sCommand = Cmd_H_GetActualNebulizerTemperature + Cmd_B_GetActualNebulizerTemperature;
      if (!Execute_Expect_Message(sCommand, Cmd_H_GetActualNebulizerTemperature, ref Error))
        return false;
      NebulizerTemperatureActual = Decode_b3b3b2b2b1b1b0b0();

      return true;
    }//GetActualNebulizerTemperature

    /// <summary>
    /// Reads actual temperature of evaporator as a floating point value.
    /// </summary>
    /// <param name="Error">error code</param>
    /// <param name="EvaporatorTemperatureActual">value</param>
    /// <returns>operation succeeded</returns>
    public bool GetActualEvaporatorTemperature(ref ComError Error, ref double EvaporatorTemperatureActual)
    {
      string sCommand = Cmd_H_GetActualEvaporatorTemperature + Cmd_B_GetActualEvaporatorTemperature;
      if (!Execute_Expect_Message(sCommand, Cmd_H_GetActualEvaporatorTemperature, ref Error))
        return false;

      EvaporatorTemperatureActual = Decode_b3b3b2b2b1b1b0b0();
      return true;

    }//GetActualEvaporatorTemperature

    /// <summary>
    /// Reads actual gas flow rate in l/min as a floating point value.
    /// </summary>
    /// <param name="Error">error code</param>
    /// <param name="CarrierFlowActual">value</param>
    /// <returns>operation succeeded</returns>
    public bool GetActualFlowRate(ref ComError Error, ref double CarrierFlowActual)
    {
      string sCommand = Cmd_H_GetActualFlowRate + Cmd_B_GetActualFlowRate;
      if (!Execute_Expect_Message(sCommand, Cmd_H_GetActualFlowRate, ref Error))
        return false;

      CarrierFlowActual = Decode_b3b3b2b2b1b1b0b0();
      return true;

    }//GetActualFlowRate

    /// <summary>
    /// Reads temperature of nebulizer at which it is to be controlled as an integer value.
    /// </summary>
    /// <param name="Error">error code</param>
    /// <param name="NebulizerTemperatureNominal">value</param>
    /// <returns>operation succeeded</returns>
    public bool GetNebulizerProgrammedTemperature(ref ComError Error, ref int NebulizerTemperatureNominal)
    {
      string sCommand = Cmd_H_GetNebulizerProgrammedTemperature + Cmd_B_GetNebulizerProgrammedTemperature;
      if (!Execute_Expect_Message(sCommand, Cmd_H_GetNebulizerProgrammedTemperature, ref Error))
        return false;

      NebulizerTemperatureNominal = Decode_b0b0();
      return true;
    
    }//GetNebulizerProgrammedTemperature

    /// <summary>
    /// Reads temperature of evaporator at which it is to be controlled as an integer value.
    /// </summary>
    /// <param name="Error">error code</param>
    /// <param name="EvaporatorTemperatureNominal">value</param>
    /// <returns>operation succeded</returns>
    public bool GetEvaporatorProgrammedTemperature(ref ComError Error, ref int EvaporatorTemperatureNominal)
    {
      string sCommand = Cmd_H_GetEvaporatorProgrammedTemperature + Cmd_B_GetEvaporatorProgrammedTemperature;
      if (!Execute_Expect_Message(sCommand, Cmd_H_GetEvaporatorProgrammedTemperature, ref Error))
        return false;

      EvaporatorTemperatureNominal = Decode_b0b0();
      return true;

    }//GetEvaporatorProgrammedTemperature

    /// <summary>
    /// Reads gas flow rate to be controlled in l/min as a floating point value.
    /// </summary>
    /// <param name="Error">error code</param>
    /// <param name="CarrierFlowNominal">value of programmed gas flow rate in the unit of l/min</param>
    /// <returns>operation succeeded</returns>
    public bool GetProgrammedFlowRate(ref ComError Error, ref double CarrierFlowNominal)
    {
      string sCommand = Cmd_H_GetProgrammedFlowRate + Cmd_B_GetProgrammedFlowRate;
      if (!Execute_Expect_Message(sCommand, Cmd_H_GetProgrammedFlowRate, ref Error))
        return false;

      CarrierFlowNominal = Decode_b3b3b2b2b1b1b0b0() + 0.8;  // undoing change by SetGasFlowRate
      return true;

    }//GetProgrammedFlowRate

    /// <summary>
    /// Read the gain of PMT as a floating point value.
    /// </summary>
    /// <param name="Error">error code</param>
    /// <param name="PMTGain">value</param>
    /// <returns>operation succeeded</returns>
    public bool GetPMTGain(ref ComError Error, ref double PMTGain)
    {
      string sCommand = Cmd_H_GetPMTGain + Cmd_B_GetPMTGain;
      if (!Execute_Expect_Message(sCommand, Cmd_H_GetPMTGain, ref Error))
        return false;
      PMTGain = Decode_b3b3b2b2b1b1b0b0();
      return true;
      
    }//GetPMTGain

    /// <summary>
    /// Read smooth width as an integer value. 
    /// </summary>
    /// <param name="Error">error code</param>
    /// <param name="SmoothWidth">value</param>
    /// <returns>operation succeeded</returns>
    public bool GetSmoothWidth(ref ComError Error, ref int SmoothWidth)
    {
      string sCommand = Cmd_H_GetSmoothWidth + Cmd_B_GetSmoothWidth;
      if (!Execute_Expect_Message(sCommand, Cmd_H_GetSmoothWidth, ref Error))
        return false;
      SmoothWidth = Decode_b0b0();
      return true;
    }//GetSmoothWidth

    /// <summary>
    /// Read the device identifier. 
    /// </summary>
    /// <param name="Error">error code</param>
    /// <param name="DeviceIdentifier">device name, range 0..255</param>
    /// <returns>operation succeeded</returns>
    public bool GetDeviceIdentifier(ref ComError Error, ref int DeviceIdentifier)
    {
      string sCommand = Cmd_H_GetDeviceIdentifier + Cmd_B_GetDeviceIdentifier;
      if (!Execute_Expect_Message(sCommand, Cmd_H_GetDeviceIdentifier, ref Error))
        return false;
      DeviceIdentifier = Decode_b0b0();
      return true;
    }//GetDeviceIdentifier

    /// <summary>
    /// Read light source intensity as an integer value. 
    /// </summary>
    /// <param name="Error">error code</param>
    /// <param name="LightSourceIntensity">value</param>
    /// <returns>operation succeeded</returns>
    public bool GetLightSourceIntensity(ref ComError Error, ref int LightSourceIntensity)
    {
      string sCommand = Cmd_H_GetLightSourceIntensity + Cmd_B_GetLightSourceIntensity;
      if (!Execute_Expect_Message(sCommand, Cmd_H_GetLightSourceIntensity, ref Error))
        return false;
      LightSourceIntensity = Decode_b0b0();
      return true;
    }//GetLightSourceIntensity

    /// <summary>
    /// Read currently logged error on ELS2100. 
    /// </summary>
    /// <param name="Error">error code</param>
    /// <param name="ErrorCode">value, refer to another enum in this file</param>
    /// <returns>operation succeeded</returns>
    public bool GetErrorCode(ref ComError Error, ref ElsError ErrorCode)
    {
      string sCommand = Cmd_H_GetErrorCode + Cmd_B_GetErrorCode;
      if (!Execute_Expect_Message(sCommand, Cmd_H_GetErrorCode, ref Error))
        return false;
      ErrorCode = (ElsError)Decode_b0b0();
      return true;
    }//GetErrorCodeb

    /// <summary>
    /// Read the firmware version of the instrument electronics as a string value in format a.b.c.
    /// </summary>
    /// <param name="Error">error code</param>
    /// <param name="Version">value</param>
    /// <returns>operation succeeded</returns>
    public bool GetFirmwareVersion(ref ComError Error, ref string Version)
    {
      string sCommand = Cmd_H_GetFirmwareVersion + Cmd_B_GetFirmwareVersion;
      if (!Execute_Expect_Message(sCommand, Cmd_H_GetFirmwareVersion, ref Error))
        return false;

      int Component2, Component1, Component3 = Component1 = Component2 = 0;
      // Each component is one byte from body[2..7], printed in decimal: "00010A02" gives "1.10.2".
      Decode_b2b2b1b1b0b0(ref Component1, ref Component2, ref Component3);
      Version = string.Format("{0}.{1}.{2}", Component1, Component2, Component3);
      return true;

    }//GetFirmwareVersion

    /// <summary>
    /// Read the method that has been selectel. 
    /// </summary>
    /// <param name="Error">error code</param>
    /// <param name="Method">method select range 0 to 9</param>
    /// <returns>operation succeeded</returns>
    public bool GetActiveMethod(ref ComError Error, ref int Method)
    {
      string sCommand = Cmd_H_GetActiveMethod + Cmd_B_GetActiveMethod;
      if (!Execute_Expect_Message(sCommand, Cmd_H_GetActiveMethod, ref Error))
        return false;
      Method = Decode_b0b0();
      return true;
    }//GetActiveMethod

    /// <summary>
    /// Read analog voltrange of the analog output in milli volt.
    /// </summary>
    /// <param name="Error">error code</param>
    /// <param name="AnalogVoltage">value</param>
    /// <returns>operation succeeded</returns>
    public bool GetAnalogVoltage(ref ComError Error, ref double AnalogVoltage)
    {
      string sCommand = Cmd_H_GetAnalogVoltage + Cmd_B_GetAnalogVoltage;
      if (!Execute_Expect_Message(sCommand, Cmd_H_GetAnalogVoltage, ref Error))
        return false;
      // The received float is scaled by 1000, so 0.25 becomes 250 mV.
      AnalogVoltage  = Decode_b3b3b2b2b1b1b0b0() * 1000;
      return true;
    }//GetAnalogVoltage

    

    /// <summary>
    /// If power supply to ELS 2100 is OFF, detection data measured while the power supply is OFF is stored in the buffer.
    /// This command reads the stored buffered data. It can be used to monitor sampled data for up to 7 minutes.
    /// </summary>
    /// <param name="Error">error code</param>
    /// <param name="NoOfSamples">How many samples are in the buffer, max MaxSamplesInBuffer = 8</param>
    /// <param name="SampleIndex">index of the last sample transmitted</param>
    /// <param name="SampleArray">int array</param>
    /// <returns>operation succeeded</returns>
    public bool GetBufferedData(ref ComError Error, ref int NoOfSamples, ref int SampleIndex, ref int[] SampleArray)
    {
      string sCommand = Cmd_H_GetBufferedData + Cmd_B_GetBufferedData;
      // Both buffer reads share AccessBufferedData; only the command header differs.
      return AccessBufferedData(Cmd_H_GetBufferedData, sCommand, ref Error, ref NoOfSamples, ref SampleIndex, ref SampleArray);

    }//GetBufferedData

    /// <summary>
    /// Re-reads the stored buffered data specified by the specified index.
    /// </summary>
    /// <param name="Error">error code</param>
    /// <param name="NoOfSamples">How many samples are in the buffer, max MaxSamplesInBuffer = 8</param>
    /// <param name="SampleIndex">index of the last sample transmitted</param>
    /// <param name="SampleArray">int array</param>
    /// <returns>operation succeeded</returns>
    public bool RepeatBufferedData(ref ComError Error, ref int NoOfSamples, ref int SampleIndex, ref int[] SampleArray)
    {
      string sCommand = Cmd_H_RepeatBufferedData + Cmd_B_RepeatBufferedData ;
      return AccessBufferedData(Cmd_H_RepeatBufferedData, sCommand, ref Error, ref NoOfSamples, ref SampleIndex, ref SampleArray);

    }//RepeatBufferedData


    private bool AccessBufferedData(string sCommandHeader, string sCommand, ref ComError Error, ref int NoOfSamples, ref int SampleIndex, ref int[] SampleArray)
    {
      NoOfSamples = 0;
      SampleIndex = 0;
      // The outputs are cleared before anything is sent, so on any failure the caller sees index
      // 0, no samples and a zeroed array. SampleArray must hold at least MaxSamplesInBuffer
      // elements; a shorter or null array throws here, outside any catch.
      for (int a = 0; a < MaxSamplesInBuffer; a++)
        SampleArray[a] = 0;

      int ReceiveHeaderLength = 0;
      if (!SendCommand(sCommand, ref Error, out ReceiveHeaderLength))
        return false;

      // SendCommand also succeeds on a lone ACK; that one-byte reply is rejected here as a header
      // length error.
      if (ReceiveHeaderLength != ELS_HeaderLength)
      {
        DebugMessage = string.Format(", expected {0}, received {1}", ELS_HeaderLength, ReceiveHeaderLength);
        Error = ComError.Err_IncorrectHeaderLength;
        return false;
      }
      


      // Here the header's last two characters carry the payload length as one hex byte instead of
      // echoing the command header. That is why only the header length is checked on this path:
      // VerifyHeader's full comparison would not match. Example: "1A" gives 26.
      int PayloadLength = MakeByteFromNibbles(m_ReceiveHeader[5], m_ReceiveHeader[6]); // two index bytes + 3 byte per measurement
      // The body is the payload, two checksum characters and one trailing byte, so 26 becomes 29.
      int ReceiveBodyLength = PayloadLength + 3; // payload + chksum + ETX
      // With the body array at 29 characters, the payload can be at most 26 bytes: two index bytes
      // and eight three-byte samples.
      if (ReceiveBodyLength > Rcv_BL_Extended )
      {
        DebugMessage = string.Format(", limit {0}, received {1}", Rcv_BL_Extended-3, PayloadLength);
        Error = ComError.Err_IdxOutOfRange;
        return false;
      }
      // A payload of 14 gives (14 - 2) / 3 = 4 samples. A payload of 0 or 1 yields 0 samples
      // because C# integer division truncates toward zero. Bytes left over that do not fill a
      // whole sample are not read.
      NoOfSamples = (PayloadLength-2) / 3;	// two byte index + number of measuerments
      if (NoOfSamples > MaxSamplesInBuffer)
      {
        DebugMessage = string.Format(", limit {0}, received {1}", MaxSamplesInBuffer, NoOfSamples);
        Error = ComError.Err_NoOfSamplesOutOfRange;
        return false;
      }

      if (!ReceiveDatagramBody(ref Error, ReceiveBodyLength))
        return false;

      // Unlike every other reply, this body is raw binary, not hex text. The index is two bytes,
      // most significant first, so 0x01 0x2C gives 300.
      SampleIndex = (((int)m_ReceiveBody[0]) << 8) + m_ReceiveBody[1];
	    int Pos = 2;
      // Each sample is three raw bytes, most significant first; 0x01 0x02 0x03 gives 66051.
      for (int ReceivedSampleIndex = 0; ReceivedSampleIndex < NoOfSamples; ReceivedSampleIndex++)
      {
        int SampleValue = 0;
        SampleValue  = m_ReceiveBody[Pos++];
	      SampleValue *= 256;
	      SampleValue += m_ReceiveBody[Pos++];
	      SampleValue *= 256;
	      SampleValue += m_ReceiveBody[Pos++];
        SampleArray[ReceivedSampleIndex] = SampleValue;
      }
      return true;

    }//AccessBufferedData

    #endregion public calls to RS232
  }
}
