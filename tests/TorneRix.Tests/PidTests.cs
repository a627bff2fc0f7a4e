using System;
using BrainStandIn;
using Pelsarix.TorneRix;
using Xunit;

namespace TorneRix.Tests
{
    public class PidTests
    {
        [Fact]
        public void WrittenPidReadsBackWithSupervisoryInputAndQuantity()
        {
            using (Brain oBrain = StandIn.Start())
            {
                JalvinixMMP oMmp = StandIn.Open(oBrain);
                JalvinixMMP.stPid oWritten = new JalvinixMMP.stPid();
                oWritten.f32ProcessVariableOrInput = 1.5f;
                oWritten.f32Setpoint = 2.5f;
                oWritten.f32GainParameter = 0.75f;
                oWritten.f32PidScanTimeSeconds = 0.25f;
                oWritten.u32OutputDestinationJalvinixMmpAddress = 0xF0D81000;
                oWritten.eAlgorithm = JalvinixMMP.ePidAlgorithm.Isa_Obsolete;
                oWritten.bInManualMode = true;
                oWritten.bForceOutputWhenInputOutOfRange = true;
                oWritten.f32CurrentSetpoint = -4f;
                oWritten.f32SupervisoryInputToPid = 42.5f;
                Assert.Equal(0, oMmp.WritePid(9, oWritten, JalvinixMMP.ePidWriteOptions.InitializeAll));
                Assert.Equal(0, oMmp.WritePid(9, oWritten, JalvinixMMP.ePidWriteOptions.SupervisorPidInput));
                Assert.Equal(0, oMmp.WriteSingles(JalvinixMMP.i64cMmpPid1Base + 9 * 80, 1, new float[] { -0.5f }, 0));
                Assert.Equal(0, oMmp.WriteInts(JalvinixMMP.i64cMmpPid1Base + 9 * 80 + 36, 2, new Int32[] { 1, 6 }, 0));
                Assert.Equal(0, oMmp.WriteInts(JalvinixMMP.i64cMmpPidQuantityAddress, 1, new Int32[] { 96 }, 0));

                Assert.Equal(0, oMmp.ReadPid(9, out JalvinixMMP.stPid oRead));
                Assert.Equal(-0.5f, oRead.f32Error);
                Assert.Equal(42.5f, oRead.f32SupervisoryInputToPid);
                // The status bits follow the scan counter.
                Assert.Equal(1u, oRead.u32ScanCounter);
                Assert.False(oRead.bInputBelowLowScale);
                Assert.True(oRead.bInputAboveHighScale && oRead.bOutputForced);
                Assert.Equal(1.5f, oRead.f32ProcessVariableOrInput);
                Assert.Equal(2.5f, oRead.f32Setpoint);
                Assert.Equal(0.75f, oRead.f32GainParameter);
                Assert.Equal(0.25f, oRead.f32PidScanTimeSeconds);
                Assert.Equal(0xF0D81000u, oRead.u32OutputDestinationJalvinixMmpAddress);
                Assert.Equal(JalvinixMMP.ePidAlgorithm.Isa_Obsolete, oRead.eAlgorithm);
                Assert.True(oRead.bInManualMode);
                Assert.True(oRead.bForceOutputWhenInputOutOfRange);
                Assert.False(oRead.bSquareRootOfInput);
                Assert.Equal(-4f, oRead.f32CurrentSetpoint);
                Assert.Equal(0, oMmp.ReadPidQuantity(out Int32 i32Quantity));
                Assert.Equal(96, i32Quantity);

                // A negative index is reported as a communication fault.
                Assert.Equal(-1, oMmp.ReadPid(-1, out oRead));
                StandIn.AssertFault(oMmp, true, false, "negative PID index");
                oMmp.Close();
            }
        }
    }
}
