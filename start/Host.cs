// The start's host part: what the first scene and the device did for the game, and no more.
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public static class Host
{
    /// <summary>Creates the GameManager object (the first scene held it), sets the API host when one is
    /// given, and loads "Splash". Each scene gets what its data held (SceneData).</summary>
    public static void Boot(string apiHost)
    {
        SceneData.Register();
        new GameObject("GameManager").AddComponent<GameManager>();
        if (!string.IsNullOrEmpty(apiHost))
        {
            DebugManager.debugApiHost = apiHost;
        }
        SceneManager.LoadScene("Splash");
    }

    /// <summary>Runs the player loop for that many seconds of real time.</summary>
    public static void RunFor(float seconds)
    {
        DateTime end = DateTime.Now.AddSeconds(seconds);
        while (DateTime.Now < end)
        {
            Runtime.Frame();
        }
    }

    /// <summary>Runs the player loop until the condition holds; false when the time runs out first.</summary>
    public static bool RunUntil(Func<bool> condition, float timeoutSeconds)
    {
        DateTime end = DateTime.Now.AddSeconds(timeoutSeconds);
        while (!condition())
        {
            if (DateTime.Now > end)
            {
                return false;
            }
            Runtime.Frame();
        }
        return true;
    }

    /// <summary>The object at PATH under the active scene's root, or from any root when PATH starts with
    /// "/". A part "Name[n]" is the n-th (from 0) child of that name.</summary>
    public static GameObject Find(string path)
    {
        Transform t = null;
        string[] parts = path.Trim('/').Split('/');
        int first = 0;
        if (path.StartsWith("/"))
        {
            foreach (GameObject go in Runtime.Roots())
            {
                if (matches(go.name, parts[0], 0)) { t = go.transform; break; }
            }
            first = 1;
        }
        else
        {
            GameObject root = SceneManager.GetRoot(SceneManager.GetActiveScene().name);
            t = root == null ? null : root.transform;
        }
        for (int i = first; i < parts.Length && t != null; i++)
        {
            Transform next = null;
            int seen = 0;
            foreach (Transform child in t)
            {
                if (matches(child.name, parts[i], seen))
                {
                    next = child;
                    break;
                }
                if (child.name == baseName(parts[i])) seen++;
            }
            t = next;
        }
        return t == null ? null : t.gameObject;
    }

    static string baseName(string part)
    {
        int b = part.LastIndexOf('[');
        return b > 0 && part.EndsWith("]") ? part.Substring(0, b) : part;
    }

    static bool matches(string name, string part, int seen)
    {
        if (name != baseName(part)) return false;
        if (baseName(part) == part) return true;
        return seen == int.Parse(part.Substring(part.LastIndexOf('[') + 1).TrimEnd(']'));
    }

    /// <summary>Pointer down and up on the object, each sent to the first handler up its parents, with the
    /// object as the press target; then its Button's or Toggle's click.</summary>
    public static bool Click(GameObject target)
    {
        if (target == null || !target.activeInHierarchy)
        {
            return false;
        }
        PointerEventData data = new PointerEventData();
        data.pointerPress = target;
        data.pointerPressRaycast.gameObject = target;
        data.pointerCurrentRaycast.gameObject = target;
        IPointerDownHandler down = handler<IPointerDownHandler>(target);
        if (down != null) down.OnPointerDown(data);
        IPointerUpHandler up = handler<IPointerUpHandler>(target);
        if (up != null) up.OnPointerUp(data);
        IPointerClickHandler click = handler<IPointerClickHandler>(target);
        if (click != null) click.OnPointerClick(data);
        return true;
    }

    static T handler<T>(GameObject target) where T : class
    {
        for (Transform t = target.transform; t != null; t = t.parent)
        {
            T[] found = t.gameObject.GetComponents<T>();
            if (found.Length > 0)
            {
                return found[0];
            }
        }
        return null;
    }

    /// <summary>A mouse-button release (and a finished touch) for one frame.</summary>
    public static void Tap()
    {
        Input.SetKeyUp(KeyCode.Mouse0);
        Input.AddTouch(new Touch { phase = TouchPhase.Ended });
    }

    /// <summary>Runs one typed command; false for "quit".</summary>
    public static bool Execute(string line)
    {
        string command = line.Trim();
        string arg = string.Empty;
        int space = command.IndexOf(' ');
        if (space > 0)
        {
            arg = command.Substring(space + 1).Trim();
            command = command.Substring(0, space);
        }
        switch (command)
        {
            case "click":
                if (!Click(Find(arg)))
                {
                    Console.WriteLine("> no active object at " + arg);
                }
                break;
            case "tap":
                Tap();
                break;
            case "load":
                SceneManager.LoadScene(arg);
                break;
            case "scene":
                Console.WriteLine("> scene: " + SceneManager.GetActiveScene().name);
                break;
            case "quit":
                return false;
            case "":
                break;
            default:
                Console.WriteLine("> unknown command: " + line);
                break;
        }
        return true;
    }
}
