/*
 * Compresses bytes with a byte-level LZSS scheme and restores them. The compressor picks the
 * rarest byte value as a marker and stores it as the first output byte, so the decompressor learns
 * the marker from the data itself. Plain bytes pass through unchanged, a marker byte in the data
 * is written twice, and a repeat is written as marker, encoded distance, length.
 */
using System.Collections.Generic;
using System.Linq;

namespace Obsadex
{
	public static class KcCompressUtil
	{
		/// <summary>
		/// Counts each byte value and returns the rarest one, with ties going to the lowest value,
		/// and stops at the first unused value. Example: data of only 0s and 1s gives 2.
		/// </summary>
		private static byte stfprvFindMinElement( byte[] i_Bytes )
		{
			int[] l_Counts = new int[256]; for ( int i = 0; i < 256; i++ ) { l_Counts[i] = 0; }
			int ls_BytesCount = i_Bytes.Length;
			int ls_LoopCounter = 0;
			for ( ls_LoopCounter = 0; ls_LoopCounter < ls_BytesCount; ls_LoopCounter++ ) { l_Counts[i_Bytes[ls_LoopCounter]]++; }

			int ls_MinCount = int.MaxValue;
			byte ls_MinElement = 0;
			for ( ls_LoopCounter = 0; ls_LoopCounter < 256; ls_LoopCounter++ )
			{
				if ( l_Counts[ls_LoopCounter] < ls_MinCount ) { ls_MinElement = (byte)ls_LoopCounter; ls_MinCount = l_Counts[ls_LoopCounter]; if ( 0 >= ls_MinCount ) { break; } }
			}
			return ls_MinElement;
		}

		public static byte[] stfCreateLZSSBytes( byte[] i_Bytes )
		{
			if ( ( null == i_Bytes ) || ( 0 >= i_Bytes.Length ) ) { return null; }
			const int lc_MaxWindow = 254;
			const int lc_MinLength = 4;

			int ls_BytesCount = i_Bytes.Length;
			byte ls_MinElement = stfprvFindMinElement( i_Bytes );

			int ls_LoopCounter = 0, ls_MaxLength = 0, ls_MaxWindow = 0;
			int ls_LoopCounter_Length = 0, ls_LoopCounter_Window = 0;
			List<byte> l_Bytes = new List<byte>();
			byte ls_Byte = 0;
			l_Bytes.Add( ls_MinElement );

			while ( ls_LoopCounter < ls_BytesCount )
			{
				ls_MaxLength = -1; ls_MaxWindow = -1;
				int ls_CurMaxWindow = ( ( ls_LoopCounter - lc_MaxWindow ) >= 0 ) ? lc_MaxWindow : ls_LoopCounter;
				for ( ls_LoopCounter_Window = 0; ls_LoopCounter_Window <= ls_CurMaxWindow; ls_LoopCounter_Window++ )
				{
					// The length stays below the distance, so a match never overlaps the bytes
					// being encoded. Distance 0 gives length 0 and is never chosen.
					for ( ls_LoopCounter_Length = 0; ls_LoopCounter_Length < ls_LoopCounter_Window; ls_LoopCounter_Length++ )
					{
						if ( ( ls_LoopCounter_Length + ls_LoopCounter ) >= ls_BytesCount ) { break; }
						if ( i_Bytes[ls_LoopCounter + ls_LoopCounter_Length] != i_Bytes[( ls_LoopCounter - ls_LoopCounter_Window ) + ls_LoopCounter_Length] ) { break; }
					}
					// Matches under 4 bytes don't pay for a 3-byte token. Among equal lengths, the
					// shortest distance wins.
					if ( ( ls_LoopCounter_Length >= lc_MinLength ) && ( ls_MaxLength < ls_LoopCounter_Length ) )
					{
						ls_MaxLength = ls_LoopCounter_Length; ls_MaxWindow = ls_LoopCounter_Window;
					}
				}

				if ( -1 == ls_MaxWindow ) { ls_Byte = i_Bytes[ls_LoopCounter]; l_Bytes.Add( ls_Byte ); if ( ls_MinElement == ls_Byte ) { l_Bytes.Add( ls_Byte ); } ls_LoopCounter++; }
				else
				{
					l_Bytes.Add( ls_MinElement );
					l_Bytes.Add( (byte)ls_MaxWindow );
					if ( ls_MaxWindow >= ls_MinElement ) { l_Bytes[l_Bytes.Count - 1]++; }
					l_Bytes.Add( (byte)ls_MaxLength );
					ls_LoopCounter += ls_MaxLength;
				}
			}
			return l_Bytes.ToArray();
		}

		public static byte[] stfCreateUnLZSSBytes( byte[] i_Bytes )
		{
			if ( ( null == i_Bytes ) || ( 0 >= i_Bytes.Length ) ) { return null; }

			byte ls_MinElement = i_Bytes[0];
			byte[] l_Bytes = new byte[i_Bytes.Length - 1];
			System.Buffer.BlockCopy( i_Bytes, 1, l_Bytes, 0, l_Bytes.Length );
			int ls_BytesCount = l_Bytes.Length;

			
			List<byte> l_Bytes2 = new List<byte>();
			int ls_LoopCounter = 0, ls_Window = 0, ls_Length = 0, ls_LoopCounter_Length = 0, ls_Count = 0;

			while ( ls_LoopCounter < ls_BytesCount )
			{
				if ( ls_MinElement == l_Bytes[ls_LoopCounter] )
				{
					ls_LoopCounter++;
					// A doubled marker is a literal marker byte; any other following byte starts a
					// distance/length token.
					if ( ls_MinElement == l_Bytes[ls_LoopCounter] ) { l_Bytes2.Add( l_Bytes[ls_LoopCounter] ); ls_LoopCounter++; }
					else
					{
						ls_Window = l_Bytes[ls_LoopCounter]; ls_LoopCounter++;
						if ( ls_MinElement <= ls_Window ) { ls_Window--; }
						ls_Length = l_Bytes[ls_LoopCounter]; ls_LoopCounter++;
						ls_Count = l_Bytes2.Count;
						for ( ls_LoopCounter_Length = 0; ls_LoopCounter_Length < ls_Length; ls_LoopCounter_Length++ )
						{
							// Copies from the given distance back in the output built so far.
							// Because the length is below the distance, every source byte already
							// exists.
							l_Bytes2.Add( l_Bytes2[ls_Count - ls_Window + ls_LoopCounter_Length] );
						}
					}
				}
				else { l_Bytes2.Add( l_Bytes[ls_LoopCounter] ); ls_LoopCounter++; }
			}
			return l_Bytes2.ToArray();
		}

	} // class KcCompressUtil
} // namespace Obsadex
