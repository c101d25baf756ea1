/*
 * Checks that a capture creates its missing folder and one PNG, and that a bypass writes nothing.
 * Each test uses its own temp folder, which Dispose removes.
 */
using System;
using System.IO;
using Xunit;

namespace RunMemtest.Tests
{
    public class ScreenCaptureTests : IDisposable
    {
        private string m_sFolder = Path.Combine(Path.GetTempPath(), "RunMemtestCapture" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(m_sFolder))
                Directory.Delete(m_sFolder, true);
        }

        [Fact]
        public void CaptureMakesAFileInANewFolder()
        {
            ScreenCapture.PrtSc(false, m_sFolder);

            Assert.Single(Directory.GetFiles(m_sFolder, "*.png"));
        }

        [Fact]
        public void ByPassMakesNone()
        {
            ScreenCapture.PrtSc(true, m_sFolder);

            // PrtSc returns before creating the folder, so the folder is absent.
            Assert.False(Directory.Exists(m_sFolder));
        }
    }
}
