/*
 * Holds key strings and type tags for a command package: a cmd_list whose entries hold cmd and
 * opt, a preload_list whose entries hold type, file_name and register_name, and a label_map.
 * Indentation shows which key sits under which list.
 */
namespace Pelnorix {
	public static class CmdPack {
		public const string KEY_CMD_LIST = "cmd_list";
			public const string CMD_LIST_KEY_CMD = "cmd";
			public const string CMD_LIST_KEY_OPT = "opt";
				/// <summary>
				/// Appended to the option key "time", the two suffixes give "time_is_default" and
				/// "time_type_of".
				/// </summary>
				public const string CMD_LIST_KEY_OPT_IS_DEFAULT_SUFFIX = "_is_default";
				public const string CMD_LIST_KEY_OPT_TYPE_SUFFIX = "_type_of";
		public const string KEY_PRELOAD_LIST = "preload_list";
			public const string PRELOAD_LIST_KEY_TYPE = "type";
				public const string PRELOAD_LIST_TYPE_VAL_SCENARIO = "scenario";
				public const string PRELOAD_LIST_TYPE_VAL_IMG_BG = "img_bg";
				public const string PRELOAD_LIST_TYPE_VAL_MC_SWF = "mc_swf";
				public const string PRELOAD_LIST_TYPE_VAL_CHAR_SWF = "char_swf";
				public const string PRELOAD_LIST_TYPE_VAL_CHAR_LIVE2D = "char_live2d";
				public const string PRELOAD_LIST_TYPE_VAL_BGM = "bgm";
				public const string PRELOAD_LIST_TYPE_VAL_SE = "se";
				public const string PRELOAD_LIST_TYPE_VAL_VOICE = "voice";
			public const string PRELOAD_LIST_KEY_FILE_NAME = "file_name";
			public const string PRELOAD_LIST_KEY_REGISTER_NAME = "register_name";
		public const string KEY_LABEL_MAP = "label_map";
		
		/// <summary>
		/// The members are unnumbered, so they take uint values STRING 0, NUMBER 1 and BOOLEAN 2.
		/// </summary>
		public enum FMT_CMD_OPT_TYPE : uint {
			STRING, NUMBER, BOOLEAN
		}

		/// <summary>
		/// The end mark "?" is also the first character of the begin mark, so a search for the end
		/// has to start after the two-character begin mark.
		/// </summary>
		public const string REPLACE_MARK_BEGIN = "?@";
		public const string REPLACE_MARK_END = "?";
	}
}
