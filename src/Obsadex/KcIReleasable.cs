/*
 * Declares one contract with a single member, Release(), which takes no arguments and returns
 * nothing.
 */
namespace Obsadex {

	public interface KcIReleasable {
		void Release();
	}
}
