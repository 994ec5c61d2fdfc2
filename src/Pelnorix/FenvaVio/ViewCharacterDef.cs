/*
 * Static lookup data for the character views: motion priorities, object name suffixes, motion
 * group and hit area names, and the lip-sync tables. ViewCharacterLive2D looks up the first
 * character of the spoken text in MOUTH_TYPE_MAP to pick a mouth type. It turns that type into an
 * open value through the MOUTH_SIZE constants. It checks MOUTH_NO_CHANGE_FALG_MAP for characters
 * that hold the current shape. Both dictionaries are built once by the static initializer and
 * shared by every view.
 */
using System.Collections.Generic;


namespace Pelnorix.FenvaVio
{
    /// <summary>
    /// The readonly fields fix only the dictionary references, not their contents, so an entry
    /// added or removed at run time changes lip-sync for every character view at once.
    /// </summary>
    public static class ViewCharacterDef
    {
        //-------------------
        // モーション関連
        //-------------------
        public enum MOTION_PRIORITY
        {
            /// <summary>
            /// Members run 0 to 3 in declaration order. ViewCharacterLive2D.ChangeMotion casts the
            /// chosen member to int for the model's changeMotion call, so reordering or inserting
            /// members changes the numbers the model receives.
            /// </summary>
            MP_NONE     = 0,
            MP_IDLE     ,
            MP_NORMAL   ,
            /// <summary>
            /// Show passes this member when it starts a character's motion.
            /// </summary>
            MP_FORCE    ,
        }

        /// <summary>
        /// Same text that FenvaVioViewLive2DSprite.Initialize appends as a literal to the model's
        /// object name when it names the render-texture camera, so the two must be changed
        /// together.
        /// </summary>
        public const string LIVE2D_TARGET_CAMERA_SUFFIX  = "-DynaRTex";
        /// <summary>
        /// Matches the literal appended to the model's object name for the mesh sprite in
        /// FenvaVioViewLive2DSprite.Initialize.
        /// </summary>
        public const string LIVE2D_MESH_SPRITE_SUFFIX    = "-MeshSprite";

        public const string MOTION_GROUP_IDLE       = "idle";
        public const string MOTION_GROUP_TAP_BODY   = "tap_body";
        public const string MOTION_GROUP_FLICK_HEAD = "flick_head";
        public const string MOTION_GROUP_PINCH_IN   = "pinch_in";
        public const string MOTION_GROUP_PINCH_OUT  = "pinch_out";
        public const string MOTION_GROUP_SHAKE      = "shake";

        public const string HIT_AREA_HEAD = "head";
        public const string HIT_AREA_BODY = "body";

        //-------------------
        // 口パク定義
        //-------------------
        public const string MOUTH_TYPE_M1   = "m1";
        /// <summary>
        /// The three type strings are the keys of mst_dicMouthOpenValueMap in ViewCharacterLive2D,
        /// so a new type needs an entry there as well or ChangeMouthAnimation never applies it.
        /// </summary>
        public const string MOUTH_TYPE_M2   = "m2";
        public const string MOUTH_TYPE_M3   = "m3";

        /// <summary>
        /// Open values per mouth type, applied to the model through mst_dicMouthOpenValueMap and
        /// also used as frame scales in the automatic lip-sync table: M1 closes the mouth at 0.0,
        /// M2 opens it to 1.0 and M3 to 1.5.
        /// </summary>
        public const float MOUTH_SIZE_M1    = 0.0f;
        public const float MOUTH_SIZE_M2    = 1.0f;
        public const float MOUTH_SIZE_M3    = 1.5f;

        /// <summary>
        /// Maps one character to a mouth type; keys are single characters because
        /// ChangeMouthAnimation looks up only Substring(0, 1) of the text. Each kana row follows
        /// one pattern: the a- and o-column take M3, the i-column and ん take M1, the u- and
        /// e-column take M2, small kana likewise, and っ/ッ give M2. Punctuation and both spaces give
        /// M1. Example: "お" yields M3 (1.5), softened to M2 if the previous type was M1. The
        /// initializer calls Add, so a duplicated key throws on first use of the type.
        /// </summary>
        public static readonly Dictionary<string, string> MOUTH_TYPE_MAP = new Dictionary<string, string>()
        {
            //-----------------
            // m1: 閉じている口
            //-----------------
            // あ行
            { "あ",	MOUTH_TYPE_M3 },
            { "い",	MOUTH_TYPE_M1 },
            { "う",	MOUTH_TYPE_M2 },
            { "え",	MOUTH_TYPE_M2 },
            { "お",	MOUTH_TYPE_M3 },
            // カ行
            { "か",	MOUTH_TYPE_M3 },
            { "き",	MOUTH_TYPE_M1 },
            { "く",	MOUTH_TYPE_M2 },
            { "け",	MOUTH_TYPE_M2 },
            { "こ",	MOUTH_TYPE_M3 },
            // サ行
            { "さ",	MOUTH_TYPE_M3 },
            { "し",	MOUTH_TYPE_M1 },
            { "す",	MOUTH_TYPE_M2 },
            { "せ",	MOUTH_TYPE_M2 },
            { "そ",	MOUTH_TYPE_M3 },
            // タ行
            { "た",	MOUTH_TYPE_M3 },
            { "ち",	MOUTH_TYPE_M1 },
            { "つ",	MOUTH_TYPE_M2 },
            { "て",	MOUTH_TYPE_M2 },
            { "と",	MOUTH_TYPE_M3 },
            // ナ行
            { "な",	MOUTH_TYPE_M3 },
            { "に",	MOUTH_TYPE_M1 },
            { "ぬ",	MOUTH_TYPE_M2 },
            { "ね",	MOUTH_TYPE_M2 },
            { "の",	MOUTH_TYPE_M3 },
            // ハ行
            { "は",	MOUTH_TYPE_M3 },
            { "ひ",	MOUTH_TYPE_M1 },
            { "ふ",	MOUTH_TYPE_M2 },
            { "へ",	MOUTH_TYPE_M2 },
            { "ほ",	MOUTH_TYPE_M3 },
            // マ行
            { "ま",	MOUTH_TYPE_M3 },
            { "み",	MOUTH_TYPE_M1 },
            { "む",	MOUTH_TYPE_M2 },
            { "め",	MOUTH_TYPE_M2 },
            { "も",	MOUTH_TYPE_M3 },
            // ヤ行
            { "や",	MOUTH_TYPE_M3 },
            { "ゆ",	MOUTH_TYPE_M2 },
            { "よ",	MOUTH_TYPE_M3 },
            // ラ行
            { "ら",	MOUTH_TYPE_M3 },
            { "り",	MOUTH_TYPE_M1 },
            { "る",	MOUTH_TYPE_M2 },
            { "れ",	MOUTH_TYPE_M2 },
            { "ろ",	MOUTH_TYPE_M3 },
            // ワ行
            { "わ",	MOUTH_TYPE_M3 },
            { "ゐ",	MOUTH_TYPE_M1 },
            { "ゑ",	MOUTH_TYPE_M2 },
            { "を",	MOUTH_TYPE_M3 },
            // ン
            { "ん",	MOUTH_TYPE_M1 },
            
            //------------------
            // 連続音（濁音など）
            //------------------
            // ガ〜ド行
            { "が",	MOUTH_TYPE_M3 },
            { "ぎ",	MOUTH_TYPE_M1 },
            { "ぐ",	MOUTH_TYPE_M2 },
            { "げ",	MOUTH_TYPE_M2 },
            { "ご",	MOUTH_TYPE_M3 },
            { "ざ",	MOUTH_TYPE_M3 },
            { "じ",	MOUTH_TYPE_M1 },
            { "ず",	MOUTH_TYPE_M2 },
            { "ぜ",	MOUTH_TYPE_M2 },
            { "ぞ",	MOUTH_TYPE_M3 },
            { "だ",	MOUTH_TYPE_M3 },
            { "ぢ",	MOUTH_TYPE_M1 },
            { "づ",	MOUTH_TYPE_M2 },
            { "で",	MOUTH_TYPE_M2 },
            { "ど",	MOUTH_TYPE_M3 },
            // バ行
            { "ば",	MOUTH_TYPE_M3 },
            { "び",	MOUTH_TYPE_M1 },
            { "ぶ",	MOUTH_TYPE_M2 },
            { "べ",	MOUTH_TYPE_M2 },
            { "ぼ",	MOUTH_TYPE_M3 },
            // パ行
            { "ぱ",	MOUTH_TYPE_M3 },
            { "ぴ",	MOUTH_TYPE_M1 },
            { "ぷ",	MOUTH_TYPE_M2 },
            { "ぺ",	MOUTH_TYPE_M2 },
            { "ぽ",	MOUTH_TYPE_M3 },
            // 特殊母音
            { "ぁ",	MOUTH_TYPE_M3 },
            { "ぃ",	MOUTH_TYPE_M1 },
            { "ぅ",	MOUTH_TYPE_M2 },
            { "ぇ",	MOUTH_TYPE_M2 },
            { "ぉ",	MOUTH_TYPE_M3 },
            // 拗音
            { "ゃ",	MOUTH_TYPE_M3 },
            { "ゅ",	MOUTH_TYPE_M2 },
            { "ょ",	MOUTH_TYPE_M3 },
            { "ゎ",	MOUTH_TYPE_M3 },
            // 促音
            { "っ",	MOUTH_TYPE_M2 },
            
            //-------------------
            // カタカナ（全角）
            //-------------------
            // ア行
            { "ア",	MOUTH_TYPE_M3 },
            { "イ",	MOUTH_TYPE_M1 },
            { "ウ",	MOUTH_TYPE_M2 },
            { "エ",	MOUTH_TYPE_M2 },
            { "オ",	MOUTH_TYPE_M3 },
            // カ行
            { "カ",	MOUTH_TYPE_M3 },
            { "キ",	MOUTH_TYPE_M1 },
            { "ク",	MOUTH_TYPE_M2 },
            { "ケ",	MOUTH_TYPE_M2 },
            { "コ",	MOUTH_TYPE_M3 },
            // サ行
            { "サ",	MOUTH_TYPE_M3 },
            { "シ",	MOUTH_TYPE_M1 },
            { "ス",	MOUTH_TYPE_M2 },
            { "セ",	MOUTH_TYPE_M2 },
            { "ソ",	MOUTH_TYPE_M3 },
            // タ行
            { "タ",	MOUTH_TYPE_M3 },
            { "チ",	MOUTH_TYPE_M1 },
            { "ツ",	MOUTH_TYPE_M2 },
            { "テ",	MOUTH_TYPE_M2 },
            { "ト",	MOUTH_TYPE_M3 },
            // ナ行
            { "ナ",	MOUTH_TYPE_M3 },
            { "ニ",	MOUTH_TYPE_M1 },
            { "ヌ",	MOUTH_TYPE_M2 },
            { "ネ",	MOUTH_TYPE_M2 },
            { "ノ",	MOUTH_TYPE_M3 },
            // ハ行
            { "ハ",	MOUTH_TYPE_M3 },
            { "ヒ",	MOUTH_TYPE_M1 },
            { "フ",	MOUTH_TYPE_M2 },
            { "ヘ",	MOUTH_TYPE_M2 },
            { "ホ",	MOUTH_TYPE_M3 },
            // マ行
            { "マ",	MOUTH_TYPE_M3 },
            { "ミ",	MOUTH_TYPE_M1 },
            { "ム",	MOUTH_TYPE_M2 },
            { "メ",	MOUTH_TYPE_M2 },
            { "モ",	MOUTH_TYPE_M3 },
            // ヤ行
            { "ヤ",	MOUTH_TYPE_M3 },
            { "ユ",	MOUTH_TYPE_M2 },
            { "ヨ",	MOUTH_TYPE_M3 },
            // ラ行
            { "ラ",	MOUTH_TYPE_M3 },
            { "リ",	MOUTH_TYPE_M1 },
            { "ル",	MOUTH_TYPE_M2 },
            { "レ",	MOUTH_TYPE_M2 },
            { "ロ",	MOUTH_TYPE_M3 },
            // ワ行
            { "ワ",	MOUTH_TYPE_M3 },
            { "ヰ",	MOUTH_TYPE_M1 },
            { "ヱ",	MOUTH_TYPE_M2 },
            { "ヲ",	MOUTH_TYPE_M3 },
            // ン
            { "ン",	MOUTH_TYPE_M1 },
            
            // 濁音
            { "ガ",	MOUTH_TYPE_M3 },
            { "ギ",	MOUTH_TYPE_M1 },
            { "グ",	MOUTH_TYPE_M2 },
            { "ゲ",	MOUTH_TYPE_M2 },
            { "ゴ",	MOUTH_TYPE_M3 },
            { "ザ",	MOUTH_TYPE_M3 },
            { "ジ",	MOUTH_TYPE_M1 },
            { "ズ",	MOUTH_TYPE_M2 },
            { "ゼ",	MOUTH_TYPE_M2 },
            { "ゾ",	MOUTH_TYPE_M3 },
            { "ダ",	MOUTH_TYPE_M3 },
            { "ヂ",	MOUTH_TYPE_M1 },
            { "ヅ",	MOUTH_TYPE_M2 },
            { "デ",	MOUTH_TYPE_M2 },
            { "ド",	MOUTH_TYPE_M3 },
            { "バ",	MOUTH_TYPE_M3 },
            { "ビ",	MOUTH_TYPE_M1 },
            { "ブ",	MOUTH_TYPE_M2 },
            { "ベ",	MOUTH_TYPE_M2 },
            { "ボ",	MOUTH_TYPE_M3 },
            // 半濁音
            { "パ",	MOUTH_TYPE_M3 },
            { "ピ",	MOUTH_TYPE_M1 },
            { "プ",	MOUTH_TYPE_M2 },
            { "ペ",	MOUTH_TYPE_M2 },
            { "ポ",	MOUTH_TYPE_M3 },
            // 特殊母音
            { "ァ",	MOUTH_TYPE_M3 },
            { "ィ",	MOUTH_TYPE_M1 },
            { "ゥ",	MOUTH_TYPE_M2 },
            { "ェ",	MOUTH_TYPE_M2 },
            { "ォ",	MOUTH_TYPE_M3 },
            // 拗音
            { "ャ",	MOUTH_TYPE_M3 },
            { "ュ",	MOUTH_TYPE_M2 },
            { "ョ",	MOUTH_TYPE_M3 },
            { "ヮ",	MOUTH_TYPE_M3 },
            // 促音
            { "ッ",	MOUTH_TYPE_M2 },
            
            // 小物記号
            { "！", MOUTH_TYPE_M1 },
            { "？", MOUTH_TYPE_M1 },
            { "!",  MOUTH_TYPE_M1 },
            { "?",  MOUTH_TYPE_M1 },
            
            { "・", MOUTH_TYPE_M1 },
            { "…",  MOUTH_TYPE_M1 },
            { "─",  MOUTH_TYPE_M1 },
            { "\u3000", MOUTH_TYPE_M1 },
            { " ",  MOUTH_TYPE_M1 },
        };

        /// <summary>
        /// Characters that keep the mouth as it is. When the text starts with one of them and the
        /// automatic animation is not playing, ChangeMouthAnimation treats the call as speech but
        /// with a NaN open value. The wait counter still counts down, but the model's open value is
        /// left unchanged. Key membership alone decides that branch. The set covers the long-vowel
        /// mark plus full- and half-width hyphens and tildes.
        /// </summary>
        public static readonly Dictionary<string, bool> MOUTH_NO_CHANGE_FALG_MAP = new Dictionary<string, bool>()
        {
            { "ー",  true },
            { "－", true },
            { "～", true },
            { "-",  true },
            { "~",  true },
        };
    }
}
