using System;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace Pelsarix.TorneRix
{
#region JalvinixMMP Class
	public partial class JalvinixMMP
	{
		//@cmember
		/* Reads the HDDO state latch for a module and point.  This is the current value. */
		public int ReadHighDensityDigitalState(int i32Module, int i32Point, out bool bState)
		{
			int	i32Return = -1;
			bState = false;

			lock(objLock)
			{
				if (bIsOpen == false)
				{
					bCommFault = true;
					bArgumentFault = false;
					bProtocolFault = false;
					sFaultMessage = "Object is not open.";
					goto ErrorHandler;
				}

				if (i32Module < 0 || i32Module > 15)
				{
					bArgumentFault = true;
					bCommFault = false;
					bProtocolFault = false;
					sFaultMessage = "Module index is out of range (0 through 15). method received the value " + i32Module;
					goto ErrorHandler;
				}

				if (i32Point < 0 || i32Point > 63)
				{
					bArgumentFault = true;
					bCommFault = false;
					bProtocolFault = false;
					sFaultMessage = "Point index is out of range (0 through 63). method received the value " + i32Point;
					goto ErrorHandler;
				}

				// Each module's state latch block is 64 bytes apart and the state is its first 8
				// bytes, read as one big-endian 64-bit value.
				i32Return = BlockReadRequest(i64cMMPHighDensityDigitalStateLatch + 64 * i32Module, 8, true);
				if (i32Return < 0) goto ErrorHandler;

				// The received bytes are reversed in place to host order, so byaryRx no longer
				// holds wire order afterwards.
				if(BitConverter.IsLittleEndian)
					Array.Reverse(byaryRx, 0, 8);
				UInt64 u64ModuleValue = BitConverter.ToUInt64(byaryRx, 0);
				// Bit i32Point of the module value is the state of that point, so points 0 through
				// 63 map to bits 0 through 63.
				bState = (u64ModuleValue & (((UInt64) 0x1) << (i32Point))) != 0 ? true : false;

			}	// lock objLock


		ErrorHandler:
			return i32Return;
		}	//@cmember ReadHighDensityDigitalState

		//@cmember
		/* Method to read and optionally clear the high density digital state latches. */
		public int ReadOptionallyClearHighDensityDigitalLatches(bool bClear, bool[] baryOnLatches, bool[] baryOffLatches, int i32StartIndex)
		{
			int	i32Return = -1;

			lock(objLock)
			{
				if (bIsOpen == false)
				{
					bCommFault = true;
					bArgumentFault = false;
					bProtocolFault = false;
					sFaultMessage = "Object is not open.";
					LogErrorInformation();
					goto ErrorHandler;
				}

				// The arrays must hold 512 entries from i32StartIndex; a start index of 10 needs a
				// length of at least 522.
				if (baryOnLatches.Length < i32StartIndex + 512)
				{
					bArgumentFault = true;
					bCommFault = false;
					bProtocolFault = false;
					sFaultMessage = "Array baryOnLatches is too short. Expect " + (i32StartIndex + 512) + " but the passed table has a length of " + baryOnLatches.Length + ".";
					LogErrorInformation();
					goto ErrorHandler;
				}

				if (baryOffLatches.Length < i32StartIndex + 512)
				{
					bArgumentFault = true;
					bCommFault = false;
					bProtocolFault = false;
					sFaultMessage = "Array baryOffLatches is too short. Expect " + (i32StartIndex + 512) + " but the passed table has a length of " + baryOffLatches.Length + ".";
					LogErrorInformation();
					goto ErrorHandler;
				}

				//	If clearing then read the cleared version or read the normal version
				if (bClear)
				{
					// The read-and-clear area is 32 bytes per module: on latches at offset 0 and
					// off latches at 8. 16 modules times 32 gives 512 bytes.
					i32Return = BlockReadRequest(i64cMMPHighDensityDigitalReadClear, 512, false);
					if (i32Return < 0) goto ErrorHandler;

					for (int i32Module = 0; i32Module < 16; i32Module++)
					{
						Int64	i64On = IPAddress.NetworkToHostOrder(BitConverter.ToInt64(byaryRx, 0 + i32Module * 32));
						Int64	i64Off  = IPAddress.NetworkToHostOrder(BitConverter.ToInt64(byaryRx, 8 + i32Module * 32));

						//	Translate the module values into individual state values
						int i32ModulePoint;
						// Only the low 32 bits of each 64-bit latch word are unpacked, giving 16
						// times 32 = 512 points.
						for (i32ModulePoint = 0; i32ModulePoint < 32; i32ModulePoint++)
						{
							baryOnLatches[i32Module * 32 + i32ModulePoint + i32StartIndex] = (i64On & ((Int64) 1 << i32ModulePoint)) != 0 ? true : false;
							baryOffLatches[i32Module * 32 + i32ModulePoint + i32StartIndex] = (i64Off & ((Int64) 1 << i32ModulePoint)) != 0 ? true : false;
						}	// for every point in the module

					}	// for every module

				}	// if we are clearing
				else
				{
					// The plain latch area is 64 bytes per module: state at 0, on latches at 8 and
					// off latches at 16. 16 modules times 64 gives 1024 bytes.
					i32Return = BlockReadRequest(i64cMMPHighDensityDigitalStateLatch, 1024, true);
					if (i32Return < 0) goto ErrorHandler;

					//	For all of the modules supported
					for (int i32Module = 0; i32Module < 16; i32Module++)
					{
						Int64	i64On = IPAddress.NetworkToHostOrder(BitConverter.ToInt64(byaryRx, 8 + i32Module * 64));
						Int64	i64Off = IPAddress.NetworkToHostOrder(BitConverter.ToInt64(byaryRx, 16 + i32Module * 64));


						//	Translate the module values into individual state values
						int i32ModulePoint;
						for (i32ModulePoint = 0; i32ModulePoint < 32; i32ModulePoint++)
						{
							baryOnLatches[i32Module * 32 + i32ModulePoint + i32StartIndex] = (i64On & ((Int64) 1 << i32ModulePoint)) != 0 ? true : false;
							baryOffLatches[i32Module * 32 + i32ModulePoint + i32StartIndex] = (i64Off & ((Int64) 1 << i32ModulePoint)) != 0 ? true : false;
						}	// for every point in the module

					}	// For every module
				}	// else we are not clearing

			}	// lock(objLock)

		ErrorHandler:
			return i32Return;
		}	//@cmember OptionallyClearHighDensityDigitalLatches32


		//@cmember
		/* Method to read and optionally clear the high density digital state latches. */
		public int ReadOptionallyClearHighDensityDigitalLatches(bool bClear, UInt32[] u32aryOnLatches, UInt32[] u32aryOffLatches, int i32StartIndex)
		{
			int	i32Return = -1;

			lock(objLock)
			{
				if (bIsOpen == false)
				{
					bCommFault = true;
					bArgumentFault = false;
					bProtocolFault = false;
					sFaultMessage = "Object is not open.";
					LogErrorInformation();
					goto ErrorHandler;
				}

				//	1 integer per module * 16 modules = 16 elements
				if (u32aryOnLatches.Length < i32StartIndex + 16)
				{
					bArgumentFault = true;
					bCommFault = false;
					bProtocolFault = false;
					sFaultMessage = "Array u32aryOnLatches is too short. Expect " + (i32StartIndex + 16) + " but the passed table has a length of " + u32aryOnLatches.Length + ".";
					LogErrorInformation();
					goto ErrorHandler;
				}

				if (u32aryOffLatches.Length < i32StartIndex + 16)
				{
					bArgumentFault = true;
					bCommFault = false;
					bProtocolFault = false;
					sFaultMessage = "Array u32aryOffLatches is too short. Expect " + (i32StartIndex + 16) + " but the passed table has a length of " + u32aryOffLatches.Length + ".";
					LogErrorInformation();
					goto ErrorHandler;
				}

				//	If clearing then read the cleared version or read the normal version
				if (bClear)
				{
					i32Return = BlockReadRequest(i64cMMPHighDensityDigitalReadClear, 512, false);
					if (i32Return < 0) goto ErrorHandler;

					int i32Index = i32StartIndex;
					for (int i32Module = 0; i32Module < 16; i32Module++)
					{
						// Casting to UInt32 keeps only the low 32 bits of each latch word, one
						// word per module.
						u32aryOnLatches[i32Index] = (UInt32)IPAddress.NetworkToHostOrder(BitConverter.ToInt64(byaryRx, 0 + i32Module * 32));
						u32aryOffLatches[i32Index] = (UInt32)IPAddress.NetworkToHostOrder(BitConverter.ToInt64(byaryRx, 8 + i32Module * 32));

						//	Move to the next index
						i32Index += 1;

					}	// for every module

				}	// if we are clearing
				else
				{
					i32Return = BlockReadRequest(i64cMMPHighDensityDigitalStateLatch, 1024, true);
					if (i32Return < 0) goto ErrorHandler;

					int i32Index = i32StartIndex;
					for (int i32Module = 0; i32Module < 16; i32Module++)
					{
						u32aryOnLatches[i32Index] = (UInt32)IPAddress.NetworkToHostOrder(BitConverter.ToInt64(byaryRx, 8 + i32Module * 64));
						u32aryOffLatches[i32Index] = (UInt32)IPAddress.NetworkToHostOrder(BitConverter.ToInt64(byaryRx, 16 + i32Module * 64));

						//	Move to the next index
						i32Index += 1;

					}	// for every module
				}	// else we are not clearing
			}	// lock(objLock)

		ErrorHandler:
			return i32Return;
		}	//@cmember OptionallyClearHighDensityDigitalLatches32




		//@cmember
		/* Method to read and optionally clear the high density digital state latches. */
		public int ReadOptionallyClearHighDensityDigitalLatches(int i32StartModule, int i32EndModule,
				bool bClear, bool[] baryOnLatches, bool[] baryOffLatches, int i32StartIndex)
		{
			int	i32Return = -1;

			lock(objLock)
			{
				if (bIsOpen == false)
				{
					bCommFault = true;
					bArgumentFault = false;
					bProtocolFault = false;
					sFaultMessage = "Object is not open.";
					LogErrorInformation();
					goto ErrorHandler;
				}

				if (baryOnLatches.Length < i32StartIndex + (i32EndModule - i32StartModule + 1) * 32)
				{
					bArgumentFault = true;
					bCommFault = false;
					bProtocolFault = false;
					sFaultMessage = "Array baryOnLatches is too short. Expect " + (i32StartIndex + (i32EndModule - i32StartModule + 1) * 32) + " but the passed table has a length of " + baryOnLatches.Length + ".";
					LogErrorInformation();
					goto ErrorHandler;
				}

				if (baryOffLatches.Length < i32StartIndex + (i32EndModule - i32StartModule + 1) * 32)
				{
					bArgumentFault = true;
					bCommFault = false;
					bProtocolFault = false;
					sFaultMessage = "Array baryOffLatches is too short. Expect " + (i32StartIndex + (i32EndModule - i32StartModule + 1) * 32) + " but the passed table has a length of " + baryOffLatches.Length + ".";
					LogErrorInformation();
					goto ErrorHandler;
				}

				//	If clearing then read the cleared version or read the normal version
				if (bClear)
				{
					// The read-and-clear area is 32 bytes per module, as the loop below decodes.
					i32Return = BlockReadRequest(i64cMMPHighDensityDigitalReadClear + i32StartModule * 32, (i32EndModule - i32StartModule + 1) * 32, false);
					if (i32Return < 0) goto ErrorHandler;

					int i32Index = i32StartIndex;
					for (int i32Module = 0; i32Module <= (i32EndModule - i32StartModule); i32Module++)
					{
						int	i32On = (int)IPAddress.NetworkToHostOrder(BitConverter.ToInt64(byaryRx, 0 + i32Module * 32));
						int	i32Off = (int)IPAddress.NetworkToHostOrder(BitConverter.ToInt64(byaryRx, 8 + i32Module * 32));

						//	Translate the module values into individual state values
						int i32ModulePoint;
						for (i32ModulePoint = 0; i32ModulePoint < 32; i32ModulePoint++)
						{
							baryOnLatches[i32Index] = (i32On & (1 << i32ModulePoint)) != 0 ? true : false;
							baryOffLatches[i32Index] = (i32Off & (1 << i32ModulePoint)) != 0 ? true : false;
							i32Index += 1;
						}	// for every point in the module

					}	// for every module

				}	// if we are clearing
				else
				{
					i32Return = BlockReadRequest(i64cMMPHighDensityDigitalStateLatch, 1024, true);
					if (i32Return < 0) goto ErrorHandler;

					int i32Index = i32StartIndex;

					//	We will always get 1024 registers but we only translate the ones that we requested
					for (int i32Module = i32StartModule; i32Module <= i32EndModule; i32Module++)
					{
						int	i32On = (int)IPAddress.NetworkToHostOrder(BitConverter.ToInt64(byaryRx, 8 + i32Module * 64));
						int	i32Off = (int)IPAddress.NetworkToHostOrder(BitConverter.ToInt64(byaryRx, 16 + i32Module * 64));

						//	Translate the module values into individual state values
						int i32ModulePoint;
						for (i32ModulePoint = 0; i32ModulePoint < 32; i32ModulePoint++)
						{
							baryOnLatches[i32Index] = (i32On & (1 << i32ModulePoint)) != 0 ? true : false;
							baryOffLatches[i32Index] = (i32Off & (1 << i32ModulePoint)) != 0 ? true : false;
							i32Index += 1;
						}	// for every point in the module

					}	// For every module
				}	// else we are not clearing
			}	// lock(objLock)

		ErrorHandler:
			return i32Return;
		}	//@cmember ReadOptionallyClearHighDensityDigitalLatches


		//@cmember
		/* Method to read the high density digital state latch for a single point. */
		public int ReadHighDensityDigitalLatch(int i32Module, int i32Channel,
											out bool bOnLatch, out bool bOffLatch)
		{
			int i32Return = -1;
			bOnLatch = bOffLatch = false;

			lock(objLock)
			{
				if (bIsOpen == false)
				{
					bCommFault = true;
					bArgumentFault = false;
					bProtocolFault = false;
					sFaultMessage = "Object is not open.";
					LogErrorInformation();
					goto ErrorHandler;
				}

				if (i32Module < 0 || i32Module >= 16)
				{
					bArgumentFault = true;
					bCommFault = false;
					bProtocolFault = false;
					sFaultMessage = "Module value is out of range (0 through 15). method received the value " + i32Module;
					LogErrorInformation();
					goto ErrorHandler;
				}

				if (i32Channel < 0 || i32Channel >= 32)
				{
					bArgumentFault = true;
					bCommFault = false;
					bProtocolFault = false;
					sFaultMessage = "Channel number is out of range (0 through 31). method received the value " + i32Channel;
					LogErrorInformation();
					goto ErrorHandler;
				}

				//	Allocate the full array that would be passed as an argument
				bool[] baryOnLatches = new bool[512];
				bool[] baryOffLatches = new bool[512];

				// All latches are read without clearing, so reading one point never resets any
				// latch.
				i32Return = ReadOptionallyClearHighDensityDigitalLatches(false, baryOnLatches, baryOffLatches, 0);
				if (i32Return == 0)
				{
					bOnLatch = baryOnLatches[i32Module * 32 + i32Channel];
					bOffLatch = baryOffLatches[i32Module * 32 + i32Channel];
				}	// if the call succeeded

			}	// lock(objlock)

		ErrorHandler:
			return i32Return;
		}	//@cmember ReadHighDensityDigitalLatch




		//@cmember
		/* Method to read and optionally clear the high density digital counters. */
		public int ReadOptionallyClearHighDensityDigitalCounters32(bool bClear, UInt32[] u32aryCounters, int i32StartIndex)
		{
			int	i32Return = -1;

			lock(objLock)
			{
				if (bIsOpen == false)
				{
					bCommFault = true;
					bArgumentFault = false;
					bProtocolFault = false;
					sFaultMessage = "Object is not open.";
					LogErrorInformation();
					goto ErrorHandler;
				}

				if (u32aryCounters.Length < i32StartIndex + 512)
				{
					bArgumentFault = true;
					bCommFault = false;
					bProtocolFault = false;
					sFaultMessage = "Array baryOnLatches is too short. Expect " + (i32StartIndex + 512) + " but the passed table has a length of " + u32aryCounters.Length + ".";
					LogErrorInformation();
					goto ErrorHandler;
				}

				//	If clearing then read the cleared version or read the normal version
				int		i32Index = i32StartIndex;
				// Four 1024-byte reads cover all counters; each holds four 256-byte groups of 32
				// four-byte counters, giving 4 * 4 * 32 = 512 counters stored in order from
				// i32StartIndex.
				for (long i64Block = 0; i64Block < 4; i64Block++)
				{
					if (bClear == true)
					{
						// With bClear set, each block's counters are read from the clearing area,
						// so each of the four reads clears its own part; a failure midway leaves
						// later blocks uncleared.
						i32Return = BlockReadRequest(i64cMMPHighDensityDigitalCountersClear + i64Block * 1024, 1024, false);
						if (i32Return < 0) goto ErrorHandler;
					}
					else
					{
						i32Return = BlockReadRequest(i64cMMPHighDensityDigitalCounters + i64Block * 1024, 1024, false);
						if (i32Return < 0) goto ErrorHandler;
					}	// else not clearing

					for (int i32Channel = 0; i32Channel < 32; i32Channel++)
						u32aryCounters[i32Index++] = (uint)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(byaryRx, i32Channel * 4));
					for (int i32Channel = 0; i32Channel < 32; i32Channel++)
						u32aryCounters[i32Index++] = (uint)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(byaryRx, 256 + i32Channel * 4));
					for (int i32Channel = 0; i32Channel < 32; i32Channel++)
						u32aryCounters[i32Index++] = (uint)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(byaryRx, 512 + i32Channel * 4));
					for (int i32Channel = 0; i32Channel < 32; i32Channel++)
						u32aryCounters[i32Index++] = (uint)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(byaryRx, 768 + i32Channel * 4));
				}	// For every one of the 4 sets of four modules
			}	// lock(objLock)

		ErrorHandler:
			return i32Return;
		}	//@cmember ReadOptionallyClearHighDensityDigitalCounters32



		//@cmember
		/* Method to read and optionally clear a single high density digital counter. */
		public int ReadHighDensityDigitalCounter(int i32Module, int i32Channel, out UInt32 u32Counter)
		{
			int i32Return = -1;
			u32Counter = 0;

			lock(objLock)
			{
				if (bIsOpen == false)
				{
					bCommFault = true;
					bArgumentFault = false;
					bProtocolFault = false;
					sFaultMessage = "Object is not open.";
					LogErrorInformation();
					goto ErrorHandler;
				}

				if (i32Module < 0 || i32Module >= 16)
				{
					bArgumentFault = true;
					bCommFault = false;
					bProtocolFault = false;
					sFaultMessage = "Module value is out of range (0 through 15). method received the value " + i32Module;
					LogErrorInformation();
					goto ErrorHandler;
				}

				if (i32Channel < 0 || i32Channel >= 32)
				{
					bArgumentFault = true;
					bCommFault = false;
					bProtocolFault = false;
					sFaultMessage = "Channel number is out of range (0 through 31). method received the value " + i32Channel;
					LogErrorInformation();
					goto ErrorHandler;
				}

				//	Allocate the full array that would be passed as an argument
				UInt32[] u32aryCounters = new UInt32[512];

				// The counters are read without clearing, so this never resets a count.
				i32Return = ReadOptionallyClearHighDensityDigitalCounters32(false, u32aryCounters, 0);
				if (i32Return == 0)
				{
					// The counter index is module * 32 + channel; module 2 channel 5 is element
					// 69.
					u32Counter = u32aryCounters[i32Module * 32 + i32Channel];
				}	// if the call succeeded

			}	// lock(objlock)

		ErrorHandler:
			return i32Return;
		}	//@cmember ReadHighDensityDigitalCounter




		//@cmember
		/* Method to write a selected set of ports (Modules) high density digital outputs. */
		public int WriteHighDensityDigitalStates(int i32StartModule, int i32EndModule, bool[] baryStates, int i32StartIndex)
		{
			int i32Return = -1;

			lock(objLock)
			{
				if (bIsOpen == false)
				{
					bCommFault = true;
					bArgumentFault = false;
					bProtocolFault = false;
					sFaultMessage = "Object is not open.";
					LogErrorInformation();
					goto ErrorHandler;
				}

				// The length check runs before the module range checks; an inverted range gives a
				// small or negative required length here and is then caught by the later checks.
				if (baryStates.Length < (i32EndModule - i32StartModule + 1) * 32 + i32StartIndex)
				{
					bArgumentFault = true;
					bCommFault = false;
					bProtocolFault = false;
					sFaultMessage = "Array baryStates is too short. Expected " + ( (i32EndModule - i32StartModule + 1) * 32 + i32StartIndex ) + " elements in length but the passed table baryStates has a length of " + baryStates.Length + ".";
					LogErrorInformation();
					goto ErrorHandler;
				}

				if (i32StartModule < 0 || i32StartModule > 15)
				{
					bArgumentFault = true;
					bCommFault = false;
					bProtocolFault = false;
					sFaultMessage = "Starting module index is out of range, valid values 0 through 15. i32StartModule = " + i32StartModule;
					LogErrorInformation();
					goto ErrorHandler;
				}

				if (i32EndModule < 0 || i32EndModule > 15)
				{
					bArgumentFault = true;
					bCommFault = false;
					bProtocolFault = false;
					sFaultMessage = "Ending module index is out of range, valid values 0 through 15. i32EndModule = " + i32EndModule;
					LogErrorInformation();
					goto ErrorHandler;
				}

				if (i32EndModule < i32StartModule)
				{
					bArgumentFault = true;
					bCommFault = false;
					bProtocolFault = false;
					sFaultMessage = "Ending module number is less than starting module. i32StartModule = " + i32StartModule
									+ " i32EndModule = " + i32EndModule;
					LogErrorInformation();
					goto ErrorHandler;
				}

				//	For all the modules requested
				int i32Index = i32StartIndex;
				// The 16-byte buffer is reused for every module; both 8-byte halves are
				// overwritten on each pass, so nothing carries over.
				byte[] byaryModuleData = new byte[16];
				for (int iModule = i32StartModule; iModule <= i32EndModule; iModule++)
				{
					//	Build the data payload
					UInt64 u64ModuleValue = 0;
					int i32BitNumber;
					for (i32BitNumber = 0; i32BitNumber < 32; i32BitNumber++)
					{
						// Points are packed low bit first: baryStates[i32Index] for the first
						// point of a module becomes bit 0, so 32 points fill the low half of the
						// 64-bit value.
						u64ModuleValue |= ((UInt64) (baryStates[i32Index] == true ? 1 : 0)) << i32BitNumber;
						i32Index += 1;
					}	// for each channel

					//	Build the block write value to send out
					Array.Copy(BitConverter.GetBytes(IPAddress.HostToNetworkOrder((Int64) u64ModuleValue)), 0, byaryModuleData, 0, 8);
					// The second 8 bytes carry the complement of the first, so every point not set
					// on is driven off; the write replaces all 32 points of the module, not just
					// the set ones.
					Array.Copy(BitConverter.GetBytes(IPAddress.HostToNetworkOrder((Int64) ~u64ModuleValue)), 0, byaryModuleData, 8, 8);

					// Each module's write area is 64 bytes apart; module 3 goes to
					// i64cMMPHighDensityWrite + 192. A failure stops the loop, so modules before
					// it stay written.
					i32Return = BlockWriteRequest(i64cMMPHighDensityWrite + iModule * 64, byaryModuleData, 0, 16);
					if (i32Return < 0) goto ErrorHandler;
				}
			}	// lock(objLock)


		ErrorHandler:
			return i32Return;
		}	//@cmember WriteHighDensityDigitalStates



		//@cmember
		/* Method to write a selected set of modules high density digital outputs with the states grouped 32 to an
		 * integer for each module */
		public int WriteHighDensityDigitalStates(int i32StartModule, int i32EndModule, int[] i32aryStates, int i32StartIndex)
		{
			int i32Return = -1;

			lock(objLock)
			{
				if (bIsOpen == false)
				{
					bCommFault = true;
					bArgumentFault = false;
					bProtocolFault = false;
					sFaultMessage = "Object is not open.";
					LogErrorInformation();
					goto ErrorHandler;
				}

				//	The amount may not be (i32EndModule - i32StartModule + 1) * 32 + i32StartIndex because
				//	this array is indexed by modules, no 32X the number of channels
				if (i32aryStates.Length < (i32StartIndex + (i32EndModule - i32StartModule + 1)))
				{
					bArgumentFault = true;
					bCommFault = false;
					bProtocolFault = false;
					sFaultMessage = "Array i32aryStates is too short. Expected " + ( (i32EndModule - i32StartModule + 1) * 32 + i32StartIndex ) + " elements in length but the passed table i32aryStates has a length of " + i32aryStates.Length + ".";
					LogErrorInformation();
					goto ErrorHandler;}

				if (i32StartModule < 0 || i32StartModule > 15)
				{
					bArgumentFault = true;
					bCommFault = false;
					bProtocolFault = false;
					sFaultMessage = "Starting module index is out of range, valid values 0 through 15. i32StartModule = " + i32StartModule;
					LogErrorInformation();
					goto ErrorHandler;
				}

				if (i32EndModule < 0 || i32EndModule > 15)
				{
					bArgumentFault = true;
					bCommFault = false;
					bProtocolFault = false;
					sFaultMessage = "Ending module index is out of range, valid values 0 through 15. i32EndModule = " + i32EndModule;
					LogErrorInformation();
					goto ErrorHandler;
				}

				if (i32EndModule < i32StartModule)
				{
					bArgumentFault = true;
					bCommFault = false;
					bProtocolFault = false;
					sFaultMessage = "Ending module number is less than starting module. i32StartModule = " + i32StartModule
									+ " i32EndModule = " + i32EndModule;
					LogErrorInformation();
					goto ErrorHandler;
				}

				//	Format the data into a standard state table, we will be setting all of the points
				//	so make the state table as long as the modules requested.
				bool[] baryStates = new bool[(i32EndModule - i32StartModule + 1) * 32];
				int iModule = i32EndModule - i32StartModule;
				int i32IntegerIndex = i32StartIndex;
				for (int i32Index = 0; i32Index <= iModule; i32Index++)
				{
					for (int iPoint = 0; iPoint < 32; iPoint++)
					{
						// Bit n of each integer becomes point n of its module; for example 0x5
						// turns on points 0 and 2 and, through the complement write, turns all
						// others off.
						baryStates[i32Index * 32 + iPoint] = (i32aryStates[i32IntegerIndex] & (1 << iPoint)) != 0 ? true : false;
					}	// For all of the points in the integer
					i32IntegerIndex += 1;
				}	// For each of the modules

				//	Call the other method to do the actual work
				i32Return = WriteHighDensityDigitalStates(i32StartModule, i32EndModule, baryStates, 0);
				if (i32Return < 0) goto ErrorHandler;

			}	// lock(objLock)

		ErrorHandler:
			return i32Return;
		}//@cmember

		//@cmember
		/* Method to write a single core digital output module */
		public int WriteHighDensityDigitalState(int i32Module, int i32Point, bool bState)
		{
			int i32Return = -1;

			lock(objLock)
			{
				if (bIsOpen == false)
				{
					bCommFault = true;
					bArgumentFault = false;
					bProtocolFault = false;
					sFaultMessage = "Object is not open.";
					LogErrorInformation();
					goto ErrorHandler;
				}

				if (i32Module < 0 || i32Module > 15)
				{
					bArgumentFault = true;
					bCommFault = false;
					bProtocolFault = false;
					sFaultMessage = "Module index is out of range, valid values 0 through 15. i32Module = " + i32Module;
					LogErrorInformation();
					goto ErrorHandler;
				}

				if (i32Point < 0 || i32Point > 63)
				{
					bArgumentFault = true;
					bCommFault = false;
					bProtocolFault = false;
					sFaultMessage = "Point index is out of range, valid values 0 through 63. i32Point = " + i32Point;
					LogErrorInformation();
					goto ErrorHandler;
				}

				//	Set up to write the single point - only affect the one point
				UInt64 u64OnStateMask = (UInt64)0;
				UInt64 u64OffStateMask = (UInt64)0;

				//	Build a mask of the one point we are setting
				if (bState == true)
				{
					u64OnStateMask = ((UInt64)1 << i32Point);
				}
				else
				{
					u64OffStateMask = ((UInt64)1 << i32Point);
				}

				//	Now set up the command to write the data
				byte[] byaryModuleData = new byte[16];

				//	Set up all the points
				Array.Copy(BitConverter.GetBytes(u64OnStateMask), 0, byaryModuleData, 0, 8);
				Array.Copy(BitConverter.GetBytes(u64OffStateMask), 0, byaryModuleData, 8, 8);

				//	For a little endian machine reverse the data or the data will not be in the proper endian/network order
				if(BitConverter.IsLittleEndian)
					{
						Array.Reverse(byaryModuleData, 0, 8);
						Array.Reverse(byaryModuleData, 8, 8);
					}

				// The return value of the write is passed straight back to the caller.
				i32Return = BlockWriteRequest(i64cMMPHighDensityWrite + i32Module * 64, byaryModuleData, 0, 16);

			}	// lock(objLock)

		ErrorHandler:
			return i32Return;
		}	//@Cmember


		//@cmember
		/* Method to write an entire high density digital output module */
		public int WriteHighDensityDigitalModule(int i32Module, bool[] baryOnState, bool[] baryOffState)
		{
			int i32Return = -1;

			lock(objLock)
			{
				if (bIsOpen == false)
				{
					bCommFault = true;
					bArgumentFault = false;
					bProtocolFault = false;
					sFaultMessage = "Object is not open.";
					LogErrorInformation();
					goto ErrorHandler;
				}

				if (i32Module < 0 || i32Module > 15)
				{
					bArgumentFault = true;
					bCommFault = false;
					bProtocolFault = false;
					sFaultMessage = "Module index is out of range, valid values 0 through 15. i32Module = " + i32Module;
					LogErrorInformation();
					goto ErrorHandler;
				}

				if (baryOnState.Length < 64)
				{
					bArgumentFault = true;
					bCommFault = false;
					bProtocolFault = false;
					sFaultMessage = "Point state array is too short, length must be at least 64. baryOnState.Length = " + baryOnState.Length;
					LogErrorInformation();
					goto ErrorHandler;
				}

				if (baryOffState.Length < 64)
				{
					bArgumentFault = true;
					bCommFault = false;
					bProtocolFault = false;
					sFaultMessage = "Point state array is too short, length must be at least 64. baryOffState.Length = " + baryOffState.Length;
					LogErrorInformation();
					goto ErrorHandler;
				}

				//	Set up all the points
				UInt64 u64OnStateMask = 0;
				UInt64 u64OffStateMask = 0;
				// A point whose flag is set in both arrays gets a bit in both masks; what the
				// controller does then is up to the device.
				for (int i = 0; i < 64; i++)
				{
					if (baryOnState[i] == true)
						u64OnStateMask |= ((UInt64)1 << i);

					if (baryOffState[i] == true)
						u64OffStateMask |= ((UInt64)1 << i);
				}

				//	Call the other method to do the actual work
				i32Return = WriteHighDensityDigitalModule(i32Module, u64OnStateMask, u64OffStateMask);
				if (i32Return < 0) goto ErrorHandler;

			}	// lock(objLock)

		ErrorHandler:
			return i32Return;
		}	//@Cmember


		//@cmember
		/* Method to write an entire high density digital output module */
		public  int WriteHighDensityDigitalModule(int i32Module, UInt64 u64OnStateMask, UInt64 u64OffStateMask)
		{
			int i32Return = -1;

			lock(objLock)
			{
				if (bIsOpen == false)
				{
					bCommFault = true;
					bArgumentFault = false;
					bProtocolFault = false;
					sFaultMessage = "Object is not open.";
					LogErrorInformation();
					goto ErrorHandler;
				}

				// Reject invalid module numbers
				if (i32Module < 0 || i32Module > 15)
				{
					bArgumentFault = true;
					bCommFault = false;
					bProtocolFault = false;
					sFaultMessage = "Module index is out of range, valid values 0 through 15. i32Module = " + i32Module;
					LogErrorInformation();
					goto ErrorHandler;
				}

				//	Set up all the points
				byte[] byaryModuleData = new byte[16];
				// The masks are sent as given, on then off, each in network byte order; unlike the
				// array form, no complement is made, so points clear in both masks keep their
				// state.
				Array.Copy(BitConverter.GetBytes(IPAddress.HostToNetworkOrder((Int64) u64OnStateMask)), 0, byaryModuleData, 0, 8);
				Array.Copy(BitConverter.GetBytes(IPAddress.HostToNetworkOrder((Int64) u64OffStateMask)), 0, byaryModuleData, 8, 8);

				i32Return = BlockWriteRequest(i64cMMPHighDensityWrite + i32Module * 64, byaryModuleData, 0, 16);

			}	// lock(objLock)

		ErrorHandler:
			return i32Return;
		}	//@Cmember

		//@cmember
		/* Method to return a point name for any high density digital point */
		public int ReadPointName4096(int i32PointNumber, out string sPointName)
		{
			int	i32Return = -1;
			sPointName = "";

			lock(objLock)
			{
				if (bIsOpen == false)
				{
					bCommFault = true;
					bArgumentFault = false;
					bProtocolFault = false;
					sFaultMessage = "Object is not open.";
					LogErrorInformation();
					goto ErrorHandler;
				}

				if (i32PointNumber < 0 || i32PointNumber >= i32Rack4096Points)
				{
					bArgumentFault = true;
					bCommFault = false;
					bProtocolFault = false;
					sFaultMessage = "Point number requested is out of range (0 to 4095). i32PointNumber = " + i32PointNumber;
					LogErrorInformation();
					goto ErrorHandler;
				}

				// Each point's configuration record is 8 * 24 = 192 bytes and the name sits at
				// offset 48 within it; for example point 10 is read at
				// i64cMMPPointConfiguration4096 + 1920 + 48.
				long i64Address = (i64cMMPPointConfiguration4096 + i32PointNumber * 8 * 24) + 48;
				// The name field is 51 bytes.
				i32Return = BlockReadRequest(i64Address, 51, true);
				if (i32Return < 0) goto ErrorHandler;

				//	Only allow the characters to the ascii NULL character
				int		iIndex;
				// The name ends at the first zero byte; if none appears within the field, the
				// whole field is taken as the name.
				for (iIndex = 0; iIndex < 51; iIndex++)
					if (byaryRx[iIndex] == 0)
						break;
				sPointName = System.Text.Encoding.ASCII.GetString(byaryRx, 0, iIndex);

			}	// lock(objLock)

		ErrorHandler:
			return i32Return;
		}	//@cmember

		//@cmember
		/* Method to write the point naem */
		public int WritePointName4096(int i32PointNumber, string sPointName)
		{
			int i32Return = -1;

			lock(objLock)
			{
				if (bIsOpen == false)
				{
					bCommFault = true;
					bArgumentFault = false;
					bProtocolFault = false;
					sFaultMessage = "Object is not open.";
					LogErrorInformation();
					goto ErrorHandler;
				}

				if (i32PointNumber < 0 || i32PointNumber >= i32Rack4096Points)
				{
					bArgumentFault = true;
					bCommFault = false;
					bProtocolFault = false;
					sFaultMessage = "Point number requested is out of range (0 to 4095). i32PointNumber = " + i32PointNumber;
					LogErrorInformation();
					goto ErrorHandler;
				}

				//	First move the name into an array
				System.Text.ASCIIEncoding	encoding = new System.Text.ASCIIEncoding();
				byte[] byaryName = encoding.GetBytes(sPointName);
				// The name is cut to the field length; characters past it are never sent. It is
				// staged in its own zeroed array, so the stored name is terminated; BlockWriteRequest
				// builds its request in byaryTx.
				byte[] byaryField = new byte[51 + 1];
				Array.Copy(byaryName, 0, byaryField, 0, Math.Min(byaryName.Length, 51));

				long i64Address = (i64cMMPPointConfiguration4096 + i32PointNumber * 8 * 24) + 48;

				// One byte more than the name field is written, so the terminating zero is
				// included even when the name fills the field.
				i32Return = BlockWriteRequest(i64Address, byaryField, 0, 51 + 1);

			}	// lock(objlock)

		ErrorHandler:
			return i32Return;
		}	//@cmember


		//@cmember
		/* Method to read all of the high density analog inputs by Eu into a EU format */
		public int ReadAnalogEus512(float[] f32aryValues, int i32StartIndex)
		{
			int	i32Return = -1;

			lock(objLock)
			{
				if (bIsOpen == false)
				{
					bCommFault = true;
					bArgumentFault = false;
					bProtocolFault = false;
					sFaultMessage = "Object is not open.";
					LogErrorInformation();
					goto ErrorHandler;
				}

				if (f32aryValues.Length < i32StartIndex + 512)
				{
					bArgumentFault = true;
					bCommFault = false;
					bProtocolFault = false;
					sFaultMessage = "Array f32aryValues is too short. Expect " + (i32StartIndex + 512) + " but the passed table has a length of " + f32aryValues.Length + ".";
					LogErrorInformation();
					goto ErrorHandler;
				}

				//	Pull the first 8 pages of 32 points
				i32Return = BlockReadRequest(i64cMMPAnalogEus512, 1024, true);
				if (i32Return < 0) goto ErrorHandler;

				int		i32Offset = 0;
				int		i32Index = i32StartIndex;
				for (int	iPage = 0; iPage < 8; iPage++)
				{
					for (int iPoint = 0; iPoint < 32; iPoint++)
					{
						// The raw 32-bit word is swapped from network order first and only then
						// reinterpreted as a float, so the float bits are never byte-swapped as a
						// float.
						f32aryValues[i32Index] = BitConverter.ToSingle(BitConverter.GetBytes(
											IPAddress.NetworkToHostOrder(BitConverter.ToInt32(byaryRx, i32Offset))), 0);
						i32Index += 1;
						// Each analog value is a 4-byte float, so a 1024-byte read holds 256
						// values; two reads cover all 512, and i32Index continues across both so
						// the second block fills elements 256 through 511.
						i32Offset += 4;
					}

				}	// For each page


				//	Now pull the second 8 pages of 32 points
				i32Return = BlockReadRequest(i64cMMPAnalogEus512 + 0x0000000000000400, 1024, true);
				if (i32Return < 0) goto ErrorHandler;

				//	Start back at the beginning
				i32Offset = 0;
				for (int	iPage = 8; iPage < 16; iPage++)
				{
					for (int iPoint = 0; iPoint < 32; iPoint++)
					{
						f32aryValues[i32Index] = BitConverter.ToSingle(BitConverter.GetBytes(
										IPAddress.NetworkToHostOrder(BitConverter.ToInt32(byaryRx, i32Offset))), 0);
						i32Index += 1;
						i32Offset += 4;
					}	// Each Point
				}	// Each Group
			} // lock(objLock)

		ErrorHandler:
			return i32Return;
		}	//@cmember ReadAnalogEus512


		//@cmember
		/* Method to read a specific high density analog input by Eu into a EU format */
		public int ReadAnalogEu512(int i32Point, out float f32Value)
		{
			int	i32Return = -1;
			f32Value = 0;

			lock(objLock)
			{
				if (bIsOpen == false)
				{
					bCommFault = true;
					bArgumentFault = false;
					bProtocolFault = false;
					sFaultMessage = "Object is not open.";
					LogErrorInformation();
					goto ErrorHandler;
				}

				if (i32Point < 0 || i32Point > 511)
				{
					bArgumentFault = true;
					bCommFault = false;
					bProtocolFault = false;
					sFaultMessage = "Index i32Point is out of range (0 to 511). i32Point = " + i32Point + ".";
					LogErrorInformation();
					goto ErrorHandler;
				}


				//	Allocate the full array that would be passed as an argument
				float[] f32aryValues = new float[512];

				// All 512 values are read and one is picked, so each single read costs two block
				// transfers.
				i32Return = ReadAnalogEus512(f32aryValues, 0);
				if (i32Return == 0)
				{
					f32Value = f32aryValues[i32Point];
				}	// if the call succeeded

			}	// lock(objlock)

		ErrorHandler:
			return i32Return;
		}	//@cmember ReadAnalogEu512

	}		//@cmember
#endregion
}
