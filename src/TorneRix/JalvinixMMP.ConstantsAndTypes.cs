using System;
using System.Runtime.InteropServices;

namespace Pelsarix.TorneRix
{
    /// <summary>
    /// The root class for the entire TorneRix.dll
    /// </summary>
    public partial class JalvinixMMP
    {
        #region Constants and Enums

        /// <summary>
        /// Determines what unit the analog write value is reported in
        /// </summary>
        public enum AnalogWriteOptions
        {
            /// <summary>
            /// Write units are in Engineering Units.
            /// </summary>
            EngineeringUnits = 0,

            /// <summary>
            /// Write units are in tenths of a percent
            /// </summary>
            Counts = 1,

            /// <summary>
            /// TPO using Tenths of a Percent Resolution
            /// </summary>
            AnalogTpoResolution = 2,

            /// <summary>
            /// TPO using Period (not clear)
            /// </summary>
            AnalogTpoPeriod = 3
        }

        /// <summary>
        /// Determines what unit the analog write value is reported in
        /// 4096 count version
        /// </summary>
        public enum AnalogWriteOptions4096
        {
            /// <summary>
            /// Write units are in Engineering Units.
            /// </summary>
            EngineeringUnits = 0,

            /// <summary>
            /// Write units are in counts
            /// </summary>
            Counts = 1,

            /// <summary>
            /// TPO using Period (not clear)
            /// </summary>
            TpoPeriod = 3
        }

        /// <summary>
        /// Temperature scales.
        /// </summary>
        public enum TemperatureScale
        {
            /// <summary>
            /// The numeric values of this enum are an ordering shared with the device, so keep them
            /// as they stand when adding entries.
            /// </summary>
            Celsius = 0,
            Kelvin = 1,
            Fahrenheit = 2,
            Rankine = 3,
        }

        /// <summary>
        /// Transport used to reach the brain; values 1 to 4 pair UDP and TCP over IPv4 and IPv6,
        /// and 5 is serial.
        /// </summary>
        public enum Connection
        {
            UdpIp = 1,
            TcpIp = 2,
            UdpIpv6 = 3,
            TcpIpv6 = 4,
            SerialOst = 5,
        }

        /// <summary>
        /// Available system commands that can be sent to the Ethernet Brain.
        /// </summary>
        public enum StatusWriteCommand
        {
            /// <summary>
            /// Command codes start at 1; each value is the number sent to the brain, so renumbering
            /// changes which command runs.
            /// </summary>
            PowerUpClear = 1,           //!< Power - up clear
            ResetToDefaults = 2,        //!< Reset to default values
            StoreToFlash = 3,           //!< Store to flash memory
            EraseFlash = 4,         //!< Erase flash memory
            ResetHardware = 5,      //!<Reset the brain
            ClearDigitalEvents = 6,     //!< Clear the digital events table
            ClearAlarmsConfig = 7,          //!< Clear the analog and digital alarms table
            ClearPPPConfig = 8,         //!< Clear the PPP settings
            ClearEMailConfig = 9,       //!< Clear the Email settings
            ClearDigitalEventsExpanded = 10,    //!< Clear the expanded digital events table
            ClearPidLoops = 11,         //!< Clear all the PID loops
            ClearDataLog = 12,          //!< Clear the data logger settings
        }

        /// <summary>
        /// The underlying values are the point counts themselves, 64 and 512, so an IoModel can be
        /// cast straight to a count.
        /// </summary>
        public enum IoModel
        {
            IoModel64 = 64,
            IoModel512 = 512,
        }

        /// <summary>
        /// Values 0, 1 and 2 map directly onto the serial parity setting; keep them in this order.
        /// </summary>
        public enum SerialParity
        {
            None = 0,
            Odd = 1,
            Even = 2
        }

        /// <summary>
        /// Values 1 to 4 are kept only so older stored numbers still decode; 5 to 8 are the current
        /// algorithms and 0 turns the loop off.
        /// </summary>
        public enum ePidAlgorithm
        {
            Disabled = 0,
            VelocityB_Obsolete = 1,
            Isa_Obsolete = 2,
            Parallel_Obsolete = 3,
            Interacting_Obsolete = 4,
            VelocityC = 5,
            Isa = 6,
            Parallel = 7,
            Interacting = 8
        }

        /// <summary>
        /// Selects which single PID field a write changes; InitializeAll is 0, so a default-valued
        /// option writes every field.
        /// </summary>
        public enum ePidWriteOptions
        {
            InitializeAll = 0,
            ProcessVariable = 1,
            Setpoint = 2,
            PCoefficient = 3,
            ICoefficient = 4,
            DCoefficient = 5,
            FFGain = 6,
            OutputChangesAllowed = 7,
            ProcessVariableClamps = 8,
            OutputClamps = 9,
            Scantime = 10,
            OutputForceValuesWhenInputOutOfRange = 11,
            ProcessVariableJalvinixMmpAddress = 12,
            SetpointJalvinixMmpAddress = 13,
            OutputJalvinixMmpAddress = 14,
            PidAlgorithm = 15,
            PidAutoManualMode = 16,
            ConfigurationFlags = 17,
            SupervisorPidInput = 18
        }

        /// <summary>
        /// None is -1 so it can never collide with a real code, which counts up from 0.
        /// </summary>
        public enum eDataCode
        {
            Binary = 0,
            GrayCode = 1,
            None = -1
        }

        /// <summary>
        /// These are bit masks rather than a sequence: QuadratureIndex 0x41 shares bit 0x01 with
        /// Counter, so test features with masks, not equality.
        /// </summary>
        public enum eDigitalFeature
        {
            None = 0,
            Counter = 0x0001,
            QuadratureSimple = 0x0004,
            QuadratureIndex = 0x0041
        }

        internal enum ePointType
        {
            cePointTypeDigitalOutput = 0,
            cePointTypeDigitalInputPullDown = 1
        }

        internal const Int32 i32cBasicBufferSize = 65535;
        internal const Int32 i32cMMPLowDensityDigitalBankLength = 24;
        internal const Int32 i32cMinimumTimeoutMs = 51;
        internal const Int32 i32cMmpPid1BlockSize = 80;
        internal const Int32 i32cMmpPid2BlockSize = 128;
        internal const Int32 i32cStreamingMMPAddressLength = 60;
        internal const Int32 i32Rack4096Points = 4096;
        internal const Int64 i64cMmpPulseConfigureLength = 48;
        internal const Int64 i64cMMPPointConfiguration4096 = 0xFFFFF0100000;
        internal const Int64 i64cMMPScannerFlagRead = 0xFFFFF0300054;

        internal const Int64 i64cMMPCommandStatus = 0xFFFFF0400000;
        internal const Int64 i64cMMPFOrCStatus = 0xFFFFF0401000;
        internal const Int64 i64cMMPWatchdogTimeMs = 0xFFFFF0402000;
        internal const Int64 i64cMMPDateTimeAddress = 0xFFFFF0403000;
        internal const Int64 i64cMMPScannerFlagWrite = 0xFFFFF0404000;
        internal const Int64 i64cMMPSerialPortConfig = 0xFFFFF0405000;
        internal const Int64 i64cMMPSerialPortEom = 0xFFFFF0406000;
        internal const Int64 i64cMMPSerialPortMode = 0xFFFFF0407000;
        internal const Int64 i64cMMPSsiModuleBase = 0xFFFFF0408000;
        internal const Int64 i64cMMPStreamingAddress = 0xFFFFF0409000;
        internal const Int64 i64cMmpEnableSbCommunicationBlinkCode = 0xFFFFF040A000;
        internal const Int64 i64cMmpPidQuantityAddress = 0xFFFFF040B000;
        internal const Int64 i64cMmpPid1Base = 0xFFFFF040C000;
        internal const Int64 i64cMmpPid2Base = 0xFFFFF041C000;
        internal const Int64 i64cMmpCustomAddresses = 0xFFFFF042C000;
        internal const Int64 i64cMmpCustomData = 0xFFFFF042D000;
        internal const Int64 i64cMMPScratchpadBitsRead = 0xFFFFF042E000;
        internal const Int64 i64cMMPScratchpadBitsWrite = 0xFFFFF042F000;
        internal const Int64 i64cMMPF32Scratchpad0 = 0xFFFFF0430000;
        internal const Int64 i64cMMPF32Scratchpad1 = 0xFFFFF0431000;
        internal const Int64 i64cMMPI32Scratchpad0 = 0xFFFFF043A000;
        internal const Int64 i64cMMPI32Scratchpad1 = 0xFFFFF043B000;
        internal const Int64 i64cMMPI64Scratchpad0 = 0xFFFFF0444000;
        internal const Int64 i64cMMPStringAddressBase = 0xFFFFF0446000;
        internal const Int64 i64cMMPLowDensityDigitalBankArea64 = 0xFFFFF0449000;
        internal const Int64 i64cMMPDigitalBankWrite64 = 0xFFFFF044A000;
        internal const Int64 i64cMMPDigitalActivateCounters64 = 0xFFFFF044B000;
        internal const Int64 i64cMMPCounterStatus = 0xFFFFF044C000;
        internal const Int64 i64cMMPOnLatchBase64 = 0xFFFFF044D000;
        internal const Int64 i64cMMPOffLatchBase64 = 0xFFFFF044E000;
        internal const Int64 i64cMMPReadCounterBase64 = 0xFFFFF044F000;
        internal const Int64 i64cMMPReadClearCounterBase64 = 0xFFFFF0450000;
        internal const Int64 i64cMMPAnalogBankStates64 = 0xFFFFF0451000;
        internal const Int64 i64cMMPAnalogReadClearMin = 0xFFFFF0452000;
        internal const Int64 i64cMMPAnalogReadClearMax = 0xFFFFF0453000;
        internal const Int64 i64cMMPAnalogPointRead = 0xFFFFF0454000;
        internal const Int64 i64cMMPAnalogBankWriteEu64 = 0xFFFFF0455000;
        internal const Int64 i64cMMPAnalogBankWriteCount64 = 0xFFFFF0456000;
        internal const Int64 i64cMMPPointConfiguration64 = 0xFFFFF0457000;
        internal const Int64 i64cMMPHighDensityDigitalStateLatch = 0xFFFFF0458000;
        internal const Int64 i64cMMPHighDensityDigitalReadClear = 0xFFFFF0459000;
        internal const Int64 i64cMMPHighDensityDigitalCounters = 0xFFFFF045A000;
        internal const Int64 i64cMMPHighDensityDigitalCountersClear = 0xFFFFF045B000;
        internal const Int64 i64cMMPHighDensityWrite = 0xFFFFF045C000;
        internal const Int64 i64cMMPAnalogEus512 = 0xFFFFF045D000;
        internal const Int64 i64cMmpDigital64PointArea = 0xFFFFF045E000;
        internal const Int64 i64cMmpPulseConfigure = 0xFFFFF045F000;
        internal const Int64 i64cMmpPulseMustStartOnBankArea = 0xFFFFF0465000;

        #endregion

        #region Diagnostics

        /// <summary>
        /// Diagnostic information reported by an Ethernet Brain.
        /// </summary>
        public struct structBrainDiagnosticInformation
        {
            /// <summary>
            /// The model/type of JalvinixMMP Device.
            /// </summary>
            public string sDevice;
            /// <summary>
            /// The software firmware version in integer format.
            /// </summary>
            public UInt32 u32FirmwareVersion;
            /// <summary>
            /// The software firmware version in string format "Major-Minor Build".
            /// </summary>
            public string sFirmwareVersion;
            /// <summary>
            /// The date of release of the firmware "Month Date, Year".
            /// </summary>
            public string sFirmwareDate;
            /// <summary>
            /// The u32 fields hold raw numbers from the brain and the matching s fields hold their
            /// text forms; keep each pair in step.
            /// </summary>
            public string sFirmwareTime;
            public UInt32 u32IpAddress;
            public string sIpAddress;
            public UInt32 u32SubnetworkAddress;
            public string sSubnetworkAddress;
            public UInt32 u32ScannerFlags;
            public UInt32 u324ChannelDigitalScanCount;
            public UInt32 u32AnalogHighDensityScanCount;
            /// <summary>
            /// Uptime is held twice, as a 64-bit millisecond count and as seconds plus milliseconds
            /// further down, so a consumer can use either one.
            /// </summary>
            public UInt64 u64MsSincePowerup;
            public string sUpTime;
            public string sEstimatedRestartTime;
            public UInt32 u32SmartModulesPresent;
            public UInt32 u32ArcnetReconfigsDetected;
            public UInt32 u32ArcnetReconfigInitatedbyIoUnit;
            public UInt32 u32ArcnetTransmitAttempts;
            public UInt32 u32ArcnetAcks;
            public UInt32 u32ArcnetTimeouts;
            public UInt32 u32ArcnetOther;
            public UInt32 u32ArcnetTimeoutValue;
            public UInt32 u32ArcnetReceiveInterrupts;
            public UInt32 u32EthernetErrorsLateCollisions;
            public UInt32 u32EthernetErrorsExcessiveCollisions;
            public UInt32 u32EthernetErrorsOthers;
            public UInt32 u32EthernetMACResets;
            public UInt32 u32DigitalOutputResets;
            public UInt32 u32DigitalInterruptFailures;
            /// <summary>
            /// This array is a reference, so copying the struct shares it rather than duplicating
            /// it.
            /// </summary>
            public UInt32[] u32aryModulesTimesDiscovered;
            public UInt32 u32SecondsSincePowerup;
            public UInt32 u32MsSincePowerup;
        };

        #endregion

        #region Structs

        /// <summary>
        /// Read-only structure holding an JalvinixMMP PID structure read from a module.
        /// 
        /// NOTE: The BrainEngine supports the JalvinixMMP::stPidConfiguration in version
        /// 2.62 forward.  The information shown here supports PID structure supported in 
        /// BrainEngine version 3.4.
        /// 
        ///   ------------------------------------------
        ///   Value                   Description
        ///   ------------------------------------------
        ///   eAlgorithm              The current PID mode (JalvinixMMP.ePidAlgorithm) in use.
        ///   bInManualMode           true = manual mode, false = auto mode.
        ///   u32InputSourceJalvinixMmpAddress    The JalvinixMMP AI channel address for the Process Variable 
        ///                           if this is 0xFFFF FFFF then it is being overridden 
        ///                           by the last supervisory mode PV value. 
        ///   u32SetpointSourceJalvinixMmpAddress The Jalvinix MMP AO (or RTD/TC with large container on) channel 
        ///                           address for the PID Setpoint.
        ///   u32OutputDestinationJalvinixMmpAddress   The Jalvinix MMP AO channel address for the PID Output.
        ///   f32CurrentInput         The current pid input shown as percent of/output or input scale.
        ///   f32CurrentSetpoint      The current pid setpoint shown as engineering units.
        ///   f32CurrentOutput        The current pid output shown as percent of output scale.
        ///   f32GainParameter        The current Gain parameter contained in the PID structure.
        ///   f32FeedForwardGainParameter The current FFGain parameter contained in the PID structure.
        ///   f32DerivativeParameter  The current Derivative parameter contained in the PID structure.
        ///   f32IntegralParameter    The current Integral parameter contained in the PID structure.
        ///   f32InputLowRange        The current PV low scale in engineering units.
        ///   f32InputHighRange       The current PV high scale in engineering units.
        ///   f32OutputLowerClamp     The current output low clamp in percent of output scale.
        ///   f32OutputUpperClamp     The current output high clamp in percent of output scale.
        ///   f32PidScanTimeSeconds   The current scan rate in seconds.
        ///   
        ///   All other fields are PID Algorithms internal values and are useful in 
        ///   monitoring the algorithm values.
        ///   
        /// </summary>
        public struct stPid
        {
            //
            //  The variable has to match the Ethernet Brain JalvinixMMP struct, front to back
            //  In addition the C struct contains 1 byte when packed as byte on a 8-bit board.
            //  
            public float f32Error;
            /// <summary>
            /// Field order and sizes must match the brain's PID layout byte for byte; inserting,
            /// removing or reordering a field shifts everything after it.
            /// </summary>
            public float f32GainContribution;
            public float f32IntegralContribution;
            public float f32DerivativeContribution;
            public float f32CurrentIntegral;
            public UInt32 u32ScanCounter;
            /// <summary>
            /// Each bool is marshalled as one byte to match the device struct; without I1 it
            /// defaults to four bytes and breaks the layout.
            /// </summary>
            [MarshalAs(UnmanagedType.I1)]
            public bool bInputBelowLowScale;
            [MarshalAs(UnmanagedType.I1)]
            public bool bInputAboveHighScale;
            [MarshalAs(UnmanagedType.I1)]
            public bool bOutputForced;
            public float f32ProcessVariableOrInput;
            public float f32Setpoint;
            public float f32CurrentFeedForwardContribution;
            public float f32CurrentOutput;
            public float f32GainParameter;
            public float f32IntegralParameter;
            public float f32DerivativeParameter;
            public float f32FeedForwardGainParameter;
            public float f32MaximumOutputChange;
            public float f32MinimumOutputChange;
            public float f32InputLowRange;
            public float f32InputHighRange;
            public float f32OutputLowerClamp;
            public float f32OutputUpperClamp;
            public float f32PidScanTimeSeconds;
            public float f32InputLowOutputForceValue;
            public float f32InputHighOutputForceValue;
            /// <summary>
            /// All three address fields use 0xFFFFFFFF to mean no JalvinixMMP address is assigned, so
            /// never treat that value as a real address.
            /// </summary>
            public UInt32 u32InputSourceJalvinixMmpAddress;          // 0xFFFFFFFF if not set as JalvinixMMP Address
            public UInt32 u32SetpointSourceJalvinixMmpAddress;      // 0xFFFFFFFF if not set as JalvinixMMP Address
            public UInt32 u32OutputDestinationJalvinixMmpAddress;   // 0xFFFFFFFF if not set as JalvinixMMP Address
            /// <summary>
            /// The enum is marshalled at the enum's underlying int size, four bytes.
            /// </summary>
            public JalvinixMMP.ePidAlgorithm eAlgorithm;
            [MarshalAs(UnmanagedType.I1)]
            public bool bInManualMode;
            [MarshalAs(UnmanagedType.I1)]
            public bool bSquareRootOfInput;
            [MarshalAs(UnmanagedType.I1)]
            public bool bForceOutputWhenInputOutOfRange;
            [MarshalAs(UnmanagedType.I1)]
            public bool bSwitchToManualWhenInputOutOfRange;
            public float f32CurrentInput;
            public float f32CurrentSetpoint;
            public float f32SupervisoryInputToPid;        // Can be set by the user to override the process variable in auto mode.
        }

        #endregion

    }

}
