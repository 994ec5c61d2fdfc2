/*
 * Wraps a SpriteRenderer on a new game object, built from a whole texture, with accessors for
 * name, alpha, position and scale. Most members go through m_goBody or m_Renderer, so Initialize
 * must succeed before they are used. Alpha is set through a cached color, and Release destroys the
 * sprite, then the renderer, then the object.
 */
using UnityEngine;
using Obsadex;

namespace Mimir
{
    /// <summary>
    /// スプライト
    /// </summary>
    public sealed class MmSprite : KcIReleasable
    {
        private GameObject m_goBody;
        private SpriteRenderer m_Renderer;
        private Sprite m_Sprite;

        /// <summary>
        /// Scratch vector reused by the position and scale setters. Each setter reads a transform
        /// value, changes one axis and writes the vector back.
        /// </summary>
        private Vector3 m_work_vec3 = Vector3.zero;
        /// <summary>
        /// Copy of the renderer color taken at the end of Initialize. SetAlpha changes only its
        /// alpha and writes the whole color back.
        /// </summary>
        private Color m_Color = Color.white;

        public MmSprite()
        {
        }

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="i_Parent">親ゲームオブジェクト</param>
        /// <param name="i_Name">名前</param>
        /// <param name="i_Texture">テクスチャ</param>
        /// <param name="i_CenterRateX">中心位置X</param>
        /// <param name="i_CenterRateY">中心位置Y</param>
        /// <param name="i_PixelsPerUnit">Pixels Per Unit</param>
        public void Initialize(
            GameObject i_Parent,
            string i_Name,
            Texture2D i_Texture,
            float i_CenterRateX,
            float i_CenterRateY,
            float i_PixelsPerUnit)
        {
            // With a null name or texture nothing is created and m_goBody stays null, so members
            // that use the body or renderer throw NullReferenceException.
            if ((null == i_Name) || (null == i_Texture))
            {
                return;
            }

            m_goBody = new GameObject();
            m_goBody.name = i_Name;
            m_goBody.AddComponent<SpriteRenderer>();

            if (null != i_Parent)
            {
                // Without a parent, the object stays at the scene root.
                m_goBody.transform.SetParent(i_Parent.transform);
            }

            // The rect covers the whole texture, so the sprite shows all of it.
            Rect _Rect = new Rect(0.0f, 0.0f, i_Texture.width, i_Texture.height);
            Vector2 _Center = new Vector2(i_CenterRateX, i_CenterRateY);
            // The pivot is a 0–1 rate of the rect: 0.5/0.5 is the center and 0/0 is the
            // bottom-left. A 256-pixel-wide texture at 100 pixels per unit is 2.56 units wide.
            m_Sprite = Sprite.Create(i_Texture, _Rect, _Center, i_PixelsPerUnit);

            m_Renderer = this.m_goBody.GetComponent<SpriteRenderer>();
            m_Renderer.sprite = m_Sprite;

            m_Color = m_Renderer.color;
        }

        /// <summary>
        /// The Sprite from Sprite.Create is a separate object that destroying the game object would
        /// not remove. stfSafeDestroy nulls each field, so calling Release again does nothing.
        /// </summary>
        public void Release()
        {
            MmObjectUtil.stfSafeDestroy(ref m_Sprite);
            MmObjectUtil.stfSafeDestroy(ref m_Renderer);
            MmObjectUtil.stfSafeDestroy(ref m_goBody);
        }

        /// <summary>
        /// 名前設定
        /// </summary>
        /// <param name="i_Name">名前</param>
        public void SetName(string i_Name)
        {
            m_goBody.name = i_Name;
        }

        /// <summary>
        /// 名前取得
        /// </summary>
        /// <returns>名前</returns>
        public string GetName()
        {
            return m_goBody.name;
        }

        /// <summary>
        /// 透明度設定
        /// </summary>
        /// <param name="i_Alpha">透明度</param>
        public void SetAlpha(float i_Alpha)
        {
            // r, g and b stay as read in Initialize, so a color set on the renderer directly
            // afterwards is overwritten here.
            m_Color.a = i_Alpha;
            m_Renderer.color = m_Color;
        }

        /// <summary>
        /// 透明度取得
        /// </summary>
        /// <returns>透明度</returns>
        public float GetAlpha()
        {
            return m_Color.a;
        }

        /// <summary>
        /// 親からの座標X設定
        /// </summary>
        /// <param name="i_X">親からの座標X</param>
        public void SetLocalPosX(float i_X)
        {
            // Transform.localPosition returns a copy, so a single axis is changed by reading the
            // whole vector, editing it and writing it back.
            m_work_vec3 = this.m_goBody.transform.localPosition;
            m_work_vec3.x = i_X;
            m_goBody.transform.localPosition = m_work_vec3;
        }

        /// <summary>
        /// 親からの座標Y設定
        /// </summary>
        /// <param name="i_Y">親からの座標Y</param>
        public void SetLocalPosY(float i_Y)
        {
            m_work_vec3 = this.m_goBody.transform.localPosition;
            m_work_vec3.y = i_Y;
            m_goBody.transform.localPosition = m_work_vec3;
        }

        /// <summary>
        /// 親からの座標Z設定
        /// </summary>
        /// <param name="i_Z">親からの座標Z</param>
        public void SetLocalPosZ(float i_Z)
        {
            m_work_vec3 = this.m_goBody.transform.localPosition;
            m_work_vec3.z = i_Z;
            m_goBody.transform.localPosition = m_work_vec3;
        }

        /// <summary>
        /// 親からの座標X取得
        /// </summary>
        /// <returns>親からの座標X</returns>
        public float GetLocalPosX()
        {
            return this.m_goBody.transform.localPosition.x;
        }

        /// <summary>
        /// 親からの座標Y取得
        /// </summary>
        /// <returns>親からの座標Y</returns>
        public float GetLocalPosY()
        {
            return this.m_goBody.transform.localPosition.y;
        }

        /// <summary>
        /// 親からの座標Z取得
        /// </summary>
        /// <returns>親からの座標Z</returns>
        public float GetLocalPosZ()
        {
            return this.m_goBody.transform.localPosition.z;
        }

        public void SetPosX(float i_X)
        {
            // The same read-modify-write on the world position. Under a parent, the local position
            // is adjusted to match.
            m_work_vec3 = this.m_goBody.transform.position;
            m_work_vec3.x = i_X;
            m_goBody.transform.position = m_work_vec3;
        }

        public void SetPosY(float i_Y)
        {
            m_work_vec3 = this.m_goBody.transform.position;
            m_work_vec3.y = i_Y;
            m_goBody.transform.position = m_work_vec3;
        }

        public void SetPosZ(float i_Z)
        {
            m_work_vec3 = this.m_goBody.transform.position;
            m_work_vec3.z = i_Z;
            m_goBody.transform.position = m_work_vec3;
        }

        public float GetPosX()
        {
            return this.m_goBody.transform.position.x;
        }

        public float GetPosY()
        {
            return this.m_goBody.transform.position.y;
        }

        public float GetPosZ()
        {
            return this.m_goBody.transform.position.z;
        }

        /// <summary>
        /// Only the local scale is set, so the world size also depends on the parents' scale.
        /// </summary>
        public void SetLocalScaleX(float i_X)
        {
            m_work_vec3 = this.m_goBody.transform.localScale;
            m_work_vec3.x = i_X;
            m_goBody.transform.localScale = m_work_vec3;
        }

        public void SetLocalScaleY(float i_Y)
        {
            m_work_vec3 = this.m_goBody.transform.localScale;
            m_work_vec3.y = i_Y;
            m_goBody.transform.localScale = m_work_vec3;
        }
    }
}
