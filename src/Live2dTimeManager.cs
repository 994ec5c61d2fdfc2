using UnityEngine;
public class Live2dTimeManager : MonoBehaviour {
	bool _isPause;
	long _deltaTime;

	public bool isPause{
		get{
			return _isPause;	
		}
	}

	/// <summary>
	/// Each call adds a new GameObject, so repeated calls leave several managers driving the same
	/// clock.
	/// </summary>
	public static Live2dTimeManager create(){
		var live2dTimeManager = new GameObject("Live2dTimeManager").AddComponent<Live2dTimeManager>();
		return live2dTimeManager;
	}

	/// <summary>
	/// Pausing only stops the accumulation; the frozen time is still pushed every frame, so models
	/// hold their pose.
	/// </summary>
	void Update () {
		if(!_isPause){
			// Converts seconds to whole milliseconds; at 60 fps each frame adds 16 ms, not 16.67,
			// so the truncation adds up.
			_deltaTime += (long)(Time.deltaTime * 1000);
		}
		live2d.UtSystem.setUserTimeMSec(_deltaTime);
	}

	public void pause(){
		_isPause = true;
	}
	public void resume(){
		_isPause = false;
	}

	/// <summary>
	/// Destroying the host object keeps the GameObject from create() from lingering.
	/// </summary>
	private void OnDestroy () {
		Destroy(this.gameObject);
	}
}
