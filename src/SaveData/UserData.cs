/*
 * Serializable classes for persisted data: UserData holds identity strings, bonus history, filters
 * and badge state; Filter holds per-id lists of excluded great man ids; Settings holds three
 * volume levels. Their field names are the JSON keys, so renaming a field stops existing files
 * from filling it.
 */
using System.Collections.Generic;

namespace SaveData
{

	[System.Serializable]
	public class UserData {
		public string code = string.Empty;
		public string api_code = string.Empty;
		public string name = string.Empty;
		public JsonDeserialization.StampBonus last_obtained_bonus;
		public string last_obrained_stamp_date = string.Empty;
		public List<int> obtained_continuous_signin_bonus_ids;
		public List<int> obtained_extra_bonus_ids;
		public List<Filter> filters = new List<Filter> ();
		public int trade_list_search_type;
		public string donotShowAnounceChekedDate = string.Empty;
		public int last_exchange_notification_id = -1;
		public JsonDeserialization.BadgeStatus badge_statsu;
		public List<int> information;
	}
	
	[System.Serializable]
	public class Filter {
		public int id;
		public List<int> ignore_greatman_ids;
	}
	
	[System.Serializable]
	public class Settings {
		public float bgm_volume = 0.27f;
		public float se_volume = 0.35f;
		public float voice_volume = 0.55f;
	}
}
