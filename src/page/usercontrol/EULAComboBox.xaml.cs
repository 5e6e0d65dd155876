/*
 * Hosts a toggle button and a drop-down list that share one EULAComboBoxViewModel, and turns their
 * mouse and selection events into changes on that model. A mouse-down on the button flips whether
 * the list is open. Selecting item 1 or 2 sets the model's selection, which also closes the list.
 * Hovering over an item records which one is hovered, and the list's background depends on it. The
 * list's SelectionChanged is passed on unchanged through this control's own event, and Collapse
 * lets a parent close the list.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace InitializationTool.src.page.usercontrol
{
    /// <summary>
    /// Interaction logic for EULAComboBox.xaml
    /// </summary>
    public partial class EULAComboBox : UserControl
    {
        public event SelectionChangedEventHandler SelectionChanged;

        /// <summary>
        /// The one model behind both children, so the button, the list and this control all bind to
        /// the same state.
        /// </summary>
        private EULAComboBoxViewModel model = new EULAComboBoxViewModel();

        public EULAComboBox()
        {
            // Must run before the lines below, because it creates the named child controls they
            // use.
            InitializeComponent();

            DataContext = model;
            EULAComboBoxToggleButton.DataContext = model;
            EULAComboBoxList.DataContext = model;

            // The two items are reached through the child list, and their Selected events set the
            // model's selection directly.
            EULAComboBoxList.EULAListBoxItem1.Selected += new RoutedEventHandler(this.EULAListBoxItem1_Selected);
            EULAComboBoxList.EULAListBoxItem2.Selected += new RoutedEventHandler(this.EULAListBoxItem2_Selected);

            EULAComboBoxList.SelectionChanged += new SelectionChangedEventHandler(this.EULAComboBoxList_SelectionChanged);

            EULAComboBoxList.MouseOverItem1Changed += new MouseEventHandler(this.EULAListBoxItem1_MouseEnter);
            EULAComboBoxList.MouseOverItem2Changed += new MouseEventHandler(this.EULAListBoxItem2_MouseEnter);

            EULAComboBoxToggleButton.MouseDown += new MouseButtonEventHandler(EULAComboBoxToggleButtonMouseDown);
        }

        public void Collapse()
        {
            model.IsToggleButtonSelected = false;
        }

        private void EULAComboBoxList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Copying the event to a local keeps a handler that is removed after the null check
            // from causing a null call.
            var eventOccur = SelectionChanged;
            eventOccur?.Invoke(sender, e);
        }

        private void EULAListBoxItem1_Selected(object sender, RoutedEventArgs e)
        {
            // A selection set through the model also closes the list, which resets the hover index
            // to 0.
            model.ItemSelection = 1;
        }

        private void EULAListBoxItem1_MouseEnter(object sender, RoutedEventArgs e)
        {
            model.MouseOverItem = 1;
        }

        private void EULAListBoxItem2_Selected(object sender, RoutedEventArgs e)
        {
            model.ItemSelection = 2;
        }

        private void EULAListBoxItem2_MouseEnter(object sender, RoutedEventArgs e)
        {
            model.MouseOverItem = 2;
        }

        private void EULAComboBoxToggleButtonMouseDown(object sender, MouseButtonEventArgs e)
        {
            model.IsToggleButtonSelected = !model.IsToggleButtonSelected;
        }
    }
}
