/*
 * Bounce easing is built from four parabola arcs. Out is the base curve, In mirrors it as 1 −
 * Out(1 − k), and InOut and OutIn run the two halves on doubled input.
 */
namespace Obsadex
{
	public static class KcEaseBounce
	{
		public static float stfEaseIn( float i_K ) { return 1f - stfEaseOut( 1f - i_K ); }
		public static float stfEaseOut( float i_K )
		{
			float ls_K = 0; float ans = 0;
			// Each arc uses 121/16 and meets 1 at the breakpoints 4/11, 8/11 and 10/11. Between
			// them the arcs dip to 3/4, 15/16 and 63/64.
			if ( 4f / 11f > i_K ) { ans = 121f / 16f * i_K * i_K; }
			else if ( 8f / 11f > i_K ) { ls_K = i_K - 6f / 11f; ans = 121f / 16f * ls_K * ls_K + 3f / 4f; }
			else if ( 10f / 11f > i_K ) { ls_K = i_K - 9f / 11f; ans = 121f / 16f * ls_K * ls_K + 15f / 16f; }
			else { ls_K = i_K - 21f / 22f; ans = 121f / 16f * ls_K * ls_K + 63f / 64f; }
			return ans;
		}
		public static float stfEaseInOut( float i_K )
		{
			float ans = 0;
			if ( 0.5f > i_K ) { ans = 0.5f * stfEaseIn( i_K * 2f ); }
			else { ans = 0.5f * stfEaseOut( i_K * 2f - 1f ) + 0.5f; }
			return ans;
		}
		public static float stfEaseOutIn( float i_K )
		{
			float ans = 0;
			if (0.5f > i_K) { ans = 0.5f * stfEaseOut( i_K * 2f ); }
			else { ans = 0.5f * stfEaseIn( i_K * 2f - 1f ) + 0.5f; }
			return ans;
		}
	} // class KcEaseBounce
} // namespace Obsadex
