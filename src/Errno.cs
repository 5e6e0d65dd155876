/*
 * Defines the program's integer error codes as static readonly fields. There are five codes at
 * 0x1000 and above, a parameter error, and operation codes made by OR-ing a detail number onto a
 * category base, with -1 for fatal errors.
 */
namespace InitializationTool.src
{
    /*
     * エラー番号定義クラス
     */
    public class Errno
    {
        /* Error numbers */
        public static readonly int kRegErr = 0x1000;
        /// <summary>
        /// These codes sit at 0x1000 and above, so they share no bits with the low-byte codes
        /// defined below.
        /// </summary>
        public static readonly int kMsqchkErr = 0x2000;
        public static readonly int kCcmregErr = 0x3000;
        public static readonly int kStartrxErr = 0x4000;
        public static readonly int kSettingfwErr = 0x5000;

        /* Parameterの誤りを示すエラー */
        public static readonly int kInvalidParam = 0x10;

        /* Serviceの操作に関するエラー */
        static readonly int kSvcOperationErr = 0x30 & ~0x10;
        /// <summary>
        /// kSvcOperationErr is 0x30 with bit 0x10 cleared, which is 0x20, so stop and start
        /// failures are 0x21 and 0x22.
        /// </summary>
        public static readonly int kSvcStopErr = kSvcOperationErr | 0x01;
        public static readonly int kSvcStartErr = kSvcOperationErr | 0x02;

        /* Registryの操作に関するエラー */
        static readonly int kRegOperationErr = 0x30;
        /// <summary>
        /// Registry codes keep the unmasked 0x30 base: 0x31 for a failed write and 0x32 for a
        /// failed read.
        /// </summary>
        public static readonly int kRegSetErr = kRegOperationErr | 0x01;     // Registryの書き込みが出来ない     
        public static readonly int kRegGetErr = kRegOperationErr | 0x02;     // Registryの読み込みが出来ない      

        /* チェッカの操作に関するエラー */
        static readonly int kMsqOperationErr = 0x50 & ~0x10;                // MsqChekerの操作に関するエラー
        /// <summary>
        /// 0x50 with 0x10 cleared is 0x40, so this code is 0x41.
        /// </summary>
        public static readonly int kMsqGetVerErr = kMsqOperationErr | 0x01;     // バージョンが取れない

        /* CCMの操作に関するエラー */
        public static readonly int kCcmOperationErr = 0x50;                // CCMの操作に関するエラー
        /// <summary>
        /// The CCM base keeps bit 0x10, so a connect failure is 0x51.
        /// </summary>
        public static readonly int kCcmConnectErr = kCcmOperationErr | 0x01;     // CCMに接続に失敗

        /// <summary>
        /// 0x70 &amp; ~0x10 is 0x60, so the port-open failure below is 0x61.
        /// </summary>
        static readonly int kFwOperationErr = 0x70 & ~0x10;                // ファイアウォールの操作に関するエラー        
        public static readonly int kFwOpenPortErr = kFwOperationErr | 0x01;     // ポートを開けられない。

        /* 致命的なエラー */
        public static readonly int kFatalErr = -1;
    }
}
