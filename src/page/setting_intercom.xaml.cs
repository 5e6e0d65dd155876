/*
 * Drives the intercom settings page: a checkbox turns the feature on, an interface combo lists the
 * device filters that currently match connected audio devices, and the 1/2 channel combos plus the
 * read-only 3/4 text boxes show which device goes to which channel pair. On the first load the
 * filters are built from supported suffixes, the page is initialised, and any saved selection in
 * the shared RxSettings is restored. The selection handlers form a chain: choosing an interface
 * fills the channel combos, and selecting in those fills the 3/4 text boxes. Start writes the
 * chosen mapping into the settings and Back stores only the enable flag before each moves to
 * another page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

using InitializationTool.src.control;
using InitializationTool.src.logger;
using InitializationTool.src.page.filter;

namespace InitializationTool.src.page
{
    /// <summary>
    /// setting_intercom.xaml の相互作用ロジック
    /// </summary>
    public partial class SettingIntercomPage : Page
    {
        PageControl page_control_;
        RxSettings settings_;
        DeviceAccessLibWrapper.DeviceAccessLibWrapper device_access_;

        /// <summary>
        /// Stays empty until the first Page_Loaded, and Page_Loaded uses its emptiness to mean "not
        /// yet initialised". If no supported suffix matched, it stays empty and the first-load
        /// branch runs again on the next load.
        /// </summary>
        List<DeviceNameFilter> filter_list_;
        /// <summary>
        /// Always item 0 of the interface combo; GetDeviceNameFilter finds no filter for it, which
        /// is how the selection handler recognises "nothing chosen".
        /// </summary>
        const string default_combobox_item_ = "Select list item";
        const string none_combobox_item_ = "none";
        const string not_available_text_ = "Not Available";
        static readonly Brush enable_color  = new SolidColorBrush(Color.FromArgb(255, 0, 0, 0));
        static readonly Brush disable_color = new SolidColorBrush(Color.FromArgb(255, 153, 153, 153)); // #999999

        /// <summary>
        /// The navigation commands are bound to an empty handler, so the page consumes refresh,
        /// back, forward and page-step commands itself and movement happens only through the Back
        /// and Start buttons.
        /// </summary>
        public SettingIntercomPage(PageControl page_control, RxSettings settings)
        {
            InitializeComponent();

            page_control_ = page_control;
            settings_ = settings;
            device_access_ = new DeviceAccessLibWrapper.DeviceAccessLibWrapper();

            filter_list_ = new List<DeviceNameFilter>();

            this.CommandBindings.Add(new CommandBinding(NavigationCommands.Refresh, DoNothing));
            this.CommandBindings.Add(new CommandBinding(NavigationCommands.BrowseBack, DoNothing));
            this.CommandBindings.Add(new CommandBinding(NavigationCommands.BrowseForward, DoNothing));
            this.CommandBindings.Add(new CommandBinding(NavigationCommands.NextPage, DoNothing));
            this.CommandBindings.Add(new CommandBinding(NavigationCommands.PreviousPage, DoNothing));
        }

        private void DoNothing(object sender, ExecutedRoutedEventArgs e) { }

        /// <summary>
        /// Setting IsChecked here can raise the Checked or Unchecked handlers, and the calls that
        /// follow then set the final combo states. The interface combo stays usable only when the
        /// stored flag is on.
        /// </summary>
        private void initPage()
        {
            EnableIntercomFunction.IsChecked = settings_.IsEnableIntercomFunction;
            initComboBoxItemList();

            updateComboBox(false, AudioIn12ComboBox);
            updateComboBox(false, AudioOut12ComboBox);
            updateComboBox(settings_.IsEnableIntercomFunction, AudioInterfaceComboBox);
        }

        /// <summary>
        /// The device names are queried again for every filter, and a filter is listed only when it
        /// matches at least one device now present. Because Clear leaves the selection at -1,
        /// setting index 0 raises AudioInterfaceComboBox_SelectionChanged with the placeholder,
        /// which clears the channel combos.
        /// </summary>
        private void initComboBoxItemList()
        {
            AudioInterfaceComboBox.Items.Clear();

            AudioInterfaceComboBox.Items.Add(default_combobox_item_);
            foreach (var x in filter_list_)
            {
                ValueType[] audio_device_names = null;
                ValueType[] output_device_names = null;
                device_access_.GetAudioDeviceName(ref audio_device_names, ref output_device_names);
                if (x.GetDeviceCount(ref audio_device_names, ref output_device_names) > 0)
                {
                    AudioInterfaceComboBox.Items.Add(x.GetKey());
                }
            }

            AudioInterfaceComboBox.SelectedIndex = 0;
            AudioIn12ComboBox.SelectedIndex = 0;
            AudioOut12ComboBox.SelectedIndex = 0;
        }

        /// <summary>
        /// Disabling a combo blocks clicks and tabbing and greys it without using IsEnabled, and it
        /// also resets the selection to the first item.
        /// </summary>
        private void updateComboBox(bool is_enable, ComboBox target)
        {
            target.IsReadOnly = !is_enable;
            target.IsHitTestVisible = is_enable;
            target.IsTabStop = is_enable;

            if (is_enable)
            {
                target.Foreground = enable_color;
            }
            else
            {
                target.SelectedIndex = 0;
                target.Foreground = disable_color;
            }
        }

        /// <summary>
        /// Linear search that returns the first filter whose key equals the given text. On a miss,
        /// including a null key when nothing is selected, the ref argument is left unchanged and
        /// false is returned.
        /// </summary>
        private bool GetDeviceNameFilter(string key, ref DeviceNameFilter device_name_filter)
        {
            foreach (var x in filter_list_)
            {
                if (key == x.GetKey())
                {
                    device_name_filter = x;
                    return true;
                }
            }

            return false;
        }

        private bool isSelectedDevice(ComboBox target, ref DeviceNameFilter filter)
        {
            return GetDeviceNameFilter((string)target.SelectedItem, ref filter);
        }

        private void showErrorDialog(string msg)
        {
            MessageBox.Show(msg, "Input Error", MessageBoxButton.OK);
        }

        /// <summary>
        /// The combos are reset before their items are replaced, so each ends up holding a single
        /// selected "Not Available" entry. Clearing the items also raises their SelectionChanged
        /// handlers.
        /// </summary>
        private void clearAudioCh()
        {
            updateComboBox(false, AudioIn12ComboBox);
            updateComboBox(false, AudioOut12ComboBox);
            AudioIn12ComboBox.Items.Clear();
            AudioOut12ComboBox.Items.Clear();

            AudioIn12ComboBox.Items.Add(not_available_text_);
            AudioOut12ComboBox.Items.Add(not_available_text_);

            AudioIn12ComboBox.SelectedIndex = 0;
            AudioOut12ComboBox.SelectedIndex = 0;
        }

        /// <summary>
        /// Stores the dictionary keys of the devices, not the display values shown in the combos.
        /// The channel count doubles for stereo: count_ 2 and not mono gives "4".
        /// </summary>
        private void setDeviceChannelInfo(DeviceNameFilter filter)
        {
            settings_.DeviceName = (string)AudioInterfaceComboBox.SelectedItem;

            int devicechannel_num = filter.count_;
            if (!filter.is_mono_)
            {
                devicechannel_num *= 2;
            }
            settings_.DeviceChannelNum = devicechannel_num.ToString();

            // The 1/2 combo is filled in list order, so index 0 maps the first input device to 1/2
            // and the last to 3/4. Any other index swaps them.
            if (AudioIn12ComboBox.SelectedIndex == 0)
            {
                settings_.Audio12.inputIndex = filter.input_device_name_.First().Key;
                settings_.Audio34.inputIndex = filter.input_device_name_.Last().Key;
            }
            else
            {
                settings_.Audio12.inputIndex = filter.input_device_name_.Last().Key;
                settings_.Audio34.inputIndex = filter.input_device_name_.First().Key;
            }

            if (AudioOut12ComboBox.SelectedIndex == 0)
            {
                settings_.Audio12.outputIndex = filter.output_device_name_.First().Key;
                settings_.Audio34.outputIndex = filter.output_device_name_.Last().Key;
            }
            else
            {
                settings_.Audio12.outputIndex = filter.output_device_name_.Last().Key;
                settings_.Audio34.outputIndex = filter.output_device_name_.First().Key;
            }

            // When fewer devices than max_device_cnt_ were found, 3/4 gets "none" and the
            // assignments above are overwritten. With one device, First and Last are the same
            // entry.
            if (filter.count_ < filter.max_device_cnt_)
            {
                settings_.Audio34.inputIndex = none_combobox_item_;
                settings_.Audio34.outputIndex = none_combobox_item_;
            }
        }

        /// <summary>
        /// Restores a saved selection only when the stored device name is still listed. Selecting
        /// it raises the interface handler, which fills the channel combos before the saved keys
        /// are matched against them.
        /// </summary>
        private void applySettings()
        {
            // Enableでない時はApplyは無視
            if (!settings_.IsEnableIntercomFunction)
                return;

            // 起動時だけ実施
            foreach (string x in AudioInterfaceComboBox.Items)
            {
                if (x == settings_.DeviceName)
                {
                    AudioInterfaceComboBox.SelectedItem = x;
                    DeviceNameFilter device_name_filter = null;
                    GetDeviceNameFilter(settings_.DeviceName, ref device_name_filter);

                    // Each entry holds the saved key, the list used to turn that key into a
                    // display name, and the setter that selects that name in the matching combo.
                    // Only the 1/2 pair is restored, because the 3/4 text boxes follow from it
                    // through the selection handlers.
                    var restore_list = new List<Tuple<string, List<KeyValuePair<string, string>>, Action<string>>>();
                    restore_list.Add(Tuple.Create<string, List<KeyValuePair<string, string>>, Action<string>>(
                        settings_.Audio12.inputIndex, device_name_filter.input_device_name_
                        , (string s) => { AudioIn12ComboBox.SelectedItem = s; })
                        );
                    restore_list.Add(Tuple.Create<string, List<KeyValuePair<string, string>>, Action<string>>(
                        settings_.Audio12.outputIndex, device_name_filter.output_device_name_
                        , (string s) => { AudioOut12ComboBox.SelectedItem = s; })
                        );
                    foreach (var restore in restore_list)
                    {
                        string item = "";
                        device_name_filter.GetDeviceName(restore.Item1, restore.Item2, ref item);
                        restore.Item3(item);
                    }

                    break;
                }
            }
        }

        /// <summary>
        /// Only the colour is changed here; the callers write the device text right after.
        /// </summary>
        private void enableTextBox()
        {
            AudioIn34Textbox.Foreground = enable_color;
            AudioOut34Textbox.Foreground  = enable_color;
        }

        /// <summary>
        /// Both text boxes are always overwritten together, whichever direction triggered the call.
        /// </summary>
        private void disableTextBox()
        {
            AudioIn34Textbox.Text = not_available_text_;
            AudioOut34Textbox.Text  = not_available_text_;

            AudioIn34Textbox.Foreground = disable_color;
            AudioOut34Textbox.Foreground = disable_color;
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            if (filter_list_.Count == 0)
            {
                // Page_Loadedは、ページ表示の都度発生する
                // 単純にページの移動のみの時は再度generateFilterListを
                // 実行しないように初めの1回のみ処理を実行する

                disableTextBox();

                var Support_dev_name = RegistryControl.Instance.GetSupportDeviceName();
                foreach (string x in Support_dev_name)
                {
                    Logger.Debug(string.Format("sup {0}", x.ToString()));
                }

                ValueType[] audio_device_names = null;
                ValueType[] output_device_names = null;
                // The raw input and output name lists are logged, and a null result skips logging.
                // Filters are then derived from the input names alone.
                device_access_.GetAudioDeviceName(ref audio_device_names, ref output_device_names);

                if(audio_device_names != null)
                {
                    foreach (var x in audio_device_names)
                    {
                        Logger.Debug(string.Format("in  {0}", x.ToString()));
                    }
                }

                if(output_device_names != null)
                {
                    foreach (var x in output_device_names)
                    {
                        Logger.Debug(string.Format("out {0}", x.ToString()));
                    }
                }


                DeviceNameSuffixFilter filter = new DeviceNameSuffixFilter();
                var suffixs = filter.GetSupportSuffix(audio_device_names, Support_dev_name);
                foreach (string x in suffixs)
                {
                    Logger.Debug(string.Format("suf {0}", x));
                    filter_list_.Add(new DeviceNameFilter(x));
                }

                initPage();
                applySettings();
            }
            else
            {
                // On later visits the page is rebuilt only when the checkbox no longer matches the
                // stored flag; otherwise the user's current selections are kept.
                if (EnableIntercomFunction.IsChecked != settings_.IsEnableIntercomFunction)
                {
                    initPage();
                }
            }
        }

        private void BackButtonClick(object sender, RoutedEventArgs e)
        {
            // A null IsChecked counts as off. Back stores only the flag and leaves the device
            // mapping unchanged.
            settings_.IsEnableIntercomFunction = (EnableIntercomFunction.IsChecked == true) ? true : false;

            object[] param = { page_control_ };
            if (settings_.IO_Config == RxSettings.two_output) {
                // お電話機能有、3G-SDI2出力
                page_control_.PageMove(PageId.SETTING_SDI, param);
            } else {
                // お電話機能有、TX
                page_control_.PageMove(PageId.SETTING_TX, param);
            }
        }

        private void StartButtonClick(object sender, RoutedEventArgs e)
        {
            settings_.IsEnableIntercomFunction = (EnableIntercomFunction.IsChecked == true) ? true: false;

            // The device mapping is written only while the feature is on. The interface handler
            // disables Start while the placeholder is selected with the checkbox on.
            if (EnableIntercomFunction.IsChecked == true)
            {
                DeviceNameFilter filter = null;
                isSelectedDevice(AudioInterfaceComboBox, ref filter);
                setDeviceChannelInfo(filter);
            }

            object[] param = { page_control_ };
            page_control_.PageMove(PageId.SETTING_PROGRESS, param);
        }

        /// <summary>
        /// Rebuilding the list reselects the placeholder, so Start stays disabled until a real
        /// interface is chosen.
        /// </summary>
        private void EnableIntercomFunction_Checked(object sender, RoutedEventArgs e)
        {
            updateComboBox(true, AudioInterfaceComboBox);
            updateComboBox(false, AudioIn12ComboBox);
            updateComboBox(false, AudioOut12ComboBox);
            initComboBoxItemList();
        }

        /// <summary>
        /// Resetting the interface combo reselects the placeholder; since the checkbox is now off,
        /// the handler leaves Start alone. Start is then enabled explicitly so the user can
        /// continue without intercom.
        /// </summary>
        private void EnableIntercomFunction_Unchecked(object sender, RoutedEventArgs e)
        {
            updateComboBox(false, AudioInterfaceComboBox);

            clearAudioCh();
            StartButton.IsEnabled = true;
        }

        private void AudioIn12ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            DeviceNameFilter filter = null;

            // 新たな初期化項目でFilterが見つからないことがある。他の選択がされるまでの暫定処置
            if (!GetDeviceNameFilter((string)AudioInterfaceComboBox.SelectedItem, ref filter) || (filter.count_ == 1))
            {
                disableTextBox();
                return;
            }

            // disableTextBox は全部 not_available_text_を入れるため1chのみの時には呼出しちゃだめ
            enableTextBox();

            // Shows whichever device is not picked for 1/2. With entries [A, B], choosing A (index
            // 0) shows B and choosing B shows A.
            AudioIn34Textbox.Text = filter.input_device_name_.First().Value;
            if (AudioIn12ComboBox.SelectedIndex == 0)
            {
                AudioIn34Textbox.Text = filter.input_device_name_.Last().Value;
            }
        }

        private void AudioOut12ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            DeviceNameFilter filter = null;

            // 新たな初期化項目でFilterが見つからないことがある。他の選択がされるまでの暫定処置
            if (!GetDeviceNameFilter((string)AudioInterfaceComboBox.SelectedItem, ref filter) || (filter.count_ == 1))
            {
                disableTextBox();
                return;
            }

            // disableTextBox は全部 not_available_text_を入れるため1chのみの時には呼出しちゃだめ
            enableTextBox();

            // Mirror of the input handler, using the output list. Index 0 shows the last entry and
            // any other index shows the first.
            AudioOut34Textbox.Text = filter.output_device_name_.First().Value;
            if (AudioOut12ComboBox.SelectedIndex == 0)
            {
                AudioOut34Textbox.Text = filter.output_device_name_.Last().Value;
            }
        }

        private void AudioInterfaceComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            String text = (String)AudioInterfaceComboBox.SelectedItem;
            DeviceNameFilter filter = null;

            // default_combobox_item_ が選択されていた時
            if (!GetDeviceNameFilter(text, ref filter))
            {
                // 他の操作{EnableIntercomFunction}で強制的に発火されるが
                if(EnableIntercomFunction.IsChecked == true)
                { 
                    StartButton.IsEnabled = false;
                }

                clearAudioCh();
                return;
            }

            // 妥当な項目を選択した時は
            StartButton.IsEnabled = true;  

            updateComboBox(true, AudioIn12ComboBox);
            AudioIn12ComboBox.Items.Clear();

            // Combos show the Value of each entry in list order; setDeviceChannelInfo and the 3/4
            // handlers rely on that order to tell first from last.
            foreach (var x in filter.input_device_name_)
            {
                AudioIn12ComboBox.Items.Add(x.Value);
            }
            // Selecting index 0 raises the channel handler, which reads this interface selection
            // to fill the 3/4 text box.
            AudioIn12ComboBox.SelectedIndex = 0;

            updateComboBox(true, AudioOut12ComboBox);
            AudioOut12ComboBox.Items.Clear();

            foreach (var x in filter.output_device_name_)
            {
                AudioOut12ComboBox.Items.Add(x.Value);
            }
            AudioOut12ComboBox.SelectedIndex = 0;

            // With one device the channel combos stay usable, but the 3/4 boxes are forced back to
            // "Not Available" after the channel handlers ran.
            if(filter.count_ == 1)
            {
                disableTextBox();
            }
        }
    }
}
