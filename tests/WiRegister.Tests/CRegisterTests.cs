/*
 * Exercises CRegister against SerialServiceStub. xUnit builds a new instance for each test, so the
 * constructor and Dispose wrap every test. The constructor starts the stub on a free loopback
 * port, writes serverconfig.xml beside the test binaries, deletes any leftover WiRegister.wrf and
 * points the static CRegister.strFile at a new request XML. Dispose stops the stub and deletes
 * both files. The tests check return codes and that no licence file appears.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using LicenceServer;
using WiRegister;
using Xunit;

namespace WiRegister.Tests
{
    // CRegister against the licence-server stand-in, which always refuses.
    public class CRegisterTests : IDisposable
    {
        /// <summary>
        /// The tests expect the licence file here in the base directory.
        /// </summary>
        private readonly string wrf = AppDomain.CurrentDomain.BaseDirectory + "WiRegister.wrf";
        private readonly SerialServiceStub server;

        public CRegisterTests()
        {
            // Binding to port 0 lets the OS choose a free port. Stopping the probe releases that
            // port so the stub can bind it.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            server = new SerialServiceStub(port);
            server.Start();

            // Ordinary serials go to address; the TBaddress of "T" serials is left empty.
            File.WriteAllText(AppDomain.CurrentDomain.BaseDirectory + "serverconfig.xml",
                "<root><address>http://127.0.0.1:" + port + "</address><TBaddress></TBaddress></root>");
            File.Delete(wrf);

            // strFile is static and shared by all CRegister instances, so each test gives it a new
            // unique path.
            CRegister.strFile = Path.Combine(Path.GetTempPath(), "WiRegisterRF-" + Guid.NewGuid().ToString("N") + ".xml");
            File.WriteAllText(CRegister.strFile, "<root><AppName>LanvaTo</AppName><Version>1.0</Version></root>");
        }

        public void Dispose()
        {
            server.Stop();
            File.Delete(wrf);
            File.Delete(CRegister.strFile);
        }

        [Fact]
        public void DoRegister_IsRefusedAndWritesNoLicence()
        {
            CRegister reg = new CRegister();
            Assert.True(reg.Initial());

            // A refused registration returns 1 and leaves the request file in place.
            Assert.Equal(1, reg.DoRegister("S-0001"));
            Assert.False(File.Exists(wrf));
            Assert.True(File.Exists(CRegister.strFile));
        }

        [Fact]
        public void DoRegister_WithoutServerAddressReturns2()
        {
            CRegister reg = new CRegister();
            reg.Initial();

            // A 30-character serial starting with "T" is sent to TBaddress, which is empty.
            Assert.Equal(2, reg.DoRegister("T" + new string('0', 29)));
            Assert.False(File.Exists(wrf));
        }

        [Fact]
        public void DoUnRegister_IsRefusedAndKeepsTheLicenceFile()
        {
            // A ready licence file stands for an already registered state.
            File.WriteAllText(wrf, "<root><name>LanvaTo</name><version>1.0</version><sn>S-0001</sn></root>");

            // A refused unregistration returns 0 and does not delete the licence.
            Assert.Equal(0, new CRegister().DoUnRegister());
            Assert.True(File.Exists(wrf));
        }
    }
}
