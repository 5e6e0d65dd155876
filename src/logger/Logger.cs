/*
 * Logger is the program-wide static log. Info lines go to a new dated, numbered file under the
 * registry log path, while Error, Warn and Debug go to the wrapper library. The static constructor
 * sets up both outputs once, picks the next free file index and writes the wrapper's version as
 * the first Info line. Each public call copies the shared lock object and returns early when its
 * output or the lock is null, so logging after a failed setup or after Uninitialize does nothing.
 */
using System;
using System.Windows;
using System.IO;
using System.Reflection;
using System.Diagnostics;
using InitializationTool.src.control;

namespace InitializationTool.src.logger
{
    class Logger
    {
        /// <summary>
        /// Writer for the dated Info file; it stays null if setup fails and becomes null after
        /// Uninitialize, and Info tests for both cases.
        /// </summary>
        private static StreamWriter info_ = null;
        /// <summary>
        /// Shared lock for both outputs; Uninitialize sets it to null so later calls return without
        /// locking.
        /// </summary>
        private static Object lock_obj_ = null;

        private static LoggerLibWrapper.LoggerLibWrapper debug_ = null;

        private enum LogLevel
        {
            Error = 0,
            Warning,
            Info,
            Debug
        }

        static Logger()
        {
            try
            {
                // Created first so the lock exists even if a later setup step throws; log calls
                // then depend only on the null checks of their writer.
                lock_obj_ = new Object();

                debug_ = new LoggerLibWrapper.LoggerLibWrapper();
                int id = debug_.GetIdForInitializationTool();
                debug_.Init(id, "_dbg_");

                DateTime date = DateTime.Now;
                string rootPath = RegistryControl.Instance.GetLogFilePath();
                // Builds the day's file prefix, e.g. InitializationTool_YYYYMMDD_; rootPath is
                // joined without a separator, so its value must already end with one.
                string key = string.Format("InitializationTool_{0}{1}{2}_",
                    date.Year.ToString().PadLeft(4, '0'),
                    date.Month.ToString().PadLeft(2, '0'),
                    date.Day.ToString().PadLeft(2, '0'));
                // Uses the next index after the highest one found for today: no file gives 001,
                // and an existing _004.log gives 005.
                int max_index = getCurrentMaxIndex(rootPath, key) + 1;
                key = rootPath + key + max_index.ToString().PadLeft(3, '0') + ".log";
                info_ = new StreamWriter(key);

                Info("RX-VERSION:" + debug_.GetRxVersion());
            }
            catch (Exception ex)
            {
                // A failure only shows a message box; fields set before it keep their values, the
                // rest stay null, and the matching log calls become no-ops.
                MessageBox.Show(ex.Message, "Input Error", MessageBoxButton.OK);
            }
        }

        /// <summary>
        /// Runs under the lock, so no log call is writing while the writers are released; each log
        /// call takes its own copy of the lock object, so a call already waiting still gets it.
        /// </summary>
        public static void Uninitialize()
        {
            lock (lock_obj_)
            {
                debug_.Uninit();

                // Cleared before the writers, so a caller arriving later sees null and returns at
                // once.
                lock_obj_ = null;
                debug_ = null;
                info_?.Close();
                info_ = null;
            }
        }

        /// <summary>
        /// Scans files matching key* and reads the three digits before .log; for
        /// InitializationTool_YYYYMMDD_012.log, Length-7 points at 012. Returns 0 when nothing
        /// matches, and a matching name without digits there throws into the static constructor's
        /// catch.
        /// </summary>
        private static int getCurrentMaxIndex(string path, string key)
        {
            int max_index = 0;
            DirectoryInfo di = new DirectoryInfo(path);
            foreach (FileInfo fi in di.GetFiles(key + "*"))
            {
                int index = Convert.ToInt32(fi.Name.Substring(fi.Name.Length - 7, 3));
                if (index > max_index)
                    max_index = index;
            }
            return max_index;
        }

        /// <summary>
        /// Only Info goes to the dated file; Error, Warn and Debug go to the wrapper library. All
        /// four write under the lock.
        /// </summary>
        public static void Info(string msg)
        {
            Object lock_obj = lock_obj_;
            if (info_ == null || lock_obj == null) return;
            // info_ is tested again inside the lock because Uninitialize may have closed it while
            // this call waited.
            lock (lock_obj) { if (info_ != null) log(info_, msg, LogLevel.Info); }
        }

        public static void Error(string msg)
        {
            Object lock_obj = lock_obj_;
            if (debug_ == null || lock_obj == null) return;
            // The ?. guards against the same race with Uninitialize as the second check in Info.
            lock (lock_obj) { debug_?.ErrorLog(msg); }
        }

        public static void Warn(string msg)
        {
            Object lock_obj = lock_obj_;
            if (debug_ == null || lock_obj == null) return;
            lock (lock_obj) { debug_?.WarnLog(msg); }
        }

        public static void Debug(string msg)
        {
            Object lock_obj = lock_obj_;
            if (debug_ == null || lock_obj == null) return;
            lock (lock_obj) { debug_?.DebugLog(msg); }
        }

        private static string createLogMessage(string msg)
        {
            // Frame 2 skips this method and the log method that called it, pointing at that
            // method's caller; file and line are present only when symbols are available.
            StackFrame frame = new StackFrame(2, true);

            // Keeps only the part after the last backslash; the location reads file,method,line
            // with empty parts dropped.
            string[] filenames = frame.GetFileName()?.Split('\\');
            string filepath = filenames != null ? filenames[filenames.Length - 1] : "";
            MethodBase methodbase = frame.GetMethod();
            int linenum = frame.GetFileLineNumber();

            string location = string.Format("{0}{1}{2}",
                (filepath != "" ? filepath + "," : filepath),
                (methodbase != null ? methodbase.ToString() + "," : ""),
                (linenum == 0 ? "" : linenum.ToString()));
            return string.Format("{0}: {1}", location, msg);
        }

        private static void log(StreamWriter writer, string msg, LogLevel level)
        {
            DateTime dt = DateTime.Now;
            // Each non-empty line of a multi-line message gets its own header; an empty message
            // writes nothing but still flushes.
            string[] messages = msg.Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
            string level_msg = "";
            switch (level)
            {
                case LogLevel.Info:
                    level_msg = "<i>";
                    break;
                case LogLevel.Debug:
                    level_msg = "<d>";
                    break;
                case LogLevel.Warning:
                    level_msg = "<w>";
                    break;
                case LogLevel.Error:
                    level_msg = "<e>";
                    break;
            }
            // The header reads [YYYY/MM/DD hh:mm:ss] followed by the level tag, e.g. <i> for Info.
            string header = string.Format("[{0}/{1}/{2} {3}:{4}:{5}] {6}",
                dt.Year.ToString().PadLeft(4, '0'),
                dt.Month.ToString().PadLeft(2, '0'),
                dt.Day.ToString().PadLeft(2, '0'),
                dt.Hour.ToString().PadLeft(2, '0'),
                dt.Minute.ToString().PadLeft(2, '0'),
                dt.Second.ToString().PadLeft(2, '0'),
                level_msg);
            foreach (string message in messages)
            {
                string line = string.Format("{0} {1}\n", header, message);
                writer.Write(line);
            }
            // Flushed on every call, so the file is current even if the process ends without
            // Uninitialize.
            writer.Flush();
        }

    }
}
