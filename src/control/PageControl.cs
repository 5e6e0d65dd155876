/*
 * Builds every application page once and keeps it for the whole run, so moving to a PageId always
 * shows the same page instance with whatever state it still holds. Pages get this controller in
 * their constructors and call PageMove to change screens; PageMove finds the page through GetPage
 * and hands it to the WPF NavigationService. Most pages share one RxSettings object, and the three
 * port-check pages share one PortCheckViewModel.
 */
using InitializationTool.src.logger;
using InitializationTool.src.model;
using InitializationTool.src.page;
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace InitializationTool.src.control
{
    public class PageControl
    {
        /// <summary>
        /// ページ保持マップ
        /// </summary>
        /// <remarks>
        /// キー：PageID
        /// </remarks>
        Dictionary<PageId, Page> page_map_;

        /// <summary>
        /// ナビゲーション
        /// </summary>
        NavigationService navi_;


        public PageControl(NavigationService navi, RxSettings settings, PortCheckViewModel port_check_vm)
        {
            navi_ = navi;

            // All pages are created here at once, so each page's constructor runs when this
            // controller is built, not when the page is first shown. A PageId with no entry here
            // can't be navigated to: GetPage returns null for it.
            page_map_ = new Dictionary<PageId, Page>
            {
                // 初期表示
                { PageId.MAIN_MENU, new MainMenuPage(this, settings) },
                { PageId.SETTING_RX, new SettingCCMPage(this, settings) },
                { PageId.SETTING_SDI, new SettingSDIPage(this, settings) },
                { PageId.SETTING_TX, new SettingTXPage(this, settings) },
                { PageId.SETTING_INTERCOM, new SettingIntercomPage(this, settings) },
                { PageId.SETTING_PROGRESS, new SettingProgress(this, settings) },
                { PageId.SETTING_RESULT, new SettingResult(this, settings) },
                { PageId.RESET, new SettingResetPage(this, settings) },
                { PageId.RESET_PROGRESS, new ResetProgress(this, settings) },
                { PageId.RESET_RESULT, new ResetResult(this, settings) },
                { PageId.DIAGNOSIS_PROGRESS, new DiagnosisProgress(this, settings) },
                { PageId.DIAGNOSIS_RESULT, new DiagnosisResult(this, settings) },
                { PageId.RESTART_PROGRESS, new RestartProgress(this, settings) },
                { PageId.RESTART_RESULT, new RestartResultPage(this, settings) },
                { PageId.ABOUT, new AboutPage(this, settings) },
                { PageId.AGREEMENT, new AgreementPage(this, settings) },
                { PageId.PORT_CHECK_INPUT, new PortCheckInputPage(this, port_check_vm) },
                { PageId.PORT_CHECK_PREPARE, new PortCheckPreparePage(this, port_check_vm) },
                { PageId.PORT_CHECKING, new PortCheckingPage(this, port_check_vm) },
            };
        }

        /// <summary>
        /// 指定したPageIDに紐づいたページを返却する
        /// </summary>
        /// <param name="id">ページID</param>
        /// <returns>ページ</returns>
        public Page GetPage(PageId id)
        {
            Page ret = null;
            // An unknown id gives null instead of throwing KeyNotFoundException.
            if (page_map_.TryGetValue(id, out ret) == true)
            { 
                return ret;
            }

            return null;
        }

        /// <summary>
        /// 指定したPageIDに紐づいたページに遷移する
        /// </summary>
        /// <param name="id">ページID</param>
        /// <param name="objs">ページに引き渡すオブジェクトの配列</param>
        /// <returns>結果</returns>
        public bool PageMove(PageId id, object[] objs)
        {
            bool ret = true;
            
            try
            {
                Page page = GetPage(id);
                // An id with no page is skipped without navigating, and the result stays true.
                if (page != null)
                {
                    navi_.Navigate(page);
                }
            }
            catch (Exception e)
            {
                // Any exception from the lookup or from Navigate is logged and turned into a false
                // result, so it never reaches the caller.
                ret = false;
                Logger.Error(string.Format("page move error. msg: {0}", e.Message));
            }

            return ret;
        }
    }
}
