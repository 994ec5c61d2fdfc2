/*
 * Stores one flag, isShow, as JSON in isshowannounce.json directly under persistentDataPath,
 * outside the save_data folder that SaveDataManager uses. Load returns null when the file is
 * missing, unreadable or empty, so callers need their own default.
 */
using UnityEngine;
using System;
using System.IO;
using UnityEngine.Events;

namespace SaveData
{
	public class IsShowAnnounce
	{
		public bool isShow = true;
		private static string _fileName = "isshowannounce.json";
		
		public IsShowAnnounce(){}
		
		public void save(UnityAction onSuccess, UnityAction onError){
			string baseDir = Application.persistentDataPath;
			string path = baseDir + "/" + _fileName;
			Debug.Log("Save guest data : " + path);
			// JsonUtility writes the public isShow field; the static _fileName is not serialized.
			string json = JsonUtility.ToJson(this);
			
			try {
				File.WriteAllText(path, json);
			}catch(Exception ex){
				Debug.Log(ex.Message);
				onError();
				return;

			}
			onSuccess();
		}
		
		public static IsShowAnnounce Load(){
			var baseDir = Application.persistentDataPath;
			var path = baseDir + "/" + _fileName;
			var json = string.Empty;
			Debug.Log("Load isShowAnnounce data : " + baseDir);
			if(!File.Exists(path)){
				return null;
			}
			
			try {
				json = File.ReadAllText(path);
			}catch(Exception ex){
				Debug.Log(ex.Message);
				return null;
			}
			
			if(json == string.Empty){
				return null;
			}
			
			var data = JsonUtility.FromJson<IsShowAnnounce>(json);
			return data;
		}
	}
}
