/*
 * Runs the main window of a memory-test launcher: it reads settings from a shared CParaMeter, lets
 * the user choose the size and count of tester instances, starts and burns them through
 * CMemTestCtrl, and then monitors them. CMemTestCtrl and CCPUZ get the same CParaMeter and Evmgr.
 * Evmgr events (OpenDone, RunDone, CPUZReady) call back into this window. RunMemtestStatus is the
 * shared state that gates buttons, settings writes and language changes. A one-second
 * DispatcherTimer polls progress and errors, and while burning it captures the screen, closes the
 * testers or schedules a shutdown when thresholds are crossed. In auto-run mode, a startup entry
 * and the IsRunning flag let the next launch detect a run that never reached Close_MemTest.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using System.Windows.Data;
using System.Windows.Media.Animation;
using System.Windows.Interop;
using System.Windows.Media.Effects;

using System.Management;
using System.Windows.Controls.Primitives;
using System.Data.Odbc;
using System.Runtime.Remoting.Contexts;
using System.Windows.Input.StylusPlugIns;
using System.Windows.Shell;

namespace RunMemtest
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Language table. addLng fills the combo box from it, and UpdateLng copies its strings
        /// onto headers and labels.
        /// </summary>
        CLanguage m_lng = new CLanguage();
        #region my public property
        CMemTestCtrl m_MemTest;
        CParaMeter m_ParaMeter;
        CCPUZ m_CPUZ;
        /// <summary>
        /// Event hub passed by ref to both CMemTestCtrl and CCPUZ. Their OpenDone, RunDone and
        /// CPUZReady events reach this window through it.
        /// </summary>
        Evmgr m_Evmgr = new Evmgr();
        /// <summary>
        /// Created on the first error-row selection and reused after that, so only one message
        /// window is used.
        /// </summary>
        ErrMsgFrm m_ErrMsgFrm;
        /// <summary>
        /// While true, ManualCalc returns early and SaveProfileData writes nothing.
        /// </summary>
        bool bTextBoxUsing;
        /// <summary>
        /// Ticks once a second on the UI thread and drives UpdateInfoData.
        /// </summary>
        DispatcherTimer m_UpdateTimer;

        #endregion
        #region MyFunc
        /// <summary>
        /// The order matters: m_ParaMeter must exist before the controllers that take it by ref.
        /// CPUZReady is subscribed before the CCPUZ thread starts, so a ready event raised by
        /// StartCPUZ has a handler. Stored settings are pushed into the controls before the status
        /// becomes READY and the timer starts.
        /// </summary>
        public MainWindow()
        {
            m_UpdateTimer = new DispatcherTimer();
            m_ParaMeter = new CParaMeter();
            m_MemTest = new CMemTestCtrl( ref m_ParaMeter, ref m_Evmgr);
            m_CPUZ = new CCPUZ(ref m_ParaMeter, ref m_Evmgr);
            m_Evmgr.CPUZReady += OnCPUZReady;
            
            // StartCPUZ runs on its own thread so the constructor is not blocked. OnCPUZReady
            // marshals its result back to the dispatcher.
            Thread CPUZThread = new Thread(() => { m_CPUZ.StartCPUZ(); }); 
            CPUZThread.Start();
            
            
            InitializeComponent();
            memGrid.DataContext = m_ParaMeter;

            ls_Version.ItemsSource = m_ParaMeter.lsMemtestVersion;
            SetlsVersionSelected();
            
            addLng();
            UpdateLng();

            // A manufacturer whose first two characters match this prefix gets a message box, and
            // the process exits with code 0 before any tester is started.
            if (m_ParaMeter.Manufacturer.Substring(0, 2) == "Gi")
            {
                MessageBox.Show("Gigabyte motherboards are not supported." + Environment.NewLine + "Please use another manufacturer and try again.", "ERROR!!!");
                Environment.Exit(0);
            }

            // Each text box is bound to its slider's Value. Because the trigger is
            // PropertyChanged, typing moves the slider at once. ValidatesOnTargetUpdated also runs
            // the rule when the slider pushes a value into the text box.
            Binding slider_MemoryCheckPeriodBinding = new Binding("Value") { Source = slider_MemoryCheckPeriod };
            slider_MemoryCheckPeriodBinding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            RangeValidationRule Slider_r = new RangeValidationRule();
            Slider_r.ValidatesOnTargetUpdated = true;
            slider_MemoryCheckPeriodBinding.ValidationRules.Add(Slider_r);
            textBox_MemoryCheckPeriod.SetBinding(TextBox.TextProperty, slider_MemoryCheckPeriodBinding);

            Binding slider_CaptureOnErrorCountBinding = new Binding("Value") { Source = slider_CaptureOnErrorCount };
            slider_CaptureOnErrorCountBinding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            RangeValidationRule Slider_r2 = new RangeValidationRule();
            Slider_r2.ValidatesOnTargetUpdated = true;
            slider_CaptureOnErrorCountBinding.ValidationRules.Add(Slider_r2);
            textBox_CaptureOnErrorCount.SetBinding(TextBox.TextProperty, slider_CaptureOnErrorCountBinding);

            Binding slider_AutoScreenCapPeriodBinding = new Binding("Value") { Source = slider_AutoScreenCapPeriod };
            slider_AutoScreenCapPeriodBinding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            RangeValidationRule Slider_r3 = new RangeValidationRule();
            Slider_r3.ValidatesOnTargetUpdated = true;
            slider_AutoScreenCapPeriodBinding.ValidationRules.Add(Slider_r3);
            textBox_AutoScreenCapPeriod.SetBinding(TextBox.TextProperty, slider_AutoScreenCapPeriodBinding);

            // Setting the slider values raises slider_ValueChanged. That handler skips its
            // settings write while the status is below MEMTEST_READY.
            slider_MemoryCheckPeriod.Value = m_ParaMeter.MemoryCheckPeriod;
            slider_CaptureOnErrorCount.Value = m_ParaMeter.CaptureOnErrorCount;
            slider_AutoScreenCapPeriod.Value = m_ParaMeter.AutoScreenCapPeriod;

            Chk_EnableTestCompleteActions.IsChecked = m_ParaMeter.EnableTestCompleteActions;
            Chk_CloseMemTest.IsChecked = m_ParaMeter.CloseMemTest;
            Chk_SystemShutdown.IsChecked = m_ParaMeter.SystemShutdown;

            chk_Run_in_BK.IsChecked = m_ParaMeter.RunInBackground;
            chk_ChangSorting.IsChecked = m_ParaMeter.ChangSorting;
            chk_Bandwidth.IsChecked = m_ParaMeter.EnableBandwidth;
            chk_ModuleSize.IsChecked = m_ParaMeter.EnableModuleSize;
            chk_PartNumber.IsChecked = m_ParaMeter.EnablePartNumber;
            chk_SerialNumber.IsChecked = m_ParaMeter.EnableSerialNumber;

            // Each lock button shows the Lock image when its flag is set and the Unlock image
            // otherwise.
            btn_Size_Lock.Source = (m_ParaMeter.SizeLock) ? MemImage.Lock : MemImage.Unlock;
            btn_Num_Lock.Source = (m_ParaMeter.NumLock) ? MemImage.Lock : MemImage.Unlock;

            // Both list views share the same DataTable view, so they show the same system-info
            // rows.
            ls_Data1.ItemsSource = m_ParaMeter.dt_ramInfo.DefaultView;
            ls_Data2.ItemsSource = m_ParaMeter.dt_ramInfo.DefaultView;

            // READY enables the start controls in BTNStatus and allows checkbox, slider and
            // language changes from this point on.
            m_ParaMeter.RunMemtestStatus = MemtestState.MEMTEST_READY;
            BTNStatus(Status: true);
            SPDCheck.Visibility = Visibility.Hidden;
            m_UpdateTimer.Interval = TimeSpan.FromSeconds(1);
            m_Evmgr.OpenDone += OnStartDone;
            m_Evmgr.RunDone += OnRunDone;
            m_UpdateTimer.Tick += UpdateInfoData;
            m_UpdateTimer.Start();
            Win32.SetForegroundWindow(new WindowInteropHelper(this).Handle);
            Process CurrentProcess = Process.GetCurrentProcess();
            // Raises the launcher's own process priority class to High.
            CurrentProcess.PriorityClass = ProcessPriorityClass.High;
            // Auto-run starts the test at the end of construction, after every control and handler
            // is in place.
            if (m_ParaMeter.AutoRun)
            {
                AutoRunMode();
            }
        }
        /// <summary>
        /// IsRunning stays true from a started auto run until Close_MemTest clears it. If it is
        /// still true at startup, the previous run never closed, so the startup entry is removed
        /// and the failure form is shown. Otherwise the method registers startup, recalculates
        /// sizes from fresh system info, saves them and starts the testers.
        /// </summary>
        public void AutoRunMode()
        {
            if (m_ParaMeter.IsRunning)
            {
                m_ParaMeter.IsRunning = false;
                CRegistry.CreateStartup(false);
                FailedFrm err = new FailedFrm(false);
                err.ShowDialog();
            }
            else
            {
                CRegistry.CreateStartup(true);
                m_ParaMeter.UpdateSysteminfo(0, false);
                m_ParaMeter.CalcMemTestParameter();
                UpdateCalcRes();
                SaveProfileData();
                // Without a tester to start, nothing is watched.
                if (!Start_MemTest())
                    return;
                // RunInBackground is forced to true, so the conditional below always yields
                // MEMTEST_BURNING. OnStartDone then proceeds to the burn without waiting for the
                // user.
                m_ParaMeter.RunInBackground = true;
                m_ParaMeter.IsRunning = true;
                m_ParaMeter.RunMemtestStatus = (m_ParaMeter.RunInBackground) ? MemtestState.MEMTEST_BURNING : MemtestState.MEMTEST_OPENING;

                // Switches to the monitor tab. TabCtrl_SelectionChanged resizes the window for it.
                TabCtrl.SelectedIndex = 1;
            }
        }
        /// <summary>
        /// Timer tick. It feeds the average tester progress into the system info, rebalances and
        /// refreshes the per-instance tables, then rebinds the two coverage lists to the tester's
        /// current views.
        /// </summary>
        public void UpdateInfoData(Object sender, EventArgs e)
        {
            m_ParaMeter.UpdateSysteminfo(m_MemTest.AvgProgress, false);
            m_MemTest.LoadBalance();
            m_MemTest.UpdateMemtestInfo();

            // The label is only rewritten once errors exist, so it keeps its designer text until
            // the first error.
            if (m_ParaMeter.iMemTotalErrors > 0)
                Label_ErrorCount.Content = string.Format("Error Count:{0:D}", m_ParaMeter.iMemTotalErrors);

            ls_MemCoverage1.ItemsSource = m_MemTest.dv_memInfo_1;
            ls_MemCoverage2.ItemsSource = m_MemTest.dv_memInfo_2;

            if (m_ParaMeter.RunMemtestStatus == MemtestState.MEMTEST_BURNING)
            {
                // A CaptureOnErrorCount of 0 turns this off. Otherwise it fires when the total
                // strictly exceeds the count, so with a count of 3 it fires at the fourth error.
                // Close_MemTest sets the status to READY, so the burning branch is not entered
                // again on later ticks.
                if (m_ParaMeter.iMemTotalErrors > m_ParaMeter.CaptureOnErrorCount && m_ParaMeter.CaptureOnErrorCount != 0)
                {
                    // These sleeps block the UI thread for a second before and after the capture.
                    Thread.Sleep(1000);
                    ScreenCapture.PrtSc(m_ParaMeter.PrtScByPass, m_ParaMeter.ImageSavePath);
                    Thread.Sleep(1000);
                    Close_MemTest();
                    // Set after the error capture. Start_MemTest sets it back to false for the
                    // next run.
                    m_ParaMeter.PrtScByPass = true;

                    if (m_ParaMeter.AutoRun)
                    {
                        CRegistry.CreateStartup(false);
                        FailedFrm err = new FailedFrm(false);
                        err.ShowDialog();
                    }
                }

                Console.Write(string.Format("% = {0} || Avg = {1:F3}\r\n", m_ParaMeter.CompletePercentage, m_MemTest.MinProgress));
                // CompletePercentage starts at CompletionThresholdPercentage (see Start_MemTest).
                // Each time MinProgress passes it, 100 is added. With a threshold of 80, the
                // actions fire when MinProgress exceeds 80, and again only after it exceeds 180. A
                // threshold of 0 turns this off.
                if (m_ParaMeter.EnableTestCompleteActions && m_ParaMeter.CompletePercentage < m_MemTest.MinProgress && m_ParaMeter.CompletionThresholdPercentage != 0)
                {
                    Console.Write(string.Format("PrtSq % = {0} || Avg = {1:F3}\r\n", m_ParaMeter.CompletePercentage, m_MemTest.MinProgress));
                    m_ParaMeter.CompletePercentage += 100;
                    Thread.Sleep(1000);
                    ScreenCapture.PrtSc(m_ParaMeter.PrtScByPass, m_ParaMeter.ImageSavePath);

                    if (m_ParaMeter.CloseMemTest)
                    {
                        Thread.Sleep(1000);
                        Close_MemTest();
                        if (m_ParaMeter.AutoRun)
                        {
                            CRegistry.CreateStartup(false);
                            // The true argument marks a run that reached the completion threshold.
                            // The error path above passes false.
                            FailedFrm err = new FailedFrm(true);
                            err.ShowDialog();
                        }
                    }
                    if (m_ParaMeter.SystemShutdown)
                    {
                        // Asks Windows to shut down in 30 seconds.
                        Process.Start("shutdown.exe", "-s -t 30");
                    }
                }
            }

            // Runs on every tick whatever the status, so CParaMeter's periodic capture check
            // decides on its own when to capture.
            if (m_ParaMeter.CheckPrtScnSW())
            {
                ScreenCapture.PrtSc(m_ParaMeter.PrtScByPass, m_ParaMeter.ImageSavePath);
            }
        }
        /// <summary>
        /// Ends a run. The order stops the run timer, returns to READY, closes the tester
        /// instances, re-enables the setup controls, brings this window forward and removes the
        /// auto-start entry.
        /// </summary>
        void Close_MemTest()
        {
            m_ParaMeter.TimerStop();
            m_ParaMeter.RunMemtestStatus = MemtestState.MEMTEST_READY;
            m_MemTest.Close();
            BTNStatus(true);
            Win32.SetForegroundWindow(new WindowInteropHelper(this).Handle);
            CRegistry.CreateStartup(false);
            // A run that reaches here has ended, so the next start does not report it as FAIL.
            m_ParaMeter.IsRunning = false;
        }
        void btn_Close_MouseEnter(object sender, MouseEventArgs e)
        {
            btn_Close.Source = MemImage.CancelTouch;
        }

        void btn_Close_MouseLeave(object sender, MouseEventArgs e)
        {
            btn_Close.Source = MemImage.Cancel;
        }

        /// <summary>
        /// TextChanged handler for the size and count boxes, told apart by Tag. It returns at once
        /// while initializing, while either box is empty, while bTextBoxUsing is set, or while
        /// UpdateCalcRes is writing (AutoCalc). Rewriting a box's Text from in here raises
        /// TextChanged again, but the rewritten value is already in range.
        /// </summary>
        void ManualCalc(Object sender, TextChangedEventArgs e)
        {
            if (m_ParaMeter.RunMemtestStatus == MemtestState.MEMTEST_INITIALIZE ||
                string.IsNullOrEmpty(textBox_Size.Text) ||
                string.IsNullOrEmpty(textBox_Count.Text) ||
                bTextBoxUsing ||
                m_ParaMeter.AutoCalc)
                return;

            int iMemSize, iFreePhyMemSize;

            if (((TextBox)sender).Tag.ToString() == "Size")
            {
                if (int.TryParse(textBox_Size.Text, out iMemSize))
                {
                    // Clamps the size to 1..MaximumMemoryUsagePerMemtest MB before the uint cast.
                    // Text that does not parse falls back to the CParaMeter default.
                    if (iMemSize > m_ParaMeter.MaximumMemoryUsagePerMemtest)
                    {
                        iMemSize = m_ParaMeter.MaximumMemoryUsagePerMemtest;
                        textBox_Size.Text = string.Format("{0:D}", m_ParaMeter.MaximumMemoryUsagePerMemtest);
                    }
                    else if (iMemSize <= 0)
                    {
                        iMemSize = 1;
                        textBox_Size.Text = "1";
                    }
                    m_ParaMeter.OpenMemorySize = (uint)iMemSize;
                }
                else
                {
                    m_ParaMeter.OpenMemoryDefault();
                    textBox_Size.Text = string.Format("{0:D}", m_ParaMeter.OpenMemorySize);
                }
            }
            else
            {
                if (int.TryParse(textBox_Count.Text, out iMemSize))
                {
                    // A count of 0 or less becomes 1. This also keeps the division below from
                    // dividing by zero.
                    if (iMemSize <= 0)
                    {
                        textBox_Count.Text = "1";
                        iMemSize = 1;
                    }
                    // FreePhysicalMemory is divided by 1024 twice to get MB, then split across the
                    // instances. For example, 8192 MB free with a count of 4 gives 2048 MB each,
                    // capped at MaximumMemoryUsagePerMemtest. The size is only recomputed when
                    // SizeLock is off.
                    iFreePhyMemSize = (int)(m_ParaMeter.FreePhysicalMemory / 1024 / 1024) / iMemSize;
                    if (!m_ParaMeter.SizeLock)
                    {
                        if (iFreePhyMemSize > m_ParaMeter.MaximumMemoryUsagePerMemtest)
                        {
                            iFreePhyMemSize = m_ParaMeter.MaximumMemoryUsagePerMemtest;
                        }
                        m_ParaMeter.OpenMemorySize = (uint)iFreePhyMemSize;
                        textBox_Size.Text = string.Format("{0:D}", m_ParaMeter.OpenMemorySize);
                    }
                    m_ParaMeter.OpenCount = (uint)iMemSize;
                }
                else
                {
                    m_ParaMeter.OpenCountDefault();
                    textBox_Count.Text = string.Format("{0:D}", m_ParaMeter.OpenCount);
                }
            }

            // Reserved memory is read here too, so a bad value in its box is replaced with the
            // default during any size or count edit.
            UpdateReservedMemory();

            int iUserSize = (int)(m_ParaMeter.OpenMemorySize * m_ParaMeter.OpenCount);
            // Remaining MB = free MB minus size times count. For example, 8192 free and 4 × 2048
            // used leaves 0, which is not greater than 0 and is painted red.
            iFreePhyMemSize = (int)(m_ParaMeter.FreePhysicalMemory / 1024 / 1024) - iUserSize;
            Label_memUsedRamSize.Content = string.Format("{0:D} MB ; {1:D} MB", iUserSize, iFreePhyMemSize);
            Brush brush = (iFreePhyMemSize > 0) ? Brushes.White : Brushes.Red;

            Label_memUsedRamSize.Foreground = brush;

            SaveProfileData();
        }
        /// <summary>
        /// Stores the reserved-memory box as an integer. Text that does not parse restores the
        /// CParaMeter default and writes it back into the box.
        /// </summary>
        void UpdateReservedMemory()
        {
            int iReservedMemory;
            if (int.TryParse(textBox_ReservedMemory.Text, out iReservedMemory))
            {
                m_ParaMeter.ReservedMemorySize = (uint)iReservedMemory;
            }
            else
            {
                m_ParaMeter.OpenReservedMemoryDefault();
                textBox_ReservedMemory.Text = string.Format("{0:D}", m_ParaMeter.ReservedMemorySize);

            }
        }
        /// <summary>
        /// Handles the image buttons by Tag. "Close" closes the window. Every other tag must be a
        /// key in DicIni, because it is looked up before any branch runs.
        /// </summary>
        void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Image btn_image = (Image)sender;
            string sTag = btn_image.Tag.ToString();
            if (sTag == "Close")
            {
                Close();
                return;
            }

            IniBase ini = m_ParaMeter.DicIni[sTag];
            // Clicking the unlocked one of Size_Lock and Num_Lock while the other is locked swaps
            // them, so the two are never both locked through this path. Any other click toggles
            // the tagged setting's bool and its image.
            if (sTag == "Size_Lock" && !m_ParaMeter.SizeLock && m_ParaMeter.NumLock)
            {
                btn_Num_Lock.Source = MemImage.Unlock;
                btn_Size_Lock.Source = MemImage.Lock;
                m_ParaMeter.SizeLock = true;
                m_ParaMeter.NumLock = false;
            }
            else if (sTag == "Num_Lock" && !m_ParaMeter.NumLock && m_ParaMeter.SizeLock)
            {
                btn_Num_Lock.Source = MemImage.Lock;
                btn_Size_Lock.Source = MemImage.Unlock;
                m_ParaMeter.SizeLock = false;
                m_ParaMeter.NumLock = true;
            }
            else if (ini.GetBool)
            {
                btn_image.Source = MemImage.Unlock;
                ini.GetBool = false;
            }
            else
            {
                btn_image.Source = MemImage.Lock;
                ini.GetBool = true;
            }
        }
        /// <summary>
        /// If testers are already open and waiting, this only starts the burn. Otherwise it marks
        /// OPENING and opens them, and OnStartDone starts the burn once the open completes.
        /// </summary>
        void Burning_MemTest_Click(Object sender, EventArgs e)
        {
            if(m_ParaMeter.RunMemtestStatus != MemtestState.MEMTEST_WAITING_TO_START)
            {
                m_ParaMeter.RunMemtestStatus = MemtestState.MEMTEST_OPENING;
                Start_MemTest();
            }
            else
                Burning_MemTest();

            TabCtrl.SelectedIndex = 1;
        }
        /// <summary>
        /// Runs when Evmgr raises OpenDone.
        /// </summary>
        void OnStartDone(Object sender, EventArgs e)
        {
            // The burn follows an open started as OPENING, or in the background as BURNING. A plain
            // start in the foreground is left waiting.
            if (m_ParaMeter.RunMemtestStatus == MemtestState.MEMTEST_OPENING || m_ParaMeter.RunMemtestStatus == MemtestState.MEMTEST_BURNING)
                Burning_MemTest();
        }
        /// <summary>
        /// Runs when Evmgr raises RunDone. It marks the run as burning and restarts both the run
        /// timer and the periodic-capture timer from this moment.
        /// </summary>
        void OnRunDone(Object sender, EventArgs e)
        {
            m_ParaMeter.RunMemtestStatus = MemtestState.MEMTEST_BURNING;
            m_ParaMeter.TimerReset();
            m_ParaMeter.PrtScnTimerReset();
        }
        void Close_MemTest_Click(Object sender, EventArgs e)
        {
            Close_MemTest();
        }

        void Start_MemTest_Click(Object sender, EventArgs e)
        {
            if (!Start_MemTest())
                return;
            // The status is set after Start_MemTest. BTNStatus reads it later on the dispatcher,
            // so the burn buttons still reflect this value: a start in the foreground waits for
            // Start Burning.
            m_ParaMeter.RunMemtestStatus = (m_ParaMeter.RunInBackground) ? MemtestState.MEMTEST_BURNING : MemtestState.MEMTEST_WAITING_TO_START;
            if (m_ParaMeter.RunInBackground)
            {
                TabCtrl.SelectedIndex = 1;
            }
        }

        /// <summary>
        /// Manual capture using the current bypass flag and save folder.
        /// </summary>
        void Screen_Capture_Click(Object sender, EventArgs e)
        {
            ScreenCapture.PrtSc(m_ParaMeter.PrtScByPass, m_ParaMeter.ImageSavePath);
        }

        /// <summary>
        /// Disables the setup controls, then tells CMemTestCtrl to run the opened instances.
        /// </summary>
        void Burning_MemTest()
        {
            BTNStatus(Status: false);
            m_MemTest.RunMemtest();
        }

        /// <summary>
        /// Closes any instances still open, saves the size settings, and resets the completion
        /// threshold, error total and capture bypass for a fresh run. The setup controls are
        /// disabled only when StartMemtest reports success, and that result is returned.
        /// </summary>
        bool Start_MemTest()
        {
            m_MemTest.Close();
            SaveProfileData();
            m_ParaMeter.CompletePercentage = m_ParaMeter.CompletionThresholdPercentage;
            m_ParaMeter.iMemTotalErrors = 0;
            m_ParaMeter.PrtScByPass = false;
            if (m_MemTest.StartMemtest())
            {
                BTNStatus(Status: false);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Refreshes system info with zero progress, reads reserved memory, lets CParaMeter compute
        /// size and count, then shows and saves the result.
        /// </summary>
        void AutoCalc_Click(Object sender, EventArgs e)
        {
            m_ParaMeter.UpdateSysteminfo(0, false);
            UpdateReservedMemory();
            m_ParaMeter.CalcMemTestParameter();
            UpdateCalcRes();
            SaveProfileData();
        }

        /// <summary>
        /// AutoCalc is true while the boxes are rewritten, so ManualCalc returns early on the
        /// TextChanged events these writes raise. The used and remaining MB figures match
        /// ManualCalc's.
        /// </summary>
        void UpdateCalcRes()
        {
            m_ParaMeter.AutoCalc = true;
            textBox_Size.Text = string.Format("{0:D}", m_ParaMeter.OpenMemorySize);
            textBox_Count.Text = string.Format("{0:D}", m_ParaMeter.OpenCount);
            int iUserSize = (int)(m_ParaMeter.OpenMemorySize * m_ParaMeter.OpenCount);
            int iFreePhyMemSize = (int)(m_ParaMeter.FreePhysicalMemory / 1024 / 1024) - iUserSize;
            Label_memUsedRamSize.Content = string.Format("{0:D} MB ; {1:D} MB", iUserSize, iFreePhyMemSize);
            Brush brush = (iFreePhyMemSize > 0) ? Brushes.White : Brushes.Red;
            Label_memUsedRamSize.Foreground = brush;
            m_ParaMeter.AutoCalc = false;
        }

        /// <summary>
        /// Copies count, size and reserved memory into the profile dictionary as ints, unless
        /// bTextBoxUsing is set.
        /// </summary>
        void SaveProfileData()
        {
            if (!bTextBoxUsing)
            {
                m_ParaMeter.Dic["OpenCnt"].GetInt = (int)m_ParaMeter.OpenCount;
                m_ParaMeter.Dic["OpenSize"].GetInt = (int)m_ParaMeter.OpenMemorySize;
                m_ParaMeter.Dic["Reserved"].GetInt = (int)m_ParaMeter.ReservedMemorySize;
            }
        }


        /// <summary>
        /// Moves the work through the thread pool and then onto the dispatcher, so the UI change
        /// runs later and asynchronously. The Status argument enables or greys the setup controls.
        /// The burn buttons instead follow RunMemtestStatus as read when the queued action runs:
        /// they are enabled only for WAITING_TO_START or READY.
        /// </summary>
        void BTNStatus(bool Status)
        {
            ThreadPool.QueueUserWorkItem(new WaitCallback((o) =>
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    Brush brush;

                    brush = (Status) ? Brushes.White : Brushes.DarkGray;
                    btn_AutoCalc.IsEnabled = Status;
                    btn_Start_MemTest.IsEnabled = Status;
                    textBox_Size.IsEnabled = Status;
                    textBox_Count.IsEnabled = Status;
                    chk_Run_in_BK.IsEnabled = Status;
                    chk_ChangSorting.IsEnabled = Status;
                    btn_AutoCalc.Foreground = brush;
                    btn_Start_MemTest.Foreground = brush;
                    chk_Run_in_BK.Foreground = brush;
                    chk_ChangSorting.Foreground = brush;

                    if (m_ParaMeter.RunMemtestStatus == MemtestState.MEMTEST_WAITING_TO_START || m_ParaMeter.RunMemtestStatus == MemtestState.MEMTEST_READY)
                    {
                        Status = true;
                        brush = Brushes.White;
                    }
                    else
                    {
                        Status = false;
                        brush = Brushes.DarkGray;
                    }

                    btn_Burning_MemTest.IsEnabled = Status;
                    btn_Burning_MemTest_Monitor.IsEnabled = Status;
                    btn_Burning_MemTest.Foreground = brush;
                    btn_Burning_MemTest_Monitor.Foreground = brush;
                }));
            }));
        }
        /// <summary>
        /// Ignores events whose Status is not the boolean true. Otherwise it shows the SPD copy
        /// controls on the UI thread, because the event may come from the CCPUZ thread.
        /// </summary>
        void OnCPUZReady(Object sender, EventArgs e)
        {
            if ((((memtestEventArgs)e).Status as bool?) != true)
                return;

            ThreadPool.QueueUserWorkItem(new WaitCallback((o) =>
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    SPDCheck.Visibility = Visibility.Visible;

                }));
            }));
        }

        void CopyFromCPUZ_Click(object sender, EventArgs e)
        {
            if (m_CPUZ == null && m_CPUZ.status)
                return;

            // The button Tag names the one field to copy. Only the first SPD entry with a nonzero
            // ModuleSize is used, and the loop ends after it.
            string spdTag = ((Button)sender).Tag.ToString();
            foreach (var spd in m_CPUZ.SPDInfo)
            {
                if (spd.ModuleSize > 0)
                {
                    switch (spdTag)
                    {
                        case "Bandwidth":
                            m_ParaMeter.Bandwidth = spd.Bandwidth;
                            textBox_Bandwidth.Text = spd.Bandwidth.ToString();
                            break;
                        case "ModuleSize":
                            m_ParaMeter.ModuleSize = spd.ModuleSize;
                            textBox_ModuleSize.Text = spd.ModuleSize.ToString();
                            break;
                        case "PartNumber":
                            m_ParaMeter.PartNumber = spd.PartNumber;
                            textBox_PartNumber.Text = spd.PartNumber;
                            break;
                        case "SerialNumber":
                            m_ParaMeter.SerialNumber = spd.SerialNumber;
                            textBox_SerialNumber.Text = spd.SerialNumber;
                            break;
                    }
                    break;
                }
            }
        }

        void ImageSavePath_Click(object sender, RoutedEventArgs e)
        {
            // Uses the Windows Forms folder dialog, with the application's startup path as its
            // description text. The path is stored only if the chosen directory exists.
            System.Windows.Forms.FolderBrowserDialog folder = new System.Windows.Forms.FolderBrowserDialog();

            folder.Description = System.Windows.Forms.Application.StartupPath;
            if (folder.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                String url = folder.SelectedPath;
                if (Directory.Exists(url) == true)
                {
                    m_ParaMeter.ImageSavePath = url;
                    txt_ImageSavePath.Text = url;
                }
            }
        }
        /// <summary>
        /// Writes the checkbox state to the setting named by its Tag. This relies on the declared
        /// order of MemtestState: any status ordered below MEMTEST_READY skips the write.
        /// </summary>
        void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            if (m_ParaMeter.RunMemtestStatus < MemtestState.MEMTEST_READY)
            {
                return;
            }

            CheckBox checkbox = (CheckBox)sender;

            m_ParaMeter.DicIni[checkbox.Tag.ToString()].GetBool = (bool)checkbox.IsChecked;
        }
        /// <summary>
        /// Same rule as CheckBox_Click. The slider value is truncated to int before it is stored
        /// under the slider's Tag.
        /// </summary>
        void slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (m_ParaMeter.RunMemtestStatus < MemtestState.MEMTEST_READY)
            {
                return;
            }

            Slider slider = (Slider)sender;

            m_ParaMeter.DicIni[slider.Tag.ToString()].GetInt = (int)slider.Value;
        }
        /// <summary>
        /// Closes the CCPUZ helper as the window closes.
        /// </summary>
        void Window_Closing(object sender, CancelEventArgs e)
        {
            m_CPUZ.Close();
        }
        void Window_Loaded(object sender, RoutedEventArgs e)
        {
            EnableBlur();
        }
        void move(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }
        /// <summary>
        /// Needs a window handle, so it is called from Loaded. The AccentPolicy struct is copied
        /// into unmanaged memory, passed by pointer with its size as the accent-policy attribute,
        /// and freed once the call returns.
        /// </summary>
        internal void EnableBlur()
        {
            var windowHelper = new WindowInteropHelper(this);

            var accent = new AccentPolicy();
            accent.AccentState = AccentState.ACCENT_ENABLE_BLURBEHIND;

            var accentStructSize = Marshal.SizeOf(accent);

            var accentPtr = Marshal.AllocHGlobal(accentStructSize);
            Marshal.StructureToPtr(accent, accentPtr, false);

            var data = new WindowCompositionAttributeData();
            data.Attribute = WindowCompositionAttribute.WCA_ACCENT_POLICY;
            data.SizeOfData = accentStructSize;
            data.Data = accentPtr;

            Win32.SetWindowCompositionAttribute(windowHelper.Handle, ref data);

            Marshal.FreeHGlobal(accentPtr);
        }
        /// <summary>
        /// Adds each language name in list order, and selects the entry equal to the default
        /// language.
        /// </summary>
        void addLng()
        {

            int cnt = 0;
            m_lng.lngList.ForEach(delegate (string name)
            {
                ComboBox_Lng.Items.Add(name);
                if (name == m_lng.deflng)
                    ComboBox_Lng.SelectedIndex = cnt;
                cnt++;
            });
        }
        /// <summary>
        /// SetDeflng loads the current language before its strings are read. In the coverage lists,
        /// column 0 keeps its header and only columns 1 to 3 are relabelled.
        /// </summary>
        void UpdateLng()
        {
            m_lng.SetDeflng(m_lng.deflng);

            ((GridView)ls_Data1.View).Columns[0].Header = m_lng.TotalRAM;
            ((GridView)ls_Data1.View).Columns[1].Header = m_lng.FreeRAM;
            ((GridView)ls_Data1.View).Columns[2].Header = m_lng.RunTime;
            ((GridView)ls_Data1.View).Columns[3].Header = m_lng.TimeLeft;

            ((GridView)ls_Data2.View).Columns[0].Header = m_lng.TotalRAM;
            ((GridView)ls_Data2.View).Columns[1].Header = m_lng.FreeRAM;
            ((GridView)ls_Data2.View).Columns[2].Header = m_lng.RunTime;
            ((GridView)ls_Data2.View).Columns[3].Header = m_lng.TimeLeft;

            ((GridView)ls_MemCoverage1.View).Columns[1].Header = m_lng.Usedmemory;
            ((GridView)ls_MemCoverage1.View).Columns[2].Header = m_lng.Coverage;
            ((GridView)ls_MemCoverage1.View).Columns[3].Header = m_lng.Errors;
            ((GridView)ls_MemCoverage2.View).Columns[1].Header = m_lng.Usedmemory;
            ((GridView)ls_MemCoverage2.View).Columns[2].Header = m_lng.Coverage;
            ((GridView)ls_MemCoverage2.View).Columns[3].Header = m_lng.Errors;

            TabSetting.Header = m_lng.TabSetting;
            TabAdvanced.Header = m_lng.TabAdvanced;
            TabMonitor.Header = m_lng.TabMonitor;
            btn_AutoCalc.Content = m_lng.AutoCalc;
            btn_Start_MemTest.Content = m_lng.StartMemTest;
            btn_Burning_MemTest.Content = m_lng.BurningMemTest;
            btn_Close_MemTest.Content = m_lng.CloseMemTest;
            chk_ChangSorting.Content = m_lng.ChangeSorting;
            chk_Run_in_BK.Content = m_lng.RunInBackground;

            Label_CalculateDisplay.Content = m_lng.CalculateDisplay;
            Label_MemoryCheckPeriod.Content = m_lng.MemoryCheckPeriod;
            Label_CaptureOnErrorCount.Content = m_lng.CaptureOnErrorCount;
            Label_AutoScreenCapPeriod.Content = m_lng.AutoScreenCapPeriod;
            Label_ImageSavePath.Content = m_lng.ImageSavePath;
            Label_TestCompleteActions.Content = m_lng.TestCompleteActions;
            Label_EnableTestCompleteActions.Content = m_lng.EnableTestCompleteActions;
            Label_CompletionThresholdPercentage.Content = m_lng.CompletionThresholdPercentage;
            Label_FinishCloseMemTest.Content = m_lng.FinishCloseMemTest;
            Label_SystemShutdown.Content = m_lng.SystemShutdown;
            Label_MemTestSettings.Content = m_lng.MemTestSettings;
            Label_StartingPosition.Content = m_lng.StartingPosition;
            Label_WindowLocationOffset.Content = m_lng.WindowLocationOffset;
            Label_OnScreenLimit.Content = m_lng.OnScreenLimit;
            Label_MemTestLayoutPreview.Content = m_lng.MemTestLayoutPreview;
            Label_MaximumMemoryUsagePerMemtest.Content = m_lng.MaximumMemoryUsagePerMemtest;
            Label_Language.Content = m_lng.Language;
            btn_Burning_ClsMemtest.Content = m_lng.CloseMemTest;
            btn_ScreenCapture.Content = m_lng.ScreenCapture;
            btn_Burning_MemTest_Monitor.Content = m_lng.BurningMemTest;
        }

        /// <summary>
        /// The language changes only in READY. In any other state the combo box selection moves but
        /// the strings stay as they were.
        /// </summary>
        void ChangedLanguage(object sender, SelectionChangedEventArgs e)
        {
            if (m_ParaMeter == null)
                return;

            if (m_ParaMeter.RunMemtestStatus == MemtestState.MEMTEST_READY)
            {
                m_lng.deflng = m_lng.lngList[ComboBox_Lng.SelectedIndex];
                UpdateLng();
            }
        }

        /// <summary>
        /// The monitor tab (index 1) may be 840 wide. Once the testers are open and there are more
        /// than 4 instances, its height is 200 + 21 per instance. If that exceeds half the screen,
        /// the rows go into two columns. On a 1080-pixel screen, 30 instances give 830, which is
        /// over 540, so the height becomes 200 + 21 × 15 = 515. 10 instances give 410. Other tabs
        /// are limited to 510 wide, and tab 0 also to 313 high.
        /// </summary>
        void TabCtrl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int sec = ((TabControl)sender).SelectedIndex;
            int height = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height;
            MaxHeight = height - 40;

            if (sec == 1)
            {
                MaxWidth = 840;
                if (m_ParaMeter.RunMemtestStatus != MemtestState.MEMTEST_READY && m_ParaMeter.OpenCount > 4)
                {
                    double recHeight = 200 + 21 * m_ParaMeter.OpenCount;
                    if (recHeight > height * 0.5)
                    {
                        Width = 840;
                        // OpenCount is unsigned, so the division truncates: 31 instances give 15
                        // rows.
                        Height = 200 + 21 * (m_ParaMeter.OpenCount / 2);
                    }
                    else
                    {
                        Height = recHeight;
                    }

                    // If the window's bottom would come within 40 pixels of the screen edge or
                    // beyond, it is centred vertically.
                    double MostHeight = height - (Top + Height + 40);
                    if (0 > MostHeight)
                    {
                        Top = height / 2 - Height / 2;
                    }
                }
            }
            else
            {
                MaxWidth = 510;
                if (sec == 0)
                {
                    MaxHeight = 313;
                }
            }
        }

        /// <summary>
        /// Any width of 511 or more snaps to 840 and switches the tester to the two-column view
        /// with the current height. Narrower widths use the single view. Only the monitor tab's
        /// MaxWidth allows more than 510.
        /// </summary>
        void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (this.Width >= 511)
            {
                this.Width = 840;
                m_MemTest.UIHeight = (int)this.Height;
                m_MemTest.DuoView = true;
            }
            else
            {
                m_MemTest.DuoView = false;
            }
        }
        /// <summary>
        /// Shows the ErrorsMsg text of the selected coverage row in the shared message window.
        /// </summary>
        void ls_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListView lst = sender as ListView;

            if (lst.SelectedItem != null)
            {
                // The ErrorsMsg column of a coverage row holds that instance's error text, and an
                // empty value means there is nothing to show.
                string ErrMsg = (lst.SelectedItem as DataRowView).Row["ErrorsMsg"].ToString();
                if (ErrMsg == "")
                    return;
                if (m_ErrMsgFrm == null)
                    m_ErrMsgFrm = new ErrMsgFrm();
                m_ErrMsgFrm.SetData(ErrMsg);
                m_ErrMsgFrm.Show();
            }
            return;
        }
        /// <summary>
        /// Despite its name, this rule only checks that the text parses as an int. Any such value
        /// is valid, and anything else fails with "Fail".
        /// </summary>
        public class RangeValidationRule : ValidationRule
        {
            public override ValidationResult Validate(
                object value, CultureInfo cultureInfo)
            {
                int v = 0;

                if(int.TryParse(value.ToString(), out v))
                {
                    return new ValidationResult(true, null);
                }
                return new ValidationResult(false, "Fail");


            }
        }

        /// <summary>
        /// Shows the selected version as the first five characters of its MD5, prefixed by the
        /// version text when there is one, and stores the full MD5 as MemVersion.
        /// </summary>
        void ls_VersionSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListView lst = sender as ListView;

            if (lst.SelectedItem != null)
            {
                VersionBase memtestver = lst.SelectedItem as VersionBase;

                if(memtestver != null)
                {
                    lb_Version.Content = (memtestver.Version == null) ? memtestver.MD5.Substring(0, 5) : string.Format("{0} / {1}", memtestver.Version, memtestver.MD5.Substring(0, 5));
                    m_ParaMeter.MemVersion = memtestver.MD5;
                }
            }
        }
        /// <summary>
        /// Selects the list item whose MD5 equals the stored selection and sets the same label text
        /// as ls_VersionSelectionChanged. The loop does not stop at the first match, so if several
        /// items match, the last one ends up selected.
        /// </summary>
        void SetlsVersionSelected()
        {
            foreach (var item in ls_Version.Items)
            {
                if((item as VersionBase).MD5 == m_ParaMeter.MemSelectVersion.MD5)
                {
                    ls_Version.SelectedItem = item;
                    lb_Version.Content = (m_ParaMeter.MemSelectVersion.Version == null) ? m_ParaMeter.MemSelectVersion.MD5.Substring(0, 5) : string.Format("{0} / {1}", m_ParaMeter.MemSelectVersion.Version, m_ParaMeter.MemSelectVersion.MD5.Substring(0, 5));
                }
            }
        }
        #endregion


    }


}
