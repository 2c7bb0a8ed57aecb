namespace NCLog
{
    using System;
    using System.Diagnostics;
    using System.IO;

    /// <summary>
    /// Appends timestamped lines to one log file in the temp folder, named after the running
    /// program. Updater events arrive from other threads, so writes are serialized.
    /// </summary>
    public class Logger
    {
        private readonly object _Lock = new object();
        private readonly string _LogPath =
            Path.Combine(Path.GetTempPath(), Process.GetCurrentProcess().ProcessName + ".log");

        public static Logger Instance { get; } = new Logger();

        public void Info(string message)
        {
            this.Write("INFO", message);
        }

        public void Debug(string message)
        {
            this.Write("DEBUG", message);
        }

        public void Error(Exception ex)
        {
            this.Write("ERROR", ex.ToString());
        }

        private void Write(string level, string message)
        {
            lock (_Lock)
            {
                File.AppendAllText(_LogPath, $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} [{level}] {message}{Environment.NewLine}");
            }
        }
    }
}
