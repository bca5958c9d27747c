/*
 * Appends log entries to one file beside the library's assembly through a single shared instance.
 * Every public method only picks a level and an optional server name and passes them to Write,
 * which formats the line and appends it under a lock. The methods without a server argument leave
 * that slot empty. IO and access errors from the append are swallowed.
 */
using System;
using System.IO;

namespace DLC.ConfigUtility.Common
{
    /// <summary>
    /// Writes each entry as one timestamped line with its level to wsmanutilities.log in the
    /// folder the library runs from.
    /// </summary>
    public sealed class DLCUtilLogger
    {
        /// <summary>
        /// Built once, before the type is first used; the private constructor keeps it the only
        /// instance.
        /// </summary>
        private static readonly DLCUtilLogger instance = new DLCUtilLogger();
        private readonly object writeLock = new object();
        /// <summary>
        /// Resolved once when the instance is built, so every entry of the process goes to the same
        /// file.
        /// </summary>
        private readonly string logFile = Utils.GetAppWorkingDirectory() + "wsmanutilities.log";

        private DLCUtilLogger()
        {
        }

        public static DLCUtilLogger Instance
        {
            get { return instance; }
        }

        public void Debug(string message)
        {
            Write("DEBUG", string.Empty, message, null);
        }

        public void Info(string message)
        {
            Write("INFO", string.Empty, message, null);
        }

        public void Warn(string message)
        {
            Write("WARN", string.Empty, message, null);
        }

        public void Error(Exception exception)
        {
            // The exception is also passed as detail, so Write appends its ToString, with type and
            // stack trace, after the message.
            Write("ERROR", string.Empty, exception.Message, exception);
        }

        public void Error(string message, Exception exception = null)
        {
            Write("ERROR", string.Empty, message, exception);
        }

        public void ServerInfo(string server, string message)
        {
            Write("INFO", server, message, null);
        }

        public void WriteServerDebug(string server, string message, object detail = null)
        {
            Write("DEBUG", server, message, detail);
        }

        public void WriteServerInfo(string server, string message, object detail = null)
        {
            Write("INFO", server, message, detail);
        }

        public void WriteServerWarn(string server, string message, object detail = null)
        {
            Write("WARN", server, message, detail);
        }

        public void WriteServerError(string server, string message, object detail = null)
        {
            Write("ERROR", server, message, detail);
        }

        private void Write(string level, string server, string message, object detail)
        {
            // With no server the slot is empty, so level INFO and message started give "INFO
            // started", with two spaces, after the timestamp.
            string line = string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} {1} {2} {3}", DateTime.Now, level, server, message);
            if (detail != null)
            {
                line += " " + detail;
            }

            try
            {
                lock (writeLock)
                {
                    // Flattening CR and LF keeps a multi-line detail, such as a stack trace, on
                    // the entry's single line.
                    File.AppendAllText(logFile, line.Replace("\r", " ").Replace("\n", " ") + Environment.NewLine);
                }
            }
            catch (IOException)
            {
                // Logging never stops the operation that is being logged.
            }
            catch (UnauthorizedAccessException)
            {
            }
        }
    }
}
