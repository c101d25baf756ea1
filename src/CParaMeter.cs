/*
 * Keeps the memory-test run settings and the system figures they depend on. Settings live in a
 * dictionary of IniBase entries, which the typed properties wrap. Hardware figures come from WMI
 * and GlobalMemoryStatusEx, and two stopwatches time the run and the periodic screen captures. A
 * one-row table holds RAM and timing strings for display. The constructor registers the entries,
 * lists the test executables and picks one, then loads the copy count, per-copy size and reserve.
 * It takes a full system snapshot and, if the count or size is zero, derives both from free
 * memory; later updates refresh the table through UpdateSysteminfo.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Forms;

namespace RunMemtest
{
  public class CParaMeter : DependencyObject
  {
    /// <summary>
    /// Megabytes held back from free memory before CalcMemTestParameter splits the rest among test
    /// copies; starts from the Reserved entry.
    /// </summary>
    public uint ReservedMemorySize;

    /// <summary>
    /// Elapsed milliseconds of the run-time stopwatch at the last TimerSetCheckPoint;
    /// GetEstimatedTime reads this stored value, not the live stopwatch.
    /// </summary>
    private double dTimerCheckPoint;

    private Stopwatch sw;
    private Stopwatch PrtScnSw;

    /// <summary>
    /// These hold the values from construction or from the last CalcMemTestParameter step that
    /// wrote them, and the ...Default methods copy them back.
    /// </summary>
    private uint defOpenMemorySize;
    private uint defOpenCount;
    private uint defReservedMemorySize;
    public MemtestState RunMemtestStatus;
    public int iMemTotalErrors;
    /// <summary>
    /// Has one row of display strings: the init call of UpdateSysteminfo adds it and later calls
    /// overwrite its cells.
    /// </summary>
    private DataTable m_dt_ramInfo;

    /// <summary>
    /// Fills the passed structure with physical-memory figures; callers in this class ignore the
    /// return value and read the structure afterward.
    /// </summary>
    [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
    public static extern bool GlobalMemoryStatusEx([In, Out] MEMORYSTATUSEX lpBuffer);
    public uint NumberOfLogicalProcessors { get; set; }

    public ulong UsedPhysicalMemory { get; set; }

    public ulong FreePhysicalMemory { get; set; }

    public string Manufacturer { get; set; }

    public ushort LoadPercentage { get; set; }

    public ulong TotalPhysicalMemory { get; set; }

    public uint OpenCount { get; set; }

    public uint OpenMemorySize { get; set; }

    public bool AutoCalc { get; set; }

    /// <summary>
    /// Multiplies the projected total in GetEstimatedTime; at its initial 0 every estimate formats
    /// as 00:00:00.
    /// </summary>
    public int CompletePercentage { get; set; }

    public bool bMemTest_Layout_Preview { get; set; }

    public List<VersionBase> lsMemtestVersion { get; private set; }

    /// <summary>
    /// Set only by SetSelectedMemtest and stays null while no executable was found.
    /// </summary>
    public VersionBase MemSelectVersion { get; private set; }

    public bool PrtScByPass
    {
      get;
      set;
    }

    //  Constructor
    public CParaMeter()
    {
      // The dictionary must exist before RegisteredIni fills it, because every setting property
      // reads through it.
      DicIni = new Dictionary<string, IniBase>();

      m_dt_ramInfo = new DataTable();
      m_dt_ramInfo.Columns.Add(new DataColumn("TotalRAM", typeof(string)));
      m_dt_ramInfo.Columns.Add(new DataColumn("FreeRAM", typeof(string)));
      m_dt_ramInfo.Columns.Add(new DataColumn("RunTime", typeof(string)));
      m_dt_ramInfo.Columns.Add(new DataColumn("TimeLeft", typeof(string)));

      // Must come before the MemVersion, OpenCnt, OpenSize and Reserved reads below, which index
      // entries added here.
      RegisteredIni();
      

      // Lists the executables before SetSelectedMemtest chooses among them.
      lsMemtestVersion = GetMemtestVersion.ToList();

      RunMemtestStatus = MemtestState.MEMTEST_INITIALIZE;
      CompletePercentage = 0;
      iMemTotalErrors = 0;
      bMemTest_Layout_Preview = false;
      AutoCalc = false;
      PrtScByPass = false;
      SetSelectedMemtest(MemVersion);
      defOpenCount = OpenCount = (uint)DicIni["OpenCnt"].GetInt;
      defOpenMemorySize=OpenMemorySize = (uint)DicIni["OpenSize"].GetInt;
      defReservedMemorySize = ReservedMemorySize = (uint)DicIni["Reserved"].GetInt;

      // Sets the processor count and free memory that CalcMemTestParameter needs, and adds the row
      // later updates write into.
      UpdateSysteminfo(0, true);

      if ((OpenCount == 0) || (OpenMemorySize == 0))
      {
        CalcMemTestParameter();

        // Progress 0 only refreshes free RAM and skips the timer branch, which matters because the
        // stopwatches are created after this line.
        UpdateSysteminfo(0);
      }

      sw = new Stopwatch();
      PrtScnSw = new Stopwatch();
    }

    #region ini
    /// <summary>
    /// Each name can be registered once: iniAdd uses Dictionary.Add, so calling this method a
    /// second time throws.
    /// </summary>
    public void RegisteredIni()
    {
      //Add any ini with attributes here


      iniAdd("OpenCnt", 0);
      iniAdd("OpenSize", 0);
      iniAdd("Reserved", 0);

      iniAdd("AutoRun", false);
      iniAdd("Running", false);
      iniAdd("RunInBackground", false);
      iniAdd("ChangSorting", true);
      iniAdd("MemoryCheckPeriod", 30);
      iniAdd("CaptureOnErrorCount", 3);
      iniAdd("AutoScreenCapPeriod", 30);
      iniAdd("ImageSavePath", System.Windows.Forms.Application.StartupPath + "\\ScreenImage");
      iniAdd("EnableTestCompleteActions", true);
      iniAdd("CompletionThresholdPercentage", 100);
      iniAdd("CloseMemTest", true);
      iniAdd("SystemShutdown", false);
      iniAdd("StartingPos_X", 0);
      iniAdd("StartingPos_Y", 0);
      iniAdd("WindowLocationOffset_X", 136);
      iniAdd("WindowLocationOffset_Y", 160);
      iniAdd("MaximumMemoryUsagePerMemtest", 2048);
      iniAdd("Bandwidth", 2400);
      iniAdd("ModuleSize", 16);
      iniAdd("PartNumber", "");
      iniAdd("SerialNumber", "");

      iniAdd("EnableSerialNumber", false);
      iniAdd("EnablePartNumber", false);
      iniAdd("EnableBandwidth", false);
      iniAdd("EnableModuleSize", false);
      iniAdd("Num_Lock", false);
      iniAdd("Size_Lock", false);
      iniAdd("Version", "");

    }

    /// <summary>
    /// Keyed by entry name; a property whose name was not registered in RegisteredIni would throw
    /// KeyNotFoundException.
    /// </summary>
    public Dictionary<string, IniBase> DicIni { get; private set; }

    public bool AutoRun
    {
      get { return DicIni["AutoRun"].GetBool; }
      set { DicIni["AutoRun"].GetBool = value; }
    }


    /// <summary>
    /// Holds the selected executable's MD5; setting it also reselects MemSelectVersion.
    /// </summary>
    public string MemVersion
    {
      get { return DicIni["Version"].GetString; }
      set { DicIni["Version"].GetString = value;
        SetSelectedMemtest(value);
      }
    }

    public bool RunInBackground
    {
      get { return DicIni["RunInBackground"].GetBool; }
      set { DicIni["RunInBackground"].GetBool = value; }
    }

    public bool ChangSorting
    {
      get { return DicIni["ChangSorting"].GetBool; }
      set { DicIni["ChangSorting"].GetBool = value; }
    }

    public int MemoryCheckPeriod
    {
      get { return DicIni["MemoryCheckPeriod"].GetInt; }
      set { DicIni["MemoryCheckPeriod"].GetInt = value; }
    }

    public int CaptureOnErrorCount
    {
      get { return DicIni["CaptureOnErrorCount"].GetInt; }
      set { DicIni["CaptureOnErrorCount"].GetInt = value; }
    }

    public int AutoScreenCapPeriod
    {
      get { return DicIni["AutoScreenCapPeriod"].GetInt; }
      set { DicIni["AutoScreenCapPeriod"].GetInt = value; }
    }

    public string ImageSavePath
    {
      get { return DicIni["ImageSavePath"].GetString; }
      set { DicIni["ImageSavePath"].GetString = value; }
    }

    public bool EnableTestCompleteActions
    {
      get { return DicIni["EnableTestCompleteActions"].GetBool; }
      set { DicIni["EnableTestCompleteActions"].GetBool = value; }
    }

    public int CompletionThresholdPercentage
    {
      get { return DicIni["CompletionThresholdPercentage"].GetInt; }
      set { DicIni["CompletionThresholdPercentage"].GetInt = value; }
    }

    public bool CloseMemTest
    {
      get { return DicIni["CloseMemTest"].GetBool; }
      set { DicIni["CloseMemTest"].GetBool = value; }
    }

    public bool SystemShutdown
    {
      get { return DicIni["SystemShutdown"].GetBool; }
      set { DicIni["SystemShutdown"].GetBool = value; }
    }

    public int StartingPos_X
    {
      get { return DicIni["StartingPos_X"].GetInt; }
      set { DicIni["StartingPos_X"].GetInt = value; }
    }

    public int StartingPos_Y
    {
      get { return DicIni["StartingPos_Y"].GetInt; }
      set { DicIni["StartingPos_Y"].GetInt = value; }
    }

    public int WindowLocationOffset_X
    {
      get { return DicIni["WindowLocationOffset_X"].GetInt; }
      set { DicIni["WindowLocationOffset_X"].GetInt = value; }
    }

    public bool SizeLock
    {
      get { return DicIni["Size_Lock"].GetBool; }
      set { DicIni["Size_Lock"].GetBool = value; }
    }
    public bool NumLock
    {
      get { return DicIni["Num_Lock"].GetBool; }
      set { DicIni["Num_Lock"].GetBool = value; }
    }

    public int WindowLocationOffset_Y
    {
      get { return DicIni["WindowLocationOffset_Y"].GetInt; }
      set { DicIni["WindowLocationOffset_Y"].GetInt = value; }
    }

    public bool IsRunning
    {
      get { return DicIni["Running"].GetBool; }
      set { DicIni["Running"].GetBool = value; }
    }

    public int MaximumMemoryUsagePerMemtest
    {
      get { return DicIni["MaximumMemoryUsagePerMemtest"].GetInt; }
      set { DicIni["MaximumMemoryUsagePerMemtest"].GetInt = value; }
    }

    public int Bandwidth
    {
      get { return DicIni["Bandwidth"].GetInt; }
      set { DicIni["Bandwidth"].GetInt = value; }
    }

    public int ModuleSize
    {
      get { return DicIni["ModuleSize"].GetInt; }
      set { DicIni["ModuleSize"].GetInt = value; }
    }

    public string PartNumber
    {
      get { return DicIni["PartNumber"].GetString; }
      set { DicIni["PartNumber"].GetString = value; }
    }

    public string SerialNumber
    {
      get { return DicIni["SerialNumber"].GetString; }
      set { DicIni["SerialNumber"].GetString = value; }
    }

    public bool EnableSerialNumber
    {
      get { return DicIni["EnableSerialNumber"].GetBool; }
      set { DicIni["EnableSerialNumber"].GetBool = value; }
    }

    public bool EnablePartNumber
    {
      get { return DicIni["EnablePartNumber"].GetBool; }
      set { DicIni["EnablePartNumber"].GetBool = value; }
    }

    public bool EnableBandwidth
    {
      get { return DicIni["EnableBandwidth"].GetBool; }
      set { DicIni["EnableBandwidth"].GetBool = value; }
    }

    public bool EnableModuleSize
    {
      get { return DicIni["EnableModuleSize"].GetBool; }
      set { DicIni["EnableModuleSize"].GetBool = value; }
    }
    #endregion

    #region Timer

    public void TimerStop()
    {
      PrtScnSw.Stop();
      sw.Stop();
    }

    public bool GetTimerStatus()
    {
      return sw.IsRunning;
    }

    /// <summary>
    /// Restarts the run-time stopwatch from zero.
    /// </summary>
    public void TimerReset()
    {
      sw.Reset();

      if (!sw.IsRunning)
        sw.Start();
    }

    /// <summary>
    /// Restarts the screen-capture stopwatch from zero; CheckPrtScnSW calls it after each due
    /// capture.
    /// </summary>
    public void PrtScnTimerReset()
    {
      PrtScnSw.Reset();

      if (!PrtScnSw.IsRunning)
        PrtScnSw.Start();
    }

    /// <summary>
    /// Stopping, reading and restarting freezes the elapsed time, so the run time and the estimate
    /// in one update use the same value.
    /// </summary>
    private void TimerSetCheckPoint()
    {
      sw.Stop();
      dTimerCheckPoint = sw.Elapsed.TotalMilliseconds;
      sw.Start();
    }

    /// <summary>
    /// Returns true at most once per period: after at least AutoScreenCapPeriod minutes during
    /// MEMTEST_BURNING it restarts the capture stopwatch, and a period of 0 disables it. Example:
    /// period 30 with 1,800,000 ms elapsed gives 30 minutes, so true.
    /// </summary>
    public bool CheckPrtScnSW()
    {
      if (AutoScreenCapPeriod != 0 && RunMemtestStatus == MemtestState.MEMTEST_BURNING)
      {
        PrtScnSw.Stop();
        double dTime = PrtScnSw.Elapsed.TotalMilliseconds;
        PrtScnSw.Start();

        if ((((dTime) / 1000.0) / 60) >= AutoScreenCapPeriod)
        {
          PrtScnTimerReset();
          return true;
        }
      }

      return false;
    }

    /// <summary>
    /// Refreshes the checkpoint and formats it as hh:mm:ss, or returns an empty string while the
    /// stopwatch is stopped. Example: 3,725,400 ms rounds to whole milliseconds, truncates to 3725
    /// s, and gives 1 hour, 2 minutes, 5 seconds, "01:02:05"; hours above 99 print with more
    /// digits.
    /// </summary>
    public string GetRunTime()
    {
      int nHour, nMinute, nSecond;
      string strTime = "";

      if (sw.IsRunning)
      {
        TimerSetCheckPoint();

        nSecond = nMinute = nHour = 0;

        int nTimespanSeconds = Convert.ToInt32(dTimerCheckPoint) / 1000;
        nHour = nTimespanSeconds / 3600;    //  Hour
        nTimespanSeconds %= 3600;
        nMinute = nTimespanSeconds / 60;    //  Minute
        nSecond = nTimespanSeconds % 60;    //  Second
        strTime = String.Format("{0:00}:{1:00}:{2:00}", nHour, nMinute, nSecond);
      }

      return strTime;
    }

    /// <summary>
    /// Projects the total as elapsed × CompletePercentage ÷ memPercentage and subtracts elapsed.
    /// Example: 600,000 ms elapsed, CompletePercentage 100 and memPercentage 25 give 2,400,000 ms;
    /// minus 600,000 leaves 1800 s, "00:30:00". It uses the stored checkpoint, so GetRunTime must
    /// run first for a current value.
    /// </summary>
    public string GetEstimatedTime(double memPercentage)
    {
      int nHour, nMinute, nSecond;
      string strTime = "";

      // Progress of 1 or less returns an empty string, as does a stopped stopwatch.
      if (sw.IsRunning && memPercentage > 1)
      {
        int nTimespanSeconds = Convert.ToInt32((dTimerCheckPoint * CompletePercentage) / memPercentage);

        nSecond = nMinute = nHour = 0;

        // A projection of 1 ms or less formats as 00:00:00.
        if (nTimespanSeconds > 1)
        {
          nTimespanSeconds -= Convert.ToInt32(dTimerCheckPoint);
          nTimespanSeconds /= 1000;
          nHour = nTimespanSeconds / 3600;    //  Hour
          nTimespanSeconds %= 3600;
          nMinute = nTimespanSeconds / 60;    //  Minute
          nSecond = nTimespanSeconds % 60;    //  Second
        }
        strTime = String.Format("{0:00}:{1:00}:{2:00}", nHour, nMinute, nSecond);
      }

      return strTime;
    }

    #endregion

    #region System function

    /// <summary>
    /// With bInit it takes a full snapshot and appends the table row. Otherwise it writes free RAM
    /// into row 0 and, when fAvgProgress is above 0, also the run time and time left. The non-init
    /// path needs an earlier init call so that row 0 exists.
    /// </summary>
    public void UpdateSysteminfo(double fAvgProgress, bool bInit = false)
    {

      if (bInit)
      {
        //  CPU
        //   Ref: https://www.techpowerup.com/forums/threads/get-hardware-information-using-wmi-and-msinfo32.231109/
        //   Ref: https://www.techpowerup.com/forums/threads/system-mining-stats.231161/#post-3687562
        using (var searcher = new System.Management.ManagementObjectSearcher(
            new System.Management.ObjectQuery("SELECT * FROM Win32_Processor")))
        using (var results = searcher.Get())
        {
          // With several processor objects, the last one enumerated supplies both values.
          foreach (System.Management.ManagementObject obj in results)
          {
            using (obj)
            {
              NumberOfLogicalProcessors = Convert.ToUInt32(obj["NumberOfLogicalProcessors"]);
              LoadPercentage = Convert.ToUInt16(obj["LoadPercentage"]);
            }
          }
        }

        //  RAM
        //   Ref: https://docs.microsoft.com/en-us/dotnet/api/system.environment.workingset?redirectedfrom=MSDN&view=netframework-4.7.2#System_Environment_WorkingSet
        //   Ref: https://stackoverflow.com/questions/3536303/getting-available-ram
        MEMORYSTATUSEX statEX = new MEMORYSTATUSEX();
        GlobalMemoryStatusEx(statEX);

        FreePhysicalMemory = statEX.ullAvailPhys;
        TotalPhysicalMemory = statEX.ullTotalPhys;
        UsedPhysicalMemory = TotalPhysicalMemory - FreePhysicalMemory;


        //  Motherboard
        //   Ref: https://www.techpowerup.com/forums/threads/get-hardware-information-using-wmi-and-msinfo32.231109/
        using (var searcher = new System.Management.ManagementObjectSearcher(
            new System.Management.ObjectQuery("SELECT * FROM Win32_BaseBoard")))
        using (var results = searcher.Get())
        {
          foreach (System.Management.ManagementObject obj in results)
          {
            using (obj)
            {
              Manufacturer = Convert.ToString(obj["Manufacturer"]);
            }
          }
        }

        FreePhysicalMemory = statEX.ullAvailPhys;

        // Integer division gives whole megabytes: 17,179,869,184 bytes becomes "16384 MB". Each
        // init call appends another row.
        m_dt_ramInfo.Rows.Add(new object[] {
                Convert.ToString(TotalPhysicalMemory / 1024/ 1024) + " MB",
                Convert.ToString(FreePhysicalMemory / 1024 / 1024) + " MB",
                "",
                ""
            });

      }
      else
      {
        //  RAM
        //   Ref: https://docs.microsoft.com/en-us/dotnet/api/system.environment.workingset?redirectedfrom=MSDN&view=netframework-4.7.2#System_Environment_WorkingSet
        //   Ref: https://stackoverflow.com/questions/3536303/getting-available-ram
        MEMORYSTATUSEX statEX = new MEMORYSTATUSEX();
        GlobalMemoryStatusEx(statEX);

        // Only free memory is refreshed; total and used memory keep their init values.
        FreePhysicalMemory = statEX.ullAvailPhys;

        m_dt_ramInfo.Rows[0]["FreeRAM"] = Convert.ToString(FreePhysicalMemory / 1024 / 1024) + " MB";

        if (fAvgProgress > 0)
        {
          // GetRunTime must precede GetEstimatedTime because it sets the checkpoint the estimate
          // reads; an empty result leaves the previous cell text.
          string strRunTime = GetRunTime();
          if (strRunTime.Length > 0)
          {
            m_dt_ramInfo.Rows[0]["RunTime"] = strRunTime;
          }

          string strEstTime = GetEstimatedTime(fAvgProgress);
          if (strEstTime.Length > 0)
          {
            m_dt_ramInfo.Rows[0]["TimeLeft"] = strEstTime;
          }
        }

      }
    }

    /// <summary>
    /// Sets the copy count and the per-copy size in MB from free memory minus the reserve, keeping
    /// each copy within MaximumMemoryUsagePerMemtest. It relies on FreePhysicalMemory and
    /// NumberOfLogicalProcessors as last read by UpdateSysteminfo.
    /// </summary>
    public void CalcMemTestParameter()
    {
      // A reserve larger than the free memory leaves nothing to test.
      ulong freeMemory = FreePhysicalMemory / 1024 / 1024;
      uint ramAvail = (uint)(freeMemory > ReservedMemorySize ? freeMemory - ReservedMemorySize : 0);

      // The default is one test copy per two logical processors, and at least one; a locked count
      // of 0 is not set, so it takes the default too.
      uint step = Math.Max(1u, NumberOfLogicalProcessors / 2);
      uint openCount = (NumLock && OpenCount > 0) ? OpenCount : step;
      // Taken when an even split stays under the cap and the size is unlocked, or whenever the
      // count is locked; openCount is at least 1, so the division is defined. Example: 10000 MB
      // free and a 2000 MB reserve leave 8000; 8 logical processors give 4 copies of 2000 MB,
      // under the 2048 cap.
      if ((((ramAvail / openCount)) < MaximumMemoryUsagePerMemtest && this.SizeLock == false) || NumLock)
      {
        defOpenCount = OpenCount = openCount;

        uint openMemorySize = ramAvail / OpenCount;

        if (openMemorySize > (ulong)(MaximumMemoryUsagePerMemtest))
        {
          openMemorySize = (uint)MaximumMemoryUsagePerMemtest;
        }

        defOpenMemorySize = OpenMemorySize = openMemorySize;

        return;
      }

      // With the size locked, it keeps OpenMemorySize and adds copies in steps until they cover
      // ramAvail; the size default is not rewritten here. Example: 8000 MB, size 1500, step 4: 4
      // copies give 6000, which falls short, so the count becomes 8 (12000).
      if (SizeLock == true && OpenCount > 0 && OpenMemorySize > 0)
      {
        defOpenCount = OpenCount = 0;
        while (ramAvail > OpenCount * OpenMemorySize)
        {
          defOpenCount = OpenCount = OpenCount + step;
        }

        return;
      }

      // Starting with all of ramAvail in one size, it adds step copies and re-splits until each
      // fits the cap. Example: 20000 MB, step 4, cap 2048: 4 copies become 8 (2500 MB), then 12
      // (1666 MB). If ramAvail already fits the cap, the loop is skipped and the def fields are
      // left unchanged.
      OpenMemorySize = ramAvail;
      OpenCount = openCount;
      while ((OpenMemorySize) > (ulong)(MaximumMemoryUsagePerMemtest))
      {
        defOpenCount = OpenCount = OpenCount + step;
        defOpenMemorySize = OpenMemorySize = ramAvail / OpenCount;
      }
    }
    #endregion

    /// <summary>
    /// Picks the executable whose MD5 equals aMD5, or else the first in the list; with an empty
    /// list MemSelectVersion keeps its current value.
    /// </summary>
    public void SetSelectedMemtest(string aMD5)
    {
      if (lsMemtestVersion.Count == 0)
        return;

      foreach (VersionBase vb in lsMemtestVersion)
      {
        if (vb.MD5 == aMD5)
        {
          MemSelectVersion = vb;
          return;
        }
      }

      MemSelectVersion = lsMemtestVersion[0];
    }

    /// <summary>
    /// Returns the live table, so holders of it see later cell updates.
    /// </summary>
    public DataTable dt_ramInfo
    {
      get
      {

        return m_dt_ramInfo;
      }
    }

    /// <summary>
    /// Copies back the value recorded at construction or by the last CalcMemTestParameter step that
    /// set it.
    /// </summary>
    public void OpenMemoryDefault()
    {
      OpenMemorySize = defOpenMemorySize;
    }
    public void OpenCountDefault()
    {
      OpenCount = defOpenCount;
    }
    public void OpenReservedMemoryDefault()
    {
      ReservedMemorySize = defReservedMemorySize;
    }

    /// <summary>
    /// An empty Tag makes the entry name serve as its tag; a repeated name makes Dictionary.Add
    /// throw.
    /// </summary>
    private void iniAdd(string Name, int defaultValue, string Section = "Config", string Tag = "")
    {
      if (Tag == "")
        Tag = Name;
      DicIni.Add(Name, new IniBase(Name, defaultValue, Tag, Section));
    }

    private void iniAdd(string Name, string defaultValue, string Section = "Config", string Tag = "")
    {
      if (Tag == "")
        Tag = Name;
      DicIni.Add(Name, new IniBase(Name, defaultValue, Tag, Section));
    }

    private void iniAdd(string Name, bool defaultValue, string Section = "Config", string Tag = "")
    {
      if (Tag == "")
        Tag = Name;
      DicIni.Add(Name, new IniBase(Name, defaultValue, Tag, Section));
    }

    private void iniAdd(string Name, float defaultValue, string Section = "Config", string Tag = "")
    {
      if (Tag == "")
        Tag = Name;
      DicIni.Add(Name, new IniBase(Name, defaultValue, Tag, Section));
    }

    private void iniAdd(string Name, System.Drawing.Point defaultValue, string Section = "Config", string Tag = "")
    {
      if (Tag == "")
        Tag = Name;
      DicIni.Add(Name, new IniBase(Name, defaultValue, Tag, Section));
    }

    private void iniAdd(string Name, System.Drawing.Size defaultValue, string Section = "Config", string Tag = "")
    {
      if (Tag == "")
        Tag = Name;
      DicIni.Add(Name, new IniBase(Name, defaultValue, Tag, Section));
    }

    /// <summary>
    /// A second name for DicIni that returns the same dictionary.
    /// </summary>
    public Dictionary<string, IniBase> Dic
    {
      get
      {
        return DicIni;
      }
    }
  }
}
