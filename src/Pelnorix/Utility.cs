/* ------------------------------------------------------------------------- */
/* Utility.cs
/* ------------------------------------------------------------------------- */
using System.Collections.Generic;
using UnityEngine;

namespace Pelnorix
{
    public static class Utility
    {
        /* ----------------------------------------------------------------- */
        static public GameObject stfCreateGameObject(GameObject      i_Parent,
                                                     System.String   i_Name,
                                                     Engine.Z_TYPE  i_ZType)
        {
            // A new GameObject starts at the origin, so only Z is set: 0 for Z_TYPE.ZERO,
            // otherwise Engine.GetZ for the given type.
            GameObject   goBody   = new GameObject(i_Name);
            Vector3 posOffset     = goBody.transform.localPosition;
            if (Pelnorix.Engine.Z_TYPE.ZERO == i_ZType)
            {
                posOffset.z           = 0;
            }
            else
            {
                posOffset.z           = Pelnorix.Engine.GetZ(i_ZType);
            }

            goBody.transform.localPosition = posOffset;
            goBody.SetActive(true);

            // A null parent leaves the object at the scene root.
            if (null != i_Parent)
            {
                // The local position set above is kept under the parent.
                goBody.transform.SetParent(i_Parent.transform, false);
            }


            return goBody;
        }

        /* ----------------------------------------------------------------- */
        public static System.Object stfGetTypedValue(CmdPack.FMT_CMD_OPT_TYPE i_Type, 
                                                     System.String i_Value,
                                                     System.String i_ParentMethodName)
        {
            // Converts a command option string to the requested type and returns it boxed as a
            // string, long or bool.
            System.Object retval = null;
            switch (i_Type)
            {
                case CmdPack.FMT_CMD_OPT_TYPE.STRING:
                    // A STRING value passes through unchanged, null included.
                    retval = i_Value;
                    break;

                case CmdPack.FMT_CMD_OPT_TYPE.NUMBER:
                    // Int64.Parse throws on a non-number, a value outside the long range or a null
                    // string.
                    retval = System.Int64.Parse(i_Value);
                    break;

                case CmdPack.FMT_CMD_OPT_TYPE.BOOLEAN:
                    // ToLower makes the match case-insensitive, so TRUE and True both parse; any
                    // other text throws, with i_ParentMethodName in the message.
                    string value2 = i_Value.ToLower();
                    if (value2.Equals("true"))
                    {
                        retval = true;
                    }
                    else if (value2.Equals("false"))
                    {
                        retval = false;
                    }
                    else
                    {
                        throw new System.Exception("[" + i_ParentMethodName + "] 不正なBoolean型 value -> " + i_Value);
                    }
                    break;

                default:
                    throw new System.Exception("[" + i_ParentMethodName + "] 不明な型 type -> \"" + i_Type + "\" value -> " + i_Value);
            }

            return retval;
        }

        /* ----------------------------------------------------------------- */
        public static System.Boolean stfIsInputAction()
        {
            // Reports a click, key or tap released during the current frame. GetKeyUp and the
            // touch phase hold only for that frame, so this should be polled once per frame.
            System.Boolean blRet = false;

            /* 入力のゲット */
            if (Application.isEditor)
            {
                // In the editor, releasing the left mouse button, Enter or Space counts.
                if (Input.GetKeyUp(KeyCode.Mouse0)            /* Mouse Left */
                    || Input.GetKeyUp(KeyCode.Return)         /* Enter */   
                    || Input.GetKeyUp(KeyCode.Space)          /* Space */
                    )
                {
                    blRet = true;
                }
            }
            else
            {
                // On other platforms only the first touch is checked, and only its Ended phase
                // counts.
                if (0 < Input.touchCount)
                {
                    if (UnityEngine.TouchPhase.Ended == Input.GetTouch(0).phase)
                    {
                        blRet = true;
                    }
                }
            }

            return blRet;
        }

        /// <summary>
        /// Calls i_funcCallback on each non-null value. The map itself is neither cleared nor
        /// changed, so the caller must clear or drop it afterwards. A null map or a null callback
        /// makes this do nothing.
        /// </summary>
        public static void stfReleaseMap<T, U>(System.Collections.Generic.Dictionary<T, U> io_dicMap, System.Action<U> i_funcCallback)
        {
            if (null == io_dicMap)
            {
                return;
            }

            foreach (var kvp in io_dicMap)
            {
                // When U is a value type this test is never true, so every value reaches the
                // callback.
                if (null == kvp.Value)
                {
                    continue;
                }

                if (null != i_funcCallback)
                {
                    i_funcCallback(kvp.Value);
                }
            }
        }
    }
}
/* vim: set expandtab ts=4 sw=4: */
