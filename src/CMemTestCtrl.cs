/*
 * Starts the configured number of copies of the selected memory-test executable and lays their
 * windows out row by row across the screen. Each copy is wrapped in a CMemtestBase, with an
 * index-aligned DataTable row. Worker threads first locate every window (memOpen) and then run
 * each one (memRun), and each signals completion through Evmgr. The expected order is
 * StartMemtest, then RunMemtest. While the timer runs, UpdateMemtestInfo refreshes the coverage
 * and error rows behind two DataViews, and LoadBalance adjusts process priorities to keep progress
 * even.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace RunMemtest
{
    public class CMemTestCtrl
    {
        /// <summary>
        /// Row i of m_dt_memInfo always describes m_lsBase[i], because StartMemtest clears both and
        /// adds to both in the same loop.
        /// </summary>
        List<CMemtestBase> m_lsBase;
        DataTable m_dt_memInfo;
        CParaMeter m_ParaMeter;
        Evmgr m_Evmgr;

        public CMemTestCtrl(ref CParaMeter m_pParaMeter, ref Evmgr m_pEvmgr)
        {
            m_Evmgr = m_pEvmgr;
            m_ParaMeter = m_pParaMeter;
            m_lsBase = new List<CMemtestBase>();
            m_dt_memInfo = new DataTable();
            DuoView = false;
            //Add Datacolumn
            m_dt_memInfo.Columns.Add(new DataColumn("No", typeof(Int32)));
            m_dt_memInfo.Columns.Add(new DataColumn("UsedMemory", typeof(String)));
            m_dt_memInfo.Columns.Add(new DataColumn("Coverage", typeof(String)));
            m_dt_memInfo.Columns.Add(new DataColumn("Errors", typeof(Int32)));
            m_dt_memInfo.Columns.Add(new DataColumn("ErrorsMsg", typeof(string)));
        }
        public bool UpdateMemtestInfo()
        {
            // Returns false without touching anything when the timer is stopped or no instances
            // exist, so callers can skip redrawing.
            if (m_ParaMeter.GetTimerStatus() == false)
                return false;

            if (m_lsBase.Count <= 0)
                return false;
            // The total is reset before summing, so it reflects only the current errors of each
            // instance.
            m_ParaMeter.iMemTotalErrors = 0;
            for (int i = 0; i < m_lsBase.Count; i++)
            {
                m_lsBase[i].RefreshInfo();
                m_dt_memInfo.Rows[i]["Coverage"] = string.Format("{0:F1}%", m_lsBase[i].Progress);
                m_dt_memInfo.Rows[i]["Errors"] = m_lsBase[i].Errors;
                m_dt_memInfo.Rows[i]["ErrorsMsg"] = m_lsBase[i].ErrorsMsg;
                m_ParaMeter.iMemTotalErrors += m_lsBase[i].Errors;
            }

            if (DuoView)  //Duo view
            {
                int lines = 0;
                // Rows per view come from the window height, e.g. UIHeight 900 gives (900 - 124) /
                // 24 = 32, and UIHeight 700 gives (700 - 187) / 24 = 21.
                if (UIHeight > 800)
                    lines = (UIHeight - 124) / 24;
                else
                    lines = (UIHeight - 187) / 24;

                dv_memInfo_1 = new DataView(m_dt_memInfo);
                dv_memInfo_2 = new DataView(m_dt_memInfo);
                // Filters on the No column. The first view holds No 0 through lines (lines + 1
                // rows), and the second view holds the rest.
                dv_memInfo_1.RowFilter = string.Format("No>=0 and No<={0:D}", lines);
                dv_memInfo_2.RowFilter = string.Format("No>={0:D} and No<={1:D}", lines + 1, m_lsBase.Count);
            }
            else  //Single view
            {
                // With Change Sorting on, sorting by errors once an error exists keeps failing
                // instances at the top in single view.
                m_dt_memInfo.DefaultView.Sort = (m_ParaMeter.ChangSorting && m_ParaMeter.iMemTotalErrors > 0) ? "Errors DESC" : "";
                // In single view, both properties share the table's DefaultView, so a sort applied
                // to one also shows in the other.
                dv_memInfo_1 = m_dt_memInfo.DefaultView;
                dv_memInfo_2 = m_dt_memInfo.DefaultView;
            }

            return true;
        }
        public void Close()
        {
            if (m_ParaMeter.MemSelectVersion == null)
                return;
            // Kills by process name taken from FileName. A failed kill is written to the console
            // and the loop continues with the remaining processes.
            var processes = Process.GetProcessesByName(m_ParaMeter.MemSelectVersion.FileName);
            foreach (var process in processes)
            {
                try
                {
                    process.Kill();
                }
                catch (Exception e)
                {
                    Console.WriteLine("{0} Exception caught.", e);
                }
            }
        }
        /// <summary>
        /// Mean progress over all instances. With no instances, 0.0 / 0 yields NaN.
        /// </summary>
        public double AvgProgress
        {
            get
            {
                double Sumoperation = 0.0;
                foreach (var memtest in m_lsBase)
                    Sumoperation += memtest.Progress;

                Sumoperation /= m_lsBase.Count;
                return Sumoperation;
            }
        }

        /// <summary>
        /// Each progress value is truncated to int before comparison. With no instances,
        /// Int32.MaxValue is returned.
        /// </summary>
        public int MinProgress
        {
            get
            {

                int tmpMin = Int32.MaxValue;
                foreach (var memtest in m_lsBase)
                    tmpMin = Math.Min((int)memtest.Progress, tmpMin);

                return tmpMin;
            }
        }

        /// <summary>
        /// Acts only while burning. With avg 10, an instance at 11.5 is raised back to Normal, one
        /// at 12.5 is lowered to BelowNormal, and one at 11.95 falls between the two bands and is
        /// left unchanged.
        /// </summary>
        public void LoadBalance()
        {
            if (m_ParaMeter.RunMemtestStatus != MemtestState.MEMTEST_BURNING)
                return;

            double avg = AvgProgress;
            int i = 0;
            foreach (var memtest in m_lsBase)
            {
                if (memtest.Progress < (avg + 1.9f) && memtest.Progress > (avg - 1.9f) && memtest.memProcess.PriorityClass != ProcessPriorityClass.Normal)
                {
                    memtest.memProcess.PriorityClass = ProcessPriorityClass.Normal;
                    Console.Write(string.Format("ProcessPriority Up #{0} = {1:F3} / {2:F3}\r\n", i, memtest.Progress, avg));
                }
                else if (avg > 3.0 && memtest.Progress - 2.0 > avg && memtest.memProcess.PriorityClass != ProcessPriorityClass.BelowNormal)
                {
                    memtest.memProcess.PriorityClass = ProcessPriorityClass.BelowNormal;
                    Console.Write(string.Format("ProcessPriority Down #{0} = {1:F3} / {2:F3}\r\n", i, memtest.Progress, avg));
                }
                i++;
            }
        }
        public bool StartMemtest()
        {
            if (m_ParaMeter.MemSelectVersion == null || !File.Exists(m_ParaMeter.MemSelectVersion.FilePath))
            {
                MessageBox.Show(" Cannot Find the memTestPro.exe or memtest.exe File", "ERROR!!!", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            int ScreenWidth = Screen.PrimaryScreen.Bounds.Width;
            // A zero or negative count returns false before the previous instances and rows are
            // cleared.
            if (m_ParaMeter.OpenCount <= 0)
                return false;

            m_lsBase.Clear();
            m_dt_memInfo.Clear();

            Point pos = new Point(m_ParaMeter.StartingPos_X, m_ParaMeter.StartingPos_Y);
            for (int i = 0; i < m_ParaMeter.OpenCount; i++)
            {
                Process memProcess = new Process();
                memProcess.StartInfo.FileName = m_ParaMeter.MemSelectVersion.FilePath;
                if (m_ParaMeter.RunInBackground)
                    memProcess.StartInfo.WindowStyle = ProcessWindowStyle.Minimized;
                memProcess.Start();
                CMemtestBase tmp = new CMemtestBase(ref memProcess);
                tmp.OpenMemory = (int)m_ParaMeter.OpenMemorySize;
                tmp.RunInBackground = m_ParaMeter.RunInBackground;

                // Each window after the first moves right by the X offset and wraps to a new row
                // when it would pass the screen edge. For example, on a 1920-wide screen with
                // start X 0, offset 400 and width 380, the fifth window at X 1600 (1600 + 380 >
                // 1920) goes back to X 0 and moves down by the Y offset.
                if (i > 0)
                {
                    pos.X += m_ParaMeter.WindowLocationOffset_X;
                    if (ScreenWidth < pos.X + tmp.Size.Width + m_ParaMeter.StartingPos_X)
                    {
                        pos.X = m_ParaMeter.StartingPos_X;
                        pos.Y += m_ParaMeter.WindowLocationOffset_Y;
                    }
                }
                tmp.Pos = pos;
                m_lsBase.Add(tmp);
                m_dt_memInfo.Rows.Add(i, m_ParaMeter.OpenMemorySize.ToString() + " MB", string.Format("{0:P}", m_lsBase[i].Progress), m_lsBase[i].Errors, "");
            }

            // Window lookup runs on a worker thread, so the open-done event is raised from that
            // thread rather than the UI thread.
            Thread t = new Thread(() => memOpen());
            t.Start();
            return true;
        }
        private void memOpen()
        {
            foreach (var memtest in m_lsBase)
            {
                memtest.RefreshhWnd();
            }
            m_Evmgr.OpenMemtestDoneEventCall(new memtestEventArgs());
        }
        public DataView dv_memInfo_1 { get; private set; }
        public DataView dv_memInfo_2 { get; private set; }
        /// <summary>
        /// Read only by the duo-view row calculation in UIHeight-based form.
        /// </summary>
        public int UIHeight { get; set; }
        public bool DuoView { get; set; }

        private void memRun()
        {
            foreach (var memtest in m_lsBase)
            {
                memtest.Run();
            }
            m_Evmgr.RunMemtestDoneEventCall(new memtestEventArgs());
        }
        /// <summary>
        /// Does nothing when StartMemtest has not created any instances. Otherwise memRun runs each
        /// instance in list order on a worker thread and then raises the run-done event.
        /// </summary>
        public void RunMemtest()
        {
            if (m_lsBase.Count <= 0)
                return;

            Thread t = new Thread(() => memRun());
            t.Start();
            return;
        }
    }
}
