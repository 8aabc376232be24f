/*
 * Builds the byte packets the client sends to its servers and reads typed values back out of
 * packets it receives. Every builder writes a four-byte length in host byte order, then a
 * message-ID byte and a server-ID byte, then a body. In the body, multi-byte numbers are reversed
 * into big-endian order on a little-endian host, and most strings are zero-padded fixed-width
 * ASCII. The Get* readers undo that reversal while advancing a caller-held offset. getPacketData
 * pulls one incoming packet through clsServiceDll into unmanaged memory and copies it out.
 * WaitForExpectedIncomingData polls it until the wanted ID, a progress packet, a disconnect or a
 * timeout; a separate helper expands a gzip file to disk.
 */
using System;
using System.Text;
using System.IO;
using System.IO.Compression;
using System.Runtime.InteropServices;
namespace OLTLauncher
{
    /// <summary>
    /// All methods are static and keep nothing between calls, so they can be used in any order.
    /// Each builder returns a new array whose first four bytes hold the count of bytes that follow
    /// them, so a packet's total size is always that count plus four.
    /// </summary>
    class clsMessageComposer
    {
        /// <summary>
        /// Values for the message-ID byte that follows the four-byte length in every packet. The
        /// builders write LoginToLoadBalancing, LoginToLoadBalancing_New, LoginToServer,
        /// SetOrUnsetAutoUpdate, View, RunningTrade, TestRequest and PatchFile.
        /// WaitForExpectedIncomingData compares incoming IDs with HeartBeat, Packet_Progress,
        /// PatchFileNotify and both disconnect values, and returns RequestTimeOut itself. Every
        /// value is cast to byte, so new values must stay between 0 and 255.
        /// </summary>
        public enum MsgID
        {
            LoginToLoadBalancing = 1,
            /// <summary>
            /// Written by msgLoginToLBNew, whose body carries length-prefixed variable strings
            /// instead of the fixed 20-byte fields that msgLoginToLB uses.
            /// </summary>
            LoginToLoadBalancing_New = 225,
            LoginToServer = 2,
            Logout = 3,
            /// <summary>
            /// WaitForExpectedIncomingData discards incoming heartbeats and resets its poll
            /// counter, so a steady stream of heartbeats keeps a wait from timing out.
            /// </summary>
            HeartBeat = 4,
            TestRequest = 5,
            View = 6,
            SetOrUnsetAutoUpdate = 7,
            AutoUpdate = 8,
            Order = 9,
            Message = 10,
            RunningTrade = 11,
            Master = 12,
            PatchFile = 13,
            ForgotPassword = 52,
            Packet_Notify = 248,
            /// <summary>
            /// WaitForExpectedIncomingData hands this packet back to the caller as soon as it
            /// arrives, whatever ID was being awaited, so callers must be ready to see it and wait
            /// again.
            /// </summary>
            Packet_Progress = 249,
            /// <summary>
            /// WaitForExpectedIncomingData returns this, with a null buffer, when it has polled
            /// 5000 times without a result.
            /// </summary>
            RequestTimeOut = 250,
            /// <summary>
            /// Waiting for this ID turns off the 5000-poll limit in WaitForExpectedIncomingData.
            /// That wait then lasts until the packet, a progress packet or a disconnect arrives.
            /// </summary>
            PatchFileNotify = 251,
            IO_Idle = 252,
            /// <summary>
            /// WaitForExpectedIncomingData ends a wait with this and a null buffer, unless the
            /// caller is waiting for LoginToServer; in that case the packet is dropped and polling
            /// goes on.
            /// </summary>
            DisconnectedFrmLB = 253,
            /// <summary>
            /// WaitForExpectedIncomingData ends a wait for any other ID with this value and a null
            /// buffer.
            /// </summary>
            DisconnectedFrmMainSvr = 254
        }

        /// <summary>
        /// Values for the one-byte message-code field of a View packet. Every msgView builder here
        /// writes NoMessageCode (0) into that field.
        /// </summary>
        public enum MsgCode
        {
            NoMessageCode = 0,
            ProductNotFound = 1,
            ViewIDNotFound = 2,
            ViewError = 3
        }

        /// <summary>
        /// Connection choice sent as the last body byte of msgLoginToLB. That builder maps inputs 1
        /// to 4 onto these same values and sends MainPublic for any other input.
        /// </summary>
        public enum ClientConStatus
        {
            MainPublic = 1,
            MainPrivate = 2,
            BackUpPublic = 3,
            BackUpPrivate = 4
        }

        /// <summary>
        /// View IDs, sent big-endian in the first two body bytes of a View packet. Each msgView
        /// overload switches on this value to pick its parameter layout, so a caller must use an
        /// overload whose switch lists the ID. The switches cast these values to short, which every
        /// value here fits.
        /// </summary>
        public enum ViewIDReq
        {
            ProductData = 1,
            OrderBook = 2,
            BrokerData = 3,
            BrokerSummary = 4,
            ProductSummary = 5,
            ProductBroker = 6,
            TradeBook = 7,
            ProductTickTrade = 8,
            ProductHistoryTrade = 9,
            ProductHistory = 10,
            ProductOrderBuy = 11,
            ProductOrderSell = 12,
            ProductChart = 13,
            TopGainerChangeProduct = 14,
            TopLoserChangeProduct = 15,
            TopGainerChgPrcntProduct = 16,
            TopLoserChgPrcntProduct = 17,
            TopFreqProduct = 18,
            TopVolProduct = 19,
            TopValProduct = 20,
            BrokerTickTrade = 21,
            BrokerTickBuy = 22,
            BrokerTickSell = 23,
            BrokerHistory = 24,
            TopFreqBroker = 25,
            TopVolBroker = 26,
            TopValBroker = 27,
            ListOfBrokerTransaction = 28,
            IndicesData = 29,
            IndicesTick = 30,
            IndicesHistory = 31,
            IndicesChart = 32,
            AmericaIndexes = 33,
            AmericaIndustry = 34,
            AsiaPacificIndexes = 35,
            Commodity = 36,
            Currency = 37,
            EuropeIndexes = 38,
            Reit = 39,
            USTreasury = 40,
            CorporateAction = 41,
            ProductDataComplete = 42,
            AnnouncementList = 201,
            AnnouncementDetail = 202,
            IDXNewsList = 203,
            IDXNewsDetail = 204,
            NewsList = 205,
            NewsSearch = 206,
            NewsDetail = 207,
            SA_AnnouncementInput = 208,
            NA_NewsInput = 209,
            ChangePassword = 301,
            SA_ListUserID = 302,
            SA_SearchUserID = 303,
            SA_SearchAccount = 304,
            SA_AddUserID = 305,
            SA_AddAccount = 306,
            SA_ModifyUserID = 307,
            SA_ResetPassword = 308,
            SA_DeleteAccount = 309,
            SA_DeleteUserID = 310,
            ChangePin = 311,
            SA_ResetPin = 312,
            SA_AuditLogView = 313,
            SA_AuditLogDelete = 314,
            NA_CorporateActionAdd = 315,
            NA_CorporateActionDelete = 316,
            NA_FinancialInput = 317
        }

        /// <summary>
        /// Subscription types for msgSetUnsetAutoUpdate, grouped there by per-key width: 24 bytes
        /// for the product cases, 4 for broker data and the three broker ticks, and 12 for indices
        /// data and tick. Product chart uses 21, indices chart 13 and news 0. BestOrderBook and
        /// ProductTick get no key block at all. The numbering is not contiguous, and
        /// ProductTickTrade (51) sits out of order in the list.
        /// </summary>
        public enum AutoUpdateID
        {
            Productdata = 1,
            BestOrderBook = 2,
            OrderBook = 3,
            TradeBook = 4,
            ProductBroker = 5,
            BrokerData = 6,
            IndicesData = 7,
            ProductTick = 8,
            BrokerTransactionTick = 52,
            BrokerBuyerTick = 53,
            BrokerSellerTick = 54,
            IndicesTick = 55,
            ProductTickTrade = 51,
            News = 56,
            ChartProduct = 101,
            ChartIndices = 102
        }

        /// <summary>
        /// Each value is a distinct single bit (0x10, 0x08, 0x80, 0x40, 0x20), so any combination
        /// can be OR-ed into one byte and tested separately.
        /// </summary>
        public enum MsgFlag
        {
            Encrypted = 16,
            Compressed = 8,
            PacketStart = 128,
            PacketContinues = 64,
            PacketEnd = 32
        }

        /// <summary>
        /// Returns the byte at iOffset and leaves iOffset one past it. The offset is advanced
        /// before the index is read, so reading past the end throws IndexOutOfRangeException with
        /// the offset already moved.
        /// </summary>
        static public byte GetByte(byte[] byteData, ref int iOffset)
        {
            iOffset += 1;
            return byteData[iOffset - 1];
        }

        /// <summary>
        /// Copies two bytes at iOffset into a scratch array and reverses them, so a big-endian wire
        /// field becomes the host's little-endian order before conversion; iOffset then moves by 2.
        /// For bytes 0x01 0x02 this returns 258. If fewer than two bytes remain, BlockCopy throws
        /// before the offset changes.
        /// </summary>
        static public Int16 GetInt16(byte[] byteData, ref int iOffset)
        {
            byte[] byteTemp = new byte[2];
            Buffer.BlockCopy(byteData, iOffset, byteTemp, 0, byteTemp.Length);
            Array.Reverse(byteTemp);
            iOffset += byteTemp.Length;
            return BitConverter.ToInt16(byteTemp, 0);
        }

        /// <summary>
        /// Same steps as GetInt16 but unsigned, so bytes 0xFF 0xFE give 65534 where GetInt16 would
        /// give -2.
        /// </summary>
        static public UInt16 GetUInt16(byte[] byteData, ref int iOffset)
        {
            byte[] byteTemp = new byte[2];
            Buffer.BlockCopy(byteData, iOffset, byteTemp, 0, byteTemp.Length);
            Array.Reverse(byteTemp);
            iOffset += byteTemp.Length;
            return BitConverter.ToUInt16(byteTemp, 0);
        }

        /// <summary>
        /// Reads four big-endian bytes and advances by 4; bytes 00 00 01 00 give 256.
        /// </summary>
        static public Int32 GetInt32(byte[] byteData, ref int iOffset)
        {
            byte[] byteTemp = new byte[4];
            Buffer.BlockCopy(byteData, iOffset, byteTemp, 0, byteTemp.Length);
            Array.Reverse(byteTemp);
            iOffset += byteTemp.Length;
            return BitConverter.ToInt32(byteTemp, 0);
        }

        /// <summary>
        /// Unsigned counterpart of GetInt32, so bytes FF FF FF FF give 4294967295 instead of -1.
        /// </summary>
        static public UInt32 GetUInt32(byte[] byteData, ref int iOffset)
        {
            byte[] byteTemp = new byte[4];
            Buffer.BlockCopy(byteData, iOffset, byteTemp, 0, byteTemp.Length);
            Array.Reverse(byteTemp);
            iOffset += byteTemp.Length;
            return BitConverter.ToUInt32(byteTemp, 0);
        }

        /// <summary>
        /// Reads an eight-byte big-endian IEEE 754 double and advances by 8; the byte reversal
        /// happens before BitConverter interprets the bits, exactly as for the integer readers.
        /// </summary>
        static public double GetDouble(byte[] byteData, ref int iOffset)
        {
            byte[] byteTemp = new byte[8];
            Buffer.BlockCopy(byteData, iOffset, byteTemp, 0, byteTemp.Length);
            Array.Reverse(byteTemp);
            iOffset += byteTemp.Length;
            return BitConverter.ToDouble(byteTemp, 0);
        }

        /// <summary>
        /// Reads a four-byte big-endian IEEE 754 single and advances by 4.
        /// </summary>
        static public Single GetSingle(byte[] byteData, ref int iOffset)
        {
            byte[] byteTemp = new byte[4];
            Buffer.BlockCopy(byteData, iOffset, byteTemp, 0, byteTemp.Length);
            Array.Reverse(byteTemp);
            iOffset += byteTemp.Length;
            return BitConverter.ToSingle(byteTemp, 0);
        }

        /// <summary>
        /// Reads eight big-endian bytes as a signed 64-bit value and advances by 8.
        /// </summary>
        static public Int64 GetInt64(byte[] byteData, ref int iOffset)
        {
            byte[] byteTemp = new byte[8];
            Buffer.BlockCopy(byteData, iOffset, byteTemp, 0, byteTemp.Length);
            Array.Reverse(byteTemp);
            iOffset += byteTemp.Length;
            return BitConverter.ToInt64(byteTemp, 0);
        }

        /// <summary>
        /// Reads eight big-endian bytes as an unsigned 64-bit value and advances by 8.
        /// </summary>
        static public UInt64 GetUInt64(byte[] byteData, ref int iOffset)
        {
            byte[] byteTemp = new byte[8];
            Buffer.BlockCopy(byteData, iOffset, byteTemp, 0, byteTemp.Length);
            Array.Reverse(byteTemp);
            iOffset += byteTemp.Length;
            return BitConverter.ToUInt64(byteTemp, 0);
        }

        /// <summary>
        /// Decodes iLen bytes as ASCII from the old offset, by advancing first and then indexing
        /// back by iLen. Every NUL is then stripped, so a zero-padded fixed field such as a 20-byte
        /// code comes back as just its text. NULs in the middle of the field are removed too, not
        /// only trailing ones.
        /// </summary>
        static public string GetString(byte[] byteData, int iLen, ref int iOffset)
        {
            System.Text.ASCIIEncoding asciiEncoding = new System.Text.ASCIIEncoding();
            iOffset += iLen;
            return asciiEncoding.GetString(byteData, (iOffset) - iLen, iLen).Replace("\0", "");
        }

        /// <summary>
        /// Fetches one incoming packet in two steps: first its length into a four-byte unmanaged
        /// buffer, then its bytes into a second buffer sized from that length. Everything is copied
        /// into a managed array, and the unmanaged memory is freed before returning. A null result
        /// means the length call reported false, and WaitForExpectedIncomingData treats that as no
        /// packet yet.
        /// </summary>
        static public byte[] getPacketData()
        {
            int iTempLen = 0;
            // Marshal.SizeOf of an int is 4. That size is used both for the length buffer and as
            // the extra room added to the data buffer below.
            int iIDLen = Marshal.SizeOf(iTempLen);
            IntPtr pntPacketLen;
            pntPacketLen = Marshal.AllocCoTaskMem(iIDLen);     //Alloc COM Task Memory

            // Frees the length buffer on the failure path too, so neither return path leaks the
            // unmanaged block.
            if (clsServiceDll.GetPacketLenFromServer(pntPacketLen) == false)
            {
                Marshal.FreeCoTaskMem(pntPacketLen);
                return null;
            }
            // The length is read in host byte order straight from unmanaged memory, with no byte
            // reversal, unlike the big-endian body fields read by the Get* methods.
            iTempLen = Marshal.ReadInt32(pntPacketLen);
            byte[] temp = new byte[iIDLen];
            Marshal.Copy(pntPacketLen, temp, 0, iIDLen);

            Marshal.FreeCoTaskMem(pntPacketLen);

            IntPtr hptrPacketData;
            // The data buffer is the reported length plus four bytes, and the returned array has
            // the same size. WaitForExpectedIncomingData reads the message ID from index 4 of this
            // array.
            hptrPacketData = Marshal.AllocCoTaskMem((iTempLen + iIDLen));     //Alloc COM Task Memory
            byte[] btDataPack = new byte[iTempLen + iIDLen];

            clsServiceDll.GetPacketDataFromServer(hptrPacketData);

            // Copies the whole buffer into managed memory before freeing it. The returned array
            // belongs to the caller and does not depend on the unmanaged block.
            Marshal.Copy(hptrPacketData, btDataPack, 0, (iTempLen + iIDLen));
            Marshal.FreeCoTaskMem(hptrPacketData);

            return btDataPack;

        }

        /// <summary>
        /// Polls getPacketData until a packet with btParamMsgID arrives, and returns that ID with
        /// the packet in btRetVal. A Packet_Progress packet is returned as soon as it appears. The
        /// two disconnect IDs end the wait with a null buffer, except that a load-balancer
        /// disconnect is ignored while waiting for LoginToServer. Heartbeats and any other
        /// unrelated packets are discarded. After 5000 passes the method returns RequestTimeOut
        /// with a null buffer, unless the awaited ID is PatchFileNotify, which never times out.
        /// </summary>
        static public byte WaitForExpectedIncomingData(byte btParamMsgID, ref byte[] btRetVal)
        {
            byte[] btTemp = null;
            int iCounter = 0;
            byte btMsgIDX = 0;

            // btTemp is set back to null at the end of every pass, so this condition never ends
            // the loop. Only a return or the counter break at 5000 leaves it.
            while (btTemp == null)
            {
                btTemp = getPacketData();
                if (btTemp != null)
                {
                    // Index 4 holds the message ID, right after the four-byte lead-in that starts
                    // each array from getPacketData.
                    btMsgIDX = btTemp[4];
                    switch (btMsgIDX)
                    {
                        // A heartbeat resets the counter to 0, and the increment at the bottom of
                        // the pass then makes it 1. Each heartbeat therefore restarts the timeout
                        // window.
                        case (byte)MsgID.HeartBeat:
                            btTemp = null;
                            iCounter = 0;
                            break;
                        // Progress packets go straight back to the caller, even when something
                        // else is awaited. The caller sees Packet_Progress and decides whether to
                        // call again.
                        case (byte)MsgID.Packet_Progress:
                            btRetVal = btTemp;
                            return btMsgIDX;
                    }
                    // The ID is matched only after the switch. A progress packet therefore returns
                    // through its own case even if the caller was waiting for Packet_Progress, and
                    // the result is the same either way.
                    if (btMsgIDX == btParamMsgID)
                    {
                        btRetVal = btTemp;
                        return btMsgIDX;
                    }
                    else
                    {
                        // While waiting for LoginToServer, a load-balancer disconnect is not
                        // treated as fatal. It falls through, is discarded like any unrelated
                        // packet, and polling continues.
                        if ((btMsgIDX == (byte)MsgID.DisconnectedFrmLB) &&
                            (btParamMsgID != (byte)MsgID.LoginToServer))
                        {
                            btRetVal = null;
                            return (byte)MsgID.DisconnectedFrmLB;
                        }
                        else if (btMsgIDX == (byte)MsgID.DisconnectedFrmMainSvr)
                        {
                            btRetVal = null;
                            return (byte)MsgID.DisconnectedFrmMainSvr;
                        }
                    }

                }
                else
                {
                    // Sleeps only when no packet was available. A burst of unrelated packets is
                    // drained without pausing, and each of those packets still counts toward the
                    // 5000-pass limit.
                    System.Threading.Thread.Sleep(1);
                }

                //if PATCH FILE NOTIFY then no time out
                btTemp = null;
                // The counter grows on every pass, whether a packet was discarded or the poll
                // found nothing. With PatchFileNotify it never grows, so that wait has no upper
                // bound.
                if (btParamMsgID != (byte)MsgID.PatchFileNotify)
                {
                    iCounter++;
                    // 5000 passes, most of them idle passes with a Sleep(1), give a timeout of at
                    // least roughly five seconds. It can be longer where the system timer
                    // stretches each one-millisecond sleep.
                    if (iCounter == 5000)
                    {
                        break;
                    }
                }
            }

            // Reached only through the break above. The buffer is cleared so a timed-out caller
            // cannot mistake stale data for a reply.
            btRetVal = null;
            return (byte)MsgID.RequestTimeOut;
        }

        /// <summary>
        /// Expands the gzip file at szSrcPath into szDestPath, replacing any existing file there.
        /// Success is reported by returning true; every failure surfaces as an exception, and the
        /// method never returns false.
        /// </summary>
        static public bool DecompressedGZFile(String szSrcPath, String szDestPath)
        {
            FileStream sourceFile =
              new FileStream(szSrcPath, FileMode.Open, FileAccess.Read, FileShare.Read);

            // leaveOpen is true, so closing the GZipStream leaves sourceFile open. That is why the
            // finally block closes both streams itself.
            GZipStream decompressionStream =
              new GZipStream(sourceFile, CompressionMode.Decompress, true);

            // File.Delete raises no error when the file does not exist, so a first-time extract
            // works. FileMode.Create below would also truncate an existing file.
            File.Delete(szDestPath);

            FileStream decompressedFile =
              new FileStream(szDestPath, FileMode.Create);

            // Decompressed data is copied through a 4096-byte buffer, so memory use stays fixed
            // whatever the file size.
            byte[] rawBuffer = new byte[4096];

            int currentRead = 0;

            try
            {
                while (true)
                {
                    currentRead = decompressionStream.Read(rawBuffer, 0, rawBuffer.Length);
                    // Read returns 0 only at the end of the compressed stream. Smaller nonzero
                    // counts just mean a partial chunk, which is written with exactly that many
                    // bytes.
                    if (currentRead == 0) break;
                    decompressedFile.Write(rawBuffer, 0, currentRead);
                }
            }
            finally
            {
                // All three streams are closed even when a read or write throws, so the output
                // file is released.
                sourceFile.Close();
                decompressionStream.Close();
                decompressedFile.Close();
            }

            return true;
        }

        /// <summary>
        /// Ten identical two-element entries, each pairing 20 and 4. These are the same widths as
        /// the 20-byte string and 4-byte code used for product keys in msgSetUnsetAutoUpdate and
        /// several msgView layouts. It is an instance field, while every method here is static.
        /// </summary>
        private object[] keyschema = new object[] { 
            new object[]{ 20,4}, 
            new object[]{ 20,4}, 
            new object[]{ 20,4},
            new object[]{ 20,4},
            new object[]{ 20,4},
            new object[]{ 20,4},
            new object[]{ 20,4},
            new object[]{ 20,4},
            new object[]{ 20,4},
            new object[]{ 20,4} };

        /// <summary>
        /// Builds the fixed-size load-balancer login. After the four-byte length come the ID byte
        /// 1, server byte 48, user ID and password in 20-byte zero-padded fields, the
        /// config-version byte, four version bytes and the connection-status byte. The body is
        /// 1+1+20+20+1+4+1 = 48 bytes, so the packet is always 52 bytes.
        /// </summary>
        static public byte[] msgLoginToLB(String szUserID, String szPassword, String szClientVersion, byte btClientConnStatus)
        {
            System.Text.ASCIIEncoding asciiEncoding = new System.Text.ASCIIEncoding();

            int iBodyLen = 0;

            // Convert.ToByte on the enum gives its numeric value, 1 here.
            byte btMsgID = Convert.ToByte(MsgID.LoginToLoadBalancing);
            iBodyLen += Marshal.SizeOf(btMsgID);
            byte btSvrID = 48;            //Server ID = '0'
            iBodyLen += Marshal.SizeOf(btSvrID);

            //User ID len = 20
            byte[] bytLen = asciiEncoding.GetBytes(szUserID);
            // The 20-byte buffer starts zeroed, so a shorter user ID is padded with NULs. A user
            // ID of more than 20 ASCII bytes makes this BlockCopy throw ArgumentException before
            // any packet is built.
            byte[] bytTemp0 = new byte[20];
            Buffer.BlockCopy(bytLen, 0, bytTemp0, 0, bytLen.Length);
            iBodyLen += 20;

            //Password len = 20
            byte[] bytLen1 = asciiEncoding.GetBytes(szPassword);
            // Same 20-byte zero-padded rule as the user ID; a password longer than 20 bytes throws
            // here.
            byte[] bytTemp1 = new byte[20];
            Buffer.BlockCopy(bytLen1, 0, bytTemp1, 0, bytLen1.Length);
            iBodyLen += 20;

            // Marshal.SizeOf of a char is 1, because char marshals as a single ANSI byte by
            // default. The character '1' therefore takes one body byte and is written below as the
            // byte 49.
            char cBinaryConfigVersion = '1';
            iBodyLen += Marshal.SizeOf(cBinaryConfigVersion);

            byte[] byteClientVer = new byte[4];
            // GetBytes replaces the four-byte array, and only its first four bytes are copied at
            // the end. A longer version string is cut to four characters, and one shorter than
            // four characters makes the later BlockCopy throw.
            byteClientVer = asciiEncoding.GetBytes(szClientVersion);
            iBodyLen += 4;

            byte btConnStatus;
            // Inputs 1 to 4 map to the same ClientConStatus values, and anything else is sent as
            // MainPublic (1). A caller passing 0 or 9 therefore still gets a valid status byte.
            switch (btClientConnStatus)
            {
                case 1:
                    btConnStatus = Convert.ToByte(ClientConStatus.MainPublic);
                    break;
                case 2:
                    btConnStatus = Convert.ToByte(ClientConStatus.MainPrivate);
                    break;
                case 3:
                    btConnStatus = Convert.ToByte(ClientConStatus.BackUpPublic);
                    break;
                case 4:
                    btConnStatus = Convert.ToByte(ClientConStatus.BackUpPrivate);
                    break;
                default:
                    btConnStatus = Convert.ToByte(ClientConStatus.MainPublic);
                    break;
            }
            iBodyLen += Marshal.SizeOf(btConnStatus);

            // The array is the body length plus the four-byte length field, which is 52 bytes for
            // this message.
            byte[] msgPacket = new byte[iBodyLen + Marshal.SizeOf(iBodyLen)];
            int iOffset = 0;

            //Compose the message packet header
            byte[] byteLen = new byte[Marshal.SizeOf(iBodyLen)];

            // The length is written by BitConverter without reversal, so it goes out in host
            // order. On a little-endian host a 48-byte body gives 30 00 00 00, unlike the
            // big-endian numbers elsewhere in the protocol.
            byteLen = BitConverter.GetBytes(iBodyLen);
            Buffer.BlockCopy(byteLen, 0, msgPacket, iOffset, 4);
            iOffset += 4;

            //Message ID
            msgPacket[iOffset] = btMsgID;
            iOffset += Marshal.SizeOf(btMsgID);
            msgPacket[iOffset] = btSvrID;
            iOffset += Marshal.SizeOf(btSvrID);

            //Body of the packet
            Buffer.BlockCopy(bytTemp0, 0, msgPacket, iOffset, 20);
            iOffset += 20;

            Buffer.BlockCopy(bytTemp1, 0, msgPacket, iOffset, 20);
            iOffset += 20;

            // Written as one byte, matching the one byte counted for it in iBodyLen.
            msgPacket[iOffset] = Convert.ToByte(cBinaryConfigVersion);
            iOffset += Marshal.SizeOf(cBinaryConfigVersion);

            // Exactly four version bytes are copied, as explained where byteClientVer is filled.
            Buffer.BlockCopy(byteClientVer, 0, msgPacket, iOffset, 4);
            iOffset += 4;

            // The connection status is the last byte, so iOffset ends at 52, equal to the array
            // length.
            msgPacket[iOffset] = btConnStatus;
            iOffset += Marshal.SizeOf(btConnStatus);

            return msgPacket;
        }

        /// <summary>
        /// Builds the token-based load-balancer login. After the length, ID 225 and server byte 48,
        /// it writes a four-byte big-endian token length, the token bytes, a four-byte big-endian
        /// device-ID length and the device-ID bytes. The body is 10 bytes plus both string lengths.
        /// For a 10-character token and an 8-character device ID, the body is 1+1+4+10+4+8 = 28 and
        /// the packet is 32 bytes.
        /// </summary>
        static public byte[] msgLoginToLBNew(String sToken, String sDeviceId)
        {
            System.Text.ASCIIEncoding asciiEncoding = new System.Text.ASCIIEncoding();

            int iBodyLen = 0;

            byte btMsgID = Convert.ToByte(MsgID.LoginToLoadBalancing_New);
            byte btSvrID = 48;
            // The length comes from the character count. Sizing this way relies on ASCII encoding
            // producing one byte per character, so the count also equals the byte count written
            // below.
            int iTokenLength = sToken.Length;

            byte[] btTokenLength = new byte[4];
            btTokenLength = BitConverter.GetBytes(iTokenLength);
            // Reversed, so the token length goes out big-endian. The outer packet length is
            // written later without reversal.
            Array.Reverse(btTokenLength);

            byte[] bytTokenLength = asciiEncoding.GetBytes(sToken);
            // The scratch array is sized by characters and filled with the ASCII bytes, one per
            // character.
            byte[] bytTempToken = new byte[sToken.Length];
            Buffer.BlockCopy(bytTokenLength, 0, bytTempToken, 0, bytTokenLength.Length);

            int iDeviceIdLength = sDeviceId.Length;

            byte[] btDeviceIdLength = new byte[4];
            btDeviceIdLength = BitConverter.GetBytes(iDeviceIdLength);
            // The device-ID length is also big-endian, matching the token length field.
            Array.Reverse(btDeviceIdLength);

            byte[] bytDeviceIdLength = asciiEncoding.GetBytes(sDeviceId);
            byte[] bytTempDeviceId = new byte[sDeviceId.Length];
            Buffer.BlockCopy(bytDeviceIdLength, 0, bytTempDeviceId, 0, bytDeviceIdLength.Length);

            // Sums the body in wire order: ID, server byte, token length field, token, device
            // length field and device ID.
            iBodyLen += Marshal.SizeOf(btMsgID);
            iBodyLen += Marshal.SizeOf(btSvrID);
            iBodyLen += Marshal.SizeOf(iTokenLength);
            iBodyLen += iTokenLength;
            iBodyLen += Marshal.SizeOf(iDeviceIdLength);
            iBodyLen += iDeviceIdLength;

            byte[] msgPacket = new byte[iBodyLen + Marshal.SizeOf(iBodyLen)];
            int iOffset = 0;

            //Compose the message packet header
            byte[] byteLen = new byte[Marshal.SizeOf(iBodyLen)];
            // The outer length stays in host order, as in every builder here.
            byteLen = BitConverter.GetBytes(iBodyLen);
            Buffer.BlockCopy(byteLen, 0, msgPacket, iOffset, 4);
            iOffset += 4;

            //Message ID
            msgPacket[iOffset] = btMsgID;
            iOffset += Marshal.SizeOf(btMsgID);
            msgPacket[iOffset] = btSvrID;
            iOffset += Marshal.SizeOf(btSvrID);

            //Body of the packet
            Buffer.BlockCopy(btTokenLength, 0, msgPacket, iOffset, btTokenLength.Length);
            iOffset += btTokenLength.Length;

            // Copies exactly iTokenLength bytes, the same count already announced in the length
            // field before it.
            Buffer.BlockCopy(bytTempToken, 0, msgPacket, iOffset, iTokenLength);
            iOffset += iTokenLength;

            Buffer.BlockCopy(btDeviceIdLength, 0, msgPacket, iOffset, btDeviceIdLength.Length);
            iOffset += btDeviceIdLength.Length;

            // The device ID closes the packet, so iOffset ends equal to the array length.
            Buffer.BlockCopy(bytTempDeviceId, 0, msgPacket, iOffset, iDeviceIdLength);
            iOffset += iDeviceIdLength;

            return msgPacket;
        }

        /// <summary>
        /// Builds the main-server login. After the length, ID 2 and server byte 48, it writes the
        /// user ID and password as 20-byte fields, the local IP address as 16-byte text and the
        /// config-version byte '1'. The body is 1+1+20+20+16+1 = 59 bytes, so the packet is 63
        /// bytes.
        /// </summary>
        static public byte[] msgLoginToSvr(String szUserID, String szPassword)
        {
            System.Text.ASCIIEncoding asciiEncoding = new System.Text.ASCIIEncoding();

            int iBodyLen = 0;

            byte btMsgID = Convert.ToByte(MsgID.LoginToServer);
            iBodyLen += Marshal.SizeOf(btMsgID);
            byte btSvrID = 48;
            iBodyLen += Marshal.SizeOf(btSvrID);

            //User ID len = 20
            byte[] bytLen = asciiEncoding.GetBytes(szUserID);
            // Same zero-padded 20-byte rule as msgLoginToLB; an ID longer than 20 bytes throws
            // here.
            byte[] bytTemp0 = new byte[20];
            Buffer.BlockCopy(bytLen, 0, bytTemp0, 0, bytLen.Length);
            iBodyLen += 20;

            //Password len = 20
            byte[] bytLen1 = asciiEncoding.GetBytes(szPassword);
            // Same rule for the password.
            byte[] bytTemp1 = new byte[20];
            Buffer.BlockCopy(bytLen1, 0, bytTemp1, 0, bytLen1.Length);
            iBodyLen += 20;

            // The client address is the first entry of the local host's DNS lookup, turned into
            // text. Which address comes first depends on the machine's configuration.
            String hostName = System.Net.Dns.GetHostName();
            System.Net.IPHostEntry hostByName = System.Net.Dns.GetHostByName(hostName);
            System.Net.IPAddress[] address = hostByName.AddressList;
            String sClientIP = address[0].ToString();
            byte[] bytLen2 = asciiEncoding.GetBytes(sClientIP);
            // 16-byte field: dotted IPv4 text is at most 15 characters, so it fits with at least
            // one trailing NUL. Text longer than 16 bytes makes the BlockCopy throw.
            byte[] bytTemp2 = new byte[16];
            Buffer.BlockCopy(bytLen2, 0, bytTemp2, 0, bytLen2.Length);
            iBodyLen += 16;

            char cBinaryConfigVersion = '1';
            iBodyLen += Marshal.SizeOf(cBinaryConfigVersion);

            // 59 body bytes plus the four-byte length.
            byte[] msgPacket = new byte[iBodyLen + Marshal.SizeOf(iBodyLen)];
            int iOffset = 0;

            //Compose the message packet header
            byte[] byteLen = new byte[Marshal.SizeOf(iBodyLen)];

            byteLen = BitConverter.GetBytes(iBodyLen);
            // The length is copied using byteLen.Length, which is 4 for an int, so this equals the
            // literal 4 used in msgLoginToLB.
            Buffer.BlockCopy(byteLen, 0, msgPacket, iOffset, byteLen.Length);
            iOffset += byteLen.Length;

            //Message ID
            msgPacket[iOffset] = btMsgID;
            iOffset += Marshal.SizeOf(btMsgID);
            msgPacket[iOffset] = btSvrID;
            iOffset += Marshal.SizeOf(btSvrID);

            //Body of the packet
            Buffer.BlockCopy(bytTemp0, 0, msgPacket, iOffset, bytTemp0.Length);
            iOffset += bytTemp0.Length;

            Buffer.BlockCopy(bytTemp1, 0, msgPacket, iOffset, bytTemp1.Length);
            iOffset += bytTemp1.Length;

            // The IP field follows the password and comes before the version byte.
            Buffer.BlockCopy(bytTemp2, 0, msgPacket, iOffset, bytTemp2.Length);
            iOffset += bytTemp2.Length;

            // The version byte '1' (49) is last, so iOffset ends at 63.
            msgPacket[iOffset] = Convert.ToByte(cBinaryConfigVersion);
            iOffset += Marshal.SizeOf(cBinaryConfigVersion);

            return msgPacket;
        }

        /// <summary>
        /// Builds a subscribe or unsubscribe request. After the length come ID 7, server byte 32,
        /// the flag byte taken from cFlag and the big-endian two-byte update ID. A key block
        /// follows: a two-byte big-endian per-key width, a four-byte big-endian key count, then
        /// each key padded to that width. The update ID selects the width and the key format; some
        /// IDs send no key block at all.
        /// </summary>
        static public byte[] msgSetUnsetAutoUpdate(char cFlag, Int16 iAutoUpdateID, String[] szAutoUpdateKeys)
        {
            System.Text.ASCIIEncoding asciiEncoding = new System.Text.ASCIIEncoding();

            int iBodyLen = 0;

            byte btMsgID = Convert.ToByte(MsgID.SetOrUnsetAutoUpdate);
            iBodyLen += Marshal.SizeOf(btMsgID);

            // Requests after login use server byte 32, where the two login builders use 48.
            byte btSvrID = 32;
            iBodyLen += Marshal.SizeOf(btSvrID);

            // Convert.ToByte on a char gives its code and throws OverflowException for characters
            // above 255.
            byte btFlag = Convert.ToByte(cFlag);
            iBodyLen += Marshal.SizeOf(btFlag);

            byte[] btAutoUpdateID = new byte[2];
            btAutoUpdateID = BitConverter.GetBytes(iAutoUpdateID);
            // The update ID is an Int16, so GetBytes yields two bytes, reversed here to
            // big-endian.
            Array.Reverse(btAutoUpdateID);
            iBodyLen += btAutoUpdateID.Length;

            Int16 iKeySize = 0;
            int iKeysAmt = 0;
            int iTotalKeyLen = 0;
            byte[] btKeyLenPerKey = null;
            byte[] btKeyAmount = null;
            byte[] btKey = new byte[0];
            // iOffset tracks the position inside btKey only. The packet itself uses the separate
            // iOffsetMsg below.
            int iOffset = 0;

            switch (iAutoUpdateID)
            {
                case (short)AutoUpdateID.Productdata: //Product Data
                case (short)AutoUpdateID.OrderBook: //Product Order
                case (short)AutoUpdateID.TradeBook: //Product Order
                case (short)AutoUpdateID.ProductBroker: //Broker
                case (short)AutoUpdateID.ProductTickTrade: //Product tick trade
                    {
                        // Each product key is a 20-byte code followed by a 4-byte second part, 24
                        // bytes in all.
                        iKeySize = 24;
                        iTotalKeyLen = szAutoUpdateKeys.Length * iKeySize;
                        // Two bytes for the width, n×24 for the keys and four for the count. Two
                        // keys give 2+48+4 = 54 bytes.
                        btKey = new byte[2 + iTotalKeyLen + 4]; //2 for Key Length(per key) 4 for Keys amount//

                        // iKeySize is Int16, so this writes exactly two bytes, big-endian after
                        // the reversal.
                        btKeyLenPerKey = BitConverter.GetBytes(iKeySize);
                        Array.Reverse(btKeyLenPerKey);
                        Buffer.BlockCopy(btKeyLenPerKey, 0, btKey, iOffset, btKeyLenPerKey.Length);
                        iOffset += btKeyLenPerKey.Length;

                        iKeysAmt = szAutoUpdateKeys.Length;
                        // iKeysAmt is an int, so the count takes four big-endian bytes after the
                        // width.
                        btKeyAmount = BitConverter.GetBytes(iKeysAmt);
                        Array.Reverse(btKeyAmount);
                        Buffer.BlockCopy(btKeyAmount, 0, btKey, iOffset, btKeyAmount.Length);
                        iOffset += btKeyAmount.Length;

                        for (int i = 0; i < szAutoUpdateKeys.Length; i++)
                        {
                            //Copy to byte pointer
                            String[] szTemp = szAutoUpdateKeys[i].Split("|".ToCharArray());

                            // Each key must contain '|', and the text before it fills the 20-byte
                            // code field. Without a '|', szTemp[1] below throws
                            // IndexOutOfRangeException.
                            byte[] KeyStr = asciiEncoding.GetBytes(szTemp[0]);
                            Buffer.BlockCopy(KeyStr, 0, btKey, iOffset, KeyStr.Length);
                            // The offset advances by the fixed 20 whatever the text length, so
                            // shorter codes leave zeros. A longer code runs into the next field's
                            // bytes, or throws near the end of the block.
                            iOffset += 20; //Padding KeyStr to 20 char

                            byte[] KeyInt = asciiEncoding.GetBytes(szTemp[1]);
                            Buffer.BlockCopy(KeyInt, 0, btKey, iOffset, KeyInt.Length);
                            // The part after '|' fills four bytes. If it is shorter, the remaining
                            // bytes stay zero.
                            iOffset += 4;
                        }

                        // After the loop iOffset equals btKey.Length, which is 6 + n×24, so adding
                        // it counts the whole key block. Two keys give a body of 1+1+1+2+54 = 59
                        // bytes.
                        iBodyLen += iOffset;

                        break;

                    }
                case (short)AutoUpdateID.BrokerData: //Broker data
                case (short)AutoUpdateID.BrokerTransactionTick: //Broker transaction tick
                case (short)AutoUpdateID.BrokerBuyerTick: //Broker buyer tick
                case (short)AutoUpdateID.BrokerSellerTick: //Broker seller tick
                    {
                        // Broker keys are plain four-byte strings with no '|' part, so each key is
                        // copied whole.
                        iKeySize = 4;
                        iTotalKeyLen = szAutoUpdateKeys.Length * iKeySize;
                        // Two keys here give 2+8+4 = 14 bytes.
                        btKey = new byte[2 + iTotalKeyLen + 4]; //2 for Key Length(per key) 4 for Keys amount//

                        btKeyLenPerKey = BitConverter.GetBytes(iKeySize);
                        Array.Reverse(btKeyLenPerKey);
                        Buffer.BlockCopy(btKeyLenPerKey, 0, btKey, iOffset, btKeyLenPerKey.Length);
                        iOffset += btKeyLenPerKey.Length;

                        iKeysAmt = szAutoUpdateKeys.Length;
                        btKeyAmount = BitConverter.GetBytes(iKeysAmt);
                        Array.Reverse(btKeyAmount);
                        Buffer.BlockCopy(btKeyAmount, 0, btKey, iOffset, btKeyAmount.Length);
                        iOffset += btKeyAmount.Length;

                        for (int i = 0; i < szAutoUpdateKeys.Length; i++)
                        {
                            //Copy to byte pointer
                            byte[] KeyInt = asciiEncoding.GetBytes(szAutoUpdateKeys[i]);
                            Buffer.BlockCopy(KeyInt, 0, btKey, iOffset, KeyInt.Length);
                            // Advances a fixed 4 per key; shorter keys leave zero padding.
                            iOffset += 4;
                        }

                        iBodyLen += iOffset;

                        break;
                    }
                case (short)AutoUpdateID.IndicesData: //Indices Data
                case (short)AutoUpdateID.IndicesTick: //Indices tick
                    {
                        // Index keys are plain strings padded to 12 bytes.
                        iKeySize = 12;
                        iTotalKeyLen = szAutoUpdateKeys.Length * iKeySize;
                        btKey = new byte[2 + iTotalKeyLen + 4]; //2 for Key Length(per key) 4 for Keys amount//

                        btKeyLenPerKey = BitConverter.GetBytes(iKeySize);
                        Array.Reverse(btKeyLenPerKey);
                        Buffer.BlockCopy(btKeyLenPerKey, 0, btKey, iOffset, btKeyLenPerKey.Length);
                        iOffset += btKeyLenPerKey.Length;

                        iKeysAmt = szAutoUpdateKeys.Length;
                        btKeyAmount = BitConverter.GetBytes(iKeysAmt);
                        Array.Reverse(btKeyAmount);
                        Buffer.BlockCopy(btKeyAmount, 0, btKey, iOffset, btKeyAmount.Length);
                        iOffset += btKeyAmount.Length;

                        for (int i = 0; i < szAutoUpdateKeys.Length; i++)
                        {

                            //Copy to byte pointer
                            byte[] KeyStr = asciiEncoding.GetBytes(szAutoUpdateKeys[i]);
                            Buffer.BlockCopy(KeyStr, 0, btKey, iOffset, KeyStr.Length);
                            iOffset += 12; //Padding KeyStr with 12 char

                        }

                        // Again equals 6 + n×12, the whole key block.
                        iBodyLen += iOffset;

                        break;
                    }

                case (short)AutoUpdateID.ChartProduct: //Chart product
                    {
                        // Chart product keys are a 20-byte code plus one byte taken from the text
                        // after '|', 21 bytes in all.
                        iKeySize = 21;
                        iTotalKeyLen = szAutoUpdateKeys.Length * iKeySize;
                        btKey = new byte[2 + iTotalKeyLen + 4]; //2 for Key Length(per key) 4 for Keys amount//

                        btKeyLenPerKey = BitConverter.GetBytes(iKeySize);
                        Array.Reverse(btKeyLenPerKey);
                        Buffer.BlockCopy(btKeyLenPerKey, 0, btKey, iOffset, btKeyLenPerKey.Length);
                        iOffset += btKeyLenPerKey.Length;

                        iKeysAmt = szAutoUpdateKeys.Length;
                        btKeyAmount = BitConverter.GetBytes(iKeysAmt);
                        Array.Reverse(btKeyAmount);
                        Buffer.BlockCopy(btKeyAmount, 0, btKey, iOffset, btKeyAmount.Length);
                        iOffset += btKeyAmount.Length;

                        for (int i = 0; i < szAutoUpdateKeys.Length; i++)
                        {
                            //Copy to byte pointer
                            String[] szTemp = szAutoUpdateKeys[i].Split("|".ToCharArray());

                            byte[] KeyStr = asciiEncoding.GetBytes(szTemp[0]);
                            Buffer.BlockCopy(KeyStr, 0, btKey, iOffset, KeyStr.Length);
                            iOffset += 20; //Padding KeyStr to 20 char

                            // Only the first byte of the part after '|' has room; the offset moves
                            // by 1.
                            byte[] KeyChar = asciiEncoding.GetBytes(szTemp[1]);
                            Buffer.BlockCopy(KeyChar, 0, btKey, iOffset, KeyChar.Length);
                            iOffset += 1;
                        }

                        iBodyLen += iOffset;

                        break;
                    }

                case (short)AutoUpdateID.ChartIndices: //Chart indices
                    {
                        // Chart index keys are a 12-byte code plus one byte, 13 bytes in all, and
                        // also need a '|'.
                        iKeySize = 13;
                        iTotalKeyLen = szAutoUpdateKeys.Length * iKeySize;
                        btKey = new byte[2 + iTotalKeyLen + 4]; //2 for Key Length(per key) 4 for Keys amount//

                        btKeyLenPerKey = BitConverter.GetBytes(iKeySize);
                        Array.Reverse(btKeyLenPerKey);
                        Buffer.BlockCopy(btKeyLenPerKey, 0, btKey, iOffset, btKeyLenPerKey.Length);
                        iOffset += btKeyLenPerKey.Length;

                        iKeysAmt = szAutoUpdateKeys.Length;
                        btKeyAmount = BitConverter.GetBytes(iKeysAmt);
                        Array.Reverse(btKeyAmount);
                        Buffer.BlockCopy(btKeyAmount, 0, btKey, iOffset, btKeyAmount.Length);
                        iOffset += btKeyAmount.Length;

                        for (int i = 0; i < szAutoUpdateKeys.Length; i++)
                        {
                            //Copy to byte pointer
                            String[] szTemp = szAutoUpdateKeys[i].Split("|".ToCharArray());

                            byte[] KeyStr = asciiEncoding.GetBytes(szTemp[0]);
                            Buffer.BlockCopy(KeyStr, 0, btKey, iOffset, KeyStr.Length);
                            // The code part advances a fixed 12 bytes, so the single-byte part
                            // always sits at offset 12 within the key.
                            iOffset += 12; //Padding KeyStr to 12 char

                            byte[] KeyChar = asciiEncoding.GetBytes(szTemp[1]);
                            Buffer.BlockCopy(KeyChar, 0, btKey, iOffset, KeyChar.Length);
                            iOffset += 1;
                        }

                        iBodyLen += iOffset;

                        break;
                    }

                case (short)AutoUpdateID.News: // News
                    {
                        // With width 0 the block gets no per-key space, and the offset never moves
                        // inside the loop. Only the six-byte width-and-count header is counted
                        // into the body.
                        iKeySize = 0;
                        iTotalKeyLen = szAutoUpdateKeys.Length * iKeySize;
                        btKey = new byte[2 + iTotalKeyLen + 4]; //2 for Key Length(per key) 4 for Keys amount//

                        btKeyLenPerKey = BitConverter.GetBytes(iKeySize);
                        Array.Reverse(btKeyLenPerKey);
                        Buffer.BlockCopy(btKeyLenPerKey, 0, btKey, iOffset, btKeyLenPerKey.Length);
                        iOffset += btKeyLenPerKey.Length;

                        iKeysAmt = szAutoUpdateKeys.Length;
                        btKeyAmount = BitConverter.GetBytes(iKeysAmt);
                        Array.Reverse(btKeyAmount);
                        Buffer.BlockCopy(btKeyAmount, 0, btKey, iOffset, btKeyAmount.Length);
                        iOffset += btKeyAmount.Length;

                        for (int i = 0; i < szAutoUpdateKeys.Length; i++)
                        {

                            //Copy to byte pointer
                            byte[] KeyInt = asciiEncoding.GetBytes(szAutoUpdateKeys[i]);
                            Buffer.BlockCopy(KeyInt, 0, btKey, iOffset, KeyInt.Length);
                        }

                        iBodyLen += iOffset;

                        break;

                    }

                // No key block is built, so btKey stays the empty array. The body is then five
                // bytes: ID, server byte, flag and the two-byte update ID.
                case (short)AutoUpdateID.BestOrderBook:
                    break;

                // Any other ID, including ProductTick, falls here and builds the same five-byte
                // body as BestOrderBook.
                default:
                    break;

            }

            // Four bytes of length plus the body. For a BestOrderBook request the whole packet is
            // 9 bytes.
            byte[] msgPacket = new byte[iBodyLen + Marshal.SizeOf(iBodyLen)];

            int iOffsetMsg = 0;

            //Compose the message packet header
            byte[] byteLen = new byte[Marshal.SizeOf(iBodyLen)];

            byteLen = BitConverter.GetBytes(iBodyLen);
            Buffer.BlockCopy(byteLen, 0, msgPacket, iOffsetMsg, byteLen.Length);
            iOffsetMsg += byteLen.Length;

            //Message ID
            msgPacket[iOffsetMsg] = btMsgID;
            iOffsetMsg += Marshal.SizeOf(btMsgID);

            msgPacket[iOffsetMsg] = btSvrID;
            iOffsetMsg += Marshal.SizeOf(btSvrID);

            // The flag comes right after the server byte and before the update ID, an order that
            // differs from View packets.
            msgPacket[iOffsetMsg] = btFlag;
            iOffsetMsg += Marshal.SizeOf(btFlag);

            //Body of the packet
            Buffer.BlockCopy(btAutoUpdateID, 0, msgPacket, iOffsetMsg, btAutoUpdateID.Length);
            iOffsetMsg += btAutoUpdateID.Length;

            // Copying the empty btKey for keyless IDs is a zero-length copy, so those packets end
            // after the update ID.
            Buffer.BlockCopy(btKey, 0, msgPacket, iOffsetMsg, btKey.Length);
            iOffsetMsg += btKey.Length;

            return msgPacket;
        }

        /// <summary>
        /// Builds a View request with an empty parameter block. Every msgView overload shares this
        /// same 12-byte body prefix: ID 6, server byte 32, the big-endian view ID, a zero message
        /// code, the big-endian request ID and the big-endian window ID. A four-byte big-endian
        /// parameter length and the parameters follow. Here the eight views AmericaIndexes through
        /// USTreasury send length 0, giving a 16-byte body and a 20-byte packet.
        /// </summary>
        static public byte[] msgView(Int16 iViewID, Int16 iReqID, Int32 iWindowsID)
        {
            System.Text.ASCIIEncoding asciiEncoding = new System.Text.ASCIIEncoding();

            int iBodyLen = 0;

            byte btMsgID = Convert.ToByte(MsgID.View);
            iBodyLen += Marshal.SizeOf(btMsgID);

            // All View packets use server byte 32.
            byte btSvrID = 32;
            iBodyLen += Marshal.SizeOf(btSvrID);

            byte[] btViewID = new byte[2];
            // The view ID is Int16 and goes out big-endian after reversal. The same value also
            // selects the switch case below.
            btViewID = BitConverter.GetBytes(iViewID);
            Array.Reverse(btViewID);
            iBodyLen += btViewID.Length;

            // The message code is always zero in requests.
            byte btMsgCode = 0;
            iBodyLen += Marshal.SizeOf(btMsgCode);

            byte[] btReqID = new byte[2];
            // The request ID is two big-endian bytes after the message code.
            btReqID = BitConverter.GetBytes(iReqID);
            Array.Reverse(btReqID);
            iBodyLen += btReqID.Length;

            byte[] btWindowsID = new byte[4];
            // The window ID is four big-endian bytes and closes the fixed prefix.
            btWindowsID = BitConverter.GetBytes(iWindowsID);
            Array.Reverse(btWindowsID);
            iBodyLen += btWindowsID.Length;

            //Body Param
            int iParamLen = 0;
            // btParamValue stays null unless the switch builds it, and it must be non-null for the
            // final copy.
            byte[] btParamLen = null;
            byte[] btParamValue = null;
            int iParamOffset = 0;

            switch (iViewID)
            {
                // These views take no parameters, so the block is just the four-byte length field
                // holding 0.
                case (short)ViewIDReq.AmericaIndexes:
                case (short)ViewIDReq.AmericaIndustry:
                case (short)ViewIDReq.AsiaPacificIndexes:
                case (short)ViewIDReq.Commodity:
                case (short)ViewIDReq.Currency:
                case (short)ViewIDReq.EuropeIndexes:
                case (short)ViewIDReq.Reit:
                case (short)ViewIDReq.USTreasury:
                    {
                        iParamLen = 0;
                        // Four bytes for the length field plus iParamLen payload bytes. With a
                        // length of 0 that is 00 00 00 00.
                        btParamValue = new byte[4 + iParamLen];
                        btParamLen = BitConverter.GetBytes(iParamLen);
                        Array.Reverse(btParamLen);

                        Buffer.BlockCopy(btParamLen, 0, btParamValue, iParamOffset, btParamLen.Length);
                        iParamOffset += btParamLen.Length;

                        // iParamOffset is 4 here, the whole block, so the body becomes 12 + 4 =
                        // 16.
                        iBodyLen += iParamOffset;
                        break;
                    }
            }

            // 16 body bytes plus the four-byte length gives 20.
            byte[] msgPacket = new byte[iBodyLen + Marshal.SizeOf(iBodyLen)];

            int iOffset = 0;

            //Compose the message packet header
            byte[] byteLen = new byte[Marshal.SizeOf(iBodyLen)];

            // The outer length is written in host order; only the fields inside the body are
            // reversed.
            byteLen = BitConverter.GetBytes(iBodyLen);
            Buffer.BlockCopy(byteLen, 0, msgPacket, iOffset, byteLen.Length);
            iOffset += byteLen.Length;

            //Message ID
            msgPacket[iOffset] = btMsgID;
            iOffset += Marshal.SizeOf(btMsgID);

            msgPacket[iOffset] = btSvrID;
            iOffset += Marshal.SizeOf(btSvrID);

            //Body of the packet
            Buffer.BlockCopy(btViewID, 0, msgPacket, iOffset, btViewID.Length);
            // The offset is advanced by literal sizes matching the prefix fields: 2 for the view
            // ID, 2 for the request ID, 4 for the window ID.
            iOffset += 2;

            msgPacket[iOffset] = btMsgCode;
            iOffset += Marshal.SizeOf(btMsgCode);

            Buffer.BlockCopy(btReqID, 0, msgPacket, iOffset, btReqID.Length);
            iOffset += 2;

            Buffer.BlockCopy(btWindowsID, 0, msgPacket, iOffset, btWindowsID.Length);
            iOffset += 4;

            // A view ID not listed in this overload's switch leaves btParamValue null, and this
            // BlockCopy then throws ArgumentNullException. Callers must pick the overload whose
            // switch names their view.
            Buffer.BlockCopy(btParamValue, 0, msgPacket, iOffset, btParamValue.Length);
            iOffset += btParamValue.Length;

            return msgPacket;
        }

        /// <summary>
        /// View request carrying one date, used by SA_AuditLogDelete. The block is a length of 4
        /// followed by the date as a big-endian unsigned yyyymmdd number. The body is 12+4+4 = 20
        /// bytes and the packet 24.
        /// </summary>
        static public byte[] msgView(Int16 iViewID, Int16 iReqID, Int32 iWindowsID, DateTime dateParam)
        {
            System.Text.ASCIIEncoding asciiEncoding = new System.Text.ASCIIEncoding();

            int iBodyLen = 0;

            byte btMsgID = Convert.ToByte(MsgID.View);
            iBodyLen += Marshal.SizeOf(btMsgID);

            byte btSvrID = 32;
            iBodyLen += Marshal.SizeOf(btSvrID);

            byte[] btViewID = new byte[2];
            btViewID = BitConverter.GetBytes(iViewID);
            Array.Reverse(btViewID);
            iBodyLen += btViewID.Length;

            byte btMsgCode = 0;
            iBodyLen += Marshal.SizeOf(btMsgCode);

            byte[] btReqID = new byte[2];
            btReqID = BitConverter.GetBytes(iReqID);
            Array.Reverse(btReqID);
            iBodyLen += btReqID.Length;

            byte[] btWindowsID = new byte[4];
            btWindowsID = BitConverter.GetBytes(iWindowsID);
            Array.Reverse(btWindowsID);
            iBodyLen += btWindowsID.Length;

            //Body Param
            int iParamLen = 0;
            uint itemp = 0;
            byte[] btParamLen = null;
            byte[] btDateValue = null;
            byte[] btParamValue = null;
            int iParamOffset = 0;

            switch (iViewID)
            {
                // The only view this overload builds a parameter block for.
                case (short)ViewIDReq.SA_AuditLogDelete:
                    {
                        iParamLen = 4;
                        // Four length bytes plus the four-byte date.
                        btParamValue = new byte[4 + iParamLen];
                        btParamLen = BitConverter.GetBytes(iParamLen);
                        Array.Reverse(btParamLen);

                        Buffer.BlockCopy(btParamLen, 0, btParamValue, iParamOffset, btParamLen.Length);
                        iParamOffset += btParamLen.Length;

                        // Packs the date into one decimal number: Year×10000 + Month×100 + Day, so
                        // month 3, day 5 add 305 to the year's ×10000 term. Only the calendar day
                        // is sent; the time of day is dropped.
                        itemp = (UInt32)(dateParam.Year * 10000 + dateParam.Month * 100 + dateParam.Day);
                        btDateValue = BitConverter.GetBytes(itemp);
                        // The date number goes out big-endian like the other body integers.
                        Array.Reverse(btDateValue);

                        Buffer.BlockCopy(btDateValue, 0, btParamValue, iParamOffset, btDateValue.Length);
                        iParamOffset += btDateValue.Length;

                        // iParamOffset is 8, so the body becomes 12 + 8 = 20.
                        iBodyLen += iParamOffset;
                        break;
                    }
            }

            byte[] msgPacket = new byte[iBodyLen + Marshal.SizeOf(iBodyLen)];

            int iOffset = 0;

            //Compose the message packet header
            byte[] byteLen = new byte[Marshal.SizeOf(iBodyLen)];

            byteLen = BitConverter.GetBytes(iBodyLen);
            Buffer.BlockCopy(byteLen, 0, msgPacket, iOffset, byteLen.Length);
            iOffset += byteLen.Length;

            //Message ID
            msgPacket[iOffset] = btMsgID;
            iOffset += Marshal.SizeOf(btMsgID);

            msgPacket[iOffset] = btSvrID;
            iOffset += Marshal.SizeOf(btSvrID);

            //Body of the packet
            Buffer.BlockCopy(btViewID, 0, msgPacket, iOffset, btViewID.Length);
            iOffset += 2;

            msgPacket[iOffset] = btMsgCode;
            iOffset += Marshal.SizeOf(btMsgCode);

            Buffer.BlockCopy(btReqID, 0, msgPacket, iOffset, btReqID.Length);
            iOffset += 2;

            Buffer.BlockCopy(btWindowsID, 0, msgPacket, iOffset, btWindowsID.Length);
            iOffset += 4;

            // Throws ArgumentNullException for a view other than SA_AuditLogDelete, because no
            // block was built.
            Buffer.BlockCopy(btParamValue, 0, msgPacket, iOffset, btParamValue.Length);
            iOffset += btParamValue.Length;

            return msgPacket;
        }

        /// <summary>
        /// View request carrying one unsigned 64-bit number, used by NA_CorporateActionDelete. The
        /// block is a length of 8 followed by that number as eight big-endian bytes. The body is
        /// 12+4+8 = 24 bytes and the packet 28.
        /// </summary>
        static public byte[] msgView(Int16 iViewID, Int16 iReqID, Int32 iWindowsID, UInt64 uNum64)
        {
            System.Text.ASCIIEncoding asciiEncoding = new System.Text.ASCIIEncoding();

            int iBodyLen = 0;

            byte btMsgID = Convert.ToByte(MsgID.View);
            iBodyLen += Marshal.SizeOf(btMsgID);

            byte btSvrID = 32;
            iBodyLen += Marshal.SizeOf(btSvrID);

            byte[] btViewID = new byte[2];
            btViewID = BitConverter.GetBytes(iViewID);
            Array.Reverse(btViewID);
            iBodyLen += btViewID.Length;

            byte btMsgCode = 0;
            iBodyLen += Marshal.SizeOf(btMsgCode);

            byte[] btReqID = new byte[2];
            btReqID = BitConverter.GetBytes(iReqID);
            Array.Reverse(btReqID);
            iBodyLen += btReqID.Length;

            byte[] btWindowsID = new byte[4];
            btWindowsID = BitConverter.GetBytes(iWindowsID);
            Array.Reverse(btWindowsID);
            iBodyLen += btWindowsID.Length;

            //Body Param
            int iParamLen = 0;
            byte[] btParamLen = null;
            byte[] btParamValue = null;
            byte[] btUInt64Value = null;
            int iParamOffset = 0;

            switch (iViewID)
            {
                case (short)ViewIDReq.NA_CorporateActionDelete:
                    {
                        // The payload is the eight-byte number alone.
                        iParamLen = 8;
                        btParamValue = new byte[4 + iParamLen];
                        btParamLen = BitConverter.GetBytes(iParamLen);
                        Array.Reverse(btParamLen);

                        Buffer.BlockCopy(btParamLen, 0, btParamValue, iParamOffset, btParamLen.Length);
                        iParamOffset += btParamLen.Length;

                        // GetBytes on a UInt64 yields eight bytes, reversed to big-endian.
                        btUInt64Value = BitConverter.GetBytes(uNum64);
                        Array.Reverse(btUInt64Value);

                        Buffer.BlockCopy(btUInt64Value, 0, btParamValue, iParamOffset, btUInt64Value.Length);
                        iParamOffset += btUInt64Value.Length;

                        // 4 + 8 = 12 block bytes are added to the 12-byte prefix.
                        iBodyLen += iParamOffset;
                        break;
                    }
            }

            byte[] msgPacket = new byte[iBodyLen + Marshal.SizeOf(iBodyLen)];

            int iOffset = 0;

            //Compose the message packet header
            byte[] byteLen = new byte[Marshal.SizeOf(iBodyLen)];

            byteLen = BitConverter.GetBytes(iBodyLen);
            Buffer.BlockCopy(byteLen, 0, msgPacket, iOffset, byteLen.Length);
            iOffset += byteLen.Length;

            //Message ID
            msgPacket[iOffset] = btMsgID;
            iOffset += Marshal.SizeOf(btMsgID);

            msgPacket[iOffset] = btSvrID;
            iOffset += Marshal.SizeOf(btSvrID);

            //Body of the packet
            Buffer.BlockCopy(btViewID, 0, msgPacket, iOffset, btViewID.Length);
            iOffset += 2;

            msgPacket[iOffset] = btMsgCode;
            iOffset += Marshal.SizeOf(btMsgCode);

            Buffer.BlockCopy(btReqID, 0, msgPacket, iOffset, btReqID.Length);
            iOffset += 2;

            Buffer.BlockCopy(btWindowsID, 0, msgPacket, iOffset, btWindowsID.Length);
            iOffset += 4;

            Buffer.BlockCopy(btParamValue, 0, msgPacket, iOffset, btParamValue.Length);
            iOffset += btParamValue.Length;

            return msgPacket;
        }

        /// <summary>
        /// View request with one string parameter, whose layout depends on the view. ProductData
        /// and TradeBook take "code|board" as a 20-byte code plus a 4-byte board, 24 in all.
        /// BrokerData takes a 4-byte string. SA_SearchUserID, SA_ResetPassword and SA_DeleteUserID
        /// take a 20-byte string. IndicesData and SA_SearchAccount take a 12-byte string. The body
        /// is 12 + 4 + the parameter length.
        /// </summary>
        static public byte[] msgView(Int16 iViewID, Int16 iReqID, Int32 iWindowsID, String szParam)
        {
            System.Text.ASCIIEncoding asciiEncoding = new System.Text.ASCIIEncoding();

            int iBodyLen = 0;

            byte btMsgID = Convert.ToByte(MsgID.View);
            iBodyLen += Marshal.SizeOf(btMsgID);

            byte btSvrID = 32;
            iBodyLen += Marshal.SizeOf(btSvrID);

            byte[] btViewID = new byte[2];
            btViewID = BitConverter.GetBytes(iViewID);
            Array.Reverse(btViewID);
            iBodyLen += btViewID.Length;

            byte btMsgCode = 0;
            iBodyLen += Marshal.SizeOf(btMsgCode);

            byte[] btReqID = new byte[2];
            btReqID = BitConverter.GetBytes(iReqID);
            Array.Reverse(btReqID);
            iBodyLen += btReqID.Length;

            byte[] btWindowsID = new byte[4];
            btWindowsID = BitConverter.GetBytes(iWindowsID);
            Array.Reverse(btWindowsID);
            iBodyLen += btWindowsID.Length;

            //Body Param
            int iParamLen = 0;
            byte[] btParamLen = null;
            byte[] btParamValue = null;
            byte[] btStrValue = null;
            int iParamOffset = 0;

            switch (iViewID)
            {
                case (short)ViewIDReq.ProductData:
                case (short)ViewIDReq.TradeBook:
                    {
                        // The string must contain '|'; otherwise szTemp[1] below throws
                        // IndexOutOfRangeException.
                        String[] szTemp = szParam.Split("|".ToCharArray());

                        // 20 bytes of code plus 4 of board.
                        iParamLen = 24;
                        btParamValue = new byte[4 + iParamLen];
                        btParamLen = BitConverter.GetBytes(iParamLen);
                        Array.Reverse(btParamLen);

                        Buffer.BlockCopy(btParamLen, 0, btParamValue, iParamOffset, btParamLen.Length);
                        iParamOffset += btParamLen.Length;

                        btStrValue = asciiEncoding.GetBytes(szTemp[0]);
                        Buffer.BlockCopy(btStrValue, 0, btParamValue, iParamOffset, btStrValue.Length);
                        // Advances the full 20 bytes whatever the code length, so shorter codes
                        // are NUL-padded because the new array starts zeroed.
                        iParamOffset += 20;

                        btStrValue = asciiEncoding.GetBytes(szTemp[1]);
                        Buffer.BlockCopy(btStrValue, 0, btParamValue, iParamOffset, btStrValue.Length);
                        // The board part fills the last four bytes; the block is then 28 bytes.
                        iParamOffset += 4;

                        iBodyLen += iParamOffset;
                        break;
                    }
                case (short)ViewIDReq.BrokerData:
                    {
                        // The broker string alone, four bytes, with no '|' split.
                        iParamLen = 4;
                        btParamValue = new byte[4 + iParamLen];
                        btParamLen = BitConverter.GetBytes(iParamLen);
                        Array.Reverse(btParamLen);

                        Buffer.BlockCopy(btParamLen, 0, btParamValue, iParamOffset, btParamLen.Length);
                        iParamOffset += btParamLen.Length;

                        btStrValue = asciiEncoding.GetBytes(szParam);
                        Buffer.BlockCopy(btStrValue, 0, btParamValue, iParamOffset, btStrValue.Length);
                        // A broker string of fewer than four characters leaves zero padding; the
                        // block is 8 bytes.
                        iParamOffset += 4;

                        iBodyLen += iParamOffset;
                        break;
                    }

                case (short)ViewIDReq.SA_SearchUserID:
                case (short)ViewIDReq.SA_ResetPassword:
                case (short)ViewIDReq.SA_DeleteUserID:
                    {
                        // A single 20-byte user-ID field.
                        iParamLen = 20;
                        btParamValue = new byte[4 + iParamLen];
                        btParamLen = BitConverter.GetBytes(iParamLen);
                        Array.Reverse(btParamLen);

                        Buffer.BlockCopy(btParamLen, 0, btParamValue, iParamOffset, btParamLen.Length);
                        iParamOffset += btParamLen.Length;

                        btStrValue = asciiEncoding.GetBytes(szParam);
                        Buffer.BlockCopy(btStrValue, 0, btParamValue, iParamOffset, btStrValue.Length);
                        // The block is 24 bytes, so these requests are 12 + 24 = 36 body bytes and
                        // 40 in all.
                        iParamOffset += 20;


                        iBodyLen += iParamOffset;
                        break;

                    }
                case (short)ViewIDReq.IndicesData:
                case (short)ViewIDReq.SA_SearchAccount:
                    {
                        // A single 12-byte string field for both views.
                        iParamLen = 12;
                        btParamValue = new byte[4 + iParamLen];
                        btParamLen = BitConverter.GetBytes(iParamLen);
                        Array.Reverse(btParamLen);

                        Buffer.BlockCopy(btParamLen, 0, btParamValue, iParamOffset, btParamLen.Length);
                        iParamOffset += btParamLen.Length;

                        btStrValue = asciiEncoding.GetBytes(szParam);
                        Buffer.BlockCopy(btStrValue, 0, btParamValue, iParamOffset, btStrValue.Length);
                        iParamOffset += 12;

                        iBodyLen += iParamOffset;
                        break;

                    }
            }

            // For ProductData the body is 12 + 28 = 40 bytes and the packet 44.
            byte[] msgPacket = new byte[iBodyLen + Marshal.SizeOf(iBodyLen)];

            int iOffset = 0;

            //Compose the message packet header
            byte[] byteLen = new byte[Marshal.SizeOf(iBodyLen)];

            byteLen = BitConverter.GetBytes(iBodyLen);
            Buffer.BlockCopy(byteLen, 0, msgPacket, iOffset, byteLen.Length);
            iOffset += byteLen.Length;

            //Message ID
            msgPacket[iOffset] = btMsgID;
            iOffset += Marshal.SizeOf(btMsgID);

            msgPacket[iOffset] = btSvrID;
            iOffset += Marshal.SizeOf(btSvrID);

            //Body of the packet
            Buffer.BlockCopy(btViewID, 0, msgPacket, iOffset, btViewID.Length);
            iOffset += 2;

            msgPacket[iOffset] = btMsgCode;
            iOffset += Marshal.SizeOf(btMsgCode);

            Buffer.BlockCopy(btReqID, 0, msgPacket, iOffset, btReqID.Length);
            iOffset += 2;

            Buffer.BlockCopy(btWindowsID, 0, msgPacket, iOffset, btWindowsID.Length);
            iOffset += 4;

            // Views outside the four cases leave btParamValue null and throw ArgumentNullException
            // here.
            Buffer.BlockCopy(btParamValue, 0, msgPacket, iOffset, btParamValue.Length);
            iOffset += btParamValue.Length;

            return msgPacket;
        }

        /// <summary>
        /// View request with two strings, used by SA_AddAccount, SA_DeleteAccount and SA_ResetPin.
        /// The block is a length of 32, then a 20-byte first string and a 12-byte second string,
        /// both NUL-padded. The body is 12+4+32 = 48 bytes and the packet 52.
        /// </summary>
        static public byte[] msgView(Int16 iViewID, Int16 iReqID, Int32 iWindowsID, String szParam1, String szParam2)
        {
            System.Text.ASCIIEncoding asciiEncoding = new System.Text.ASCIIEncoding();

            int iBodyLen = 0;

            byte btMsgID = Convert.ToByte(MsgID.View);
            iBodyLen += Marshal.SizeOf(btMsgID);

            byte btSvrID = 32;
            iBodyLen += Marshal.SizeOf(btSvrID);

            byte[] btViewID = new byte[2];
            btViewID = BitConverter.GetBytes(iViewID);
            Array.Reverse(btViewID);
            iBodyLen += btViewID.Length;

            byte btMsgCode = 0;
            iBodyLen += Marshal.SizeOf(btMsgCode);

            byte[] btReqID = new byte[2];
            btReqID = BitConverter.GetBytes(iReqID);
            Array.Reverse(btReqID);
            iBodyLen += btReqID.Length;

            byte[] btWindowsID = new byte[4];
            btWindowsID = BitConverter.GetBytes(iWindowsID);
            Array.Reverse(btWindowsID);
            iBodyLen += btWindowsID.Length;

            //Body Param
            int iParamLen = 0;
            byte[] btParamLen = null;
            byte[] btParamValue = null;
            byte[] btStrValue = null;
            int iParamOffset = 0;

            switch (iViewID)
            {
                case (short)ViewIDReq.SA_AddAccount:
                case (short)ViewIDReq.SA_DeleteAccount:
                case (short)ViewIDReq.SA_ResetPin:
                    {
                        // 20 + 12 = 32 payload bytes.
                        iParamLen = 32;
                        btParamValue = new byte[4 + iParamLen];
                        btParamLen = BitConverter.GetBytes(iParamLen);
                        Array.Reverse(btParamLen);

                        Buffer.BlockCopy(btParamLen, 0, btParamValue, iParamOffset, btParamLen.Length);
                        iParamOffset += btParamLen.Length;

                        btStrValue = asciiEncoding.GetBytes(szParam1);
                        Buffer.BlockCopy(btStrValue, 0, btParamValue, iParamOffset, btStrValue.Length);
                        // The second field starts at payload offset 20 whatever the first string's
                        // length.
                        iParamOffset += 20;

                        btStrValue = asciiEncoding.GetBytes(szParam2);
                        Buffer.BlockCopy(btStrValue, 0, btParamValue, iParamOffset, btStrValue.Length);
                        // The offset ends at 36, the full block including its length field.
                        iParamOffset += 12;

                        iBodyLen += iParamOffset;
                        break;
                    }
            }

            byte[] msgPacket = new byte[iBodyLen + Marshal.SizeOf(iBodyLen)];

            int iOffset = 0;

            //Compose the message packet header
            byte[] byteLen = new byte[Marshal.SizeOf(iBodyLen)];

            byteLen = BitConverter.GetBytes(iBodyLen);
            Buffer.BlockCopy(byteLen, 0, msgPacket, iOffset, byteLen.Length);
            iOffset += byteLen.Length;

            //Message ID
            msgPacket[iOffset] = btMsgID;
            iOffset += Marshal.SizeOf(btMsgID);

            msgPacket[iOffset] = btSvrID;
            iOffset += Marshal.SizeOf(btSvrID);

            //Body of the packet
            Buffer.BlockCopy(btViewID, 0, msgPacket, iOffset, btViewID.Length);
            iOffset += 2;

            msgPacket[iOffset] = btMsgCode;
            iOffset += Marshal.SizeOf(btMsgCode);

            Buffer.BlockCopy(btReqID, 0, msgPacket, iOffset, btReqID.Length);
            iOffset += 2;

            Buffer.BlockCopy(btWindowsID, 0, msgPacket, iOffset, btWindowsID.Length);
            iOffset += 4;

            Buffer.BlockCopy(btParamValue, 0, msgPacket, iOffset, btParamValue.Length);
            iOffset += btParamValue.Length;

            return msgPacket;
        }

        /// <summary>
        /// View request with three strings, used by ChangePassword. It sends three consecutive
        /// 20-byte NUL-padded fields under a length of 60. The body is 12+4+60 = 76 bytes and the
        /// packet 80.
        /// </summary>
        static public byte[] msgView(Int16 iViewID, Int16 iReqID, Int32 iWindowsID, String szParam1, String szParam2, String szParam3)
        {
            System.Text.ASCIIEncoding asciiEncoding = new System.Text.ASCIIEncoding();

            int iBodyLen = 0;

            byte btMsgID = Convert.ToByte(MsgID.View);
            iBodyLen += Marshal.SizeOf(btMsgID);

            byte btSvrID = 32;
            iBodyLen += Marshal.SizeOf(btSvrID);

            byte[] btViewID = new byte[2];
            btViewID = BitConverter.GetBytes(iViewID);
            Array.Reverse(btViewID);
            iBodyLen += btViewID.Length;

            byte btMsgCode = 0;
            iBodyLen += Marshal.SizeOf(btMsgCode);

            byte[] btReqID = new byte[2];
            btReqID = BitConverter.GetBytes(iReqID);
            Array.Reverse(btReqID);
            iBodyLen += btReqID.Length;

            byte[] btWindowsID = new byte[4];
            btWindowsID = BitConverter.GetBytes(iWindowsID);
            Array.Reverse(btWindowsID);
            iBodyLen += btWindowsID.Length;

            //Body Param
            int iParamLen = 0;
            byte[] btParamLen = null;
            byte[] btParamValue = null;
            byte[] btStrValue = null;
            int iParamOffset = 0;

            switch (iViewID)
            {
                case (short)ViewIDReq.ChangePassword:
                    {
                        // Three 20-byte fields, 60 bytes of payload.
                        iParamLen = 60;
                        btParamValue = new byte[4 + iParamLen];
                        btParamLen = BitConverter.GetBytes(iParamLen);
                        Array.Reverse(btParamLen);

                        Buffer.BlockCopy(btParamLen, 0, btParamValue, iParamOffset, btParamLen.Length);
                        iParamOffset += btParamLen.Length;

                        btStrValue = asciiEncoding.GetBytes(szParam1);
                        Buffer.BlockCopy(btStrValue, 0, btParamValue, iParamOffset, btStrValue.Length);
                        // Each field starts a fixed 20 bytes after the previous one, at payload
                        // offsets 0, 20 and 40.
                        iParamOffset += 20;

                        btStrValue = asciiEncoding.GetBytes(szParam2);
                        Buffer.BlockCopy(btStrValue, 0, btParamValue, iParamOffset, btStrValue.Length);
                        iParamOffset += 20;

                        btStrValue = asciiEncoding.GetBytes(szParam3);
                        Buffer.BlockCopy(btStrValue, 0, btParamValue, iParamOffset, btStrValue.Length);
                        iParamOffset += 20;

                        // iParamOffset is 64, the length field plus the three fields.
                        iBodyLen += iParamOffset;
                        break;
                    }
            }

            byte[] msgPacket = new byte[iBodyLen + Marshal.SizeOf(iBodyLen)];

            int iOffset = 0;

            //Compose the message packet header
            byte[] byteLen = new byte[Marshal.SizeOf(iBodyLen)];

            byteLen = BitConverter.GetBytes(iBodyLen);
            Buffer.BlockCopy(byteLen, 0, msgPacket, iOffset, byteLen.Length);
            iOffset += byteLen.Length;

            //Message ID
            msgPacket[iOffset] = btMsgID;
            iOffset += Marshal.SizeOf(btMsgID);

            msgPacket[iOffset] = btSvrID;
            iOffset += Marshal.SizeOf(btSvrID);

            //Body of the packet
            Buffer.BlockCopy(btViewID, 0, msgPacket, iOffset, btViewID.Length);
            iOffset += 2;

            msgPacket[iOffset] = btMsgCode;
            iOffset += Marshal.SizeOf(btMsgCode);

            Buffer.BlockCopy(btReqID, 0, msgPacket, iOffset, btReqID.Length);
            iOffset += 2;

            Buffer.BlockCopy(btWindowsID, 0, msgPacket, iOffset, btWindowsID.Length);
            iOffset += 4;

            Buffer.BlockCopy(btParamValue, 0, msgPacket, iOffset, btParamValue.Length);
            iOffset += btParamValue.Length;

            return msgPacket;
        }

        /// <summary>
        /// View request with four strings, used by ChangePin. The field widths are 20, 12, 20 and
        /// 20 under a length of 72. The body is 12+4+72 = 88 bytes and the packet 92.
        /// </summary>
        static public byte[] msgView(Int16 iViewID, Int16 iReqID, Int32 iWindowsID, String szParam1, String szParam2, String szParam3, String szParam4)
        {
            System.Text.ASCIIEncoding asciiEncoding = new System.Text.ASCIIEncoding();

            int iBodyLen = 0;

            byte btMsgID = Convert.ToByte(MsgID.View);
            iBodyLen += Marshal.SizeOf(btMsgID);

            byte btSvrID = 32;
            iBodyLen += Marshal.SizeOf(btSvrID);

            byte[] btViewID = new byte[2];
            btViewID = BitConverter.GetBytes(iViewID);
            Array.Reverse(btViewID);
            iBodyLen += btViewID.Length;

            byte btMsgCode = 0;
            iBodyLen += Marshal.SizeOf(btMsgCode);

            byte[] btReqID = new byte[2];
            btReqID = BitConverter.GetBytes(iReqID);
            Array.Reverse(btReqID);
            iBodyLen += btReqID.Length;

            byte[] btWindowsID = new byte[4];
            btWindowsID = BitConverter.GetBytes(iWindowsID);
            Array.Reverse(btWindowsID);
            iBodyLen += btWindowsID.Length;

            //Body Param
            int iParamLen = 0;
            byte[] btParamLen = null;
            byte[] btParamValue = null;
            byte[] btStrValue = null;
            int iParamOffset = 0;

            switch (iViewID)
            {
                case (short)ViewIDReq.ChangePin:
                    {
                        // 20 + 12 + 20 + 20 = 72.
                        iParamLen = 72;
                        btParamValue = new byte[4 + iParamLen];
                        btParamLen = BitConverter.GetBytes(iParamLen);
                        Array.Reverse(btParamLen);

                        Buffer.BlockCopy(btParamLen, 0, btParamValue, iParamOffset, btParamLen.Length);
                        iParamOffset += btParamLen.Length;

                        btStrValue = asciiEncoding.GetBytes(szParam1);
                        Buffer.BlockCopy(btStrValue, 0, btParamValue, iParamOffset, btStrValue.Length);
                        iParamOffset += 20;

                        btStrValue = asciiEncoding.GetBytes(szParam2);
                        Buffer.BlockCopy(btStrValue, 0, btParamValue, iParamOffset, btStrValue.Length);
                        // The second field is only 12 bytes wide, so the third starts at payload
                        // offset 32.
                        iParamOffset += 12;

                        btStrValue = asciiEncoding.GetBytes(szParam3);
                        Buffer.BlockCopy(btStrValue, 0, btParamValue, iParamOffset, btStrValue.Length);
                        iParamOffset += 20;

                        btStrValue = asciiEncoding.GetBytes(szParam4);
                        Buffer.BlockCopy(btStrValue, 0, btParamValue, iParamOffset, btStrValue.Length);
                        iParamOffset += 20;

                        // iParamOffset is 76, the length field plus the 72-byte payload.
                        iBodyLen += iParamOffset;
                        break;
                    }
            }

            byte[] msgPacket = new byte[iBodyLen + Marshal.SizeOf(iBodyLen)];

            int iOffset = 0;

            //Compose the message packet header
            byte[] byteLen = new byte[Marshal.SizeOf(iBodyLen)];

            byteLen = BitConverter.GetBytes(iBodyLen);
            Buffer.BlockCopy(byteLen, 0, msgPacket, iOffset, byteLen.Length);
            iOffset += byteLen.Length;

            //Message ID
            msgPacket[iOffset] = btMsgID;
            iOffset += Marshal.SizeOf(btMsgID);

            msgPacket[iOffset] = btSvrID;
            iOffset += Marshal.SizeOf(btSvrID);

            //Body of the packet
            Buffer.BlockCopy(btViewID, 0, msgPacket, iOffset, btViewID.Length);
            iOffset += 2;

            msgPacket[iOffset] = btMsgCode;
            iOffset += Marshal.SizeOf(btMsgCode);

            Buffer.BlockCopy(btReqID, 0, msgPacket, iOffset, btReqID.Length);
            iOffset += 2;

            Buffer.BlockCopy(btWindowsID, 0, msgPacket, iOffset, btWindowsID.Length);
            iOffset += 4;

            Buffer.BlockCopy(btParamValue, 0, msgPacket, iOffset, btParamValue.Length);
            iOffset += btParamValue.Length;

            return msgPacket;
        }

        /// <summary>
        /// View request with a string and an unsigned number. OrderBook and ProductBroker send a
        /// "code|board" pair as 20 + 4 bytes, then the number big-endian, under a length of 28.
        /// SA_ListUserID sends a 20-byte string and the number under a length of 24.
        /// </summary>
        static public byte[] msgView(Int16 iViewID, Int16 iReqID, Int32 iWindowsID, String szParam1, UInt32 uNum1)
        {
            System.Text.ASCIIEncoding asciiEncoding = new System.Text.ASCIIEncoding();

            int iBodyLen = 0;

            byte btMsgID = Convert.ToByte(MsgID.View);
            iBodyLen += Marshal.SizeOf(btMsgID);

            byte btSvrID = 32;
            iBodyLen += Marshal.SizeOf(btSvrID);

            byte[] btViewID = new byte[2];
            btViewID = BitConverter.GetBytes(iViewID);
            Array.Reverse(btViewID);
            iBodyLen += btViewID.Length;

            byte btMsgCode = 0;
            iBodyLen += Marshal.SizeOf(btMsgCode);

            byte[] btReqID = new byte[2];
            btReqID = BitConverter.GetBytes(iReqID);
            Array.Reverse(btReqID);
            iBodyLen += btReqID.Length;

            byte[] btWindowsID = new byte[4];
            btWindowsID = BitConverter.GetBytes(iWindowsID);
            Array.Reverse(btWindowsID);
            iBodyLen += btWindowsID.Length;

            //Body Param
            int iParamLen = 0;
            byte[] btParamLen = null;
            byte[] btParamValue = null;
            byte[] btStrValue = null;
            int iParamOffset = 0;

            switch (iViewID)
            {
                case (short)ViewIDReq.OrderBook:
                case (short)ViewIDReq.ProductBroker:
                    {
                        // The first string must contain '|', or szTemp[1] throws.
                        String[] szTemp = szParam1.Split("|".ToCharArray());

                        // 20-byte code, 4-byte board and 4-byte number.
                        iParamLen = 28;
                        btParamValue = new byte[4 + iParamLen];
                        btParamLen = BitConverter.GetBytes(iParamLen);
                        Array.Reverse(btParamLen);

                        Buffer.BlockCopy(btParamLen, 0, btParamValue, iParamOffset, btParamLen.Length);
                        iParamOffset += btParamLen.Length;

                        btStrValue = asciiEncoding.GetBytes(szTemp[0]);
                        Buffer.BlockCopy(btStrValue, 0, btParamValue, iParamOffset, btStrValue.Length);
                        iParamOffset += 20;

                        btStrValue = asciiEncoding.GetBytes(szTemp[1]);
                        Buffer.BlockCopy(btStrValue, 0, btParamValue, iParamOffset, btStrValue.Length);
                        iParamOffset += 4;

                        // The number is written big-endian after the string fields, at payload
                        // offset 24.
                        btStrValue = BitConverter.GetBytes(uNum1);
                        Array.Reverse(btStrValue);
                        Buffer.BlockCopy(btStrValue, 0, btParamValue, iParamOffset, btStrValue.Length);
                        iParamOffset += 4;

                        // The block is 32 bytes, so the body is 44 and the packet 48.
                        iBodyLen += iParamOffset;
                        break;
                    }
                case (short)ViewIDReq.SA_ListUserID:
                    {
                        // 20-byte string plus 4-byte number, with no '|' split for this view.
                        iParamLen = 24;
                        btParamValue = new byte[4 + iParamLen];
                        btParamLen = BitConverter.GetBytes(iParamLen);
                        Array.Reverse(btParamLen);

                        Buffer.BlockCopy(btParamLen, 0, btParamValue, iParamOffset, btParamLen.Length);
                        iParamOffset += btParamLen.Length;

                        btStrValue = asciiEncoding.GetBytes(szParam1);
                        Buffer.BlockCopy(btStrValue, 0, btParamValue, iParamOffset, btStrValue.Length);
                        iParamOffset += 20;

                        // The number sits at payload offset 20 here, right after the single string
                        // field.
                        btStrValue = BitConverter.GetBytes(uNum1);
                        Array.Reverse(btStrValue);
                        Buffer.BlockCopy(btStrValue, 0, btParamValue, iParamOffset, btStrValue.Length);
                        iParamOffset += 4;

                        iBodyLen += iParamOffset;
                        break;
                    }
            }

            byte[] msgPacket = new byte[iBodyLen + Marshal.SizeOf(iBodyLen)];

            int iOffset = 0;

            //Compose the message packet header
            byte[] byteLen = new byte[Marshal.SizeOf(iBodyLen)];

            byteLen = BitConverter.GetBytes(iBodyLen);
            Buffer.BlockCopy(byteLen, 0, msgPacket, iOffset, byteLen.Length);
            iOffset += byteLen.Length;

            //Message ID
            msgPacket[iOffset] = btMsgID;
            iOffset += Marshal.SizeOf(btMsgID);

            msgPacket[iOffset] = btSvrID;
            iOffset += Marshal.SizeOf(btSvrID);

            //Body of the packet
            Buffer.BlockCopy(btViewID, 0, msgPacket, iOffset, btViewID.Length);
            iOffset += 2;

            msgPacket[iOffset] = btMsgCode;
            iOffset += Marshal.SizeOf(btMsgCode);

            Buffer.BlockCopy(btReqID, 0, msgPacket, iOffset, btReqID.Length);
            iOffset += 2;

            Buffer.BlockCopy(btWindowsID, 0, msgPacket, iOffset, btWindowsID.Length);
            iOffset += 4;

            Buffer.BlockCopy(btParamValue, 0, msgPacket, iOffset, btParamValue.Length);
            iOffset += btParamValue.Length;

            return msgPacket;
        }

        /// <summary>
        /// View request for IndicesTick: a 12-byte index string, a date already packed by the
        /// caller as a yyyymmdd unsigned number, and one more unsigned number, under a length of
        /// 20. The body is 12+4+20 = 36 bytes and the packet 40.
        /// </summary>
        static public byte[] msgView(Int16 iViewID, Int16 iReqID, Int32 iWindowsID, String szParam, UInt32 uDateParam, UInt32 uNum)
        {
            System.Text.ASCIIEncoding asciiEncoding = new System.Text.ASCIIEncoding();

            int iBodyLen = 0;

            byte btMsgID = Convert.ToByte(MsgID.View);
            iBodyLen += Marshal.SizeOf(btMsgID);

            byte btSvrID = 32;
            iBodyLen += Marshal.SizeOf(btSvrID);

            byte[] btViewID = new byte[2];
            btViewID = BitConverter.GetBytes(iViewID);
            Array.Reverse(btViewID);
            iBodyLen += btViewID.Length;

            byte btMsgCode = 0;
            iBodyLen += Marshal.SizeOf(btMsgCode);

            byte[] btReqID = new byte[2];
            btReqID = BitConverter.GetBytes(iReqID);
            Array.Reverse(btReqID);
            iBodyLen += btReqID.Length;

            byte[] btWindowsID = new byte[4];
            btWindowsID = BitConverter.GetBytes(iWindowsID);
            Array.Reverse(btWindowsID);
            iBodyLen += btWindowsID.Length;

            //Body Param
            int iParamLen = 0;
            byte[] btParamLen = null;
            byte[] btParamValue = null;
            byte[] btStrValue = null;
            int iParamOffset = 0;

            switch (iViewID)
            {
                case (short)ViewIDReq.IndicesTick:
                    {
                        // 12 + 4 + 4 = 20 payload bytes.
                        iParamLen = 20;
                        btParamValue = new byte[4 + iParamLen];
                        btParamLen = BitConverter.GetBytes(iParamLen);
                        Array.Reverse(btParamLen);

                        Buffer.BlockCopy(btParamLen, 0, btParamValue, iParamOffset, btParamLen.Length);
                        iParamOffset += btParamLen.Length;

                        btStrValue = asciiEncoding.GetBytes(szParam);
                        Buffer.BlockCopy(btStrValue, 0, btParamValue, iParamOffset, btStrValue.Length);
                        iParamOffset += 12;

                        // Unlike the DateTime overloads, this date arrives already packed, so it
                        // is only reversed and copied.
                        btStrValue = BitConverter.GetBytes(uDateParam);
                        Array.Reverse(btStrValue);
                        Buffer.BlockCopy(btStrValue, 0, btParamValue, iParamOffset, btStrValue.Length);
                        iParamOffset += 4;

                        btStrValue = BitConverter.GetBytes(uNum);
                        Array.Reverse(btStrValue);
                        Buffer.BlockCopy(btStrValue, 0, btParamValue, iParamOffset, btStrValue.Length);
                        iParamOffset += 4;

                        // iParamOffset ends at 24, the length field plus the 20-byte payload.
                        iBodyLen += iParamOffset;
                        break;
                    }
            }

            byte[] msgPacket = new byte[iBodyLen + Marshal.SizeOf(iBodyLen)];

            int iOffset = 0;

            //Compose the message packet header
            byte[] byteLen = new byte[Marshal.SizeOf(iBodyLen)];

            byteLen = BitConverter.GetBytes(iBodyLen);
            Buffer.BlockCopy(byteLen, 0, msgPacket, iOffset, byteLen.Length);
            iOffset += byteLen.Length;

            //Message ID
            msgPacket[iOffset] = btMsgID;
            iOffset += Marshal.SizeOf(btMsgID);

            msgPacket[iOffset] = btSvrID;
            iOffset += Marshal.SizeOf(btSvrID);

            //Body of the packet
            Buffer.BlockCopy(btViewID, 0, msgPacket, iOffset, btViewID.Length);
            iOffset += 2;

            msgPacket[iOffset] = btMsgCode;
            iOffset += Marshal.SizeOf(btMsgCode);

            Buffer.BlockCopy(btReqID, 0, msgPacket, iOffset, btReqID.Length);
            iOffset += 2;

            Buffer.BlockCopy(btWindowsID, 0, msgPacket, iOffset, btWindowsID.Length);
            iOffset += 4;

            Buffer.BlockCopy(btParamValue, 0, msgPacket, iOffset, btParamValue.Length);
            iOffset += btParamValue.Length;

            return msgPacket;
        }

        /// <summary>
        /// View request with a string and a date range, each date packed as Year×10000 + Month×100
        /// + Day and sent big-endian. BrokerSummary sends a 4-byte string and both dates (12
        /// bytes). ProductSummary sends a "code|board" pair of 20 + 4 bytes and both dates (32
        /// bytes). ListOfBrokerTransaction sends only the two dates (8 bytes) and ignores szParam.
        /// </summary>
        static public byte[] msgView(Int16 iViewID, Int16 iReqID, Int32 iWindowsID, String szParam, DateTime dateStart, DateTime dateEnd)
        {
            System.Text.ASCIIEncoding asciiEncoding = new System.Text.ASCIIEncoding();

            int iBodyLen = 0;

            byte btMsgID = Convert.ToByte(MsgID.View);
            iBodyLen += Marshal.SizeOf(btMsgID);

            byte btSvrID = 32;
            iBodyLen += Marshal.SizeOf(btSvrID);

            byte[] btViewID = new byte[2];
            btViewID = BitConverter.GetBytes(iViewID);
            Array.Reverse(btViewID);
            iBodyLen += btViewID.Length;

            byte btMsgCode = 0;
            iBodyLen += Marshal.SizeOf(btMsgCode);

            byte[] btReqID = new byte[2];
            btReqID = BitConverter.GetBytes(iReqID);
            Array.Reverse(btReqID);
            iBodyLen += btReqID.Length;

            byte[] btWindowsID = new byte[4];
            btWindowsID = BitConverter.GetBytes(iWindowsID);
            Array.Reverse(btWindowsID);
            iBodyLen += btWindowsID.Length;

            //Body Param
            int iParamLen = 0;
            int iStartDate = 0;
            int iEndDate = 0;
            byte[] btParamLen = null;
            byte[] btParamValue = null;
            byte[] btStrValue = null;
            int iParamOffset = 0;

            switch (iViewID)
            {
                case (short)ViewIDReq.BrokerSummary:
                    {
                        // 4-byte string plus two 4-byte dates.
                        iParamLen = 12;
                        btParamValue = new byte[4 + iParamLen];
                        btParamLen = BitConverter.GetBytes(iParamLen);
                        Array.Reverse(btParamLen);

                        Buffer.BlockCopy(btParamLen, 0, btParamValue, iParamOffset, btParamLen.Length);
                        iParamOffset += btParamLen.Length;

                        btStrValue = asciiEncoding.GetBytes(szParam);
                        Buffer.BlockCopy(btStrValue, 0, btParamValue, iParamOffset, btStrValue.Length);
                        iParamOffset += 4;

                        // Only the day part of each DateTime is sent; a start in month 12 on day
                        // 31 adds 1231 to Year×10000.
                        iStartDate = dateStart.Year * 10000 + dateStart.Month * 100 + dateStart.Day;
                        btStrValue = BitConverter.GetBytes(iStartDate);
                        Array.Reverse(btStrValue);
                        Buffer.BlockCopy(btStrValue, 0, btParamValue, iParamOffset, btStrValue.Length);
                        iParamOffset += 4;

                        iEndDate = dateEnd.Year * 10000 + dateEnd.Month * 100 + dateEnd.Day;
                        btStrValue = BitConverter.GetBytes(iEndDate);
                        Array.Reverse(btStrValue);
                        Buffer.BlockCopy(btStrValue, 0, btParamValue, iParamOffset, btStrValue.Length);
                        iParamOffset += 4;

                        iBodyLen += iParamOffset;
                        break;
                    }
                case (short)ViewIDReq.ProductSummary:
                    {
                        // 20 + 4 + 4 + 4 = 32.
                        iParamLen = 32;
                        btParamValue = new byte[4 + iParamLen];
                        btParamLen = BitConverter.GetBytes(iParamLen);
                        Array.Reverse(btParamLen);

                        Buffer.BlockCopy(btParamLen, 0, btParamValue, iParamOffset, btParamLen.Length);
                        iParamOffset += btParamLen.Length;

                        // The split happens after the length field is written, but before any
                        // string bytes are copied; a string without '|' throws at szTemp[1].
                        String[] szTemp = szParam.Split("|".ToCharArray());

                        btStrValue = asciiEncoding.GetBytes(szTemp[0]);
                        Buffer.BlockCopy(btStrValue, 0, btParamValue, iParamOffset, btStrValue.Length);
                        iParamOffset += 20;

                        btStrValue = asciiEncoding.GetBytes(szTemp[1]);
                        Buffer.BlockCopy(btStrValue, 0, btParamValue, iParamOffset, btStrValue.Length);
                        iParamOffset += 4;

                        iStartDate = dateStart.Year * 10000 + dateStart.Month * 100 + dateStart.Day;
                        btStrValue = BitConverter.GetBytes(iStartDate);
                        Array.Reverse(btStrValue);
                        Buffer.BlockCopy(btStrValue, 0, btParamValue, iParamOffset, btStrValue.Length);
                        iParamOffset += 4;

                        iEndDate = dateEnd.Year * 10000 + dateEnd.Month * 100 + dateEnd.Day;
                        btStrValue = BitConverter.GetBytes(iEndDate);
                        Array.Reverse(btStrValue);
                        Buffer.BlockCopy(btStrValue, 0, btParamValue, iParamOffset, btStrValue.Length);
                        iParamOffset += 4;

                        iBodyLen += iParamOffset;
                        break;
                    }
                case (short)ViewIDReq.ListOfBrokerTransaction:
                    {
                        // Two dates only, so the string parameter plays no part in this view.
                        iParamLen = 8;
                        btParamValue = new byte[4 + iParamLen];
                        btParamLen = BitConverter.GetBytes(iParamLen);
                        Array.Reverse(btParamLen);

                        Buffer.BlockCopy(btParamLen, 0, btParamValue, iParamOffset, btParamLen.Length);
                        iParamOffset += btParamLen.Length;

                        iStartDate = dateStart.Year * 10000 + dateStart.Month * 100 + dateStart.Day;
                        btStrValue = BitConverter.GetBytes(iStartDate);
                        Array.Reverse(btStrValue);
                        Buffer.BlockCopy(btStrValue, 0, btParamValue, iParamOffset, btStrValue.Length);
                        iParamOffset += 4;

                        iEndDate = dateEnd.Year * 10000 + dateEnd.Month * 100 + dateEnd.Day;
                        btStrValue = BitConverter.GetBytes(iEndDate);
                        Array.Reverse(btStrValue);
                        Buffer.BlockCopy(btStrValue, 0, btParamValue, iParamOffset, btStrValue.Length);
                        iParamOffset += 4;

                        // The block is 12 bytes, giving a 24-byte body and a 28-byte packet.
                        iBodyLen += iParamOffset;
                        break;
                    }
            }

            byte[] msgPacket = new byte[iBodyLen + Marshal.SizeOf(iBodyLen)];

            int iOffset = 0;

            //Compose the message packet header
            byte[] byteLen = new byte[Marshal.SizeOf(iBodyLen)];

            byteLen = BitConverter.GetBytes(iBodyLen);
            Buffer.BlockCopy(byteLen, 0, msgPacket, iOffset, byteLen.Length);
            iOffset += byteLen.Length;

            //Message ID
            msgPacket[iOffset] = btMsgID;
            iOffset += Marshal.SizeOf(btMsgID);

            msgPacket[iOffset] = btSvrID;
            iOffset += Marshal.SizeOf(btSvrID);

            //Body of the packet
            Buffer.BlockCopy(btViewID, 0, msgPacket, iOffset, btViewID.Length);
            iOffset += 2;

            msgPacket[iOffset] = btMsgCode;
            iOffset += Marshal.SizeOf(btMsgCode);

            Buffer.BlockCopy(btReqID, 0, msgPacket, iOffset, btReqID.Length);
            iOffset += 2;

            Buffer.BlockCopy(btWindowsID, 0, msgPacket, iOffset, btWindowsID.Length);
            iOffset += 4;

            Buffer.BlockCopy(btParamValue, 0, msgPacket, iOffset, btParamValue.Length);
            iOffset += btParamValue.Length;

            return msgPacket;
        }

        /// <summary>
        /// View request for SA_AuditLogView: a 20-byte string, a 12-byte string and two packed
        /// dates under a length of 40. The body is 12+4+40 = 56 bytes and the packet 60.
        /// </summary>
        static public byte[] msgView(Int16 iViewID, Int16 iReqID, Int32 iWindowsID, String szParam1, String szParam2, DateTime dateStart, DateTime dateEnd)
        {
            System.Text.ASCIIEncoding asciiEncoding = new System.Text.ASCIIEncoding();

            int iBodyLen = 0;

            byte btMsgID = Convert.ToByte(MsgID.View);
            iBodyLen += Marshal.SizeOf(btMsgID);

            byte btSvrID = 32;
            iBodyLen += Marshal.SizeOf(btSvrID);

            byte[] btViewID = new byte[2];
            btViewID = BitConverter.GetBytes(iViewID);
            Array.Reverse(btViewID);
            iBodyLen += btViewID.Length;

            byte btMsgCode = 0;
            iBodyLen += Marshal.SizeOf(btMsgCode);

            byte[] btReqID = new byte[2];
            btReqID = BitConverter.GetBytes(iReqID);
            Array.Reverse(btReqID);
            iBodyLen += btReqID.Length;

            byte[] btWindowsID = new byte[4];
            btWindowsID = BitConverter.GetBytes(iWindowsID);
            Array.Reverse(btWindowsID);
            iBodyLen += btWindowsID.Length;

            //Body Param
            int iParamLen = 0;
            int iStartDate = 0;
            int iEndDate = 0;
            byte[] btParamLen = null;
            byte[] btParamValue = null;
            byte[] btStrValue = null;
            int iParamOffset = 0;

            switch (iViewID)
            {
                case (short)ViewIDReq.SA_AuditLogView:
                    {
                        // 20 + 12 + 4 + 4 = 40.
                        iParamLen = 40;
                        btParamValue = new byte[4 + iParamLen];
                        btParamLen = BitConverter.GetBytes(iParamLen);
                        Array.Reverse(btParamLen);

                        Buffer.BlockCopy(btParamLen, 0, btParamValue, iParamOffset, btParamLen.Length);
                        iParamOffset += btParamLen.Length;

                        btStrValue = asciiEncoding.GetBytes(szParam1);
                        Buffer.BlockCopy(btStrValue, 0, btParamValue, iParamOffset, btStrValue.Length);
                        iParamOffset += 20;

                        btStrValue = asciiEncoding.GetBytes(szParam2);
                        Buffer.BlockCopy(btStrValue, 0, btParamValue, iParamOffset, btStrValue.Length);
                        iParamOffset += 12;

                        // The start date sits at payload offset 32, after both string fields.
                        iStartDate = dateStart.Year * 10000 + dateStart.Month * 100 + dateStart.Day;
                        btStrValue = BitConverter.GetBytes(iStartDate);
                        Array.Reverse(btStrValue);
                        Buffer.BlockCopy(btStrValue, 0, btParamValue, iParamOffset, btStrValue.Length);
                        iParamOffset += 4;

                        iEndDate = dateEnd.Year * 10000 + dateEnd.Month * 100 + dateEnd.Day;
                        btStrValue = BitConverter.GetBytes(iEndDate);
                        Array.Reverse(btStrValue);
                        Buffer.BlockCopy(btStrValue, 0, btParamValue, iParamOffset, btStrValue.Length);
                        iParamOffset += 4;

                        // iParamOffset is 44, the length field plus the 40-byte payload.
                        iBodyLen += iParamOffset;
                        break;
                    }
            }

            byte[] msgPacket = new byte[iBodyLen + Marshal.SizeOf(iBodyLen)];

            int iOffset = 0;

            //Compose the message packet header
            byte[] byteLen = new byte[Marshal.SizeOf(iBodyLen)];

            byteLen = BitConverter.GetBytes(iBodyLen);
            Buffer.BlockCopy(byteLen, 0, msgPacket, iOffset, byteLen.Length);
            iOffset += byteLen.Length;

            //Message ID
            msgPacket[iOffset] = btMsgID;
            iOffset += Marshal.SizeOf(btMsgID);

            msgPacket[iOffset] = btSvrID;
            iOffset += Marshal.SizeOf(btSvrID);

            //Body of the packet
            Buffer.BlockCopy(btViewID, 0, msgPacket, iOffset, btViewID.Length);
            iOffset += 2;

            msgPacket[iOffset] = btMsgCode;
            iOffset += Marshal.SizeOf(btMsgCode);

            Buffer.BlockCopy(btReqID, 0, msgPacket, iOffset, btReqID.Length);
            iOffset += 2;

            Buffer.BlockCopy(btWindowsID, 0, msgPacket, iOffset, btWindowsID.Length);
            iOffset += 4;

            Buffer.BlockCopy(btParamValue, 0, msgPacket, iOffset, btParamValue.Length);
            iOffset += btParamValue.Length;

            return msgPacket;
        }

        /// <summary>
        /// View request for the ten ranking views: a page number and a records-per-page count, each
        /// four big-endian bytes, under a length of 8. The body is 12+4+8 = 24 bytes and the packet
        /// 28.
        /// </summary>
        static public byte[] msgView(Int16 iViewID, Int16 iReqID, Int32 iWindowsID, UInt32 iPageNo, UInt32 iRecPerPage)
        {
            System.Text.ASCIIEncoding asciiEncoding = new System.Text.ASCIIEncoding();

            int iBodyLen = 0;

            byte btMsgID = Convert.ToByte(MsgID.View);
            iBodyLen += Marshal.SizeOf(btMsgID);

            byte btSvrID = 32;
            iBodyLen += Marshal.SizeOf(btSvrID);

            byte[] btViewID = new byte[2];
            btViewID = BitConverter.GetBytes(iViewID);
            Array.Reverse(btViewID);
            iBodyLen += btViewID.Length;

            byte btMsgCode = 0;
            iBodyLen += Marshal.SizeOf(btMsgCode);

            byte[] btReqID = new byte[2];
            btReqID = BitConverter.GetBytes(iReqID);
            Array.Reverse(btReqID);
            iBodyLen += btReqID.Length;

            byte[] btWindowsID = new byte[4];
            btWindowsID = BitConverter.GetBytes(iWindowsID);
            Array.Reverse(btWindowsID);
            iBodyLen += btWindowsID.Length;

            //Body Param
            int iParamLen = 0;
            byte[] btParamLen = null;
            byte[] btPageNo = null;
            byte[] btRecNo = null;
            byte[] btParamValue = null;
            int iParamOffset = 0;

            switch (iViewID)
            {
                case (short)ViewIDReq.TopGainerChangeProduct:
                case (short)ViewIDReq.TopLoserChangeProduct:
                case (short)ViewIDReq.TopGainerChgPrcntProduct:
                case (short)ViewIDReq.TopLoserChgPrcntProduct:
                case (short)ViewIDReq.TopFreqProduct:
                case (short)ViewIDReq.TopVolProduct:
                case (short)ViewIDReq.TopValProduct:
                case (short)ViewIDReq.TopFreqBroker:
                case (short)ViewIDReq.TopVolBroker:
                case (short)ViewIDReq.TopValBroker:
                    {
                        // Two four-byte unsigned numbers, page first and page size second.
                        iParamLen = 8;
                        btParamValue = new byte[4 + iParamLen];
                        btParamLen = BitConverter.GetBytes(iParamLen);
                        Array.Reverse(btParamLen);

                        Buffer.BlockCopy(btParamLen, 0, btParamValue, iParamOffset, btParamLen.Length);
                        iParamOffset += btParamLen.Length;

                        btPageNo = BitConverter.GetBytes(iPageNo);
                        Array.Reverse(btPageNo);
                        Buffer.BlockCopy(btPageNo, 0, btParamValue, iParamOffset, btPageNo.Length);
                        // The advance uses the array length, 4 for a UInt32, so page size lands at
                        // payload offset 4.
                        iParamOffset += btPageNo.Length;

                        btRecNo = BitConverter.GetBytes(iRecPerPage);
                        Array.Reverse(btRecNo);
                        Buffer.BlockCopy(btRecNo, 0, btParamValue, iParamOffset, btRecNo.Length);
                        iParamOffset += btRecNo.Length;

                        iBodyLen += iParamOffset;
                        break;
                    }

            }

            byte[] msgPacket = new byte[iBodyLen + Marshal.SizeOf(iBodyLen)];

            int iOffset = 0;

            //Compose the message packet header
            byte[] byteLen = new byte[Marshal.SizeOf(iBodyLen)];

            byteLen = BitConverter.GetBytes(iBodyLen);
            Buffer.BlockCopy(byteLen, 0, msgPacket, iOffset, byteLen.Length);
            iOffset += byteLen.Length;

            //Message ID
            msgPacket[iOffset] = btMsgID;
            iOffset += Marshal.SizeOf(btMsgID);

            msgPacket[iOffset] = btSvrID;
            iOffset += Marshal.SizeOf(btSvrID);

            //Body of the packet
            Buffer.BlockCopy(btViewID, 0, msgPacket, iOffset, btViewID.Length);
            iOffset += 2;

            msgPacket[iOffset] = btMsgCode;
            iOffset += Marshal.SizeOf(btMsgCode);

            Buffer.BlockCopy(btReqID, 0, msgPacket, iOffset, btReqID.Length);
            iOffset += 2;

            Buffer.BlockCopy(btWindowsID, 0, msgPacket, iOffset, btWindowsID.Length);
            iOffset += 4;

            Buffer.BlockCopy(btParamValue, 0, msgPacket, iOffset, btParamValue.Length);
            iOffset += btParamValue.Length;

            return msgPacket;
        }

        /// <summary>
        /// View request with a string, a signed 64-bit number and an unsigned 32-bit number.
        /// ProductTickTrade and the two order views send "code|board" (20 + 4) then the 8-byte and
        /// 4-byte numbers, 36 bytes. The three broker-tick views send a 4-byte string then the
        /// numbers, 16 bytes. CorporateAction sends one byte of the string then the numbers, 13
        /// bytes.
        /// </summary>
        static public byte[] msgView(Int16 iViewID, Int16 iReqID, Int32 iWindowsID, String szParam, Int64 iNum64, UInt32 uNum1)
        {
            System.Text.ASCIIEncoding asciiEncoding = new System.Text.ASCIIEncoding();

            int iBodyLen = 0;

            byte btMsgID = Convert.ToByte(MsgID.View);
            iBodyLen += Marshal.SizeOf(btMsgID);

            byte btSvrID = 32;
            iBodyLen += Marshal.SizeOf(btSvrID);

            byte[] btViewID = new byte[2];
            btViewID = BitConverter.GetBytes(iViewID);
            Array.Reverse(btViewID);
            iBodyLen += btViewID.Length;

            byte btMsgCode = 0;
            iBodyLen += Marshal.SizeOf(btMsgCode);

            byte[] btReqID = new byte[2];
            btReqID = BitConverter.GetBytes(iReqID);
            Array.Reverse(btReqID);
            iBodyLen += btReqID.Length;

            byte[] btWindowsID = new byte[4];
            btWindowsID = BitConverter.GetBytes(iWindowsID);
            Array.Reverse(btWindowsID);
            iBodyLen += btWindowsID.Length;

            //Body Param
            int iParamLen = 0;
            byte[] btParamLen = null;
            byte[] btParamValue = null;
            byte[] btStrValue = null;
            byte[] btInt64TempVal = null;
            int iParamOffset = 0;

            switch (iViewID)
            {
                case (short)ViewIDReq.ProductTickTrade:
                case (short)ViewIDReq.ProductOrderBuy:
                case (short)ViewIDReq.ProductOrderSell:
                    {
                        // 20 + 4 + 8 + 4 = 36.
                        iParamLen = 36;
                        btParamValue = new byte[4 + iParamLen];
                        btParamLen = BitConverter.GetBytes(iParamLen);
                        Array.Reverse(btParamLen);

                        Buffer.BlockCopy(btParamLen, 0, btParamValue, iParamOffset, btParamLen.Length);
                        iParamOffset += btParamLen.Length;

                        // The string must contain '|', or szTemp[1] throws.
                        String[] szTemp = szParam.Split("|".ToCharArray());

                        btStrValue = asciiEncoding.GetBytes(szTemp[0]);
                        Buffer.BlockCopy(btStrValue, 0, btParamValue, iParamOffset, btStrValue.Length);
                        iParamOffset += 20;

                        btStrValue = asciiEncoding.GetBytes(szTemp[1]);
                        Buffer.BlockCopy(btStrValue, 0, btParamValue, iParamOffset, btStrValue.Length);
                        iParamOffset += 4;

                        // The Int64 takes eight big-endian bytes at payload offset 24.
                        btInt64TempVal = BitConverter.GetBytes(iNum64);
                        Array.Reverse(btInt64TempVal);
                        Buffer.BlockCopy(btInt64TempVal, 0, btParamValue, iParamOffset, btInt64TempVal.Length);
                        iParamOffset += btInt64TempVal.Length;

                        btStrValue = BitConverter.GetBytes(uNum1);
                        Array.Reverse(btStrValue);
                        Buffer.BlockCopy(btStrValue, 0, btParamValue, iParamOffset, btStrValue.Length);
                        iParamOffset += 4;

                        // The block is 40 bytes, giving a 52-byte body and a 56-byte packet.
                        iBodyLen += iParamOffset;
                        break;
                    }

                case (short)ViewIDReq.BrokerTickTrade:
                case (short)ViewIDReq.BrokerTickBuy:
                case (short)ViewIDReq.BrokerTickSell:
                    {
                        // 4 + 8 + 4 = 16.
                        iParamLen = 16;
                        btParamValue = new byte[4 + iParamLen];
                        btParamLen = BitConverter.GetBytes(iParamLen);
                        Array.Reverse(btParamLen);

                        Buffer.BlockCopy(btParamLen, 0, btParamValue, iParamOffset, btParamLen.Length);
                        iParamOffset += btParamLen.Length;

                        btStrValue = asciiEncoding.GetBytes(szParam);
                        Buffer.BlockCopy(btStrValue, 0, btParamValue, iParamOffset, btStrValue.Length);
                        iParamOffset += 4;

                        btStrValue = BitConverter.GetBytes(iNum64);
                        Array.Reverse(btStrValue);
                        Buffer.BlockCopy(btStrValue, 0, btParamValue, iParamOffset, btStrValue.Length);
                        iParamOffset += btStrValue.Length;

                        btStrValue = BitConverter.GetBytes(uNum1);
                        Array.Reverse(btStrValue);
                        Buffer.BlockCopy(btStrValue, 0, btParamValue, iParamOffset, btStrValue.Length);
                        iParamOffset += 4;

                        iBodyLen += iParamOffset;
                        break;
                    }
                case (short)ViewIDReq.CorporateAction:
                    {
                        // 1 + 8 + 4 = 13.
                        iParamLen = 13;
                        btParamValue = new byte[4 + iParamLen];
                        btParamLen = BitConverter.GetBytes(iParamLen);
                        Array.Reverse(btParamLen);

                        Buffer.BlockCopy(btParamLen, 0, btParamValue, iParamOffset, btParamLen.Length);
                        iParamOffset += btParamLen.Length;

                        btStrValue = asciiEncoding.GetBytes(szParam);
                        Buffer.BlockCopy(btStrValue, 0, btParamValue, iParamOffset, btStrValue.Length);
                        // Only the first byte of the string fits; the offset moves by 1, so the
                        // Int64 starts at payload offset 1.
                        iParamOffset += 1;

                        btStrValue = BitConverter.GetBytes(iNum64);
                        Array.Reverse(btStrValue);
                        Buffer.BlockCopy(btStrValue, 0, btParamValue, iParamOffset, btStrValue.Length);
                        iParamOffset += btStrValue.Length;

                        btStrValue = BitConverter.GetBytes(uNum1);
                        Array.Reverse(btStrValue);
                        Buffer.BlockCopy(btStrValue, 0, btParamValue, iParamOffset, btStrValue.Length);
                        iParamOffset += 4;

                        iBodyLen += iParamOffset;
                        break;
                    }
                // These two IDs build no block in this overload. btParamValue stays null and the
                // final copy throws; their layouts are built by the overload taking a date, a last
                // number and a record count.
                case (short)ViewIDReq.ProductHistoryTrade:
                case (short)ViewIDReq.ProductHistory:
                    {
                        break;
                    }
            }

            byte[] msgPacket = new byte[iBodyLen + Marshal.SizeOf(iBodyLen)];

            int iOffset = 0;

            //Compose the message packet header
            byte[] byteLen = new byte[Marshal.SizeOf(iBodyLen)];

            byteLen = BitConverter.GetBytes(iBodyLen);
            Buffer.BlockCopy(byteLen, 0, msgPacket, iOffset, byteLen.Length);
            iOffset += byteLen.Length;

            //Message ID
            msgPacket[iOffset] = btMsgID;
            iOffset += Marshal.SizeOf(btMsgID);

            msgPacket[iOffset] = btSvrID;
            iOffset += Marshal.SizeOf(btSvrID);

            //Body of the packet
            Buffer.BlockCopy(btViewID, 0, msgPacket, iOffset, btViewID.Length);
            iOffset += 2;

            msgPacket[iOffset] = btMsgCode;
            iOffset += Marshal.SizeOf(btMsgCode);

            Buffer.BlockCopy(btReqID, 0, msgPacket, iOffset, btReqID.Length);
            iOffset += 2;

            Buffer.BlockCopy(btWindowsID, 0, msgPacket, iOffset, btWindowsID.Length);
            iOffset += 4;

            Buffer.BlockCopy(btParamValue, 0, msgPacket, iOffset, btParamValue.Length);
            iOffset += btParamValue.Length;

            return msgPacket;
        }

        /// <summary>
        /// Packs dateReq as Year×10000 + Month×100 + Day and forwards everything to the overload
        /// taking that packed date as a UInt32. Both overloads therefore produce identical bytes
        /// for the same calendar day.
        /// </summary>
        static public byte[] msgView(Int16 iViewID, Int16 iReqID, Int32 iWindowsID, String szParam, DateTime dateReq, Int64 iLastNo, UInt32 iRecsReq)
        {
            UInt32 iTempDate = Convert.ToUInt32(dateReq.Year * 10000 + dateReq.Month * 100 + dateReq.Day);

            // With the date now a UInt32, overload resolution selects the packed-date version
            // below rather than recursing into this one.
            return msgView(iViewID, iReqID, iWindowsID, szParam, iTempDate, iLastNo, iRecsReq);

        }

        /// <summary>
        /// View request for history and chart views, combining a string, a packed yyyymmdd date, a
        /// last-record number and a record count. ProductHistoryTrade sends all of them with the
        /// full eight-byte number. ProductHistory leaves the number out. ProductChart and
        /// IndicesChart send one type byte and the number cut to four bytes. BrokerHistory and
        /// IndicesHistory send string, date and count.
        /// </summary>
        static public byte[] msgView(Int16 iViewID, Int16 iReqID, Int32 iWindowsID, String szParam, UInt32 iDateReq, Int64 iLastNo, UInt32 iRecsReq)
        {
            System.Text.ASCIIEncoding asciiEncoding = new System.Text.ASCIIEncoding();

            int iBodyLen = 0;

            byte btMsgID = Convert.ToByte(MsgID.View);
            iBodyLen += Marshal.SizeOf(btMsgID);

            byte btSvrID = 32;
            iBodyLen += Marshal.SizeOf(btSvrID);

            byte[] btViewID = new byte[2];
            btViewID = BitConverter.GetBytes(iViewID);
            Array.Reverse(btViewID);
            iBodyLen += btViewID.Length;

            byte btMsgCode = 0;
            iBodyLen += Marshal.SizeOf(btMsgCode);

            byte[] btReqID = new byte[2];
            btReqID = BitConverter.GetBytes(iReqID);
            Array.Reverse(btReqID);
            iBodyLen += btReqID.Length;

            byte[] btWindowsID = new byte[4];
            btWindowsID = BitConverter.GetBytes(iWindowsID);
            Array.Reverse(btWindowsID);
            iBodyLen += btWindowsID.Length;

            //Body Param
            int iParamLen = 0;
            byte[] btParamLen = null;
            String[] szTemp = null;
            byte[] btTempVal = null;
            byte[] btDateVal = null;
            byte[] btLastNoVal = null;
            byte[] btRecVal = null;
            byte[] btUInt32Val = null;
            byte[] btParamValue = null;
            int iParamOffset = 0;

            switch (iViewID)
            {
                case (short)ViewIDReq.ProductHistoryTrade:
                    {
                        // 20 + 4 + 4 + 8 + 4 = 40.
                        iParamLen = 40;
                        btParamValue = new byte[4 + iParamLen];
                        btParamLen = BitConverter.GetBytes(iParamLen);
                        Array.Reverse(btParamLen);

                        Buffer.BlockCopy(btParamLen, 0, btParamValue, iParamOffset, btParamLen.Length);
                        iParamOffset += btParamLen.Length;

                        // The string must contain '|'; the parts fill the 20-byte code and 4-byte
                        // board fields.
                        szTemp = szParam.Split("|".ToCharArray());
                        btTempVal = asciiEncoding.GetBytes(szTemp[0]);
                        Buffer.BlockCopy(btTempVal, 0, btParamValue, iParamOffset, btTempVal.Length);
                        iParamOffset += 20;

                        btTempVal = asciiEncoding.GetBytes(szTemp[1]);
                        Buffer.BlockCopy(btTempVal, 0, btParamValue, iParamOffset, btTempVal.Length);
                        iParamOffset += 4;

                        btDateVal = BitConverter.GetBytes(iDateReq);
                        Array.Reverse(btDateVal);
                        Buffer.BlockCopy(btDateVal, 0, btParamValue, iParamOffset, btDateVal.Length);
                        iParamOffset += btDateVal.Length;

                        // The full eight-byte Int64 is sent big-endian here, unlike the chart
                        // views.
                        btLastNoVal = BitConverter.GetBytes(iLastNo);
                        Array.Reverse(btLastNoVal);
                        Buffer.BlockCopy(btLastNoVal, 0, btParamValue, iParamOffset, btLastNoVal.Length);
                        iParamOffset += btLastNoVal.Length;

                        btRecVal = BitConverter.GetBytes(iRecsReq);
                        Array.Reverse(btRecVal);
                        Buffer.BlockCopy(btRecVal, 0, btParamValue, iParamOffset, btRecVal.Length);
                        iParamOffset += btRecVal.Length;

                        // The block is 44 bytes, so the body is 56 and the packet 60.
                        iBodyLen += iParamOffset;
                        break;
                    }
                case (short)ViewIDReq.ProductHistory:
                    {
                        // 20 + 4 + 4 + 4 = 32; iLastNo is not sent for this view.
                        iParamLen = 32;
                        btParamValue = new byte[4 + iParamLen];
                        btParamLen = BitConverter.GetBytes(iParamLen);
                        Array.Reverse(btParamLen);

                        Buffer.BlockCopy(btParamLen, 0, btParamValue, iParamOffset, btParamLen.Length);
                        iParamOffset += btParamLen.Length;

                        szTemp = szParam.Split("|".ToCharArray());
                        btTempVal = asciiEncoding.GetBytes(szTemp[0]);
                        Buffer.BlockCopy(btTempVal, 0, btParamValue, iParamOffset, btTempVal.Length);
                        iParamOffset += 20;

                        btTempVal = asciiEncoding.GetBytes(szTemp[1]);
                        Buffer.BlockCopy(btTempVal, 0, btParamValue, iParamOffset, btTempVal.Length);
                        iParamOffset += 4;

                        btDateVal = BitConverter.GetBytes(iDateReq);
                        Array.Reverse(btDateVal);
                        Buffer.BlockCopy(btDateVal, 0, btParamValue, iParamOffset, btDateVal.Length);
                        iParamOffset += 4;

                        btRecVal = BitConverter.GetBytes(iRecsReq);
                        Array.Reverse(btRecVal);
                        Buffer.BlockCopy(btRecVal, 0, btParamValue, iParamOffset, btRecVal.Length);
                        iParamOffset += 4;

                        iBodyLen += iParamOffset;
                        break;
                    }
                case (short)ViewIDReq.ProductChart:
                    {
                        // 20 + 1 + 4 + 4 + 4 = 33.
                        iParamLen = 33;
                        btParamValue = new byte[4 + iParamLen];
                        btParamLen = BitConverter.GetBytes(iParamLen);
                        Array.Reverse(btParamLen);

                        Buffer.BlockCopy(btParamLen, 0, btParamValue, iParamOffset, btParamLen.Length);
                        iParamOffset += btParamLen.Length;

                        szTemp = szParam.Split("|".ToCharArray());
                        btTempVal = asciiEncoding.GetBytes(szTemp[0]);
                        Buffer.BlockCopy(btTempVal, 0, btParamValue, iParamOffset, btTempVal.Length);
                        iParamOffset += 20;

                        btTempVal = asciiEncoding.GetBytes(szTemp[1]);
                        Buffer.BlockCopy(btTempVal, 0, btParamValue, iParamOffset, btTempVal.Length);
                        // Only one byte of the part after '|' is kept.
                        iParamOffset += 1;

                        btDateVal = BitConverter.GetBytes(iDateReq);
                        Array.Reverse(btDateVal);
                        Buffer.BlockCopy(btDateVal, 0, btParamValue, iParamOffset, btDateVal.Length);
                        iParamOffset += btDateVal.Length;

                        // The cast keeps only the low 32 bits of iLastNo, so values above
                        // 4294967295 wrap before being sent.
                        btUInt32Val = BitConverter.GetBytes((UInt32)iLastNo);
                        Array.Reverse(btUInt32Val);
                        Buffer.BlockCopy(btUInt32Val, 0, btParamValue, iParamOffset, btUInt32Val.Length);
                        iParamOffset += btUInt32Val.Length;

                        btRecVal = BitConverter.GetBytes(iRecsReq);
                        Array.Reverse(btRecVal);
                        Buffer.BlockCopy(btRecVal, 0, btParamValue, iParamOffset, btRecVal.Length);
                        iParamOffset += btRecVal.Length;

                        iBodyLen += iParamOffset;
                        break;
                    }
                case (short)ViewIDReq.BrokerHistory:
                    {
                        // 4 + 4 + 4 = 12.
                        iParamLen = 12;
                        btParamValue = new byte[4 + iParamLen];
                        btParamLen = BitConverter.GetBytes(iParamLen);
                        Array.Reverse(btParamLen);

                        Buffer.BlockCopy(btParamLen, 0, btParamValue, iParamOffset, btParamLen.Length);
                        iParamOffset += btParamLen.Length;

                        btTempVal = asciiEncoding.GetBytes(szParam);
                        Buffer.BlockCopy(btTempVal, 0, btParamValue, iParamOffset, btTempVal.Length);
                        iParamOffset += 4;

                        btDateVal = BitConverter.GetBytes(iDateReq);
                        Array.Reverse(btDateVal);
                        Buffer.BlockCopy(btDateVal, 0, btParamValue, iParamOffset, btDateVal.Length);
                        iParamOffset += btDateVal.Length;

                        btRecVal = BitConverter.GetBytes(iRecsReq);
                        Array.Reverse(btRecVal);
                        Buffer.BlockCopy(btRecVal, 0, btParamValue, iParamOffset, btRecVal.Length);
                        iParamOffset += btRecVal.Length;

                        iBodyLen += iParamOffset;
                        break;
                    }
                case (short)ViewIDReq.IndicesHistory:
                    {
                        // 12 + 4 + 4 = 20.
                        iParamLen = 20;
                        btParamValue = new byte[4 + iParamLen];
                        btParamLen = BitConverter.GetBytes(iParamLen);
                        Array.Reverse(btParamLen);

                        Buffer.BlockCopy(btParamLen, 0, btParamValue, iParamOffset, btParamLen.Length);
                        iParamOffset += btParamLen.Length;

                        btTempVal = asciiEncoding.GetBytes(szParam);
                        Buffer.BlockCopy(btTempVal, 0, btParamValue, iParamOffset, btTempVal.Length);
                        iParamOffset += 12;

                        btDateVal = BitConverter.GetBytes(iDateReq);
                        Array.Reverse(btDateVal);
                        Buffer.BlockCopy(btDateVal, 0, btParamValue, iParamOffset, btDateVal.Length);
                        iParamOffset += btDateVal.Length;

                        btRecVal = BitConverter.GetBytes(iRecsReq);
                        Array.Reverse(btRecVal);
                        Buffer.BlockCopy(btRecVal, 0, btParamValue, iParamOffset, btRecVal.Length);
                        iParamOffset += btRecVal.Length;

                        iBodyLen += iParamOffset;
                        break;
                    }
                case (short)ViewIDReq.IndicesChart:
                    {
                        // 12 + 1 + 4 + 4 + 4 = 25.
                        iParamLen = 25;
                        btParamValue = new byte[4 + iParamLen];
                        btParamLen = BitConverter.GetBytes(iParamLen);
                        Array.Reverse(btParamLen);

                        Buffer.BlockCopy(btParamLen, 0, btParamValue, iParamOffset, btParamLen.Length);
                        iParamOffset += btParamLen.Length;

                        szTemp = szParam.Split("|".ToCharArray());
                        btTempVal = asciiEncoding.GetBytes(szTemp[0]);
                        Buffer.BlockCopy(btTempVal, 0, btParamValue, iParamOffset, btTempVal.Length);
                        iParamOffset += 12;

                        btTempVal = asciiEncoding.GetBytes(szTemp[1]);
                        Buffer.BlockCopy(btTempVal, 0, btParamValue, iParamOffset, btTempVal.Length);
                        iParamOffset += 1;

                        btDateVal = BitConverter.GetBytes(iDateReq);
                        Array.Reverse(btDateVal);
                        Buffer.BlockCopy(btDateVal, 0, btParamValue, iParamOffset, btDateVal.Length);
                        iParamOffset += btDateVal.Length;

                        // As in ProductChart, only the low 32 bits of the last number are sent.
                        btLastNoVal = BitConverter.GetBytes((UInt32)iLastNo);
                        Array.Reverse(btLastNoVal);
                        Buffer.BlockCopy(btLastNoVal, 0, btParamValue, iParamOffset, btLastNoVal.Length);
                        iParamOffset += btLastNoVal.Length;

                        btRecVal = BitConverter.GetBytes(iRecsReq);
                        Array.Reverse(btRecVal);
                        Buffer.BlockCopy(btRecVal, 0, btParamValue, iParamOffset, btRecVal.Length);
                        iParamOffset += btRecVal.Length;

                        iBodyLen += iParamOffset;
                        break;
                    }
                // No block is built here for these IDs; their layout comes from the overload
                // taking a string, an Int64 and a UInt32, and calling this overload with them
                // leaves btParamValue null.
                case (short)ViewIDReq.ProductOrderBuy:
                case (short)ViewIDReq.ProductOrderSell:
                    {
                        break;
                    }
            }

            byte[] msgPacket = new byte[iBodyLen + Marshal.SizeOf(iBodyLen)];

            int iOffset = 0;

            //Compose the message packet header
            byte[] byteLen = new byte[Marshal.SizeOf(iBodyLen)];

            byteLen = BitConverter.GetBytes(iBodyLen);
            Buffer.BlockCopy(byteLen, 0, msgPacket, iOffset, byteLen.Length);
            iOffset += byteLen.Length;

            //Message ID
            msgPacket[iOffset] = btMsgID;
            iOffset += Marshal.SizeOf(btMsgID);

            msgPacket[iOffset] = btSvrID;
            iOffset += Marshal.SizeOf(btSvrID);

            //Body of the packet
            Buffer.BlockCopy(btViewID, 0, msgPacket, iOffset, btViewID.Length);
            iOffset += 2;

            msgPacket[iOffset] = btMsgCode;
            iOffset += Marshal.SizeOf(btMsgCode);

            Buffer.BlockCopy(btReqID, 0, msgPacket, iOffset, btReqID.Length);
            iOffset += 2;

            Buffer.BlockCopy(btWindowsID, 0, msgPacket, iOffset, btWindowsID.Length);
            iOffset += 4;

            Buffer.BlockCopy(btParamValue, 0, msgPacket, iOffset, btParamValue.Length);
            iOffset += btParamValue.Length;

            return msgPacket;
        }

        /// <summary>
        /// View request for announcements and news, carrying an item ID and a record count.
        /// AnnouncementList sends an empty block. The three detail views send the eight-byte ID
        /// (length 8). IDXNewsList and NewsList send the ID and a four-byte count (length 12).
        /// </summary>
        static public byte[] msgView(Int16 iViewID, Int16 iReqID, Int32 iWindowsID, Int64 iIDAnnNews, UInt32 iRecsReq)
        {
            System.Text.ASCIIEncoding asciiEncoding = new System.Text.ASCIIEncoding();

            int iBodyLen = 0;

            byte btMsgID = Convert.ToByte(MsgID.View);
            iBodyLen += Marshal.SizeOf(btMsgID);

            byte btSvrID = 32;
            iBodyLen += Marshal.SizeOf(btSvrID);

            byte[] btViewID = new byte[2];
            btViewID = BitConverter.GetBytes(iViewID);
            Array.Reverse(btViewID);
            iBodyLen += btViewID.Length;

            byte btMsgCode = 0;
            iBodyLen += Marshal.SizeOf(btMsgCode);

            byte[] btReqID = new byte[2];
            btReqID = BitConverter.GetBytes(iReqID);
            Array.Reverse(btReqID);
            iBodyLen += btReqID.Length;

            byte[] btWindowsID = new byte[4];
            btWindowsID = BitConverter.GetBytes(iWindowsID);
            Array.Reverse(btWindowsID);
            iBodyLen += btWindowsID.Length;

            //Body Param
            int iParamLen = 0;
            byte[] btParamLen = null;
            byte[] btParamValue = null;
            byte[] btIDAnnNews = null;
            byte[] btRecsReq = null;
            int iParamOffset = 0;

            switch (iViewID)
            {
                case (short)ViewIDReq.AnnouncementList:
                    {
                        // No parameters, so the block is only the four-byte zero length and the
                        // body is 16 bytes.
                        iParamLen = 0;

                        btParamValue = new byte[4 + iParamLen];
                        btParamLen = BitConverter.GetBytes(iParamLen);
                        Array.Reverse(btParamLen);

                        Buffer.BlockCopy(btParamLen, 0, btParamValue, iParamOffset, btParamLen.Length);
                        iParamOffset += btParamLen.Length;

                        iBodyLen += iParamOffset;
                        break;
                    }
                case (short)ViewIDReq.AnnouncementDetail:
                case (short)ViewIDReq.IDXNewsDetail:
                case (short)ViewIDReq.NewsDetail:
                    {
                        // The item ID alone, eight big-endian bytes.
                        iParamLen = 8;

                        btParamValue = new byte[4 + iParamLen];
                        btParamLen = BitConverter.GetBytes(iParamLen);
                        Array.Reverse(btParamLen);

                        Buffer.BlockCopy(btParamLen, 0, btParamValue, iParamOffset, btParamLen.Length);
                        iParamOffset += btParamLen.Length;

                        btIDAnnNews = BitConverter.GetBytes(iIDAnnNews);
                        Array.Reverse(btIDAnnNews);
                        Buffer.BlockCopy(btIDAnnNews, 0, btParamValue, iParamOffset, btIDAnnNews.Length);
                        iParamOffset += btIDAnnNews.Length;

                        iBodyLen += iParamOffset;
                        break;
                    }
                case (short)ViewIDReq.IDXNewsList:
                case (short)ViewIDReq.NewsList:
                    {
                        // 8-byte ID plus 4-byte count; the block is 16 bytes, so the body is 28
                        // and the packet 32.
                        iParamLen = 12;

                        btParamValue = new byte[4 + iParamLen];
                        btParamLen = BitConverter.GetBytes(iParamLen);
                        Array.Reverse(btParamLen);

                        Buffer.BlockCopy(btParamLen, 0, btParamValue, iParamOffset, btParamLen.Length);
                        iParamOffset += btParamLen.Length;

                        btIDAnnNews = BitConverter.GetBytes(iIDAnnNews);
                        Array.Reverse(btIDAnnNews);
                        Buffer.BlockCopy(btIDAnnNews, 0, btParamValue, iParamOffset, btIDAnnNews.Length);
                        iParamOffset += btIDAnnNews.Length;

                        btRecsReq = BitConverter.GetBytes(iRecsReq);
                        Array.Reverse(btRecsReq);
                        Buffer.BlockCopy(btRecsReq, 0, btParamValue, iParamOffset, btRecsReq.Length);
                        iParamOffset += btRecsReq.Length;

                        iBodyLen += iParamOffset;
                        break;
                    }
            }

            byte[] msgPacket = new byte[iBodyLen + Marshal.SizeOf(iBodyLen)];

            int iOffset = 0;

            //Compose the message packet header
            byte[] byteLen = new byte[Marshal.SizeOf(iBodyLen)];

            byteLen = BitConverter.GetBytes(iBodyLen);
            Buffer.BlockCopy(byteLen, 0, msgPacket, iOffset, byteLen.Length);
            iOffset += byteLen.Length;

            //Message ID
            msgPacket[iOffset] = btMsgID;
            iOffset += Marshal.SizeOf(btMsgID);

            msgPacket[iOffset] = btSvrID;
            iOffset += Marshal.SizeOf(btSvrID);

            //Body of the packet
            Buffer.BlockCopy(btViewID, 0, msgPacket, iOffset, btViewID.Length);
            iOffset += 2;

            msgPacket[iOffset] = btMsgCode;
            iOffset += Marshal.SizeOf(btMsgCode);

            Buffer.BlockCopy(btReqID, 0, msgPacket, iOffset, btReqID.Length);
            iOffset += 2;

            Buffer.BlockCopy(btWindowsID, 0, msgPacket, iOffset, btWindowsID.Length);
            iOffset += 4;

            Buffer.BlockCopy(btParamValue, 0, msgPacket, iOffset, btParamValue.Length);
            iOffset += btParamValue.Length;

            return msgPacket;
        }

        /// <summary>
        /// View request for NewsSearch. Under a length of 94 it sends a 64-byte keyword, a 10-byte
        /// source, a start and end date packed as yyyymmdd, an eight-byte last news ID and a
        /// four-byte record count. The body is 12+4+94 = 110 bytes and the packet 114.
        /// </summary>
        static public byte[] msgView(Int16 iViewID, Int16 iReqID, Int32 iWindowsID, String szKeyword, String szSource, DateTime dateStart, DateTime dateEnd, Int64 iLastNewsID, UInt32 iRecsReq)
        {
            System.Text.ASCIIEncoding asciiEncoding = new System.Text.ASCIIEncoding();

            int iBodyLen = 0;

            byte btMsgID = Convert.ToByte(MsgID.View);
            iBodyLen += Marshal.SizeOf(btMsgID);

            byte btSvrID = 32;
            iBodyLen += Marshal.SizeOf(btSvrID);

            byte[] btViewID = new byte[2];
            btViewID = BitConverter.GetBytes(iViewID);
            Array.Reverse(btViewID);
            iBodyLen += btViewID.Length;

            byte btMsgCode = 0;
            iBodyLen += Marshal.SizeOf(btMsgCode);

            byte[] btReqID = new byte[2];
            btReqID = BitConverter.GetBytes(iReqID);
            Array.Reverse(btReqID);
            iBodyLen += btReqID.Length;

            byte[] btWindowsID = new byte[4];
            btWindowsID = BitConverter.GetBytes(iWindowsID);
            Array.Reverse(btWindowsID);
            iBodyLen += btWindowsID.Length;

            //Body Param
            int iParamLen = 0;
            UInt32 uStartDate = 0;
            UInt32 uEndDate = 0;
            byte[] btParamLen = null;
            byte[] btKeyword = null;
            byte[] btSource = null;
            byte[] btStartDate = null;
            byte[] btEndDate = null;
            byte[] btLastNewsID = null;
            byte[] btRecsReq = null;
            byte[] btParamValue = null;
            int iParamOffset = 0;

            switch (iViewID)
            {
                case (short)ViewIDReq.NewsSearch:
                    {
                        // 64 + 10 + 4 + 4 + 8 + 4 = 94.
                        iParamLen = 94;

                        btParamValue = new byte[4 + iParamLen];
                        btParamLen = BitConverter.GetBytes(iParamLen);
                        Array.Reverse(btParamLen);

                        Buffer.BlockCopy(btParamLen, 0, btParamValue, iParamOffset, btParamLen.Length);
                        iParamOffset += btParamLen.Length;

                        btKeyword = asciiEncoding.GetBytes(szKeyword);
                        Buffer.BlockCopy(btKeyword, 0, btParamValue, iParamOffset, btKeyword.Length);
                        // The keyword field is a fixed 64 bytes, and shorter text is NUL-padded.
                        iParamOffset += 64;

                        btSource = asciiEncoding.GetBytes(szSource);
                        Buffer.BlockCopy(btSource, 0, btParamValue, iParamOffset, btSource.Length);
                        // The source field is a fixed 10 bytes.
                        iParamOffset += 10;

                        // A DateTime left at its default has year 1. Such a date is sent as 0
                        // instead of the packed number, leaving the start unbounded.
                        if (dateStart.Year == 1)
                            uStartDate = 0;
                        else
                            uStartDate = Convert.ToUInt32(dateStart.Year * 10000 + dateStart.Month * 100 + dateStart.Day);

                        btStartDate = BitConverter.GetBytes(uStartDate);
                        Array.Reverse(btStartDate);
                        Buffer.BlockCopy(btStartDate, 0, btParamValue, iParamOffset, btStartDate.Length);
                        iParamOffset += btStartDate.Length;

                        // The same zero rule applies to the end date.
                        if (dateEnd.Year == 1)
                            uEndDate = 0;
                        else
                            uEndDate = Convert.ToUInt32(dateEnd.Year * 10000 + dateEnd.Month * 100 + dateEnd.Day);

                        btEndDate = BitConverter.GetBytes(uEndDate);
                        Array.Reverse(btEndDate);
                        Buffer.BlockCopy(btEndDate, 0, btParamValue, iParamOffset, btEndDate.Length);
                        iParamOffset += btEndDate.Length;

                        // The eight-byte last news ID sits at payload offset 82.
                        btLastNewsID = BitConverter.GetBytes(iLastNewsID);
                        Array.Reverse(btLastNewsID);
                        Buffer.BlockCopy(btLastNewsID, 0, btParamValue, iParamOffset, btLastNewsID.Length);
                        iParamOffset += btLastNewsID.Length;

                        btRecsReq = BitConverter.GetBytes(iRecsReq);
                        Array.Reverse(btRecsReq);
                        Buffer.BlockCopy(btRecsReq, 0, btParamValue, iParamOffset, btRecsReq.Length);
                        iParamOffset += btRecsReq.Length;

                        iBodyLen += iParamOffset;
                        break;
                    }
            }

            byte[] msgPacket = new byte[iBodyLen + Marshal.SizeOf(iBodyLen)];

            int iOffset = 0;

            //Compose the message packet header
            byte[] byteLen = new byte[Marshal.SizeOf(iBodyLen)];

            byteLen = BitConverter.GetBytes(iBodyLen);
            Buffer.BlockCopy(byteLen, 0, msgPacket, iOffset, byteLen.Length);
            iOffset += byteLen.Length;

            //Message ID
            msgPacket[iOffset] = btMsgID;
            iOffset += Marshal.SizeOf(btMsgID);

            msgPacket[iOffset] = btSvrID;
            iOffset += Marshal.SizeOf(btSvrID);

            //Body of the packet
            Buffer.BlockCopy(btViewID, 0, msgPacket, iOffset, btViewID.Length);
            iOffset += 2;

            msgPacket[iOffset] = btMsgCode;
            iOffset += Marshal.SizeOf(btMsgCode);

            Buffer.BlockCopy(btReqID, 0, msgPacket, iOffset, btReqID.Length);
            iOffset += 2;

            Buffer.BlockCopy(btWindowsID, 0, msgPacket, iOffset, btWindowsID.Length);
            iOffset += 4;

            Buffer.BlockCopy(btParamValue, 0, msgPacket, iOffset, btParamValue.Length);
            iOffset += btParamValue.Length;

            return msgPacket;
        }

        /// <summary>
        /// View request for SA_AnnouncementInput. It sends start and end dates packed as yyyymmdd,
        /// a 255-byte title, the content length and then the content itself. The payload length is
        /// therefore 267 plus uContLength.
        /// </summary>
        static public byte[] msgView(Int16 iViewID, Int16 iReqID, Int32 iWindowsID, DateTime dateStart, DateTime dateEnd, String szTitle, UInt32 uContLength, String szContent)
        {
            System.Text.ASCIIEncoding asciiEncoding = new System.Text.ASCIIEncoding();

            int iBodyLen = 0;

            byte btMsgID = Convert.ToByte(MsgID.View);
            iBodyLen += Marshal.SizeOf(btMsgID);

            byte btSvrID = 32;
            iBodyLen += Marshal.SizeOf(btSvrID);

            byte[] btViewID = new byte[2];
            btViewID = BitConverter.GetBytes(iViewID);
            Array.Reverse(btViewID);
            iBodyLen += btViewID.Length;

            byte btMsgCode = 0;
            iBodyLen += Marshal.SizeOf(btMsgCode);

            byte[] btReqID = new byte[2];
            btReqID = BitConverter.GetBytes(iReqID);
            Array.Reverse(btReqID);
            iBodyLen += btReqID.Length;

            byte[] btWindowsID = new byte[4];
            btWindowsID = BitConverter.GetBytes(iWindowsID);
            Array.Reverse(btWindowsID);
            iBodyLen += btWindowsID.Length;

            //Body Param
            int iParamLen = 0;
            UInt32 uStartDate = 0;
            UInt32 uEndDate = 0;
            byte[] btParamLen = null;
            byte[] btStartDate = null;
            byte[] btEndDate = null;
            byte[] btTitle = null;
            byte[] btContLength = null;
            byte[] btContent = null;
            byte[] btParamValue = null;
            int iParamOffset = 0;

            switch (iViewID)
            {
                case (short)ViewIDReq.SA_AnnouncementInput:
                    {
                        // 4 + 4 + 255 + 4 = 267 fixed bytes plus the content. With uContLength 100
                        // the payload is 367, the block 371, the body 383 and the packet 387.
                        iParamLen = 267 + (int)uContLength;

                        btParamValue = new byte[4 + iParamLen];
                        btParamLen = BitConverter.GetBytes(iParamLen);
                        Array.Reverse(btParamLen);

                        Buffer.BlockCopy(btParamLen, 0, btParamValue, iParamOffset, btParamLen.Length);
                        iParamOffset += btParamLen.Length;

                        // The dates are sent as given; there is no year-1 check here, unlike
                        // NewsSearch.
                        uStartDate = Convert.ToUInt32(dateStart.Year * 10000 + dateStart.Month * 100 + dateStart.Day);
                        btStartDate = BitConverter.GetBytes(uStartDate);
                        Array.Reverse(btStartDate);
                        Buffer.BlockCopy(btStartDate, 0, btParamValue, iParamOffset, btStartDate.Length);
                        iParamOffset += btStartDate.Length;

                        uEndDate = Convert.ToUInt32(dateEnd.Year * 10000 + dateEnd.Month * 100 + dateEnd.Day);
                        btEndDate = BitConverter.GetBytes(uEndDate);
                        Array.Reverse(btEndDate);
                        Buffer.BlockCopy(btEndDate, 0, btParamValue, iParamOffset, btEndDate.Length);
                        iParamOffset += btEndDate.Length;

                        btTitle = asciiEncoding.GetBytes(szTitle);
                        Buffer.BlockCopy(btTitle, 0, btParamValue, iParamOffset, btTitle.Length);
                        // The title field is a fixed 255 bytes, so the content length lands at
                        // payload offset 263.
                        iParamOffset += 255;

                        // The stated content length goes out big-endian right before the content.
                        btContLength = BitConverter.GetBytes(uContLength);
                        Array.Reverse(btContLength);
                        Buffer.BlockCopy(btContLength, 0, btParamValue, iParamOffset, btContLength.Length);
                        iParamOffset += btContLength.Length;

                        btContent = asciiEncoding.GetBytes(szContent);
                        // The content text must encode to no more than uContLength bytes. Fewer
                        // bytes leave zeros; more bytes throw because they would pass the end of
                        // the block.
                        Buffer.BlockCopy(btContent, 0, btParamValue, iParamOffset, btContent.Length);
                        // The offset advances by the declared length, not by the text's byte
                        // count, so the block size matches the announced length.
                        iParamOffset += (int)uContLength;

                        iBodyLen += iParamOffset;
                        break;
                    }

            }

            byte[] msgPacket = new byte[iBodyLen + Marshal.SizeOf(iBodyLen)];

            int iOffset = 0;

            //Compose the message packet header
            byte[] byteLen = new byte[Marshal.SizeOf(iBodyLen)];

            byteLen = BitConverter.GetBytes(iBodyLen);
            Buffer.BlockCopy(byteLen, 0, msgPacket, iOffset, byteLen.Length);
            iOffset += byteLen.Length;

            //Message ID
            msgPacket[iOffset] = btMsgID;
            iOffset += Marshal.SizeOf(btMsgID);

            msgPacket[iOffset] = btSvrID;
            iOffset += Marshal.SizeOf(btSvrID);

            //Body of the packet
            Buffer.BlockCopy(btViewID, 0, msgPacket, iOffset, btViewID.Length);
            iOffset += 2;

            msgPacket[iOffset] = btMsgCode;
            iOffset += Marshal.SizeOf(btMsgCode);

            Buffer.BlockCopy(btReqID, 0, msgPacket, iOffset, btReqID.Length);
            iOffset += 2;

            Buffer.BlockCopy(btWindowsID, 0, msgPacket, iOffset, btWindowsID.Length);
            iOffset += 4;

            Buffer.BlockCopy(btParamValue, 0, msgPacket, iOffset, btParamValue.Length);
            iOffset += btParamValue.Length;

            return msgPacket;
        }

        /// <summary>
        /// View request with three strings and a number. NA_NewsInput sends a 255-byte title, a
        /// 10-byte source, the content length and the content (269 plus that length). SA_AddUserID
        /// and SA_ModifyUserID send a 20-byte and a 16-byte string, a four-byte number and one byte
        /// of the third string (41 bytes).
        /// </summary>
        static public byte[] msgView(Int16 iViewID, Int16 iReqID, Int32 iWindowsID, String szParam1, String szParam2, String szParam3, UInt32 uNum1)
        {
            System.Text.ASCIIEncoding asciiEncoding = new System.Text.ASCIIEncoding();

            int iBodyLen = 0;

            byte btMsgID = Convert.ToByte(MsgID.View);
            iBodyLen += Marshal.SizeOf(btMsgID);

            byte btSvrID = 32;
            iBodyLen += Marshal.SizeOf(btSvrID);

            byte[] btViewID = new byte[2];
            btViewID = BitConverter.GetBytes(iViewID);
            Array.Reverse(btViewID);
            iBodyLen += btViewID.Length;

            byte btMsgCode = 0;
            iBodyLen += Marshal.SizeOf(btMsgCode);

            byte[] btReqID = new byte[2];
            btReqID = BitConverter.GetBytes(iReqID);
            Array.Reverse(btReqID);
            iBodyLen += btReqID.Length;

            byte[] btWindowsID = new byte[4];
            btWindowsID = BitConverter.GetBytes(iWindowsID);
            Array.Reverse(btWindowsID);
            iBodyLen += btWindowsID.Length;

            //Body Param
            int iParamLen = 0;
            byte[] btParamLen = null;
            byte[] btTemp1 = null;
            byte[] btTemp2 = null;
            byte[] btTemp3 = null;
            byte[] btTemp4 = null;
            byte[] btParamValue = null;
            int iParamOffset = 0;

            switch (iViewID)
            {
                case (short)ViewIDReq.NA_NewsInput:
                    {
                        // 255 + 10 + 4 = 269 fixed bytes plus uNum1 bytes of content.
                        iParamLen = 269 + (int)uNum1;

                        btParamValue = new byte[4 + iParamLen];
                        btParamLen = BitConverter.GetBytes(iParamLen);
                        Array.Reverse(btParamLen);

                        Buffer.BlockCopy(btParamLen, 0, btParamValue, iParamOffset, btParamLen.Length);
                        iParamOffset += btParamLen.Length;

                        btTemp1 = asciiEncoding.GetBytes(szParam1);
                        Buffer.BlockCopy(btTemp1, 0, btParamValue, iParamOffset, btTemp1.Length);
                        // A fixed 255-byte first field, with NUL padding for shorter text.
                        iParamOffset += 255;

                        btTemp2 = asciiEncoding.GetBytes(szParam2);
                        Buffer.BlockCopy(btTemp2, 0, btParamValue, iParamOffset, btTemp2.Length);
                        iParamOffset += 10;

                        btTemp3 = BitConverter.GetBytes(uNum1);
                        Array.Reverse(btTemp3);
                        Buffer.BlockCopy(btTemp3, 0, btParamValue, iParamOffset, btTemp3.Length);
                        iParamOffset += btTemp3.Length;

                        btTemp4 = asciiEncoding.GetBytes(szParam3);
                        Buffer.BlockCopy(btTemp4, 0, btParamValue, iParamOffset, btTemp4.Length);
                        // The content must encode to at most uNum1 bytes; the offset moves by the
                        // declared length.
                        iParamOffset += (int)uNum1;

                        iBodyLen += iParamOffset;
                        break;
                    }
                case (short)ViewIDReq.SA_AddUserID:
                case (short)ViewIDReq.SA_ModifyUserID:
                    {
                        // 20 + 16 + 4 + 1 = 41.
                        iParamLen = 41;

                        btParamValue = new byte[4 + iParamLen];
                        btParamLen = BitConverter.GetBytes(iParamLen);
                        Array.Reverse(btParamLen);

                        Buffer.BlockCopy(btParamLen, 0, btParamValue, iParamOffset, btParamLen.Length);
                        iParamOffset += btParamLen.Length;

                        btTemp1 = asciiEncoding.GetBytes(szParam1);
                        Buffer.BlockCopy(btTemp1, 0, btParamValue, iParamOffset, btTemp1.Length);
                        iParamOffset += 20;

                        btTemp2 = asciiEncoding.GetBytes(szParam2);
                        Buffer.BlockCopy(btTemp2, 0, btParamValue, iParamOffset, btTemp2.Length);
                        // The second string field is 16 bytes wide here, not the 12 used
                        // elsewhere.
                        iParamOffset += 16;

                        btTemp3 = BitConverter.GetBytes(uNum1);
                        Array.Reverse(btTemp3);
                        Buffer.BlockCopy(btTemp3, 0, btParamValue, iParamOffset, btTemp3.Length);
                        iParamOffset += btTemp3.Length;

                        btTemp4 = asciiEncoding.GetBytes(szParam3);
                        Buffer.BlockCopy(btTemp4, 0, btParamValue, iParamOffset, btTemp4.Length);
                        // Only the first byte of the third string is kept.
                        iParamOffset += 1;

                        iBodyLen += iParamOffset;
                        break;
                    }
                // No block is built for this ID here; its layout comes from the two-string
                // overload, and calling this one with it leaves btParamValue null.
                case (short)ViewIDReq.SA_AddAccount:
                    {
                        break;
                    }

            }

            byte[] msgPacket = new byte[iBodyLen + Marshal.SizeOf(iBodyLen)];

            int iOffset = 0;

            //Compose the message packet header
            byte[] byteLen = new byte[Marshal.SizeOf(iBodyLen)];

            byteLen = BitConverter.GetBytes(iBodyLen);
            Buffer.BlockCopy(byteLen, 0, msgPacket, iOffset, byteLen.Length);
            iOffset += byteLen.Length;

            //Message ID
            msgPacket[iOffset] = btMsgID;
            iOffset += Marshal.SizeOf(btMsgID);

            msgPacket[iOffset] = btSvrID;
            iOffset += Marshal.SizeOf(btSvrID);

            //Body of the packet
            Buffer.BlockCopy(btViewID, 0, msgPacket, iOffset, btViewID.Length);
            iOffset += 2;

            msgPacket[iOffset] = btMsgCode;
            iOffset += Marshal.SizeOf(btMsgCode);

            Buffer.BlockCopy(btReqID, 0, msgPacket, iOffset, btReqID.Length);
            iOffset += 2;

            Buffer.BlockCopy(btWindowsID, 0, msgPacket, iOffset, btWindowsID.Length);
            iOffset += 4;

            Buffer.BlockCopy(btParamValue, 0, msgPacket, iOffset, btParamValue.Length);
            iOffset += btParamValue.Length;

            return msgPacket;
        }

        /// <summary>
        /// View request for NA_CorporateActionAdd. Under a length of 297 it sends a 20-byte string,
        /// one byte of a second string, an eight-byte big-endian double, three packed yyyymmdd
        /// dates and a 256-byte third string. The body is 12+4+297 = 313 bytes and the packet 317.
        /// </summary>
        static public byte[] msgView(Int16 iViewID, Int16 iReqID, Int32 iWindowsID, String szParam1, String szParam2, String szParam3, Double dbNum1, DateTime dateParam1, DateTime dateParam2, DateTime dateParam3)
        {
            System.Text.ASCIIEncoding asciiEncoding = new System.Text.ASCIIEncoding();

            int iBodyLen = 0;

            byte btMsgID = Convert.ToByte(MsgID.View);
            iBodyLen += Marshal.SizeOf(btMsgID);

            byte btSvrID = 32;
            iBodyLen += Marshal.SizeOf(btSvrID);

            byte[] btViewID = new byte[2];
            btViewID = BitConverter.GetBytes(iViewID);
            Array.Reverse(btViewID);
            iBodyLen += btViewID.Length;

            byte btMsgCode = 0;
            iBodyLen += Marshal.SizeOf(btMsgCode);

            byte[] btReqID = new byte[2];
            btReqID = BitConverter.GetBytes(iReqID);
            Array.Reverse(btReqID);
            iBodyLen += btReqID.Length;

            byte[] btWindowsID = new byte[4];
            btWindowsID = BitConverter.GetBytes(iWindowsID);
            Array.Reverse(btWindowsID);
            iBodyLen += btWindowsID.Length;

            //Body Param
            int iParamLen = 0;
            UInt32 uDate = 0;
            byte[] btParamLen = null;
            byte[] btTemp1 = null;
            byte[] btTemp2 = null;
            byte[] btTemp3 = null;
            byte[] btPubDate = null;
            byte[] btEffDateStart = null;
            byte[] btEffDateEnd = null;
            byte[] btParamValue = null;
            int iParamOffset = 0;

            switch (iViewID)
            {
                case (short)ViewIDReq.NA_CorporateActionAdd:
                    {
                        // 20 + 1 + 8 + 4 + 4 + 4 + 256 = 297.
                        iParamLen = 297;

                        btParamValue = new byte[4 + iParamLen];
                        btParamLen = BitConverter.GetBytes(iParamLen);
                        Array.Reverse(btParamLen);

                        Buffer.BlockCopy(btParamLen, 0, btParamValue, iParamOffset, btParamLen.Length);
                        iParamOffset += btParamLen.Length;

                        btTemp1 = asciiEncoding.GetBytes(szParam1);
                        Buffer.BlockCopy(btTemp1, 0, btParamValue, iParamOffset, btTemp1.Length);
                        iParamOffset += 20;

                        btTemp2 = asciiEncoding.GetBytes(szParam2);
                        Buffer.BlockCopy(btTemp2, 0, btParamValue, iParamOffset, btTemp2.Length);
                        // Only the first byte of the second string is kept, so the double starts
                        // at payload offset 21.
                        iParamOffset += 1;

                        // The double's eight IEEE 754 bytes are reversed to big-endian like the
                        // integers; GetDouble reverses them back.
                        btTemp3 = BitConverter.GetBytes(dbNum1);
                        Array.Reverse(btTemp3);
                        Buffer.BlockCopy(btTemp3, 0, btParamValue, iParamOffset, btTemp3.Length);
                        iParamOffset += btTemp3.Length;

                        // The three dates come in the order dateParam1, dateParam2, dateParam3,
                        // each packed and sent big-endian.
                        uDate = Convert.ToUInt32(dateParam1.Year * 10000 + dateParam1.Month * 100 + dateParam1.Day);
                        btPubDate = BitConverter.GetBytes(uDate);
                        Array.Reverse(btPubDate);
                        Buffer.BlockCopy(btPubDate, 0, btParamValue, iParamOffset, btPubDate.Length);
                        iParamOffset += btPubDate.Length;

                        uDate = Convert.ToUInt32(dateParam2.Year * 10000 + dateParam2.Month * 100 + dateParam2.Day);
                        btEffDateStart = BitConverter.GetBytes(uDate);
                        Array.Reverse(btEffDateStart);
                        Buffer.BlockCopy(btEffDateStart, 0, btParamValue, iParamOffset, btEffDateStart.Length);
                        iParamOffset += btEffDateStart.Length;

                        uDate = Convert.ToUInt32(dateParam3.Year * 10000 + dateParam3.Month * 100 + dateParam3.Day);
                        btEffDateEnd = BitConverter.GetBytes(uDate);
                        Array.Reverse(btEffDateEnd);
                        Buffer.BlockCopy(btEffDateEnd, 0, btParamValue, iParamOffset, btEffDateEnd.Length);
                        iParamOffset += btEffDateEnd.Length;

                        // btTemp3 is reused for the third string once the double has been copied.
                        btTemp3 = asciiEncoding.GetBytes(szParam3);
                        Buffer.BlockCopy(btTemp3, 0, btParamValue, iParamOffset, btTemp3.Length);
                        // The final field is 256 bytes, so iParamOffset ends at 301, the length
                        // field plus the payload.
                        iParamOffset += 256;

                        iBodyLen += iParamOffset;
                        break;
                    }
            }

            byte[] msgPacket = new byte[iBodyLen + Marshal.SizeOf(iBodyLen)];

            int iOffset = 0;

            //Compose the message packet header
            byte[] byteLen = new byte[Marshal.SizeOf(iBodyLen)];

            byteLen = BitConverter.GetBytes(iBodyLen);
            Buffer.BlockCopy(byteLen, 0, msgPacket, iOffset, byteLen.Length);
            iOffset += byteLen.Length;

            //Message ID
            msgPacket[iOffset] = btMsgID;
            iOffset += Marshal.SizeOf(btMsgID);

            msgPacket[iOffset] = btSvrID;
            iOffset += Marshal.SizeOf(btSvrID);

            //Body of the packet
            Buffer.BlockCopy(btViewID, 0, msgPacket, iOffset, btViewID.Length);
            iOffset += 2;

            msgPacket[iOffset] = btMsgCode;
            iOffset += Marshal.SizeOf(btMsgCode);

            Buffer.BlockCopy(btReqID, 0, msgPacket, iOffset, btReqID.Length);
            iOffset += 2;

            Buffer.BlockCopy(btWindowsID, 0, msgPacket, iOffset, btWindowsID.Length);
            iOffset += 4;

            Buffer.BlockCopy(btParamValue, 0, msgPacket, iOffset, btParamValue.Length);
            iOffset += btParamValue.Length;

            return msgPacket;
        }

        /// <summary>
        /// Builds the running-trade toggle. After the length come ID 11, server byte 32 and the
        /// flag byte from cFlag, with no further body. The body is 3 bytes and the packet 7.
        /// </summary>
        static public byte[] msgSetUnsetRunningTrade(char cFlag)
        {
            System.Text.ASCIIEncoding asciiEncoding = new System.Text.ASCIIEncoding();

            int iBodyLen = 0;

            byte btMsgID = Convert.ToByte(MsgID.RunningTrade);
            iBodyLen += Marshal.SizeOf(btMsgID);

            byte btSvrID = 32;
            iBodyLen += Marshal.SizeOf(btSvrID);

            // As in msgSetUnsetAutoUpdate, a character above 255 makes Convert.ToByte throw
            // OverflowException.
            byte btFlag = Convert.ToByte(cFlag);
            iBodyLen += Marshal.SizeOf(btFlag);

            byte[] msgPacket = new byte[iBodyLen + Marshal.SizeOf(iBodyLen)];

            int iOffset = 0;

            //Compose the message packet header
            byte[] byteLen = new byte[Marshal.SizeOf(iBodyLen)];

            byteLen = BitConverter.GetBytes(iBodyLen);
            Buffer.BlockCopy(byteLen, 0, msgPacket, iOffset, byteLen.Length);
            iOffset += byteLen.Length;

            msgPacket[iOffset] = btMsgID;
            iOffset += Marshal.SizeOf(btMsgID);

            msgPacket[iOffset] = btSvrID;
            iOffset += Marshal.SizeOf(btSvrID);

            msgPacket[iOffset] = btFlag;
            iOffset += Marshal.SizeOf(btFlag);

            return msgPacket;
        }

        /// <summary>
        /// Builds a test request holding one unsigned ID. After the length come ID 5, server byte
        /// 32 and the ID as four big-endian bytes. The body is 6 bytes and the packet 10.
        /// </summary>
        static public byte[] msgTestRequest(UInt32 uTestReqID)
        {
            System.Text.ASCIIEncoding asciiEncoding = new System.Text.ASCIIEncoding();

            int iBodyLen = 0;

            byte btMsgID = Convert.ToByte(MsgID.TestRequest);
            iBodyLen += Marshal.SizeOf(btMsgID);

            byte btSvrID = 32;
            iBodyLen += Marshal.SizeOf(btSvrID);

            byte[] btTestReqID = BitConverter.GetBytes(uTestReqID);
            Array.Reverse(btTestReqID);
            iBodyLen += 4;

            // The literal 4 matches the Marshal.SizeOf(int) used by the other builders for the
            // length field.
            byte[] msgPacket = new byte[iBodyLen + 4];

            int iOffset = 0;

            //Compose the message packet header
            byte[] byteLen = new byte[4];

            byteLen = BitConverter.GetBytes(iBodyLen);
            Buffer.BlockCopy(byteLen, 0, msgPacket, iOffset, byteLen.Length);
            iOffset += byteLen.Length;

            msgPacket[iOffset] = btMsgID;
            // Single-byte fields advance by one, the same as Marshal.SizeOf on a byte elsewhere.
            iOffset++;

            msgPacket[iOffset] = btSvrID;
            iOffset++;

            Buffer.BlockCopy(btTestReqID, 0, msgPacket, iOffset, btTestReqID.Length);
            iOffset += btTestReqID.Length;

            return msgPacket;
        }

        /// <summary>
        /// Builds a file request. After the length, ID 13 and server byte 32 come three 64-byte
        /// NUL-padded ASCII fields (file path, server directory name, file name) and a four-byte
        /// big-endian count that is always 0 here. The body is 1+1+64+64+64+4 = 198 bytes and the
        /// packet 202.
        /// </summary>
        static public byte[] msgPatchFile(String szFilePath, String szSvrDirName, String szFileName)
        {
            System.Text.ASCIIEncoding asciiEncoding = new System.Text.ASCIIEncoding();

            int iBodyLen = 0;

            byte btMsgID = Convert.ToByte(MsgID.PatchFile);
            iBodyLen += Marshal.SizeOf(btMsgID);

            byte btSvrID = 32;
            iBodyLen += Marshal.SizeOf(btSvrID);

            byte[] btFilePath = asciiEncoding.GetBytes(szFilePath);
            // Each text field counts a fixed 64 bytes whatever its length.
            iBodyLen += 64;

            byte[] btOneSvrFileDir = asciiEncoding.GetBytes(szSvrDirName);
            iBodyLen += 64;

            byte[] btFileName = asciiEncoding.GetBytes(szFileName);
            iBodyLen += 64;

            UInt32 itemp = 0;
            // The count field is always zero in this request; reversing zero bytes changes
            // nothing, but it keeps the big-endian convention.
            byte[] byteTotalPacket = BitConverter.GetBytes(itemp);
            Array.Reverse(byteTotalPacket);
            iBodyLen += 4;

            // 198 body bytes plus four gives 202.
            byte[] msgPacket = new byte[iBodyLen + 4];

            int iOffset = 0;

            //Compose the message packet header
            byte[] byteLen = new byte[4];

            byteLen = BitConverter.GetBytes(iBodyLen);
            Buffer.BlockCopy(byteLen, 0, msgPacket, iOffset, byteLen.Length);
            iOffset += byteLen.Length;

            msgPacket[iOffset] = btMsgID;
            iOffset++;

            msgPacket[iOffset] = btSvrID;
            iOffset++;

            // Text shorter than 64 bytes leaves zeros in the rest of the field. Longer text runs
            // into the next field, or throws at the end of the packet.
            Buffer.BlockCopy(btFilePath, 0, msgPacket, iOffset, btFilePath.Length);
            iOffset += 64;

            Buffer.BlockCopy(btOneSvrFileDir, 0, msgPacket, iOffset, btOneSvrFileDir.Length);
            iOffset += 64;

            Buffer.BlockCopy(btFileName, 0, msgPacket, iOffset, btFileName.Length);
            iOffset += 64;

            // The zero count closes the packet at offset 198 + 4 = 202.
            Buffer.BlockCopy(byteTotalPacket, 0, msgPacket, iOffset, byteTotalPacket.Length);
            iOffset += byteTotalPacket.Length;

            return msgPacket;
        }
    }
}
