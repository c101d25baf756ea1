using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Windows.Forms;
using Xunit;

namespace RunMemtest.Tests
{
    // The constructor asks WMI for the hardware, which runs only on Windows, so the sizing runs on
    // an instance made without it, with the program's own settings registered.
    [Collection("ProgramFolder")]
    public class CParaMeterTests : IDisposable
    {
        private string m_sCfg = Path.Combine(Application.StartupPath, "MemTest.cfg");

        public void Dispose()
        {
            File.Delete(m_sCfg);
        }

        private CParaMeter Sized(uint processors, bool numLock)
        {
            File.Delete(m_sCfg);
            CParaMeter para = (CParaMeter)FormatterServices.GetUninitializedObject(typeof(CParaMeter));
            typeof(CParaMeter).GetProperty("DicIni").SetValue(para, new Dictionary<string, IniBase>());
            para.RegisteredIni();
            para.NumberOfLogicalProcessors = processors;
            para.FreePhysicalMemory = 1000UL * 1024 * 1024;
            para.NumLock = numLock;
            para.CalcMemTestParameter();
            return para;
        }

        [Fact]
        public void NoCountFromProcessorsOrLockStillSizes()
        {
            CParaMeter single = Sized(1, false);
            Assert.Equal(1u, single.OpenCount);
            Assert.Equal(1000u, single.OpenMemorySize);

            // A locked count of 0 is not set, so it comes from the processors.
            CParaMeter locked = Sized(8, true);
            Assert.Equal(4u, locked.OpenCount);
            Assert.Equal(250u, locked.OpenMemorySize);
        }
    }
}
