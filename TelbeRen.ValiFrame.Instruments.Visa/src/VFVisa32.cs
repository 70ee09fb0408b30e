/*
 * Wraps one VISA instrument session and sends every VISA call to either AgVisa32 or Visa32, chosen
 * by the static ForceAgilentVisa flag; each call is timed with a Stopwatch and its duration is
 * logged at tracing level. Connect opens a default resource manager and then an instrument
 * session. Both handles are kept in fields that every later read, write and attribute call uses,
 * so Connect must come first, and Disconnect releases both. HandleReturnCode turns negative VISA
 * status codes into VFInstrumentException, using a message table built in the constructor.
 * DetectDevices lists all resources and borrows the instrument-handle field to send *IDN? to each
 * one. Binary transfers use IEEE 488.2 definite-length blocks: '#', one digit giving the number of
 * count digits, the byte count, then the data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TelbeRen.ValiFrame.Logging;
using System.Diagnostics;

namespace TelbeRen.ValiFrame.Instruments
{
    public class VFVisa32
    {

        /// <summary>
        /// Read in the constructor and before every VISA call, so changing it switches the library
        /// for all instances at once. Being internal and static, only code in this assembly can
        /// change it.
        /// </summary>
        internal static bool ForceAgilentVisa = true;
        /// <summary>
        /// Nine nines is the largest byte count that a definite-length header with a single
        /// length-of-length digit can express.
        /// </summary>
        public const int MaxIeeeBlockLengthInBytes = 999999999;
        ILogger Log { get { return VFLogger.Instance; } }

        /// <summary>
        /// -1 marks a handle that is not open, and CloseElement skips it. DetectDevices also
        /// replaces m_InstrumentId temporarily while probing, then restores it.
        /// </summary>
        int m_InstrumentId = -1;
        int m_ResourceManager = -1;
        /// <summary>
        /// Maps a negative VISA status to one or more messages. The index into the array is the
        /// errorMessageOffset passed to HandleReturnCode, so the same code can be reported with
        /// different text depending on the call site.
        /// </summary>
        Dictionary<int, string[]> m_ErrorCodes = new Dictionary<int, string[]>();

        public VFVisa32()
        {
            // Both branches register the same codes and messages, so the table is the same
            // whichever VISA library is selected.
            if (ForceAgilentVisa)
            {
                m_ErrorCodes.Add(0, new string[] { "Operation successfully finished." });
                m_ErrorCodes.Add(-1073807300, new string[] { "Insufficient system resources" });
                m_ErrorCodes.Add(-1073807302, new string[] { "Some implementation-specific configuration file is corrupt or does not exist." });
                m_ErrorCodes.Add(-1073807360, new string[] { "The VISA system failed to initialize." });
                m_ErrorCodes.Add(1073676407, new string[] { "The specified configuration either does not exist or could not be loaded using VISA-specified defaults." });
                m_ErrorCodes.Add(-1073807195, new string[] { "The interface type is valid but the specified interface number is not configured." });
                m_ErrorCodes.Add(-1073807341, new string[] { "Invalid access mode." });
                m_ErrorCodes.Add(-1073807342, new string[] { "Invalid resource reference specified. Parsing error." });
                m_ErrorCodes.Add(-1073807346, new string[] { "The given session or object reference is invalid (both are the same value)." });
                m_ErrorCodes.Add(-1073807202, new string[] { "A code library required by VISA could not be located or loaded." });
                m_ErrorCodes.Add(-1073807257, new string[] { "The given sesn does not support this function. For VISA, this function is supported only by the Default Resource Manager session." });
                m_ErrorCodes.Add(-1073807246, new string[] { "The resource is valid but VISA cannot currently access it. " });
                // This lock code carries two messages. Index 0 is used by calls that pass no
                // offset, and index 1 by the viOpen calls, which pass an offset of 1.
                m_ErrorCodes.Add(-1073807345, new string[] { "Specified operation could not be performed because the resource identified by vi has been locked for this kind of access.", "Specified type of lock cannot be obtained because the resource is already locked with a lock type incompatible with the lock requested."});
                m_ErrorCodes.Add(-1073807343, new string[] { "Insufficient location information or resource not present in the system." });
                m_ErrorCodes.Add(-1073807339, new string[] { "Timeout expired before function completed." });
                m_ErrorCodes.Add(-1073807298, new string[] { "Unknown I/O error occurred during transfer." });
                m_ErrorCodes.Add(-1073807305, new string[] { "Device reported an input protocol error occurred during transfer." }); 
                m_ErrorCodes.Add(-1073807297, new string[] { "A format specifier in the readFmt string is invalid." });
                m_ErrorCodes.Add(-1073807295, new string[] { "A format specifier in the readFmt /writeFmt string is not supported." });
                m_ErrorCodes.Add(-1073807299, new string[] { "The specified mask does not specify a valid flush function on read/write resource." });
                m_ErrorCodes.Add(-1073807194, new string[] { "Connection lost." });
            }
            else
            {
                m_ErrorCodes.Add(0, new string[] { "Operation successfully finished." });
                m_ErrorCodes.Add(-1073807300, new string[] { "Insufficient system resources" });
                m_ErrorCodes.Add(-1073807302, new string[] { "Some implementation-specific configuration file is corrupt or does not exist." });
                m_ErrorCodes.Add(-1073807360, new string[] { "The VISA system failed to initialize." });
                m_ErrorCodes.Add(1073676407, new string[] { "The specified configuration either does not exist or could not be loaded using VISA-specified defaults." });
                m_ErrorCodes.Add(-1073807195, new string[] { "The interface type is valid but the specified interface number is not configured." });
                m_ErrorCodes.Add(-1073807341, new string[] { "Invalid access mode." });
                m_ErrorCodes.Add(-1073807342, new string[] { "Invalid resource reference specified. Parsing error." });
                m_ErrorCodes.Add(-1073807346, new string[] { "The given session or object reference is invalid (both are the same value)." });
                m_ErrorCodes.Add(-1073807202, new string[] { "A code library required by VISA could not be located or loaded." });
                m_ErrorCodes.Add(-1073807257, new string[] { "The given sesn does not support this function. For VISA, this function is supported only by the Default Resource Manager session." });
                m_ErrorCodes.Add(-1073807246, new string[] { "The resource is valid but VISA cannot currently access it. " });
                m_ErrorCodes.Add(-1073807345, new string[] { "Specified operation could not be performed because the resource identified by vi has been locked for this kind of access.", "Specified type of lock cannot be obtained because the resource is already locked with a lock type incompatible with the lock requested."});
                m_ErrorCodes.Add(-1073807343, new string[] { "Insufficient location information or resource not present in the system." });
                m_ErrorCodes.Add(-1073807339, new string[] { "Timeout expired before function completed." });
                m_ErrorCodes.Add(-1073807298, new string[] { "Unknown I/O error occurred during transfer." });
                m_ErrorCodes.Add(-1073807305, new string[] { "Device reported an input protocol error occurred during transfer." }); 
                m_ErrorCodes.Add(-1073807297, new string[] { "A format specifier in the readFmt string is invalid." });
                m_ErrorCodes.Add(-1073807295, new string[] { "A format specifier in the readFmt /writeFmt string is not supported." });
                m_ErrorCodes.Add(-1073807299, new string[] { "The specified mask does not specify a valid flush function on read/write resource." });
                m_ErrorCodes.Add(-1073807194, new string[] { "Connection lost." });
            }

           
        }

        /// <summary>
        /// Opens a connection to instrument
        /// </summary>
        /// <param name="address">The VISA address</param>
        /// <param name="timeout">The timeout value</param>
        public void Connect(string address, TimeSpan timeout)
        {
            // The resource manager must be opened first because viOpen needs its handle. On
            // failure, Disconnect closes any handle that is not -1, and the error is then rethrown
            // as a connection exception.
            try
            {
                int status;
                Stopwatch sw = Stopwatch.StartNew();
                if (ForceAgilentVisa)
                {
                    status = (int) AgVisa32.viOpenDefaultRM(out m_ResourceManager);
                    
                }
                else
                {
                    status = (int) Visa32.viOpenDefaultRM(out m_ResourceManager);
                }
                sw.Stop();

                Log.Tracing("Duration of viOpenDefaultRM is:" + sw.Elapsed.ToString());

                HandleReturnCode(status);
            }
            catch (VFInstrumentException ex)
            {
                Disconnect();
                throw new VFInstrumentConnectionException("Could not open default VISA resource manager!" + ex.Message, ex);
            }

            try
            {
                int status;
                Stopwatch sw = Stopwatch.StartNew();
                if (ForceAgilentVisa)
                {
                    // The timeout goes in as whole milliseconds for opening the session; the cast
                    // drops fractional milliseconds, so 1.5 ms becomes 1.
                    status = (int) AgVisa32.viOpen(m_ResourceManager, address, 0, (int) timeout.TotalMilliseconds, out m_InstrumentId);
                }
                else
                {
                    status = (int)Visa32.viOpen(m_ResourceManager, address, 0, (int)timeout.TotalMilliseconds, out m_InstrumentId);
                }
                sw.Stop();

                Log.Tracing("Duration of viOpen is:" + sw.Elapsed.ToString());

                // Offset 1 picks the second message for codes that have one, so a lock failure
                // here reads as a lock-type conflict. Codes with a single message fall back to
                // index 0.
                HandleReturnCode(status, 1);
            }
            catch (VFInstrumentException ex)
            {
                Disconnect(); // Releases resource manager and the instrument itself
                throw new VFInstrumentConnectionException("Could not connect to instrument at" + address + " " + ex.Message, ex);
            }

            // Applies the same timeout to the session's I/O timeout attribute, which is separate
            // from the open timeout given to viOpen.
            SetTimeout(timeout);
        }

        /// <summary>
        /// Closes the connection to the instrument
        /// </summary>
        public void Disconnect()
        {
            // The instrument session is closed before the resource manager that created it.
            CloseElement(m_InstrumentId);
            CloseElement(m_ResourceManager);
            
        }

        /// <summary>
        /// A handle of -1 is treated as never opened and skipped. The status from viClose is
        /// discarded, so closing never throws from here.
        /// </summary>
        private void CloseElement(int elementId)
        {
            if (elementId != -1)
            {
                Stopwatch sw = Stopwatch.StartNew();
                if (ForceAgilentVisa)
                {
                    AgVisa32.viClose(elementId);
                }
                else
                {
                    Visa32.viClose(elementId);
                }
                sw.Stop();

                Log.Tracing("Duration of viClose is:" + sw.Elapsed.ToString());

            }
        }

        /// <summary>
        /// Detects all connected instruments
        /// </summary>
        /// <returns>Returns a list of instruments as an array of strings containing information about instrument</returns>
        public List<Instrument> DetectDevices()
        {
            // -1 is the same not-open marker that CloseElement checks.
            int resourceManager = -1;
            int resourceHandle = -1;
            int resourceCount = -1;
            try
            {
                int status;
                Stopwatch sw = Stopwatch.StartNew();
                if (ForceAgilentVisa)
                {
                    status = (int) AgVisa32.viOpenDefaultRM(out resourceManager);
                }
                else
                {
                    status = (int)Visa32.viOpenDefaultRM(out resourceManager);
                }
                sw.Stop();

                Log.Tracing("Duration of viOpenDefaultRM is:" + sw.Elapsed.ToString());

                HandleReturnCode(status);
            }
            catch (VFInstrumentException ex)
            {
                throw new VFInstrumentConnectionException("Could not open default VISA resource manager!" + ex.Message, ex);
            }

            // viFindRsrc writes the first matching description into this 1024-character buffer and
            // returns a find-list handle plus the total count. The pattern ?* matches every
            // resource string VISA knows.
            StringBuilder viResourceDescription = new StringBuilder(1024);
            Stopwatch sw1 = Stopwatch.StartNew();
            if (ForceAgilentVisa)
            {
                AgVisa32.viFindRsrc(resourceManager, "?*", out resourceHandle, out resourceCount, viResourceDescription);
            }
            else
            {
                Visa32.viFindRsrc(resourceManager, "?*", out resourceHandle, out resourceCount, viResourceDescription);
            }
            sw1.Stop();

            Log.Tracing("Duration of viFindRsrc is:" + sw1.Elapsed.ToString());

            List<string> viResourceDescriptions = new List<string>();
            viResourceDescriptions.Add(viResourceDescription.ToString());

            // Starts at 1 because viFindRsrc already delivered the first description; for a count
            // of 3, viFindNext is called twice. A fresh buffer each pass keeps earlier text out of
            // the next description.
            for (int i = 1; i < resourceCount; i++)
            {
                viResourceDescription = new StringBuilder(1024);
                Stopwatch sw2 = Stopwatch.StartNew();
                if (ForceAgilentVisa)
                {
                    AgVisa32.viFindNext(resourceHandle, viResourceDescription);

                }
                else
                {
                    Visa32.viFindNext(resourceHandle, viResourceDescription);
                }
                sw2.Stop();

                Log.Tracing("Duration of viFindNext is:" + sw2.Elapsed.ToString());
                viResourceDescriptions.Add(viResourceDescription.ToString());
            }

            // The resource manager used for enumeration is closed and a new one is opened for the
            // probe sessions below. The find-list handle stays open until the end of the method.
            CloseElement(resourceManager);
            
            try
            {
                int status;
                Stopwatch sw = Stopwatch.StartNew();
                if (ForceAgilentVisa)
                {
                    status = (int) AgVisa32.viOpenDefaultRM(out resourceManager);
                }
                else
                {
                    status = (int)Visa32.viOpenDefaultRM(out resourceManager);
                }

                sw.Stop();
                Log.Tracing("Duration of viOpenDefaultRM is:" + sw.Elapsed.ToString());

                HandleReturnCode(status);
            }
            catch (VFInstrumentException ex)
            {
                throw new VFInstrumentConnectionException("Could not open default VISA resource manager!" + ex.Message, ex);
            }


            // WriteString and ReadString talk to m_InstrumentId, so each probe session is stored
            // there. The caller's handle is saved here and put back after the loop so an existing
            // connection keeps its id.
            int tempInstId = m_InstrumentId;
            List<Instrument> computerOutput = new List<Instrument>();
            foreach (string desc in viResourceDescriptions)
            {
                try
                {
                    int status;
                    Stopwatch sw = Stopwatch.StartNew();
                    if (ForceAgilentVisa)
                    {
                        // 5000 fills the open-timeout argument, the same slot Connect fills with
                        // milliseconds.
                        status = (int) AgVisa32.viOpen(resourceManager, desc, 0, 5000, out m_InstrumentId);
                    }
                    else
                    {
                        status = (int)Visa32.viOpen(resourceManager, desc, 0, 5000, out m_InstrumentId);
                    }
                    sw.Stop();

                    Log.Tracing("Duration of viOpen is:" + sw.Elapsed.ToString());
                    // Any VFInstrumentException from opening, writing or reading goes to the empty
                    // catch below. That resource is then left out of the result, and probing moves
                    // on to the next one.
                    HandleReturnCode(status, 1);

                    // If the id query fails, it automatically throws an exception, and the instrument then doesn't show up in computerOutput
                    WriteString("*IDN?", true);
                    // The *IDN? reply is split on commas. For a reply A,B,C,D, the fields map to
                    // Company, Model, SerialNumber and Firmware in that order, and any fifth or
                    // later field is ignored.
                    string[] idnFields = ReadString().Split(',');

                    // A reply with fewer than four fields is skipped and its session closed.
                    if (idnFields.Length < 4)
                    {
                        CloseElement(m_InstrumentId);
                        continue;
                    }
                    var instrumentInfo = new Instrument
                    {
                        VisaAddress = desc,
                        Company = idnFields[0],
                        Model = idnFields[1],
                        SerialNumber = idnFields[2],
                        Firmware = idnFields[3]
                    };
                    computerOutput.Add(instrumentInfo);


                    // The probe session is closed once its identity has been recorded.
                    CloseElement(m_InstrumentId);
                }
                catch (VFInstrumentException) { }

            }
            // Puts back the handle saved before probing, so the object's own session id is
            // unchanged after detection.
            m_InstrumentId = tempInstId;

            // Both the probing resource manager and the find-list handle are closed. The returned
            // list holds only resources that answered *IDN? with at least four fields, and may be
            // empty.
            CloseElement(resourceManager);
            CloseElement(resourceHandle);
            
            return computerOutput;
        }

        /// <summary>
        /// Sets the VISA timeout value
        /// </summary>
        /// <param name="timeout">The timeout value</param>
        public void SetTimeout(TimeSpan timeout)
        {
            Stopwatch sw = Stopwatch.StartNew();
            if (ForceAgilentVisa)
            {
                // Sets the I/O timeout attribute in whole milliseconds, so 2.5 seconds becomes
                // 2500. The VISA status is discarded.
                AgVisa32.viSetAttribute(m_InstrumentId, ((int)AgVisaConstants.VI_ATTR_TMO_VALUE), (int)timeout.TotalMilliseconds);
            }
            else
            {
                Visa32.viSetAttribute(m_InstrumentId, ((int)VisaConstants.VI_ATTR_TMO_VALUE), (int)timeout.TotalMilliseconds);
            }
            sw.Stop();

            Log.Tracing("Duration of viSetAttribute is:" + sw.Elapsed.ToString());

        }

        /// <summary>
        /// Gets the VISA timeout value
        /// </summary>
        /// <returns>Returns the VISA timeout</returns>
        public TimeSpan GetTimeout()
        {
            int retVal = -1;

            Stopwatch sw = Stopwatch.StartNew();
            if (ForceAgilentVisa)
            {
                AgVisa32.viGetAttribute(m_InstrumentId, ((int)AgVisaConstants.VI_ATTR_TMO_VALUE), out retVal);
            }
            else
            {
                Visa32.viGetAttribute(m_InstrumentId, ((int)VisaConstants.VI_ATTR_TMO_VALUE), out retVal);
            }
            sw.Stop();

            Log.Tracing("Duration of viGetAttribute is:" + sw.Elapsed.ToString());


            // The attribute is in milliseconds, so a value of 2500 gives a TimeSpan of 2.5
            // seconds.
            return new TimeSpan(0, 0, 0, 0, retVal);
        }

        /// <summary>
        /// Sets VISA termination character
        /// </summary>
        /// <param name="character"></param>
        public void SetTerminationCharacter(char character)
        {
            Stopwatch sw = Stopwatch.StartNew();
            if (ForceAgilentVisa)
            {
                // Termination is enabled before the character is set. The char is cast to byte, so
                // only its low 8 bits are used; '\n' becomes 10.
                AgVisa32.viSetAttribute(m_InstrumentId, ((int)AgVisaConstants.VI_ATTR_TERMCHAR_EN), (short)1);
                AgVisa32.viSetAttribute(m_InstrumentId, ((int)AgVisaConstants.VI_ATTR_TERMCHAR), (byte)character);
            }
            else
            {
                Visa32.viSetAttribute(m_InstrumentId, ((int)VisaConstants.VI_ATTR_TERMCHAR_EN), (short)1);
                Visa32.viSetAttribute(m_InstrumentId, ((int) VisaConstants.VI_ATTR_TERMCHAR), (byte) character);
            }
            sw.Stop();

            Log.Tracing("Duration of viSetAttribute is:" + sw.Elapsed.ToString());

        }

        /// <summary>
        /// Enable and disable termination character for VISA reads. This is only for display purposes.
        /// </summary>
        /// <param name="enable">True/False for termination character enable/disable</param>
        public void EnableTerminationCharacter(bool enable)
        {
            Stopwatch sw = Stopwatch.StartNew();
            // Only the enable flag changes; the termination character keeps whatever value it had
            // before.
            if (enable)
            {
                if (ForceAgilentVisa)
                {
                    AgVisa32.viSetAttribute(m_InstrumentId, ((int)AgVisaConstants.VI_ATTR_TERMCHAR_EN), (short)1);
                }
                else
                {
                    Visa32.viSetAttribute(m_InstrumentId, ((int)VisaConstants.VI_ATTR_TERMCHAR_EN), (short)1);
                }
            }
            else
            {
                if (ForceAgilentVisa)
                {
                    AgVisa32.viSetAttribute(m_InstrumentId, ((int)AgVisaConstants.VI_ATTR_TERMCHAR_EN), (short)0);
                }
                else
                {
                    Visa32.viSetAttribute(m_InstrumentId, ((int)VisaConstants.VI_ATTR_TERMCHAR_EN), (short)0);
                }
            }
            sw.Stop();

            Log.Tracing("Duration of viSetAttribute is:" + sw.Elapsed.ToString());

        }

        /// <summary>
        /// Reads Status Byte Register
        /// </summary>
        /// <returns>Returns status byte in a string</returns>
        public string ReadSTB()
        {
            // A failing viReadSTB throws before this value is returned, so the -1 is not handed
            // back to the caller.
            short stb = -1;
            try
            {
                int status;
                Stopwatch sw = Stopwatch.StartNew();
                if (ForceAgilentVisa)
                {
                    status = (int) AgVisa32.viReadSTB(m_InstrumentId, ref stb);
                }
                else
                {
                    status = (int)Visa32.viReadSTB(m_InstrumentId, ref stb);
                }
                sw.Stop();

                Log.Tracing("Duration of viReadSTB is:" + sw.Elapsed.ToString());

                HandleReturnCode(status);
            }
            catch (VFInstrumentException ex)
            {
                throw new VFInstrumentException("Could not read STB" + ex.Message, ex);
            }

            // Returned as decimal text, so a status byte of 64 becomes "64".
            return stb.ToString();
        }

        /// <summary>
        /// ASCII decoding, used for the length digits of IEEE blocks; .NET's ASCIIEncoding turns
        /// bytes above 127 into '?'.
        /// </summary>
        private string ByteArrayToString(byte[] data)
        {
            return (new ASCIIEncoding()).GetString(data);
        }

        private byte[] StringToByteArray(string data)
        {
            // ASCII encoding, which turns characters above 127 into '?'.
            return (new ASCIIEncoding()).GetBytes(data);
        }

        /// <summary>
        /// Test return value of VISA function and throw exception if something wrong
        /// </summary>
        /// <param name="returnCode">Return code of VISA function</param>
        private void HandleReturnCode(int returnCode)
        {
            // Offset 0 selects the first message for every table entry.
            HandleReturnCode(returnCode, 0);
        }

        /// <summary>
        /// Test return value of VISA function and throw exception if something wrong
        /// </summary>
        /// <param name="returnCode">Return code of VISA function</param>
        /// <param name="errorMessageOffset"></param>
        private void HandleReturnCode(int returnCode, int errorMessageOffset)
        {
            // 0 is success. Positive codes are VISA completion or warning statuses; they are only
            // logged, so those calls carry on as successes.
            if (returnCode == 0) return;

            if (returnCode > 0)
            {
                Log.Internal("Visa32 return code was " + returnCode);
                return;
            }

            // Negative codes are errors. If the offset is past the end of a code's message array,
            // index 0 is used, so a one-message code gives the same text at any offset.
            string errorMessage = "";
            if (m_ErrorCodes.ContainsKey(returnCode))
            {
                if (m_ErrorCodes[returnCode].Length > errorMessageOffset)
                {
                    errorMessage = m_ErrorCodes[returnCode][errorMessageOffset];
                }
                else
                {
                    errorMessage = m_ErrorCodes[returnCode][0];
                }

                throw new VFInstrumentException("Error during VISA32 operation. Details: " + errorMessage);
            }

            // A negative code missing from the table is reported by its number.
            throw new VFInstrumentException("Error during VISA32 operation. Details: " + returnCode);
        }

        /// <summary>
        /// Writes binary data block value with command
        /// </summary>
        /// <param name="Command">A command to system</param>
        /// <param name="data">Byte or Int16 array from which data is to retrieved</param>
        /// <param name="flushAndEND">Indicates wheter everything is to be flushed or not</param>
        public void WriteIEEEBlock(string Command, object data, bool flushAndEND)
        {
            // Only byte[] and Int16[] are handled. Data of any other type matches neither branch,
            // and nothing is written.
            if (data is byte[])
            {
                byte[] binBlock = (byte[])data;
                List<byte> byteList = new List<byte>();

                // Header example: 300 bytes gives numBytes "300" and numBytesLen "3", so the
                // prefix is Command + " #3300", followed directly by the raw bytes.
                string numBytes = binBlock.Length.ToString();
                string numBytesLen = numBytes.Length.ToString();
                string strCmd = Command + " #" + numBytesLen + numBytes;
                ASCIIEncoding encoding = new ASCIIEncoding();

                byteList.AddRange(encoding.GetBytes(strCmd));
                byteList.AddRange(binBlock);
                // Only this branch appends a newline after the data, and that byte counts toward
                // byteList.Count.
                byteList.Add((byte)'\n');

                int writeReturnCount = 0;
                try
                {
                    int status;
                    Stopwatch sw = Stopwatch.StartNew();
                    if (ForceAgilentVisa)
                    {
                        status = (int) AgVisa32.viWrite(m_InstrumentId, byteList.ToArray(), byteList.Count, out writeReturnCount);
                    }
                    else
                    {
                        status = (int)Visa32.viWrite(m_InstrumentId, byteList.ToArray(), byteList.Count, out writeReturnCount);
                    }
                    sw.Stop();

                    Log.Tracing("Duration of viWrite is:" + sw.Elapsed.ToString());

                    HandleReturnCode(status);
                }
                catch (VFInstrumentException ex)
                {
                    throw new VFInstrumentException("Could not write data bytes!" + ex.Message,ex);
                }

                // The flush runs only after a successful write, and its status is discarded.
                if (flushAndEND)
                {
                    Stopwatch sw = Stopwatch.StartNew();
                    if (ForceAgilentVisa)
                    {
                        AgVisa32.viFlush(m_InstrumentId, 2);
                    }
                    else
                    {
                        Visa32.viFlush(m_InstrumentId, 2);
                    }
                    sw.Stop();

                    Log.Tracing("Duration of viFlush is:" + sw.Elapsed.ToString());
                }

                // viWrite reports how many bytes it sent. Fewer than header, data and newline
                // combined raises an exception, after any requested flush.
                if (writeReturnCount < byteList.Count) throw new VFInstrumentException("Too many data for command " + Command);
           
            }
            else if (data is Int16[])
            {
                Int16[] shortArray = (Int16[])data;
                // Each Int16 takes two bytes, most significant first: 0x1234 is sent as 0x12 then
                // 0x34, and -1 as 0xFF 0xFF. The header counts bytes, so 150 values give "#3300".
                byte[] binBlock = new byte[shortArray.Length * 2];

                for (int i = 0; i < shortArray.Length; i++)
                {
                    binBlock[i * 2] = (byte)((shortArray[i] >> 8) & 0xFF);
                    binBlock[i * 2 + 1] = (byte)(shortArray[i] & 0xFF);
                }

                List<byte> byteList = new List<byte>();

                string numBytes = binBlock.Length.ToString();
                string numBytesLen = numBytes.Length.ToString();
                string strCmd = Command + " #" + numBytesLen + numBytes;
                ASCIIEncoding encoding = new ASCIIEncoding();
                byteList.AddRange(encoding.GetBytes(strCmd));
                // This branch adds no trailing newline and never flushes, whatever flushAndEND
                // says.
                byteList.AddRange(binBlock);

                int writeReturnCount = 0;
                try
                {
                    int status;
                    Stopwatch sw = Stopwatch.StartNew();
                    if (ForceAgilentVisa)
                    {
                        status = (int) AgVisa32.viWrite(m_InstrumentId, byteList.ToArray(), byteList.Count, out writeReturnCount);
                    }
                    else
                    {
                        status = (int)Visa32.viWrite(m_InstrumentId, byteList.ToArray(), byteList.Count, out writeReturnCount);
                    }
                    sw.Stop();

                    Log.Tracing("Duration of viWrite is:" + sw.Elapsed.ToString());

                    HandleReturnCode(status);
                }
                catch (VFInstrumentException ex)
                {
                    throw new VFInstrumentException("Could not write data bytes!" + ex.Message, ex);
                }

                // Same short-write check as the byte[] branch, against header plus data only.
                if (writeReturnCount < byteList.Count) throw new VFInstrumentException("Too many data for command " + Command);
            }
        }

        /// <summary>
        /// Reads IEEE block of data into a byte array from instrument
        /// </summary>
        /// <param name="type">The binary type into which the block data is converted</param>
        /// <param name="seekToBlock">Indicates wheter to seek at the beginning of binary block</param>
        /// <param name="flushToEND">Indicates wheter to flush all data until END</param>
        /// <returns>Returns the block data as an array of the requested type</returns>
        public object ReadIEEEBlock(IEEEBinaryType type, bool seekToBlock, bool flushToEND)
        {
            // Parses a block such as #3128 followed by 128 data bytes and a trailing character,
            // then converts the data to the requested type.
            ScanfReturn retVal = new ScanfReturn();

            // Reads two single characters. The first, expected to be '#', is discarded; the second
            // is the digit count, left in retVal.LengthOfLength. For #3128 this leaves '3'.
            for (int i = 0; i < 2; i++)
            {
                try
                {
                    retVal = ScanCharacter("%c");
                    HandleReturnCode(retVal.Code);
                }
                catch (VFInstrumentException ex)
                {
                    throw new VFInstrumentException("Could not read data" + ex.Message, ex);
                }
            }

            var numberOfBytes = (char)retVal.LengthOfLength;

            // For '3' this allocates three bytes. A non-digit makes int.Parse throw
            // FormatException, which is not wrapped as a VFInstrumentException.
            byte[] number = new byte[int.Parse(numberOfBytes.ToString())];

            try
            {
                int status;
                Stopwatch sw = Stopwatch.StartNew();
                if (ForceAgilentVisa)
                {
                    // The format is built from the digit count, e.g. %3c, and reads exactly that
                    // many characters, here "128".
                    status = (int) AgVisa32.viScanf(m_InstrumentId, "%" + numberOfBytes.ToString() + "c", number);
                }
                else
                {
                    status = (int)Visa32.viScanf(m_InstrumentId, "%" + numberOfBytes.ToString() + "c", number);
                }
                sw.Stop();

                Log.Tracing("Duration of viScanf is:" + sw.Elapsed.ToString());

                HandleReturnCode(status);
            }
            catch (VFInstrumentException ex)
            {
                throw new VFInstrumentException("Could not read data" + ex.Message, ex);
            }

            // The ASCII digits become the data length, so "128" allocates 128 bytes; a zero length
            // skips the read loop entirely.
            byte[] output = new byte[int.Parse(ByteArrayToString(number))];

            try
            {
                byte[] readBuffer = new byte[output.Length];
                int remainder = output.Length;



                // viBufRead may return fewer bytes than asked for, so reading repeats until the
                // full length has arrived. For 128 bytes, a first read of 100 goes to offset 0 and
                // leaves 28, which the next read places at offset 100. A read of zero or fewer
                // bytes aborts, reporting how many bytes had been received.
                while (remainder > 0)
                {
                    int readLength;
                    int status;
                    Stopwatch sw = Stopwatch.StartNew();
                    if (ForceAgilentVisa)
                    {
                        status = (int) AgVisa32.viBufRead(m_InstrumentId, readBuffer, remainder, out readLength);
                    }
                    else
                    {
                        status = (int)Visa32.viBufRead(m_InstrumentId, readBuffer, remainder, out readLength);
                    }
                    sw.Stop();

                    Log.Tracing("Duration of viBufRead is:" + sw.Elapsed.ToString());

                    HandleReturnCode(status);

                    if (readLength <= 0)
                    {
                        throw new VFInstrumentException("Unexpected length (" + (output.Length - remainder) + ") of block data");
                    }

                    Array.Copy(readBuffer, 0, output, output.Length - remainder, readLength);

                    remainder -= readLength;
                }

            }
            catch (VFInstrumentException ex)
            {
                throw new VFInstrumentException("Could not read data: " + ex.Message, ex);
            }

            try
            {
                // One more character after the data is consumed, such as a terminating newline, so
                // it is not left behind for the next read.
                retVal = ScanCharacter("%c");
                HandleReturnCode(retVal.Code);

            }
            catch (VFInstrumentException ex)
            {
                throw new VFInstrumentException("Could not read data" + ex.Message, ex);
            }

            if (type == Instruments.IEEEBinaryType.BinaryType_UI1)
            {
                // Raw bytes are returned unchanged for the unsigned byte type.
                return output;
            }
            else if (type == Instruments.IEEEBinaryType.BinaryType_I1)
            {
                sbyte[] signedBytes = new sbyte[output.Length];
                for (int i = 0; i < signedBytes.Length; i++)
                {
                    // Each byte is reinterpreted as signed, so 0xFF becomes -1.
                    signedBytes[i] = (sbyte)output[i];
                }
                return signedBytes;
            }
            else if (type == Instruments.IEEEBinaryType.BinaryType_I2)
            {
                // Bytes are taken in pairs, most significant first. Bytes 0x01, 0x02 are swapped
                // before BitConverter.ToInt16, which on a little-endian host gives 0x0102 = 258.
                short[] words = new short[output.Length / 2];
                int j = 0;

                for (int i = 0; i < output.Length; i += 2)
                {
                    words[j++] = BitConverter.ToInt16(new byte[] { output[i + 1], output[i] }, 0);
                }
                return words;
            }

            // Any other IEEEBinaryType is rejected only after the whole block has been read.
            throw new NotImplementedException();

        }

        /// <summary>
        /// Reads one character with the given format into a byte. The status and that byte are
        /// returned together, with the byte stored in LengthOfLength whatever the caller uses it
        /// for.
        /// </summary>
        private ScanfReturn ScanCharacter(string readFormat)
        {
            ScanfReturn retVal = new ScanfReturn();
            byte argC;

            Stopwatch sw = Stopwatch.StartNew();
            if (ForceAgilentVisa)
            {
                retVal.Code = (int) AgVisa32.viScanf(m_InstrumentId, readFormat, out argC);
            }
            else
            {
                retVal.Code = (int) Visa32.viScanf(m_InstrumentId, readFormat, out argC);
            }
            sw.Stop();

            Log.Tracing("Duration of viScanf is:" + sw.Elapsed.ToString() + " with length " + argC.ToString());

            retVal.LengthOfLength = argC;

            return retVal;
        }

        /// <summary>
        /// Writes a command to an instrument
        /// </summary>
        /// <param name="data">String containing data to be written</param>
        /// <param name="flushAndEND">Indicates wheter everything is to be flushed or not</param>
        public void WriteString(string data, bool flushAndEND)
        {
            try
            {
                int status;
                Stopwatch sw = Stopwatch.StartNew();
                if (ForceAgilentVisa)
                {
                    // Each embedded newline becomes the two characters backslash and n, so the
                    // single newline appended at the end is the only raw newline in the text
                    // passed to viPrintf.
                    status = (int) AgVisa32.viPrintf(m_InstrumentId, data.Replace("\n", "\\n") + "\n");
                }
                else
                {
                    status = Visa32.viPrintf(m_InstrumentId, data.Replace("\n", "\\n") + "\n"); 
                }
                sw.Stop();

                Log.Tracing("Duration of viPrintf is:" + sw.Elapsed.ToString());
                
                HandleReturnCode(status);
            }
            catch (VFInstrumentException ex)
            {
                // The message names the command and the handle, so a failed write can be tied to
                // its session.
                throw new VFInstrumentException("Could not write data. Command: \"" + data + "\", Instrument ID: " + m_InstrumentId + ", Inner Exception: " + ex.Message, ex);
            }

            // The flush happens only when the write above did not throw, and its status is
            // discarded.
            if (flushAndEND)
            {
                Stopwatch sw = Stopwatch.StartNew();
                if (ForceAgilentVisa)
                {
                    AgVisa32.viFlush(m_InstrumentId, 2);
                }
                else
                {
                    Visa32.viFlush(m_InstrumentId, 2);
                }
                sw.Stop();

                Log.Tracing("Duration of viFlush is:" + sw.Elapsed.ToString());
            }
        }

        /// <summary>
        /// Reads a string from instrument
        /// </summary>
        /// <returns>Returns a string containing read data</returns>
        public string ReadString()
        {
            return ReadString(100000); // 100 kB is a reasonable guess, and not a hard limit. ReadString reads in chunks of this size, and keeps going until it's read everything into a StringBuilder.
        }

        public string ReadString(int expectedSize)
        {
            // stringBuilder is a chunk buffer handed to viScanf, and returnString collects the
            // chunks. retCount starts at the chunk capacity and is passed by reference as the %#t
            // size, so VISA reads at most that many characters and writes back how many it read.
            StringBuilder stringBuilder = new StringBuilder(expectedSize);
            StringBuilder returnString = new StringBuilder();
            int retCount = stringBuilder.Capacity;

            try
            {
                // A read that fills the buffer means more text may follow, so the loop reads
                // again. With capacity 100 and a 150-character reply, the first pass returns 100
                // and loops; the second returns 50 and stops.
                do
                {
                    int ret;
                    Stopwatch sw = Stopwatch.StartNew();
                    if (ForceAgilentVisa)
                    {
                        ret = (int) AgVisa32.viScanf(m_InstrumentId, "%#t", ref retCount, stringBuilder);
                    }
                    else
                    {
                        ret = (int)Visa32.viScanf(m_InstrumentId, "%#t", ref retCount, stringBuilder);
                    }
                    sw.Stop();

                    Log.Tracing("Duration of viScanf is:" + sw.Elapsed.ToString());

                    HandleReturnCode(ret);
                    returnString.Append(stringBuilder.ToString());
                    // Emptying the chunk buffer keeps the text already appended from being
                    // appended again on the next pass.
                    stringBuilder.Remove(0, stringBuilder.Length);
                } while (retCount > stringBuilder.Capacity - 1);
            }
            catch (VFInstrumentException ex)
            {
                throw new VFInstrumentException("Could not read data" + ex.Message, ex);
            }

            // Only one trailing newline is removed, so "1.5\n" becomes "1.5"; an empty reply stays
            // empty.
            if (returnString.Length > 0 && returnString[returnString.Length - 1] == '\n')
                returnString.Remove(returnString.Length - 1, 1);

            return returnString.ToString();
        }
    }
}
