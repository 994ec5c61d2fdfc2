/*
 * Serializable resource entry: version, cached flag, file name and an md5 string.
 */
using System;

namespace JsonDeserialization{
	[Serializable]
	public class ResourceFileInfo{
		public int version;
		public bool isCached;
		public string file = string.Empty;
		public string md5 = string.Empty;
	}
}
