/*
 * Exercises the connection settings that clsGlobalSetting reads and the dialogs save, against the
 * test run's exe configuration. Each test starts with ports 5801 to 5804 for codes 1 to 4, two V
 * ports, connection 1 selected and no proxy. Saved values are checked through
 * ConfigurationManager.AppSettings, so these tests depend on RefreshSection making new values
 * visible at once. The four fields hold whatever SetSzIpAddress last wrote.
 */
using System;
using System.Configuration;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Windows.Forms;
using Xunit;

namespace OLTLauncher.Tests
{
	public class SettingsTests
	{
		/// <summary>
		/// These fields are filled through ref by SetSzIpAddress. They stay unchanged when the code
		/// is unknown, which the second test relies on.
		/// </summary>
		private string szIPAddress = "";
		private int iPort;
		private string szIPAddressBackup = "";
		private int iPortBackup;

		public SettingsTests()
		{
			TestHelper.SetSettings("SelectedConnection", "1", "UseProxy", "0",
				"MainPublicPort", "5801", "MainPrivatePort", "5802", "MainBackupPort", "5803", "PrivateBackupPort", "5804",
				"MainBackupPortV", "5813", "MainPublicPortV", "5811");
			// bVirtual is static, so it is cleared here in case an earlier test left it set.
			clsGlobalSetting.bVirtual = false;
		}

		private void ReadSelected()
		{
			clsGlobalSetting.SetSzIpAddress(ConfigurationManager.AppSettings["SelectedConnection"],
				ref szIPAddress, ref iPort, ref szIPAddressBackup, ref iPortBackup);
		}

		/// <summary>
		/// In frmSettings, Public Backup saves code 3, whose backup is code 1, giving 5803 and
		/// 5801. frmConnSetup_FZ then shows that choice and saves Private Backup, code 4 with
		/// backup code 2. A new frmSettings then shows Private Backup.
		/// </summary>
		[Fact]
		public void ConnectionChoiceOfBothDialogsIsSavedAndReadBack()
		{
			frmSettings settings = new frmSettings();
			TestHelper.GetPrivate<RadioButton>(settings, "radPublicBackup").Checked = true;
			TestHelper.CallPrivate(settings, "btnSet_Click", null, EventArgs.Empty);
			Assert.Equal(DialogResult.Retry, settings.DialogResult);
			ReadSelected();
			Assert.Equal(new object[] { "127.0.0.1", 5803, "127.0.0.1", 5801 }, new object[] { szIPAddress, iPort, szIPAddressBackup, iPortBackup });

			frmConnSetup_FZ connSetup = new frmConnSetup_FZ();
			Assert.True(TestHelper.GetPrivate<RadioButton>(connSetup, "radPublicBackup").Checked);
			TestHelper.GetPrivate<RadioButton>(connSetup, "radPrivateBackup").Checked = true;
			TestHelper.CallPrivate(connSetup, "btnSet_Click", null, EventArgs.Empty);
			ReadSelected();
			Assert.Equal(new object[] { 5804, 5802 }, new object[] { iPort, iPortBackup });
			Assert.True(TestHelper.GetPrivate<RadioButton>(new frmSettings(), "radPrivateBackup").Checked);
		}

		[Fact]
		public void SetSzIpAddressReadsVirtualKeysAndIgnoresUnknownCodes()
		{
			clsGlobalSetting.bVirtual = true;
			// Code 3 with bVirtual set reads MainBackupPortV, and for its backup code 1 it reads
			// MainPublicPortV, giving 5813 and 5811.
			clsGlobalSetting.SetSzIpAddress("3", ref szIPAddress, ref iPort, ref szIPAddressBackup, ref iPortBackup);
			Assert.Equal(new object[] { 5813, 5811 }, new object[] { iPort, iPortBackup });
			clsGlobalSetting.bVirtual = false;
			// "5" is not among the codes, so SetSzIpAddress returns at once and the ref values
			// keep 5813 and 5811.
			clsGlobalSetting.SetSzIpAddress("5", ref szIPAddress, ref iPort, ref szIPAddressBackup, ref iPortBackup);
			Assert.Equal(new object[] { 5813, 5811 }, new object[] { iPort, iPortBackup });
			// SafeInt returns 0 for text that int.TryParse rejects, and SafeString turns null into
			// an empty string.
			Assert.Equal(0, clsGlobalSetting.SafeInt("80a"));
			Assert.Equal("", clsGlobalSetting.SafeString(null));
		}

		[Fact]
		public void IPConfigSavesTheAddressOfItsConnectionAndRefusesABadPort()
		{
			frmIPConfig ipConfig = new frmIPConfig();
			// Code 2 maps to MainPrivate and MainPrivatePort, with no V suffix because bVirtual is
			// false.
			ipConfig.m_iSelected = 2;
			ipConfig.txtBoxIPAddress.Text = "localhost";
			ipConfig.txtBoxPort.Text = "6902";
			Assert.True(ipConfig.SaveSetting());
			Assert.Equal("localhost", ConfigurationManager.AppSettings["MainPrivate"]);
			Assert.Equal("6902", ConfigurationManager.AppSettings["MainPrivatePort"]);

			// A port that TryParse rejects makes SaveAddress return false before the configuration
			// is opened, so 6902 stays.
			ipConfig.txtBoxPort.Text = "80a";
			Assert.False(ipConfig.SaveSetting());
			Assert.Equal("6902", ConfigurationManager.AppSettings["MainPrivatePort"]);
			// frmConnSetup_FZ's constructor reads the saved port with Convert.ToInt32.
			TestHelper.SetSettings("SelectedConnection", "2");
			// With connection 2 selected, the constructor reads the 6902 just saved. The test
			// passes as long as that does not throw.
			new frmConnSetup_FZ();
		}

		[Fact]
		public void OpenSocketGoesThroughTheSavedProxyWhenUseProxyIsOn()
		{
			TestHelper.NewRunDir();
			TcpListener proxy = new TcpListener(IPAddress.Loopback, 0);
			proxy.Start();
			frmSettings settings = new frmSettings();
			// Checking chkProxy is the only step in this test that turns UseProxy on.
			TestHelper.GetPrivate<CheckBox>(settings, "chkProxy").Checked = true;
			frmProxySetting proxySetting = new frmProxySetting();
			// Only the port is changed, so ProxyAddress keeps the value the form loaded.
			proxySetting.txtBoxPort.Text = ((IPEndPoint)proxy.LocalEndpoint).Port.ToString();
			Assert.True(proxySetting.SaveSetting());

			IAsyncResult accept = proxy.BeginAcceptTcpClient(null, null);
			// OpenSocket runs through BeginInvoke because the test thread must answer the proxy's
			// CONNECT before the call can return.
			Func<bool> fnOpenSocket = () => clsGlobalSetting.OpenSocket("127.0.0.1", 5801, "127.0.0.1", 5803);
			IAsyncResult connect = fnOpenSocket.BeginInvoke(null, null);
			using(TcpClient client = proxy.EndAcceptTcpClient(accept))
			{
				NetworkStream stream = client.GetStream();
				StreamReader reader = new StreamReader(stream, Encoding.ASCII);
				// The library asks the proxy to tunnel to the main address and port. The header
				// lines after it are skipped up to the blank line that ends the request.
				Assert.Equal("CONNECT 127.0.0.1:5801 HTTP/1.1", reader.ReadLine());
				while(reader.ReadLine() != "") { }
				// After the 200 reply, packets pass through the proxy connection unchanged, as the
				// echo check below shows.
				byte[] btReply = Encoding.ASCII.GetBytes("HTTP/1.1 200 Connection established\r\n\r\n");
				stream.Write(btReply, 0, btReply.Length);
				Assert.True(fnOpenSocket.EndInvoke(connect));
				byte[] packet = clsMessageComposer.msgTestRequest(7);
				clsServiceDll.SendPacketToServer(packet, (uint)packet.Length);
				byte[] btReceived = new byte[packet.Length];
				Assert.Equal(packet.Length, stream.Read(btReceived, 0, btReceived.Length));
				Assert.Equal(packet, btReceived);
			}
			proxy.Stop();
			// UseProxy is turned off again so that later tests which do not set it connect
			// directly.
			TestHelper.SetSettings("UseProxy", "0");
		}
	}
}
