/*
 * Lists the memory-test executables in the program's startup folder and pairs each with an
 * optional map read from HashMap.txt. ToList keeps each .exe whose version description starts with
 * "memtest" in any case, or equals "Memory Diagnostic".
 */
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Collections.Generic;
using System;

namespace RunMemtest
{
  public class GetMemtestVersion
  {
    public static List<VersionBase> ToList()
    {
      List<VersionBase> rtnList = new List<VersionBase>();

      DirectoryInfo dirInfo = new DirectoryInfo(Application.StartupPath);
      var files = (from f in dirInfo.GetFiles()
                   where f.Extension == ".exe"
                   select f).ToArray();

      Dictionary<string, string> verMap = versionMapping();

      foreach (var exeFile in files)
      {
        FileVersionInfo myFileVersionInfo = FileVersionInfo.GetVersionInfo(exeFile.FullName);
        try
        {
          // A null description, or one shorter than seven characters, throws in Substring, and the
          // catch skips that file.
          if (myFileVersionInfo.FileDescription.Substring(0, 7).ToLower() == "memtest" ||
            myFileVersionInfo.FileDescription == "Memory Diagnostic")
          {
            rtnList.Add(new VersionBase(exeFile, verMap));
          }
        }
        catch (System.Exception) { }
      }

      return rtnList;
    }
    /// <summary>
    /// Lines without exactly two tab-separated fields are skipped. A missing file or any read or
    /// Add failure, including a repeated first field, returns null.
    /// </summary>
    static private Dictionary<string, string> versionMapping()
    {
      string location = Application.StartupPath + "\\HashMap.txt";
      if (!File.Exists(location))
        return null;

      Dictionary<string, string> vMap = new Dictionary<string, string>();

      try
      {
        using (System.IO.StreamReader inputFile = new System.IO.StreamReader(location))
        {
          while (!inputFile.EndOfStream)
          {
            string[] thisLine = inputFile.ReadLine().Split('\t');
            if (thisLine.Length == 2)
            {
              vMap.Add(thisLine[0], thisLine[1]);
            }
          }
        }
      }
      catch (System.Exception) { return null; }

      return vMap;
    }
  }
}
