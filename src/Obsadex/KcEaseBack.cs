/*
 * Back easing curves dip slightly past their start or end before settling, with an overshoot
 * strength s that defaults to 1.70158. Each fixed function builds a delegate from the matching
 * With factory and calls it at once. The factories capture s, so callers can keep a curve with
 * their own strength.
 */
namespace Obsadex
{
	public static class KcEaseBack
	{
		private const float S = 1.70158f;
		private const float MulS = 1.525f;


		/// <summary>
		/// In(k) = k²((s+1)k − s). With the default s, In(0.5) ≈ −0.088, below 0, before reaching 1
		/// at k = 1.
		/// </summary>
		private static float stfprvIn( float i_K, float i_S ) { return i_K * i_K * ( ( i_S + 1f ) * i_K - i_S ); }
		private static float stfprvOut( float i_K, float i_S ) { float ls_K = i_K - 1; return ls_K * ls_K * ( ( i_S + 1f ) * ls_K + i_S ) + 1f; }


		public static float stfEaseIn( float i_K ) { return stfEaseInWith( S )( i_K ); }
		public static float stfEaseOut( float i_K ) { return stfEaseOutWith( S )( i_K ); }
		public static float stfEaseInOut( float i_K ) { return stfEaseInOutWith( S )( i_K ); }
		public static float stfEaseOutIn( float i_K ) { return stfEaseOutInWith( S )( i_K ); }


		public delegate float dgEase( float i_K );
		public static dgEase stfEaseInWith( float i_S = S )
		{
			return ( float i_K ) =>
			{
				return stfprvIn( i_K, i_S );
			};
		}
		public static dgEase stfEaseOutWith( float i_S = S )
		{
			return ( float i_K ) =>
			{
				return stfprvOut( i_K, i_S );
			};
		}
		public static dgEase stfEaseInOutWith( float i_S = S )
		{
			// The two-half curves scale s by 1.525, so the default becomes about 2.595; this is
			// computed once per factory call.
			float ls_S = i_S * MulS;
			return ( float i_K ) =>
			{
				float ans = 0f;
				if ( 0.5f > i_K ) { ans = 0.5f * stfprvIn( i_K * 2f, ls_S ); }
				else { ans = 0.5f * ( 1 + stfprvOut( i_K * 2f - 1f, ls_S ) ); }
				return ans;
			};
		}
		public static dgEase stfEaseOutInWith( float i_S = S )
		{
			float ls_S = i_S * MulS;
			return ( float i_K ) =>
			{
				float ans = 0f;
				if ( 0.5f > i_K ) { ans = 0.5f * stfprvOut( i_K * 2f, ls_S ); }
				else { ans = 0.5f * ( 1 + stfprvIn( i_K * 2f - 1f, ls_S ) ); }
				return ans;
			};
		}
	} // class KcEaseBack
} // namespace Obsadex
