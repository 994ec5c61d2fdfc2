/*
 * Holds the game's shared settings as constants: the app version sent with API requests, launch
 * and limit dates, target frame rate, default volumes, API endpoint paths, save-file names, layout
 * sizes, numeric status and error codes, enums and a colour palette. Nearly every member is a
 * compile-time const, so its value is baked into the code that reads it and changes take effect
 * only after a rebuild. The few static members work differently: the bundle host method, the scale
 * property, the nested host class and the colours are evaluated at run time from Unity's
 * Application and Screen or from constructors. Several endpoint paths contain placeholder segments
 * such as id, e_id and o_id.
 */
using UnityEngine;

/**
 * ゲーム全般の定数などの設定ファイル
*/
public static class GameDefine
{
    /** 開発中にエディタ上で実行した場合に使う：ローカル上の実行ファイルを読み込む場合 true */
    public const bool isLocalTest = false;

    /** APPバージョン　このバージョンでAPIがリクエスト送信される */
    public const string APP_VERSION = "1.0.2";

    /// <summary>
    /// A DateTime cannot be const, so each bound is kept as a separate year and month integer pair:
    /// launch is 2016 with month 11, and the limit is 2050 with month 1.
    /// </summary>
    public const int LAUNCH_YEAR = 2016;
    public const int LAUNCH_MONTH = 11;
    public const int LIMIT_YEAR = 2050;
    public const int LIMIT_MONTH = 1;

    /** 目標FPS */
    public const int TARGET_FRAMELATE = 30;

    /** デフォルト音量 */
    public const float DEFAULT_BGM_VOLUME = 0.27F;


    /** デフォルト音量 */
    public const float DEFAULT_SE_VOLUME = 0.35F;

    /** デフォルト音量 */
    public const float DEFAULT_VOICE_VOLUME = 0.55F;
    
    /** ドメイン */
    public const string API_HOST = @"https://m.gamehost.example/sp/v1/";

    /** MIXIアプリ用コンシューマキー */
    public const string LANVETRO_CONSUMER_KEY = @"YOUR_LANVETRO_CONSUMER_KEY";

    /** MIXIアプリ用コンシューマシークレットキー */
    public const string LANVETRO_CONSUMER_SECRET = @"YOUR_LANVETRO_CONSUMER_SECRET";

    /** 開発中に実行する場合true->連続でログインを実行することが出来る。 */
    public const bool isTestLogin = false;

    /** 文字列ファイルパス */
	public const string STRING_FILE_PATH = @"string/string_production.bin";
    
    /** APIバージョン確認 */
	public const string API_APP_VERSION_CHECK = @"versions/valid";
    
    /** 新規登録 */
	public const string API_REGISTER_USER = @"user";

    /** ログイン判定 */
	public const string API_LOGIN = @"user/exists";

    /** お気に入り登録 */
    public const string API_CHANGE_FAVORITE = @"user/change_favorite_greatman";

    /** マスタデータ取得 */
	public const string API_GET_MASTER = @"master";

    /** ログイン成功を送信する */
	public const string API_SIGN_IN = @"session/sign_in";

    /** スタンプカード取得 */
	public const string API_STAMPS = @"stamps";

	/** 倉庫取得 */
	public const string API_WAREHOUSE_ITEMS = @"warehouseitems";

    /** スタンプカードボーナスを受け取る */
	public const string API_STAMP_BONUS = @"stampbonus";

    /** 人物が読んだことのある物語 */
	public const string API_GREATMAN_STORIES = @"/greatmen/id/stories";

    /** ギルドメンバー取得 */
	public const string API_GUILD_MEMBERS = @"/guildsupport/members";

    /** ギルド応援先決定 */
	public const string API_GUILD_SUPPORT = @"guildsupport/support";

    /** 交換会開催資格取得 */
	public const string API_EXCHANGE_PERMISSION = @"exchange/permission/valid";

    /** 交換会一覧取得 */
	public const string API_EXCHANGE_EXHIBITIONS = @"exchange/exhibitions";

    /** 自分が開催している交換会一覧取得 */
	public const string API_EXCHANGE_MY_EXHIBITIONS = @"exchange/myexhibitions";

    /** 物語取得 */
	public const string API_STORIES = @"stories";

    /** 参加できるか判定 */
	public const string API_EXCHANGE_VALID = @"exchange/exhibitions/e_id/valid";

    /** 交換会のオファー一覧 */
	public const string API_EXCHANGE_MY_EXHIBITIONS_OFFERS = @"exchange/myexhibitions/e_id/offers";

    /** 交換会のオファー取得 */
	public const string API_EXCHANGE_MY_EXHIBITIONS_OFFER = @"exchange/myexhibitions/e_id/offers/o_id";

    /** 交換会オファー送信 */
	public const string API_EXCHANGE_OFFER = @"exchange/exhibitions/e_id/offer";

    /** 交換会開催 */
	public const string API_EXCHANGE_MY_EXHIBITIONS_SET = @"exchange/myexhibitions/set";

    /** 交換会キャンセル */
	public const string API_EXCHANGE_MY_EXHIBITIONS_CANCEL = @"exchange/myexhibitions/id/cancel";

    /** オファー一覧取得 */
	public const string API_EXCHANGE_OFFERS = @"exchange/offers";

    /** オファーキャンセル */
	public const string API_EXCHANGE_OFFERS_CANCEL = @"exchange/offers/id/cancel";

    /** 交換会履歴 */
	public const string API_EXCHANGE_HISTORY = @"exchange/histories";

    /** チュートリアル済み */
	public const string API_CHECK_READ_TUTORIAL = @"user/add_tutorial";

    /** プッシュ通知の設定変更 */
	public const string API_PUSH_NOTIFICATION_SETTING = @"user/change_setting";

    /** バナー一覧 */
    public const string API_GET_BANNER = @"master/banners";

    /** バッジ取得 */
    public const string API_GET_BADGE = @"badges";

    /** デバイストークンを渡す */
    public const string API_PUSH_TOKEN = @"user/update_device_token";

	/** Twitter送信時のスクリーンショットのファイル名 */
    public const string TWITTER_SCREENSHOT_FILENAME = "twitterScreenShot.png";
    /// <summary>
    /// Stored without a leading # character, so any code that builds a hashtag from it has to add
    /// the symbol itself.
    /// </summary>
    public const string TWITTER_HASH = "tetsujin";

	/** AssetBundleリソース置き場 */
	public const string ASSETBUNDLE_RESOURCES_PATH = "Assets/ResourcesForBundle/";
	/// <summary>
	/// Both asset bundle paths are relative to the Unity project folder and end in a slash, so a
	/// file name can be appended directly.
	/// </summary>
	public const string ASSETBUNDLE_OUT_PATH = "Assets/AssetBundles/";
    
	/** セーブデータを入れている場所 */
	public const string SAVE_DATA_DIRECTORY_NAME = @"save_data";

	/** ユーザデータセーブファイル名 */
    public const string USER_DATA_NAME = @"user_data";

    /** ゲストユーザーデータセーブファイル名 */
    public const string GUEST_USER_DATA_NAME = @"guest_user_data";

    /** 設定セーブファイル名 */
    public const string SETTINGS_DATA_NAMA = @"settings";

    /** リソースセーブファイル名 */
    public const string RESOURCES_DATA_NAME = @"resources";
    
    /** タイトルのボイス */
	public const string TITLE_VOICES_NAME = @"title_voices";

	/** バナーのアセットバンドル表示で必要な情報 */
	public static string getDefaultBundleHost()
	{
		// The platform is read on every call, and each branch returns a URL ending in a slash so a
		// bundle file name can be appended. iOS, Android and every other platform, including the
		// editor, each get their own form.
		if (Application.platform == RuntimePlatform.IPhonePlayer) {
            return "file://" + Application.dataPath + "/Raw/DefaultBundles/";
        } else if (Application.platform == RuntimePlatform.Android) {
            return "jar:file://" + Application.dataPath + "!/assets/DefaultBundles/";
        } else {
            // This is the fallback for every platform other than iOS and Android, such as the
            // editor, and it points at the StreamingAssets folder under the data path.
            return "file://" + Application.dataPath + "/StreamingAssets/DefaultBundles/";
		}
    }
    /// <summary>
    /// These fields hold the same three strings as getDefaultBundleHost. They are computed once,
    /// when the class is first used, and they do not choose a platform, so the caller must pick the
    /// matching field.
    /// </summary>
    public static class DEFAULT_BUNDLE_HOST{
        public static string iOS = "file://" + Application.dataPath + "/Raw/DefaultBundles/";
        public static string Android = "jar:file://" + Application.dataPath + "!/assets/DefaultBundles/";
        public static string Editor = "file://" + Application.dataPath + "/StreamingAssets/DefaultBundles/";
    }
   
    /** 端末解像度 */
	public const int PREFERENCE_RESOLUTION_HEIGHT = 1136;
	/// <summary>
	/// The scaleFactor property divides Screen.height by the 1136 reference height, and the float
	/// cast avoids integer division. For example, a 2272-pixel-tall screen gives 2.0, a 1136-pixel
	/// one gives 1.0, and a 960-pixel one gives about 0.845 instead of 0.
	/// </summary>
	public const int PREFERENCE_RESOLUTION_WIDTH  = 640;
   
    /** プロフィール写真サイズ */
    public const float PROFILE_IMG_SIZE_WIDTH     = 588F;
    public const float PROFILE_IMG_SIZE_HEIGHT    = 718F;

	/** モーダルの大きさ関連 */
	public const float MODAL_WIDTH                  = 618F; // 896 * 0.69F
	public const float MAX_MODAL_CONTENT_HEIGHT     = 800.0F;

	/** ScrollView用のコンテンツの大きさ */
	public const float SCROLLVIEW_CONTENT_WIDTH     = 570F;

	/** タイムアウト延長ミリ秒 */
	public const float TIMEOUT_TIME                 = 30000F;

    /** スケールをここで定義 */
    public static float scaleFactor { get { return Screen.height / (float)PREFERENCE_RESOLUTION_HEIGHT; } }
    
    /** バナーサイズ */
    public const int BANNER_SIZE_WIDTH              = 640;
    /// <summary>
    /// The banner width equals the 640 reference width, so at scale 1.0 a banner spans the full
    /// reference width at 130 units tall.
    /// </summary>
    public const int BANNER_SIZE_HEIGHT             = 130;
   
    /** エラーコード */
    public const int API_STATUS_CODE_SUCCESS                                    = 200001; // 正常終了
    /// <summary>
    /// Server codes are six digits. The first three match an HTTP status class (200, 400, 401, 403,
    /// 404, 503), and the last three tell cases within that class apart.
    /// </summary>
    public const int API_STATUS_CODE_MASTER_OLD                                 = 200003; // マスタ更新
    public const int API_STATUS_CODE_ERROR_VALIDATION                           = 400001; // バリデーションエラー
    public const int API_STATUS_CODE_ERROR_APP_VERSION                          = 400002; // APPバージョンエラー
    public const int API_STATUS_CODE_ERROR_OS_TYPE                              = 400003; // OSエラー
	public const int API_STATUS_CODE_ERROR_LOGIN                                = 401001; // ログイン中エラー
	public const int API_STATUS_CODE_ERROR_EXCHANGE                             = 403001; // 交換会開催資格なし
	public const int API_STATUS_CODE_ERROR_NOT_EXIST                            = 404001; // 認証エラー
	public const int API_STATUS_CODE_MAINTENANCE_MOBILE                         = 503001; // SPメンテナンス
	public const int API_STATUS_CODE_MAINTENANCE_PC                             = 503002; // PCメンテナンス
	/// <summary>
	/// Codes from 900000 upward lie outside the server's HTTP-style ranges, so they can be used for
	/// conditions found on the client without clashing with server codes.
	/// </summary>
	public const int ERROR_INTERNET_NOT_REACHABLE                               = 900000; // インターネットに繋がらない
	public const int ERROR_CODE_NO_MASTER                                       = 900001; // マスタが存在しない
	public const int ERROR_CODE_NO_RESOURCES_JSON                               = 900002; // リソースJsonが存在しない
    
	public const int ERROR_CODE_SAVE_DATA                                       = 901001; // セーブデータの保存に失敗
    
    /// <summary>
    /// The 9040xx block has one code per kind of asset bundle, numbered in sequence up to 904013.
    /// The last code, 904099, is set apart at the end of the block.
    /// </summary>
    public const int ERROR_CODE_NO_ASSET_BUNDLE                                 = 904000; // Web上のUnityデータが存在しない
	public const int ERROR_CODE_NO_ASSET_BUNDLE_STRINGTABLE                     = 904001; // Web上のStringTableが存在しない
	public const int ERROR_CODE_NO_ASSET_BUNDLE_GREATMAN_LIVE2D                 = 904002; // Web上のGreatman Live2dが存在しない
	public const int ERROR_CODE_NO_ASSET_BUNDLE_GREATMAN_ICON                   = 904003; // Web上のGreatman Iconが存在しない
	public const int ERROR_CODE_NO_ASSET_BUNDLE_GREATMAN_PROFILE                = 904004; // Web上のGreatman Profileが存在しない
	public const int ERROR_CODE_NO_ASSET_BUNDLE_GREATMAN_STAMP                  = 904005; // Web上のGreatman Stampが存在しない
	public const int ERROR_CODE_NO_ASSET_BUNDLE_GREATMAN_VOICE                  = 904006; // Web上のGreatman Voiceが存在しない
	public const int ERROR_CODE_NO_ASSET_BUNDLE_GREATMAN_STORY_THUMBNAIL        = 904007; // Web上のGreatman Storyサムネ画像が存在しない
	public const int ERROR_CODE_NO_ASSET_BUNDLE_GREATMAN_CONFIG                 = 904008; // Web上のGreatman Config（口の位置を示すパラメーターなど）が存在しない
	public const int ERROR_CODE_NO_ASSET_BUNDLE_PC_ITEM                         = 904009; // Web上のPCItemが存在しない
	public const int ERROR_CODE_NO_ASSET_BUNDLE_UI                              = 904010; // Web上のUIが存在しない
	public const int ERROR_CODE_NO_ASSET_BUNDLE_SE                              = 904011; // Web上のSEが存在しない
	public const int ERROR_CODE_NO_ASSET_BUNDLE_BGM                             = 904012; // Web上のBGMが存在しない
	public const int ERROR_CODE_NO_ASSET_BUNDLE_CALENDAR_EVENT_LABEL            = 904013; // Web上のCalendar Event Labelが存在しない
	public const int ERROR_CODE_NO_ASSET_BUNDLE_ALBERT                          = 904099; // Web上のAlbertが存在しない
	public const int ERROR_CODE_LOGIN                                           = 905001; // ログイン失敗
	/// <summary>
	/// 999999 is the highest six-digit value and serves as the catch-all for anything not covered
	/// by a more specific code.
	/// </summary>
	public const int ERROR_CODE_OTHERS                                          = 999999; // その他
    
	public const string ERROR_MESSAGE_UNEXPECTED                                = "予期しないエラーが発生しました。";
	public const string ERROR_MESSAGE_SAVE_DATA                                 = "データの取得もしくは保存に失敗しました。";

    /** memo
     *  PPU = Pixel Per Unit 単位あたりのピクセル数。Unity上では1mを１unit、2D画像は基本100と設定されている
     *  例：1920 * 1080の解像度で、PPUが1の場合、テクスチャサイズは 1920 * 1080 となる
     *  　 同様に1136 * 640の解像度で、PPUが1の場合、テクスチャサイズは 1136 * 640 となる
     *  よって、読み込んだAE固有のデータについて、[フッテージデータ.プロジェクト解像度] = [1920, 1080] の場合 １Unit = 1920PixelなのでPPUで1/1920する必要がある
     *  つまり、 PPU * [プロジェクト解像度] = 1 にする必要がある
     */
    public const float AE_PIXELS_PER_UNIT           = 1F;
	public const string AE_FONT_NAME				= @"font/FOT-SkipStd-B";
    /// <summary>
    /// At 40 ms per step, playback runs at 25 steps per second.
    /// </summary>
    public const int AE_TEST_SPEED_MS               = 40; // 開発用に送り速度を早められる
    public const int AE_MOUTH_UPDATE_SPAN_FRAME     = 40; // 送りフレーム数
    
    /** BGMのファイル名 */
	public enum BGM_FILE_NAME
	{
		/// <summary>
		/// Enum members without an explicit value take the previous value plus one, so here title
		/// is 0 and main is 1. Inserting a member in the middle would shift the value of every
		/// member after it.
		/// </summary>
		title = 0,
		main,
	}

    /** ログインの種類 */
	public enum LOGIN_TYPE
	{
		/// <summary>
		/// NONE is 0, which is also default(LOGIN_TYPE), so a field of this type that has never
		/// been set reads as NONE. PC is 1, NON_PC is 2 and GUEST is 3.
		/// </summary>
		NONE = 0,
		LANVETRO_PC,
		LANVETRO_NON_PC,
		GUEST,
	}

    /** メンテナンスのモード */
	public enum MAINTENANCE
	{
		/// <summary>
		/// NO is 0 and so is the default value. PC is 1 and APP is 2.
		/// </summary>
		NO = 0,
		PC,
		APP,
	}

    /** SEのファイル名 */
	public enum SE_FILE_NAME
	{
		/// <summary>
		/// The values are push 0, open 1, close 2 and stamp 3, in the order declared.
		/// </summary>
		push = 0,
		open,
		close,
		stamp
	}

	/** レアリティの定義 */
	public enum STORY_RARITY
	{
		/// <summary>
		/// The values run from N at 0 through R, SR and UR to EVR at 4, in the order declared.
		/// </summary>
		N = 0,
		R,
		SR,
		UR,
		EVR,
	}

	/** チュートリアルのカテゴリー */
	public enum TUTORIAL_CATEGORY
	{
		/// <summary>
		/// Every value is explicit and starts at 1, so reordering the members changes nothing.
		/// However, default(TUTORIAL_CATEGORY) is 0, which matches no named member.
		/// </summary>
		CALENDAR = 1,
		GREATMAN = 2,
		TRADE = 3,
		GUILD = 4,
	}
    
    /// <summary>
    /// Inside GameDefine this nested class hides UnityEngine.Color, which is why its members have
    /// to spell out the full UnityEngine.Color name.
    /// </summary>
    public static class Color
    {
		/// <summary>
		/// Converts 0–255 channel integers to the 0–1 floats that Unity colours use, and the
		/// three-argument constructor leaves alpha at 1. For example, 58 becomes 58/255, about
		/// 0.227. The 255.0F divisor forces float division.
		/// </summary>
		private static UnityEngine.Color rgb(int red, int green, int blue) { return new UnityEngine.Color(red / 255.0F, green / 255.0F, blue / 255.0F); }
		
		/** 全体的に使う色 */
        public static UnityEngine.Color Main = rgb( 58, 17, 0);
		/// <summary>
		/// A struct value cannot be const, so these colours are static fields built when the class
		/// is first used rather than compile-time constants.
		/// </summary>
		public static UnityEngine.Color Sub  = rgb(168, 77, 194);
        
        /** デフォルトの色 */
        public static UnityEngine.Color CALENDAR_BASE_DEFAULT   = rgb(255, 251, 222);
        /// <summary>
        /// The calendar colours come in three states: default, today and past. The past colour is a
        /// darker, greyer version of the default.
        /// </summary>
        public static UnityEngine.Color CALENDAR_BASE_TODAY     = rgb(255, 150, 80);
        public static UnityEngine.Color CALENDAR_BASE_PAST      = rgb(127, 125, 111);
        public static UnityEngine.Color CALENDAR_SAT            = rgb(0, 74, 125);   // Blue
        public static UnityEngine.Color CALENDAR_SUN            = rgb(168, 0, 0);    // Red
    }
}
