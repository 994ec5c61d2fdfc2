/*
 * Exponential easing uses powers of 2 with a factor of 10 in the exponent. The two-half forms
 * combine In and Out on doubled input, with the ends pinned to 0 and 1.
 */
using System;
namespace Obsadex
{
	public static class KcEaseExpo
	{
		public static float stfEaseIn( float i_K )
		{
			float ans = 0;
			// Without the exact-zero case, In(0) would be 2^−10 ≈ 0.00098 instead of 0.
			if ( 0f != i_K ) { ans = (float)Math.Pow( 2f, 10 * ( i_K - 1 ) ); }
			return ans;
		}
		public static float stfEaseOut( float i_K )
		{
			float ans = 1;
			if ( 1 != i_K ) { ans = -(float)Math.Pow( 2, -10 * i_K ) + 1; }
			return ans;
		}
		public static float stfEaseInOut( float i_K )
		{
			float ans = 0;
			if ( 0 == i_K.CompareTo( 0f ) ) { ans = 0f; }
			else if ( 0 == i_K.CompareTo( 1f ) ) { ans = 1f; }
			else if ( 0.5f > i_K ) { ans = 0.5f * stfEaseIn( i_K * 2 ); }
			else { ans = 0.5f * ( 1f + stfEaseOut( i_K * 2 - 1f ) ); }
			return ans;
		}
		public static float stfEaseOutIn( float i_K )
		{
			float ans = 0;
			if ( 0 == i_K.CompareTo( 0f ) ) { ans = 0f; }
			else if ( 0 == i_K.CompareTo( 1f ) ) { ans = 1f; }
			else if ( 0.5f > i_K ) { ans = 0.5f * stfEaseOut( i_K * 2 ); }
			else { ans = 0.5f * ( 1f + stfEaseIn( i_K * 2 - 1f ) ); }
			return ans;
		}
	} // class KcEaseExpo
} // namespace Obsadex
