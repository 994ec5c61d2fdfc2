/*
 * Keeps a static list of calendar event label sprites and looks them up by name. setAssets
 * replaces the list with the Sprite objects found among the loaded assets. getSprite returns null
 * when nothing has been set, the list is empty or no name matches.
 */
using System.Collections.Generic;
using UnityEngine;

public class CalendarEventLabelManager : MonoBehaviour {

	private static List<Sprite> _sprites;

	public static string filePath = string.Empty;

	/// <summary>
	/// CalendarEventLabelManager実体を生成
	/// </summary>
	public static CalendarEventLabelManager create(){
		CalendarEventLabelManager calendarEventLabelMgr = new GameObject(string.Empty).AddComponent<CalendarEventLabelManager> ();
		return calendarEventLabelMgr;
	}

	/// <summary>
	/// アセットを整理して _sprites にセット
	/// </summary>
	public static void setAssets(Object[] objects){
		_sprites = new List<Sprite> ();
		foreach (Object obj in objects) {
			// An exact type match, so any other asset type in the bundle is skipped.
			if (obj.GetType () == typeof(Sprite)) {
				Debug.Log ("カレンダーイベントラベル : " + obj.name);
				_sprites.Add ((Sprite)obj);
			}
		}
	}

	/// <summary>
	/// label_code から対する Sprite を返す
	/// </summary>
	/// <param name="label_code">Label code.</param>
	public static Sprite getSprite(string label_code){
		if (_sprites == null) {
			Debug.Log ("カレンダーイベントラベルアセットがありません");
			return null;
		}
		if (_sprites.Count < 1) {
			Debug.Log ("カレンダーイベントラベルがひとつもありません");
			return null;
		}

		// When names repeat, the first sprite in load order wins.
		Sprite sprite = _sprites.Find ((s) => s.name == label_code);
		if (sprite == null) {
			Debug.Log ("カレンダーイベントラベル : " + label_code + " がありません");
			return null;
		}
		return sprite;
	}
}
