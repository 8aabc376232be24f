/*
 * Starts the WW and MU launcher windows through TestHelper.RunForm, reaches them with Invoke, and
 * judges each job by what it leaves behind. That includes started.log lines from the programs
 * launched, files under Patch, patcher.txt, Session.txt, and the private fields _szText and
 * bOkayStart. Each test begins in a new run folder. Most tests start an LB server through LBRun,
 * whose LBPatch files under szHomeDir are what the fetched files are compared with. The update job
 * runs as the window starts. Login goes through the form's private handlers, called on the
 * window's thread.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace OLTLauncher.Tests
{
	// The update and login jobs of frmLauncher_WW, and of frmLauncher_MU where it does the same,
	// against the LB stand-in, in a new run folder.
	public class LauncherJobTests
	{
		private static Form RunLauncher(string szBrand, int iDelay = 0)
		{
			return TestHelper.RunForm<Form>(() => szBrand == "MU" ? (Form)new frmLauncher_MU() : new frmLauncher_WW(), iDelay);
		}

		private static string LabelText(Form frm)
		{
			// This is the text the launcher last showed. Tests pass it as the assertion message,
			// so a failure shows where the job stopped.
			return TestHelper.GetPrivate<string>(frm, "_szText");
		}

		private static string ReadStarted()
		{
			// Each program the launcher starts appends one line with its name and arguments. An
			// empty result means nothing has been started yet.
			return File.Exists("started.log") ? File.ReadAllText("started.log") : "";
		}

		private static void CloseForm(Form frm)
		{
			// The job under test may already have closed the window, and Invoke on a disposed form
			// would throw.
			if(!frm.IsDisposed)
				frm.Invoke(new MethodInvoker(frm.Close));
		}

		/// <summary>
		/// From a new run folder, every file listed in patch.dat is fetched and unpacked into
		/// Patch. The launcher then starts the patcher with RunLauncher and closes itself.
		/// </summary>
		[Theory]
		[InlineData("WW")]
		[InlineData("MU")]
		public void FirstStartFetchesEveryListedFileAndRestartsThroughThePatcher(string szBrand)
		{
			using(LBRun lb = new LBRun())
			{
				string szRunDir = TestHelper.NewRunDir();
				// The update thread ends by closing the window, which must happen on the window's thread.
				Control.CheckForIllegalCrossThreadCalls = true;
				Form frm = RunLauncher(szBrand);
				Assert.True(TestHelper.WaitFor(() => ReadStarted().Contains("RunLauncher")), LabelText(frm));
				// The check is turned off again here because the property is static and shared
				// with every other test.
				Control.CheckForIllegalCrossThreadCalls = false;
				Assert.True(TestHelper.WaitFor(() => frm.IsDisposed));
				Assert.StartsWith("Northwind trading client data file.", File.ReadAllText(@"Patch/readme.txt"));
				Assert.Equal(File.ReadAllText(lb.szHomeDir + "/LBPatch/Template/template.xml"), File.ReadAllText("Patch/template.xml"));
				Assert.False(File.Exists("Patch/readme.txt.gz") || File.Exists("template.xml"));
				string[] szPatchDat = File.ReadAllLines(lb.szHomeDir + "/LBPatch/patch.dat");
				// The local patch.dat keeps the server's file lines but starts with NAME=0 instead
				// of the server's first line. patcher.txt lists the two lines that were fetched.
				Assert.Equal(new string[] { "NAME=0", szPatchDat[1], szPatchDat[2] }, File.ReadAllLines("Patch/patch.dat"));
				Assert.Equal(new string[] { szPatchDat[1], szPatchDat[2] }, File.ReadAllLines("patcher.txt"));
				// bTemplate is static and stays set after this test, which is why later tests
				// clear it themselves.
				Assert.True(clsGlobalSetting.bTemplate);
			}
		}

		/// <summary>
		/// Patch starts as a copy of the server's files, except that readme.txt has local text.
		/// Only template.xml has a changed line and content on the server, so only that file is
		/// fetched. The patcher is then started with NonLauncher instead of a restart.
		/// </summary>
		[Fact]
		public void NextStartFetchesOnlyTheChangedFileAndStartsThePatcher()
		{
			using(LBRun lb = new LBRun())
			{
				string szRunDir = TestHelper.NewRunDir();
				TestHelper.CopyDir(lb.szHomeDir + "/LBPatch/Template", "Patch");
				File.WriteAllText("Patch/readme.txt", "kept");
				File.Copy(lb.szHomeDir + "/LBPatch/patch.dat", "Patch/patch.dat");
				string[] szPatchDat = File.ReadAllLines(lb.szHomeDir + "/LBPatch/patch.dat");
				szPatchDat[0] = "NAME=1.1";
				szPatchDat[2] = "template.xml|Template|Template|2|9";
				File.WriteAllLines(lb.szHomeDir + "/LBPatch/patch.dat", szPatchDat);
				// The trailing blank lines are compared exactly below, so the file must arrive
				// byte for byte.
				File.WriteAllText(lb.szHomeDir + "/LBPatch/Template/template.xml", "<new/>\r\n\r\n");

				frmLauncher_WW frm = TestHelper.RunForm(() => new frmLauncher_WW());
				Assert.True(TestHelper.WaitFor(() => frm.bOkayStart), frm._szText);
				Assert.True(TestHelper.WaitFor(() => ReadStarted().Contains("OLTPatcher.exe NonLauncher")));
				Assert.Equal("<new/>\r\n\r\n", File.ReadAllText("Patch/template.xml"));
				// readme.txt still holds the local text, which shows that its unchanged line
				// caused no fetch.
				Assert.Equal("kept", File.ReadAllText("Patch/readme.txt"));
				Assert.Equal(new string[] { szPatchDat[2] }, File.ReadAllLines("patcher.txt"));
				Assert.Equal(szPatchDat, File.ReadAllLines("Patch/patch.dat"));
				Assert.True(TestHelper.WaitFor(() => frm._szText.StartsWith("Application is updated")));
				CloseForm(frm);
			}
		}

		/// <summary>
		/// With Patch a full copy of the server's LBPatch, the update ends with login enabled. The
		/// login click then writes Session.txt, starts Main.exe and closes the window.
		/// </summary>
		[Fact]
		public void LoginWritesTheSessionAndStartsMain()
		{
			using(LBRun lb = new LBRun())
			{
				TestHelper.NewRunDir();
				TestHelper.CopyDir(lb.szHomeDir + "/LBPatch", "Patch");
				clsGlobalSetting.bTemplate = false;
				frmLauncher_WW frm = TestHelper.RunForm(() => new frmLauncher_WW());
				Assert.True(TestHelper.WaitFor(() => frm.bOkayStart), frm._szText);
				frm.Invoke(new MethodInvoker(() =>
				{
					TestHelper.GetPrivate<TextBox>(frm, "txtUserID").Text = "ALICE";
					TestHelper.GetPrivate<TextBox>(frm, "txtPsw").Text = "alice123";
					TestHelper.CallPrivate(frm, "picLogin_Click", null, EventArgs.Empty);
				}));
				Assert.True(TestHelper.WaitFor(() => ReadStarted().Contains("Main.exe")));
				Assert.True(frm.IsDisposed);
				// DB-PRIMARY-01 and 1001 are the DB location and number from the LB's login
				// answer. The typed user ID and password follow later in the line.
				Assert.Equal(new string[] { "IPCONFIG|DB-PRIMARY-01|1001|1.01|1|ALICE|alice123|0" }, File.ReadAllLines("Session.txt"));
			}
		}

		[Theory]
		[InlineData("WW")]
		[InlineData("MU")]
		public void LoginReadsEachResultCodeFromItsOwnByte(string szBrand)
		{
			// From a run folder of over 64 characters the launcher fetches no update, so a listener
			// here can play the LB for the login alone.
			string szRunDir = TestHelper.NewRunDir();
			// Bin is copied into the long folder because the native library is imported from
			// Bin\CommDLL.dll.
			string szLongDir = Path.Combine(szRunDir, new string('d', 64));
			TestHelper.CopyDir(Path.Combine(szRunDir, "Bin"), Path.Combine(szLongDir, "Bin"));
			Environment.CurrentDirectory = szLongDir;
			clsGlobalSetting.bTemplate = false;
			TcpListener server = new TcpListener(IPAddress.Loopback, 0);
			server.Start();
			// The main port points at this listener and the backup port at another free port, so
			// the launcher's connection lands here.
			TestHelper.SetSettings("SelectedConnection", "1", "UseProxy", "0",
				"MainPublicPort", ((IPEndPoint)server.LocalEndpoint).Port.ToString(), "MainBackupPort", TestHelper.FreePort().ToString());
			IAsyncResult accept = server.BeginAcceptTcpClient(null, null);
			Form frm = RunLauncher(szBrand);
			using(TcpClient client = server.EndAcceptTcpClient(accept))
			{
				// Waiting for this text ensures the update job has stopped before the login answer
				// is written.
				Assert.True(TestHelper.WaitFor(() => LabelText(frm) == "Application current directory is too long ..."));
				// Accepted: '1', then a zero byte, and other data right after them.
				byte[] btBody = new byte[33];
				btBody[0] = (byte)'1';
				// This byte is packet offset 8, right after the zero result byte at 7. It shows
				// that the result is read from offset 7 alone.
				btBody[2] = (byte)'X';
				// This byte is packet offset 19, the start of the 16-byte DB location, which
				// Session.txt shows as D.
				btBody[13] = (byte)'D';
				// This byte is packet offset 38, the low byte of the big-endian number at offsets
				// 35 to 38, so the number reads as 7.
				btBody[32] = 7;
				TestHelper.WritePacket(client.GetStream(), (byte)MESSAGE.LOGIN_RESPONSE, btBody);
				// BeginInvoke queues the login on the window's thread without blocking the test
				// thread while it runs.
				frm.BeginInvoke(new MethodInvoker(() =>
				{
					TestHelper.GetPrivate<TextBox>(frm, "txtUserID").Text = "ALICE";
					TestHelper.GetPrivate<TextBox>(frm, "txtPsw").Text = "alice123";
					TestHelper.CallPrivate(frm, "SubmitToServer");
				}));
				Assert.True(TestHelper.WaitFor(() => ReadStarted().Contains("Main.exe")));
				Assert.Equal(new string[] { "IPCONFIG|D|7|1.01|1|ALICE|alice123|0" }, File.ReadAllLines("Session.txt"));
			}
			server.Stop();
		}

		/// <summary>
		/// A compressed file that is not valid gzip makes extraction fail. The update then ends
		/// with bOkayStart false and a label other than the extracting step, and nothing is
		/// started.
		/// </summary>
		[Theory]
		[InlineData("WW")]
		[InlineData("MU")]
		public void ACorruptDownloadStopsTheUpdateWithItsErrorAndLoginStaysOff(string szBrand)
		{
			using(LBRun lb = new LBRun())
			{
				TestHelper.NewRunDir();
				// This replaces the server's compressed readme with plain text, which cannot be
				// unpacked.
				File.WriteAllText(lb.szHomeDir + "/LBPatch/Data/readme.txt.gz", "cut off");
				Form frm = RunLauncher(szBrand);
				// Waiting for this thread to end means the job has finished before bOkayStart and
				// the label are read.
				Thread thread = TestHelper.GetPrivate<Thread>(frm, "_UpdateThread");
				Assert.True(TestHelper.WaitFor(() => !thread.IsAlive));
				Assert.False(TestHelper.GetPrivate<bool>(frm, "bOkayStart"), LabelText(frm));
				Assert.NotEqual("extracting file readme.txt.gz", LabelText(frm));
				Assert.False(File.Exists("started.log"));
				CloseForm(frm);
			}
		}

		[Theory]
		[InlineData("WW")]
		[InlineData("MU")]
		public void NoLBListeningEndsTheUpdateAtDisconnected(string szBrand)
		{
			TestHelper.NewRunDir();
			// Both ports have nothing listening, so the main and backup connections both fail.
			TestHelper.SetSettings("SelectedConnection", "1", "UseProxy", "0",
				"MainPublicPort", TestHelper.FreePort().ToString(), "MainBackupPort", TestHelper.FreePort().ToString());
			// The update thread may report before Application.Run shows the window.
			Form frm = RunLauncher(szBrand, 500);
			Assert.True(TestHelper.WaitFor(() => LabelText(frm) == "Disconnected From LB"), LabelText(frm));
			Assert.False(TestHelper.GetPrivate<bool>(frm, "bOkayStart"));
			CloseForm(frm);
		}
	}
}
