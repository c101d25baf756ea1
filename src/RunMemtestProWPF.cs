/*
 * Shared helpers for a WPF front end. MemImage builds icon bitmaps from packaged resources, and
 * CLanguage serves UI text per language from MemTest.cfg in the startup folder. Evmgr and
 * memtestEventArgs pass completion signals with an optional status. CLanguage first scans the file
 * for language section names, then registers every text key with an English default in a
 * dictionary of IniBase entries. SetDeflng later points every entry except the language key at the
 * chosen section. Each text property looks its key up in that dictionary, so a key must be
 * registered in the constructor before its property can be read.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;
using Path = System.IO.Path;
using System.IO;
using System.Linq;

using System.Windows.Media.Imaging;
using System.Windows.Threading;
using DataFormats = System.Windows.DataFormats;
using DragEventArgs = System.Windows.DragEventArgs;
using Microsoft.Win32;
using Drawing = System.Drawing;
using WinForms = System.Windows.Forms;
using System.Xml.Linq;
using System.Management;
using System.Windows.Shapes;
using System.Threading;

namespace RunMemtest
{
    /// <summary>
    /// Image properties for lock and cancel buttons, each resolved through a WPF pack URI to a
    /// resource compiled into the application.
    /// </summary>
    public static class MemImage
    {

        /// <summary>
        /// Every read of this getter, and of the ones below, constructs a new BitmapImage rather
        /// than returning a cached one.
        /// </summary>
        public static BitmapImage Unlock
        {
            get
            {
                return new BitmapImage(new Uri("pack://application:,,,/Resources/unlock.png"));
            }
        }

        public static BitmapImage Lock
        {
            get
            {
                return new BitmapImage(new Uri("pack://application:,,,/Resources/lock.png"));
            }
        }

        public static BitmapImage CancelTouch
        {
            get
            {
                return new BitmapImage(new Uri("pack://application:,,,/Resources/cancel_touch.png"));
            }
        }

        public static BitmapImage Cancel
        {
            get
            {
                return new BitmapImage(new Uri("pack://application:,,,/Resources/cancel_touch.png"));
            }
        }

    }

    /// <summary>
    /// Holds the localized UI strings and the list of language sections found in the config file.
    /// </summary>
    class CLanguage
    {
        /// <summary>
        /// Section names read from the config file, excluding Config; never empty once the
        /// constructor has run.
        /// </summary>
        private List<string> m_lngList;
        /// <summary>
        /// Keyed by the Name given to iniAdd. Dictionary.Add throws on a repeated name, so each key
        /// can be registered only once.
        /// </summary>
        private Dictionary<string, IniBase> m_dic = new Dictionary<string, IniBase>();
        /// <summary>
        /// The config file sits beside the executable, in the folder reported by the WinForms
        /// startup path.
        /// </summary>
        private string sIniPath = WinForms.Application.StartupPath + "\\MemTest.cfg";
        /// <summary>
        /// Initialization Default Language setting
        /// </summary>
        public CLanguage()
        {
            // Runs before any entry is registered. If the file is missing, it creates one holding
            // only a Config section, so later reads have a file to open.
            m_lngList = ReadSection();

            // The language choice itself is stored in the Config section. Its tag is "lng", which
            // is how SetDeflng leaves it out when switching sections.
            iniAdd("lng", "English", "Config");
            // These entries start in the default Config section with English text as their default
            // values, until SetDeflng moves them to a language section.
            iniAdd("TabSetting", "Setting");
            iniAdd("TabMonitor", "Monitor");
            iniAdd("TabAdvanced", "Advanced");
            iniAdd("TabAbout","About");
            iniAdd("TabSPDCheck","SPDCheck");
            iniAdd("AutoCalc","Calculate");
            iniAdd("StartMemTest","Start MemTest");
            iniAdd("BurningMemTest","Start Burning");
            iniAdd("CloseMemTest","Close MemTest");
            iniAdd("ChangeSorting","Change Sorting");
            iniAdd("RunInBackground","Run in Background");
            iniAdd("CalculateDisplay","(Num of Memtest x Memory) - Reserved memory = Memory Used");
            iniAdd("MemoryCheckPeriod","Memory Check Period");
            iniAdd("CaptureOnErrorCount","Capture On Error Count");
            iniAdd("AutoScreenCapPeriod","Auto Screen Cap Period");
            iniAdd("ImageSavePath","Image Save Path");
            iniAdd("TestCompleteActions","Test Complete Actions");
            iniAdd("EnableTestCompleteActions","Enable Test Complete Actions");
            iniAdd("CompletionThresholdPercentage","Completion Threshold Percentage");
            iniAdd("FinishCloseMemTest","Close MemTest");
            iniAdd("SystemShutdown","System Shutdown");
            iniAdd("MemTestSettings","MemTest Settings");
            iniAdd("StartingPosition","Starting Position");
            iniAdd("WindowLocationOffset","Window Location Offset");
            iniAdd("OnScreenLimit","On Screen Limit(X direction)");
            iniAdd("MemTestLayoutPreview","MemTest Layout Preview");
            iniAdd("MaximumMemoryUsagePerMemtest","Maximum Memory Usage Per Memtest");
            iniAdd("Language","Language");
            iniAdd("ScreenCapture","Screen Capture");
            iniAdd("Usedmemory","Used memory");
            iniAdd("Coverage","Coverage");
            iniAdd("Errors","Errors");
            iniAdd("TotalRAM", "Total RAM");
            iniAdd("FreeRAM", "Free RAM");
            iniAdd("RunTime", "Run Time");
            iniAdd("TimeLeft", "Time Left");
        }

        public List<string> lngList
        {
            get { return m_lngList; }
        }

        /// <summary>
        /// set Default language
        /// </summary>
        /// <param name="deflng">section name</param>
        public void SetDeflng(string deflng)
        {
            // Walks every registered entry and passes the new section name to SetSection, except
            // the one tagged "lng", which must stay in Config.
            foreach (IniBase ib in m_dic.Values)
            {
                if (ib.Tag != "lng")
                    ib.SetSection(deflng);
            }
        }

        public string deflng
        {
            // Reading and writing go straight to the "lng" entry, which the constructor always
            // registers, so this lookup cannot miss.
            get { return m_dic["lng"].GetString; }
            set { m_dic["lng"].GetString = value; }
        }

        public string TabSetting
        {
            // Like every text property below, this indexes the dictionary directly. A key not
            // registered in the constructor would throw KeyNotFoundException.
            get { return m_dic["TabSetting"].GetString; }
        }
        public string TabMonitor
        {
            get { return m_dic["TabMonitor"].GetString; }
        }
        public string TabAdvanced
        {
            get { return m_dic["TabAdvanced"].GetString; }
        }
        public string TabAbout
        {
            get { return m_dic["TabAbout"].GetString; }
        }
        public string TabSPDCheck
        {
            get { return m_dic["TabSPDCheck"].GetString; }
        }
        public string AutoCalc
        {
            get { return m_dic["AutoCalc"].GetString; }
        }
        public string StartMemTest
        {
            get { return m_dic["StartMemTest"].GetString; }
        }
        public string BurningMemTest
        {
            get { return m_dic["BurningMemTest"].GetString; }
        }
        public string CloseMemTest
        {
            get { return m_dic["CloseMemTest"].GetString; }
        }
        public string ChangeSorting
        {
            get { return m_dic["ChangeSorting"].GetString; }
        }
        public string RunInBackground
        {
            get { return m_dic["RunInBackground"].GetString; }
        }
        public string CalculateDisplay
        {
            get { return m_dic["CalculateDisplay"].GetString; }
        }
        public string MemoryCheckPeriod
        {
            get { return m_dic["MemoryCheckPeriod"].GetString; }
        }
        public string CaptureOnErrorCount
        {
            get { return m_dic["CaptureOnErrorCount"].GetString; }
        }
        public string AutoScreenCapPeriod
        {
            get { return m_dic["AutoScreenCapPeriod"].GetString; }
        }
        public string ImageSavePath
        {
            get { return m_dic["ImageSavePath"].GetString; }
        }
        public string TestCompleteActions
        {
            get { return m_dic["TestCompleteActions"].GetString; }
        }
        public string EnableTestCompleteActions
        {
            get { return m_dic["EnableTestCompleteActions"].GetString; }
        }
        public string CompletionThresholdPercentage
        {
            get { return m_dic["CompletionThresholdPercentage"].GetString; }
        }
        public string FinishCloseMemTest
        {
            get { return m_dic["FinishCloseMemTest"].GetString; }
        }
        public string SystemShutdown
        {
            get { return m_dic["SystemShutdown"].GetString; }
        }
        public string MemTestSettings
        {
            get { return m_dic["MemTestSettings"].GetString; }
        }
        public string StartingPosition
        {
            get { return m_dic["StartingPosition"].GetString; }
        }
        public string WindowLocationOffset
        {
            get { return m_dic["WindowLocationOffset"].GetString; }
        }
        public string OnScreenLimit
        {
            get { return m_dic["OnScreenLimit"].GetString; }
        }
        public string MemTestLayoutPreview
        {
            get { return m_dic["MemTestLayoutPreview"].GetString; }
        }
        public string MaximumMemoryUsagePerMemtest
        {
            get { return m_dic["MaximumMemoryUsagePerMemtest"].GetString; }
        }
        public string Language
        {
            get { return m_dic["Language"].GetString; }
        }
        public string ScreenCapture
        {
            get { return m_dic["ScreenCapture"].GetString; }
        }
        public string Usedmemory
        {
            get { return m_dic["Usedmemory"].GetString; }
        }
        public string Coverage
        {
            get { return m_dic["Coverage"].GetString; }
        }
        public string Errors
        {
            get { return m_dic["Errors"].GetString; }
        }
        public string TotalRAM
        {
            get { return m_dic["TotalRAM"].GetString; }
        }
        public string FreeRAM
        {
            get { return m_dic["FreeRAM"].GetString; }
        }
        public string RunTime
        {
            get { return m_dic["RunTime"].GetString; }
        }
        public string TimeLeft
        {
            get { return m_dic["TimeLeft"].GetString; }
        }

        /// <summary>
        /// Add .ini file Key
        /// </summary>
        /// <param name="Name">Key Name</param>
        /// <param name="Tag">Tag Name(Default Name)</param>
        /// <param name="defaultValue">Key Value</param>
        /// <param name="Section">Section Name(Config)</param>
        private void iniAdd(string Name, string defaultValue, string Section = "Config", string Tag = "")
        {
            // An empty tag falls back to the key name. For example, iniAdd("TabSetting",
            // "Setting") stores Name and Tag "TabSetting", default "Setting", section "Config".
            if (Tag == "") Tag = Name;
            // IniBase receives its arguments in the order name, default, tag, section, which
            // differs from this method's parameter order.
            m_dic.Add(Name, new IniBase(Name, defaultValue, Tag, Section));
        }
        /// <summary>
        /// Read language section names
        /// </summary>
        private List<string> ReadSection()
        {
            // section starts as English, so that value is used when no bracketed header is found.
            string inLine, section = "English";
            List<string> result = new List<string>();
            if (System.IO.File.Exists(sIniPath))
            {
                StreamReader readFile = new StreamReader(sIniPath);
                // Reads line by line to the end of the file. Only header lines matter; key lines
                // are ignored here.
                while ((inLine = readFile.ReadLine()) != null)
                {
                    // Empty lines are skipped, so Substring is never called on an empty string.
                    if (inLine != "" && inLine.Substring(0, 1) == "[" && inLine.Substring(inLine.Length - 1, 1) == "]")
                    {
                        // Strips the brackets. For "[English]", length 9, Substring(1, 7) gives
                        // "English". A header must have '[' as its very first character and ']' as
                        // its last, so padded lines are not headers.
                        section = inLine.Substring(1, inLine.Length - 2);
                        // Config holds settings rather than UI text, so it is not offered as a
                        // language.
                        if (section != "Config")
                            result.Add(section);
                    }
                }
                // Closes the reader once the loop ends, so the file is released before the entries
                // read it.
                readFile.Close();
            }
            else
                System.IO.File.WriteAllText(sIniPath, "[Config]\nlng = English");

            // This keeps the list from ever being empty. The entry added is whatever value section
            // last held, English when no section was read.
            if (result.Count <= 0)
                result.Add(section);
            // Returns the found sections in file order.
            return result;
        }

    }

    /// <summary>
    /// Event class
    /// </summary>
    public class Evmgr
    {
       /// <summary>
       /// Raised only through the call methods below. Each call invokes its event directly, so a
       /// handler must be attached before the matching call is made.
       /// </summary>
       public event EventHandler CPUZReady;
       public event EventHandler OpenDone;
       public event EventHandler RunDone;

       /// <summary>
       /// Event Call Function : CPU-Z
       /// </summary>
       /// <param name="e"></param>
       public void CPUZReadyEventCall(memtestEventArgs e)
       {
          // The argument arrives at handlers typed as EventArgs. They cast it to memtestEventArgs
          // to read Status.
          CPUZReady(this, e);
       }


       /// <summary>
       /// Event Call Function : OpenMemtest
       /// </summary>
       /// <param name="e"></param>
       public void OpenMemtestDoneEventCall(memtestEventArgs e) { OpenDone(this, e); }


       /// <summary>
       /// Event Call Function : RunMemtest
       /// </summary>
       /// <param name="e"></param>
       public void RunMemtestDoneEventCall(memtestEventArgs e) { RunDone(this, e); }

    }

    /// <summary>
    /// Carries an optional status with the completion events raised by Evmgr.
    /// </summary>
    public class memtestEventArgs : EventArgs
    {
        /// <summary>
        /// Typed as object. It holds a boxed bool when built with the bool constructor and stays
        /// null with the parameterless one.
        /// </summary>
        public object Status { get; private set; }

        public memtestEventArgs()
        {
        }

        public memtestEventArgs(bool m_pStatus)
        {
            Status = m_pStatus;
        }
    }
}
