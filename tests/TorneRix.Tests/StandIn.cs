/*
 * Test helpers that start a Brain and open a JalvinixMMP connection to it over loopback. They also
 * create linked pseudo-terminal pairs with socat and check the fault flags and message the library
 * reports after a failed call.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using BrainStandIn;
using Pelsarix.TorneRix;
using Xunit;

namespace TorneRix.Tests
{
    /// <summary>Starts the stand-in brain in-process and opens the library on it.</summary>
    internal static class StandIn
    {
        internal static Brain Start()
        {
            Brain oBrain = new Brain();
            // The library is later pointed at oBrain.Port, so it connects to whatever port the
            // Brain reports after starting.
            oBrain.Start(0);
            return oBrain;
        }

        internal static JalvinixMMP Open(Brain oBrain, JalvinixMMP.Connection eConnection = JalvinixMMP.Connection.TcpIp, Int32 i32FreshnessMs = 0)
        {
            JalvinixMMP oMmp = new JalvinixMMP();
            // The two IPv6 connection kinds use the IPv6 loopback ::1, and every other kind uses
            // 127.0.0.1.
            Boolean bIpv6 = eConnection == JalvinixMMP.Connection.TcpIpv6 || eConnection == JalvinixMMP.Connection.UdpIpv6;
            Int32 i32Result = oMmp.Open(bIpv6 ? "::1" : "127.0.0.1", oBrain.Port, eConnection, 2000, i32FreshnessMs);
            oMmp.GetExtendedErrorInformation(out String sMessage, out Boolean bCommFault, out Boolean bProtocolFault, out Boolean bArgumentFault);
            // On failure the library's extended error message becomes the assertion text, so a
            // failed connect shows its cause.
            Assert.True(i32Result == 0, sMessage);
            return oMmp;
        }

        /// <summary>Makes a pty pair with socat; the returned process holds it until killed.</summary>
        internal static Process PtyPair(String sBrainEnd, String sLibraryEnd)
        {
            Process oSocat = Process.Start("socat", "pty,raw,echo=0,link=" + sBrainEnd + " pty,raw,echo=0,link=" + sLibraryEnd);
            // Polls every 50 ms, at most 100 times (about 5 s), until socat has created both link
            // paths. The process is returned either way, and the caller must kill it.
            for (Int32 i = 0; i < 100 && !(File.Exists(sBrainEnd) && File.Exists(sLibraryEnd)); i++)
            {
                Thread.Sleep(50);
            }
            return oSocat;
        }

        internal static void AssertFault(JalvinixMMP oMmp, Boolean bComm, Boolean bArgument, String sMessagePart = "")
        {
            // The protocol fault flag is read but not compared, so only the communication and
            // argument flags and the message text are checked.
            oMmp.GetExtendedErrorInformation(out String sMessage, out Boolean bCommFault, out Boolean bProtocolFault, out Boolean bArgumentFault);
            Assert.Equal(bComm, bCommFault);
            Assert.Equal(bArgument, bArgumentFault);
            Assert.Contains(sMessagePart, sMessage);
        }
    }
}
