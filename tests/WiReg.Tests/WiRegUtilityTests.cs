/*
 * Tests WiRegUtility in fresh temporary folders. With no licence file, CheckRegInfo returns false.
 * DoRegister writes an XML request under application data that holds the names and versions given
 * to Initialize and an RSA public key. Each test calls Initialize first.
 */
using System;
using System.IO;
using System.Xml;
using WiReg;
using Xunit;

namespace WiReg.Tests
{
    public class WiRegUtilityTests
    {
        private static string NewFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "wireg-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        [Fact]
        public void CheckRegInfo_RefusesWithoutLicenceFile()
        {
            string appFolder = NewFolder();
            // Sets the process-wide TEMP variable, so later Path.GetTempPath calls on Windows
            // return this new empty folder.
            Environment.SetEnvironmentVariable("TEMP", NewFolder());
            WiRegUtility.Initialize("LanvaToTest", "LanvaTo", "1.0", "Sudoku", "1.0", appFolder);

            // The arguments 0x07 and 0 both return false.
            Assert.False(WiRegUtility.CheckRegInfo(0x07));
            Assert.False(WiRegUtility.CheckRegInfo(0));
        }

        [Fact]
        public void DoRegister_WritesTheRequestFile()
        {
            WiRegUtility.Initialize("LanvaToTest", "LanvaTo", "2.1", "iClass", "3.4", NewFolder());

            Assert.Equal(1, WiRegUtility.DoRegister());

            // The request path comes from ApplicationData, WiRegister and Reg_XML_File, not from
            // the folder given to Initialize.
            string request = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\WiRegister\\" + WiRegUtility.Reg_XML_File;
            XmlDocument doc = new XmlDocument();
            doc.Load(request);
            Assert.Equal("LanvaTo", doc.SelectSingleNode("root/AppName").InnerText);
            Assert.Equal("2.1", doc.SelectSingleNode("root/Version").InnerText);
            Assert.Equal("iClass", doc.SelectSingleNode("root/PIName").InnerText);
            Assert.Equal("3.4", doc.SelectSingleNode("root/PIVersion").InnerText);
            // The test checks only that the key's modulus exists, not its value.
            Assert.NotNull(doc.SelectSingleNode("root/PublicKey/RSAKeyValue/Modulus"));
        }
    }
}
