/*
 * A single process-wide logger, created lazily on first use of Instance, that receives messages at
 * several severities and keeps them in memory and optionally in a log file. Each public entry
 * point builds a VFLogEntry with the current context and the text flattened to one line, then
 * passes it to the private Log(VFLogEntry). That method raises the insert events, then either
 * diverts tracing entries to a separate timing list and file or stores the entry in the main list.
 * Both lists are capped by MaxEntries, dropping the oldest entries first. Setting Filename opens
 * the writers and replays the entries already stored.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;

namespace TelbeRen.ValiFrame.Logging
{
    /// <summary>Loosely based on the lazy singleton pattern</summary>
    public class VFLogger : ILogger, INotifyPropertyChanged
    {
        /// <summary>Lazy instance</summary>
        private static readonly Lazy<VFLogger> m_LazyInstance = new Lazy<VFLogger>(() => new VFLogger());
        /// <summary>
        /// Raised with "LogEntries" after each entry is added to the main list; entries diverted to
        /// the timing list do not raise it.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /* -------------------- Singleton pattern -------------------- */

        public static VFLogger Instance { get { return m_LazyInstance.Value; } }

        /// <summary>Max amount of entries. If there are more entries in the log, the oldest entries will be removed. Set to less than 1 for infinite length. </summary>
        private int m_MaxEntries = 10000;

        /// <summary>
        /// Decides both whether Tracing messages are kept at all and whether they go to the timing
        /// list and file instead of the main log.
        /// </summary>
        private TimeTracingModeE m_TimeTracingMode;
        private string m_Filename = "";
        /// <summary>
        /// Held oldest first, so trimming removes from index 0.
        /// </summary>
        private List<VFLogEntry> m_Entries = new List<VFLogEntry>();

        /// <summary>Filter on the log entries</summary>
        private VFLogFilter m_Filter;

        /// <summary>
        /// Filled in the constructor with Internal and Progress and exposed through
        /// NotFilterableSeverities.
        /// </summary>
        private List<VFLogSeverityE> m_NotFilterableSeverities;
        private VFLogFileWriter m_LogWriter;
        private VFLogFileWriter m_TimeLogWriter;
        /// <summary>
        /// Receives Tracing entries only while TimeTracingMode is ToTimingFile; it is capped by the
        /// same m_MaxEntries as the main list.
        /// </summary>
        private List<VFLogEntry> m_TimeEntries = new List<VFLogEntry>();
        /// <summary>
        /// Read only when Filename is set and a writer is created, so changing it later does not
        /// affect writers that are already open.
        /// </summary>
        private bool m_AppendLogFile;
        protected void NotifyPropertyChanged([CallerMemberName]string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        //########################################################################################

        public event EventHandler<VFLogEntryEventArgs> NewLogEntryInsert;

        public event EventHandler<VFLogEntryEventArgs> NewLogEntryInsertFiltered;

        public List<VFLogEntry> LogEntries
        {
            get
            {
                // The entries are copied into a new list, so callers can add or remove items
                // without touching the logger's own list, though the entry objects themselves are
                // shared.
                List<VFLogEntry> list = new List<VFLogEntry>();
                foreach (VFLogEntry entry in m_Entries)
                {
                    list.Add(entry);
                }
                return list;
            }
        }

        /// <summary>Max amount of entries. If there are more entries in the log, the oldest entries will be removed. Set to less than 1 for infinite length. </summary>
        public int MaxEntries
        {
            get { return m_MaxEntries; }
            // Lowering the limit trims at once, e.g. 10000 stored entries and a new value of 100
            // removes the first 9900; a value of 0 or less stops trimming but does not bring back
            // removed entries.
            set
            {
                m_MaxEntries = value;
                CheckMaxEntries();
            }
        }

        public TimeTracingModeE TimeTracingMode { get => m_TimeTracingMode; set => m_TimeTracingMode = value; }

        /// <summary>Filter on the log entries</summary>
        public VFLogFilter Filter
        {
            get { return m_Filter; }
        }

        public List<VFLogSeverityE> NotFilterableSeverities
        { get => m_NotFilterableSeverities; }

        public bool AppendLogFile { get => m_AppendLogFile; set => m_AppendLogFile = value; }

        public string Filename
        {
            get
            {
                return m_Filename;
            }
            set
            {
                // Setting the same name again returns here, so no new writer is made and the
                // stored entries are not written a second time.
                if (value == m_Filename)
                    return;

                m_Filename = value;

                // The directory part comes from the full path that FileInfo resolves, so a bare
                // file name points at the current working directory.
                string path = new FileInfo(m_Filename).DirectoryName;

                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }


                // The new writer replaces any previous one, and every entry still in memory is
                // then replayed into it.
                m_LogWriter = new VFLogFileWriter(m_Filename, AppendLogFile);
                WriteAllEntriesToLogFile();

                // The timing file is opened only if the mode is already ToTimingFile when Filename
                // is set; changing the mode afterwards does not open one.
                if (m_TimeTracingMode == TimeTracingModeE.ToTimingFile)
                {
                    // The extension is dropped and "_timing.txt" added in the same directory, e.g.
                    // "C:\logs\run.log" becomes "C:\logs\run_timing.txt".
                    string timefile = Path.Combine(path, Path.GetFileNameWithoutExtension(value) + "_timing.txt");

                    m_TimeLogWriter = new VFLogFileWriter(timefile, AppendLogFile);
                    WriteAllEntriesToTimeLogFile();
                }
            }
        }

        //########################################################################################

        /// <summary>Makes sure that no one else can create the object</summary>
        private VFLogger()
        {
            // With NoTracing as the start value, Tracing calls are dropped until the mode is
            // changed.
            TimeTracingMode = TimeTracingModeE.NoTracing;

            m_Filter = new VFLogFilter(false);
            m_NotFilterableSeverities = new List<VFLogSeverityE>()
            {
                VFLogSeverityE.Internal,
                VFLogSeverityE.Progress,
            };

            // The filter state is loaded once, when the single instance is first created.
            m_Filter.LoadFromRegistry();
        }

        private void OnNewLogEntryInsertFiltered(VFLogEntry entry)
        {
            VFLogEntryEventArgs args = new VFLogEntryEventArgs(entry);
            if (NewLogEntryInsertFiltered != null)
            {
                // Subscribers are called only when GetState returns false for the entry's
                // severity.
                if (!Filter.GetState(entry.Severity))
                    NewLogEntryInsertFiltered(this, args);
            }
        }

        private void OnNewLogEntryInsert(VFLogEntry entry)
        {
            VFLogEntryEventArgs args = new VFLogEntryEventArgs(entry);
            if (NewLogEntryInsert != null)
                NewLogEntryInsert(this, args);
        }

        public VFLogEntry[] GetEntriesCopy()
        {
            return m_Entries.ToArray();
        }
        /// <summary>Make all entries after this point have this context. This function is there for grouping log entries if needed. </summary>
        /// <param name="context">The context string</param>
        public void SetContext(string context)
        {
            // Every entry created after this call carries the context until EndContext is called.
            // The marker line goes only to an open file writer and is not stored in m_Entries, so
            // it is not replayed when Filename changes.
            m_Context = context;
            if (m_LogWriter != null)
                m_LogWriter.WriterLine($"[[############### LogContext: {m_Context} ###############]]");
        }

        /// <summary>Stop using the context.</summary>
        public void EndContext()
        {
            if (m_LogWriter != null)
                m_LogWriter.WriterLine($"[[############### End of LogContext: {m_Context} ###############]]");
            m_Context = "";
        }

        public void Tracing(string message)
        {
            // With NoTracing the message is dropped; any other mode logs it with Tracing severity.
            if (TimeTracingMode != TimeTracingModeE.NoTracing)
                Log(VFLogSeverityE.Tracing, message);
        }

        public void Internal(string message)
        {
            Log(VFLogSeverityE.Internal, message);
        }

        /// <summary>Log as an internal type entry</summary>
        /// <param name="exception">The optional exception</param>
        public void Internal(string message, Exception exception)
        {
            // A null exception falls back to a plain entry with no details.
            if (exception == null)
            {
                Log(VFLogSeverityE.Internal, message);
                return;
            }
            message += " " + ExceptionToMessage(exception);
            string details = ExceptionToDetails(exception);
            Log(VFLogSeverityE.Internal, message, details);
        }

        /// <summary>Log as an internal type entry</summary>
        /// <param name="exception">The required exception</param>
        public void Internal(Exception exception)
        {
            string message = ExceptionToMessage(exception);
            string details = ExceptionToDetails(exception);
            Log(VFLogSeverityE.Internal, message, details);
        }

        public void Info(string message)
        {
            Log(VFLogSeverityE.Info, message);
        }

        public void Progress(string message)
        {
            Log(VFLogSeverityE.Progress, message);
        }

        public void Warning(string message)
        {
            Log(VFLogSeverityE.Warning, message);
        }

        public void Warning(string message, Exception exception)
        {
            message += " " + ExceptionToMessage(exception);
            string details = ExceptionToDetails(exception);
            Log(VFLogSeverityE.Warning, message, details);
        }

        public void Critical(string message)
        {
            // With no exception available, the details hold the caller's current stack trace
            // instead.
            string details = GetStackTraceWithoutInternals();
            Log(VFLogSeverityE.Critical, message, details);
        }

        public void Critical(string message, Exception exception)
        {
            message += " " + ExceptionToMessage(exception);
            string details = ExceptionToDetails(exception);
            Log(VFLogSeverityE.Critical, message, details);
        }

        public void Critical(Exception exception)
        {
            string message = ExceptionToMessage(exception);
            string details = ExceptionToDetails(exception);
            Log(VFLogSeverityE.Critical, message, details);
        }

        public void DebugInfo(string message)
        {
            // The Debug variants all record at Internal severity.
            Internal(message);
        }

        public void DebugProgress(string message)
        {
            Internal(message);
        }

        public void DebugWarning(string message)
        {
            Internal(message);
        }

        private string ExceptionToMessage(Exception exception)
        {
            // Produces text such as "Boom" from "MyLib" (System.InvalidOperationException).
            return $"\"{ exception.Message }\" from \"{ exception.Source }\" ({ exception.GetType() })";
        }

        private string ExceptionToDetails(Exception exception)
        {
            string details = " Stack trace:" + Environment.NewLine + exception.StackTrace;
            Exception inner = exception.InnerException;
            // The inner section is added only if the first inner exception has a non-blank
            // message. The whole chain is then walked, skipping blank messages, so inners "x", "",
            // "y" give the lines "   x" and "   y".
            if (inner != null && !string.IsNullOrWhiteSpace(inner.Message))
            {
                details += Environment.NewLine + " Inner exceptions:";
                while (inner != null)
                {
                    if (!string.IsNullOrWhiteSpace(inner.Message))
                        details += Environment.NewLine + "   " + inner.Message;
                    inner = inner.InnerException;
                }
            }

            return details;
        }

        private string GetStackTraceWithoutInternals()
        {
            // The frames are split on CR and LF with empty pieces removed, and every frame inside
            // TelbeRen.ValiFrame.Logging is dropped, so the trace starts at the code that called
            // the logger.
            StackTrace st = new StackTrace(true);
            string stString = st.ToString();
            string[] frames = stString.Split(new char[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);

            var newframes = frames.Where(frame => !frame.Contains("at TelbeRen.ValiFrame.Logging"));
            string details = " Stack trace:" + Environment.NewLine + string.Join(Environment.NewLine, newframes);
            return details;
        }
        private void Log(VFLogSeverityE severity, string text)
        {
            // Entries logged without details get an empty details string.
            VFLogEntry entry = new VFLogEntry(severity, m_Context, ToSingleLine(text), "");
            Log(entry);
        }

        private void Log(VFLogSeverityE severity, string text, string details)
        {
            VFLogEntry entry = new VFLogEntry(severity, m_Context, ToSingleLine(text), details);
            Log(entry);
        }


        private void LogEntry(VFLogEntry entry)
        {
            m_Entries.Add(entry);
            // Trimming runs before the file write, so the file keeps every entry while memory
            // keeps only the newest.
            CheckMaxEntries();
            if (m_LogWriter != null)
                m_LogWriter.WriterLine(entry.ToString());
        }

        private void LogTimeEntry(VFLogEntry entry)
        {
            m_TimeEntries.Add(entry);
            CheckMaxTimeEntries();
            if (m_TimeLogWriter != null)
                m_TimeLogWriter.WriterLine(entry.ToString());
        }

        private void Log(VFLogEntry entry)
        {
            
            // Both events fire before the entry is stored, so handlers run while the entry is not
            // yet in m_Entries or the file.
            OnNewLogEntryInsert(entry);
            OnNewLogEntryInsertFiltered(entry); //Call no matter what to register the filtered out ones.

            // Tracing entries go to the main log when the mode is neither NoTracing nor
            // ToTimingFile.
            if(entry.Severity== VFLogSeverityE.Tracing && TimeTracingMode == TimeTracingModeE.ToTimingFile)
            {
                LogTimeEntry(entry);
                return;
            }

            LogEntry(entry);
            NotifyPropertyChanged("LogEntries");
        }

        private void WriteAllEntriesToLogFile()
        {
            // In the Filename setter the writer has just been assigned, so this wait ends
            // immediately there.
            while (m_LogWriter == null)
                Thread.Sleep(500);

            foreach (var entry in m_Entries)
            {
                m_LogWriter.WriterLine(entry.ToString());
            }
        }

        private void WriteAllEntriesToTimeLogFile()
        {
            while (m_TimeLogWriter == null)
                Thread.Sleep(500);

            foreach (var entry in m_TimeEntries)
            {
                m_TimeLogWriter.WriterLine(entry.ToString());
            }
        }

        private string ToSingleLine(string text)
        {
            // A single pass of each replace, e.g. "a\r\n b" becomes "a  b" and then "a b"; a run
            // of four spaces only shrinks to two.
            text = text.Replace("\n", " ");
            text = text.Replace("\r", "");
            text = text.Replace("  ", " ");
            return text;
        }

        private void CheckMaxEntries()
        {
            if (m_MaxEntries > 0 && m_Entries.Count > m_MaxEntries)
            {
                while (m_Entries.Count > m_MaxEntries)
                {
                    m_Entries.RemoveAt(0);
                }
            }
        }

        private void CheckMaxTimeEntries()
        {
            // The timing list shares m_MaxEntries with the main list rather than having its own
            // limit.
            if (m_MaxEntries > 0 && m_TimeEntries.Count > m_MaxEntries)
            {
                while (m_TimeEntries.Count > m_MaxEntries)
                {
                    m_TimeEntries.RemoveAt(0);
                }
            }
        }

        /// <summary>
        /// An empty context is stamped on entries until SetContext is called, and again after
        /// EndContext.
        /// </summary>
        private string m_Context = "";
    }
}
