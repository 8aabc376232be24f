using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;

namespace OLTLauncher.Tests
{
	// Settings, run folders, the LB stand-in and a launcher window on its own UI thread.
	static class TestHelper
	{
		public static string szTestDir = AppDomain.CurrentDomain.BaseDirectory;

		public static void SetSettings(params string[] szKeyValues)
		{
			Configuration configuration = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
			for(int i = 0; i < szKeyValues.Length; i += 2)
				configuration.AppSettings.Settings[szKeyValues[i]].Value = szKeyValues[i + 1];
			configuration.Save(ConfigurationSaveMode.Modified);
			ConfigurationManager.RefreshSection("appSettings");
		}

		public static int FreePort()
		{
			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int iPort = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			return iPort;
		}

		// A new folder of at most 64 characters, made the current directory, with the OLTPatcher and
		// Main stand-ins that the launcher starts from it; the connection starts afresh, as in a new
		// launcher process.
		public static string NewRunDir()
		{
			clsServiceDll.StopServices();
			clsServiceDll.StartServices();
			string szRunDir = Path.Combine(Path.GetTempPath(), "olt" + Guid.NewGuid().ToString("N").Substring(0, 8));
			Directory.CreateDirectory(Path.Combine(szRunDir, "Bin"));
			File.Copy(Path.Combine(szTestDir, "OLTPatcher.exe"), Path.Combine(szRunDir, "OLTPatcher.exe"));
			File.Copy(Path.Combine(szTestDir, "OLTPatcher.exe"), Path.Combine(szRunDir, "Bin", "Main.exe"));
			Environment.CurrentDirectory = szRunDir;
			return szRunDir;
		}

		public static void CopyDir(string szFrom, string szTo)
		{
			Directory.CreateDirectory(szTo);
			foreach(string szFile in Directory.GetFiles(szFrom))
				File.Copy(szFile, Path.Combine(szTo, Path.GetFileName(szFile)), true);
			foreach(string szDir in Directory.GetDirectories(szFrom))
				CopyDir(szDir, Path.Combine(szTo, Path.GetFileName(szDir)));
		}

		public static bool WaitFor(Func<bool> fnDone, int iSeconds = 30)
		{
			Stopwatch watch = Stopwatch.StartNew();
			while(!fnDone())
			{
				if(watch.Elapsed.TotalSeconds > iSeconds)
					return false;
				Thread.Sleep(50);
			}
			return true;
		}

		// Runs the form as Program.Main does, on a UI thread of its own, iDelay ms after its constructor.
		public static T RunForm<T>(Func<T> fnNew, int iDelay = 0) where T : Form
		{
			T frm = null;
			Thread thread = new Thread(() => { frm = fnNew(); Thread.Sleep(iDelay); Application.Run(frm); });
			thread.SetApartmentState(ApartmentState.STA);
			thread.IsBackground = true;
			thread.Start();
			WaitFor(() => frm != null && frm.IsHandleCreated);
			return frm;
		}

		// Sends a packet as the LB frames it: [body length][message id][server id][btBody].
		public static void WritePacket(NetworkStream stream, byte btMsgID, byte[] btBody)
		{
			byte[] btPacket = new byte[6 + btBody.Length];
			Buffer.BlockCopy(BitConverter.GetBytes(2 + btBody.Length), 0, btPacket, 0, 4);
			btPacket[4] = btMsgID;
			Buffer.BlockCopy(btBody, 0, btPacket, 6, btBody.Length);
			stream.Write(btPacket, 0, btPacket.Length);
		}

		public static object CallPrivate(object obj, string szMethod, params object[] args)
		{
			return obj.GetType().GetMethod(szMethod, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(obj, args);
		}

		public static T GetPrivate<T>(object obj, string szField)
		{
			return (T)obj.GetType().GetField(szField, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(obj);
		}
	}

	// The LB stand-in, copied with its users and patch root to a folder of its own and started on a
	// free loopback port, which becomes Public Main.
	class LBRun : IDisposable
	{
		public string szHomeDir = Path.Combine(Path.GetTempPath(), "lb" + Guid.NewGuid().ToString("N").Substring(0, 8));
		public int iPort = TestHelper.FreePort();
		private Process process;

		public LBRun()
		{
			TestHelper.CopyDir(Path.Combine(TestHelper.szTestDir, "LBPatch"), Path.Combine(szHomeDir, "LBPatch"));
			foreach(string szFile in new string[] { "LBServer.exe", "users.txt" })
				File.Copy(Path.Combine(TestHelper.szTestDir, szFile), Path.Combine(szHomeDir, szFile));
			ProcessStartInfo info = new ProcessStartInfo("mono", "LBServer.exe " + iPort);
			info.WorkingDirectory = szHomeDir;
			info.UseShellExecute = false;
			info.RedirectStandardOutput = true;
			process = Process.Start(info);
			process.StandardOutput.ReadLine();
			TestHelper.SetSettings("SelectedConnection", "1", "UseProxy", "0", "MainPublicPort", iPort.ToString(),
				"MainBackupPort", TestHelper.FreePort().ToString());
		}

		public void Dispose()
		{
			if(!process.HasExited)
				process.Kill();
			process.WaitForExit();
			Directory.Delete(szHomeDir, true);
		}
	}
}
