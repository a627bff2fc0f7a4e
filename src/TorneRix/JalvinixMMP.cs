/*
 * Builds JalvinixMMP request frames, sends them over UDP, TCP or a serial OST link, and matches
 * each reply to its request by a 6-bit sequence id and a transaction code. BlockWriteRequest and
 * BlockReadRequest do the I/O through the shared byaryTx and byaryRx buffers. Each public method
 * takes objLock, checks bIsOpen and encodes its values big-endian for one of these two methods,
 * then decodes any reply from byaryRx. Failures return negative codes and set the bCommFault,
 * bProtocolFault and bArgumentFault flags and sFaultMessage. Reads can be answered from a
 * per-device cache keyed by address and length, and a successful write marks that cache stale.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Pelsarix.SerialCommunications;
using Pelsarix.Ip4;

namespace Pelsarix.TorneRix
{
/// <summary>
/// Implements JalvinixMMP Remote Control Protocol.  Provides all the functions needed to manage and communicate with a remote machine
/// using RS-232, TCP or UDP.
/// </summary>
public partial class JalvinixMMP
    {
        #region InternalVariables
        /// <summary>
        /// Every public method below that talks to the target holds this lock for its whole
        /// exchange, because the transmit and receive buffers, the sequence id and the fault fields
        /// are shared by all calls on one object. The internal request methods take no lock of
        /// their own and rely on their caller holding it.
        /// </summary>
        internal object objLock = new object();
        /// <summary>
        /// Each public method checks this before any I/O. When it is false, the method sets a comm
        /// fault with "Object is not open." and returns -1.
        /// </summary>
        internal Boolean bIsOpen;
        /// <summary>
        /// These three flags describe the latest failure. Most fault paths set one of them and
        /// clear the other two, so a caller can tell a link failure from a bad reply or a bad
        /// argument.
        /// </summary>
        internal Boolean bCommFault;
        internal Boolean bProtocolFault;
        internal Boolean bArgumentFault;
        /// <summary>
        /// Readable text of the latest fault, set on the fault paths before LogErrorInformation
        /// runs.
        /// </summary>
        internal String sFaultMessage = "";
        /// <summary>
        /// Every reply lands here. After a successful BlockReadRequest the data starts at offset 0,
        /// and the public read methods decode it from there.
        /// </summary>
        internal Byte[] byaryRx = new Byte[2048];
        /// <summary>
        /// Sized for the largest payload a request may carry, plus the 16-byte header that both
        /// request methods build in front of it.
        /// </summary>
        internal Byte[] byaryTx = new Byte[i32cBasicBufferSize + 16];
        /// <summary>
        /// Selects the entry in each 256-entry per-device array below, and is passed as the device
        /// address to the serial OST send.
        /// </summary>
        internal Byte byDeviceIndex;
        internal JalvinixMMP.Connection eThisConnection;
        internal Tcp_Client oTcp;
        internal Udp_Client oUdp;
        internal O22Serial serialost;
        /// <summary>
        /// Per-device reply timeouts in milliseconds. The serial path uses half of the entry for
        /// byDeviceIndex, while the UDP and TCP receives in this code read entry 0.
        /// </summary>
        internal Int32[] i32aryTimeoutMs = new Int32[256];
        /// <summary>
        /// Per-device cache lifetime in milliseconds. A value of zero or less stops reads from
        /// using or filling the cache. The dictionary and list of a device are indexed without a
        /// null check, so both must exist before this value goes above zero.
        /// </summary>
        internal Int32[] i32aryReadDataFreshnessMs = new Int32[256];
        /// <summary>
        /// Maps a cache key, which is the address shifted left 16 and ORed with the length, to the
        /// position of its entry in the matching list in ary2dCache.
        /// </summary>
        internal Dictionary<Int64, Int32>[] aryCacheDictionary = new Dictionary<Int64, Int32>[256];
        /// <summary>
        /// Cache entries per device. BlockReadRequest appends each new entry at the end, so the
        /// position stored in aryCacheDictionary is the list count just before the add.
        /// </summary>
        internal List<MMPCache>[] ary2dCache = new List<MMPCache>[256];
        /// <summary>
        /// Milliseconds from just before the send to the return of the latest receive. It is
        /// updated on each pass of the reply loop, including a pass that ends in a timeout.
        /// </summary>
        internal Int64 i64LastTransactionTimeMs;
        /// <summary>
        /// Data length the latest request asked the target for: the read length for a read, and
        /// zero for a write.
        /// </summary>
        internal Int32 i32DataRequestLength;
        /// <summary>
        /// Response code of the latest transaction the target rejected. A successful transaction
        /// leaves it unchanged.
        /// </summary>
        internal Int32 i32JalvinixMmpProtocolResultCode;
        /// <summary>
        /// Version of the assembly that contains this class, as text.
        /// </summary>
        internal String sAssembly = typeof(JalvinixMMP).Assembly.GetName().Version.ToString();
        internal String sThisHostname = "";
        internal Int32 i32ThisHostJalvinixMmpPort;
        /// <summary>
        /// Backing field of the 6-bit sequence id. It starts at zero, so the first request carries
        /// 1.
        /// </summary>
        internal Int32 i32JalvinixMmpSequenceId;

        /// <summary>
        /// The 6-bit sequence id of the last request sent.
        /// </summary>
        internal Int32 JalvinixMmpSequenceId { get { return i32JalvinixMmpSequenceId; } }

        /// <summary>
        /// Advances the 6-bit sequence id, wrapping from 63 to 0, and returns it.
        /// </summary>
        internal Int32 NextJalvinixMmpSequenceId
        {
            get
            {
                // Masking with 0x3F keeps the id within the 6 bits the header has for it: after 63
                // comes 64 & 0x3F, which is 0. Each read of this property advances the id, so a
                // request must read it exactly once and compare replies against
                // JalvinixMmpSequenceId.
                i32JalvinixMmpSequenceId = (i32JalvinixMmpSequenceId + 1) & 0x3F;
                return i32JalvinixMmpSequenceId;
            }
        }

        /// <summary>
        /// Marks the cache entry for one address and length stale, so the next read of it goes to
        /// the device. Nothing happens when caching is off for the device or when no entry has that
        /// key.
        /// </summary>
        internal void InvalidateCacheEntry(Int64 i64MmpReadAddress, int i32RequestLength)
        {
            // While caching is off for the device, the dictionary is never looked up, so it need
            // not exist.
            if (i32aryReadDataFreshnessMs[byDeviceIndex] > 0)
            {
                int i32CacheIndex = 0;
                // This is the key BlockReadRequest builds: the 48-bit address in the top bits and
                // a 16-bit length below it. Address 0xF0300000 with length 4 gives the key
                // 0xF03000000004.
                Int64 i64Key = (i64MmpReadAddress << 16) | (UInt32)i32RequestLength;
                if (aryCacheDictionary[byDeviceIndex].ContainsKey(i64Key))
                {
                    i32CacheIndex = aryCacheDictionary[byDeviceIndex][i64Key];
                }
                // The entry is touched only when the key is present, so i32CacheIndex holds a
                // position read from the dictionary and not its starting zero.
                if ((i32aryReadDataFreshnessMs[byDeviceIndex] > 0) && (aryCacheDictionary[byDeviceIndex].ContainsKey(i64Key)))
                {
                    ary2dCache[byDeviceIndex][i32CacheIndex].Invalidate();
                }
            }
        }
        #endregion
        #region WritePrimitivesAndMmpCoreCommands
        /// <summary>
        /// The response code of the last JalvinixMMP transaction that the target rejected.
        /// </summary>
        public Int32 LastJalvinixMmpProtocolResultCode { get { return i32JalvinixMmpProtocolResultCode; } }

        /// <summary>
        /// Writes a block of data to an JalvinixMMP address and waits for the target to acknowledge it.
        /// </summary>
        /// <returns>0 when the write was acknowledged; negative values indicate a fault.</returns>
        internal Int32 BlockWriteRequest(Int64 i64MmpAddress, Byte[] byaryData, Int32 i32Offset, Int32 i32DataLength)
        {
            Int32 i32Result = -1;
            Int32 i32TxLength = 0;
            Byte[] byaryTemp;
            // This check runs before the header is built, so an oversized request uses up no
            // sequence id and cannot run past byaryTx, which holds only this many data bytes after
            // the header.
            if (i32DataLength > i32cBasicBufferSize)
            {
                bProtocolFault = false;
                bArgumentFault = true;
                bCommFault = false;
                sFaultMessage = "JalvinixMMP An JalvinixMMP message larger than 65535 bytes was requested.";
                LogErrorInformation();
                return -1;
            }
            // The 64-bit JalvinixMMP address is split into a 16-bit high word and a 32-bit low word.
            // For example 0x0000FFFF_F0300000 becomes high 0xFFFF and low 0xF0300000.
            Int32 i32AddressHigh = (Int32)(i64MmpAddress >> 32) & 0xFFFF;
            // The cast to Int32 keeps the low 32 bits of the address and drops the bits above
            // them.
            Int32 i32AddressLow = (Int32)i64MmpAddress;

            // First header word: the next sequence id sits at bit 10 and up, with 0x10 in the low
            // bits marking this as a block write request. Fetching NextJalvinixMmpSequenceId here is
            // what JalvinixMmpSequenceId is compared against below.
            byaryTemp = BitConverter.GetBytes(IPAddress.HostToNetworkOrder((NextJalvinixMmpSequenceId << 10) | 0x10));
            // Each header word is turned big-endian by HostToNetworkOrder and appended at
            // i32TxLength. The header is therefore four 4-byte words, 16 bytes in all, with the
            // data after it.
            Array.Copy(byaryTemp, 0, byaryTx, i32TxLength, byaryTemp.Length);
            i32TxLength += byaryTemp.Length;
            byaryTemp = BitConverter.GetBytes(IPAddress.HostToNetworkOrder(i32AddressHigh));
            Array.Copy(byaryTemp, 0, byaryTx, i32TxLength, byaryTemp.Length);
            i32TxLength += byaryTemp.Length;
            byaryTemp = BitConverter.GetBytes(IPAddress.HostToNetworkOrder(i32AddressLow));
            Array.Copy(byaryTemp, 0, byaryTx, i32TxLength, byaryTemp.Length);
            i32TxLength += byaryTemp.Length;
            // In the fourth header word the data length sits in the upper 16 bits, so a 22-byte
            // write gives 0x00160000.
            byaryTemp = BitConverter.GetBytes(IPAddress.HostToNetworkOrder(i32DataLength << 16));
            Array.Copy(byaryTemp, 0, byaryTx, i32TxLength, byaryTemp.Length);
            i32TxLength += byaryTemp.Length;
            // The payload follows the header. The caller's array must hold at least i32Offset +
            // i32DataLength bytes.
            Array.Copy(byaryData, i32Offset, byaryTx, i32TxLength, i32DataLength);
            i32TxLength += i32DataLength;
            // Zero records that this request expects no read data back.
            i32DataRequestLength = 0;

            // Timing starts before the send, so i64LastTransactionTimeMs covers the whole round
            // trip and not only the wait for the reply.
            Stopwatch oStopwatch = new Stopwatch();
            oStopwatch.Start();
            // UDP and TCP send the header and data as one buffer. The serial link wraps them in an
            // OST frame addressed to byDeviceIndex.
            switch (eThisConnection)
            {
                case JalvinixMMP.Connection.UdpIp:
                case JalvinixMMP.Connection.UdpIpv6:
                    i32Result = oUdp.Send(byaryTx, i32TxLength);
                    break;
                case JalvinixMMP.Connection.TcpIp:
                case JalvinixMMP.Connection.TcpIpv6:
                    i32Result = oTcp.Send(byaryTx, i32TxLength);
                    break;
                case JalvinixMMP.Connection.SerialOst:
                    // Bytes left over from an earlier exchange are dropped, so the receive that
                    // follows sees only what arrives after this request.
                    serialost.EmptyReceiveBuffer();
                    serialost.SendOst(byDeviceIndex, O22Serial.OstProtocolTypes.JalvinixMmp, byaryTx, i32TxLength);
                    break;
            }

            Boolean bSequenceMismatchSeen = false;
            Int32 i32TransactionCode = 0;
            // The loop runs until a reply carries this request's sequence id. UDP and serial
            // replies with another id are skipped and the wait starts again, while on TCP such a
            // reply ends the call.
            while (true)
            {
                switch (eThisConnection)
                {
                    case JalvinixMMP.Connection.UdpIp:
                    case JalvinixMMP.Connection.UdpIpv6:
                        // Only the first 12 bytes are asked for, because the checks below look at
                        // words 0 and 1 only.
                        i32Result = oUdp.Receive(byaryRx, 0, 12, i32aryTimeoutMs[0]);
                        break;
                    case JalvinixMMP.Connection.TcpIp:
                    case JalvinixMMP.Connection.TcpIpv6:
                        i32Result = oTcp.Receive(byaryRx, 0, 12, i32aryTimeoutMs[0]);
                        break;
                    case JalvinixMMP.Connection.SerialOst:
                        // The serial wait is half the device timeout but never less than
                        // i32cMinimumTimeoutMs. A timeout of 1000 ms gives 500 ms whenever 500 is
                        // above that minimum.
                        int i32SerialTimeoutMs = Math.Max(i32cMinimumTimeoutMs, i32aryTimeoutMs[byDeviceIndex] / 2);
                        i32Result = serialost.ReceiveOst(O22Serial.OstProtocolTypes.JalvinixMmp, byaryRx, i32SerialTimeoutMs);
                        break;
                }
                i64LastTransactionTimeMs = oStopwatch.ElapsedMilliseconds;
                // A result of zero is a timeout, and the call returns -1. If stale replies were
                // skipped first, the message says so, which tells a confused exchange apart from a
                // silent target.
                if (i32Result == 0)
                {
                    bCommFault = true;
                    bProtocolFault = false;
                    bArgumentFault = false;
                    if (bSequenceMismatchSeen)
                    {
                        sFaultMessage = "BlockWriteRequest; Timeout waiting for valid data. Responses arrived but did not match the correct sequence ID.";
                    }
                    else
                    {
                        sFaultMessage = "BlockWriteRequest; Timeout, no data was received. Either the remote host didn't receive the request or a packet was dropped. Issuing a command to reset to defaults and reboot or reboot device may cause this message to occur.";
                    }
                    LogErrorInformation();
                    return -1;
                }
                // A negative result is a link error and the call returns -2. The transport's own
                // error text is appended after "::".
                if (i32Result < 0)
                {
                    sFaultMessage = "Communication fault occurred (BlockWriteRequest)";
                    switch (eThisConnection)
                    {
                        case JalvinixMMP.Connection.UdpIp:
                        case JalvinixMMP.Connection.UdpIpv6:
                            sFaultMessage = sFaultMessage + "::" + oUdp.sError;
                            break;
                        case JalvinixMMP.Connection.TcpIp:
                        case JalvinixMMP.Connection.TcpIpv6:
                            sFaultMessage = sFaultMessage + "::" + oTcp.strError;
                            break;
                        case JalvinixMMP.Connection.SerialOst:
                            sFaultMessage = sFaultMessage + "::" + serialost.ExceptionMessage;
                            break;
                    }
                    bCommFault = true;
                    bProtocolFault = false;
                    bArgumentFault = false;
                    LogErrorInformation();
                    return -2;
                }

                // In the reply header, bits 10-15 of word 0 hold the sequence id and bits 4-7 hold
                // the transaction code, and bits 12-15 of word 1 hold the response code. For
                // example, a word 0 of 0x1420 gives sequence id 5 and transaction code 2.
                Int32 i32Header = IPAddress.NetworkToHostOrder(BitConverter.ToInt32(byaryRx, 0));
                Int32 i32ResponseSequenceId = (i32Header >> 10) & 0x3F;
                i32TransactionCode = (i32Header >> 4) & 0x0F;
                Int32 i32Status = IPAddress.NetworkToHostOrder(BitConverter.ToInt32(byaryRx, 4));
                Int32 i32ResponseCode = (i32Status >> 12) & 0x0F;
                // A nonzero response code with the matching sequence id means the target rejected
                // the write; a late rejection of an earlier request is skipped below. It is kept for
                // LastJalvinixMmpProtocolResultCode and -10 is returned without touching the fault
                // flags or log.
                if (i32ResponseCode != 0 && i32ResponseSequenceId == JalvinixMmpSequenceId)
                {
                    i32JalvinixMmpProtocolResultCode = i32ResponseCode;
                    return -10;
                }
                // A matching id with a zero response code means the reply belongs to this request,
                // so the loop ends.
                if (i32ResponseSequenceId == JalvinixMmpSequenceId)
                {
                    break;
                }
                // On TCP a reply with another id is not skipped: the call sets a protocol fault
                // and returns -11.
                if ((eThisConnection == JalvinixMMP.Connection.TcpIp) || (eThisConnection == JalvinixMMP.Connection.TcpIpv6))
                {
                    bProtocolFault = true;
                    bCommFault = false;
                    bArgumentFault = false;
                    sFaultMessage = "Protocol fault. Sequence ID mismatch.";
                    LogErrorInformation();
                    return -11;
                }
                // Any connection kind other than UDP and serial leaves the loop here, and only its
                // transaction code is then checked.
                if ((eThisConnection != JalvinixMMP.Connection.UdpIp) && (eThisConnection != JalvinixMMP.Connection.UdpIpv6) && (eThisConnection != JalvinixMMP.Connection.SerialOst))
                {
                    break;
                }
                // Records that a stale reply was skipped, so a later timeout reports a sequence
                // mismatch instead of silence.
                bSequenceMismatchSeen = true;
            }

            // Transaction code 2 is the write acknowledgment. Any other code sets a protocol fault
            // and returns -12.
            if (i32TransactionCode != 2)
            {
                bProtocolFault = true;
                bCommFault = false;
                bArgumentFault = false;
                sFaultMessage = "Protocol fault. Transaction code mismatch.";
                LogErrorInformation();
                return -12;
            }
            // A write may change data that earlier reads cached, so every entry of this device is
            // marked stale, not only the entry for the written address.
            if (i32aryReadDataFreshnessMs[byDeviceIndex] != 0)
            {
                InvalidateReadCache();
            }
            return 0;
        }

        /// <summary>
        /// Reads a block of data from an JalvinixMMP address, or from the read cache while it is
        /// fresh, and leaves the data in byaryRx from offset 0.
        /// </summary>
        /// <returns>0 when the data was read; negative values indicate a fault.</returns>
        internal Int32 BlockReadRequest(Int64 i64MmpAddress, Int32 i32Length, Boolean bUseCache)
        {
            Int32 i32Result = -1;
            Int32 i32TxLength = 0;
            // Counts the bytes received. The final check needs at least the 16-byte header plus
            // all the requested data.
            Int32 i32RxLength = 0;
            Byte[] byaryTemp;
            // This check runs before the cache lookup and the header, so an oversized read uses up
            // no sequence id.
            if (i32Length > i32cBasicBufferSize)
            {
                bProtocolFault = false;
                bArgumentFault = true;
                bCommFault = false;
                sFaultMessage = "JalvinixMMP An JalvinixMMP message larger than 65535 bytes was requested.";
                LogErrorInformation();
                return -1;
            }
            // The cache key is the one InvalidateCacheEntry builds; a fresh entry answers without
            // any I/O.
            Int64 i64Key = (i64MmpAddress << 16) | (UInt32)i32Length;
            // A value of -1 means no cache entry exists yet. After a successful read, a new entry
            // is then appended instead of an old one being refreshed.
            Int32 i32CacheIndex = -1;
            if ((i32aryReadDataFreshnessMs[byDeviceIndex] > 0) && (aryCacheDictionary[byDeviceIndex].ContainsKey(i64Key)))
            {
                i32CacheIndex = aryCacheDictionary[byDeviceIndex][i64Key];
                // bUseCache only decides whether a fresh entry may answer. A read with bUseCache
                // false still refreshes or creates the entry once the target answers. Each public
                // read in this code passes false.
                if (bUseCache && ary2dCache[byDeviceIndex][i32CacheIndex].CacheValid(i32aryReadDataFreshnessMs[byDeviceIndex]))
                {
                    // Hands byaryRx to the entry's GetCache and returns 0 with no I/O, leaving the
                    // sequence id and i64LastTransactionTimeMs unchanged.
                    ary2dCache[byDeviceIndex][i32CacheIndex].GetCache(byaryRx);
                    return 0;
                }
            }
            Int32 i32AddressHigh = (Int32)(i64MmpAddress >> 32) & 0xFFFF;
            Int32 i32AddressLow = (Int32)i64MmpAddress;

            // 0x50 in the low bits marks a block read request; the requested length goes in the
            // upper 16 bits of the fourth word, as in a write.
            byaryTemp = BitConverter.GetBytes(IPAddress.HostToNetworkOrder((NextJalvinixMmpSequenceId << 10) | 0x50));
            Array.Copy(byaryTemp, 0, byaryTx, i32TxLength, byaryTemp.Length);
            i32TxLength += byaryTemp.Length;
            byaryTemp = BitConverter.GetBytes(IPAddress.HostToNetworkOrder(i32AddressHigh));
            Array.Copy(byaryTemp, 0, byaryTx, i32TxLength, byaryTemp.Length);
            i32TxLength += byaryTemp.Length;
            byaryTemp = BitConverter.GetBytes(IPAddress.HostToNetworkOrder(i32AddressLow));
            Array.Copy(byaryTemp, 0, byaryTx, i32TxLength, byaryTemp.Length);
            i32TxLength += byaryTemp.Length;
            byaryTemp = BitConverter.GetBytes(IPAddress.HostToNetworkOrder(i32Length << 16));
            Array.Copy(byaryTemp, 0, byaryTx, i32TxLength, byaryTemp.Length);
            i32TxLength += byaryTemp.Length;
            // Stores the length this read asks the target for.
            i32DataRequestLength = i32Length;

            Stopwatch oStopwatch = new Stopwatch();
            oStopwatch.Start();
            // This is the same send path as in BlockWriteRequest. A read request is only the
            // 16-byte header, with no data after it.
            switch (eThisConnection)
            {
                case JalvinixMMP.Connection.UdpIp:
                case JalvinixMMP.Connection.UdpIpv6:
                    i32Result = oUdp.Send(byaryTx, i32TxLength);
                    break;
                case JalvinixMMP.Connection.TcpIp:
                case JalvinixMMP.Connection.TcpIpv6:
                    i32Result = oTcp.Send(byaryTx, i32TxLength);
                    break;
                case JalvinixMMP.Connection.SerialOst:
                    serialost.EmptyReceiveBuffer();
                    serialost.SendOst(byDeviceIndex, O22Serial.OstProtocolTypes.JalvinixMmp, byaryTx, i32TxLength);
                    break;
            }

            Boolean bSequenceMismatchSeen = false;
            Int32 i32TransactionCode = 0;
            Int32 i32ResponseLength = 0;
            while (true)
            {
                switch (eThisConnection)
                {
                    case JalvinixMMP.Connection.UdpIp:
                    case JalvinixMMP.Connection.UdpIpv6:
                        // The UDP receive fills byaryRx in one call, and its result is taken as
                        // the count of bytes received.
                        i32Result = oUdp.Receive(byaryRx, i32aryTimeoutMs[0]);
                        i32RxLength = i32Result;
                        break;
                    case JalvinixMMP.Connection.TcpIp:
                    case JalvinixMMP.Connection.TcpIpv6:
                        // TCP may deliver a response in pieces: the 16-byte header is gathered
                        // first, then the data, but only when the header announces the length
                        // asked for.
                        i32RxLength = 0;
                        // Example for a 4-byte read: the first call asks for 16 bytes. If 10
                        // arrive, the next call asks for the remaining 6. Once the header is in,
                        // the call asks for the 4 data bytes, until 20 bytes are held.
                        do
                        {
                            if (i32RxLength < 16)
                            {
                                i32Result = oTcp.Receive(byaryRx, i32RxLength, 16 - i32RxLength, i32aryTimeoutMs[0]);
                            }
                            else
                            {
                                i32Result = oTcp.Receive(byaryRx, i32RxLength, 16 + i32Length - i32RxLength, i32aryTimeoutMs[0]);
                            }
                            if (i32Result > 0)
                            {
                                i32RxLength += i32Result;
                            }
                        } while ((i32Result > 0) && ((i32RxLength < 16) || ((i32RxLength < 16 + i32Length) &&
                            (IPAddress.NetworkToHostOrder(BitConverter.ToInt32(byaryRx, 12)) >> 16 & 0xFFFF) == i32Length)));
                        // The loop stops on a timeout or error, once 16 + i32Length bytes are in,
                        // or right after the header when its length field differs from i32Length.
                        // That last case then fails the length check below with -12.
                        break;
                    case JalvinixMMP.Connection.SerialOst:
                        int i32SerialTimeoutMs = Math.Max(i32cMinimumTimeoutMs, i32aryTimeoutMs[byDeviceIndex] / 2);
                        i32Result = serialost.ReceiveOst(O22Serial.OstProtocolTypes.JalvinixMmp, byaryRx, i32SerialTimeoutMs);
                        i32RxLength = i32Result;
                        break;
                }
                i64LastTransactionTimeMs = oStopwatch.ElapsedMilliseconds;
                if (i32Result == 0)
                {
                    bCommFault = true;
                    bProtocolFault = false;
                    bArgumentFault = false;
                    if (bSequenceMismatchSeen)
                    {
                        sFaultMessage = "BlockReadRequest; Timeout waiting for valid data. Responses arrived but did not match the correct sequence ID.";
                    }
                    else
                    {
                        sFaultMessage = "BlockReadRequest; Timeout, no data was received. Either the remote host didn't receive the request or a packet was dropped. Issuing a command to reset to defaults and reboot or reboot device may cause this message to occur.";
                    }
                    LogErrorInformation();
                    return -1;
                }
                if (i32Result < 0)
                {
                    sFaultMessage = "Communication fault occurred (BlockReadRequest)";
                    switch (eThisConnection)
                    {
                        case JalvinixMMP.Connection.UdpIp:
                        case JalvinixMMP.Connection.UdpIpv6:
                            sFaultMessage = sFaultMessage + "::" + oUdp.sError;
                            break;
                        case JalvinixMMP.Connection.TcpIp:
                        case JalvinixMMP.Connection.TcpIpv6:
                            sFaultMessage = sFaultMessage + "::" + oTcp.strError;
                            break;
                        case JalvinixMMP.Connection.SerialOst:
                            sFaultMessage = sFaultMessage + "::" + serialost.ExceptionMessage;
                            break;
                    }
                    bCommFault = true;
                    bProtocolFault = false;
                    bArgumentFault = false;
                    LogErrorInformation();
                    return -2;
                }

                Int32 i32Header = IPAddress.NetworkToHostOrder(BitConverter.ToInt32(byaryRx, 0));
                Int32 i32ResponseSequenceId = (i32Header >> 10) & 0x3F;
                i32TransactionCode = (i32Header >> 4) & 0x0F;
                Int32 i32Status = IPAddress.NetworkToHostOrder(BitConverter.ToInt32(byaryRx, 4));
                Int32 i32ResponseCode = (i32Status >> 12) & 0x0F;
                // Bits 16-31 of word 3 give the data length the reply says it carries.
                i32ResponseLength = (IPAddress.NetworkToHostOrder(BitConverter.ToInt32(byaryRx, 12)) >> 16) & 0xFFFF;
                if (i32ResponseCode != 0 && i32ResponseSequenceId == JalvinixMmpSequenceId)
                {
                    i32JalvinixMmpProtocolResultCode = i32ResponseCode;
                    return -10;
                }
                if (i32ResponseSequenceId == JalvinixMmpSequenceId)
                {
                    break;
                }
                if ((eThisConnection == JalvinixMMP.Connection.TcpIp) || (eThisConnection == JalvinixMMP.Connection.TcpIpv6))
                {
                    bProtocolFault = true;
                    bCommFault = false;
                    bArgumentFault = false;
                    sFaultMessage = "Protocol fault. Sequence ID mismatch.";
                    LogErrorInformation();
                    return -11;
                }
                if ((eThisConnection != JalvinixMMP.Connection.UdpIp) && (eThisConnection != JalvinixMMP.Connection.UdpIpv6) && (eThisConnection != JalvinixMMP.Connection.SerialOst))
                {
                    break;
                }
                bSequenceMismatchSeen = true;
            }

            // Transaction code 7 is the read response; it must carry exactly the data asked for.
            if ((i32TransactionCode != 7) || (i32ResponseLength != i32Length) || (i32RxLength < 16 + i32Length))
            {
                bProtocolFault = true;
                bCommFault = false;
                bArgumentFault = false;
                sFaultMessage = "Protocol fault. Transaction code mismatch.";
                LogErrorInformation();
                return -12;
            }
            // Moves the data to the start of byaryRx. Array.Copy handles overlapping ranges in one
            // array as if it went through a temporary copy.
            Array.Copy(byaryRx, 16, byaryRx, 0, i32Length);
            // With caching on, the entry found before the request is refreshed with the new data,
            // or a new entry is appended and its position recorded under the key.
            if (i32aryReadDataFreshnessMs[byDeviceIndex] > 0)
            {
                if (i32CacheIndex >= 0)
                {
                    ary2dCache[byDeviceIndex][i32CacheIndex].UpdateCache(byaryRx);
                }
                else
                {
                    MMPCache oCache = new MMPCache();
                    oCache.Set(i64MmpAddress, byaryRx, i32Length);
                    // The list count before Add is the index the new entry will have.
                    aryCacheDictionary[byDeviceIndex][i64Key] = ary2dCache[byDeviceIndex].Count;
                    ary2dCache[byDeviceIndex].Add(oCache);
                }
            }
            return 0;
        }

        /// <summary>
        /// Marks every cached read of the current device stale, so the next reads go to the device.
        /// </summary>
        internal void InvalidateReadCache()
        {
            // Only the list of the current byDeviceIndex is walked, so the entries of other
            // devices stay as they were.
            foreach (MMPCache oCache in ary2dCache[byDeviceIndex])
            {
                oCache.Invalidate();
            }
        }

        /// <summary>
        /// Tells an Mmp object to issue a command to the JalvinixMMP physical target. 
        /// The commands are enumerated in JalvinixMMP.StatusWriteCommand
        /// </summary>
        /// <param name="eCommand">The command to issue.</param>
        /// <returns>0 when the data write was successful and recognized by the target. Negative return values indicate a fault.</returns>
        public Int32 WriteStatusCommand(JalvinixMMP.StatusWriteCommand eCommand)
        {
            // Stays -1 when the object is not open, and that is what the caller gets back.
            Int32 i32Result = -1;
            lock (objLock)
            {
                if (bIsOpen)
                {                                                                                                 // There must be a viable connection.
                    // The enum value of the command is sent as one big-endian 32-bit word to the
                    // command status address.
                    Byte[] byaryStatusCommand = BitConverter.GetBytes(IPAddress.HostToNetworkOrder((Int32)eCommand));
                    i32Result = BlockWriteRequest(JalvinixMMP.i64cMMPCommandStatus, byaryStatusCommand, 0, 4);        // One magic address does it all.
                }
                else
                {
                    bCommFault = true;
                    bProtocolFault = false;
                    bArgumentFault = false;
                    sFaultMessage = "Object is not open.";
                    LogErrorInformation();
                }
            }
            return i32Result;
        }
        /// <summary>
        /// Tells an JalvinixMMP device to use Fahrenheit or Celsius</summary>
        /// <param name="bIsFahrenheit">true = Fahrenheit. False = Celsius</param>
        /// <returns>0 (zero) if the command was sent successfully and the target acknowledged it.</returns>
        public Int32 WriteFOrCStatus(Boolean bIsFahrenheit)
        {
            Int32 i32Result = -1;
            lock (objLock)
            {
                if (bIsOpen)
                {
                    // true is sent as 1 and false as 0, as one big-endian word.
                    Byte[] byaryStatusCommand = BitConverter.GetBytes(IPAddress.HostToNetworkOrder((bIsFahrenheit ? 1 : 0)));
                    i32Result = BlockWriteRequest(JalvinixMMP.i64cMMPFOrCStatus, byaryStatusCommand, 0, 4);
                }
                else
                {
                    bCommFault = true;
                    bProtocolFault = false;
                    bArgumentFault = false;
                    sFaultMessage = "Object is not open.";
                    LogErrorInformation();
                }
            }
            return i32Result;
        }
        /// <summary>
        /// Gets a value indicating if the device uses Fahrenheit or Celsius.</summary>
        /// <param name="bIsFahrenheit">True = Fahrenheit, False = Celsius. This is an output parameter.</param>
        /// <returns>0 (zero) if the command was sent successfully and the target acknowledged it.</returns>
        public Int32 ReadFOrCStatus(out Boolean bIsFahrenheit)
        {
            Int32 i32Result = -1;
            bIsFahrenheit = false;
            lock (objLock)
            {
                if (bIsOpen)
                {
                    // The cache is bypassed, so the setting always comes from the target.
                    i32Result = BlockReadRequest(JalvinixMMP.i64cMMPFOrCStatus, 4, false);            // One magic address does it all.
                    if (i32Result < 0)
                    {
                        return i32Result;   // Return early because error. Otherwise bIsFahrenheit will be set)
                    }
                    // Any nonzero word means Fahrenheit. Byte order cannot change whether a word
                    // is zero, so no NetworkToHostOrder is needed here.
                    bIsFahrenheit = BitConverter.ToInt32(byaryRx, 0) != 0;
                }
                else
                {
                    bCommFault = true;
                    bProtocolFault = false;
                    bArgumentFault = false;
                    sFaultMessage = "Object is not open.";
                    LogErrorInformation();
                }
            }
            return i32Result;
        }
        /// <summary>
        /// Writes a watchdog timer value to the target.
        /// </summary>
        /// <param name="i32WatchdogTimeMs">Time in milliseconds. Must not be negative.</param>
        /// <returns>0 (zero) indicates the command was recognized by the JalvinixMMP target device and the command was successful.</returns>
        public Int32 WriteWatchdogTime(Int32 i32WatchdogTimeMs)
        {
            Int32 i32Result = -1;
            lock (objLock)
            {
                if (bIsOpen)
                {
                    // A negative time sets only bArgumentFault, leaving the other two flags as
                    // they were, and the method returns -1 with no I/O.
                    if (i32WatchdogTimeMs < 0)
                    {
                        bArgumentFault = true;
                        sFaultMessage = "Argument i32WatchdogTimeMs is negative. i32WatchdogTimeMs = " + i32WatchdogTimeMs.ToString();
                        LogErrorInformation();
                    }
                    else
                    {
                        Byte[] byaryStatusCommand = BitConverter.GetBytes(IPAddress.HostToNetworkOrder(i32WatchdogTimeMs));
                        i32Result = BlockWriteRequest(JalvinixMMP.i64cMMPWatchdogTimeMs, byaryStatusCommand, 0, 4);
                    }
                }
                else
                {
                    bCommFault = true;
                    bProtocolFault = false;
                    bArgumentFault = false;
                    sFaultMessage = "Object is not open.";
                    LogErrorInformation();
                }
            }
            return i32Result;
        }
        /// <summary>
        /// Reads a watchdog timer value from the target. 
        /// </summary>
        /// <param name="i32WatchdogTimeMs">Time in milliseconds. An output parameter. 
        /// </param>
        /// <returns>0 (zero) indicates the command was recognized by the JalvinixMMP target device and the command was successful.</returns>
        public Int32 ReadWatchdogTime(out Int32 i32WatchdogTimeMs)
        {
            Int32 i32Result = -1;
            i32WatchdogTimeMs = 0;
            lock (objLock)
            {
                if (bIsOpen)
                {
                    i32Result = BlockReadRequest(JalvinixMMP.i64cMMPWatchdogTimeMs, 4, false); // One magic address does it all.
                    if (i32Result < 0)
                    {
                        return i32Result;   // Return early because error.
                    }
                    // The reply word is big-endian and is turned into host order here.
                    i32WatchdogTimeMs = IPAddress.NetworkToHostOrder(BitConverter.ToInt32(byaryRx, 0));
                }
                else
                {
                    bCommFault = true;
                    bProtocolFault = false;
                    bArgumentFault = false;
                    sFaultMessage = "Object is not open.";
                    LogErrorInformation();
                }
            }
            return i32Result;
        }
        /// <summary>
        /// Reads the date and time on the Target in the format 'YYYY-MM-DD HH:MM:SS.00'
        /// </summary>
        /// <param name="sDateTime">A string and in the format 'YYYY-MM-DD HH:MM:SS.00'</param>
        /// <returns>0 (zero) indicates the command was recognized by the JalvinixMMP target device and the command was successful.</returns>
        public Int32 ReadDateTime(out string sDateTime)
        {
            Int32 i32Result = -1;
            sDateTime = "Fault Occurred";
            lock (objLock)
            {
                if (bIsOpen)
                {
                    Encoding oEncoder = Encoding.ASCII;
                    // The clock is read as 23 ASCII bytes, one more than the 22 characters
                    // written; only the 22 characters of the format are returned.
                    i32Result = BlockReadRequest(JalvinixMMP.i64cMMPDateTimeAddress, 23, false);
                    if (i32Result < 0)
                    {
                        return i32Result;   // Return early because error.
                    }
                    // Only the first 22 bytes are decoded, so the extra byte that was read is
                    // dropped. ASCII decoding maps each byte to one character.
                    sDateTime = oEncoder.GetString(byaryRx, 0, 22);
                }
                else
                {
                    bCommFault = true;
                    bProtocolFault = false;
                    bArgumentFault = false;
                    sFaultMessage = "Object is not open.";
                    LogErrorInformation();
                }
            }
            return i32Result;
        }
        /// <summary>
        /// Writes the date and time on the Target in the format 'YYYY-MM-DD HH:MM:SS.00'
        /// </summary>
        /// <param name="sDateTime">A string with the exact format of 'YYYY-MM-DD HH:MM:SS.00'.</param>
        /// <returns>0 (zero) indicates the command was recognized by the JalvinixMMP target device and the command was successful.</returns>
        public Int32 WriteDateTime(String sDateTime)
        {
            Int32 i32Result = -1;
            lock (objLock)
            {
                if (bIsOpen)
                {
                    // Only the length is checked, not the pattern, so any 22-character string is
                    // sent as it is.
                    if (sDateTime.Length != 22)
                    {
                        bArgumentFault = true;
                        bCommFault = false;
                        bProtocolFault = false;
                        sFaultMessage = "sDateTime must have the exact format of 'YYYY-MM-DD HH:MM:SS.00'.";
                        LogErrorInformation();
                    }
                    else
                    {
                        // Encoding.ASCII gives one byte for each character and turns characters
                        // outside ASCII into '?', so the byte count stays at 22.
                        Byte[] byaryDateTime = Encoding.ASCII.GetBytes(sDateTime);
                        i32Result = BlockWriteRequest(JalvinixMMP.i64cMMPDateTimeAddress, byaryDateTime, 0, 22);
                    }
                }
                else
                {
                    bCommFault = true;
                    bProtocolFault = false;
                    bArgumentFault = false;
                    sFaultMessage = "Object is not open.";
                    LogErrorInformation();
                }
            }
            return i32Result;
        }
        /// <summary>Writes the local date and time of this computer to the Target.</summary>
        public Int32 WriteLocalDateTime()
        {
            Int32 i32Result = -1;
            lock (objLock)
            {
                if (bIsOpen)
                {
                    DateTime dtmNow = DateTime.Now;
                    // Uses local time, not UTC. Each field is zero-padded to its width (D4 for the
                    // year, D2 for the rest) and the hundredths are fixed at "00", so the string
                    // always has the 22 characters WriteDateTime demands.
                    String sDateTime = dtmNow.Year.ToString("D4") + '-' + dtmNow.Month.ToString("D2") + '-' + dtmNow.Day.ToString("D2") + ' ' + dtmNow.Hour.ToString("D2") + ':' + dtmNow.Minute.ToString("D2") + ':' + dtmNow.Second.ToString("D2") + ".00";
                    Byte[] byaryDateTime = Encoding.ASCII.GetBytes(sDateTime);
                    i32Result = BlockWriteRequest(JalvinixMMP.i64cMMPDateTimeAddress, byaryDateTime, 0, 22);
                }
                else
                {
                    bCommFault = true;
                    bProtocolFault = false;
                    bArgumentFault = false;
                    sFaultMessage = "Object is not open.";
                    LogErrorInformation();
                }
            }
            return i32Result;
        }
        /// <summary>
        /// Scanner flags determines a number of behaviors of the I/O scanner on the device.
        /// Returns the scanner operation behavior flag value. 
        /// </summary>
        /// <param name="i32ScannerFlags">the currently set I/O scanner operation behaviors.</param>
        /// <returns>zero or greater indicates success</returns>
        public Int32 ReadScannerFlags(out int i32ScannerFlags)
        {
            Int32 i32Result = -1;
            i32ScannerFlags = 0;
            lock (objLock)
            {
                if (bIsOpen)
                {
                    // The flags are read from their own address, which is not the one
                    // WriteScannerFlags writes to, and never from the cache.
                    i32Result = BlockReadRequest(JalvinixMMP.i64cMMPScannerFlagRead, 4, false);
                    if (i32Result < 0)
                    {
                        return i32Result;
                    }
                    i32ScannerFlags = IPAddress.NetworkToHostOrder(BitConverter.ToInt32(byaryRx, 0));
                }
                else
                {
                    bCommFault = true;
                    bProtocolFault = false;
                    bArgumentFault = false;
                    sFaultMessage = "Object is not open.";
                    LogErrorInformation();
                }
            }
            return i32Result;
        }
        /// <summary>
        /// Scanner flags determines a number of behaviors of the I/O scanner on the device.
        /// Writes the scanner operation behavior flag value. 
        /// Be careful to retain other flag values if you only want to change one. 
        /// </summary>
        /// <param name="i32ScannerFlags">the I/O scanner operation behaviors to be changed.</param>
        /// <returns>zero or greater indicates success</returns>
        public Int32 WriteScannerFlags(Int32 i32ScannerFlags)
        {
            Int32 i32Result = -1;
            lock (objLock)
            {
                if (bIsOpen)
                {
                    // The write carries the flags followed by their bitwise complement, 8 bytes in
                    // all. For example, flags 0x00000005 are sent as 0x00000005 and then
                    // 0xFFFFFFFA.
                    Byte[] byaryScannerFlagsPayload = new Byte[8];
                    Array.Copy(BitConverter.GetBytes(IPAddress.HostToNetworkOrder(i32ScannerFlags)), 0, byaryScannerFlagsPayload, 0, 4);
                    Array.Copy(BitConverter.GetBytes(IPAddress.HostToNetworkOrder(~i32ScannerFlags)), 0, byaryScannerFlagsPayload, 4, 4);
                    i32Result = BlockWriteRequest(JalvinixMMP.i64cMMPScannerFlagWrite, byaryScannerFlagsPayload, 0, 8);
                }
                else
                {
                    bCommFault = true;
                    bProtocolFault = false;
                    bArgumentFault = false;
                    sFaultMessage = "Object is not open.";
                    LogErrorInformation();
                }
            }

            return i32Result;
        }
        #endregion

        #region Serial
        /// <summary>
        /// Reads the 'Serial Port Configuration', 'Serial Port 4-Wire Mode', and 'Serial Port End-of-Message Character' parameters for a 
        /// given serial port.
        /// </summary>
        /// <param name="i32PortNumber">The serial port number, 0 - 31.</param>
        /// <param name="i32TcpPort">The TCP port (IP port) for the serial port specified.</param>
        /// <param name="i32BaudRate">Serial port baud rate.</param>
        /// <param name="eParity">Serial port parity setting should be None, Odd or Even</param>
        /// <param name="byDataBits">Serial port data bits value.</param>
        /// <param name="byStopBits">Serial port stop bits value.</param>
        /// <param name="bHardwareFlowControl">hardware flow control for RS-232</param>
        /// <param name="bTestMessage">Test and Message Mode flag.</param>
        /// <param name="i32Eom">Serial port End-of-Message value.</param>
        /// <param name="b4WireMode">Serial port 4-wire mode flag.</param>
        /// <returns>zero or greater indicates success</returns>
        public Int32 ReadSerialModuleConfiguration(Int32 i32PortNumber, 
                                                 out Int32 i32TcpPort, 
                                                 out Int32 i32BaudRate, 
                                                 out SerialParity eParity, 
                                                 out Byte byDataBits, 
                                                 out Byte byStopBits,
                                                 out Boolean bHardwareFlowControl, 
                                                 out Boolean bTestMessage, 
                                                 out Int32 i32Eom, 
                                                 out Boolean b4WireMode)
        {
            Int32 i32Result = -1;
            lock (objLock)
            {
                // The out values are zeroed first, so they hold defaults on every early return.
                i32TcpPort = 0;
                i32BaudRate = 0;
                eParity = JalvinixMMP.SerialParity.None;
                byDataBits = 0;
                byStopBits = 0;
                bHardwareFlowControl = false;
                bTestMessage = false;
                i32Eom = 0;
                b4WireMode = false;

                if (bIsOpen)
                {
                    // A port number outside 0-31 sets an argument fault and returns -1 with no
                    // I/O.
                    if ((i32PortNumber < 0) || (i32PortNumber > 31))
                    {
                        bArgumentFault = true;
                        bCommFault = false;
                        bProtocolFault = false;
                        sFaultMessage = "i32PortNumber is out of range, expected values from 0 to 31 but received " + i32PortNumber.ToString();
                        LogErrorInformation();
                    }
                    else
                    {
                        // Each port has a 16-byte block, so port 3 starts 48 bytes past the base.
                        Int64 i64Address = JalvinixMMP.i64cMMPSerialPortConfig + 16 * i32PortNumber;
                        i32Result = BlockReadRequest(i64Address, 16, false);
                        if (i32Result < 0)
                        {
                            return i32Result;
                        }
                        i32TcpPort  = IPAddress.NetworkToHostOrder(BitConverter.ToInt32(byaryRx, 0));
                        i32BaudRate = IPAddress.NetworkToHostOrder(BitConverter.ToInt32(byaryRx, 4));

                        // Word 2 packs the parity in its top byte, then the data bits, the stop
                        // bits and the flow-control flag. For example, 0x45080100 reads as Even
                        // parity, 8 data bits, 1 stop bit and no hardware flow control.
                        Int32 i32Temp = IPAddress.NetworkToHostOrder(BitConverter.ToInt32(byaryRx, 8));
                        // An unknown parity byte leaves eParity at its None default.
                        switch ((i32Temp >> 24) & 0xFF)
                        {
                            case 0x4E:
                                eParity = JalvinixMMP.SerialParity.None;
                                break;
                            case 0x45:
                                eParity = JalvinixMMP.SerialParity.Even;
                                break;
                            case 0x4F:
                                eParity = JalvinixMMP.SerialParity.Odd;
                                break;
                        }
                        byDataBits = (Byte)((i32Temp >> 16) & 0xFF);
                        byStopBits = (Byte)((i32Temp >> 8) & 0xFF);
                        bHardwareFlowControl = ((i32Temp & 0xFF) != 0);

                        i32Temp = IPAddress.NetworkToHostOrder(BitConverter.ToInt32(byaryRx, 12));
                        // Only the top byte of word 3 is used, as the test-and-message flag.
                        bTestMessage = ((i32Temp >> 24) & 0xFF) != 0;
                        // The end-of-message value sits in its own area, with the same 16-byte
                        // stride per port, and only its first word is read. If this read or the
                        // next one fails, the out values filled so far keep their decoded values.
                        i64Address = JalvinixMMP.i64cMMPSerialPortEom + 16 * i32PortNumber;
                        i32Result = BlockReadRequest(i64Address, 4, false);
                        if (i32Result < 0)
                        {
                            return i32Result;
                        }
                        i32Eom = IPAddress.NetworkToHostOrder(BitConverter.ToInt32(byaryRx, 0));
                        // The whole 16-byte 4-wire mode table is read. Each byte serves a pair of
                        // ports, so ports 6 and 7 both use byte 3, and any nonzero byte means
                        // 4-wire mode.
                        i32Result = BlockReadRequest(JalvinixMMP.i64cMMPSerialPortMode, 16, false);
                        if (i32Result < 0)
                        {
                            return i32Result;
                        }
                        b4WireMode = byaryRx[i32PortNumber / 2] != 0;
                    }
                }
                else
                {
                    bCommFault = true;
                    bProtocolFault = false;
                    bArgumentFault = false;
                    sFaultMessage = "Object is not open.";
                    LogErrorInformation();
                }
            }
            return i32Result;
        }
        /// <summary>
        /// Writes the same three areas ReadSerialModuleConfiguration reads, in this order: the
        /// port's 16-byte block, its end-of-message word, and then the one mode byte the port
        /// shares with its pair. Each write is a separate transaction, so when a later one fails
        /// its negative code is returned while the earlier writes have already been acknowledged.
        /// </summary>
        public Int32 WriteSerialModuleConfiguration(Int32 i32PortNumber, 
                                                  Int32 i32TcpPort, 
                                                  Int32 i32BaudRate,
                                                  JalvinixMMP.SerialParity eParity, 
                                                  Byte byDataBits, 
                                                  Byte byStopBits,
                                                  Boolean bHardwareFlowControl, 
                                                  Boolean bTestMessage, 
                                                  Int32 i32Eom, 
                                                  Boolean b4WireMode)
        {
            Int32 i32Result = -1;
            lock (objLock)
            {
                if (bIsOpen)
                {
                    if ((i32PortNumber < 0) || (i32PortNumber > 31))
                    {
                        bArgumentFault = true;
                        bCommFault = false;
                        bProtocolFault = false;
                        sFaultMessage = "i32PortNumber is out of range, expected values from 0 to 31 but received " + i32PortNumber.ToString();
                        LogErrorInformation();
                    }
                    else
                    {
                        // The buffer has 64 bytes, but only the first 16 are sent. It is later
                        // reused for the one-byte mode write.
                        Byte[] byaryPayload = new Byte[64];
                        byte[] byaryTemp = BitConverter.GetBytes(IPAddress.HostToNetworkOrder(i32TcpPort));
                        Array.Copy(byaryTemp, 0, byaryPayload, 0, 4);
                        byaryTemp = BitConverter.GetBytes(IPAddress.HostToNetworkOrder(i32BaudRate));
                        Array.Copy(byaryTemp, 0, byaryPayload, 4, 4);

                        Int32 i32Temp = 0;
                        // A parity value not listed here leaves the top byte at 0.
                        switch (eParity)
                        {
                            case JalvinixMMP.SerialParity.None:
                                i32Temp = 0x4E;
                                break;
                            case JalvinixMMP.SerialParity.Even:
                                i32Temp = 0x45;
                                break;
                            case JalvinixMMP.SerialParity.Odd:
                                i32Temp = 0x4F;
                                break;
                        }
                        // Uses the same packing the read decodes. For example, Odd parity, 7 data
                        // bits, 2 stop bits and flow control on give 0x4F070201.
                        i32Temp = (i32Temp << 24) | (byDataBits << 16) | (byStopBits << 8) | (bHardwareFlowControl == true ? 1 : 0);
                        byaryTemp = BitConverter.GetBytes(IPAddress.HostToNetworkOrder(i32Temp));

                        Array.Copy(byaryTemp, 0, byaryPayload, 8, 4);
                        // The test-and-message flag goes in the top byte of word 3, and the rest
                        // of that word is zero.
                        i32Temp = ((bTestMessage == true) ? 0x01000000 : 0x00000000);
                        byaryTemp = BitConverter.GetBytes(IPAddress.HostToNetworkOrder(i32Temp));
                        Array.Copy(byaryTemp, 0, byaryPayload, 12, 4);

                        Int64 i64Address = JalvinixMMP.i64cMMPSerialPortConfig + 16 * i32PortNumber;
                        i32Result = BlockWriteRequest(i64Address, byaryPayload, 0, 16);
                        if (i32Result < 0)
                        {
                            return i32Result;
                        }

                        i64Address = JalvinixMMP.i64cMMPSerialPortEom + 16 * i32PortNumber;
                        byaryTemp = BitConverter.GetBytes(IPAddress.HostToNetworkOrder(i32Eom));
                        i32Result = BlockWriteRequest(i64Address, byaryTemp, 0, 4);

                        if (i32Result < 0)
                        {
                            return i32Result;
                        }

                        // Writing one byte at base + port / 2 sets the mode byte for the port
                        // pair, so ports 10 and 11 both write byte 5. This changes the mode of the
                        // other port of the pair too.
                        byaryPayload[0] = (Byte)(b4WireMode == true ? 1 : 0);
                        i32Result = BlockWriteRequest(JalvinixMMP.i64cMMPSerialPortMode + (i32PortNumber / 2), byaryPayload, 0, 1);
                    }
                }
                else
                {
                    bCommFault = true;
                    bProtocolFault = false;
                    bArgumentFault = false;
                    sFaultMessage = "Object is not open.";
                    LogErrorInformation();
                }
            }
            return i32Result;
        }
        #endregion

        #region SSI
        /// <summary>
        /// Reads the 64-byte block of one SSI port and decodes its first nine big-endian words. The
        /// clock speed and inter-frame time are worked out from the stored divider and step count.
        /// Port numbers outside 0-31 set an argument fault and return -1 with no I/O.
        /// </summary>
        public Int32 ReadSsiModuleConfiguration(Int32 i32PortNumber, 
                                              out Int32 i32FrameSize, 
                                              out Single f32ClockSpeedkHz, 
                                              out Single f32InterFrameTimeUs,
                                              out Int32 i32MsbOffset, 
                                              out Int32 i32DataBits, 
                                              out Int32 i32ErrorBitOffset, 
                                              out Boolean bErrorBitLowIsError,
                                              out JalvinixMMP.eDataCode eCoding, 
                                              out Boolean bEnabled)
        {
            Int32 i32Result = -1;
            lock (objLock)
            {
                i32FrameSize = 0;
                f32ClockSpeedkHz = 0;
                f32InterFrameTimeUs = 0;
                i32MsbOffset = 0;
                i32DataBits = 0;
                i32ErrorBitOffset = 0;
                bErrorBitLowIsError = false;
                eCoding = JalvinixMMP.eDataCode.None;
                bEnabled = false;

                if (bIsOpen)
                {
                    if ((i32PortNumber < 0) || (i32PortNumber > 31))
                    {
                        bArgumentFault = true;
                        bCommFault = false;
                        bProtocolFault = false;
                        sFaultMessage = "i32PortNumber is out of range, expected values from 0 to 31 but received " + i32PortNumber.ToString();
                        LogErrorInformation();
                    }
                    else
                    {
                        // Each port has 64 bytes, so port 2 starts 128 bytes past the base.
                        Int64 i64Address = JalvinixMMP.i64cMMPSsiModuleBase + 64 * i32PortNumber;
                        i32Result = BlockReadRequest(i64Address, 64, false);
                        if (i32Result < 0)
                        {
                            return i32Result;
                        }
                        i32FrameSize = IPAddress.NetworkToHostOrder(BitConverter.ToInt32(byaryRx, 0));
                        // The clock is stored as a divider of a 20 MHz base (20,000 kHz). For example a
                        // stored 100 gives 200 kHz. A stored zero divides to infinity, not to zero.
                        f32ClockSpeedkHz = (Single)(20000.0 / IPAddress.NetworkToHostOrder(BitConverter.ToInt32(byaryRx, 4)));
                        // An infinite speed from a zero divider passes this test, and the
                        // inter-frame time then comes out as zero.
                        if (f32ClockSpeedkHz != 0)
                        {
                            // Converts back to microseconds as 1000 × steps ÷ kHz. A divider of
                            // 100, which is 200 kHz, with 10 steps gives 1000 × 10 ÷ 200 = 50 us.
                            f32InterFrameTimeUs = (Single)(1000.0 * IPAddress.NetworkToHostOrder(BitConverter.ToInt32(byaryRx, 8)) / f32ClockSpeedkHz);
                        }
                        i32MsbOffset = IPAddress.NetworkToHostOrder(BitConverter.ToInt32(byaryRx, 12));
                        i32DataBits = IPAddress.NetworkToHostOrder(BitConverter.ToInt32(byaryRx, 16));
                        i32ErrorBitOffset = IPAddress.NetworkToHostOrder(BitConverter.ToInt32(byaryRx, 20));
                        // A zero in word 6 means the error bit is active low.
                        bErrorBitLowIsError = (IPAddress.NetworkToHostOrder(BitConverter.ToInt32(byaryRx, 24)) == 0);
                        // Codes other than 0 (binary) and 1 (Gray code) are reported as None.
                        switch (IPAddress.NetworkToHostOrder(BitConverter.ToInt32(byaryRx, 28)))
                        {
                            case 0:
                                eCoding = JalvinixMMP.eDataCode.Binary;
                                break;
                            case 1:
                                eCoding = JalvinixMMP.eDataCode.GrayCode;
                                break;
                            default:
                                eCoding = JalvinixMMP.eDataCode.None;
                                break;
                        }
                        bEnabled = (IPAddress.NetworkToHostOrder(BitConverter.ToInt32(byaryRx, 32)) != 0);
                    }
                }
                else
                {
                    bCommFault = true;
                    bProtocolFault = false;
                    bArgumentFault = false;
                    sFaultMessage = "Object is not open.";
                    LogErrorInformation();
                }
            }
            return i32Result;
        }
        /// <summary>
        /// Encodes the same 64-byte block that ReadSsiModuleConfiguration decodes and writes it in
        /// one transaction. The nine fields fill the first 36 bytes, and the rest of the block is
        /// sent as zeros. Port numbers outside 0-31 set an argument fault and return -1 with no
        /// I/O.
        /// </summary>
        public Int32 WriteSsiModuleConfiguration(Int32 i32PortNumber, 
                                               Int32 i32FrameSize, 
                                               Single f32ClockSpeedkHz, 
                                               Single f32InterFrameTimeUs,
                                               Int32 i32MsbOffset, 
                                               Int32 i32DataBits, 
                                               Int32 i32ErrorBitOffset, 
                                               Boolean bErrorBitLowIsError,
                                               JalvinixMMP.eDataCode eCoding, 
                                               Boolean bEnabled)
        {
            Int32 i32Result = -1;
            lock (objLock)
            {
                if (bIsOpen)
                {
                    if ((i32PortNumber < 0) || (i32PortNumber > 31))
                    {
                        bArgumentFault = true;
                        bCommFault = false;
                        bProtocolFault = false;
                        sFaultMessage = "i32PortNumber is out of range, expected values from 0 to 31 but received " + i32PortNumber.ToString();
                        LogErrorInformation();
                    }
                    else
                    {
                        Byte[] byaryPayload = new Byte[64];
                        Array.Copy(BitConverter.GetBytes(IPAddress.HostToNetworkOrder(i32FrameSize)), 0, byaryPayload, 0, 4);
                        // Converts the clock speed in kHz to a divider of the 20 MHz base (20,000 kHz),
                        // rounding up, so a nonzero speed never gives a zero divider from rounding
                        // alone; a zero speed gives a zero divider.
                        Int32 i32Temp = (f32ClockSpeedkHz == 0) ? 0 : (Int32)Math.Ceiling(20000.0 / f32ClockSpeedkHz);
                        // For example, 300 kHz gives 20000 / 300 = 66.7, which is rounded up to 67
                        // and reads back as about 298.5 kHz.
                        Array.Copy(BitConverter.GetBytes(IPAddress.HostToNetworkOrder(i32Temp)), 0, byaryPayload, 4, 4);
                        // With a zero divider, the inter-frame word is left at zero.
                        if (i32Temp != 0)
                        {
                            // Inter-frame time in microseconds becomes a count of steps of the
                            // divider times 50 ns (20 a microsecond at divider 1), rounded up.
                            Array.Copy(BitConverter.GetBytes(IPAddress.HostToNetworkOrder((Int32)Math.Ceiling(f32InterFrameTimeUs * 20.0 / i32Temp))), 0, byaryPayload, 8, 4);
                        }
                        Array.Copy(BitConverter.GetBytes(IPAddress.HostToNetworkOrder(i32MsbOffset)), 0, byaryPayload, 12, 4);
                        Array.Copy(BitConverter.GetBytes(IPAddress.HostToNetworkOrder(i32DataBits)), 0, byaryPayload, 16, 4);
                        Array.Copy(BitConverter.GetBytes(IPAddress.HostToNetworkOrder(i32ErrorBitOffset)), 0, byaryPayload, 20, 4);
                        // The read takes a zero word as "low is error".
                        i32Temp = (bErrorBitLowIsError == true ? 0 : 1);
                        Array.Copy(BitConverter.GetBytes(IPAddress.HostToNetworkOrder(i32Temp)), 0, byaryPayload, 24, 4);
                        // Only binary and Gray code can be written. Any other value sets an
                        // argument fault and returns -1 before any I/O.
                        switch (eCoding)
                        {
                            case JalvinixMMP.eDataCode.Binary:
                                i32Temp = 0;
                                break;
                            case JalvinixMMP.eDataCode.GrayCode:
                                i32Temp = 1;
                                break;
                            default:
                                i32Temp = (Int32)eCoding;
                                bArgumentFault = true;
                                bCommFault = false;
                                bProtocolFault = false;
                                sFaultMessage = "Invalid SSI code used " + i32Temp.ToString();
                                LogErrorInformation();
                                return i32Result;
                        }
                        Array.Copy(BitConverter.GetBytes(IPAddress.HostToNetworkOrder(i32Temp)), 0, byaryPayload, 28, 4);
                        i32Temp = (bEnabled == true ? 1 : 0);
                        Array.Copy(BitConverter.GetBytes(IPAddress.HostToNetworkOrder(i32Temp)), 0, byaryPayload, 32, 4);

                        Int64 i64Address = JalvinixMMP.i64cMMPSsiModuleBase + 64 * i32PortNumber;
                        // The whole 64-byte buffer is sent, so every byte past offset 36 goes out
                        // as zero.
                        i32Result = BlockWriteRequest(i64Address, byaryPayload, 0, byaryPayload.Length);
                    }
                }
                else
                {
                    bCommFault = true;
                    bProtocolFault = false;
                    bArgumentFault = false;
                    sFaultMessage = "Object is not open.";
                    LogErrorInformation();
                }
            }
            return i32Result;
        }
        #endregion

        #region Brain Streaming - New methods for 1.5.
        /// <summary>
        /// Configures streaming of i32LengthOfStream bytes starting at u32JalvinixMMPAddress every
        /// i32IntervalMs to up to 8 listeners on one UDP port. Payload is six words then eight
        /// 4-byte address slots, 56 bytes in all.
        /// </summary>
        public Int32 WriteBrainStreamingConfiguration(Int32 i32IntervalMs, Int32 i32UdpPortDestination, String[] saryIpAddresses, UInt32 u32JalvinixMMPAddress, Int32 i32LengthOfStream)
        {
            Int32 i32Result = -1;
            // The buffer is larger than needed, and only the first i32PayloadLength bytes are
            // sent.
            Byte[] byaryPayload = new Byte[2048];

            lock (objLock)
            {
                // The count check comes before the open check, so too many addresses is reported
                // as an argument fault even on a closed object.
                if (saryIpAddresses.Length > 8)
                {
                    bCommFault = false;
                    bArgumentFault = true;
                    bProtocolFault = false;
                    sFaultMessage = "Length of saryIpAddresses is too long, only 8 addresses supported.";
                    LogErrorInformation();
                }
                else
                {
                    if (bIsOpen)
                    {
                        Byte[] byaryTemp;
                        int i32PayloadLength = 0;
                        // Six big-endian words come first: the start address as its 32-bit
                        // pattern, the stream length, a zero word, the interval, the destination
                        // port and another zero word.
                        byaryTemp = BitConverter.GetBytes(IPAddress.HostToNetworkOrder((Int32)u32JalvinixMMPAddress));
                        Array.Copy(byaryTemp, 0, byaryPayload, i32PayloadLength, byaryTemp.Length);
                        i32PayloadLength += byaryTemp.Length;
                        byaryTemp = BitConverter.GetBytes(IPAddress.HostToNetworkOrder(i32LengthOfStream));
                        Array.Copy(byaryTemp, 0, byaryPayload, i32PayloadLength, byaryTemp.Length);
                        i32PayloadLength += byaryTemp.Length;
                        byaryTemp = BitConverter.GetBytes(IPAddress.HostToNetworkOrder(0));
                        Array.Copy(byaryTemp, 0, byaryPayload, i32PayloadLength, byaryTemp.Length);
                        i32PayloadLength += byaryTemp.Length;
                        byaryTemp = BitConverter.GetBytes(IPAddress.HostToNetworkOrder(i32IntervalMs));
                        Array.Copy(byaryTemp, 0, byaryPayload, i32PayloadLength, byaryTemp.Length);
                        i32PayloadLength += byaryTemp.Length;
                        byaryTemp = BitConverter.GetBytes(IPAddress.HostToNetworkOrder(i32UdpPortDestination));
                        Array.Copy(byaryTemp, 0, byaryPayload, i32PayloadLength, byaryTemp.Length);
                        i32PayloadLength += byaryTemp.Length;
                        byaryTemp = BitConverter.GetBytes(IPAddress.HostToNetworkOrder(0));
                        Array.Copy(byaryTemp, 0, byaryPayload, i32PayloadLength, byaryTemp.Length);
                        i32PayloadLength += byaryTemp.Length;

                        // Exactly eight slots are always written: the given addresses first, then
                        // zero slots. With two addresses, slots 3 to 8 are zero.
                        for (int i32Index = 0; i32Index < 8; i32Index++)
                        {
                            if (i32Index >= saryIpAddresses.Length)
                            {
                                // A zero word is the same in either byte order, so no conversion
                                // is needed.
                                byaryTemp = BitConverter.GetBytes(0);
                                Array.Copy(byaryTemp, 0, byaryPayload, i32PayloadLength, byaryTemp.Length);
                                i32PayloadLength += byaryTemp.Length;
                                continue;
                            }
                            IPAddress ipAddress;
                            // An address that does not parse makes the method return -1 at once
                            // with no fault flag, message or log, and nothing is sent.
                            if (!IPAddress.TryParse(saryIpAddresses[i32Index], out ipAddress))
                            {
                                return -1;
                            }
                            // GetAddressBytes already returns the address in network order, so its
                            // bytes are copied as they are.
                            byaryTemp = ipAddress.GetAddressBytes();
                            Array.Copy(byaryTemp, 0, byaryPayload, i32PayloadLength, byaryTemp.Length);
                            i32PayloadLength += byaryTemp.Length;
                        }

                        i32Result = BlockWriteRequest(JalvinixMMP.i64cMMPStreamingAddress, byaryPayload, 0, i32PayloadLength);
                    }
                    else
                    {
                        bCommFault = true;
                        bArgumentFault = false;
                        bProtocolFault = false;
                        sFaultMessage = "Object is not open.";
                        LogErrorInformation();
                    }
                }
            }
            return i32Result;
        }
        #endregion
    }
}
