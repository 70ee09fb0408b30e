/*
 * Gives a VISA session a text-and-binary command interface for a test instrument. After most
 * writes and queries it reads the instrument's error queue and turns any reported error into an
 * exception. VFVisaInstrument owns one VFVisa32 session, which exists only between Connect and
 * Disconnect; nearly every I/O method quietly returns a default value while not connected.
 * SendCommand goes through a Transaction object that calls back into SendCommandInternal, and
 * VisaWriteString refuses queries while that transaction is active. Public I/O methods lock on the
 * instance. VFVisaInstrumentChannel forwards everything to a parent VFVisaInstrument, so all
 * channels share one session, error queue and transaction.
 */
using System;
using System.Collections.Generic;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Logging;
using System.Globalization;
using System.Threading;
using TelbeRen.ValiFrame.Instruments;
using System.Diagnostics;

namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>
    /// Per-channel view of a shared VFVisaInstrument. Every member except Channel, Name and the
    /// three connection-policy flags forwards to the parent, so state set through one channel is
    /// seen by all channels and by the parent.
    /// </summary>
    public class VFVisaInstrumentChannel : IVFInstrument
    {
        /// <summary>
        /// Only used to build Name; commands sent through this channel are passed to the parent
        /// unchanged, so the caller must encode the channel in the command text.
        /// </summary>
        protected int m_Channel;
        protected VFVisaInstrument m_Parent;

        /// <summary>
        /// The parent is not checked here; every forwarding member dereferences it, so a null
        /// parent fails on first use rather than at construction.
        /// </summary>
        public VFVisaInstrumentChannel( VFVisaInstrument parentInstrument, int channel )
        {
            m_Parent = parentInstrument;
            m_Channel = channel;
        }

        public int Channel
        {
            get { return m_Channel; }
        }

        #region IVFInstrument Members

        public bool Connected
        {
            get
            {
                return m_Parent.Connected;
            }
        }

        public string Options
        {
            get
            {
                return m_Parent.Options;
            }
        }

        public bool IsTransactionActive()
        {
            return m_Parent.IsTransactionActive();
        }

        public void BeginTransaction()
        {
            m_Parent.BeginTransaction();
        }

        public void ExecuteTransaction()
        {
            m_Parent.ExecuteTransaction();
        }

        public void ClearTransaction()
        {
            m_Parent.ClearTransaction();
        }

        public void SendCommand( string command )
        {
            m_Parent.SendCommand( command );
        }

        /// <summary>
        /// Despite the name, the data is sent as an IEEE binary block through the parent's
        /// SendBlock, not as a plain command.
        /// </summary>
        public void SendCommand( string command, byte[] data )
        {
            m_Parent.SendBlock( command, data );
        }

        public void SendBlock( string command, byte[] data )
        {
            m_Parent.SendBlock( command, data );
        }

        public void SendBlock( string command, short[] data )
        {
            m_Parent.SendBlock( command, data );
        }

        public void SendBlock( string command, ushort[] data )
        {
            m_Parent.SendBlock( command, data );
        }

        public bool QueryBool( string parameter, string query )
        {
            return m_Parent.QueryBool( parameter, query );
        }

        public double QueryDouble( string parameter, string query )
        {
            return m_Parent.QueryDouble( parameter, query );
        }

        public double[] QueryDoubleArray( string parameter, string query )
        {
            return m_Parent.QueryDoubleArray( parameter, query );
        }

        public int QueryInt( string parameter, string query )
        {
            return m_Parent.QueryInt( parameter, query );
        }
        public byte[] QueryUInt8Array( string parameter, string query )
        {
            return m_Parent.QueryUInt8Array( parameter, query );
        }
        
        public sbyte[] QueryInt8Array( string parameter, string query )
        {
            return m_Parent.QueryInt8Array( parameter, query );
        }

        public short[] QueryInt16Array( string parameter, string query )
        {
            return m_Parent.QueryInt16Array( parameter, query );
        }

        public string QueryString( string query )
        {
            return m_Parent.QueryString( query );
        }

        public bool DoNotConnect
        {
            get
            {
                return m_Parent.DoNotConnect;
            }
            set
            {
                m_Parent.DoNotConnect = value;
            }
        }
        #endregion

        #region IVFObject members

        public string Name
        {
            get
            {
                // Appends the channel number to the parent's name, e.g. parent "Scope" with
                // channel 2 gives "ScopeChannel2".
                return m_Parent.Name + "Channel" + m_Channel;
            }
        }

        public virtual string Description
        {
            get
            {
                return m_Parent.Description;
            }

            set
            {
                m_Parent.Description = value;
            }
        }

        #endregion

        #region IVFInstrument Members

        public string Address
        {
            get { return m_Parent.Address; }
            set { m_Parent.Address = value; }
        }

        public TimeSpan TimeOut
        {
            get { return m_Parent.TimeOut; }
            set { m_Parent.TimeOut = value; }
        }

        public string Model
        {
            get { return m_Parent.Model; }
        }

        public string Company
        {
            get { return m_Parent.Company; }
        }

        public string DriverRevision
        {
            get { return m_Parent.DriverRevision; }
        }

        public string InstrumentRevision
        {
            get { return m_Parent.InstrumentRevision; }
        }

        public List<RevisionInfo> RequiredRevisions
        {
            get { return m_Parent.RequiredRevisions; }
        }

        public string SerialNumber
        {
            get { return m_Parent.SerialNumber; }
        }

        public string DllName
        {
            get
            {
                return m_Parent.DllName;
            }
            set
            {
                m_Parent.DllName = value;
            }
        }

        public void Connect( string address, TimeSpan timeOut, bool queryIdentity, bool performReset )
        {
            m_Parent.Connect( address, timeOut, queryIdentity, performReset );
        }

        /// <summary>
        /// The three connection-policy flags below are fixed per channel and not taken from the
        /// parent; subclasses can override them.
        /// </summary>
        public virtual bool ConnectionCheckSequentialRequired
        {
            get
            {
                return false;
            }
        }

        public virtual bool ConnectionOnDemandAllowed
        {
            get
            {
                return false;
            }
        }

        public virtual bool ConnectionAtStartupRequired
        {
            get
            {
                return true;
            }
        }

        public void Reset()
        {
            m_Parent.Reset();
        }

        public void Clear()
        {
            m_Parent.Clear();
        }

        public bool SelfTest()
        {
            return m_Parent.SelfTest();
        }

        public bool CheckInstrumentRevision( bool showLog, out string errorMsg )
        {
            return m_Parent.CheckInstrumentRevision( showLog, out errorMsg );
        }

        public virtual string[] GetRequiredInstrumentRevisions()
        {
            return m_Parent.GetRequiredInstrumentRevisions();
        }

        public string[] GetRequiredInstrumentRevisions( string model )
        {
            return m_Parent.GetRequiredInstrumentRevisions( model );
        }

        public bool Identify()
        {
            return m_Parent.Identify();
        }

        public virtual void Disconnect()
        {
            m_Parent.Disconnect();
        }

        public void ClearErrorQueue()
        {
            m_Parent.ClearErrorQueue();
        }

        public void CheckForError()
        {
            m_Parent.CheckForError();
        }

        #endregion IVFInstrument Members

        /// <summary>
        /// Settings are loaded into and stored from the parent, so two channels of one parent read
        /// and write the same settings.
        /// </summary>
        public bool GetSettings( string registryParentKey )
        {
            return m_Parent.GetSettings( registryParentKey );
        }

        public bool StoreSettings( string registryParentKey )
        {
            return m_Parent.StoreSettings( registryParentKey );
        }

    }

    /// <summary>
    /// Element type handed to VFVisa32.ReadIEEEBlock; the query methods cast the returned object to
    /// byte[], sbyte[] or short[] to match UI1, I1 and I2.
    /// </summary>
    public enum IEEEBinaryType
    {
        BinaryType_UI1 = 0,
        BinaryType_I1 = 1,
        BinaryType_I2 = 2
    }

    public class VFVisaInstrument : VFBaseInstrument
    {
        /// <summary>
        /// Created in Connect and set back to null in Disconnect; methods that call it without a
        /// Connected guard need a prior successful Connect.
        /// </summary>
        protected VFVisa32 m_Visa = null;
        /// <summary>
        /// Created once in the constructor and cleared on Connect, Disconnect, Clear and Reset, so
        /// no pending commands survive those operations.
        /// </summary>
        private Transaction m_Transaction;
        /// <summary>
        /// Filled by UpdateLastErrorString with the first error read in the most recent poll; stays
        /// "No Error" until the first poll.
        /// </summary>
        protected string m_LastErrorString = "No Error";
        /// <summary>
        /// Compared with Contains rather than equality, so a response that merely includes this
        /// text counts as "no error".
        /// </summary>
        protected string m_DefaultNoErrorString  = "0,\"No error\"";
        /// <summary>
        /// The special value "[STB]" makes UpdateLastErrorString read the status byte instead of
        /// sending this query.
        /// </summary>
        protected string m_ErrorQueryString     = "SYST:ERR?";

        public string ErrorQueryString 
        {
            get
            {
                return m_ErrorQueryString;
            }

            set
            {
                m_ErrorQueryString = value;
            }
        }

        public string DefaultNoErrorString 
        {
            get
            {
                return m_DefaultNoErrorString;
            }

            set
            {
                m_DefaultNoErrorString = value;
            }
        }

        #region Constructors
        public VFVisaInstrument()
            : this("Visa Instrument")
        {
        }

        public VFVisaInstrument( string instrument )
            : base( instrument )
        {
            m_Transaction = new Transaction( SendCommandInternal );
        }
        #endregion

        #region IVFInstrument members

        /// <summary>
        /// While connected the value is read back from the VISA session; otherwise the stored value
        /// is returned, and the setter always updates the stored value so Connect can apply it to a
        /// new session.
        /// </summary>
        public override TimeSpan TimeOut
        {
            get
            {

                if (Connected && m_Visa != null)
                    return m_Visa.GetTimeout();
                else
                    return this.m_timeOut.Value;

            }

            set
            {

                // update to timeout here dont want to update VISA timeout and waitAndSee
                // timeout independently

                if (Connected && m_Visa != null)
                    m_Visa.SetTimeout(value);

                // update standard value anyway
                this.m_timeOut.Value = value;
            }
        }

        /// <summary>
        /// Builds only the "#&lt;digit count&gt;&lt;length&gt;" prefix from the string's length,
        /// without the data. For a 1234-character string, lengthDigits is "1234", its length is 4,
        /// so the result is "#41234"; an empty string gives "#10".
        /// </summary>
        static public string CreateIEEEBlockHeader( string sequenceString )
        {
            string lengthDigits = (sequenceString.Length).ToString();
            return "#" + (lengthDigits.Length).ToString() + lengthDigits;
        }

        /// <summary>
        /// base.Connect runs first; if a session is already open it is kept when on-demand
        /// connection is allowed, otherwise it is closed and a new one is opened.
        /// </summary>
        public override void Connect(string address, TimeSpan timeOut, bool queryIdentity, bool performReset)
        {
            base.Connect(address, timeOut, queryIdentity, performReset);

            if (Connected)
            {
                if ( ConnectionOnDemandAllowed == true )
                    return;

                Disconnect();
            }

            try
            {
                // When forcing the Agilent VISA library fails, the flag is cleared for the whole
                // process and creation is retried once; any other construction failure is
                // rethrown.
                try
                {
                    m_Visa = new VFVisa32();
                }
                catch( Exception ex )
                {
                    if( VFVisa32.ForceAgilentVisa )
                    {
                        VFVisa32.ForceAgilentVisa = false;
                        VFLogger.Instance.Warning( "AgVisa32.dll not available or not working properly.", ex );
                        m_Visa = new VFVisa32();
                    }
                    else
                        throw ex;
                }

                // The address and TimeOut are passed on open; TimeOut still reports the stored
                // value here because m_Connected has not been set yet.
                m_Visa.Connect(m_address.ToString(), TimeOut);

                // A zero or negative stored timeout leaves the session's own timeout unchanged.
                if (m_timeOut.Value.TotalMilliseconds > 0)
                    m_Visa.SetTimeout(m_timeOut.Value);

                // Raw socket resources need '\n' as the read terminator; the address is
                // upper-cased so "::socket" in any case matches.
                if (m_address.ToString().ToUpper().EndsWith("::SOCKET"))
                    m_Visa.SetTerminationCharacter('\n');

                // Runs before m_Connected is set; this works because QueryInstrumentInfoFromIdn
                // writes through VisaWriteString and does not check Connected.
                QueryInstrumentInfoFromIdn();

                // Must be set before ClearErrorQueue, because UpdateLastErrorString returns at
                // once while Connected is false and the queue would not be drained.
                m_Connected = true;

                m_Transaction.Clear();
                ClearErrorQueue();
            }
            catch (VFInstrumentConnectionException ex)
            {
                if( ex.InnerException != null )
                    throw new VFInstrumentConnectionException( "Could not connect to " + Company + " " + Model + " at " + Address + ". " + ex.InnerException.Message, ex );
                else
                    throw new VFInstrumentConnectionException( "Could not connect to " + Company + " " + Model + " at " + Address + ". " + ex.Message, ex );
            }

        }

        /// <summary>
        /// The session is closed only when connected, but the field, flag and transaction are reset
        /// every time, so a second call does nothing further.
        /// </summary>
        public override void Disconnect()
        {
            base.Disconnect();

            if (Connected && m_Visa != null)
            {
                m_Visa.Disconnect();
            }

            m_Visa = null;
            m_Connected = false;
            m_Transaction.Clear();
        }

        /// <summary>
        /// Reads the error queue until a response contains DefaultNoErrorString, keeping the first
        /// response. Example: queue "-113,...", "-222,...", then the no-error string; the first
        /// read keeps "-113,...", the loop reads "-222,..." and then the no-error reply, and
        /// m_LastErrorString ends as "-113,...".
        /// </summary>
        protected void UpdateLastErrorString()
        {
            if( this.Connected == false )
                return;

            Stopwatch sw = Stopwatch.StartNew();

            if (this.ErrorQueryString != "[STB]")
            {
                int maxIt = 100;

                // The error query contains '?', so VisaWriteString throws here if a transaction is
                // active.
                VisaWriteString( m_ErrorQueryString, true );

                m_LastErrorString = m_Visa.ReadString();
                if (!m_LastErrorString.Contains( this.DefaultNoErrorString ))
                {
                    string cur = "";
                    // Gives up after at most 100 further reads, reporting the first error kept, so
                    // an instrument that never reports "no error" cannot loop forever.
                    do
                    {
                        VisaWriteString( m_ErrorQueryString, true );
                        cur = m_Visa.ReadString();
                        if (m_LastErrorString == "")
                            m_LastErrorString = cur;
                        maxIt--;
                    }
                    while (!cur.Contains( this.DefaultNoErrorString ) && (maxIt > 0));
                    if (maxIt == 0)
                        throw new ApplicationException( "It was expected to receive " + this.DefaultNoErrorString + " but the instrument " + this.Name + " was sending " + m_LastErrorString + "." );
                }
            }
            else
            {
                // In status-byte mode the status byte becomes the error text and *CLS is sent; a
                // failing *CLS is only logged, so the method still returns normally.
                m_LastErrorString = m_Visa.ReadSTB();
                try
                {
                    Log.Internal( "Sending device clear" );
                    VisaWriteString( "*CLS", true );
                }
                catch (Exception e)
                {
                    Log.Critical( e );
                    Log.Critical( "Could not clear device" );

                }
            }

            sw.Stop();
            Log.Tracing( "Duration of receiving the most recent error message " + m_ErrorQueryString + " from the instrument is: " + sw.Elapsed.ToString() );
        }

        /// <summary>
        /// Reads the queue and drops the result; callers use this to start with an empty queue,
        /// e.g. right after Connect.
        /// </summary>
        public override void ClearErrorQueue()
        {
            lock (this)
            {
                UpdateLastErrorString();
            }
        }

        /// <summary>
        /// The lock is re-entrant, so callers already holding it, such as SendCommandInternal, can
        /// call this. Any text lacking DefaultNoErrorString throws. Code -113 becomes a
        /// missing-options message when option attributes exist, otherwise "not supported"; every
        /// other error becomes VFInstrumentException.
        /// </summary>
        public override void CheckForError()
        {
            lock (this)
            {
                UpdateLastErrorString();
                
                if (!m_LastErrorString.Contains(this.DefaultNoErrorString))
                {
                    List<InstrumentOptionAttribute> options = GetInstrumentOptionAttributes();
                    if (options.Count > 0)
                    {
                        if (m_LastErrorString.Contains("-113") ||
                                    m_LastErrorString.Contains("This entry isn't a valid selection"))
                        {
                            throw new VFInstrumentCommandNotSupportedException(this.Name + ": 'Missing option(s): " + ConvertOptionListToString(options) + "'");
                        }
                    }
                    if (m_LastErrorString.Contains("-113"))
                    {
                        throw new VFInstrumentCommandNotSupportedException(this.Name + ": 'Instrument Command Not Supported (" + m_LastErrorString + ")'");
                    }
                    throw new VFInstrumentException(this.Name + ": '" + m_LastErrorString + "'");
                }
            }
        }

        public bool IsTransactionActive()
        {
            return m_Transaction.TransactionActive;
        }

        public void BeginTransaction()
        {
            m_Transaction.Begin();
        }

        public void ExecuteTransaction()
        {
            m_Transaction.End();
        }

        public void ClearTransaction()
        {
            m_Transaction.Clear();
        }

        /// <summary>
        /// Has no Connected guard and calls m_Visa directly, so it throws if called before Connect.
        /// </summary>
        public void EnableTerminationCharacter(bool enable)
        {
            m_Visa.EnableTerminationCharacter(enable);
        }

        /// <summary>
        /// Always goes through the Transaction object; the write and error check happen when it
        /// calls SendCommandInternal.
        /// </summary>
        public void SendCommand( string command )
        {
            m_Transaction.SendCommand( command );
        }

        /// <summary>
        /// Callback given to the Transaction. It writes with m_Visa directly rather than
        /// VisaWriteString, so it skips the pending-transaction query check, then checks the error
        /// queue and adds the command text to any error.
        /// </summary>
        private void SendCommandInternal( string command )
        {
            if( !Connected )
                return;

            lock( this )
            {
                Stopwatch sw = Stopwatch.StartNew();

                m_Visa.WriteString( command, true );

                sw.Stop();
                LogCommand( command, sw.Elapsed );

                try
                {
                    CheckForError();
                }
                catch( VFInstrumentException ex )
                {
                    throw new VFInstrumentException( ex.Message + " from command '" + command + "'", ex );
                }
            }
        }

        /// <summary>
        /// Only place the transaction rule is enforced; SendCommandInternal, SendBlock and the
        /// error-queue read bypass or precede it.
        /// </summary>
        void VisaWriteString( string data, bool flushAndEND )
        {
            if (IsTransactionActive() && ContainsQuery( data ))
                throw new System.Exception( "Executing a query while a transaction is pending is dangerous. Please execute the transaction." );

            m_Visa.WriteString( data, flushAndEND );
        }

        /// <summary>
        /// Any '?' counts, including one inside a quoted argument, e.g. DISP:TEXT 'ok?' is treated
        /// as a query.
        /// </summary>
        bool ContainsQuery( string data )
        {
            return data.Contains( "?" );
        }

        /// <summary>
        /// Writes at once without the Transaction and without reading the error queue, so errors
        /// from this command surface on the next checked call; a command with '?' is still rejected
        /// during a transaction.
        /// </summary>
        public void SendCommandWithoutErrorQuery(string command)
        {
            if (!Connected)
                return;

            lock (this)
            {
                Stopwatch sw = Stopwatch.StartNew();

                VisaWriteString( command, true );

                sw.Stop();
                LogCommand( command, sw.Elapsed );
            }
        }

        /// <summary>
        /// Writes the command plus data as an IEEE block directly to the session, outside any
        /// transaction, then checks the error queue and adds the command to the message. The
        /// short[] and ushort[] overloads below do the same for other element types.
        /// </summary>
        public virtual void SendBlock( string command, byte[] data )
        {
            if( !Connected )
                return;

            lock (this)
            {
                Stopwatch sw = Stopwatch.StartNew();

                m_Visa.WriteIEEEBlock( command, data, true );

                sw.Stop();
                LogBlock( command, sw.Elapsed );

                try
                {
                    CheckForError();
                }
                catch( VFInstrumentException ex )
                {
                    throw new VFInstrumentException( ex.Message + " from command '" + command + "'", ex );
                }
            }
        }

        public virtual void SendBlock( string command, short[] data )
        {
            if( !Connected )
                return;

            lock (this)
            {
                Stopwatch sw = Stopwatch.StartNew();

                m_Visa.WriteIEEEBlock( command, data, true );

                sw.Stop();
                LogBlock( command, sw.Elapsed );

                try
                {
                    CheckForError();
                }
                catch( VFInstrumentException ex )
                {
                    throw new VFInstrumentException( ex.Message + " from command '" + command + "'", ex );
                }
            }
        }

        public void SendBlock(string command, ushort[] data)
        {
            if (!Connected)
                return;

            lock (this)
            {
                Stopwatch sw = Stopwatch.StartNew();

                m_Visa.WriteIEEEBlock( command, data, true );

                sw.Stop();
                LogBlock( command, sw.Elapsed );

                try
                {
                    CheckForError();
                }
                catch( VFInstrumentException ex )
                {
                    throw new VFInstrumentException( ex.Message + " from command '" + command + "'", ex );
                }
            }
        }
        /// <summary>
        /// Writes the query, reads the reply and checks the error queue. If that check throws
        /// anything, it waits 500 ms, sends and reads once more and checks again; a second
        /// VFInstrumentException is rewrapped with the query text. Returns "" while not connected.
        /// </summary>
        public virtual string QueryString( string query )
        {
            if( !Connected )
                return "";

            string ret;

            lock (this)
            {
                Stopwatch sw = Stopwatch.StartNew();

                VisaWriteString( query, true );
                ret = m_Visa.ReadString();

                sw.Stop();
                try
                {
                    CheckForError();
                }
                catch (Exception)
                {
                    Thread.Sleep(500);
                    // Start resumes the stopwatch, so the logged time covers both attempts but not
                    // the 500 ms pause.
                    sw.Start();

                    VisaWriteString( query, true );
                    ret = m_Visa.ReadString();

                    sw.Stop();
                    try
                    {
                        CheckForError();
                    }
                    catch( VFInstrumentException ex )
                    {
                        throw new VFInstrumentException( ex.Message + " from query '" + query + "'", ex );
                    }

                }
                // Logged only when one of the two attempts passed the error check.
                LogQuery( query, sw.Elapsed );

            }

            return ret;
        }

        /// <summary>
        /// Same single retry as QueryString(string), but passes expectedSize to both reads.
        /// </summary>
        public virtual string QueryString( string query , int expectedSize)
        {
            if (!Connected)
                return "";

            string ret;

            lock (this)
            {
                Stopwatch sw = Stopwatch.StartNew();

                VisaWriteString( query, true );
                ret = m_Visa.ReadString(expectedSize);

                sw.Stop();
                try
                {
                    CheckForError();
                }
                catch (Exception)
                {
                    Thread.Sleep(500);
                    sw.Start();

                    VisaWriteString( query, true );
                    ret = m_Visa.ReadString(expectedSize);

                    sw.Stop();
                    try
                    {
                        CheckForError();
                    }
                    catch (VFInstrumentException ex)
                    {
                        throw new VFInstrumentException(ex.Message + " from query '" + query + "'", ex);
                    }

                }
                LogQuery( query, sw.Elapsed );

            }

            return ret;
        }

        /// <summary>
        /// No error check and no retry; errors left in the queue surface on the next checked call.
        /// </summary>
        public string QueryStringWithoutErrorQuery(string query)
        {
            if (!Connected)
                return "";

            string ret;

            lock (this)
            {
                Stopwatch sw = Stopwatch.StartNew();

                VisaWriteString( query, true );
                ret = m_Visa.ReadString();

                sw.Stop();
                LogQuery( query, sw.Elapsed );
            }

            return ret;
        }

        /// <summary>
        /// Parses with the invariant culture, so "1.5E+3" gives 1500 on any system locale. Every
        /// failure, including instrument errors from QueryString, becomes an ApplicationException
        /// naming the parameter. Returns 0 while not connected.
        /// </summary>
        public double QueryDouble( string parameter, string query )
        {
            double ret = 0;

            if (Connected)
            {
                try
                {

                    lock (this)
                        ret = Double.Parse( QueryString( query ), CultureInfo.InvariantCulture );

                }
                catch (Exception e)
                {
                    throw new ApplicationException( Name + ": " + "Could not query " + parameter + ".", e );
                }
            }

            return ret;
        }

        /// <summary>
        /// Splits the reply on commas and parses each field, e.g. "1.0,2.5,-3" gives {1.0, 2.5,
        /// -3.0}; an empty reply yields one empty field, which fails to parse. Returns an empty
        /// array while not connected.
        /// </summary>
        public double[] QueryDoubleArray( string parameter, string query )
        {
            double[] ret = new double[0];

            if (Connected)
            {
                try
                {
                    string[] s;
                    lock (this)
                    {
                        s = QueryString( query ).Split( ',' );
                        ret = new double[s.Length];

                        for (int i = 0; i < ret.Length; i++)
                        {
                            ret[i] = Double.Parse( s[i], CultureInfo.InvariantCulture );
                        }
                    }
                }
                catch (Exception e)
                {
                    throw new ApplicationException( Name + ": " + "Could not query " + parameter + ".", e );
                }
            }

            return ret;
        }

        /// <summary>
        /// Query failures and parse failures get separate messages; the second shows the raw reply.
        /// Int32.Parse accepts a sign and surrounding whitespace such as a trailing newline, but
        /// "1.0" fails. Returns 0 while not connected.
        /// </summary>
        public int QueryInt( string parameter, string query )
        {
            int ret = 0;

            if (Connected)
            {
                string res = "";
                try
                {
                    lock (this)
                        res = QueryString( query );
                }
                catch (Exception e)
                {
                    throw new ApplicationException( Name + ": " + "Could not query '" + parameter + "'.", e );
                }

                try
                {
                    ret = Int32.Parse( res, CultureInfo.InvariantCulture );
                }
                catch (Exception e)
                {
                    throw new ApplicationException( Name + ": " + "Result '" + res + "' is not an integer.", e );
                }
            }

            return ret;
        }

        /// <summary>
        /// True when the reply contains "1" anywhere: "1" and "10" give true, "0" gives false.
        /// Query errors propagate unwrapped. Returns false while not connected.
        /// </summary>
        public bool QueryBool( string parameter, string query )
        {
            if( !Connected )
                return false;

            lock (this)
            {
                string res = QueryString( query );
                if (res.Contains( "1" ))
                    return true;
                else
                    return false;
            }
        }

        /// <summary>
        /// Reads the reply as an IEEE block of unsigned bytes and checks the error queue after
        /// reading. Instrument errors are rewrapped with the query; other failures become
        /// ApplicationException. While not connected it returns a one-element array holding 0.
        /// QueryInt8Array and QueryInt16Array follow the same steps.
        /// </summary>
        public byte[] QueryUInt8Array( string parameter, string query )
        {
            byte[] ret = new byte[1];

            if (Connected)
            {
                try
                {
                    lock (this)
                    {
                        Stopwatch sw = Stopwatch.StartNew();

                        VisaWriteString( query, true );
                        ret = (byte[])m_Visa.ReadIEEEBlock( IEEEBinaryType.BinaryType_UI1, true, true );

                        sw.Stop();
                        LogQuery( query, sw.Elapsed );

                        CheckForError();
                    }
                }
                catch( VFInstrumentException ex )
                {
                    throw new VFInstrumentException( ex.Message + " from query '" + query + "'", ex );
                }
                catch( Exception e )
                {
                    throw new ApplicationException( Name + ": " + "Could not query " + parameter + ".", e );
                }
            }

            return ret;

        }

        public sbyte[] QueryInt8Array( string parameter, string query )
        {
            sbyte[] ret = new sbyte[1];


            if (Connected)
            {
                try
                {
                    lock (this)
                    {
                        Stopwatch sw = Stopwatch.StartNew();

                        VisaWriteString( query, true );
                        ret = (sbyte[])m_Visa.ReadIEEEBlock( IEEEBinaryType.BinaryType_I1, true, true );

                        sw.Stop();
                        LogQuery( query, sw.Elapsed );

                        CheckForError();
                    }
                }
                catch( VFInstrumentException ex )
                {
                    throw new VFInstrumentException( ex.Message + " from query '" + query + "'", ex );
                }
                catch( Exception e )
                {
                    throw new ApplicationException( Name + ": " + "Could not query " + parameter + ".", e );
                }
            }


            return ret;
        }

        public short[] QueryInt16Array( string parameter, string query )
        {
            short[] ret = new short[1];

            if (Connected)
            {
                try
                {
                    lock (this)
                    {
                        Stopwatch sw = Stopwatch.StartNew();

                        VisaWriteString( query, true );
                        ret = (short[])m_Visa.ReadIEEEBlock( IEEEBinaryType.BinaryType_I2, true, true );

                        sw.Stop();
                        LogQuery( query, sw.Elapsed );

                        CheckForError();
                    }
                }
                catch( VFInstrumentException ex )
                {
                    throw new VFInstrumentException( ex.Message + " from query '" + query + "'", ex );
                }
                catch( Exception e )
                {
                    throw new ApplicationException( Name + ": " + "Could not query " + parameter + ".", e );
                }
            }

            return ret;


        }
        #endregion IVFInstrument members

        #region IVFInstrument members

        /// <summary>
        /// Refreshes company, model, serial number and revision from *IDN? only when the base check
        /// passes.
        /// </summary>
        public override bool Identify()
        {

            if (base.Identify() == false)
                return false;

            QueryInstrumentInfoFromIdn();

            return true;

        }

        /// <summary>
        /// Has no Connected guard and needs an open session. Updates the fields only if the reply
        /// splits into exactly four comma-separated parts. For example, "Maker,Model9,SN42,2.0"
        /// sets company "Maker" and revision "2.0"; a reply with a comma inside a field gives five
        /// parts and changes nothing.
        /// </summary>
        public void QueryInstrumentInfoFromIdn()
        {
            Stopwatch sw = Stopwatch.StartNew();

            VisaWriteString( "*IDN?", true );

            string[] idn = m_Visa.ReadString().Split( ',' );

            sw.Stop();
            Log.Tracing( "Duration of query *IDN?" + String.Format( " to the instrument is: {0}", sw.Elapsed ) );

            if (idn.Length == 4)
            {
                m_company.Value = idn[0].Trim();
                m_model.Value = idn[1].Trim();
                m_serialNumber.Value = idn[2].Trim();
                m_instrumentRevision.Value = idn[3].Trim();
            }
        }

        /// <summary>
        /// A zero from *TST? and a non-zero result whose error text splits into code and message
        /// both return true. Any exception, including a reply or error text that cannot be parsed,
        /// is logged and returns false.
        /// </summary>
        public override bool SelfTest()
        {

            if (base.SelfTest() == false)
                return false;

            // perform selftest
            try
            {
                Log.Internal( "Starting selftest" );

                int selfTestValue = 0;
                string selfTestMsg = "";

                int result = QueryInt( "Selftest", "*TST?" );
                if (result != 0)
                {
                    UpdateLastErrorString();
                    // Expects "code,message" text, e.g. "-330,\"Self-test failed\"" gives value
                    // -330; text without a comma makes msg[1] throw, which ends in the catch
                    // below.
                    string[] msg = LastErrorString.Split( ',' );
                    selfTestValue = int.Parse( msg[0] );
                    selfTestMsg = msg[1];
                    Log.Info( string.Format( "Selftest result: {0}; selftest message: {1}", selfTestValue, selfTestMsg ) );
                    return true;
                }
            }
            catch (Exception ex2)
            {
                Log.Critical( ex2 );
                UpdateLastErrorString();
                Log.Critical( "Could not perform selftest. " + LastErrorString );
                return false;
            }

            return true;
        }

        /// <summary>
        /// Pending transaction state is discarded before *CLS is sent through SendCommand. A
        /// failure is logged with the current error text and rethrown.
        /// </summary>
        public override void Clear()
        {
            base.Clear();

            try
            {
                Log.Internal( "Sending device clear" );
                m_Transaction.Clear();
                SendCommand( "*CLS" );
            }
            catch (Exception e)
            {
                Log.Critical( e );
                UpdateLastErrorString();
                Log.Critical( "Could not clear device. " + LastErrorString );
                throw;
            }
        }

        /// <summary>
        /// While not connected nothing happens, not even base.Reset. Otherwise the transaction is
        /// cleared and *RST is sent through SendCommand.
        /// </summary>
        public override void Reset()
        {
            if (!Connected)
                return;

            base.Reset();
            m_Transaction.Clear();

            SendCommand( "*RST" );
        }



        #endregion IVFInstrument members

        /// <summary>
        /// First error kept by the most recent error-queue read; SelfTest parses it as
        /// "code,message".
        /// </summary>
        public string LastErrorString
        {
            get
            {
                return m_LastErrorString;
            }
        }

        #region IStringReaderWriter Members

        /// <summary>
        /// Only the first 50 characters of the query are logged, so a 120-character query appears
        /// cut at 50; LogBlock and LogCommand truncate the same way.
        /// </summary>
        private void LogQuery( string query, TimeSpan elapsedTime )
        {
            Log.Tracing( "Duration of query " + query.Substring( 0, Math.Min( query.Length, 50 ) ) + " to the instrument is: " + elapsedTime.ToString() );
        }

        private void LogBlock( string block, TimeSpan elapsedTime )
        {
            Log.Tracing( "Duration of sending block " + block.Substring( 0, Math.Min( block.Length, 50 ) ) + " to the instrument is: " + elapsedTime.ToString() );
        }

        private void LogCommand( string command, TimeSpan elapsedTime )
        {
            Log.Tracing( "Duration of sending command is: " + command.Substring( 0, Math.Min( command.Length, 50 ) ) + " to the instrument is: " + elapsedTime.ToString() );
        }

        #endregion

    }

    /// <summary>
    /// Converts a value to its SCPI text form and reads a value back by querying an instrument.
    /// </summary>
    public interface IScpiValue<TValue>
    {
        string ToScpiString( TValue value );
        TValue FromInstrument( VFVisaInstrument instrument, string query );
    }

    public struct Instrument
    {
        /// <summary>
        /// VISA Center Address (See NI VISA or AG VISA)
        /// </summary>
        public string VisaAddress;
        /// <summary>
        ///  Model Name (See NI VISA or AG VISA)
        /// </summary>
        public string Model;
        /// <summary>
        ///  Company NAme (See NI VISA or AG VISA)
        /// </summary>
        public string Company;
        /// <summary>
        /// Serial Number (See NI VISA or AG VISA)
        /// </summary>
        public string SerialNumber;
        /// <summary>
        /// Firmware Revision (See NI VISA or AG VISA)
        /// </summary>
        public string Firmware;
    }
    public struct ScanfReturn
    {
        public int Code;
        public byte LengthOfLength;
    }
}
