namespace InitializationTool.src.model
{
    /// <summary>
    /// 診断結果の状態
    /// </summary>
    public enum CheckState
    {
        /// <summary> 未処理状態 </summary>
        IDLE = 0,
        /// <summary> 成功 </summary>
        OK,
        /// <summary> 失敗 </summary>
        NG,
        /// <summary> 診断中 </summary>
        RUNNING,
        /// <summary> 未確認 </summary>
        UNCHECKED,
    }
}
