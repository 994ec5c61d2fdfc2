/*
 * Serializable banner entry: a sort order, a link URL and an image URL, with both strings starting
 * empty.
 */
using System;

namespace JsonDeserialization{
	[Serializable]
	public class Banner{
		public int sort_order;
		public string url = string.Empty;
		public string img_url = string.Empty;
	}
}
