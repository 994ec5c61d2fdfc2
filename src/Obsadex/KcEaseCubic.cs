/*
 * Cubic easing: In is k³ and Out is (k−1)³ + 1. The two-half forms run In or Out on doubled input
 * and scale the result into [0, 0.5] or [0.5, 1]. Example: InOut(0.25) = 0.5 · 0.125 = 0.0625.
 */
namespace Obsadex
{
	public static class KcEaseCubic
	{
		public static float stfEaseIn( float i_K ) { return i_K * i_K * i_K; }
		public static float stfEaseOut( float i_K ) { float ls_K = i_K - 1; return ls_K * ls_K * ls_K + 1; }
		public static float stfEaseInOut( float i_K )
		{
			float ans = 0;
			if ( 0.5f > i_K ) { ans = 0.5f * stfEaseIn( i_K * 2f ); }
			else { ans = 0.5f * ( 1f + stfEaseOut( i_K * 2f - 1f ) ); }
			return ans;
		}
		public static float stfEaseOutIn( float i_K )
		{
			float ans = 0;
			if ( 0.5f > i_K ) { ans = 0.5f * stfEaseOut( i_K * 2f ); }
			else { ans = 0.5f * ( 1f + stfEaseIn( i_K * 2f - 1f ) ); }
			return ans;
		}
	} // class KcEaseCubic
} // namespace Obsadex
