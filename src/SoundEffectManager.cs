/*
 * Plays sound effects through a shared AudioSource that init adds to the GameManager object, using
 * clips given to setAssets and chosen by enum name. play returns silently when no clips are set or
 * the name has no matching clip. init must run before setVolume.
 */
using System.Collections.Generic;
using UnityEngine;

public class SoundEffectManager : MonoBehaviour {
	private static AudioSource _seSource;
	private static List<AudioClip> _clips;
	private bool _isLoadDone;
	private string _error;
	private float _progress;

	public bool isLoadDone {
		get{ return _isLoadDone; }
	}
	public string error {
		get{ return _error; }
	}
	public float progress {
		get { return _progress; }
	}
	public static float volume;
	
	public static void init(){
		if (_seSource == null) {
			_seSource = GameManager.gameManager.gameObject.AddComponent<AudioSource> ();
		}
		volume = GameDefine.DEFAULT_SE_VOLUME;
		_seSource.volume = volume;
	}
	
	public static void setAssets(Object[] objects){
		_clips = new List<AudioClip>();
		foreach(var val in objects) {
			if (val.GetType() == typeof(AudioClip)) {
				_clips.Add ((AudioClip)val);
			}
		}
	}
	
	public static void setVolume(float value){
		volume = value;
		_seSource.volume = volume;
	}
	
	public static void play(GameDefine.SE_FILE_NAME name){
		if (_clips == null) {
			return;
		}
		
		var fileName = name.ToString ();
		var clip = _clips.Find (c => c.name == fileName);
		if (clip == null) {
			return;
		}
		// PlayOneShot lets effects overlap instead of replacing the current clip, unlike
		// BgmManager.play.
		_seSource.PlayOneShot (clip);
	}
}
