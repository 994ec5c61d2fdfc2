/*
 * Keeps per-great-man config entries, parsed from a JSON TextAsset, in a static list and looks
 * them up by id. setConfig replaces the list only when the first object is a TextAsset that
 * parses. getConfig returns a newly constructed default Config instead of null when the list is
 * missing, empty or has no match, so callers always receive an object.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;
using JsonDeserialization;

//偉人の構成情報を管理するクラス
public class GreatManConfigManager : MonoBehaviour
{
    //偉人の構成情報リスト
    public static List<GreatManConfig.Config> configs = null;

    //偉人の構成情報をセットする
    public static bool setConfig(Object[] objects)
    {
        if (objects == null)
        {
            Debug.Log("アセットバンドルが無いか中身が空です");
            return false;
        }

        // Only the first object is checked, and only an exact TextAsset type is accepted; anything
        // else returns false and keeps the old list.
        if (objects[0].GetType() == typeof(TextAsset))
        {
            var textAsset = objects[0] as TextAsset;

            try
            {
                GreatManConfig config = JsonUtility.FromJson<GreatManConfig>(textAsset.ToString());
                configs = config.config;
            }
            catch (System.Exception e)
            {
                Debug.Log("Json Error: " + e.Message);
                return false;
            }

            return true;
        }

        return false;
    }

    //偉人に設定された構成情報を取得
    public static GreatManConfig.Config getConfig (int greatManId)
    {
        if (configs == null)
            return new GreatManConfig.Config();

        if (configs.Count < 1)
            return new GreatManConfig.Config();

        GreatManConfig.Config config;
        // The first entry with a matching greatman_id wins if ids repeat.
        config = configs.Find(c => c.greatman_id == greatManId);

        // A new default Config is returned rather than a shared one, so changes to it affect
        // nothing stored here.
        if (config == null)
            config = new GreatManConfig.Config();

        return config;
    }
        
}
