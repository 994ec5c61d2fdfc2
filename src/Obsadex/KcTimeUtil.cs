using System;

namespace Obsadex
{
	public static class KcTimeUtil
	{
		public static long stfGetNowMS() { return DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond; }
	} // class KcTimeUtil
} // namespace Obsadex
