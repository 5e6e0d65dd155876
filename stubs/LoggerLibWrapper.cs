// Stand-in for the product's LoggerLibWrapper, the debug log library, which this repository lacks.
// It writes timestamped lines to a file in the temporary folder.
using System;
using System.IO;

namespace LoggerLibWrapper
{
    public class LoggerLibWrapper
    {
        private const int kIdInitializationTool = 1;
        private StreamWriter writer_;

        public int GetIdForInitializationTool()
        {
            return kIdInitializationTool;
        }

        public string GetRxVersion()
        {
            return typeof(LoggerLibWrapper).Assembly.GetName().Version.ToString();
        }

        public void Init(int id, string suffix)
        {
            string path = Path.Combine(Path.GetTempPath(), string.Format("RxLog{0}{1}{2:yyyyMMdd}.log", id, suffix, DateTime.Now));
            writer_ = new StreamWriter(path, true) { AutoFlush = true };
        }

        public void Uninit()
        {
            writer_?.Dispose();
            writer_ = null;
        }

        public void ErrorLog(string msg) { write("<e>", msg); }
        public void WarnLog(string msg) { write("<w>", msg); }
        public void DebugLog(string msg) { write("<d>", msg); }

        private void write(string level, string msg)
        {
            writer_?.WriteLine(string.Format("[{0:yyyy/MM/dd HH:mm:ss}] {1} {2}", DateTime.Now, level, msg));
        }
    }
}
