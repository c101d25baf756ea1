/*
 * Launches an external hardware-information program from the application folder with its window
 * hidden, then reads memory-module details out of that program's controls. It finds a tab control,
 * walks the child windows of the tab page at index 3, and reads fixed child windows once per
 * combo-box item, stepping the combo with a down-arrow key. Each pass becomes an SPDInfo. After
 * all slots are read, the ready event is raised through Evmgr and CheckSPD compares every filled
 * slot against the expected values held in CParaMeter.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace RunMemtest
{
    /// <summary>
    /// One slot's parsed values. When the module-size text is empty, every field keeps its default
    /// (0 or ""), and CheckSPD treats a ModuleSize of 0 as an empty slot.
    /// </summary>
    public class SPDInfo
    {
        private int m_Slot = 0;
        private int m_ModuleSize = 0;
        private int m_Bandwidth = 0;
        private string m_Manufacturer = "";
        private string m_PartNumber = "";
        private string m_SerialNumber = "";
        public SPDInfo(int m_pSlot, string m_pManufacturer, string m_pPartNumber, string m_pSerialNumber, string m_pModuleSize, string m_pBandwidth)
        {
            if (m_pModuleSize != "")
            {
                m_Slot = m_pSlot;
                m_Manufacturer = m_pManufacturer;
                m_PartNumber = m_pPartNumber;
                m_SerialNumber = m_pSerialNumber;
                // The first space-separated token is read as megabytes and converted to gigabytes,
                // e.g. "8192 MBytes" gives 8192 / 1024 = 8. If it does not parse, 16 is used.
                if (!int.TryParse(m_pModuleSize.Split(' ')[0], out var m_size))
                    m_size = 16; //Set Default Size = 16GB
                else
                    m_size /= 1024;
                m_ModuleSize = m_size;
                // Takes the four characters after the first hyphen, e.g. "DDR4-3200 (1600 MHz)"
                // gives "3200". If those characters do not parse, 2400 is used.
                if (!int.TryParse(m_pBandwidth.Split('-')[1].Substring(0, 4), out var m_freq))
                    m_freq = 2400;
                m_Bandwidth = m_freq;
            }
        }
        /// <summary>
        /// ItemName and Dst are parallel arrays in the same order as CheckSPD's enabled and
        /// expected arrays. Reordering one of them without the others pairs the wrong values.
        /// </summary>
        public string[] ItemName
        {
            get
            {
                return new string[] { "Bandwidth", "ModuleSize", "PartNumber", "SerialNumber" };
            }
        }
        public object[] Dst
        {
            get
            {
                return new object[] { m_Bandwidth, m_ModuleSize , m_PartNumber, m_SerialNumber };
            }
        }
        public string Manufacturer { get { return m_Manufacturer; } }
        public string PartNumber { get { return m_PartNumber; } }
        public string SerialNumber { get { return m_SerialNumber; } }
        public int ModuleSize { get { return m_ModuleSize; } }
        public int Bandwidth { get { return m_Bandwidth; } }
        public int GetSlot { get { return m_Slot; } }
    }
    class CCPUZ
    {
        private const int CB_GETCOUNT = 0x0146;
        private const int WM_KEYDOWN = 0x0100;
        private const int VK_DOWN = 0x28;

        private IntPtr p_CPUZhWnd;
        private List<SPDInfo> m_SPDInfo = new List<SPDInfo>();
        private string sCPUZPath;
        private Evmgr m_Evmgr;
        private CParaMeter m_ParaMeter;
        private Process cpuzProcess;
        private bool Ready;
        public CCPUZ(ref CParaMeter m_pParaMeter, ref Evmgr m_pEvmgr)
        {
            sCPUZPath = Application.StartupPath + @"\cpuz_x64.exe";
            m_Evmgr = m_pEvmgr;
            m_ParaMeter = m_pParaMeter;
            Ready = false;
        }
        public bool StartCPUZ()
        {
            // When the executable is absent, the ready event still fires, with false, and Ready
            // stays false.
            if (File.Exists(sCPUZPath) == false)
            {
                m_Evmgr.CPUZReadyEventCall(new memtestEventArgs(false));
                return Ready;
            }
            IntPtr p_TabHwnd = IntPtr.Zero;
            cpuzProcess = new Process();
            cpuzProcess.StartInfo.FileName = sCPUZPath;
            cpuzProcess.StartInfo.UseShellExecute = true;
            cpuzProcess.Start();
            // Polls every 100 ms until the main window has a tab-control child. Refresh is needed
            // so MainWindowHandle is read again, and each pass hides the window with show command
            // 0.
            while (true)
            {
                p_CPUZhWnd = cpuzProcess.MainWindowHandle;
                Win32.ShowWindow(p_CPUZhWnd, 0);
                cpuzProcess.Refresh();
                p_TabHwnd = Win32.FindWindowEx(p_CPUZhWnd, IntPtr.Zero, "SysTabControl32", null);
                if (p_TabHwnd != IntPtr.Zero)
                    break;
                cpuzProcess.Refresh();
                System.Threading.Thread.Sleep(100);
            }
            StringBuilder builder = new StringBuilder(128);
            List<IntPtr> listTAB_01;
            // TryGetAllChildrenWindowHandles returns true while enumeration fails or finds
            // nothing, so each loop retries every 100 ms until the controls exist. The second loop
            // walks the fourth child of the tab control.
            while (TryGetAllChildrenWindowHandles(p_TabHwnd, 8, out listTAB_01))
                System.Threading.Thread.Sleep(100);
            List<IntPtr> listTAB_SPD;
            while (TryGetAllChildrenWindowHandles(listTAB_01[3], 50, out listTAB_SPD))
                System.Threading.Thread.Sleep(100);
            string sManufacturer, sBand, sModule, sParNum, sSerial;
            // The item count of the combo at child index 2 sets how many slots are read. Index i
            // becomes the slot number.
            int SlotCount = Win32.SendMessage(listTAB_SPD[2], CB_GETCOUNT, 0, 0);
            for (int i = 0; i < SlotCount; i++)
            {
                // One builder is reused for every read, and GetWindowText overwrites its contents
                // each time. The child indices fix which control feeds each field.
                Win32.GetWindowText(listTAB_SPD[3], builder, builder.Capacity);
                sManufacturer = Convert.ToString(builder);

                Win32.GetWindowText(listTAB_SPD[25], builder, builder.Capacity);
                sBand = Convert.ToString(builder);

                Win32.GetWindowText(listTAB_SPD[27], builder, builder.Capacity);
                sParNum = Convert.ToString(builder);

                Win32.GetWindowText(listTAB_SPD[29], builder, builder.Capacity);
                sSerial = Convert.ToString(builder);

                Win32.GetWindowText(listTAB_SPD[31], builder, builder.Capacity);
                sModule = Convert.ToString(builder);

                m_SPDInfo.Add(new SPDInfo(i, sManufacturer, sParNum, sSerial, sModule, sBand));
                // The down key moves the combo to its next item, so the next iteration reads the
                // following slot's text.
                Win32.SendMessage(listTAB_SPD[2], WM_KEYDOWN, VK_DOWN, 0);
            }

            // Ready is set before the event is raised, so handlers reading status already see
            // true.
            Ready = true;
            m_Evmgr.CPUZReadyEventCall(new memtestEventArgs(true));
            string msg = CheckSPD();
            if (msg != "")
                MessageBox.Show("Error Message\r\n" + msg, "SPD Check Failed!!!", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            return true;
        }

        /// <summary>
        /// Has inverted sense: true means retry, either because enumeration threw (the list is
        /// null) or because no children were found. False means the list is usable.
        /// </summary>
        private bool TryGetAllChildrenWindowHandles(IntPtr hParent, int maxCount, out List<IntPtr> ls_Prt)
        {
            try
            {
                ls_Prt = GetAllChildrenWindowHandles(hParent, maxCount);
            }
            catch (Exception)
            {
                ls_Prt = null;
                return true;
            }
            if (ls_Prt.Count == 0)
                return true;
            return false;
        }
        /// <summary>
        /// Builds one text block listing every enabled field that differs from its expected value.
        /// An empty string means all slots matched or no check is enabled.
        /// </summary>
        private string CheckSPD()
        {
            string msg = "";
            bool[] enabled = new bool[4] { m_ParaMeter.EnableBandwidth, m_ParaMeter.EnableModuleSize, m_ParaMeter.EnablePartNumber, m_ParaMeter.EnableSerialNumber };
            object[] expected = new object[4] { m_ParaMeter.Bandwidth, m_ParaMeter.ModuleSize, m_ParaMeter.PartNumber, m_ParaMeter.SerialNumber };
            for (int i = 0; i < m_SPDInfo.Count; i++)
            {
                if (m_SPDInfo[i].ModuleSize == 0)
                    continue;
                for (int j = 0; j < 4; j++)
                {
                    if (enabled[j] == false)
                        continue;
                    // Compares by ToString, so an expected Bandwidth of 3200 matches the int 3200.
                    // A mismatch appends lines such as "Slot # 1", "Src Bandwidth = 3200" and "Dst
                    // Bandwidth = 2400".
                    if (expected[j].ToString() != m_SPDInfo[i].Dst[j].ToString())
                        msg = string.Format("{0}Slot # {1}\r\nSrc {2} = {3}\r\nDst {2} = {4}\r\n", msg, m_SPDInfo[i].GetSlot, m_SPDInfo[i].ItemName[j], expected[j].ToString(), m_SPDInfo[i].Dst[j].ToString());
                }
            }
            return msg;
        }

        /// <summary>
        /// Each FindWindowEx call starts after the previous child, so the loop walks siblings in
        /// order. It stops at the first zero handle or after maxCount handles.
        /// </summary>
        private static List<IntPtr> GetAllChildrenWindowHandles(IntPtr hParent, int maxCount)
        {
            List<IntPtr> result = new List<IntPtr>();
            int ct = 0;
            IntPtr prevChild = IntPtr.Zero;
            IntPtr currChild = IntPtr.Zero;
            while (ct++ < maxCount)
            {
                currChild = Win32.FindWindowEx(hParent, prevChild, null, null);
                if (currChild == IntPtr.Zero)
                    break;
                result.Add(currChild);
                prevChild = currChild;
            }
            return result;
        }
        public bool status { get { return Ready; } }
        public List<SPDInfo> SPDInfo { get { return m_SPDInfo; } }
        public void Close()
        {
            if (cpuzProcess != null)
                cpuzProcess.Kill();
        }
    }
}
