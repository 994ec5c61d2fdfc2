/*
 * Wraps one Unity GameObject that prtInitialize creates and Release hands to
 * MmObjectUtil.stfSafeDestroy, with setters for parent, visibility and transform. prtInitialize
 * has to run first, since every other member reaches through m_goBody without a null check.
 * SetPos, SetLocalPos and SetLocalScale send the current vector through prvMerge, which overwrites
 * only the axes given a value.
 */
using UnityEngine;
using Obsadex;

namespace Mimir
{
    /// <summary>
    /// ゲームオブジェクト
    /// </summary>
    public class MmGameObject : KcIReleasable
    {
        /// <summary>
        /// Null until prtInitialize runs, so no other member can be used before it.
        /// </summary>
        protected GameObject m_goBody;

        /// <summary>
        /// Scratch vector used only by prvMerge; each call overwrites it, so it keeps nothing
        /// between calls.
        /// </summary>
        private Vector3 m_work_vec3 = Vector3.zero;

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="i_Name">名前</param>
        protected void prtInitialize(string i_Name)
        {
            m_goBody = new GameObject(i_Name);
        }

        /// <summary>
        /// 解放
        /// </summary>
        public virtual void Release()
        {
            MmObjectUtil.stfSafeDestroy(ref m_goBody);
        }

        /// <summary>
        /// 親設定
        /// </summary>
        /// <param name="i_Parent">親ゲームオブジェクト</param>
        /// <param name="i_bWorldPositionStays">ワールド座標を保つか</param>
        public void SetParent(GameObject i_Parent, bool i_bWorldPositionStays)
        {
            // When i_bWorldPositionStays is true, Unity changes the local values so the world pose
            // stays the same; when it is false, the local values are kept.
            m_goBody.transform.SetParent(i_Parent.transform, i_bWorldPositionStays);
        }

        /// <summary>
        /// 座標設定 (nullの軸は変更しない)
        /// </summary>
        public void SetPos(float? i_X, float? i_Y, float? i_Z)
        {
            // With a position of (1,2,3), SetPos(null, 5, null) writes (1,5,3).
            m_goBody.transform.position = prvMerge(m_goBody.transform.position, i_X, i_Y, i_Z);
        }

        /// <summary>
        /// 親からの座標設定 (nullの軸は変更しない)
        /// </summary>
        public void SetLocalPos(float? i_X, float? i_Y, float? i_Z)
        {
            m_goBody.transform.localPosition = prvMerge(m_goBody.transform.localPosition, i_X, i_Y, i_Z);
        }

        /// <summary>
        /// スケール設定 (nullの軸は変更しない)
        /// </summary>
        public void SetLocalScale(float? i_X, float? i_Y, float? i_Z)
        {
            m_goBody.transform.localScale = prvMerge(m_goBody.transform.localScale, i_X, i_Y, i_Z);
        }

        /// <summary>
        /// 表示設定
        /// </summary>
        /// <param name="i_bActive">表示するならtrue</param>
        public void SetActive(bool i_bActive)
        {
            m_goBody.SetActive(i_bActive);
        }

        /// <summary>
        /// 親からの座標X取得
        /// </summary>
        /// <returns>親からの座標X</returns>
        public float GetLocalPosX()
        {
            return m_goBody.transform.localPosition.x;
        }

        /// <summary>
        /// Vector3 is a struct, so the value returned is a copy, and later calls that change
        /// m_work_vec3 do not affect it.
        /// </summary>
        private Vector3 prvMerge(Vector3 i_Vec, float? i_X, float? i_Y, float? i_Z)
        {
            m_work_vec3 = i_Vec;
            if (i_X.HasValue) { m_work_vec3.x = i_X.Value; }
            if (i_Y.HasValue) { m_work_vec3.y = i_Y.Value; }
            if (i_Z.HasValue) { m_work_vec3.z = i_Z.Value; }
            return m_work_vec3;
        }
    }
}
