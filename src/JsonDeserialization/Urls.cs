/*
 * Serializable URL sets whose strings all start empty: TutorialUrls for the calendar, greatman,
 * exchange and guild support pages, and WebUrls for the information, contact, terms of service,
 * privacy policy and FAQ pages.
 */
using System;

namespace JsonDeserialization{
	[Serializable]
	public class TutorialUrls{
		public string calendar = string.Empty;
		public string greatman = string.Empty;
		public string exchange = string.Empty;
		public string guild_support = string.Empty;
	}

	[Serializable]
	public class WebUrls{
		public string information = string.Empty;
		public string contact = string.Empty;
		public string terms_of_service = string.Empty;
		public string privacypolicy = string.Empty;
		public string faq = string.Empty;
	}
}
