/*
 * Builds two small executables beside the program. It checks that GetMemtestVersion lists only the
 * tester, with its name, path and MD5, and names its version through HashMap.txt. The constructor
 * compiles both files for each test, and Dispose deletes them and the map.
 */
using System;
using System.CodeDom.Compiler;
using System.IO;
using System.Security.Cryptography;
using System.Windows.Forms;
using Microsoft.CSharp;
using Xunit;

namespace RunMemtest.Tests
{
    [Collection("ProgramFolder")]
    public class GetMemtestVersionTests : IDisposable
    {
        private string m_sTester = Path.Combine(Application.StartupPath, "memtest.exe");
        private string m_sOther = Path.Combine(Application.StartupPath, "other.exe");
        private string m_sHashMap = Path.Combine(Application.StartupPath, "HashMap.txt");

        public GetMemtestVersionTests()
        {
            Compile(m_sTester, "MemTest 6.0");
            Compile(m_sOther, "Other tool");
        }

        public void Dispose()
        {
            File.Delete(m_sTester);
            File.Delete(m_sOther);
            File.Delete(m_sHashMap);
        }

        /// <summary>
        /// Compiles an empty program carrying the given assembly title, so the two files differ in
        /// their bytes and their MD5.
        /// </summary>
        private static void Compile(string sPath, string sDescription)
        {
            using (CSharpCodeProvider provider = new CSharpCodeProvider())
            {
                CompilerParameters options = new CompilerParameters();
                options.GenerateExecutable = true;
                options.OutputAssembly = sPath;
                CompilerResults result = provider.CompileAssemblyFromSource(options,
                    "[assembly: System.Reflection.AssemblyTitle(\"" + sDescription + "\")] class P { static void Main() { } }");
                Assert.False(result.Errors.HasErrors);
            }
        }

        /// <summary>
        /// Hashes the whole file as VersionBase does, in lower-case hex with no dashes, so the two
        /// strings compare equal.
        /// </summary>
        private string MD5Of(string sPath)
        {
            using (MD5 md5 = MD5.Create())
            {
                return BitConverter.ToString(md5.ComputeHash(File.ReadAllBytes(sPath))).Replace("-", "").ToLowerInvariant();
            }
        }

        [Fact]
        public void ListsOnlyTheTester()
        {
            // other.exe lies in the same folder, so Single shows it is left out. With no
            // HashMap.txt, no version is named.
            VersionBase tester = Assert.Single(GetMemtestVersion.ToList());

            Assert.Equal("memtest", tester.FileName);
            Assert.Equal(m_sTester, tester.FilePath);
            Assert.Equal(MD5Of(m_sTester), tester.MD5);
            Assert.Null(tester.Version);
        }

        [Fact]
        public void HashMapNamesTheVersion()
        {
            // A header line starting with # is followed by an MD5 and a name separated by a tab.
            // The test expects that name as the version.
            File.WriteAllText(m_sHashMap, "# md5\tversion\tnote\n" + MD5Of(m_sTester) + "\tMemTest 6.0\n");

            Assert.Equal("MemTest 6.0", Assert.Single(GetMemtestVersion.ToList()).Version);
        }
    }
}
