/*
 * Drives the native library through clsServiceDll against a TcpListener that the test holds as the
 * server. The first test checks several things: a sent packet arrives byte for byte;
 * Packet_Progress data is written to the file named in the patch request;
 * WaitForExpectedIncomingData reports progress, completion and a dropped connection in turn; and
 * sending with no connection fails. The second test checks the length fields and layout of two
 * composed packets.
 */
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
		[Fact]
		public void PatchFileIsWrittenFromProgressPacketsAndADropEndsTheWait()
		{
			string szRunDir = TestHelper.NewRunDir();
			// Port 0 lets the system pick a free port, which is read back from LocalEndpoint.
			TcpListener server = new TcpListener(IPAddress.Loopback, 0);
			server.Start();
			// The accept is begun before the connect, so that EndAcceptTcpClient below returns
			// this very connection.
			IAsyncResult accept = server.BeginAcceptTcpClient(null, null);
			Assert.True(clsServiceDll.ConnectToServer("127.0.0.1", ((IPEndPoint)server.LocalEndpoint).Port, "", 0));
			byte[] btReceived = null;
			using(TcpClient client = server.EndAcceptTcpClient(accept))
			{
				NetworkStream stream = client.GetStream();
				byte[] packet = clsMessageComposer.msgPatchFile(szRunDir, "", "new.bin");
				clsServiceDll.SendPacketToServer(packet, (uint)packet.Length);
				btReceived = new byte[packet.Length];
				// The packet is small, so one Read is expected to return all of it.
				Assert.Equal(packet.Length, stream.Read(btReceived, 0, btReceived.Length));
				Assert.Equal(packet, btReceived);

				// The body is a 4-byte little-endian count of 3, followed by the three bytes 'a',
				// 'b' and 'c'.
				TestHelper.WritePacket(stream, (byte)clsMessageComposer.MsgID.Packet_Progress, new byte[] { 3, 0, 0, 0, (byte)'a', (byte)'b', (byte)'c' });
				// A packet that no one waits for is passed over while the patch file notify is awaited.
				TestHelper.WritePacket(stream, (byte)clsMessageComposer.MsgID.LoginToLoadBalancing, new byte[] { (byte)'1', 0 });
				TestHelper.WritePacket(stream, (byte)clsMessageComposer.MsgID.PatchFileNotify, new byte[0]);
				// The progress packet yields DATA_INCOMING. The ref buffer then holds that packet,
				// with its count at offset 6, just past the 6-byte header.
				Assert.Equal((byte)MESSAGE.DATA_INCOMING, clsMessageComposer.WaitForExpectedIncomingData((int)MESSAGE.INCOMING_DATA, ref btReceived));
				Assert.Equal(3u, BitConverter.ToUInt32(btReceived, 6));
				// The notify yields INCOMING_DATA, and by then the progress bytes are already in
				// new.bin.
				Assert.Equal((byte)MESSAGE.INCOMING_DATA, clsMessageComposer.WaitForExpectedIncomingData((int)MESSAGE.INCOMING_DATA, ref btReceived));
				Assert.Equal("abc", File.ReadAllText(Path.Combine(szRunDir, "new.bin")));
			}
			server.Stop();
			// Once the server side has closed, even a wait for LOGIN_RESPONSE ends with
			// DISCONNECT_PREPARE instead of waiting on.
			Assert.Equal((byte)MESSAGE.DISCONNECT_PREPARE, clsMessageComposer.WaitForExpectedIncomingData((int)MESSAGE.LOGIN_RESPONSE, ref btReceived));

			// With no connection, a packet sent is answered by DisconnectedFrmLB too.
			byte[] login = clsMessageComposer.msgLoginToLB("ALICE", "alice123", "WWxy", 1);
			Assert.False(clsServiceDll.SendPacketToServer(login, (uint)login.Length));
			Assert.Equal((byte)MESSAGE.DISCONNECT_PREPARE, clsMessageComposer.WaitForExpectedIncomingData((int)MESSAGE.LOGIN_RESPONSE, ref btReceived));
		}

		[Fact]
		public void NewLoginAndKeylessAutoUpdatePacketsCountTheirBody()
		{
			// [length][id][server]["tok" length]["tok"]["device" length]["device"]
			byte[] packet = clsMessageComposer.msgLoginToLBNew("tok", "device");
			// The length field counts what follows it: 2 header bytes, two 4-byte length prefixes
			// and 3 plus 6 string bytes, which gives 19. The whole packet is 23 bytes.
			Assert.Equal(2 + 4 + 3 + 4 + 6, BitConverter.ToInt32(packet, 0));
			Assert.Equal(4 + 2 + 4 + 3 + 4 + 6, packet.Length);
			Assert.Equal("device", System.Text.Encoding.ASCII.GetString(packet, packet.Length - 6, 6));

			// [length][id][server][flag][update id], with no keys
			packet = clsMessageComposer.msgSetUnsetAutoUpdate('1', (short)clsMessageComposer.AutoUpdateID.BestOrderBook, new string[0]);
			// The body is the flag and the 2-byte update id, so 3 bytes plus the 2 header bytes
			// give 5. An empty key array adds nothing.
			Assert.Equal(3 + 2, BitConverter.ToInt32(packet, 0));
			// The flag '1' sits at offset 6, and the update id's two bytes sit at offsets 7 and 8.
			Assert.Equal(new byte[] { (byte)'1', 0, 2 }, new byte[] { packet[6], packet[7], packet[8] });
			Assert.Equal(4 + 3 + 2, packet.Length);
		}
	}
}
