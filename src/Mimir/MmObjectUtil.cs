/*
 * Helpers for Unity objects: trimming the "(Clone)" suffix that Instantiate adds to names, and
 * destroying an object while clearing the caller's reference.
 */
using UnityEngine;

namespace Mimir
{
    public static class MmObjectUtil
    {

        /// <summary>
        /// オブジェクト名から"(Clone)"を省く
        /// </summary>
        /// <param name="io_Obj">Unityオブジェクト</param>
        public static void stfSetNameRemoveClone(ref GameObject io_Obj)
        {
            // Cuts at the first occurrence, so "Enemy(Clone)(Clone)" becomes "Enemy".
            int _Index = io_Obj.name.IndexOf("(Clone)");
            if (0 <= _Index)
            {
                io_Obj.name = io_Obj.name.Substring(0, _Index);
            }
        }

        /// <summary>
        /// 安全なオブジェクト破棄
        /// </summary>
        /// <typeparam name="T">Unityの型</typeparam>
        /// <param name="io_Obj">破棄の対象のオブジェクト</param>
        public static void stfSafeDestroy<T>(ref T io_Obj)
            where T : UnityEngine.Object
        {
            if (null != io_Obj)
            {
                // Unity's == treats an already destroyed object as null, so such a reference is
                // skipped.
                UnityEngine.GameObject.Destroy(io_Obj);
                io_Obj = null;
            }
        }
    }
}
