/*
 * Holds, as string constants, command names and, after each one, the option key strings grouped
 * under it by the COMMAND_OPT_ naming pattern. Several option strings recur across groups ("name",
 * "time", "wait", "storage"), so the same text names different options depending on the command it
 * is grouped with. Some commands, such as SUBROUTINE_END, CM, L, R, SE_STOP and VOICE_STOP, have
 * no option constants.
 */
namespace Pelnorix {
	/// <summary>
	/// Every member is const, so its value is compiled into each assembly that references it, and a
	/// changed string reaches those assemblies only when they are rebuilt.
	/// </summary>
	public static class Cmd {
		/// <summary>
		/// The value "label" is also the value of CHARA_FACE_OPT_LABEL and
		/// L2D_CHARA_FACE_OPT_LABEL, so the same text is a command name here and an option key
		/// there.
		/// </summary>
		public const string LABEL = "label";
		public const string LABEL_OPT_NAME = "name";

		public const string NAME_AREA = "name_area";
		public const string NAME_AREA_OPT_NAME = "name";

		/// <summary>
		/// The command and its only option share the text "text"; only their role, command name or
		/// key under it, tells them apart.
		/// </summary>
		public const string TEXT = "text";
		public const string TEXT_OPT_TEXT = "text";

		/// <summary>
		/// Has one option, crossfade_time, while the BGM and overlap init groups below each take a
		/// fadein and fadeout pair.
		/// </summary>
		public const string ENGINE_INIT_BG = "engine_init_bg";
		public const string ENGINE_INIT_BG_OPT_CROSSFADE_TIME = "crossfade_time";

		/// <summary>
		/// These fadein_time and fadeout_time strings equal the overlap init ones below, so the
		/// string alone does not show which group a key came from.
		/// </summary>
		public const string ENGINE_INIT_BGM = "engine_init_bgm";
		public const string ENGINE_INIT_BGM_OPT_FADEIN_TIME = "fadein_time";
		public const string ENGINE_INIT_BGM_OPT_FADEOUT_TIME = "fadeout_time";

		public const string ENGINE_INIT_OVERLAP = "engine_init_overlap";
		public const string ENGINE_INIT_OVERLAP_OPT_FADEIN_TIME = "fadein_time";
		public const string ENGINE_INIT_OVERLAP_OPT_FADEOUT_TIME = "fadeout_time";

		/// <summary>
		/// Has storage but no target key, unlike SUBROUTINE further down.
		/// </summary>
		public const string ENGINE_INIT_SUBROUTINE = "engine_init_subroutine";
		public const string ENGINE_INIT_SUBROUTINE_OPT_STORAGE = "storage";
		
		/// <summary>
		/// Uses center_offset_x and center_offset_y, while DEPEND_OFFSET_POS uses plain offset_x
		/// and offset_y; CC_MOVE_X reuses the exact center_offset_x string.
		/// </summary>
		public const string POS_NEW = "pos_new";
		public const string POS_NEW_OPT_NAME = "name";
		public const string POS_NEW_OPT_CENTER_OFFSET_X = "center_offset_x";
		public const string POS_NEW_OPT_CENTER_OFFSET_Y = "center_offset_y";

		/// <summary>
		/// offset_x and offset_y are the same strings as the CHARA_SHOW and L2D_CHARA_SHOW offset
		/// keys.
		/// </summary>
		public const string DEPEND_OFFSET_POS = "depend_offset_pos";
		public const string DEPEND_OFFSET_POS_OPT_NAME = "name";
		public const string DEPEND_OFFSET_POS_OPT_OFFSET_X = "offset_x";
		public const string DEPEND_OFFSET_POS_OPT_OFFSET_Y = "offset_y";

		/// <summary>
		/// Only the fade-in group carries a color key; OVERLAP_FADEOUT has just time and wait.
		/// </summary>
		public const string OVERLAP_FADEIN = "overlap_fadein";
		public const string OVERLAP_FADEIN_OPT_COLOR = "color";
		public const string OVERLAP_FADEIN_OPT_TIME = "time";
		public const string OVERLAP_FADEIN_OPT_WAIT = "wait";

		public const string OVERLAP_FADEOUT = "overlap_fadeout";
		public const string OVERLAP_FADEOUT_OPT_TIME = "time";
		public const string OVERLAP_FADEOUT_OPT_WAIT = "wait";

		/// <summary>
		/// JUMP and SUBROUTINE declare the same two keys, storage and target, with identical
		/// strings.
		/// </summary>
		public const string JUMP = "jump";
		public const string JUMP_OPT_STORAGE = "storage";
		public const string JUMP_OPT_TARGET = "target";

		public const string SUBROUTINE = "subroutine";
		public const string SUBROUTINE_OPT_STORAGE = "storage";
		public const string SUBROUTINE_OPT_TARGET = "target";

		/// <summary>
		/// Declares no option keys, unlike SUBROUTINE with storage and target.
		/// </summary>
		public const string SUBROUTINE_END = "subroutine_end";

		/// <summary>
		/// The command name "wait" is the same text as every *_OPT_WAIT key in this class.
		/// </summary>
		public const string WAIT = "wait";
		public const string WAIT_OPT_TIME = "time";

		public const string CM = "cm";

		public const string L = "l";

		public const string R = "r";

		public const string MSG_WINDOW_HIDE = "msg_window_hide";

		/// <summary>
		/// Takes storage, method, time and wait; method appears in no other group.
		/// </summary>
		public const string BG = "bg";
		public const string BG_OPT_STORAGE = "storage";
		public const string BG_OPT_METHOD = "method";
		public const string BG_OPT_TIME = "time";
		public const string BG_OPT_WAIT = "wait";

		/// <summary>
		/// Has a linkage key that L2D_CHARA_NEW lacks; the other four keys (name, storage, reflect,
		/// jname) match in both.
		/// </summary>
		public const string CHARA_NEW = "chara_new";
		public const string CHARA_NEW_OPT_NAME = "name";
		public const string CHARA_NEW_OPT_STORAGE = "storage";
		public const string CHARA_NEW_OPT_LINKAGE = "linkage";
		public const string CHARA_NEW_OPT_REFLECT = "reflect";
		public const string CHARA_NEW_OPT_JNAME = "jname";

		public const string CHARA_FACE = "chara_face";
		public const string CHARA_FACE_OPT_NAME = "name";
		public const string CHARA_FACE_OPT_FACE = "face";
		public const string CHARA_FACE_OPT_LABEL = "label";

		/// <summary>
		/// Nine keys; L2D_CHARA_SHOW declares these same nine plus motion.
		/// </summary>
		public const string CHARA_SHOW = "chara_show";
		public const string CHARA_SHOW_OPT_NAME = "name";
		public const string CHARA_SHOW_OPT_FACE = "face";
		public const string CHARA_SHOW_OPT_POS = "pos";
		public const string CHARA_SHOW_OPT_TIME = "time";
		public const string CHARA_SHOW_OPT_WAIT = "wait";
		public const string CHARA_SHOW_OPT_REFLECT = "reflect";
		public const string CHARA_SHOW_OPT_ZINDEX = "zindex";
		public const string CHARA_SHOW_OPT_OFFSET_X = "offset_x";
		public const string CHARA_SHOW_OPT_OFFSET_Y = "offset_y";

		/// <summary>
		/// One command covers face, time, wait and reflect; the L2D side splits this into
		/// L2D_CHARA_MOD_FACE and L2D_CHARA_MOD_MOTION, and neither has a time key.
		/// </summary>
		public const string CHARA_MOD = "chara_mod";
		public const string CHARA_MOD_OPT_NAME = "name";
		public const string CHARA_MOD_OPT_FACE = "face";
		public const string CHARA_MOD_OPT_TIME = "time";
		public const string CHARA_MOD_OPT_WAIT = "wait";
		public const string CHARA_MOD_OPT_REFLECT = "reflect";

		/// <summary>
		/// Same name, time and wait keys as L2D_CHARA_HIDE.
		/// </summary>
		public const string CHARA_HIDE = "chara_hide";
		public const string CHARA_HIDE_OPT_NAME = "name";
		public const string CHARA_HIDE_OPT_TIME = "time";
		public const string CHARA_HIDE_OPT_WAIT = "wait";

		public const string L2D_CHARA_NEW = "l2d_chara_new";
		public const string L2D_CHARA_NEW_OPT_NAME = "name";
		public const string L2D_CHARA_NEW_OPT_STORAGE = "storage";
		public const string L2D_CHARA_NEW_OPT_REFLECT = "reflect";
		public const string L2D_CHARA_NEW_OPT_JNAME = "jname";

		public const string L2D_CHARA_FACE = "l2d_chara_face";
		public const string L2D_CHARA_FACE_OPT_NAME = "name";
		public const string L2D_CHARA_FACE_OPT_FACE = "face";
		public const string L2D_CHARA_FACE_OPT_LABEL = "label";

		/// <summary>
		/// Takes motion with group and index, while L2D_CHARA_MOD_MOTION takes motion with wait and
		/// reflect instead.
		/// </summary>
		public const string L2D_CHARA_MOTION = "l2d_chara_motion";
		public const string L2D_CHARA_MOTION_OPT_NAME = "name";
		public const string L2D_CHARA_MOTION_OPT_MOTION = "motion";
		public const string L2D_CHARA_MOTION_OPT_GROUP = "group";
		public const string L2D_CHARA_MOTION_OPT_INDEX = "index";

		public const string L2D_CHARA_SHOW = "l2d_chara_show";
		public const string L2D_CHARA_SHOW_OPT_NAME = "name";
		public const string L2D_CHARA_SHOW_OPT_FACE = "face";
		public const string L2D_CHARA_SHOW_OPT_MOTION = "motion";
		public const string L2D_CHARA_SHOW_OPT_POS = "pos";
		public const string L2D_CHARA_SHOW_OPT_TIME = "time";
		public const string L2D_CHARA_SHOW_OPT_WAIT = "wait";
		public const string L2D_CHARA_SHOW_OPT_REFLECT = "reflect";
		public const string L2D_CHARA_SHOW_OPT_ZINDEX = "zindex";
		public const string L2D_CHARA_SHOW_OPT_OFFSET_X = "offset_x";
		public const string L2D_CHARA_SHOW_OPT_OFFSET_Y = "offset_y";

		public const string L2D_CHARA_MOD_FACE = "l2d_chara_mod_face";
		public const string L2D_CHARA_MOD_FACE_OPT_NAME = "name";
		public const string L2D_CHARA_MOD_FACE_OPT_FACE = "face";

		public const string L2D_CHARA_MOD_MOTION = "l2d_chara_mod_motion";
		public const string L2D_CHARA_MOD_MOTION_OPT_NAME = "name";
		public const string L2D_CHARA_MOD_MOTION_OPT_MOTION = "motion";
		public const string L2D_CHARA_MOD_MOTION_OPT_WAIT = "wait";
		public const string L2D_CHARA_MOD_MOTION_OPT_REFLECT = "reflect";

		public const string L2D_CHARA_HIDE = "l2d_chara_hide";
		public const string L2D_CHARA_HIDE_OPT_NAME = "name";
		public const string L2D_CHARA_HIDE_OPT_TIME = "time";
		public const string L2D_CHARA_HIDE_OPT_WAIT = "wait";

		/// <summary>
		/// CC_Z, CC_MOVE_POS and CC_MOVE_X each take a name key, but CC_BRIGHT has only value.
		/// </summary>
		public const string CC_Z = "cc_z";
		public const string CC_Z_OPT_NAME = "name";
		public const string CC_Z_OPT_ZINDEX = "zindex";

		/// <summary>
		/// The two move groups differ in one key, pos here versus center_offset_x in CC_MOVE_X;
		/// both carry ease, which no other group declares.
		/// </summary>
		public const string CC_MOVE_POS = "cc_move_pos";
		public const string CC_MOVE_POS_OPT_NAME = "name";
		public const string CC_MOVE_POS_OPT_POS = "pos";
		public const string CC_MOVE_POS_OPT_TIME = "time";
		public const string CC_MOVE_POS_OPT_WAIT = "wait";
		public const string CC_MOVE_POS_OPT_EASE = "ease";

		public const string CC_MOVE_X = "cc_move_x";
		public const string CC_MOVE_X_OPT_NAME = "name";
		public const string CC_MOVE_X_OPT_CENTER_OFFSET_X = "center_offset_x";
		public const string CC_MOVE_X_OPT_TIME = "time";
		public const string CC_MOVE_X_OPT_WAIT = "wait";
		public const string CC_MOVE_X_OPT_EASE = "ease";

		public const string CC_BRIGHT = "cc_bright";
		public const string CC_BRIGHT_OPT_VALUE = "value";

		/// <summary>
		/// Has a wait key but no time key.
		/// </summary>
		public const string MC_PLAY = "mc_play";
		public const string MC_PLAY_OPT_STORAGE = "storage";
		public const string MC_PLAY_OPT_LINKAGE = "linkage";
		public const string MC_PLAY_OPT_POS = "pos";
		public const string MC_PLAY_OPT_WAIT = "wait";

		/// <summary>
		/// The only group with count, hmax and vmax keys.
		/// </summary>
		public const string QUAKE = "quake";
		public const string QUAKE_OPT_COUNT = "count";
		public const string QUAKE_OPT_WAIT = "wait";
		public const string QUAKE_OPT_TIME = "time";
		public const string QUAKE_OPT_HMAX = "hmax";
		public const string QUAKE_OPT_VMAX = "vmax";

		/// <summary>
		/// Among the play groups only BGM_PLAY has wait and time, only SE_PLAY and VOICE_PLAY have
		/// clear, and VOICE_PLAY has no loop key.
		/// </summary>
		public const string BGM_PLAY = "bgm_play";
		public const string BGM_PLAY_OPT_STORAGE = "storage";
		public const string BGM_PLAY_OPT_LOOP = "loop";
		public const string BGM_PLAY_OPT_VOLUME = "volume";
		public const string BGM_PLAY_OPT_WAIT = "wait";
		public const string BGM_PLAY_OPT_TIME = "time";

		/// <summary>
		/// Takes wait and time, whereas SE_STOP and VOICE_STOP declare no keys.
		/// </summary>
		public const string BGM_STOP = "bgm_stop";
		public const string BGM_STOP_OPT_WAIT = "wait";
		public const string BGM_STOP_OPT_TIME = "time";

		public const string SE_PLAY = "se_play";
		public const string SE_PLAY_OPT_STORAGE = "storage";
		public const string SE_PLAY_OPT_LOOP = "loop";
		public const string SE_PLAY_OPT_CLEAR = "clear";
		public const string SE_PLAY_OPT_VOLUME = "volume";

		public const string SE_STOP = "se_stop";

		public const string VOICE_PLAY = "voice_play";
		public const string VOICE_PLAY_OPT_STORAGE = "storage";
		public const string VOICE_PLAY_OPT_CLEAR = "clear";
		public const string VOICE_PLAY_OPT_VOLUME = "volume";

		public const string VOICE_STOP = "voice_stop";

		/// <summary>
		/// Its single key, enabled, appears in no other group.
		/// </summary>
		public const string CANVAS_SHOW = "canvas_show";
		public const string CANVAS_SHOW_OPT_ENABLED = "enabled";

	}
}
