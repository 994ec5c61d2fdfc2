/*
 * Pairs an orthographic camera with a square render texture, so everything the camera sees is
 * drawn into the texture. GetTexture hands that texture out for use elsewhere. Initialize takes
 * the texture from Unity's temporary pool, and Release returns it there before the base class
 * cleans up.
 */
using UnityEngine;

namespace Mimir
{
    /// <summary>
    /// 平行投影レンダーテクスチャ
    /// </summary>
    /// <remarks>
    /// @attention メモリに乗ってるためにかなり大きい<br />
    /// </remarks>
    public sealed class MmOrthoRenderTexture : MmGameObject
    {
        private Camera m_Camera;
        private RenderTexture m_RndTexture;

        public MmOrthoRenderTexture()
        {
        }

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="i_Name">名前</param>
        /// <param name="i_CameraOrthoSize">カメラの平行投影範囲半径</param>
        /// <param name="i_RenderSize">描画サイズ</param>
        public void Initialize(
            string i_Name,
            float i_CameraOrthoSize,
            int i_RenderSize)
        {
            prtInitialize(i_Name);

            // Square, i_RenderSize pixels on each side, with a 16-bit depth buffer and 8 bits per
            // ARGB channel. A size of 512 uses 512×512×4 bytes, 1 MiB, for color alone.
            m_RndTexture = RenderTexture.GetTemporary(
                i_RenderSize, i_RenderSize,
                16,
                RenderTextureFormat.ARGB32);

            m_Camera = this.m_goBody.AddComponent<Camera>();
            m_Camera.clearFlags = CameraClearFlags.SolidColor;
            m_Camera.orthographic = true;
            // Half the visible height in world units: a size of 5 shows 10 units vertically.
            m_Camera.orthographicSize = i_CameraOrthoSize;
            m_Camera.targetTexture = m_RndTexture;
        }

        /// <summary>
        /// 解放
        /// </summary>
        public sealed override void Release()
        {
            // The texture goes back to the temporary pool it came from.
            if (null != m_RndTexture)
            {
                RenderTexture.ReleaseTemporary(m_RndTexture);
                m_RndTexture = null;
            }

            base.Release();
        }

        public Texture GetTexture()
        {
            return m_RndTexture;
        }
    }
}
