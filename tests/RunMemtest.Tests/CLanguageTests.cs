/*
 * Checks how CLanguage reads language sections out of MemTest.cfg: which sections it lists, which
 * one it picks, the texts it then returns and how the choice is kept for the next instance. Each
 * test writes or copies its own MemTest.cfg and Dispose deletes it. The ProgramFolder collection
 * keeps tests from seeing one another's file.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace RunMemtest.Tests
{
    // Tests that write files into the program folder run one at a time.
    [Collection("ProgramFolder")]
    public class CLanguageTests : IDisposable
    {
        private string m_sCfg = Path.Combine(Application.StartupPath, "MemTest.cfg");

        public void Dispose()
        {
            File.Delete(m_sCfg);
        }

        [Fact]
        public void ShippedSettingsOfferEnglish()
        {
            File.Copy(Path.Combine(Application.StartupPath, "Shipped.cfg"), m_sCfg, true);

            CLanguage lng = new CLanguage();
            // Applies the current choice, after which the test expects the English texts, such as
            // StartMemTest.
            lng.SetDeflng(lng.deflng);

            Assert.Equal(new[] { "English" }, lng.lngList);
            Assert.Equal("English", lng.deflng);
            Assert.Equal("Start MemTest", lng.StartMemTest);
        }

        [Fact]
        public void FirstRunWithoutSettingsOffersEnglish()
        {
            // With no file at all, the test still expects English to be listed and chosen.
            File.Delete(m_sCfg);

            CLanguage lng = new CLanguage();

            Assert.Equal(new[] { "English" }, lng.lngList);
            Assert.Equal("English", lng.deflng);
        }

        [Fact]
        public void SectionsAfterABlankLineAreListed()
        {
            // Blank lines stand between sections and inside them. Both English and Deutsch must
            // still be listed, and Config must not appear as a language.
            File.WriteAllText(m_sCfg, "[Config]\nlng = English\n\n[English]\n\n[Deutsch]\nTabSetting = Einstellung\n");

            Assert.Equal(new[] { "English", "Deutsch" }, new CLanguage().lngList);
        }

        [Fact]
        public void SwitchReadsTheOtherSectionAndIsKept()
        {
            File.WriteAllText(m_sCfg, "[Config]\nlng = English\nCloseMemTest = True\n[English]\nTabSetting = Setting\n[Deutsch]\nTabSetting = Einstellung\n");

            CLanguage lng = new CLanguage();
            Assert.Equal(new[] { "English", "Deutsch" }, lng.lngList);

            // As ChangedLanguage and UpdateLng do it.
            lng.deflng = lng.lngList[1];
            lng.SetDeflng(lng.deflng);

            Assert.Equal("Einstellung", lng.TabSetting);
            // Deutsch gives no TabMonitor, so the test expects the text Monitor in its place.
            Assert.Equal("Monitor", lng.TabMonitor);
            // The text and the setting share the key; the setting in Config stays as it was.
            Assert.Equal("Close MemTest", lng.CloseMemTest);
            Assert.Contains("CloseMemTest = True", File.ReadAllLines(m_sCfg));

            // A new instance must read the Deutsch choice back from the file and list the same
            // sections.
            CLanguage next = new CLanguage();
            Assert.Equal("Deutsch", next.deflng);
            Assert.Equal(new[] { "English", "Deutsch" }, next.lngList);
        }

        [Fact]
        public void ChoiceIsWrittenIntoConfigWhereTheFileLacksIt()
        {
            // The file has no Config section, so setting deflng must add one. The next instance
            // then reads Deutsch.
            File.WriteAllText(m_sCfg, "[English]\nTabSetting = Setting\n[Deutsch]\nTabSetting = Einstellung\n");

            CLanguage lng = new CLanguage();
            Assert.Equal("English", lng.deflng);
            lng.deflng = "Deutsch";

            CLanguage next = new CLanguage();
            Assert.Equal("Deutsch", next.deflng);
            Assert.Equal(new[] { "English", "Deutsch" }, next.lngList);
        }
    }
}
