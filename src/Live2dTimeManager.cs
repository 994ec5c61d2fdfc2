using UnityEngine;
public class Live2dTimeManager : MonoBehaviour {
	bool _isPause;
	double _deltaTime;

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
			// Sums milliseconds with their fractions, so 60 fps adds 16.67 ms a frame; only the
			// time pushed is cut to whole milliseconds.
			_deltaTime += Time.deltaTime * 1000;
		}
		live2d.UtSystem.setUserTimeMSec((long)_deltaTime);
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
