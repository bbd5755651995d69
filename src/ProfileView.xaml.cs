/*
 * Code-behind for a WPF mouse profile page. On each activation it connects seven button indicator
 * child views, a lighting effect selector with two colour buttons, four DPI slots, a key-action
 * view and four report-rate radio buttons to the ReactiveUI view model, and all of these bindings
 * are released on deactivation. Several groups of controls share one integer in the view model,
 * and pairs of small converters map each control's index to and from that integer. Each activation
 * and each MainWindow.Fw_Msg event runs CheckStatus, which runs an external version checker, waits
 * for it to exit, and turns its exit-code bits into the update button's enabled state and a
 * message text.
 */
using Legion.Haller;
using Galbetor.UI.Mouse;
using NLog;
using ReactiveUI;
using System;
using System.Diagnostics;
using System.Reactive.Disposables;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Galbetor.Module.G90proX
{
    /// <summary>
    /// Interaction logic for ProfileView.xaml
    /// </summary>
    public partial class ProfileView : ReactiveUserControl<ProfileViewModel>
    {
        /// <summary>
        /// NLog logger, used only by Update_fw_Click to record an updater that failed to start.
        /// </summary>
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        public ProfileView()
        {
            InitializeComponent();
            // The body runs on every activation, so ViewModel must already be set because it is
            // dereferenced directly; every binding is added to disposables so that it is undone on
            // deactivation and rebuilt on the next activation.
            this.WhenActivated(disposables =>
            {
                // Each indicator takes the element at its position, so ButtonIndicator must hold
                // at least seven entries or this indexing throws.
                this.ButtonIndicator1.ViewModel = this.ViewModel.ButtonIndicator[0];
                this.ButtonIndicator2.ViewModel = this.ViewModel.ButtonIndicator[1];
                this.ButtonIndicator3.ViewModel = this.ViewModel.ButtonIndicator[2];
                this.ButtonIndicator4.ViewModel = this.ViewModel.ButtonIndicator[3];
                this.ButtonIndicator5.ViewModel = this.ViewModel.ButtonIndicator[4];
                this.ButtonIndicator6.ViewModel = this.ViewModel.ButtonIndicator[5];
                this.ButtonIndicator7.ViewModel = this.ViewModel.ButtonIndicator[6];

                // The options are assigned before SelectedIndex is bound, so the index pushed from
                // the view model points into a list that is already filled.
                this.lighting_effect_0.ItemsSource = Protocol.Lighting.EffectOptions;

                this.Bind(this.ViewModel, m => m.LightingEffect0, v => v.lighting_effect_0.SelectedIndex).DisposeWith(disposables);
                this.BindCommand(this.ViewModel, m => m.CommandColor0, v => v.lighting_color_0).DisposeWith(disposables);
                // Two-way: the view model's Color becomes a new SolidColorBrush for the button
                // background, and a background written back from the view is turned into its
                // Color.
                this.Bind(this.ViewModel, m => m.Color0, v => v.lighting_color_0.Background, ConvertToSolidColorBrush, ConvertToColor).DisposeWith(disposables);
                this.OneWayBind(this.ViewModel, m => m.VisibilityColor0, v => v.lighting_color_0.Visibility).DisposeWith(disposables);

                this.BindCommand(this.ViewModel, m => m.CommandColor0Alt, v => v.lighting_color_0_alt).DisposeWith(disposables);
                this.Bind(this.ViewModel, m => m.Color0Alt, v => v.lighting_color_0_alt.Background, ConvertToSolidColorBrush, ConvertToColor).DisposeWith(disposables);
                this.OneWayBind(this.ViewModel, m => m.VisibilityColor0Alt, v => v.lighting_color_0_alt.Visibility).DisposeWith(disposables);

                this.Bind(this.ViewModel, m => m.KeyActionViewModel, v => v.LayoutViewAction.ViewModel).DisposeWith(disposables);

                // Titles count from 1 while the controls count from 0, so DPI2 shows the looked-up
                // text followed by " 3".
                this.DPI0.Title.Text = string.Format("{0} 1", Internationalization.FindString("Legion.Mouse.DPIText"));
                this.DPI1.Title.Text = string.Format("{0} 2", Internationalization.FindString("Legion.Mouse.DPIText"));
                this.DPI2.Title.Text = string.Format("{0} 3", Internationalization.FindString("Legion.Mouse.DPIText"));
                this.DPI3.Title.Text = string.Format("{0} 4", Internationalization.FindString("Legion.Mouse.DPIText"));

                this.DPI0.SliderDPI.Maximum = 8000;
                this.DPI1.SliderDPI.Maximum = 8000;
                this.DPI2.SliderDPI.Maximum = 8000;
                this.DPI3.SliderDPI.Maximum = 8000;

                this.Bind(this.ViewModel, m => m.DPI0, v => v.DPI0.Value).DisposeWith(disposables);
                this.Bind(this.ViewModel, m => m.DPI1, v => v.DPI1.Value).DisposeWith(disposables);
                this.Bind(this.ViewModel, m => m.DPI2, v => v.DPI2.Value).DisposeWith(disposables);
                this.Bind(this.ViewModel, m => m.DPI3, v => v.DPI3.Value).DisposeWith(disposables);
                // All four slots bind to one DPIActiveIndex. With index 2, only DPI2 is checked;
                // checking DPI1 writes 1, and DPI2 becoming unchecked writes back the current
                // value rather than a new one.
                this.Bind(this.ViewModel, m => m.DPIActiveIndex, v => v.DPI0.IsChecked, a => ConvertActiveIndexVM2V(0, a), a => ConvertActiveIndexV2VM(0, a)).DisposeWith(disposables);
                this.Bind(this.ViewModel, m => m.DPIActiveIndex, v => v.DPI1.IsChecked, a => ConvertActiveIndexVM2V(1, a), a => ConvertActiveIndexV2VM(1, a)).DisposeWith(disposables);
                this.Bind(this.ViewModel, m => m.DPIActiveIndex, v => v.DPI2.IsChecked, a => ConvertActiveIndexVM2V(2, a), a => ConvertActiveIndexV2VM(2, a)).DisposeWith(disposables);
                this.Bind(this.ViewModel, m => m.DPIActiveIndex, v => v.DPI3.IsChecked, a => ConvertActiveIndexVM2V(3, a), a => ConvertActiveIndexV2VM(3, a)).DisposeWith(disposables);
                // Only containers 1 to 3 follow DPILevel, so nothing bound here ever hides the
                // first slot.
                this.OneWayBind(this.ViewModel, m => m.DPILevel, v => v.DPIContainer1.Visibility, a => ConvertDPIVisibilityVM2V(1, a)).DisposeWith(disposables);
                this.OneWayBind(this.ViewModel, m => m.DPILevel, v => v.DPIContainer2.Visibility, a => ConvertDPIVisibilityVM2V(2, a)).DisposeWith(disposables);
                this.OneWayBind(this.ViewModel, m => m.DPILevel, v => v.DPIContainer3.Visibility, a => ConvertDPIVisibilityVM2V(3, a)).DisposeWith(disposables);
                this.OneWayBind(this.ViewModel, m => m.DPILevel, v => v.DPILevel.Text, i => string.Format("{0}", i)).DisposeWith(disposables);

                this.BindCommand(this.ViewModel, m => m.CommandPerformanceAddLevel, v => v.ButtonAdd).DisposeWith(disposables);
                this.BindCommand(this.ViewModel, m => m.CommandPerformanceRemoveLevel, v => v.ButtonRemove).DisposeWith(disposables);

                // The report-rate radios use the same scheme as the DPI slots: each radio's index,
                // 0 to 3, is the ReportRate value it stands for.
                this.Bind(this.ViewModel, m => m.ReportRate, v => v.RadioReportRate0.IsChecked, a => ConvertReportRateVM2V(0, a), a => ConvertReportRateV2VM(0, a)).DisposeWith(disposables);
                this.Bind(this.ViewModel, m => m.ReportRate, v => v.RadioReportRate1.IsChecked, a => ConvertReportRateVM2V(1, a), a => ConvertReportRateV2VM(1, a)).DisposeWith(disposables);
                this.Bind(this.ViewModel, m => m.ReportRate, v => v.RadioReportRate2.IsChecked, a => ConvertReportRateVM2V(2, a), a => ConvertReportRateV2VM(2, a)).DisposeWith(disposables);
                this.Bind(this.ViewModel, m => m.ReportRate, v => v.RadioReportRate3.IsChecked, a => ConvertReportRateVM2V(3, a), a => ConvertReportRateV2VM(3, a)).DisposeWith(disposables);

                // Activation can run again on the same view. Removing the handler before adding it
                // keeps exactly one subscription, so each message triggers one CheckStatus.
                // Deactivation removes it, so a view that is gone is not kept alive or checked.
                MainWindow.Fw_Msg -= ViewModel_Fw_Msg;
                MainWindow.Fw_Msg += ViewModel_Fw_Msg;
                Disposable.Create(() => MainWindow.Fw_Msg -= ViewModel_Fw_Msg).DisposeWith(disposables);
                // Checks once per activation, so the update button matches the device before any
                // firmware message arrives.
                CheckStatus();
            });


        }
        private void ViewModel_Fw_Msg()
        {
            CheckStatus();
        }
        /// <summary>
        /// A checked radio returns its own index. An unchecked one returns the current ReportRate,
        /// so only the radio that turns on changes the value.
        /// </summary>
        private int ConvertReportRateV2VM(int v, bool? a)
        {
            if(a == true)
            {
                return v;
            }
            return this.ViewModel.ReportRate;
        }
        /// <summary>
        /// True only for the radio whose index equals ReportRate; a rate outside 0 to 3 leaves all
        /// four unchecked.
        /// </summary>
        private bool? ConvertReportRateVM2V(int v, int a)
        {
            return v == a;
        }
        /// <summary>
        /// Same rule as the report-rate converter: only the slot being checked writes its index,
        /// and the others write back the current value.
        /// </summary>
        private int ConvertActiveIndexV2VM(int index, bool arg)
        {
            if (arg) return index;
            return this.ViewModel.DPIActiveIndex;
        }
        private bool ConvertActiveIndexVM2V(int index, int arg)
        {
            return index == arg;
        }
        private int ConvertDPIVisibilityV2VM(int index, Visibility arg)
        {
            if (arg == Visibility.Visible) return index;
            return this.ViewModel.DPILevel;
        }
        /// <summary>
        /// A container is visible only while its index is below the level. With level 3, containers
        /// 1 and 2 are visible and 3 is collapsed; with level 1, all three are collapsed.
        /// </summary>
        private Visibility ConvertDPIVisibilityVM2V(int index, int arg)
        {
            if (index >= arg) return Visibility.Collapsed;
            return Visibility.Visible;
        }
        private Color ConvertToColor(Brush b)
        {
            // Expects the background to be a SolidColorBrush, which is what
            // ConvertToSolidColorBrush produces.
            return (b as SolidColorBrush).Color;
        }
        private Brush ConvertToSolidColorBrush(Color c)
        {
            return new SolidColorBrush(c);
        }
        private void LightingStack1_MouseEnter(object sender, MouseEventArgs e)
        {
            this.LightingIndicator1.IsHighlight = true;
        }
        private void LightingStack1_MouseLeave(object sender, MouseEventArgs e)
        {
            this.LightingIndicator1.IsHighlight = false;
        }

        private void Update_fw_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Builds the same argument string as CheckStatus, so the updater and the checker
                // receive the same device path, read from the view model at click time.
                string str_arg = string.Format("device={0} device_path={1} extra={2}", "G90proX", this.ViewModel.Device_Path.DevicePath, "wired");
                Process p = new Process();
                ProcessStartInfo info = new ProcessStartInfo("DeviceUpdate\\AlvovoUpdate_Fw.exe", str_arg);
                p.StartInfo = info;
                // Started through the shell and not waited on; nothing in this method reruns the
                // status check afterwards.
                p.StartInfo.UseShellExecute = true;
                p.Start();
            }
            catch (Exception ex)
            {
                // A start failure is only logged, and the click has no other effect.
                Logger.Error(ex, "G90proX firmware updater could not be started");
            }
        }

        public void CheckStatus()
        {
            try
            {
                // Invoke runs the body on the UI thread and blocks the caller until it finishes,
                // so Fw_Msg may be raised from any thread. The checker's WaitForExit therefore
                // holds the UI thread until the checker exits.
                App.Current.Dispatcher.Invoke(() =>
                    {
                        string msg = "";
                        // The returned flag decides the button state, and msg is shown in every
                        // case, including an exception message set by CheckFw_Update.
                        if (CheckFw_Update(string.Format("device={0} device_path={1} extra={2}", "G90proX", this.ViewModel.Device_Path.DevicePath, "wired"), ref msg))
                        {
                            this.btn_update_fw.IsEnabled = true;
                        }
                        else
                        {
                            this.btn_update_fw.IsEnabled = false;
                        }
                        this.tbl_msg.Text = msg;
                    });
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Runs the checker with no window, waits for it, and reads bits of its exit code in a
        /// fixed order of precedence. Only a true result enables the update button in CheckStatus.
        /// </summary>
        public static bool CheckFw_Update(string param, ref string msg)
        {
            try
            {
                Process p = CreateProcessTasks("DeviceUpdate\\DeviceVersion.exe", param, true);
                p.Start();
                p.WaitForExit();
                // With bit 0 set, bits 6 or 7 are tested first, then bit 5, then bit 4. For
                // example, 0x41 gives the first message, 0x31 has bits 4 and 5 set and bit 5 wins,
                // and 0x01 gives the new-firmware message and true.
                if (GetBitValue(p.ExitCode, 0))
                {
                    if (GetBitValue(p.ExitCode, 6) || GetBitValue(p.ExitCode, 7))
                    {
                        msg = Internationalization.FindString("Legion.Firmware.M600Unnecessary_Text");
                        return false;
                    }
                    else if (GetBitValue(p.ExitCode, 5))
                    {
                        msg = Internationalization.FindString("Legion.Firmware.Lack_M600Dongle_Text");
                        return false;
                    }
                    else if (GetBitValue(p.ExitCode, 4))
                    {
                        msg = Internationalization.FindString("Legion.Firmware.Lack_M600Mouse_Text");
                        return false;
                    }
                    else
                    {
                        msg = Internationalization.FindString("Legion.Firmware.New_firmware");
                        return true;
                    }
                }
                else if (!GetBitValue(p.ExitCode, 0))
                {
                    msg = Internationalization.FindString("Legion.Firmware.Latest_version");
                    return false;
                }
            }
            catch (Exception ex)
            {
                msg = ex.Message;
            }

            // This is reached when starting or waiting on the checker throws. msg then holds the
            // error.
            return false;
        }

        /// <summary>
        /// Returns an unstarted Process with shell execute off and all three standard streams
        /// redirected. b_create_win goes straight to CreateNoWindow, so passing true hides the
        /// console window.
        /// </summary>
        public static Process CreateProcessTasks(string exe_path, string str_arguments, bool b_create_win = false)
        {
            return new Process
            {
                StartInfo =
                {
                    FileName = exe_path,
                    Arguments = str_arguments,
                    UseShellExecute = false,
                    RedirectStandardInput = true,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    CreateNoWindow = b_create_win
                },
                EnableRaisingEvents = true
            };
        }

        /// <summary>
        /// Keeps only the low 8 bits and then reports bit index. For example, 0x105 becomes 0x05,
        /// so bits 0 and 2 are true; -1 becomes 0xFF, so every bit is true. An index above 7 throws
        /// IndexOutOfRangeException.
        /// </summary>
        public static bool GetBitValue(int value, ushort index)
        {
            //将要获取的整数和2的某次方做与运算
            byte b = (byte)value;
            bool[] bs = new bool[8];
            int t = 1;
            for (int i = 0; i < 8; i++)
            {
                // t runs through 1, 2, 4 and so on up to 128, so bs[i] holds bit i of b.
                bs[i] = (b & t) == 0 ? false : true;
                t = t << 1;
            }
            return bs[index];
        }
    }
}
