/*
 * Releases the referenced object and nulls the caller's reference, so a repeat call does nothing.
 */
namespace Obsadex
{
	public static class KcObjectUtil
	{
		public static void stfSafeRelease<T>( ref T io_Obj ) where T : class, KcIReleasable
		{
			KcIReleasable l_Obj = io_Obj; if ( null != l_Obj ) { l_Obj.Release(); io_Obj = null; }
		}
	} // class KcObjectUtil
} // namespace Obsadex
