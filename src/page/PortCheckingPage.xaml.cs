/*
 * Page whose bindings show whatever object the caller passes in as its data context. Its back
 * button returns to the port check input page through PageControl with no arguments. As on the
 * main menu, the built-in navigation commands are bound to an empty handler so they go no further.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using InitializationTool.src.control;

namespace InitializationTool.src.page
{
    public partial class PortCheckingPage : Page
    {
        private PageControl page_control_;

        public PortCheckingPage(PageControl page_control, object data_context)
        {
            // Set before InitializeComponent so the bindings created while the markup loads
            // already see the supplied object.
            this.DataContext = data_context;
            this.InitializeComponent();

            page_control_ = page_control;
            BackButton.Click += (s, e) => { page_control_.PageMove(PageId.PORT_CHECK_INPUT, null); };

            // Same empty-handler bindings as the main menu, keeping page changes under
            // PageControl.
            this.CommandBindings.Add(new CommandBinding(NavigationCommands.Refresh, this.DoNothing));
            this.CommandBindings.Add(new CommandBinding(NavigationCommands.BrowseBack, this.DoNothing));
            this.CommandBindings.Add(new CommandBinding(NavigationCommands.BrowseForward, this.DoNothing));
            this.CommandBindings.Add(new CommandBinding(NavigationCommands.NextPage, this.DoNothing));
            this.CommandBindings.Add(new CommandBinding(NavigationCommands.PreviousPage, this.DoNothing));
        }

        private void DoNothing(object sender, ExecutedRoutedEventArgs e) { }
    }
}
