/*
 * Result page for a reset; it adds nothing to ResultPage and only passes page control and settings
 * to its constructor.
 */
using System.Management;
using Microsoft.Win32;
using InitializationTool.src.control;
using InitializationTool.src.logger;
using InitializationTool.Properties;
using System.Windows.Media.Animation;

namespace InitializationTool.src.page
{
    class ResetResult : ResultPage
    {
        public ResetResult(PageControl page_control, RxSettings settings) : base(page_control, settings)
        {
        }
    }
}
