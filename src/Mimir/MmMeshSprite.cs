/*
 * Draws a textured rectangle as a four-vertex mesh on the body object, with per-corner vertex
 * colors and an overall alpha. Initialize records its arguments, builds two identical meshes and
 * shows the first. Every color or alpha change then goes through prvUpdateMeshColor. That method
 * writes the combined colors into the mesh at m_CurrentMeshIndex, shows it and toggles the index,
 * so successive updates alternate between the two meshes. Clone does not copy mesh data: it
 * replays Initialize with the recorded arguments, then copies transform, colors, alpha and flip
 * flags. Release destroys the meshes and components before calling the base class.
 */
using Obsadex;
using UnityEngine;

namespace Mimir
{
    /// <summary>
    /// スプライト化したメッシュ
    /// </summary>
    public sealed class MmMeshSprite : MmGameObject
    {
        /// <summary>
        /// Copy of the Initialize arguments other than the name and collider flag, kept so Clone
        /// can rebuild an identical sprite.
        /// </summary>
        private struct CloneParam
        {
            public Shader m_Shader;
            public Texture m_Texture;
            public int m_Width;
            public int m_Height;
            public float m_Z;
            public float m_CenterX;
            public float m_CenterY;
            public float m_UVBeginX;
            public float m_UVBeginY;
            public float m_UVEndX;
            public float m_UVEndY;
        };

        private MeshRenderer m_MeshRenderer;
        private MeshFilter m_MeshFilter;
        private MeshCollider m_MeshCollider;
        /// <summary>
        /// Two meshes with identical geometry. Color updates alternate between them.
        /// </summary>
        private Mesh[] m_Meshes;
        /// <summary>
        /// Per-corner colors before the sprite alpha is applied, indexed like the vertices: 0
        /// left-top, 1 right-top, 2 left-bottom, 3 right-bottom. Keeping the alpha out of them
        /// stops repeated SetAlpha calls from compounding.
        /// </summary>
        private Color[] m_Colors;

        private bool m_bFlipX;
        private bool m_bFlipY;

        /// <summary>
        /// Index of the mesh the next color update writes. It is only ever 0 or 1.
        /// </summary>
        private int m_CurrentMeshIndex;

        private CloneParam m_CloneParam = new CloneParam();

        private float m_Alpha = 1.0f;

        /// <summary>
        /// constructor
        /// </summary>
        public MmMeshSprite()
        {
            m_Alpha = 1.0f;
            m_bFlipX = false;
            m_bFlipY = false;
        }

        /// <summary>
        /// メッシュカラー更新
        /// </summary>
        /// <param name="i_Alpha">α値</param>
        private void prvUpdateMeshColor(float i_Alpha)
        {
            // Builds a new array with each corner alpha scaled: corner alpha 0.5 and i_Alpha 0.4
            // give 0.2. m_Colors is left unchanged, and it must hold at least four entries.
            Mesh mesh = m_Meshes[m_CurrentMeshIndex];
            Color[] _CurrentColors = new Color[] { 
                new Color(m_Colors[0].r, m_Colors[0].g, m_Colors[0].b, i_Alpha * m_Colors[0].a),
                new Color(m_Colors[1].r, m_Colors[1].g, m_Colors[1].b, i_Alpha * m_Colors[1].a),
                new Color(m_Colors[2].r, m_Colors[2].g, m_Colors[2].b, i_Alpha * m_Colors[2].a),
                new Color(m_Colors[3].r, m_Colors[3].g, m_Colors[3].b, i_Alpha * m_Colors[3].a)
            };
            mesh.colors = _CurrentColors;
            // The filter, and the collider if there is one, are pointed at the mesh just written,
            // so what is drawn and what is hit both show the latest colors.
            m_MeshFilter.sharedMesh = mesh;
            if (null != m_MeshCollider)
            {
                m_MeshCollider.sharedMesh = mesh;
            }

            // Toggles between 0 and 1: 0 becomes 1, while 1 becomes 2 and the mask turns it back
            // to 0.
            ++m_CurrentMeshIndex;
            m_CurrentMeshIndex &= 1;
        }

        /// <summary>
        /// Gives each buffer a distinct name: "Hero" and 1 make "Hero-mesh-1".
        /// </summary>
        private string prvCreateMeshName(string i_BaseName, int i_Index)
        {
            return (i_BaseName + "-mesh-" + i_Index);
        }

        /// <summary>
        /// Switches off shadow casting, shadow receiving, light probes and reflection probes for
        /// this renderer.
        /// </summary>
        private void prvSetupMeshRenderer(MeshRenderer io_MeshRenderer)
        {
            io_MeshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            io_MeshRenderer.receiveShadows = false;
            io_MeshRenderer.useLightProbes = false;
            io_MeshRenderer.reflectionProbeUsage = UnityEngine.Rendering.ReflectionProbeUsage.Off;
        }

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="i_Name">名前</param>
        /// <param name="i_Shader">シェーダー</param>
        /// <param name="i_Texture">テクスチャ</param>
        /// <param name="i_Width">幅</param>
        /// <param name="i_Height">高さ</param>
        /// <param name="i_Z">奥行き</param>
        /// <param name="i_CenterX">Xオフセット</param>
        /// <param name="i_CenterY">Yオフセット</param>
        /// <param name="i_UVBeginX">UV始点X</param>
        /// <param name="i_UVBeginY">UV始点Y</param>
        /// <param name="i_UVEndX">UV終点X</param>
        /// <param name="i_UVEndY">UV終点Y</param>
        /// <param name="i_bAddCollider">コライダー付属フラグ</param>
        public void Initialize(
            string i_Name,
            Shader i_Shader,
            Texture i_Texture,
            int i_Width, int i_Height, float i_Z,
            float i_CenterX, float i_CenterY,
            float i_UVBeginX, float i_UVBeginY,
            float i_UVEndX, float i_UVEndY,
            bool i_bAddCollider)
        {
            // The arguments are recorded first so Clone can replay this call exactly.
            m_CloneParam.m_Shader = i_Shader;
            m_CloneParam.m_Texture = i_Texture;
            m_CloneParam.m_Width = i_Width;
            m_CloneParam.m_Height = i_Height;
            m_CloneParam.m_Z = i_Z;
            m_CloneParam.m_CenterX = i_CenterX;
            m_CloneParam.m_CenterY = i_CenterY;
            m_CloneParam.m_UVBeginX = i_UVBeginX;
            m_CloneParam.m_UVBeginY = i_UVBeginY;
            m_CloneParam.m_UVEndX = i_UVEndX;
            m_CloneParam.m_UVEndY = i_UVEndY;

            // Must run before m_goBody is used, because the filter, the renderer and the optional
            // collider below are all added to it.
            prtInitialize(i_Name);

            this.m_MeshFilter = this.m_goBody.AddComponent<MeshFilter>();
            this.m_MeshRenderer = this.m_goBody.AddComponent<MeshRenderer>();
            prvSetupMeshRenderer(this.m_MeshRenderer);

            //---

            // 頂点座標
            Vector3[] _Vertices = new Vector3[]{
                new Vector3( - i_CenterX * i_Width,   i_CenterY * i_Height, 0),
                new Vector3(   (1.0f - i_CenterX) * i_Width,   i_CenterY * i_Height, 0),
                new Vector3( - i_CenterX * i_Width, - (1.0f - i_CenterY) * i_Height, 0),
                new Vector3(   (1.0f - i_CenterX) * i_Width, - (1.0f - i_CenterY) * i_Height, 0),
            };

            // UV座標
            Vector2[] _UVs = new Vector2[]{
                new Vector2(i_UVBeginX, 1 - i_UVBeginY),
                new Vector2(i_UVEndX, 1 - i_UVBeginY),
                new Vector2(i_UVBeginX, 1 - i_UVEndY),
                new Vector2(i_UVEndX, 1 - i_UVEndY)
            };

            // 頂点
            int[] _Tris = new int[] { 0, 3, 2, 3, 0, 1, };

            // Every corner starts opaque white, so the texture shows untinted until colors are
            // set.
            this.m_Colors = new Color[] {
                new Color(1, 1, 1, 1),
                new Color(1, 1, 1, 1),
                new Color(1, 1, 1, 1),
                new Color(1, 1, 1, 1)
            };

            // 最初はダブルバッファで
            this.m_Meshes = new Mesh[2];
            for (int i = 0; i < 2; ++i)
            {
                Mesh _mesh = new Mesh();
                _mesh.name = prvCreateMeshName(i_Name, i);
                // Corners sit around the pivot given by the center rates, with y pointing up. For
                // width 100, height 50 and center 0.5/0.5, the corners are (-50,25), (50,25),
                // (-50,-25) and (50,-25). CenterY 0 puts the pivot on the top edge, so the body
                // hangs below it.
                _mesh.vertices = _Vertices;
                // V is flipped with 1 - v, so the UV begin and end values count from the top of
                // the texture. UVBeginY 0 with UVEndY 0.5 maps the sprite onto the texture's top
                // half.
                _mesh.uv = _UVs;
                _mesh.colors = this.m_Colors;
                // Two triangles, 0-3-2 and 3-0-1. Both wind clockwise seen from negative z, which
                // Unity treats as the front face.
                _mesh.triangles = _Tris;

                this.m_Meshes[i] = _mesh;
            }
            // Mesh 0 is shown first, and it is also the mesh the first color update writes.
            m_CurrentMeshIndex = 0;
            this.m_MeshFilter.sharedMesh = m_Meshes[m_CurrentMeshIndex];

            // マテリアルの作成
            if (null != i_Texture)
            {
                Material _MeshMaterial = new Material(i_Shader);
                _MeshMaterial.mainTexture = i_Texture;
                this.m_MeshRenderer.material = _MeshMaterial;
            }

            //---

            if (i_bAddCollider)
            {
                // The collider uses the displayed mesh, and prvUpdateMeshColor repoints it each
                // time the mesh changes.
                this.m_MeshCollider = this.m_goBody.AddComponent<MeshCollider>();
                this.m_MeshCollider.sharedMesh = this.m_Meshes[m_CurrentMeshIndex];
            }
            else
            {
                // Null means there is no collider. prvUpdateMeshColor checks for it, and
                // stfSafeDestroy skips it.
                this.m_MeshCollider = null;
            }
        }

    /// <summary>
    /// 解放
    /// </summary>
    public sealed override void Release()
        {
            // Clearing the array below, together with stfSafeDestroy nulling each field, makes a
            // second pass over these fields do nothing.
            if (null != m_Meshes)
            {
                int _MeshNum = m_Meshes.Length;
                for (int iI = 0; iI < _MeshNum; ++iI)
                {
                    // Meshes made with new Mesh() are not destroyed along with a game object, so
                    // they are destroyed here explicitly.
                    MmObjectUtil.stfSafeDestroy(ref m_Meshes[iI]);
                }
                m_Meshes = null;
            }
            MmObjectUtil.stfSafeDestroy(ref m_MeshRenderer);
            MmObjectUtil.stfSafeDestroy(ref m_MeshFilter);
            MmObjectUtil.stfSafeDestroy(ref m_MeshCollider);

            m_Colors = null;

            base.Release();
        }

        /// <summary>
        /// 複製
        /// </summary>
        /// <param name="i_Name">名前</param>
        /// <param name="i_bAddCollider">コライダー付属フラグ</param>
        /// <returns>複製品</returns>
        public MmMeshSprite Clone(string i_Name, bool i_bAddCollider)
        {
            // The clone gets its own two meshes, its own material and, if asked, its own collider,
            // because Initialize runs again with the recorded parameters.
            MmMeshSprite _MeshSprite = new MmMeshSprite();
            _MeshSprite.Initialize(
                i_Name,
                m_CloneParam.m_Shader,
                m_CloneParam.m_Texture,
                m_CloneParam.m_Width, m_CloneParam.m_Height, m_CloneParam.m_Z,
                m_CloneParam.m_CenterX, m_CloneParam.m_CenterY,
                m_CloneParam.m_UVBeginX, m_CloneParam.m_UVBeginY,
                m_CloneParam.m_UVEndX, m_CloneParam.m_UVEndY,
                i_bAddCollider
                );
            // Local values are copied, so the clone matches this sprite's placement only relative
            // to its own parent.
            _MeshSprite.m_goBody.transform.localPosition = this.m_goBody.transform.localPosition;
            _MeshSprite.m_goBody.transform.localScale = this.m_goBody.transform.localScale;
            _MeshSprite.m_goBody.transform.localRotation = this.m_goBody.transform.localRotation;

            // Corners are copied entry by entry into the clone's own array, so the two sprites
            // don't share one array.
            _MeshSprite.m_Colors[(int)EMmMeshSpriteColorIndex.LeftTop] = this.m_Colors[(int)EMmMeshSpriteColorIndex.LeftTop];
            _MeshSprite.m_Colors[(int)EMmMeshSpriteColorIndex.RightTop] = this.m_Colors[(int)EMmMeshSpriteColorIndex.RightTop];
            _MeshSprite.m_Colors[(int)EMmMeshSpriteColorIndex.LeftBottom] = this.m_Colors[(int)EMmMeshSpriteColorIndex.LeftBottom];
            _MeshSprite.m_Colors[(int)EMmMeshSpriteColorIndex.RightBottom] = this.m_Colors[(int)EMmMeshSpriteColorIndex.RightBottom];

            _MeshSprite.m_Alpha = this.m_Alpha;
            // The copied colors and alpha reach the clone's mesh only through this update.
            _MeshSprite.prvUpdateMeshColor(_MeshSprite.m_Alpha);

            _MeshSprite.SetFlipX(this.m_bFlipX);
            _MeshSprite.SetFlipY(this.m_bFlipY);

            return _MeshSprite;
        }

        /// <summary>
        /// α値設定
        /// </summary>
        /// <param name="i_Alpha">α値</param>
        public void SetAlpha(float i_Alpha)
        {
            // The alpha comes from the argument, so storing m_Alpha afterwards does not change the
            // result. m_Colors stays unscaled.
            prvUpdateMeshColor(i_Alpha);
            m_Alpha = i_Alpha;
        }

        public float GetAlpha()
        {
            return m_Alpha;
        }

        /// <summary>
        /// カラー設定
        /// </summary>
        /// <param name="i_Colors">カラー配列</param>
        public void SetColors(Color[] i_Colors)
        {
            // Keeps the caller's array itself, not a copy, so later edits to it appear at the next
            // color update. The array needs at least four entries, or the update throws
            // IndexOutOfRangeException.
            m_Colors = i_Colors;
            prvUpdateMeshColor(GetAlpha());   // 頂点カラー更新
        }

        /// <summary>
        /// 個別カラー設定
        /// </summary>
        /// <param name="i_ColLT">左上カラー</param>
        /// <param name="i_ColRT">右上カラー</param>
        /// <param name="i_ColLB">左下カラー</param>
        /// <param name="i_ColRB">右下カラー</param>
        public void SetColors(
            Color? i_ColLT,
            Color? i_ColRT,
            Color? i_ColLB,
            Color? i_ColRB)
        {
            // A null argument leaves that corner unchanged. A single mesh update follows, however
            // many corners changed.
            if (i_ColLT.HasValue)
            {
                m_Colors[(int)EMmMeshSpriteColorIndex.LeftTop] = i_ColLT.Value;
            }
            if (i_ColRT.HasValue)
            {
                m_Colors[(int)EMmMeshSpriteColorIndex.RightTop] = i_ColRT.Value;
            }
            if (i_ColLB.HasValue)
            {
                m_Colors[(int)EMmMeshSpriteColorIndex.LeftBottom] = i_ColLB.Value;
            }
            if (i_ColRB.HasValue)
            {
                m_Colors[(int)EMmMeshSpriteColorIndex.RightBottom] = i_ColRB.Value;
            }
            prvUpdateMeshColor(GetAlpha());   // 頂点カラー更新
        }

        /// <summary>
        /// 色設定
        /// </summary>
        /// <param name="i_r">赤</param>
        /// <param name="i_g">緑</param>
        /// <param name="i_b">青</param>
        public void SetColors(float i_r, float i_g, float i_b)
        {
            // Tints through the material's _Color property rather than the vertex colors, with
            // alpha fixed at 1. Reading renderer.material gives this renderer its own material
            // instance.
            m_MeshRenderer.material.SetColor("_Color", new Color(i_r, i_g, i_b, 1.0f));
        }

        /// <summary>
        /// 左右を反転するか
        /// </summary>
        /// <param name="i_bFlipX">左右を反転させたければtrue</param>
        public void SetFlipX(bool i_bFlipX)
        {
            m_bFlipX = i_bFlipX;
        }

        /// <summary>
        /// 左右を反転しているかどうか
        /// </summary>
        /// <returns>左右を反転しているならtrue</returns>
        public bool IsFlipX()
        {
            return m_bFlipX;
        }

        /// <summary>
        /// 上下を反転するか
        /// </summary>
        /// <param name="i_bFlipY">上下を反転させたければtrue</param>
        public void SetFlipY(bool i_bFlipY)
        {
            m_bFlipY = i_bFlipY;
        }

        /// <summary>
        /// 上下を反転しているかどうか
        /// </summary>
        /// <returns>上下を反転しているならtrue</returns>
        public bool IsFlipY()
        {
            return m_bFlipY;
        }
    }
}
