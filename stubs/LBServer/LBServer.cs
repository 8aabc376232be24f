/*
 * Stand-in for the load-balancer server (the "LB") that the launchers log in to and fetch their
 * updates from; the real server can't be had here. It listens on 127.0.0.1 at the MainPublicPort
 * of OLTLauncher.exe.config beside it, or at the port given as the first argument, and serves one
 * client after another. Packets are framed as clsMessageComposer frames them:
 * [4-byte little-endian body length][message id][server id][body].
 *  - LoginToLoadBalancing (1): looks the user up in users.txt (user ID|password|DB location|number)
 *    and answers with message 1: '1' at offset 6, a zero byte (accepted) or 'B' at 7, the DB
 *    location in 16 bytes at 19 and the number, big-endian, at 35.
 *  - PatchFile (13): sends the file named at offset 134 from the folder named at offset 70 under
 *    LBPatch in Packet_Progress (249) chunks (a little-endian count at offset 6, then the bytes),
 *    then a PatchFileNotify (251).
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Xml.Linq;

namespace LBServer
{
	static class Program
	{
		const byte LOGIN_TO_LB = 1;
		const byte PATCH_FILE = 13;
		const byte PACKET_PROGRESS = 249;
		const byte PATCH_FILE_NOTIFY = 251;
		const int CHUNK_SIZE = 4096;

		static string szHomeDir = AppDomain.CurrentDomain.BaseDirectory;

		static int Main(string[] args)
		{
			int iPort = args.Length > 0 ? int.Parse(args[0]) : ReadConfigPort();
			TcpListener listener = new TcpListener(IPAddress.Loopback, iPort);
			listener.Start();
			Console.WriteLine("LB listening on 127.0.0.1:" + iPort);
			while(true)
			{
				using(TcpClient client = listener.AcceptTcpClient())
				{
					Console.WriteLine("client connected");
					try
					{
						Serve(client.GetStream());
					}
					catch(IOException)
					{
					}
					Console.WriteLine("client gone");
				}
			}
		}

		static int ReadConfigPort()
		{
			XDocument config = XDocument.Load(Path.Combine(szHomeDir, "OLTLauncher.exe.config"));
			foreach(XElement add in config.Root.Element("appSettings").Elements("add"))
			{
				if((string)add.Attribute("key") == "MainPublicPort")
					return int.Parse((string)add.Attribute("value"));
			}
			throw new InvalidOperationException("MainPublicPort is not in OLTLauncher.exe.config");
		}

		static void Serve(Stream stream)
		{
			byte[] btHead = new byte[4];
			while(ReadAll(stream, btHead))
			{
				byte[] btPacket = new byte[4 + BitConverter.ToInt32(btHead, 0)];
				Buffer.BlockCopy(btHead, 0, btPacket, 0, 4);
				if(!ReadAll(stream, btPacket, 4))
					return;
				if(btPacket[4] == LOGIN_TO_LB && btPacket.Length >= 46)
					AnswerLogin(stream, GetString(btPacket, 6, 20), GetString(btPacket, 26, 20));
				else if(btPacket[4] == PATCH_FILE && btPacket.Length >= 198)
					SendPatchFile(stream, GetString(btPacket, 70, 64), GetString(btPacket, 134, 64));
			}
		}

		// The answer's body starts at packet offset 6: '1' at 6, the reason at 7, the DB location at
		// 19 and the number at 35.
		static void AnswerLogin(Stream stream, string szUserID, string szPassword)
		{
			byte[] btBody = new byte[33];
			btBody[0] = (byte)'1';
			btBody[1] = (byte)'B';
			foreach(string szLine in File.ReadAllLines(Path.Combine(szHomeDir, "users.txt")))
			{
				string[] szUser = szLine.Split('|');
				if(szUser.Length < 4 || szUser[0] != szUserID || szUser[1] != szPassword)
					continue;
				btBody[1] = 0;
				byte[] btDBLocation = Encoding.ASCII.GetBytes(szUser[2]);
				Buffer.BlockCopy(btDBLocation, 0, btBody, 13, Math.Min(16, btDBLocation.Length));
				byte[] btNumber = BitConverter.GetBytes(int.Parse(szUser[3]));
				Array.Reverse(btNumber);
				Buffer.BlockCopy(btNumber, 0, btBody, 29, 4);
				break;
			}
			Console.WriteLine("login " + szUserID + (btBody[1] == 0 ? " accepted" : " refused"));
			SendPacket(stream, LOGIN_TO_LB, btBody);
		}

		static void SendPatchFile(Stream stream, string szFolder, string szName)
		{
			string szRoot = Path.GetFullPath(Path.Combine(szHomeDir, "LBPatch")) + Path.DirectorySeparatorChar;
			string szPath = Path.GetFullPath(Path.Combine(szRoot, szFolder, szName));
			byte[] btFile = szPath.StartsWith(szRoot) && File.Exists(szPath) ? File.ReadAllBytes(szPath) : new byte[0];
			Console.WriteLine("patch file " + szFolder + "/" + szName + ": " + btFile.Length + " bytes");
			for(int iOffset = 0; iOffset < btFile.Length; iOffset += CHUNK_SIZE)
			{
				int iCount = Math.Min(CHUNK_SIZE, btFile.Length - iOffset);
				byte[] btBody = new byte[4 + iCount];
				Buffer.BlockCopy(BitConverter.GetBytes(iCount), 0, btBody, 0, 4);
				Buffer.BlockCopy(btFile, iOffset, btBody, 4, iCount);
				SendPacket(stream, PACKET_PROGRESS, btBody);
			}
			SendPacket(stream, PATCH_FILE_NOTIFY, new byte[0]);
		}

		// Sends [body length][message id][server id '0'][btBody].
		static void SendPacket(Stream stream, byte btMsgID, byte[] btBody)
		{
			byte[] btPacket = new byte[6 + btBody.Length];
			Buffer.BlockCopy(BitConverter.GetBytes(2 + btBody.Length), 0, btPacket, 0, 4);
			btPacket[4] = btMsgID;
			btPacket[5] = (byte)'0';
			Buffer.BlockCopy(btBody, 0, btPacket, 6, btBody.Length);
			stream.Write(btPacket, 0, btPacket.Length);
		}

		static string GetString(byte[] btPacket, int iOffset, int iLen)
		{
			return Encoding.ASCII.GetString(btPacket, iOffset, iLen).Replace("\0", "");
		}

		static bool ReadAll(Stream stream, byte[] btBuffer, int iOffset = 0)
		{
			while(iOffset < btBuffer.Length)
			{
				int iRead = stream.Read(btBuffer, iOffset, btBuffer.Length - iOffset);
				if(iRead <= 0)
					return false;
				iOffset += iRead;
			}
			return true;
		}
	}
}
