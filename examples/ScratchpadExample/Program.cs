// Opens a TCP connection to a brain, writes a few scratchpad floats, reads them back, reads the
// brain's diagnostics and closes: dotnet run --project examples/ScratchpadExample -- HOST PORT
using System;
using Pelsarix.TorneRix;

namespace ScratchpadExample
{
    public static class Program
    {
        public static Int32 Main(String[] saryArgs)
        {
            JalvinixMMP oMmp = new JalvinixMMP();
            String sMessage;
            Boolean bCommFault, bProtocolFault, bArgumentFault;
            // Both arguments are required: a missing one throws IndexOutOfRangeException and a
            // non-numeric port throws FormatException, before any connection is tried. Any
            // non-zero result from Open is treated as failure.
            if (oMmp.Open(saryArgs[0], Int32.Parse(saryArgs[1]), JalvinixMMP.Connection.TcpIp, 2000, 0) != 0)
            {
                oMmp.GetExtendedErrorInformation(out sMessage, out bCommFault, out bProtocolFault, out bArgumentFault);
                Console.WriteLine("Open failed: " + sMessage);
                return 1;
            }
            float[] f32aryWritten = new float[] { 1.5f, -2.25f, 3.125f };
            float[] f32aryRead = new float[f32aryWritten.Length];
            // The write's result is discarded, so only the read's result is printed.
            oMmp.ScratchpadFloatWrite(f32aryWritten, 0, f32aryWritten.Length, 0);
            Int32 i32Result = oMmp.ScratchpadFloatRead(f32aryRead, 0, f32aryRead.Length, 0);
            Console.WriteLine("Scratchpad floats 0-2: " + String.Join(", ", f32aryRead) + " (result " + i32Result + ")");

            JalvinixMMP.structBrainDiagnosticInformation oInfo;
            i32Result = oMmp.ReadBrainDiagnosticInformation(out oInfo);
            Console.WriteLine("Diagnostics (result " + i32Result + "): device '" + oInfo.sDevice + "', firmware " + oInfo.sFirmwareVersion + ", IP " + oInfo.sIpAddress + ", up " + oInfo.sUpTime);
            oMmp.Close();
            return 0;
        }
    }
}
