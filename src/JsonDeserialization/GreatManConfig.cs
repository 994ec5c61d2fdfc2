/*
 * Serializable list of per-greatman settings, each a vertical position value and a greatman_id
 * starting at -1.
 */
using System;
using System.Collections.Generic;

namespace JsonDeserialization{
	[Serializable]
	public class GreatManConfig{
		public List<Config> config;

		[Serializable]
		public class Config{
			public float position_y;
			public int greatman_id = -1;
		}
	}
}
