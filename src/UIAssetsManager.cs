/*
 * A static lookup of UI sprites by name, filled from loaded asset objects. Each setAssets call
 * replaces the whole list with just the exact Sprite objects. getSprite returns null before the
 * first call or when no name matches, and the first match when names repeat.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Security.Cryptography;
using System;


public class UIAssetsManager : MonoBehaviour
{

    private static List<Sprite> _sprites;

    private bool _isInitDone;
    public bool isInitDone { get { return _isInitDone; } }

    private string _error;
    public string error { get { return _error; } }

    private float _progress;
    public float progress { get { return _progress; } }

    public static void setAssets(UnityEngine.Object[] objects)
    {
        _sprites = new List<Sprite>();
        foreach (UnityEngine.Object obj in objects)
        {
            if (obj.GetType() == typeof(Sprite))
            {
                _sprites.Add((Sprite)obj);
            }
        }
    }

    public static Sprite getSprite(string name)
    {

        if (_sprites == null)
        {

            return null;
        }

        Sprite result = _sprites.Find(s => s.name == name);
        return result;
    }

}
