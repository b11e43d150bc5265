/*
 * Appends timestamped, level-tagged lines to a log file in the working directory, named after the
 * day the logger was created. The constructor fixes the file name and writes a creation line,
 * truncating an existing file unless append is true; each level method then builds a prefix and
 * appends one line. Every write opens and closes the file, and any error is swallowed.
 */
using System;
using System.IO;
using System.Text;

namespace CalveTec
{
    public class SimpleLogger
    {
        string Filename;

        string DatetimeFormat;

        /// <summary>
        /// Levels are matched one by one in WriteFormattedLog and none are filtered out, so every
        /// call is written whatever its level.
        /// </summary>
        [Flags]
        enum LogLevel
        {
            TRACE = 0,
            INFO = 1,
            DEBUG = 2,
            WARNING = 3,
            ERROR = 4,
            FATAL = 5
        }

        public SimpleLogger(bool append = false)
        {
            DatetimeFormat = "yyyy-MM-dd HH:mm:ss.fff";

            // The name comes from DateTime.Today once, so a logger kept past midnight keeps
            // writing to the earlier day's file.
            Filename = string.Format("CalveTec_{0}.log", DateTime.Today.ToString("yyyy-MM-dd"));

            string text = string.Format("{0} is created.", Filename);

            // For a new file append makes no difference; for an existing one, append false
            // overwrites the day's earlier log with just the creation line.
            if (!File.Exists(Filename))
            {
                WriteLine(DateTime.Now.ToString(DatetimeFormat) + " " + text, append: false);
            }
            else
            {
                WriteLine(DateTime.Now.ToString(DatetimeFormat) + " " + text, append: append);
            }
        }

        public void Debug(string text)
        {
            WriteFormattedLog(LogLevel.DEBUG, text);
        }

        public void Error(string text)
        {
            WriteFormattedLog(LogLevel.ERROR, text);
        }

        public void Fatal(string text)
        {
            WriteFormattedLog(LogLevel.FATAL, text);
        }

        public void Info(string text)
        {
            WriteFormattedLog(LogLevel.INFO, text);
        }

        public void Trace(string text)
        {
            WriteFormattedLog(LogLevel.TRACE, text);
        }

        public void Warning(string text)
        {
            WriteFormattedLog(LogLevel.WARNING, text);
        }

        private void WriteFormattedLog(LogLevel level, string text)
        {
            string prefix;

            // Every tag is padded to ten characters, the width of "[WARNING] ", so messages line
            // up in the file.
            switch(level)
            {
                case LogLevel.TRACE:
                    prefix = DateTime.Now.ToString(DatetimeFormat) + " [TRACE]   ";
                    break;
                case LogLevel.INFO:
                    prefix= DateTime.Now.ToString(DatetimeFormat) + " [INFO]    ";
                    break;
                case LogLevel.DEBUG:
                    prefix = DateTime.Now.ToString(DatetimeFormat) + " [DEBUG]   ";
                    break;
                case LogLevel.WARNING:
                    prefix = DateTime.Now.ToString(DatetimeFormat) + " [WARNING] ";
                    break;
                case LogLevel.ERROR:
                    prefix = DateTime.Now.ToString(DatetimeFormat) + " [ERROR]   ";
                    break;
                case LogLevel.FATAL:
                    prefix = DateTime.Now.ToString(DatetimeFormat) + " [FATAL]   ";
                    break;
                default:
                    prefix = "";
                    break;
            }

            WriteLine(prefix + text);
        }

        private void WriteLine(string text, bool append = true)
        {
            try
            {
                // Code page 1250 is the Windows Central European encoding; if it is unavailable,
                // or the file is locked, the empty catch drops the line silently.
                using (StreamWriter sw = new StreamWriter(Filename, append, Encoding.GetEncoding(1250)))
                {
                    // Null or empty text writes nothing, yet the file is still opened, so with
                    // append false it is still truncated.
                    if (!string.IsNullOrEmpty(text))
                    {
                        sw.WriteLine(text);
                    }
                }
            }
            catch { }
        }
    }
}
