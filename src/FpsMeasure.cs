using UnityEngine;
using UnityEngine.UI;

// 画面上部にFPS表示
public class FpsMeasure : MonoBehaviour {

	int _frameCount;
	float _nextTime;

	Text _label;

	// Use this for initialization
	void Start () {
		_label = transform.GetComponent<Text>();
		_nextTime = Time.time + 1;
	}
	
	// Update is called once per frame
	void Update () {
		_frameCount++;

		if(Time.time >= _nextTime){
			// Shows frames counted in about the last second against the target rate;
			// targetFrameRate is -1 when not set.
			_label.text = "FPS : " + _frameCount + "/" + Application.targetFrameRate;
			_frameCount = 0;
			// Adding one second instead of resetting from Time.time keeps the windows aligned even
			// if a frame overshoots.
			_nextTime += 1;
		}
	}
}
