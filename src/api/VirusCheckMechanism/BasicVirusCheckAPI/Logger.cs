using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Timers;

using System.Runtime.InteropServices;
using System.Diagnostics.CodeAnalysis; 

namespace BasicVirusCheckAPI
{
    /// <summary>
    /// Logger class responsible for caching log messages and periodic flushing to the configured log
    /// file. It is also capable of preserved execution markers between the updates to allow for later
    /// analysis
    /// </summary>
    public class Logger
    {
        #region Constants

        /// <summary>
        /// Amount of time between immediate flushing retry attempts at the initial stage (before the
        /// RETRY_COUNT_MAX is reached)
        /// </summary>
        private const int RETRY_DELAY_TIMER_SECONDS = 5;

        /// <summary>
        /// Immediate flushing retry attempt threshold
        /// </summary>
        private const int RETRY_COUNT_MAX = 5;

        /// <summary>
        /// Periodic log flush interval in seconds
        /// </summary>
        private const int WRITE_TIMER_SECONDS = 30;

        /// <summary>
        /// A constant value for required file size.
        /// </summary>
        private const int FILE_SIZE = 5242880;

        #endregion

        /// <summary>
        /// Buffer used for storing messages that need to be written
        /// </summary>
        private readonly StringBuilder _logBuffer;

        /// <summary>
        /// Local object used for locking
        /// </summary>
        private readonly object _lockObject;

        /// <summary>
        /// Absolute path to the log folder
        /// </summary>
        private readonly string _logFolder;

        /// <summary>
        /// Name of the log file (without extension)
        /// </summary>
        private string _logFile;

        /// <summary>
        /// Local copy of the number of write retry attempts thast have been made at this stage
        /// </summary>
        private int _retryCount;

        /// <summary>
        /// File writing timer object
        /// </summary>
        private readonly Timer _writeTimer;

        /// <summary>
        /// Initializes a new instance of the <see cref="Logger" /> class.
        /// </summary>
        public Logger()
        {
            // Create objects
            _lockObject = new object();

            _logBuffer = new StringBuilder();

            // AutoReset is false, so each Start gives exactly one flush. Every write path restarts
            // the timer when it needs another.
            _writeTimer = new Timer { AutoReset = false };
            _writeTimer.Elapsed += WriteTimerElapsed;
            // The default flush delay is 30 * 1000 = 30000 ms.
            _writeTimer.Interval = WRITE_TIMER_SECONDS * 1000;

            // Set absolute path to the log folder
            _logFolder = Path.Combine(GetPathById(new Guid("62AB5D82-FDC1-4DC3-A9DD-070D1D495D97")), @"Sony Corporation\PELVOVAN Care\");

            // Set default log file name
            LogFile = "BasicVirusChecking.log";

            //// Add execution marker to the log
            SetNewExecutionMarker();
        }

        #region Destructors

        /// <summary>
        /// Finalizes an instance of the <see cref="Logger" /> class.
        /// </summary>
        ~Logger()
        {
            // A finalizer must never throw, so any flush failure here is swallowed.
            try
            {
                // Try to flush the log before cleanup
                Flush();
            }
            catch (Exception)
            {
                // Unfortunate; we will try to keep going even if log file was not possible
            }
        }

        #endregion Destructors
        #region Properties

        /// <summary>
        /// Gets or sets the name of the current log file. The extension of the file is going to be
        /// replaced with "log".
        /// </summary>
        public string LogFile
        {
            get
            {
                return _logFile;
            }

            set
            {
                lock(_lockObject)
                {
                    // The extension is always forced to .log. For example, "scan.txt" becomes
                    // "scan.log" and "scan" also becomes "scan.log".
                    _logFile = Path.ChangeExtension(value, ".log");
                }
            }
        }

        #endregion

        #region External Methods
        /// <summary>
        /// Resolves a known folder by GUID. A zero return means success, and the returned string is
        /// COM-allocated and must be freed by the caller.
        /// </summary>
        [DllImport("Shell32.dll")]
        private static extern int SHGetKnownFolderPath([MarshalAs(UnmanagedType.LPStruct)] Guid rfid, uint dwFlags, IntPtr hToken, out IntPtr pszPath);
        #endregion

        #region  Public methods

        /// <summary>
        /// Method for logging a message at the specified category and priority
        /// </summary>
        /// <param name="message">Message</param>
        /// <param name="category">Category</param>
        /// <param name="priority">Priority</param>
        public void Log(string message, Category category, Priority priority)
        {
            lock (_lockObject)
            {
                // Add the message to the log buffer
                _logBuffer.AppendLine(string.Format("[{0}]:Category-{2}:Priority-{3}:{1}", DateTime.Now, message, category, priority));

                // Exceptions and high-priority messages are written at once, unless earlier writes
                // failed. In that case retries go through the timer: 5 s while fewer than five
                // failures have occurred, 30 s from the fifth on.
                if (category == Category.Exception || priority == Priority.High)
                {
                    // We could not write to disk previously
                    if (_retryCount > 0)
                    {
                        // We have exceeded a threshold at which point we want to easy up a bit with
                        // our constant flushing attempts
                        if (_retryCount >= RETRY_COUNT_MAX)
                        {
                            // We do however want to keep on retrying at a reduced pace at this stage
                            _writeTimer.Interval = WRITE_TIMER_SECONDS * 1000;
                            _writeTimer.Start();
                        }
                        else
                        {
                            // This is a one-off failure let's try shortly and it will hopefully go as planned
                            _writeTimer.Interval = RETRY_DELAY_TIMER_SECONDS * 1000;
                            _writeTimer.Start();
                        }
                    }
                    else
                    {
                        // This is the first time we try writing to the log, hwoever due to the different
                        // category or priority we want to flush right away
                        WriteLog();
                    }
                }
                else
                {
                    // For low-priority messages kick off the write timer if it's not already running
                    if (!_writeTimer.Enabled)
                    {
                        // If the timer is already running, its due time is left unchanged, so this
                        // message goes out with that pending flush.
                        _writeTimer.Start();
                    }
                }
            }
        }

        /// <summary>
        /// Method for flushing the log; this is the only public interface that can force an immediate
        /// write regardless of the priority
        /// </summary>
        public void Flush()
        {
            // Also called from the finalizer, so it may run on the finalizer thread.
            WriteLog();
        }

        /// <summary>
        /// Method used for changing the name of the log file
        /// </summary>
        /// <param name="logName">Name of the log file</param>
        public void SetLogName(string logName)
        {
            // Only a bare file name is accepted, because it is always combined with the fixed log
            // folder.
            if (Path.IsPathRooted(logName))
            {
                throw new ArgumentException("Log name must be a filename, not a full path!", "logName");
            }

            LogFile = logName;
            // Trimming only acts while the startup marker is still unflushed in the buffer.
            ShrinkLogFileSize();
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Constructs a new execution marker and immediately flushes the log. Should only be called at
        /// application startup
        /// </summary>
        private void SetNewExecutionMarker()
        {
            _logBuffer.AppendLine(string.Empty);
            _logBuffer.AppendLine(string.Empty);
            _logBuffer.AppendLine("___________________________________________APPLICATION STARTED__________________________________________________");
            _logBuffer.AppendLine(string.Empty);
            // The existing file is trimmed at startup, before the buffer holding this marker is
            // first written.
            ShrinkLogFileSize();
        }

        private string GetPathById(Guid rfid)
        {
            IntPtr path;

            // If the folder lookup fails, the empty string makes the log folder a path relative to
            // the current directory.
            if (SHGetKnownFolderPath(rfid, 0, IntPtr.Zero, out path) == 0)
            {
                string strPath = Marshal.PtrToStringUni(path);
                Marshal.FreeCoTaskMem(path);
                return strPath;
            }

            return string.Empty;
        }

        /// <summary>
        /// Called when the timer has elapsed (by design after the delay)
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event arguments</param>
        private void WriteTimerElapsed(object sender, ElapsedEventArgs e)
        {
            WriteLog();
        }

        /// <summary>
        /// Actual atomate flushing is implemented by this method
        /// </summary>
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "StreamWriter does not need to be disposed because it is included in using")]
        private void WriteLog()
        {
            lock (_lockObject)
            {
                // Stop first so a pending timer does not trigger a second write. A failed write
                // restarts the timer through Log.
                _writeTimer.Stop();

                try
                {
                    var logPath = Path.Combine(_logFolder, LogFile);

                    using (var logWriter = File.AppendText(logPath))
                    {
                        // The buffer is cleared only after the write and flush succeed, so
                        // messages survive a failed attempt.
                        logWriter.Write(_logBuffer.ToString());
                        logWriter.Flush();

                        // Clear the buffer
                        _logBuffer.Clear();

                        // Reset state
                        _retryCount = 0;
                        _writeTimer.Interval = WRITE_TIMER_SECONDS * 1000;
                    }
                }
                catch (Exception exception)
                {
                    // Make a note of this failure; there is nothing more we can do unfortunately
                    _retryCount++;
                    // _retryCount is incremented before this call, so the High-priority entry
                    // schedules a timer retry instead of writing again. The lock is re-entered on
                    // the same thread.
                    Log(exception.Message, Category.Exception, Priority.High);
                }
            }
        }

        private void ShrinkLogFileSize()
        {
            // Any I/O failure while trimming is ignored, and the log is left as it stands.
            try
            {
                var logPath = Path.Combine(_logFolder, LogFile);
                string bufferedLog = _logBuffer.ToString();
                // Trimming runs only while the startup marker is still unflushed, which happens
                // once per start.
                if (bufferedLog.Contains("___________________________________________APPLICATION STARTED__________________________________________________"))
                {

                    // At most five trim passes are made, and each pass drops leading lines.
                    for (int i = 0; i < 5; i++)
                    {
                        long startLine = 0;
                        long fileSize = 0;
                        if (!File.Exists(logPath))
                        {
                            break;
                        }

                        var lines = File.ReadAllLines(logPath);
                        long count = lines.Length;


                        FileInfo log = new FileInfo(logPath);
                        fileSize = log.Length;

                        // Files under 5242880 bytes (5 MB) are left unchanged.
                        if (fileSize < FILE_SIZE)
                        {
                            break;
                        }
                        // The whole-MB multiple decides how many leading lines are dropped. A 7 MB
                        // file gives 7340032 / 5242880 = 1, so about half the lines go. Otherwise
                        // count / multiple lines go.
                        fileSize = fileSize / FILE_SIZE;
                        if (1 == fileSize)
                        {
                            startLine = count / 2;
                        }
                        else
                        {
                            startLine = count / fileSize;
                        }
                        StringBuilder logBuilder = new StringBuilder();
                        int index = 0;
                        foreach (string line in File.ReadAllLines(logPath))
                        {
                            if (index < startLine)
                            {
                                index++;
                            }

                            if (index >= startLine)
                            {
                                logBuilder.AppendLine(line);
                            }

                        }

                        // The kept tail overwrites the file, and the size is re-checked for
                        // another pass.
                        File.WriteAllText(logPath, logBuilder.ToString());

                        log = new FileInfo(logPath);
                        fileSize = log.Length;

                        if (fileSize < FILE_SIZE)
                        {
                            break;
                        }

                    }
                }

            }
            catch (Exception)
            {

            }
        }
        #endregion
    }
}
