/*
 * Keeps the application to one running instance with a named mutex, which is checked at startup
 * and released at exit, and stops logging when the application exits.
 */
using System.Windows;
using InitializationTool.src.logger;
using System.Threading;

namespace InitializationTool
{
    /// <summary>
    /// App.xaml の相互作用ロジック
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// The mutex is created unowned; this instance owns it only after the zero-timeout WaitOne
        /// in startup succeeds.
        /// </summary>
        Mutex mutex = new Mutex(false, "InitializationTool");

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // 唯一実行できるかチェック
            if (!mutex.WaitOne(0, false))
            {
                mutex.Close();
                // A null field tells Application_Exit to skip releasing a mutex this instance
                // never owned.
                mutex = null;
                this.Shutdown();
                return;
            }
        }

        private void Application_Exit(object sender, ExitEventArgs e)
        {
            //ログの出力を終了します。
            Logger.Uninitialize();

            //アプリケーションが閉じられるときに、必ずミューテックスを解放する
            if (mutex != null)
            {
                mutex.ReleaseMutex();
                mutex.Close();
            }
        }
    }
}
