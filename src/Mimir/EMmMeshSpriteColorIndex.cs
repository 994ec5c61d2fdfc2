/*
 * Numbers a mesh sprite's four corners from 0 to 3, top row first, left before right.
 */
namespace Mimir
{
    /// <summary>
    /// メッシュスプライトの頂点カラー番号 (頂点の並び順)
    /// </summary>
    public enum EMmMeshSpriteColorIndex
    {
        LeftTop = 0,
        /// <summary>
        /// The members after LeftTop count up by one, so reordering them changes each corner's
        /// index.
        /// </summary>
        RightTop,
        LeftBottom,
        RightBottom,
    }
}
