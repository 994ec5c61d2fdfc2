/*
 * Serializable master data bundle holding the greatmen list and the stories list.
 */
using System;
using System.Collections.Generic;

namespace JsonDeserialization{
	[Serializable]
	public class Master{
		public List<GreatManInfo> greatmen;
		public List<Story> stories;
	}
}
