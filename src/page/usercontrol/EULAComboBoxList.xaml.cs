/*
 * Raises three events that pass on the list's selection change and the mouse entering item 1 or
 * item 2. Each keeps the original sender and arguments, and EULAComboBox subscribes to all three.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace InitializationTool.src.page.usercontrol
{
    /// <summary>
    /// Interaction logic for EULAComboBoxList.xaml
    /// </summary>
    public partial class EULAComboBoxList : UserControl
    {
        public event SelectionChangedEventHandler SelectionChanged;
        public event MouseEventHandler MouseOverItem1Changed;
        public event MouseEventHandler MouseOverItem2Changed;
        public EULAComboBoxList()
        {
            InitializeComponent();
        }

        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Reading the event into a local means the null check and the call see the same set of
            // handlers.
            var eventOccur = SelectionChanged;
            eventOccur?.Invoke(sender, e);
        }

        private void EULAListBoxItem1_MouseEnter(object sender, MouseEventArgs e)
        {
            var eventOccur = MouseOverItem1Changed;
            eventOccur?.Invoke(sender, e);
        }

        private void EULAListBoxItem2_MouseEnter(object sender, MouseEventArgs e)
        {
            var eventOccur = MouseOverItem2Changed;
            eventOccur?.Invoke(sender, e);
        }
    }
}
