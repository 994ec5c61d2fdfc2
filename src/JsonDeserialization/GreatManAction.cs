/*
 * Serializable action data: each GreatManAction pairs a greatman_id (-1 until set) with a motion
 * name and a voice file. GreatManActions groups such lists by situation, such as title, tap or
 * loading, and TitleActions holds one list plus is_local, which is true by default.
 */
using System;
using System.Collections.Generic;

namespace JsonDeserialization{
	[Serializable]
	public class GreatManActions{
		public List<GreatManAction> title;
		public List<GreatManAction> enter;
		public List<GreatManAction> tap;
		public List<GreatManAction> decide;
		public List<GreatManAction> profile;
		public List<GreatManAction> loading;
	}

	[Serializable]
	public class GreatManAction{
		public int greatman_id = -1;
		public string motion = string.Empty;
		public string voice_file = string.Empty;
	}

	[Serializable]
	public class TitleActions{
		public List<GreatManAction> actions;
		public bool is_local = true;
	}
}
