/*
 * Plays background music through one shared AudioSource that init adds to the GameManager object.
 * setAssets supplies the clips, and play picks one of them by its enum name. All state is static,
 * so init must run before setVolume or stopBgm, and setAssets before play can find anything.
 */
using System.Collections.Generic;
using UnityEngine;

public class BgmManager : MonoBehaviour {
	private static AudioSource _bgmSource;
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
		if (_bgmSource == null) {
			_bgmSource = GameManager.gameManager.gameObject.AddComponent<AudioSource> ();
		}
		volume = GameDefine.DEFAULT_BGM_VOLUME;
		_bgmSource.volume = volume;
	}
	
	public static void setVolume(float value){
		volume = value;
		_bgmSource.volume = volume;
	}

	public static void setAssets(Object[] objects){
		_clips = new List<AudioClip>();
		foreach(var val in objects) {
			// The exact type comparison keeps only objects whose runtime type is AudioClip itself,
			// not subclasses of it.
			if (val.GetType() == typeof(AudioClip)) {
				_clips.Add ((AudioClip)val);
			}
		}
	}
	
	public static void play(GameDefine.BGM_FILE_NAME name, bool loop){
		if(_bgmSource == null){
			Debug.LogWarning ("AudioSourceが存在しません");
			return;
		}
		
		if (_clips == null) {
			return;
		}
		// The enum member name is the clip name, so BGM_FILE_NAME.main looks up a clip named
		// "main".
		var fileName = name.ToString ();
		var clip = _clips.Find (c => c.name == fileName);
		if (clip == null) {
			Debug.LogWarning ("音声ファイル " + fileName + "がありません");
			return;
		}
		if(_bgmSource.isPlaying){
			_bgmSource.Stop ();
		}
		Debug.Log ("BGM再生開始: " + clip.name);
		_bgmSource.clip = clip;
		_bgmSource.loop = loop;
		_bgmSource.Play ();
	}
	
	public static void stopBgm(){
		_bgmSource.Stop ();
	}
}
