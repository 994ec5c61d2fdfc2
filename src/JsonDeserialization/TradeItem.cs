/*
 * Serializable trade record: a trade date string plus the offered and applied Story.
 */
using System;

namespace JsonDeserialization{
	[Serializable]
	public class TradeItem{
		public string trade_date = string.Empty;
		public Story offer_story;
		public Story apply_story;
	}
}
