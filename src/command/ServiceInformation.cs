namespace InitializationTool.src.command
{
    /// <summary>
    /// Serviceの選別で使用
    /// </summary>
    public class ServiceInformation
    {
        /// <summary> 有効であるかどうか </summary>
        public bool IsEnabled { set; get; }
        /// <summary> サービス名 </summary>
        public string Name { set; get; }
    }
}
