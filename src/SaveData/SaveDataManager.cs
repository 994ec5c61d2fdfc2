/*
 * Writes and reads objects as JSON files at persistentDataPath/save_data/<fileName>.json,
 * reporting the outcome through callbacks rather than return values. save creates the folder when
 * it is absent. load treats a missing folder, missing file or empty file as no data and calls
 * onDone with null, keeping onError for read failures.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine.Events;
 
namespace SaveData
{
	public class SaveDataManager
	{
		public SaveDataManager(){}
        /// <summary>
        /// データを保存
        /// </summary>
        public static void save(object obj, string fileName, UnityAction onDone, UnityAction onError)
		{
			// save and load build the same folder and file path, so a file saved under a name is
			// found by load with that same name.
			var baseDir = Application.persistentDataPath + "/save_data";

			// フォルダを確認
			if (!Directory.Exists(baseDir))
			{
				Debug.Log("Directory not found : " + baseDir);
				// フォルダを作成
				Directory.CreateDirectory(baseDir);
				Debug.Log("Create directory : " + baseDir);
			}
			
			var path = baseDir + "/" + fileName + ".json";
			Debug.Log("Save data : " + path);
			var json = string.Empty;
			try {
				json = JsonUtility.ToJson(obj);
			}catch(Exception ex){
				Debug.Log("Json error : " + ex.Message);
				onError();
				return;
			}
			if(json == null){
				onError();
				return;
			}
			
			try {
				File.WriteAllText(path, json);
			}catch(Exception ex){
				Debug.Log(ex.Message);
				onError();
				return;

			}
			onDone();

		}

		/// <summary>
		/// データを読み込み
		/// </summary>
		public static void load<T>(string fileName, UnityAction<object> onDone, UnityAction onError)
		{
			var baseDir = Application.persistentDataPath + "/save_data";
			if (!Directory.Exists(baseDir))
			{
				Debug.Log("Directory not found : " + baseDir);
				onDone(null);
				return;
			}
			
			var path = baseDir + "/" + fileName + ".json";
			if (!File.Exists(path))
			{
				Debug.Log("File not found : " + path);
				onDone(null);
				return;
			}
			
			var json = string.Empty;
			
			try {
				json = File.ReadAllText(path);
			}catch(Exception ex){
				Debug.Log(ex.Message);
				onError();
				return;
			}
			

			if(json == string.Empty){
				if(onDone != null){
					onDone(null);
				}
				return;
			}
			
			Debug.Log("Load save data : " + path);

            object obj = null;
            try
            {
                obj = JsonUtility.FromJson<T>(json);
            }catch (Exception ex)
            {
                Debug.Log("Json error : " + ex.Message);

				// セーブデータが不正ならエラーモーダルを表示
				var err = new JsonDeserialization.Error ();
				err.messages = new List<string>{ GameTextsAssetManager.getText("error_modal_message_savedata_break") };
				ErrorModalManager.show(err, GameDefine.ERROR_CODE_SAVE_DATA, null, ErrorModalManager.ErrorType.UNEXPECTED);
				return;
            }
			
			onDone(obj);
		}

	}
}
