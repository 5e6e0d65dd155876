/*
 * Plain data holder whose public string fields carry the values of an Rx setting file, including
 * ports and the stream limit, which are kept as text.
 */
namespace InitializationTool.src.setting
{   
    /// <summary>
    /// RxSettingファイルの情報を保持する
    /// </summary>
    public class RxSettingEntity
    {
        public string CCMURL;
        public string CCMPort;
        public string RXName; 
        public string FilePath;
        public string AuthUserName;     
        public string AP;
        public string SerialNumber;
        public string ExternalAddress;
        public string ExternalPort;
        public string MaxStreamingNum;
    }
}
