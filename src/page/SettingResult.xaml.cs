/*
 * Registered as the page for PageId.SETTING_RESULT. It adds nothing of its own and passes the page
 * controller and the shared settings straight to the ResultPage base.
 */
using InitializationTool.src.control;

namespace InitializationTool.src.page
{
    /// <summary>
    /// SettingResult.xaml の相互作用ロジック
    /// </summary>
    internal class SettingResult : ResultPage
    {
        public SettingResult(PageControl page_control, RxSettings settings) 
            : base(page_control, settings)
        {
        }
    }
}
