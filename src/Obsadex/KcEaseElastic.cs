/*
 * Elastic easing oscillates like a damped spring around the start or end, shaped by amplitude a
 * and period p (defaults 0.1 and 0.4). Every curve goes through one shared wrapper. The wrapper
 * pins k = 0 and k = 1 to exactly 0 and 1, adjusts a and p, derives the phase shift s, then calls
 * the chosen core formula through a dgEaseCore delegate. Each fixed function builds a fresh
 * delegate from its With factory on every call.
 */
using System;
using UnityEngine;

namespace Obsadex
{
	public static class KcEaseElastic
	{
		private const float A = 0.1f;
		private const float P = 0.4f;


		private static float stfprvBaseEase( float i_A, float i_P, float i_K, dgEaseCore i_funcEaseCore )
		{
			float ans = 0;
			if ( 0f == i_K.CompareTo( 0f ) ) { ans = 0; }
			else if ( 0 == i_K.CompareTo( 1.0f ) ) { ans = 1; }
			else
			{
				float lsl_A = i_A;
				float lsl_P = i_P;
				float lsl_S = 0;

				// A zero period falls back to 0.3.
				if ( ( float.NaN == lsl_P ) || ( 0 == lsl_P.CompareTo( 0f ) ) ) { lsl_P = 0.3f; }

				// An amplitude below 1, including the default 0.1, is raised to 1 with s = p/4,
				// which is 0.1 for the default period. Otherwise s = p/(2π)·asin(1/a).
				if ( ( float.NaN == lsl_A ) || ( 0 == lsl_A.CompareTo( 0f ) ) || ( 1f > lsl_A ) ) { lsl_A = 1f; lsl_S = lsl_P / 4f; }
				else { lsl_S = lsl_P / ( 2 * Mathf.PI ) * (float)Math.Asin( 1f / lsl_A ); }

				ans = i_funcEaseCore( lsl_A, lsl_P, i_K, lsl_S );
			}
			return ans;
		}
		private static float stfprvIn( float i_A, float i_P, float i_K, float i_S )
		{
			float ls_K = i_K - 1;
			float lsd_k = (float)Math.Pow( 2.0, 10 * ls_K );
			float lss_K = (float)Math.Sin( ( ls_K - i_S ) * ( 2f * Mathf.PI ) / i_P );
			return -( i_A * lsd_k * lss_K );
		}
		private static float stfprvOut( float i_A, float i_P, float i_K, float i_S )
		{
			// Example with a = 1, p = 0.4, s = 0.1 at k = 0.25: 2^−2.5 ≈ 0.177 and sin(0.75π) ≈
			// 0.707, giving about 1.125, an overshoot above 1.
			float lsd_k = (float)Math.Pow( 2.0, ( -10 * i_K ) );
			float lss_K = (float)Math.Sin( ( i_K - i_S ) * ( 2f * Mathf.PI ) / i_P );
			return i_A * lsd_k * lss_K + 1.0f;
		}
		private static float stfprvInOut( float i_A, float i_P, float i_K, float i_S )
		{
			float ans = 0;
			// Both halves reuse the s computed for the whole curve; only k is doubled.
			if ( 0.5f > i_K ) { ans = 0.5f * stfprvIn( i_A, i_P, i_K * 2f, i_S ); }
			else { ans = 0.5f * ( 1 + stfprvOut( i_A, i_P, i_K * 2f - 1f, i_S ) ); }
			return ans;
		}
		private static float stfprvOutIn( float i_A, float i_P, float i_K, float i_S )
		{
			float ans = 0;
			if ( 0.5f > i_K ) { ans = 0.5f * stfprvOut( i_A, i_P, i_K * 2f, i_S ); }
			else { ans = 0.5f * ( 1 + stfprvIn( i_A, i_P, i_K * 2f - 1f, i_S ) ); }
			return ans;
		}


		public static float stfEaseIn( float i_K ) { return stfEaseInWith( A, P )( i_K ); }
		public static float stfEaseOut( float i_K ) { return stfEaseOutWith( A, P )( i_K ); }
		public static float stfEaseInOut( float i_K ) { return stfEaseInOutWith( A, P )( i_K ); }
		public static float stfEaseOutIn( float i_K ) { return stfEaseOutInWith( A, P )( i_K ); }


		public delegate float dgEase( float i_K );
		public static dgEase stfEaseInWith( float i_A, float i_P )
		{
			return ( float i_K ) =>
			{
				return stfprvBaseEase( i_A, i_P, i_K, stfprvIn );
			};
		}
		public static dgEase stfEaseOutWith( float i_A, float i_P )
		{
			return ( float i_K ) =>
			{
				return stfprvBaseEase( i_A, i_P, i_K, stfprvOut );
			};
		}
		public static dgEase stfEaseInOutWith( float i_A, float i_P )
		{
			return ( float i_K ) =>
			{
				return stfprvBaseEase( i_A, i_P, i_K, stfprvInOut );
			};
		}
		public static dgEase stfEaseOutInWith( float i_A, float i_P )
		{
			return ( float i_K ) =>
			{
				return stfprvBaseEase( i_A, i_P, i_K, stfprvOutIn );
			};
		}

		public delegate float dgEaseCore( float i_A, float i_P, float i_K, float i_S );
	} // class KcEaseElastic
} // namespace Obsadex
