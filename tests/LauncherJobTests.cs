using System;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace OLTLauncher.Tests
{
	// The update and login jobs of frmLauncher_WW against the LB stand-in, in a new run folder.
	public class LauncherJobTests
	{
		private static string ReadStarted()
		{
			return File.Exists("started.log") ? File.ReadAllText("started.log") : "";
		}

		private static void CloseForm(Form frm)
		{
			if(!frm.IsDisposed)
				frm.Invoke(new MethodInvoker(frm.Close));
		}

		[Fact]
		public void FirstStartFetchesEveryListedFileAndRestartsThroughThePatcher()
		{
			using(LBRun lb = new LBRun())
			{
				string szRunDir = TestHelper.NewRunDir();
				frmLauncher_WW frm = TestHelper.RunForm(() => new frmLauncher_WW());
				Assert.True(TestHelper.WaitFor(() => ReadStarted().Contains("RunLauncher")), frm._szText);
				Assert.True(frm.IsDisposed);
				Assert.StartsWith("Northwind trading client data file.", File.ReadAllText(@"Patch/readme.txt"));
				Assert.Equal(File.ReadAllText(lb.szHomeDir + "/LBPatch/Template/template.xml"), File.ReadAllText("Patch/template.xml"));
				Assert.False(File.Exists("Patch/readme.txt.gz") || File.Exists("template.xml"));
				string[] szPatchDat = File.ReadAllLines(lb.szHomeDir + "/LBPatch/patch.dat");
				Assert.Equal(new string[] { "NAME=0", szPatchDat[1], szPatchDat[2] }, File.ReadAllLines("Patch/patch.dat"));
				Assert.Equal(new string[] { szPatchDat[1], szPatchDat[2] }, File.ReadAllLines("patcher.txt"));
				Assert.True(clsGlobalSetting.bTemplate);
			}
		}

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
				File.WriteAllText(lb.szHomeDir + "/LBPatch/Template/template.xml", "<new/>\r\n\r\n");

				frmLauncher_WW frm = TestHelper.RunForm(() => new frmLauncher_WW());
				Assert.True(TestHelper.WaitFor(() => frm.bOkayStart), frm._szText);
				Assert.True(TestHelper.WaitFor(() => ReadStarted().Contains("OLTPatcher.exe NonLauncher")));
				Assert.Equal("<new/>\r\n\r\n", File.ReadAllText("Patch/template.xml"));
				Assert.Equal("kept", File.ReadAllText("Patch/readme.txt"));
				Assert.Equal(new string[] { szPatchDat[2] }, File.ReadAllLines("patcher.txt"));
				Assert.Equal(szPatchDat, File.ReadAllLines("Patch/patch.dat"));
				Assert.True(TestHelper.WaitFor(() => frm._szText.StartsWith("Application is updated")));
				CloseForm(frm);
			}
		}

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
				Assert.Equal(new string[] { "IPCONFIG|DB-PRIMARY-01|1001|1.01|1|ALICE|alice123|0" }, File.ReadAllLines("Session.txt"));
			}
		}

		[Fact]
		public void NoLBListeningEndsTheUpdateAtDisconnected()
		{
			TestHelper.NewRunDir();
			TestHelper.SetSettings("SelectedConnection", "1", "UseProxy", "0",
				"MainPublicPort", TestHelper.FreePort().ToString(), "MainBackupPort", TestHelper.FreePort().ToString());
			frmLauncher_WW frm = TestHelper.RunForm(() => new frmLauncher_WW());
			Assert.True(TestHelper.WaitFor(() => frm._szText == "Disconnected From LB"), frm._szText);
			Assert.False(frm.bOkayStart);
			CloseForm(frm);
		}
	}
}
