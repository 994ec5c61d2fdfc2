/*
 * A static registry of stamp sprites taken from loaded asset objects and looked up by sprite name.
 * setAssets merges sprites into the list, replacing an entry that has the same name, and loads a
 * fallback sprite from Resources once. getSprite returns that fallback when the list was never
 * created, when the code is null or empty, or when no sprite has that name.
 */
using UnityEngine;
using System.Collections.Generic;
using System;


public class StampSpriteAssetsManager : MonoBehaviour
{

    public static List<Sprite> _sprites = null;
    public static Sprite _default;

    private bool _isInitDone;
    public bool isInitDone { get { return _isInitDone; } }

    private string _error = string.Empty;
    public string error { get { return _error; } }

    public static void setAssets(UnityEngine.Object[] objects)
    {
        if (_sprites == null)
        {
            _sprites = new List<Sprite>();
        }

        // A null array still creates the list, but it returns before the fallback is loaded, so
        // getSprite can then hand back a null default.
        if (objects == null)
        {
            Debug.Log("アセットバンドルが無いか中身が空です");
            return;
        }
        else
        {

            foreach (UnityEngine.Object obj in objects)
            {

                // The type must match exactly, so any object that is not exactly a Sprite is
                // skipped.
                if (obj.GetType() == typeof(Sprite))
                {
                    Debug.Log("StampThumb : " + obj.name);
                    Sprite sprite = null;
                    // A name already present is overwritten in place, so loading again keeps one
                    // entry per name.
                    if (_sprites.FindIndex(s => s.name == obj.name) > -1)
                    {
                        int index = _sprites.FindIndex(s => s.name == obj.name);
                        sprite = (Sprite)obj;
                        _sprites[index] = sprite;
                    }
                    else
                    {
                        _sprites.Add((Sprite)obj);
                    }
                }
            }

        }


        if (_default == null)
        {
            _default = Resources.Load<Sprite>("Default/greatman/stamp/default");
        }
    }

    public static Sprite getSprite(string code)
    {

        if (_sprites == null)
        {
            Debug.Log("スタンプアセットが存在しません");
            return _default;
        }

        if (string.IsNullOrEmpty(code))
        {
            Debug.Log("予期しない値です");
            return _default;
        }

        Sprite sprite = null;
        sprite = _sprites.Find(s => s.name == code);
        Debug.Log("Stamp : " + code);
        if (sprite == null)
        {
            Debug.Log("スタンプアセット素材 " + code + " がありません");
            return _default;
        }
        return sprite;
    }
}
