using System;
using System.Runtime.InteropServices;

namespace OLTLauncher
{
	// The native communication library; packets both ways are
	// [4-byte little-endian body length][message id][server id][body].
	public class clsServiceDll
	{
		// Connects over TCP, through the HTTP proxy when szProxyAddress is not empty.
		[DllImport("Bin\\CommDLL.dll")]
		public static extern bool ConnectToServer(string szIPAddress, int iPort, string szProxyAddress, int iProxyPort);

		[DllImport("Bin\\CommDLL.dll")]
		public static extern bool SendPacketToServer(byte[] btPacket, uint uPacketLen);

		// Writes the body length of the oldest packet received; false when none waits.
		[DllImport("Bin\\CommDLL.dll")]
		public static extern bool GetPacketLenFromServer(IntPtr pntPacketLen);

		// Copies the oldest packet whole, header included, and removes it.
		[DllImport("Bin\\CommDLL.dll")]
		public static extern bool GetPacketDataFromServer(IntPtr pntPacketData);

		[DllImport("Bin\\CommDLL.dll")]
		public static extern void StartServices();

		[DllImport("Bin\\CommDLL.dll")]
		public static extern void StopServices();

		[DllImport("kernel32.dll")]
		public static extern IntPtr GetModuleHandle(string szModuleName);

		[DllImport("kernel32.dll")]
		public static extern bool FreeLibrary(IntPtr hModule);
	}
}
