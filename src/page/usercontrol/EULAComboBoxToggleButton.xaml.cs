/*
 * Builds the XAML content of the toggle button; the parent control sets its data context and
 * handles its mouse-down.
 */
using System.Windows;
using System.Windows.Controls;

namespace InitializationTool.src.page.usercontrol
{
    /// <summary>
    /// Interaction logic for EULAComboBoxToggleButton.xaml
    /// </summary>
    public partial class EULAComboBoxToggleButton : UserControl
    {
        public EULAComboBoxToggleButton()
        {
            InitializeComponent();
        }
    }
}
