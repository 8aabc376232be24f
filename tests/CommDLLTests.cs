using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Xunit;

namespace OLTLauncher.Tests
{
	// Packets through clsServiceDll and the CommDLL stand-in, with a listener here as the server.
	public class CommDLLTests
	{
		private static void Write(NetworkStream stream, byte btMsgID, byte[] btBody)
		{
			byte[] btPacket = new byte[6 + btBody.Length];
			Buffer.BlockCopy(BitConverter.GetBytes(2 + btBody.Length), 0, btPacket, 0, 4);
			btPacket[4] = btMsgID;
			Buffer.BlockCopy(btBody, 0, btPacket, 6, btBody.Length);
			stream.Write(btPacket, 0, btPacket.Length);
		}

		[Fact]
		public void PatchFileIsWrittenFromProgressPacketsAndADropEndsTheWait()
		{
			string szRunDir = TestHelper.NewRunDir();
			TcpListener server = new TcpListener(IPAddress.Loopback, 0);
			server.Start();
			IAsyncResult accept = server.BeginAcceptTcpClient(null, null);
			Assert.True(clsServiceDll.ConnectToServer("127.0.0.1", ((IPEndPoint)server.LocalEndpoint).Port, "", 0));
			byte[] btReceived = null;
			using(TcpClient client = server.EndAcceptTcpClient(accept))
			{
				NetworkStream stream = client.GetStream();
				byte[] packet = clsMessageComposer.msgPatchFile(szRunDir, "", "new.bin");
				clsServiceDll.SendPacketToServer(packet, (uint)packet.Length);
				btReceived = new byte[packet.Length];
				Assert.Equal(packet.Length, stream.Read(btReceived, 0, btReceived.Length));
				Assert.Equal(packet, btReceived);

				Write(stream, (byte)clsMessageComposer.MsgID.Packet_Progress, new byte[] { 3, 0, 0, 0, (byte)'a', (byte)'b', (byte)'c' });
				Write(stream, (byte)clsMessageComposer.MsgID.PatchFileNotify, new byte[0]);
				Assert.Equal((byte)MESSAGE.DATA_INCOMING, clsMessageComposer.WaitForExpectedIncomingData((int)MESSAGE.INCOMING_DATA, ref btReceived));
				Assert.Equal(3u, BitConverter.ToUInt32(btReceived, 6));
				Assert.Equal((byte)MESSAGE.INCOMING_DATA, clsMessageComposer.WaitForExpectedIncomingData((int)MESSAGE.INCOMING_DATA, ref btReceived));
				Assert.Equal("abc", File.ReadAllText(Path.Combine(szRunDir, "new.bin")));
			}
			server.Stop();
			Assert.Equal((byte)MESSAGE.DISCONNECT_PREPARE, clsMessageComposer.WaitForExpectedIncomingData((int)MESSAGE.LOGIN_RESPONSE, ref btReceived));

			// With no connection, a packet sent is answered by DisconnectedFrmLB too.
			byte[] login = clsMessageComposer.msgLoginToLB("ALICE", "alice123", "WWxy", 1);
			Assert.False(clsServiceDll.SendPacketToServer(login, (uint)login.Length));
			Assert.Equal((byte)MESSAGE.DISCONNECT_PREPARE, clsMessageComposer.WaitForExpectedIncomingData((int)MESSAGE.LOGIN_RESPONSE, ref btReceived));
		}
	}
}
