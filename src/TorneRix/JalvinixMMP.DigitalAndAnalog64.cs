using System;
using System.Net;
using System.Net.Sockets;

namespace Pelsarix.TorneRix
{
	/// <summary>   JalvinixMMP:  This class is used to store the variables and methods
	/// required to communicate to a controller.
	/// 
	/// Abstract:   This class is used to communicate to controllers
	///	</summary>

	public partial class JalvinixMMP 
	{
		/// <summary>
		/// See ReadDigitalStates
		/// </summary>
		/// <param name="baryDigitalStates64">See ReadDigitalStates</param>
		/// <param name="i32StartIndex">See ReadDigitalStates</param>
		/// <returns>ReadDigitalStates</returns>
		public int ReadDigitalStates64(bool[] baryDigitalStates64, int i32StartIndex)
		{
			// -1 is the result for every fault detected locally. Otherwise the value comes from
			// the lower-level request.
			int i32Retries = -1;

			// The lock covers both the request and the parsing of the shared receive buffer
			// byaryRx, so another thread cannot overwrite the response mid-parse. The nested calls
			// below re-enter the same lock, which Monitor allows on the same thread.
			lock (objLock)
			{
				if (bIsOpen == false)
				{
					bCommFault = true;
					bArgumentFault = false;
					bProtocolFault = false;
					sFaultMessage = "Object is not open.";
					LogErrorInformation();
					return i32Retries;
				}
				//	Check the size of the array.
				if (baryDigitalStates64.Length < (i32StartIndex + 64))
				{
					bCommFault = true;
					bArgumentFault = false;
					bProtocolFault = false;
					sFaultMessage = "Array " + "byaryDigitalStates64" + " is not Int64 enough, expected "
						+ (i32StartIndex + 64).ToString() + " elements but parameter only "
						+ baryDigitalStates64.Length.ToString() + " elements long.";
					LogErrorInformation();
					return i32Retries;
				}
				long i64Mask = 0; //receives a bit mask
				i32Retries = ReadDigitalStates64(out i64Mask);
				// Only a negative result is treated as failure here, so a positive retry count
				// still fills the array.
				if (i32Retries < 0)
				{ //method failed.
					return i32Retries;
				}
				//Translate 64 bit value into 64 8-bit values.
				int i32ArrayIndex = i32StartIndex;
				for (int h = 0; h < 64; h++)
				{
					// Bit h of the mask goes to element i32StartIndex + h. For example, a mask of
					// 0x5 with start 10 sets elements 10 and 12 and clears the other 62.
					baryDigitalStates64[i32ArrayIndex] = (i64Mask & ((long)1 << h)) != 0; // Sets a 1 or a 0 to array.
					i32ArrayIndex++;
				}//	end for
			} // end lock
			return i32Retries;
		}
		/// <summary>
		/// See ReadStates
		/// </summary>
		/// <param name="i32PointNumber">See ReadState</param>
		/// <param name="bState">See ReadState</param>
		/// <returns>See ReadState</returns>
		public int ReadDigitalState64(int i32PointNumber, out bool bState)
		{
			int i32Retries = -1;
			bState = false;

			lock (objLock)
			{
				if (bIsOpen == false)
				{
					bCommFault = true;
					bArgumentFault = false;
					bProtocolFault = false;
					sFaultMessage = "Object is not open.";
					LogErrorInformation();
					return i32Retries;
				}
				//Check the range of the input variable.
				if (i32PointNumber < 0 || i32PointNumber > 63)
				{
					bArgumentFault = true;
					bCommFault = false;
					bProtocolFault = false;
					sFaultMessage = "Point number out of range (0 through 63). i32PointNumber = "
						+ i32PointNumber.ToString();
					LogErrorInformation();
					return i32Retries;
				}
				long i64Mask = 0;
				i32Retries = ReadDigitalStates64(out i64Mask);
				// Only a negative result stops this method; otherwise the point's bit is taken
				// from the mask.
				if (i32Retries < 0)
				{ //method failed.
					return i32Retries;
				}
				//Assign the input to the desired bit of the response.
				bState = (i64Mask & ((long)1 << i32PointNumber)) != 0;
			} // end lock
			return i32Retries;
		}
		/// <summary>
		/// See ReadDigitalLatches
		/// </summary>
		/// <param name="i64OnLatchBitMask">See ReadDigitalLatches</param>
		/// <param name="i64OffLatchBitMask">See ReadDigitalLatches</param>
		/// <returns>See ReadDigitalLatches</returns>
		public int ReadDigitalLatches64(out Int64 i64OnLatchBitMask, out Int64 i64OffLatchBitMask)
		{
			int i32Retries = -1;
			lock (objLock)
			{
				//Initialize the output variables.
				i64OnLatchBitMask = i64OffLatchBitMask = 0;
				if (bIsOpen == false)
				{
					bCommFault = true;
					bArgumentFault = false;
					bProtocolFault = false;
					sFaultMessage = "Object is not open.";
					LogErrorInformation();
					return i32Retries;
				}

				//Execute the request.
				//Having more than one method use this read means
				//you only have to edit i64cMMPLowDensityDigitalBankAre to deal with a new controller.
				i32Retries = BlockReadRequest(i64cMMPLowDensityDigitalBankArea64,
													i32cMMPLowDensityDigitalBankLength, true);
				if (i32Retries != 0) // if communication fails
				{
					return i32Retries;		// returns the retry counter
				}
				//For 64 digital points, the responses are easy to parse.
				//The 24 bytes are the digital banks. Bytes 8 through 15 constitute the on latches. 
				//Bytes 16 through 23 constitute the off latches.
				i64OnLatchBitMask = IPAddress.NetworkToHostOrder(BitConverter.ToInt64(this.byaryRx, 8));
				i64OffLatchBitMask = IPAddress.NetworkToHostOrder(BitConverter.ToInt64(this.byaryRx, 16));
			} // end lock
			return i32Retries;
		}
		/// <summary>
		/// See ReadDigitalLatches
		/// </summary>
		/// <param name="u64OnLatchBitMask">See ReadDigitalLatches</param>
		/// <param name="u64OffLatchBitMask">See ReadDigitalLatches</param>
		/// <returns>See ReadDigitalLatches</returns>
		public int ReadDigitalLatches64(out UInt64 u64OnLatchBitMask, out UInt64 u64OffLatchBitMask)
		{
			Int64 i64OnLatchBitMask, i64OffLatchBitMask;
			int i32Retries = ReadDigitalLatches64(out i64OnLatchBitMask, out i64OffLatchBitMask);
			// The cast keeps the bits, so bit 63 set gives a value of 2^63 or more instead of a
			// negative one.
			u64OffLatchBitMask = (UInt64) i64OffLatchBitMask;
			u64OnLatchBitMask = (UInt64) i64OnLatchBitMask;
			return i32Retries;
		}
		/// <summary>
		/// See ReadDigitalLatches
		/// </summary>
		/// <param name="baryOnLatches">See ReadDigitalLatches</param>
		/// <param name="baryOffLatches">See ReadDigitalLatches</param>
		/// <param name="i32StartIndex">See ReadDigitalLatches</param>
		/// <returns>See ReadDigitalLatches</returns>
		public int ReadDigitalLatches64(bool[] baryOnLatches, bool[] baryOffLatches, int i32StartIndex)
		{
			UInt64 u64OnLatches, u64OffLatches;
			int i32Retries = -1;
			lock (objLock)
			{
				// The single length check covers both arrays, so both must hold i32StartIndex + 64
				// elements.
				if (baryOnLatches.Length < i32StartIndex + 64 
					|| baryOffLatches.Length < i32StartIndex + 64)
				{
					bCommFault = true;
					bArgumentFault = false;
					bProtocolFault = false;
					sFaultMessage = "Array " + "baryOnLatches" + " or " + "baryOffLatches" + " is not Int64 enough, expected " + (i32StartIndex + 64).ToString() + " elements but parameter only is "
						+ baryOnLatches.Length.ToString() + " elements long.";
					LogErrorInformation();
					return i32Retries;
				}
				i32Retries = ReadDigitalLatches64(out u64OnLatches, out u64OffLatches);
				//Translate 64 bit values into 64 8-bit values.
				int i32ArrayIndex = i32StartIndex;
				for (int h = 0; h < 64; h++)
				{
					// The unsigned mask is cast back to long so the mask test uses the same signed
					// shift as the other loops. Bit 63 still maps to the last element.
					baryOnLatches[i32ArrayIndex] = ((long) u64OnLatches & ((long) 1 << h)) != 0; // Sets either a 1 or 0 in the array.
					baryOffLatches[i32ArrayIndex] = ((long) u64OffLatches & ((long) 1 << h)) != 0;
					i32ArrayIndex++;
				}//	end for
			} // end lock
			return i32Retries;
		}
		/// <summary>
		/// See ReadDigitalLatches
		/// </summary>
		/// <param name="i32PointNumber">See ReadDigitalLatches</param>
		/// <param name="bOnLatch">See ReadDigitalLatches</param>
		/// <param name="bOffLatch">See ReadDigitalLatches</param>
		/// <returns>See ReadDigitalLatches</returns>
		public int ReadDigitalLatch64(int i32PointNumber, out bool bOnLatch, out bool bOffLatch)
		{
			int i32Retries = -1;
			lock (objLock)
			{
				//Initialize the output variables.
				bOnLatch = bOffLatch = false;
				if (bIsOpen == false)
				{
					bCommFault = true;
					bArgumentFault = false;
					bProtocolFault = false;
					sFaultMessage = "Object is not open.";
					LogErrorInformation();
					return i32Retries;
				}
				//Check argument to make sure the point is within limits.
				if (i32PointNumber < 0 || i32PointNumber > 63)
				{
					bArgumentFault = true;
					bCommFault = false;
					bProtocolFault = false;
					sFaultMessage = "Point number argument out of range (0 through 63). i32PointNumber = "
						+ i32PointNumber.ToString();
					LogErrorInformation();
					return i32Retries;
				}
				//Execute the request
				long i64OnLatches = 0, i64OffLatches = 0;
				// Only a negative result aborts; otherwise both latch bits for the point are taken
				// from the masks.
				i32Retries = ReadDigitalLatches64(out i64OnLatches, out i64OffLatches); 
				if (i32Retries < 0) return i32Retries;
				//Assign outputs.
				bOnLatch = (i64OnLatches & ((long) 1 << i32PointNumber)) != 0;
				bOffLatch = (i64OffLatches & ((long) 1 << i32PointNumber)) != 0;
			} // end lock
			return i32Retries;
		}
		/// <summary>
		/// See ReadClearDigitalLatches
		/// </summary>
		/// <param name="bReadAndClearLatches">See ReadClearDigitalLatches</param>
		/// <param name="i64LatchBitmask">See ReadClearDigitalLatches</param>
		/// <returns>See ReadClearDigitalLatches</returns>
		public int ReadClearDigitalLatches64(bool bReadAndClearLatches, out Int64 i64LatchBitmask)
		{
			int i32Retries = -1;
			lock (objLock)
			{
				i64LatchBitmask = 0;
				if (bIsOpen == false)
				{
					bCommFault = true;
					bArgumentFault = false;
					bProtocolFault = false;
					sFaultMessage = "Object is not open.";
					LogErrorInformation();
					return i32Retries;
				}
				// True reads the on-latch area and false reads the off-latch area. Each area is 64
				// words of 4 bytes, 256 bytes in all.
				long i64MMPAddress = bReadAndClearLatches ? i64cMMPOnLatchBase64 : i64cMMPOffLatchBase64;
				i32Retries = BlockReadRequest(i64MMPAddress, 64 * 4, false);
				if (i32Retries != 0) return i32Retries;
				int i32Offset = 0;
				for (int i = 0; i < 64; i++)
				{
					// Each of the 64 points has its own 4-byte word, in point order, so the offset
					// grows by 4 per point. Only a zero versus nonzero test is made, which is why
					// no byte swap is needed here. For example, a nonzero word at offset 12 sets
					// bit 3.
					Int32 i32Latch = BitConverter.ToInt32(this.byaryRx, i32Offset);
					i32Offset += 4;
					if (i32Latch != 0) i64LatchBitmask = i64LatchBitmask | ((long)1 << i);
				}
			} // end lock
			return i32Retries;
		}
		/// <summary>
		/// See ReadClearDigitalLatches
		/// </summary>
		/// <param name="bOnLatches">See ReadClearDigitalLatches</param>
		/// <param name="u64LatchBitmask">See ReadClearDigitalLatches</param>
		/// <returns>See ReadClearDigitalLatches</returns>
		public int ReadClearDigitalLatches64(bool bOnLatches, out UInt64 u64LatchBitmask)
		{
			Int64 i64LatchBitmask;
			int i32Retries = ReadClearDigitalLatches64(bOnLatches, out i64LatchBitmask);
			// This is a bit-for-bit reinterpretation of the signed mask.
			u64LatchBitmask = (UInt64) i64LatchBitmask;
			return i32Retries;
		}
		/// <summary>
		/// See ReadClearDigitalLatches
		/// </summary>
		/// <param name="bOnLatches">See ReadClearDigitalLatches</param>
		/// <param name="baryLatches">See ReadClearDigitalLatches</param>
		/// <param name="i32StartIndex">See ReadClearDigitalLatches</param>
		/// <returns>See ReadClearDigitalLatches</returns>
		public int ReadClearDigitalLatches64(bool bOnLatches, bool[] baryLatches, int i32StartIndex)
		{
			UInt64 u64Latches;
			int i32Retries = -1;
			lock (objLock)
			{
				// The array needs i32StartIndex + 64 elements.
				if (baryLatches.Length < 64 + i32StartIndex)
				{
					bCommFault = true;
					bArgumentFault = false;
					bProtocolFault = false;
					sFaultMessage = "Array " + "baryLatches" + " is not Int64 enough, expected " 
						+ (i32StartIndex + 64).ToString() + " elements but parameter only is "
						+ baryLatches.Length.ToString() + " elements long.";
					LogErrorInformation();
					return i32Retries;
				}
				i32Retries = ReadClearDigitalLatches64(bOnLatches, out u64Latches);
				//Translate 64 bit values into 64 8-bit values.
				int i32ArrayIndex = i32StartIndex;
				for (int h = 0; h < 64; h++)
				{
					baryLatches[i32ArrayIndex] = ((long) u64Latches & ((long) 1 << h)) != 0; // Sets either a 1 or 0 in the array.
					i32ArrayIndex++;
				}//	end for
			} // end lock
			return i32Retries;
		}
		/// <summary>
		/// See ReadClearDigitalLatch
		/// </summary>
		/// <param name="i32PointNumber">See ReadClearDigitalLatch</param>
		/// <param name="bOnLatch">See ReadClearDigitalLatch</param>
		/// <param name="bLatchState">See ReadClearDigitalLatch</param>
		/// <returns>See ReadClearDigitalLatch</returns>
		public int ReadClearDigitalLatch64(int i32PointNumber, bool bOnLatch, out bool bLatchState)
		{
			int i32Retries = -1;
			lock (objLock)
			{
				bLatchState = false;
				if (bIsOpen == false)
				{
					bCommFault = true;
					bArgumentFault = false;
					bProtocolFault = false;
					sFaultMessage = "Object is not open.";
					LogErrorInformation();
					return i32Retries;
				}
				// The valid range is 0 to 63, which keeps the address within the 256-byte latch
				// area.
				if (i32PointNumber < 0 || i32PointNumber >= 64)
				{
					bArgumentFault = true;
					bCommFault = false;
					bProtocolFault = false;
					sFaultMessage = "Point number requested is out of range (0 to 63). i32PointNumber = "
						+ i32PointNumber.ToString();
					LogErrorInformation();
					return i32Retries;
				}
				long i64MMPAddress = bOnLatch ? i64cMMPOnLatchBase64 : i64cMMPOffLatchBase64;
				// Point words are 4 bytes apart from the chosen base, so point 5 is read at base +
				// 20.
				i64MMPAddress += 4 * i32PointNumber;
				i32Retries = BlockReadRequest(i64MMPAddress, 4, false);
				if (i32Retries != 0) return i32Retries;
				//Response is always 4 bytes for individual point reads.
				bLatchState = BitConverter.ToInt32(this.byaryRx, 0) != 0;
			} // end lock
			return i32Retries;
		}
		/// <summary>
		/// See ReadOptionallyClearCounters
		/// </summary>
		/// <param name="bClear">See ReadOptionallyClearCounters</param>
		/// <param name="u32aryCounters">See ReadOptionallyClearCounters</param>
		/// <param name="i32StartIndex">See ReadOptionallyClearCounters</param>
		/// <returns>See ReadOptionallyClearCounters</returns>
		public int ReadOptionallyClearCounters64(bool bClear, uint[] u32aryCounters, int i32StartIndex)
		{
			int i32Retries = -1;
			lock (objLock)
			{
				if (bIsOpen == false)
				{
					bCommFault = true;
					bArgumentFault = false;
					bProtocolFault = false;
					sFaultMessage = "Object is not open.";
					LogErrorInformation();
					return i32Retries;
				}
				// The array needs i32StartIndex + 64 slots, because the counters are written
				// starting at i32StartIndex.
				if (u32aryCounters.Length < i32StartIndex + 64)
				{
					bCommFault = false;
					bArgumentFault = true;
					bProtocolFault = false;
					sFaultMessage = "Array to short for method. Method expected length of " 
						+ (i32StartIndex + 64).ToString()
						+ " u32aryCounter length is " 
						+ u32aryCounters.Length.ToString();
					LogErrorInformation();
					return i32Retries;
				}
				// bClear selects the read-and-clear counter area instead of the plain read area;
				// both have the same 4-bytes-per-point layout.
				long i64MMPAddress = bClear ? i64cMMPReadClearCounterBase64 : i64cMMPReadCounterBase64;
				i32Retries = BlockReadRequest(i64MMPAddress, 64 * 4, false);
				if (i32Retries != 0) return i32Retries;
				int i32Offset = 0;
				for (int i = 0; i < 64; i++)
				{
					// Each counter is a big-endian 32-bit word. After the swap, the cast to UInt32
					// keeps the bit pattern, so a raw value of -1 becomes 4294967295 and is not
					// treated as an error.
					u32aryCounters[i + i32StartIndex] = (UInt32) IPAddress.NetworkToHostOrder(BitConverter.ToInt32(this.byaryRx, i32Offset));
					i32Offset += 4;
				}
			} // end lock
			return i32Retries;
		}
		/// <summary>
		/// See ReadOptionallyClearCounter
		/// </summary>
		/// <param name="i32PointNumber">See ReadOptionallyClearCounter</param>
		/// <param name="bClear">See ReadOptionallyClearCounter</param>
		/// <param name="u32Counter">See ReadOptionallyClearCounter</param>
		/// <returns>See ReadOptionallyClearCounter</returns>
		public int ReadOptionallyClearCounter64(int i32PointNumber, bool bClear, out UInt32 u32Counter)
		{
			int i32Retries = -1;
			lock (objLock)
			{
				u32Counter = 0;
				if (bIsOpen == false)
				{
					bCommFault = true;
					bArgumentFault = false;
					bProtocolFault = false;
					sFaultMessage = "Object is not open.";
					LogErrorInformation();
					return i32Retries;
				}
				if (i32PointNumber < 0 || i32PointNumber >= 64)
				{
					bArgumentFault = true;
					sFaultMessage = "Point number requested is out of range (0 to 63). i32PointNumber = "
						+ i32PointNumber.ToString();
					LogErrorInformation();
					return i32Retries;
				}
				long i64MMPAddress = bClear ? i64cMMPReadClearCounterBase64 : i64cMMPReadCounterBase64;
				// Point 7 is read at base + 28.
				i64MMPAddress = i64MMPAddress + i32PointNumber * 4;
				i32Retries = BlockReadRequest(i64MMPAddress, 4, false);
				if (i32Retries != 0) return i32Retries;
				// The single 4-byte response is always at offset 0 of the receive buffer.
				u32Counter = (UInt32) IPAddress.NetworkToHostOrder(BitConverter.ToInt32(this.byaryRx, 0));
			} // end lock
			return i32Retries;
		}
		/// <summary>
		/// See WriteDigitalStates
		/// </summary>
		/// <param name="i64StateBitMask">See WriteDigitalStates</param>
		/// <returns>See WriteDigitalStates</returns>
		public int WriteDigitalStates64(Int64 i64StateBitMask)
		{
			int i32Retries = -1;
			lock (objLock)
			{
				if (bIsOpen == false)
				{
					bCommFault = true;
					bArgumentFault = false;
					bProtocolFault = false;
					sFaultMessage = "Object is not open.";
					LogErrorInformation();
					return i32Retries;
				}
				//Create the content of the Write command.
				byte[] byaryContent = new byte[64 / 4];
				//Copy the ON bank into the first 8 bytes.
				Array.Copy(BitConverter.GetBytes(IPAddress.HostToNetworkOrder(i64StateBitMask)),
					0, byaryContent, 0, 8);
				//Copy the OFF bank into the second 8 bytes.
				Array.Copy(BitConverter.GetBytes(IPAddress.HostToNetworkOrder(~i64StateBitMask)),
					0, byaryContent, 8, 8);
				//Execute the command.
				i32Retries = BlockWriteRequest(i64cMMPDigitalBankWrite64, byaryContent, 0, 16);
			} // end lock
			return i32Retries;
		}
		/// <summary>
		/// See WriteDigitalStates
		/// </summary>
		/// <param name="baryStates">See WriteDigitalStates</param>
		/// <param name="i32StartIndex">See WriteDigitalStates</param>
		/// <returns>See WriteDigitalStates</returns>
		public int WriteDigitalStates64(bool[] baryStates, int i32StartIndex)
		{
			int i32Retries = -1;
			lock (objLock)
			{
				if (bIsOpen == false)
				{
					bCommFault = true;
					bArgumentFault = false;
					bProtocolFault = false;
					sFaultMessage = "Object is not open.";
					LogErrorInformation();
					return i32Retries;
				}
				//Check the size of the array.
				if (baryStates.Length < i32StartIndex + 64)
				{
					bCommFault = true;
					bArgumentFault = false;
					bProtocolFault = false;
					sFaultMessage = "Array " + "baryStates" + " is not Int64 enough, expected " 
						+ (i32StartIndex + 64).ToString() + " elements but parameter only "
						+ baryStates.Length.ToString() + " elements long.";
					LogErrorInformation();
					return i32Retries;
				}
				long i64Mask = 0;
				//Assemble mask from input data set.
				int i32ArrayIndex = i32StartIndex;
				for (int h = 0; h < 64; h++)
				{
					// This is the inverse of the read loop: element i32StartIndex + h becomes bit
					// h.
					i64Mask |= baryStates[i32ArrayIndex] ? ((long) 1 << h) : 0;
					i32ArrayIndex++;
				}//	end for
				//Execute command.
				i32Retries = WriteDigitalStates64(i64Mask);
			} // end lock
			return i32Retries;
		}
		/// <summary>
		/// See WriteStatesMoMo
		/// </summary>
		/// <param name="i64OnMask">See WriteStatesMoMo</param>
		/// <param name="i64OffMask">See WriteStatesMoMo</param>
		/// <returns>See WriteStatesMoMo</returns>
		public int WriteDigitalStatesMoMo64(Int64 i64OnMask, Int64 i64OffMask)
		{
			int i32Retries = -1;
			lock (objLock)
			{
				if (bIsOpen == false)
				{
					bCommFault = true;
					bArgumentFault = false;
					bProtocolFault = false;
					sFaultMessage = "Object is not open.";
					LogErrorInformation();
					return i32Retries;
				}
				// Unlike WriteDigitalStates64, the two masks are independent here. A point whose
				// bit is clear in both is left as it is, and nothing here prevents a bit from
				// being set in both.
				byte[] byaryContent = new byte[64 / 4];
				//Copy the ON bank into the first 8 bytes.
				Array.Copy(BitConverter.GetBytes(IPAddress.HostToNetworkOrder(i64OnMask)),
					0, byaryContent, 0, 8);
				//Copy the OFF bank into the second 8 bytes.
				Array.Copy(BitConverter.GetBytes(IPAddress.HostToNetworkOrder(i64OffMask)),
					0, byaryContent, 8, 8);
				i32Retries = BlockWriteRequest(i64cMMPDigitalBankWrite64, byaryContent, 0, 16);
			} // end lock
			return i32Retries;
		}
		/// <summary>
		/// See WriteMoMo
		/// </summary>
		/// <param name="baryOnStates">See WriteMoMo</param>
		/// <param name="baryOffStates">See WriteMoMo</param>
		/// <param name="i32StartIndex">See WriteMoMo</param>
		/// <returns>See WriteMoMo</returns>
		public int WriteDigitalStatesMoMo64(bool[] baryOnStates, bool[] baryOffStates, int i32StartIndex)
		{
			int i32Retries = -1;
			lock (objLock)
			{
				if (bIsOpen == false)
				{
					bCommFault = true;
					bArgumentFault = false;
					bProtocolFault = false;
					sFaultMessage = "Object is not open.";
					LogErrorInformation();
					return i32Retries;
				}
				//Check sizes of array.
				if (baryOnStates.Length < i32StartIndex + 64)
				{
					bCommFault = true;
					bArgumentFault = false;
					bProtocolFault = false;
					sFaultMessage = "Array " + "baryOnStates" + " is not Int64 enough, expected "
						+ (i32StartIndex + 64).ToString() + " elements but parameter only "
						+ baryOnStates.Length.ToString() + " elements long.";
					LogErrorInformation();
					return i32Retries;
				}
				if (baryOffStates.Length < i32StartIndex + 64)
				{
					bCommFault = true;
					bArgumentFault = false;
					bProtocolFault = false;
					sFaultMessage = "Array " + "baryOffStates" + " is not Int64 enough, expected "
						+ (i32StartIndex + 64).ToString() + " elements but parameter only "
						+ baryOffStates.Length.ToString() + " elements long.";
					LogErrorInformation();
					return i32Retries;
				}
				byte[] byaryContent = new byte[64 / 4];
				long i64OnMask = 0, i64OffMask = 0;
				//Assemble masks from inputs data sets.
				int i32ArrayIndex = i32StartIndex;
				// Element i32StartIndex + h of each array becomes bit h of its own mask.
				for (int h = 0; h < 64; h++)
				{
					i64OnMask |= baryOnStates[i32ArrayIndex] ? ((long) 1 << h) : 0;
					i64OffMask |= baryOffStates[i32ArrayIndex] ? ((long) 1 << h) : 0;
					i32ArrayIndex++;
				}//	end for
				// Set the bit mask for the ON and OFF masks.
				Array.Copy(BitConverter.GetBytes(IPAddress.HostToNetworkOrder(i64OnMask)),
					0, byaryContent, 0, 8);
				Array.Copy(BitConverter.GetBytes(IPAddress.HostToNetworkOrder(i64OffMask)),
					0, byaryContent, 8, 8);
				//Execute command
				i32Retries = BlockWriteRequest(i64cMMPDigitalBankWrite64, byaryContent, 0, 16);
			} // end lock
			return i32Retries;
		}
		/// <summary>
		/// See WriteDigitalState
		/// </summary>
		/// <param name="i32PointNumber">See WriteDigitalState</param>
		/// <param name="bOn">See WriteDigitalState</param>
		/// <returns>See WriteDigitalState</returns>
		public int WriteDigitalState64(int i32PointNumber, bool bOn)
		{
			int i32Retries = -1;
			lock (objLock)
			{
				if (bIsOpen == false)
				{
					bCommFault = true;
					bArgumentFault = false;
					bProtocolFault = false;
					sFaultMessage = "Object is not open.";
					LogErrorInformation();
					return i32Retries;
				}
				if (i32PointNumber < 0 || i32PointNumber >= 64)
				{
					bArgumentFault = true;
					bCommFault = false;
					bProtocolFault = false;
					sFaultMessage = "Point number requested is out of range (0 to 63). i32PointNumber = "
						+ i32PointNumber.ToString();
					LogErrorInformation();
					return i32Retries;
				}
				//Assemble ON bank, OFF bank.
				long i64On = bOn ? ((long) 1 << i32PointNumber) : 0;
				// Only the requested point's bit is set, in exactly one of the two banks, so the
				// other 63 points are not changed by the write.
				long i64Off = bOn ? 0 : ((long) 1 << i32PointNumber);
				// Bit map array for Write command
				byte[] byaryBitMap = new byte[64 / 4];
				// Copy bit mask for active and deactive bits into the WRITE command request string.
				Array.Copy(BitConverter.GetBytes(IPAddress.HostToNetworkOrder(i64On)), 0, byaryBitMap, 0, 8);
				Array.Copy(BitConverter.GetBytes(IPAddress.HostToNetworkOrder(i64Off)), 0, byaryBitMap, 8, 8);
				//Execute command.
				i32Retries = BlockWriteRequest(i64cMMPDigitalBankWrite64, byaryBitMap, 0, 16);
			} // end lock
			return i32Retries;
		}
		/// <summary>
		/// See WriteDigitalEnableorDisableCounters
		/// </summary>
		/// <param name="i64ActivateBitMask">See WriteDigitalEnableorDisableCounters</param>
		/// <param name="i64DeactivateBitMask">See WriteDigitalEnableorDisableCounters</param>
		/// <returns>See WriteDigitalEnableorDisableCounters</returns>
		public int WriteDigitalEnableorDisableCounters64(Int64 i64ActivateBitMask, Int64 i64DeactivateBitMask)
		{
			int i32Retries = -1;
			lock (objLock)
			{
				if (bIsOpen == false)
				{
					bCommFault = true;
					bArgumentFault = false;
					bProtocolFault = false;
					sFaultMessage = "Object is not open.";
					LogErrorInformation();
					return i32Retries;
				}
				// The buffer is 64 bytes, but only the first 16 bytes (the activate mask, then the
				// deactivate mask) are sent.
				byte[] byaryContent = new byte[64]; //bit map array for Write command
				//Copy bit mask for active and deactive bits into the WRITE command request string.
				Array.Copy (BitConverter.GetBytes(IPAddress.HostToNetworkOrder(i64ActivateBitMask)), 0, byaryContent, 0, 8);
				Array.Copy (BitConverter.GetBytes(IPAddress.HostToNetworkOrder(i64DeactivateBitMask)), 0, byaryContent, 8, 8);
				i32Retries = BlockWriteRequest(i64cMMPDigitalActivateCounters64, byaryContent, 0, 16);
			} // end lock
			return i32Retries;
		}
		/// <summary>
		/// See WriteDigitalEnableorDisableCounters
		/// </summary>
		/// <param name="baryActivate">See WriteDigitalEnableorDisableCounters</param>
		/// <param name="baryDeactivate">See WriteDigitalEnableorDisableCounters</param>
		/// <param name="i32StartIndex">See WriteDigitalEnableorDisableCounters</param>
		/// <returns>See WriteDigitalEnableorDisableCounters</returns>
		public int WriteDigitalEnableorDisableCounters64(bool[] baryActivate, bool[] baryDeactivate, int i32StartIndex)
		{
			int i32Retries = -1;
			lock (objLock)
			{
				if (bIsOpen == false)
				{
					bCommFault = true;
					bArgumentFault = false;
					bProtocolFault = false;
					sFaultMessage = "Object is not open.";
					LogErrorInformation();
					return i32Retries;
				}
				//Check the sizes of the arrays.
				if (baryActivate.Length < i32StartIndex + 64)
				{
					bCommFault = true;
					bArgumentFault = false;
					bProtocolFault = false;
					sFaultMessage = "Array " + "baryActivate" + " is not Int64 enough, expected "
						+ (i32StartIndex + 64).ToString() + " elements but parameter only "
						+ baryActivate.Length.ToString() + " elements long.";
					LogErrorInformation();
					return i32Retries;
				}
				if (baryDeactivate.Length < i32StartIndex + 64)
				{
					bCommFault = true;
					bArgumentFault = false;
					bProtocolFault = false;
					sFaultMessage = "Array " + "baryDeactivate" + " is not Int64 enough, expected "
						+ (i32StartIndex + 64).ToString() + " elements but parameter only "
						+ baryDeactivate.Length.ToString() + " elements long.";
					LogErrorInformation();
					return i32Retries;
				}
				long i64ActMask = 0, i64DeactMask = 0;
				//Assemble masks from input data sets.
				int i32ArrayIndex = i32StartIndex;
				for (int h = 0; h < 64; h++)
				{
					i64ActMask |= baryActivate[i32ArrayIndex] ? ((long) 1 << h) : 0;
					i64DeactMask |= baryDeactivate[i32ArrayIndex] ? ((long) 1 << h) : 0;
					i32ArrayIndex++;
				}//	end for
				//Bit map array for Write command
				byte[] byaryContent = new byte[64];
				//Copy bit mask for active and deactive bits into the WRITE command request string.
				Array.Copy(BitConverter.GetBytes(IPAddress.HostToNetworkOrder(i64ActMask)), 0, byaryContent, 0, 8);
				Array.Copy(BitConverter.GetBytes(IPAddress.HostToNetworkOrder(i64DeactMask)), 0, byaryContent, 8, 8);
				//Execute command.
				i32Retries = BlockWriteRequest(i64cMMPDigitalActivateCounters64, byaryContent, 0, 16);
			} // end lock
			return i32Retries;
		}
		/// <summary>
		/// See WriteDigitalEnableorDisableCounter
		/// </summary>
		/// <param name="i32PointNumber">See WriteDigitalEnableorDisableCounter</param>
		/// <param name="bActivate">See WriteDigitalEnableorDisableCounter</param>
		/// <returns>See WriteDigitalEnableorDisableCounter</returns>
		public int WriteDigitalEnableorDisableCounter64(int i32PointNumber, bool bActivate)
		{
			int i32Retries = -1;
			lock (objLock)
			{
				if (bIsOpen == false)
				{
					bCommFault = true;
					bArgumentFault = false;
					bProtocolFault = false;
					sFaultMessage = "Object is not open.";
					LogErrorInformation();
					return i32Retries;
				}
				//Limit check input.
				if (i32PointNumber < 0 || i32PointNumber >= 64)
				{
					bArgumentFault = true;
					bCommFault = false;
					bProtocolFault = false;
					sFaultMessage = "Point number requested is out of range (0 to 63). i32PointNumber = "
						+ i32PointNumber.ToString();
					LogErrorInformation();
					return i32Retries;
				}
                // Bit map array for Write command
                byte[] byaryCommand = new byte[64];
				//Assemble ON bank, OFF bank.
				long i64On = bActivate ? ((long) 1 << i32PointNumber) : 0;
				// Only this point's bit appears, in either the activate bank or the deactivate
				// bank, so no other counter is affected.
				long i64Off = bActivate ? 0 : ((long) 1 << i32PointNumber);
				// Copy bit mask for active and deactive bits into the WRITE command request string.
				Array.Copy(BitConverter.GetBytes(IPAddress.HostToNetworkOrder(i64On)), 0, byaryCommand, 0, 8);
				Array.Copy(BitConverter.GetBytes(IPAddress.HostToNetworkOrder(i64Off)), 0, byaryCommand, 8, 8);
				//Execute command.
				i32Retries = BlockWriteRequest(i64cMMPDigitalActivateCounters64, byaryCommand, 0, 16);
			} // end lock
			return i32Retries;
		}
		/// <summary>
		/// See ReadDigitalCountersStatus
		/// </summary>
		/// <param name="i64ActivateBitMask">See ReadDigitalCountersStatus</param>
		/// <returns>See ReadDigitalCountersStatus</returns>
		public int ReadDigitalCountersStatus64(out Int64 i64ActivateBitMask)
		{
			int i32Retries = -1;
			lock (objLock)
			{
				i64ActivateBitMask = 0;
				if (bIsOpen == false)
				{
					bCommFault = true;
					bArgumentFault = false;
					bProtocolFault = false;
					sFaultMessage = "Object is not open.";
					LogErrorInformation();
					return i32Retries;
				}
				//Execute the request.
				i32Retries = BlockReadRequest(i64cMMPCounterStatus, 8, true);
				if (i32Retries < 0)
				{
					return i32Retries;		// returns the retry counter
				}
				//For 64 digital counters, the response here is easy to parse.
				i64ActivateBitMask = IPAddress.NetworkToHostOrder(BitConverter.ToInt64(this.byaryRx, 0));
			} // end lock
			return i32Retries;
		}
		/// <summary>
		/// See ReadDigitalCountersStatus
		/// </summary>
		/// <param name="baryActive">See ReadDigitalCountersStatus</param>
		/// <param name="i32StartIndex">See ReadDigitalCountersStatus</param>
		/// <returns>See ReadDigitalCountersStatus</returns>
		public int ReadDigitalCountersStatus64(bool[] baryActive, int i32StartIndex)
		{
			int i32Retries = -1;
			lock (objLock)
			{
				if (bIsOpen == false)
				{
					bCommFault = true;
					bArgumentFault = false;
					bProtocolFault = false;
					sFaultMessage = "Object is not open.";
					LogErrorInformation();
					return i32Retries;
				}
				//Check the size of the array.
				if (baryActive.Length < i32StartIndex + 64)
				{
					bCommFault = true;
					bArgumentFault = false;
					bProtocolFault = false;
					sFaultMessage = "Array " + "baryActive" + " is not Int64 enough, expected "
						+ (i32StartIndex + 64).ToString() + " elements but parameter only "
						+ baryActive.Length.ToString() + " elements long.";
					LogErrorInformation();
					return i32Retries;
				}
				//Execute the request.
				i32Retries = BlockReadRequest(i64cMMPCounterStatus, 64 / 8, true);
				if (i32Retries < 0)
				{
					return i32Retries;		// returns the retry counter
				}
				int i32ArrayIndex = i32StartIndex;
				// The 8 bytes are big-endian, and after the swap bit n is counter n.
				long i64Mask = IPAddress.NetworkToHostOrder(BitConverter.ToInt64(this.byaryRx, 0));
				for (int h = 0; h < 64; h++)
				{
					//Translate 64 bit value into 64 8-bit values.
					baryActive[i32ArrayIndex] = (i64Mask & ((long) 1 << h)) != 0;
					i32ArrayIndex++;
				}//	end for
			} // end lock
			return i32Retries;
		}
		/// <summary>
		/// See ReadDigitalCounterStatus
		/// </summary>
		/// <param name="i32PointNumber">See ReadDigitalCounterStatus</param>
		/// <param name="bCounterStatus">See ReadDigitalCounterStatus</param>
		/// <returns>See ReadDigitalCounterStatus</returns>
		public int ReadDigitalCounterStatus64(int i32PointNumber, out bool bCounterStatus)
		{
			int i32Retries = -1;

			lock (objLock)
			{
				bCounterStatus = false;
				if (bIsOpen == false)
				{
					bCommFault = true;
					bArgumentFault = false;
					bProtocolFault = false;
					sFaultMessage = "Object is not open.";
					LogErrorInformation();
					return i32Retries;
				}
				//Check the range of the input variable.
				if (i32PointNumber < 0 || i32PointNumber >= 64)
				{
					bArgumentFault = true;
					bCommFault = false;
					bProtocolFault = false;
					sFaultMessage = "Point number is out of range (0 through 63). i32PointNumber = "
						+ i32PointNumber.ToString();
					LogErrorInformation();
					return i32Retries;
				}
				long i64Mask = 0;
				i32Retries = ReadDigitalCountersStatus64(out i64Mask);
				// The output is assigned only when the result is exactly zero. Otherwise it stays
				// false.
				if (i32Retries == 0)
				{	//Assign the input to the desired bit of the response.
					bCounterStatus = ((((long) 1 << i32PointNumber)) & i64Mask) != 0;
				}
			} // end lock
			return i32Retries;
		}
		/// <summary>
		/// ReadAnalogStates
		/// </summary>
		/// <param name="f32aryData">See ReadAnalogStates</param>
		/// <param name="i32StartingIndex">See ReadAnalogStates</param>
		/// <returns>See ReadAnalogStates</returns>
		public int ReadAnalogStates64(float[] f32aryData, int i32StartingIndex)
		{
			int i32Retries = -1;
			lock (objLock)
			{
				//Validity checks
				if (bIsOpen == false)
				{
					bCommFault = true;
					bArgumentFault = false;
					bProtocolFault = false;
					sFaultMessage = "Object is not open.";
					LogErrorInformation();
					return i32Retries;
				}
				// The array needs i32StartingIndex + 64 elements.
				if (i32StartingIndex + 64 > f32aryData.Length)
				{
					bArgumentFault = true;
					bCommFault = false;
					bProtocolFault = false;
					sFaultMessage = "The 'Single' table provided to this method is too short. fary.Length = "
						+ f32aryData.Length.ToString();
					LogErrorInformation();
					return i32Retries;
				}
				//	BuildBlockRead and execute request.
				i32Retries = BlockReadRequest(i64cMMPAnalogBankStates64, 64 * 4, true);
				if (i32Retries != 0) return i32Retries; // Bail out if there is an error
				//	Data for each of the 64 analog channels is a contiguous array of 4-byte data
				int i32ValueSize = 4;
				int i32Offset = 0;
				byte[] byaryValue = new byte[i32ValueSize];
				for (int i = 0; i < 64; i++)
				{
					// The float arrives as big-endian bytes. It is swapped as an Int32 and then
					// reinterpreted as a Single from those host-order bytes, without any numeric
					// conversion.
					byaryValue = BitConverter.GetBytes((IPAddress.NetworkToHostOrder(BitConverter.ToInt32(this.byaryRx, i32Offset))));
					f32aryData[i + i32StartingIndex] = BitConverter.ToSingle(byaryValue, 0);
					i32Offset = i32Offset + i32ValueSize;
				}
			} // end lock
			return i32Retries;
		}
		/// <summary>
		/// ReadAnalogState
		/// </summary>
		/// <param name="i32PointNumber">See ReadAnalogState</param>
		/// <param name="f32AnalogValue">See ReadAnalogState</param>
		/// <returns>See ReadAnalogState</returns>
		public int ReadAnalogState64(int i32PointNumber, out float f32AnalogValue)
		{
			int i32Retries = -1;
			f32AnalogValue = 0;
			lock (objLock)
			{
				if (bIsOpen == false)
				{
					bCommFault = true;
					bArgumentFault = false;
					bProtocolFault = false;
					sFaultMessage = "Object is not open.";
					LogErrorInformation();
					return i32Retries;
				}
				//Make sure the point is within range.
				if (i32PointNumber < 0 || i32PointNumber > 63)
				{
					bCommFault = true;
					bArgumentFault = false;
					bProtocolFault = false;
					sFaultMessage = "Point number is out of range (0 to 63). i32PointNumber = "
						+ i32PointNumber.ToString();
					LogErrorInformation();
					return i32Retries;
				}
				//Set up an array and execute read bank command
				float[] f32aryStates = new float[64];
				// The whole bank is read, and one element is picked from it.
				i32Retries = ReadAnalogStates64(f32aryStates, 0);
				if (i32Retries < 0) return i32Retries;
				//Assign output from array.
				f32AnalogValue = f32aryStates[i32PointNumber];
			} // end lock
			return i32Retries;
		}
		/// <summary>
		/// ReadOptionallyClearAnalogMaxMin
		/// </summary>
		/// <param name="i32PointNumber">See ReadOptionallyClearAnalogMaxMin</param>
		/// <param name="bClear">See ReadOptionallyClearAnalogMaxMin</param>
		/// <param name="fMaximum">See ReadOptionallyClearAnalogMaxMin</param>
		/// <param name="fMinimum">See ReadOptionallyClearAnalogMaxMin</param>
		/// <returns>See ReadOptionallyClearAnalogMaxMin</returns>
		public int ReadOptionallyClearAnalogMaxMin64(int i32PointNumber, bool bClear, out float fMaximum, out float fMinimum)
		{
			int i32Retries = -1;
			lock (objLock)
			{
				// Both outputs are 0 on every early return.
				fMaximum = fMinimum = 0;
				if (bIsOpen == false)
				{
					bCommFault = true;
					bArgumentFault = false;
					bProtocolFault = false;
					sFaultMessage = "Object is not open.";
					LogErrorInformation();
					return i32Retries;
				}
				// The valid range is 0 to 63, which keeps each computed address within the
				// 64-point areas.
				if (i32PointNumber < 0 || i32PointNumber >= 64)
				{
					bCommFault = true;
					bArgumentFault = false;
					bProtocolFault = false;
					sFaultMessage = "Point number is out of range (0 to 63). i32PointNumber = "
							+ i32PointNumber.ToString();
					LogErrorInformation();
					return i32Retries;
				}
				long i64MMPAddress;
				if (bClear)
				{ // process a request to clear the analog max-min
					// The clear path uses two separate requests, minimum first. If the maximum
					// request fails, fMinimum is already filled in and fMaximum stays 0.
					i64MMPAddress = i64cMMPAnalogReadClearMin
						+ i32PointNumber * 4;
					i32Retries = BlockReadRequest(i64MMPAddress, 4, false);
					if (i32Retries != 0) return i32Retries;
					// Get the minimum.
					fMinimum = BitConverter.ToSingle(BitConverter.GetBytes(IPAddress.NetworkToHostOrder(BitConverter.ToInt32(this.byaryRx, 0))), 0);
					// The same point offset of 4 bytes per point applies to the maximum area.
					i64MMPAddress = i64cMMPAnalogReadClearMax
						+ i32PointNumber * 4;
					i32Retries = BlockReadRequest(i64MMPAddress, 4, false);
					if (i32Retries != 0) return i32Retries;
					// Get the maximum.
					fMaximum = BitConverter.ToSingle(BitConverter.GetBytes(IPAddress.NetworkToHostOrder(BitConverter.ToInt32(this.byaryRx, 0))), 0);
				}
				else
				{// process a request to read the max-min without clearing it.
					// Each point has a 64-byte record (16 words of 4 bytes), with the minimum at
					// byte 8 and the maximum at byte 12 of that record. For point 3 the read
					// starts at base + 192 + 8 = 200, and the 8 bytes read give the minimum first,
					// then the maximum.
					i64MMPAddress = i64cMMPAnalogPointRead 
						+ i32PointNumber * 16 * 4 + 2 * 4;
					i32Retries = BlockReadRequest(i64MMPAddress, 4 + 4, false);
					if (i32Retries != 0) return i32Retries;
					// Bytes 0 to 3 hold the minimum and bytes 4 to 7 hold the maximum, each a
					// big-endian float handled the same way as in ReadAnalogStates64.
					fMinimum = BitConverter.ToSingle(BitConverter.GetBytes(IPAddress.NetworkToHostOrder(BitConverter.ToInt32(this.byaryRx, 0))), 0);
					fMaximum = BitConverter.ToSingle(BitConverter.GetBytes(IPAddress.NetworkToHostOrder(BitConverter.ToInt32(this.byaryRx, 4))), 0);
				}
			} // end lock
			return i32Retries;
		}
    }	//End of JalvinixMMP definition
}	//End of TorneRix namespace
