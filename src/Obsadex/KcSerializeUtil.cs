using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace Obsadex
{
	public static class KcSerializeUtil
	{
		public static byte[] stfCreateSerializeBytes<T>( T i_Data )
		{
			byte[] ans = null;
			using ( MemoryStream l_MS = new MemoryStream() )
			{
				try
				{
					BinaryFormatter l_BF = new BinaryFormatter();
					l_BF.Serialize( l_MS, i_Data ); long l_Length = l_MS.Length;
					if ( 0 < l_Length ) { ans = l_MS.ToArray(); }
					l_BF = null;
				}
				catch ( IOException ) { }
			}
			return ans;
		}
		public static T stfCreateDeserializeData<T>( byte[] i_Bytes )
		{
			T ans = default(T);
			if ( ( null != i_Bytes ) && ( 0 < i_Bytes.Length ) )
			{
				using ( MemoryStream l_MS = new MemoryStream() )
				{
					try
					{
						l_MS.Write( i_Bytes, 0, i_Bytes.Length );
						l_MS.Position = 0;

						BinaryFormatter l_BF = new BinaryFormatter();
						ans = (T)l_BF.Deserialize( l_MS );
						l_BF = null;
					}
					catch ( IOException ) { }
				}
			}
			return ans;
		}
	} // class KcSerializeUtil
} // namespace Obsadex
