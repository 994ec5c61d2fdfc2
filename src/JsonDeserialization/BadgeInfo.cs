/*
 * Serializable holders for badge data: a list of integers for information, an exchange count with
 * the latest notification id (-1 until set), and two number fields.
 */
using System;
using System.Collections.Generic;

namespace JsonDeserialization{
	[Serializable]
	public class BadgeInfo{
		public List<int> information;
		public BadgeInfoExchange exchange;
	}

	[Serializable]
	public class BadgeInfoExchange{
		public int count;
		public int latest_exchange_notification_id = -1;
	}

	[Serializable]
	public class BadgeStatus{
		public int information_num;
		public int exchange_num;
	}
}
