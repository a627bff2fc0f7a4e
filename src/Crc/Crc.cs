using System;
using System.Linq;

namespace Pelsarix.Crc
{
   /// <summary>
   /// Table-driven 16-bit CRC or 8-bit sum over a byte range; the method is fixed at construction
   /// and the running value is passed in, so a long block can be fed in pieces as long as the value
   /// from one call is passed to the next.
   /// </summary>
   internal class Crc
   {
      internal enum eCrcMethod
      {
         Ccitt,         // CRC-CCITT forward byte processing
         CcittReverse,  // CRC-CCITT reverse byte processing			  
         Crc16,         // CRC-16 forward byte processing
         Crc16Reverse,  // CRC-16 reverse byte processing
         Checksum256    // 256-sum
      }
      /// <summary>
      /// The Method property specifies the CRC calculation method to 
      /// Return info. 
      /// </summary>
      //----------------------------------------------------------------
      internal eCrcMethod Method
      {
         get { return CrcMethod; }
      }


      //****************************************************************
      // ** INT16 CLASS DECLERATIONS ** 
      //****************************************************************
      internal readonly int i32ConstHashSize256 = 0x100;		// 256(256 Byte Table)
      internal readonly UInt16 u16ConstCcitt = 4129;		// 0x1021, forward byte processing
      internal readonly UInt16 u16ConstCcittReverse = 33800;	// 0x8408, reverse byte processing		 
      internal readonly UInt16 u16ConstCrc16 = 32773;		// 0x8005, forward byte processing 
      internal readonly UInt16 u16ConstCrc16Reverse = 40961;		// 0xA001, reverse byte processing 
      internal UInt16[] u16aryHash;                         // Hash table array to store CRC hash table 
      internal eCrcMethod CrcMethod = eCrcMethod.Crc16Reverse;	// CRC Method type to perform in this object


      //****************************************************************
      //** NAME: Crc(CrcMethod CrcMethod)             			  **	
      //** DESCRIPTION: Class constructor.  Inilizes CRC Method type **	
      //**				performed					              **
      //****************************************************************
      internal Crc(eCrcMethod CrcMethod)
      {
         this.CrcMethod = CrcMethod;

         // Only the four CRC methods build a table; Checksum256 leaves u16aryHash null, which
         // works only because the sum branch never reads it.
         switch (this.CrcMethod)
         {
            #region Description
            //--------------------------------------------
            // Description: The following four cases build 
            //	hash tables from the specified masks	
            //--------------------------------------------
            #endregion
            case eCrcMethod.Ccitt:                          // CRC-CCITT forward byte processing
               // One entry per possible byte value, so every index in GenerateCrc has an entry.
               u16aryHash = new UInt16[i32ConstHashSize256];
               UInt16 u16CrcCchPoly = u16ConstCcitt;
               for (UInt32 u32Counter = 0; u32Counter < u16aryHash.Length; u32Counter++)
               {
                  u16aryHash[(int)u32Counter] = CrcCh(u16CrcCchPoly, u32Counter);
               }
               break;
            case eCrcMethod.Crc16:                          // CRC-16 forward byte processing
               u16aryHash = new UInt16[i32ConstHashSize256];
               UInt16 u16Crc16Poly = u16ConstCrc16;
               for (UInt32 u32Counter = 0; u32Counter < u16aryHash.Length; u32Counter++)
               {
                  u16aryHash[(int)u32Counter] = CrcCh(u16Crc16Poly, u32Counter);
               }
               break;
            // Reflected methods need the reflected polynomial constants, 0x8408 and 0xA001, paired
            // with CrcChReverse; a forward constant here would give a wrong table.
            case eCrcMethod.CcittReverse:                   // CRC-CCITT reverse byte processing
               u16aryHash = new UInt16[i32ConstHashSize256];
               UInt16 u16CrcCchReversePoly = u16ConstCcittReverse;
               for (UInt32 u32Counter = 0; u32Counter < u16aryHash.Length; u32Counter++)
               {
                  u16aryHash[(int)u32Counter] = CrcChReverse(u16CrcCchReversePoly, u32Counter);
               }
               break;
            case eCrcMethod.Crc16Reverse:                   // CRC-16 reverse byte processing
               u16aryHash = new UInt16[i32ConstHashSize256];
               UInt16 u16Crc16ReversePoly = u16ConstCrc16Reverse;
               for (UInt32 u32Counter = 0; u32Counter < u16aryHash.Length; u32Counter++)
               {
                  u16aryHash[(int)u32Counter] = CrcChReverse(u16Crc16ReversePoly, u32Counter);
               }
               break;
            default:                                        // Assume check-sum, do nothing
               break;
         }
      }

      #region Description
      //****************************************************************
      // ** NAME: CrcCh(UInt16 u16Poly, UInt32 u32Data)               **	
      // ** DESCRIPTION: Generates an 8-bit cycle redundancy code     **
      // **            Source found at:	                             **
      // **       'http://www.ioresearch.com/crc.htm'                **
      // ** COMMENTS:                                                  **
      // **  (1) Standard polynomials (Taken from Source listed above) **
      // **      - CRC-12 = 0x80F			                          **
      // **      - CRC-CCITT = 4129, 0x1021                            **
      // **      - CRC-16 = 32773, 0x8005	                          **
      // **  (2) "u32Data <<= 8;" -> Must shift by 8 if out of loop    **
      // ****************************************************************
      #endregion
      internal UInt16 CrcCh(UInt16 u16Poly, UInt32 u32Data)
      {
         UInt32 u32Acc = 0;	// Inilizes Accumulator
         // Moves the index byte into bits 8..15 so the loop can test it against bit 15 of the
         // accumulator; without the shift the table would come out all zero.
         u32Data <<= 0x8; 		// Shift by 8; Must shift by 8 if not in loop

         // For 8 bits, shift and mask polynomial to get CRC value
         for (int i32Counter = 0; i32Counter < 0x8; i32Counter++)
         {
            // 0x8000 = first bit set
            u32Acc = ((u32Data ^ u32Acc) & 0x8000) != 0 ? u32Acc = (u32Acc << 1) ^ u16Poly : u32Acc <<= 1;
            u32Data <<= 1;	// Get next data bit
         }

         return (UInt16)u32Acc;	// Return lower 16-bits
      }

      #region Description
      //****************************************************************
      // ** NAME: CrcChReverse(UInt16 u16Poly, UInt32 u32Data)        **	
      // ** DESCRIPTION: Refer to description of CrcCh["Summary"]     **	
      // ** COMMENTS:                                                  **
      // **  (1) "u32Data >>= 0x8;" -> Must NOT shift by 8 if out of   **
      // **          loop                                              **
      // ****************************************************************
      #endregion
      internal UInt16 CrcChReverse(UInt16 u16Poly, UInt32 u32Data)
      {
         UInt32 u32Acc = 0;	// Inilizes Accumulator

         // No pre-shift here, since the reflected form tests bit 0, where the index byte already
         // sits.
         for (int i32Counter = 0; i32Counter < 0x8; i32Counter++)
         {
            // 0001 = First bit set
            u32Acc = ((u32Data ^ u32Acc) & 0x1) != 0 ? u32Acc = (u32Acc >> 1) ^ u16Poly : u32Acc >>= 1;
            u32Data >>= 1;
         }

         return (UInt16)u32Acc;	// Return lower 16 bits  
      }

      #region Description
      //****************************************************************
      //** NAME: GenerateCrc(Byte[] byaryData, int i32StartOffset,    **
      //**					  int i32Length, ref UInt16 u16Crc)	  **	
      //** DESCRIPTION: Generates an CCITT, CRC-16, Reverse CCITT,    **
      //**				Reverse CRC-16 or 256-sum output,		  **
      //**				and stores result in u16Crc				 	  **
      //****************************************************************
      #endregion
      internal UInt16 GenerateCrc(Byte[] byaryData, int i32StartOffset,
                                    int i32Length, ref UInt16 u16Crc)
      {
         switch (Method)
         {
            // Reflected methods share one loop because only the table differs between them.
            case eCrcMethod.CcittReverse: 			// Reverse CCITT / CRC-16, 
            case eCrcMethod.Crc16Reverse:				//	reverse byte processing
               {
                  int i32Index;
                  // i32StartOffset + i32Length must lie within byaryData or indexing throws; a
                  // length of zero or less returns u16Crc unchanged.
                  for (int i32Counter = 0; i32Counter < i32Length; i32Counter++)
                  {
                     // i32Index & 0xff = low byte
                     // i32Index = low byte with the next byte
                     // u16Crc >> 8 = remove low byte 	
                     i32Index = u16Crc ^ byaryData[i32Counter + i32StartOffset];
                     // The stored CRC's low byte is folded with the data byte to pick the table
                     // entry, and the rest shifts down; the mask keeps the index within 0..255.
                     u16Crc = (UInt16)((u16Crc >> 8) ^ u16aryHash[i32Index & 0xff]);
                  }
               }
               break;
            // Forward methods share one loop and differ only in their table.
            case eCrcMethod.Ccitt: 					// CCITT / CRC-16,
            case eCrcMethod.Crc16:						//	forward byte processing
               {
                  int i32Index;
                  for (int i32Counter = 0; i32Counter < i32Length; i32Counter++)
                  {
                     // u16Crc >> 8 = high byte
                     // i32Index = high byte with the next byte
                     // u16Crc << 8 = remove high byte
                     i32Index = (u16Crc >> 8) ^ byaryData[i32Counter + i32StartOffset];
                     // After the left shift the high byte leaves through the UInt16 cast; no mask
                     // is needed on the index because u16Crc >> 8 is at most 0xFF, and the XOR
                     // with a byte keeps it below 256.
                     u16Crc = (UInt16)((u16Crc << 8) ^ u16aryHash[i32Index]);
                  }
               }
               break;
            case eCrcMethod.Checksum256:				// Check-Sum, 256-sum
               for (int i32Counter = 0; i32Counter < i32Length; i32Counter++)
               {
                  // The 16-bit sum can wrap on long input, but that does not change the low byte
                  // kept below.
                  u16Crc += (UInt16)(byaryData[i32Counter + i32StartOffset]);
               }
               // Keeps only the low 8 bits, so the result is the sum mod 256; for example, bytes
               // 0xFF and 0x02 give 0x101, which becomes 0x01.
               u16Crc = (byte)u16Crc;
               break;
         }
         // The result is both returned and left in u16Crc, which is how a caller carries the value
         // into the next call.
         return u16Crc;
      }
   }
}
