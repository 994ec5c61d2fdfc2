/*
 * Serializable member record with user id, name, icon URL, greatman_id and supported date, plus
 * GuileSupportItem linking an id to a PcItem.
 */
using System;

namespace JsonDeserialization{
	[Serializable]
	public class Member{	
		public int pc_user_id;
		public string name;
		public string iconurl;
		public int greatman_id = -1;
		public string supported_date = string.Empty;
	}

    [Serializable] public class GuileSupportItem{ 	
		public int id = -1;
		public PcItem item;
	}
}
