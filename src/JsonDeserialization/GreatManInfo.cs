/*
 * Serializable greatman record where id and sort_order start at -1 and name empty.
 */
using System;

namespace JsonDeserialization{
	[Serializable]
	public class GreatManInfo{
		public int id = -1;
		public int sort_order = -1;
		public string name = string.Empty;
	}
}
