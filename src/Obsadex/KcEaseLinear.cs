namespace Obsadex
{
	/// <summary>
	/// Identity easing, so output always equals input.
	/// </summary>
	public static class KcEaseLinear
	{
		public static float stfEaseNone( float i_K ) { return i_K; }
	} // class KcEaseLinear
} // namespace Obsadex
