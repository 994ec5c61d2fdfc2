/*
 * Turns a value into bytes with BinaryFormatter and back again. Deserializing attaches a binder
 * built from the requested type, so the stream may name only types reachable from T.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace Obsadex
{
	public static class KcSerializeUtil
	{
		// Binds only the types that make up T (T, its fields' types, element types and type arguments),
		// so the bytes can't make the formatter build any other type.
		private sealed class KcTypeBinder : SerializationBinder
		{
			private readonly HashSet<Type> m_Types = new HashSet<Type>();
			public KcTypeBinder( Type i_Type ) { stfprvAdd( i_Type ); }
			private void stfprvAdd( Type i_Type )
			{
				// HashSet.Add returns false for a type already seen, which ends the recursion.
				// This lets a type with a field of its own type finish.
				if ( ( null == i_Type ) || ( false == m_Types.Add( i_Type ) ) ) { return; }
				stfprvAdd( i_Type.GetElementType() );
				foreach ( Type l_Type in i_Type.GetGenericArguments() ) { stfprvAdd( l_Type ); }
				// Using DeclaredOnly on each level of the base chain picks up private fields of
				// base classes, which GetFields on the derived type alone would not return.
				for ( Type l_Type = i_Type; null != l_Type; l_Type = l_Type.BaseType ) { foreach ( FieldInfo l_Field in l_Type.GetFields( BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly ) ) { stfprvAdd( l_Field.FieldType ); } }
			}
			public override Type BindToType( string i_AssemblyName, string i_TypeName )
			{
				Type l_Type = Type.GetType( i_TypeName + ", " + i_AssemblyName );
				if ( ( null == l_Type ) || ( false == m_Types.Contains( l_Type ) ) ) { throw new SerializationException( "Type not allowed : " + i_TypeName ); }
				return l_Type;
			}
		}

		public static byte[] stfCreateSerializeBytes<T>( T i_Data )
		{
			byte[] ans = null;
			using ( MemoryStream l_MS = new MemoryStream() )
			{
				try
				{
					BinaryFormatter l_BF = new BinaryFormatter();
					l_BF.Serialize( l_MS, i_Data ); long l_Length = l_MS.Length;
					// An empty stream or an IOException leaves the result null.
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
			// Null or empty input returns default(T).
			if ( ( null != i_Bytes ) && ( 0 < i_Bytes.Length ) )
			{
				using ( MemoryStream l_MS = new MemoryStream() )
				{
					try
					{
						l_MS.Write( i_Bytes, 0, i_Bytes.Length );
						l_MS.Position = 0;

						BinaryFormatter l_BF = new BinaryFormatter();
						l_BF.Binder = new KcTypeBinder( typeof(T) );
						// Only IOException is caught here, so a SerializationException for a
						// rejected type, or a failed cast, leaves this method.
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
