/*
 * Saves a value to a file and loads it back. Saving serializes the value, compresses it with LZSS,
 * and hashes the compressed bytes followed by a caller key with MD5. It then writes one
 * hash-length byte, the hash, and the compressed bytes. Loading reads the whole file and splits it
 * using that first byte. It then recomputes the hash with the same key and accepts the data only
 * if the two hashes match, before decompressing and deserializing.
 */
using System.IO;
using System.Security.Cryptography;

namespace Obsadex
{
	public static class KcSaveLoadUtil
	{
		/// <summary>
		/// The key is appended after the data, so the same data saved with a different key gives a
		/// different hash.
		/// </summary>
		private static byte[] stfprvCreateMD5Hash( byte[] i_SrcBytes, byte[] i_KeyBytes )
		{
			byte[] l_Bytes = new byte[i_SrcBytes.Length + i_KeyBytes.Length]; 
			System.Buffer.BlockCopy( i_SrcBytes, 0, l_Bytes, 0, i_SrcBytes.Length );
			System.Buffer.BlockCopy( i_KeyBytes, 0, l_Bytes, i_SrcBytes.Length, i_KeyBytes.Length );

			MD5 l_MD5 = MD5.Create();
			return l_MD5.ComputeHash( l_Bytes );
		}
		private static bool stfprvIsEqualBytes( byte[] i_Bytes1, byte[] i_Bytes2 )
		{
			// Arrays of different length never match; otherwise bytes are compared in order up to
			// the first difference.
			int ls_Count = i_Bytes1.Length; if ( ls_Count != i_Bytes2.Length ) { return false; }
			int ls_LoopCounter = 0;
			bool ans = true;
			for ( ls_LoopCounter = 0; ls_LoopCounter < ls_Count; ls_LoopCounter++ ) { if ( i_Bytes1[ls_LoopCounter] != i_Bytes2[ls_LoopCounter] ) { ans = false; break; } }
			return ans;
		}


		public static bool stfSave<T>( string i_Path, string i_FileName, T i_Data, byte[] i_KeyBytes )
		{
			if ( ( null == i_FileName ) || ( null == i_KeyBytes ) || ( 0 >= i_KeyBytes.Length ) ) { return false; }

			byte[] l_SerializeBytes = KcSerializeUtil.stfCreateSerializeBytes( i_Data ); if ( null == l_SerializeBytes ) { return false; }
			byte[] l_CompressSerializeBytes = KcCompressUtil.stfCreateLZSSBytes( l_SerializeBytes ); if ( null == l_CompressSerializeBytes ) { return false; }
			byte[] l_HashCompressSerializeBytes = stfprvCreateMD5Hash( l_CompressSerializeBytes, i_KeyBytes ); if ( null == l_HashCompressSerializeBytes ) { return false; }
			
			// MD5 gives 16 bytes, so the first byte is 16 and the file is 17 bytes longer than the
			// compressed data.
			byte[] l_WriteBytes = new byte[1 + l_CompressSerializeBytes.Length + l_HashCompressSerializeBytes.Length];
			l_WriteBytes[0] = (byte)l_HashCompressSerializeBytes.Length;
			System.Buffer.BlockCopy( l_HashCompressSerializeBytes, 0, l_WriteBytes, 1, l_HashCompressSerializeBytes.Length );
			System.Buffer.BlockCopy( l_CompressSerializeBytes, 0, l_WriteBytes, 1 + l_HashCompressSerializeBytes.Length, l_CompressSerializeBytes.Length );

			// The path is joined by plain concatenation, so i_Path must already end with a
			// directory separator.
			string lsw_Path = i_Path + i_FileName;
			bool ans = false;
			// FileMode.Create replaces any existing file. Only an IOException during the write is
			// turned into a false result.
			using ( FileStream l_FS = File.Open( lsw_Path, FileMode.Create ) )
			{
				try { l_FS.Write( l_WriteBytes, 0, l_WriteBytes.Length ); ans = true; }
				catch ( IOException ) { }
			}
			return ans;	
		}

		public static bool stfLoad<T>( ref T io_Data, string i_Path, string i_FileName, byte[] i_KeyBytes )
		{
			if ( ( null == i_FileName ) || ( null == i_KeyBytes ) || ( 0 >= i_KeyBytes.Length ) ) { return false; }

			string lsr_Path = i_Path + i_FileName; if ( false == File.Exists( lsr_Path ) ) { return false; }
			byte[] l_ReadBytes = null;
			using ( FileStream l_FS = File.Open( lsr_Path, FileMode.Open ) )
			{
				try { l_ReadBytes = new byte[l_FS.Length]; l_FS.Read( l_ReadBytes, 0, l_ReadBytes.Length ); }
				catch ( IOException ) { }
			}
			if ( ( null == l_ReadBytes ) || ( 0 == l_ReadBytes.Length ) ) { return false; }

			// The first byte gives the hash length. A file too short to hold that many hash bytes
			// is rejected before slicing.
			int ls_HashBytesLength = l_ReadBytes[0]; if ( l_ReadBytes.Length < 1 + ls_HashBytesLength ) { return false; }
			byte[] l_ReadHashBytes = new byte[ls_HashBytesLength];
			byte[] l_ReadCompressSerializeBytes = new byte[l_ReadBytes.Length - ls_HashBytesLength - 1];
			System.Buffer.BlockCopy( l_ReadBytes, 1, l_ReadHashBytes, 0, ls_HashBytesLength );
			System.Buffer.BlockCopy( l_ReadBytes, 1 + ls_HashBytesLength, l_ReadCompressSerializeBytes, 0, l_ReadCompressSerializeBytes.Length );

			byte[] l_HashCompressSerializeBytes = stfprvCreateMD5Hash( l_ReadCompressSerializeBytes, i_KeyBytes ); if ( null == l_HashCompressSerializeBytes ) { return false; }
			// A stored hash that doesn't match, including one made with another key, stops the
			// load before decompression.
			if ( false == stfprvIsEqualBytes( l_ReadHashBytes, l_HashCompressSerializeBytes ) ) { return false; }

			byte[] l_SerializeBytes = KcCompressUtil.stfCreateUnLZSSBytes( l_ReadCompressSerializeBytes ); if ( null == l_SerializeBytes ) { return false; }
			io_Data = KcSerializeUtil.stfCreateDeserializeData<T>( l_SerializeBytes );
			return true;
		}
	} // class KcSaveLoadUtil
} // namespace Obsadex
