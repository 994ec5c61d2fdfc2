/*
 * Serializable classes for JSON server responses, wrapping a core info block, a success payload
 * and an error block. Field names must match the JSON keys exactly, which is why they stay in
 * snake_case. Result collects fields for many different requests in one class, so a single
 * response fills only some of them and the rest keep their defaults. Several types, such as Story,
 * Count and Bonus, are shared across the different screens' payloads.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


namespace JsonDeserialization
{
    ///サーバーからの返り値を格納するクラス
	[Serializable]
	public class Results
	{
		public Core core;					//サーバーの諸情報
		public Result success;				//各リクエストの成功時に入るデータ
		public Error errors;				//各リクエストの失敗時に入るデータ

	}

    ///各リクエストの成功時に入るデータ
	[Serializable]
	public class Result
	{
		public string result;						//TOP画面取得:status

		/// <summary>
		/// The same code, api_code and name keys also appear inside User; here they sit directly in
		/// the success block.
		/// </summary>
		public string code = string.Empty;							//ゲーム作成:userのコード
		public string api_code = string.Empty;						//ゲーム作成:userのapiコード
		public string name = string.Empty;							//ゲーム作成:プレイヤー名、プレイヤー名作成時に入る
        /// <summary>
        /// Starts at -1, so it differs from both 0 and 1 until a response sets it.
        /// </summary>
        public int is_exists = -1;                                  //ゲーム作成:プレイヤー名の重複チェック用
		public string announce_url = string.Empty;					//プレゼント:プレゼント用URL
		public string tutorial_url = string.Empty;					//プレゼント:チュートリアルURL
        /// <summary>
        /// This has no initializer and defaults to 0, unlike User.favorite_greatman_id, which
        /// starts at -1.
        /// </summary>
        public int favorite_greatman_id;                            //設定変更とTOP画面取得：現在の選択している偉人
        /// <summary>
        /// The time arrives as a string, so any numeric comparison needs parsing by the caller.
        /// </summary>
        public string latest_master_unixtime = string.Empty;        //偉人情報の更新日時

        public User user;					//ゲーム作成:userの情報
        public List<GreatManInfo> greatmen;					//プレゼント:全偉人の情報が入る
        /// <summary>
        /// Count is a generic max/current pair, reused for the warehouse, offer counts, slots and
        /// the unnamed count below.
        /// </summary>
        public Count warehouse_count;		//プレゼント:倉庫の数の上限数、現在使用している数
        public List<WareHouseItem> user_warehouse_items;	//プレゼント:倉庫の中身、プレゼント交換履歴:倉庫の中身
        public List<StampBonus> stamp_bonus;				//プレゼント:スタンプボーナス情報が入る
        public List<Lotterie> story_lotteries;				//プレゼント:抽選券情報が入る、プレゼント交換履歴:抽選券情報
        public List<CalendarEvent> events;					//プレゼント:カレンダーのラベル情報が入る

        /// <summary>
        /// This uses the same Lotterie shape as story_lotteries under a different key.
        /// </summary>
        public List<Lotterie> user_story_lotteries;			//思い出確認から出品:抽選券情報
        //ストーリー取得用の情報
        public List<Story> stories;							//出品、出品一覧取得:思い出の一覧情報が入る
        public List<UserStory> user_stories;				//交換依頼確認から申請、交換依頼履歴:user経由の思い出情報
        public UserStoryInfo user_story_info;				//思い出確認から交換依頼画面:user経由で思い出情報が付属している展示情報＋ページ情報

        public List<Member> members;						//フレンド一覧用のユーザー一覧情報
        /// <summary>
        /// Only the field name has to match the JSON key; the type name does not.
        /// </summary>
        public GuileSupportItem guild_support_item; 		//ギルドの応援アイテムの情報
        public List<Exhibition> my_exhibitions;				//出品一覧取得:ユーザーが出品している展示情報
        /// <summary>
        /// These three lists share the UserExhibitions shape, a user name with that user's
        /// exhibitions.
        /// </summary>
        public List<UserExhibitions> dummy_users;			//みんなの展示情報
        public List<UserExhibitions> gps_users;				//近くのプレイヤー:2週間以内にGPS情報で遊んだ人
        public List<UserExhibitions> pc_users;              //PCユーザーの展示情報

        public int is_exchanged;							//交換依頼成功か
        public Count my_offer_count;						//交換依頼履歴の交換依頼数
        public List<UserOffer> user_offers;					//交換依頼履歴のもらった交換依頼
        public List<Offer> offers;							//交換依頼確認:自分に対する交換依頼
        public List<ExhibitionHistory> histories;			//プレゼント交換履歴:展示履歴
        public TotalCount total_count;						//プレゼント交換履歴:展示履歴のページ情報
        /// <summary>
        /// This carries a max/current pair with no comment on which request fills it.
        /// </summary>
        public Count count;

        public Times times;					//交換依頼時間情報
        public PageLinks links;				//ページ情報
        public PageStatus page_status;		//ページ情報
        public int max_apply_num;			//交換依頼の制限数最大
        public int current_apply_num;		//交換依頼の現在の制限数

        public Setting setting;				//しおり設定
        public List<string> messages;		//プレゼント取得:メッセージ情報
        public List<Banner> banners;			//全てのリストのバナー
        public BadgeInfo badge_info;			//画面に出るバッジ情報
        /// <summary>
        /// Bonus entries also appear inside StampBonus, ExtraBonus, ContinuousSigninBonus and
        /// CollectionBonus.
        /// </summary>
        public List<Bonus> bonus;			//プレゼント取得:キャンペーンのボーナス情報
        public List<CollectionBonus> collecting_bonus;		//プレゼント取得:コレクションボーナス情報
        public List<ContinuousSigninBonus> continuous_signin_bonus;	//プレゼント取得:連続サインインボーナス情報
        public List<ExtraBonus> extra_bonus;	//プレゼント取得:期間限定ボーナスの情報
    }

    //ユーザーの名前に紐付けられた展示情報
    [Serializable]
    public class UserExhibitions
    {
        public List<Exhibition> exhibitions;				//展示情報
        public string user_name = string.Empty;						//ユーザー名
    }

    /// サーバーの諸情報
    [Serializable]
	public class Core{
        /// <summary>
        /// Starts at -1, so it differs from both documented values until the server sets it.
        /// </summary>
        public int status = -1;									//ステータス 0 なし 1 更新が必要
		public string app_version = string.Empty;  									//アプリの現在適用されているアプリケーションバージョン
		public int resource_json_version;							//リソース情報のバージョン
		public string resource_root_url = string.Empty;								//[現時点では無視]アセットバンドルのルートフォルダ
        public TutorialUrls tutorial_urls;						//チュートリアルのURL。端末に合わせて変えるので、サーバーから情報を受け取る。
		public WebUrls web_urls;								//各ゲーム内で出てくるURL
		/// <summary>
		/// Held as a string; converting it to a date is left to the caller.
		/// </summary>
		public string server_datetime = string.Empty;								//サーバーの時間
		public string background_resource = string.Empty;							//各画面共通コード
		public string pc_public_search_key = string.Empty;							//プレゼント、非公開検索キー
	}

    /// ゲーム作成時 結果格納クラス
    [Serializable]
	public class User
    {
		public string code = string.Empty;												//ユニークコード
		public string api_code = string.Empty;											//ユニークコード
		public string name = string.Empty;												//ユーザー名
        /// <summary>
        /// Starts at -1, distinct from any id sent by the server that is zero or above.
        /// </summary>
        public int favorite_greatman_id = -1;								//本人が使用している偉人情報
    }

    /// プレゼント抽選画面に表示する抽選券情報
    [Serializable]
	public class Lotterie{
		public Story story;									//抽選券情報
		public int id = -1;										//ID
		public string date = string.Empty;									//日付
	}

    //トータルな情報（交換履歴画面）
    [Serializable]
    public class TotalCount
    {
        public int total;					//トータル
        public int current;					//現在の数
    }

    /// プレゼント画面に表示する情報
    [Serializable]
    public class Count
    {
        public int max;						//最大数
        public int current;					//現在の数
    }

    /// プレゼント画面に表示する情報
    [Serializable]
    public class Times
    {
        public int remain;					//残り時間
        public int max;						//最大時間
    }

    /// バックエンドの一覧確認画面に表示する情報
    [Serializable]
	public class PageLinks{
		public string prev = string.Empty;					//Get先URL
		public string next = string.Empty;					//Get先URL
	}

    /// バックエンドの一覧確認画面に表示する情報
    [Serializable]
	public class PageStatus{
		/// <summary>
		/// Both start at 1, so an unfilled PageStatus reads as page 1 of 1.
		/// </summary>
		public int current =1;											//現在のページ
		public int last = 1;												//最大ページ数
	}

    /// バックエンドの倉庫画面に表示する情報
    [Serializable]
	public class WareHouseItem{
		public int id = -1;										//所持アイテムID
		public int quantity;									//所持数
		public string gotten_date = string.Empty;							//獲得時間
		/// <summary>
		/// Each warehouse item carries its own max/current Count.
		/// </summary>
		public Count count;										//スロットの数
        public PcItem pc_item;									//PC情報,プレゼント交換は現時点では無視
    }

    /// 展示情報
    [Serializable]
	public class Exhibition{
		public int id = -1;										//展示の識別ID
		public int slot;										//スロットの順番
		/// <summary>
		/// This is an int flag rather than a bool.
		/// </summary>
		public int is_offer;									//展示が交換依頼を受けているかどうか
        public Count offer_count;						//交換依頼が何件入っているかのカウント数
        public Story story;						//思い出情報
        public string end_date = string.Empty;					//展示終了日時
	}

    /// 思い出一個分の情報
    [Serializable]
	public class Offer{
		public int id = -1;										//交換依頼されているやつのID
		public string user_name = string.Empty;								//交換したい相手のユーザー名
		public Story story;									//交換依頼されている思い出情報
	}

    /// 交換依頼履歴
    [Serializable]
	public class UserOffer{
        /// <summary>
        /// Each history entry pairs the other side's exhibition with this user's own offer.
        /// </summary>
        public OfferOther other;
		public OfferMe me;
	}

    /// もらった交換依頼履歴
    [Serializable]
	public class OfferOther{
        public int exhibition_id = -1;						//展示Id
        public string end_date = string.Empty;					//期限
        public string user_name = string.Empty;					//あげた人の名前
        public Story story;					//交換依頼している品
	}

    /// あげた交換依頼履歴
    [Serializable]
	public class OfferMe{
		public int offer_id = -1;							//交換依頼Id
		public Story story;						//交換依頼している品
	}

    /// 交換履歴
    [Serializable]
    public class ExhibitionHistory
    {
        public int id = -1;									//交換履歴Id
        public string exchanged_date = string.Empty;						//交換した日付
        /// <summary>
        /// Both sides of an exchange use the same ExhibitionHistoryStory shape, with is_me marking
        /// the current user's side.
        /// </summary>
        public ExhibitionHistoryStory exhibition;			//出していた品物の情報
        public ExhibitionHistoryStory offer;				//申請して交換したもの
    }

    /// ExhibitionHistoryStory
    [Serializable]
    public class ExhibitionHistoryStory
    {
        public int favorite_greatman_id = -1;				//出していた人の偉人Id
        public string user_name = string.Empty;						//出していた人の名前
        public int is_me;										//自分なら１
        public Story story;									//思い出情報

    }

    /// <summary>
    /// Marked Serializable like the other classes so that it can be filled as a nested field of
    /// WareHouseItem.
    /// </summary>
    [Serializable]
	public class PcItem{
		public int id = -1;										//ID
		public string name = string.Empty;										//PC Item名
		public int type;										//type
		public int quantity;									//交換依頼で使うのでとりあえずパス
	}
    
    /// スタンプボーナス
    [Serializable]
	public class StampBonus
	{
		public int stamp_quantity;							//スタンプの数
		public string gotten_date = string.Empty;				//獲得日時
		public List<Bonus> bonus;						//報酬情報
	}

    /// 期間限定などのボーナス
    [Serializable]
    public class ExtraBonus
    {
        public int condition_id = -1;						//条件ID
        public string bonus_name = string.Empty;					//ボーナス名
        public string gotten_date = string.Empty;				//獲得日時
        public List<Bonus> bonus;						//報酬情報
    }

    //連続サインインボーナス
    [Serializable]
    public class ContinuousSigninBonus
    {
        public int condition_id = -1;						//条件ID
        public int signin_count;			//累計日数
        public string gotten_date = string.Empty;				//獲得日時
        public List<Bonus> bonus;						//報酬情報
    }

    /// コレクションボーナス
    [Serializable]
    public class CollectionBonus
    {
        public int condition_id = -1;							//条件ID
        public Condition condition;								//達成条件

        /// <summary>
        /// The nested condition class also needs to be Serializable to be filled from the JSON
        /// object.
        /// </summary>
        [Serializable]
        public class Condition
        {
            public int greatman_id = -1;								//偉人id
            public int count;								//偉人idの枚数
        }

        public List<Bonus> bonus;
    }

    //特典情報
    [Serializable]
    public class Bonus
    {
        /// <summary>
        /// Every id field starts at -1 on its own, so an id the response does not supply stays at
        /// -1.
        /// </summary>
        public int id = -1;
        public int stamp_bonus_id = -1;						//スタンプボーナスid
        public int collecting_bonus_id = -1;					//コレクションボーナスid
        public int bonus_id = -1;								//キャンペーンボーナスid
        public string name = string.Empty;										//ボーナスの名前
        public Item item;										//特典の情報
    }

    /// 特典情報
    [Serializable]
	public class Item{
		public int id = -1;										//ID
		public string name = string.Empty;										//特典名
		public int item_type;									//アイテムの種類
		public int quantity;									//数量
		public int pc_item_type;								//PCのアイテムで返すか
	}

    /// 思い出情報
    [Serializable]
	public class Story{
		public int id = -1;										//ID
		public int greatman_id = -1;									//偉人Id
		public string name = string.Empty;										//思い出の名前
		public int sort_order = -1;								//偉人の並び順のカウント数
		public string summary = string.Empty;									//思い出の概要文
		public int rarity = -1;									//思い出のレア度
		/// <summary>
		/// This defaults to 0, while is_obtained below starts at -1.
		/// </summary>
		public int is_crossover;								//コレクションに登録されているかどうか
		public int is_obtained = -1;							//思い出が取得可能かどうか
        public int user_quantity;							//思い出が所持している自分の数
		public string thumbnail_code = string.Empty;						//サムネイル取得
	}

    /// 思い出情報
    [Serializable]
	public class UserStory{
		public Story story;										//思い出情報
		public int can_exchange;							//交換依頼が出せるかどうか
	}

    /// 思い出情報
    [Serializable]
    public class UserStoryInfo
    {
        public List<UserStory> user_stories;                      //ユーザー経由の思い出情報
        public int count;									//思い出の数
        public PageLinks links;								//ページ情報
        public PageStatus page_status;						//ページ情報
    }

    //カレンダーのイベント情報
    [Serializable]
    public class CalendarEvent
    {
        //    "id"　int型　カレンダーイベントを識別するID
        public int id = -1;
        //    "date" 文字列型　日付 Y-m-d
        public string date = string.Empty;
        //    "label_code" 文字列型　カレンダーのラベルコード
        public string label_code = string.Empty;
    }

    /// エラー情報
    [Serializable]
	public class Error{
		/// <summary>
		/// Error carries a store URL and a list of message strings, next to the success payload in
		/// Results.
		/// </summary>
		public string store_url = string.Empty;									//バージョンが古い場合に返す
		/// <summary>
		/// This has no initializer, unlike the string fields in this file.
		/// </summary>
		public List<string> messages;
	}
}
