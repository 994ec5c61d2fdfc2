/*
 * Sets up a camera so a fixed design resolution fits the real screen: it compares the two aspect
 * ratios and sizes the orthographic view so the tighter dimension fits exactly. It then applies
 * the clip planes and a solid background clear.
 */
using UnityEngine;

namespace Mimir
{
    /// <summary>
    /// カメラユーティリティ
    /// </summary>
    public static class MmCameraUtil
    {
        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="io_Camera">カメラ</param>
        /// <param name="i_ScreenWidth">画面Width</param>
        /// <param name="i_ScreenHeight">画面Height</param>
        /// <param name="i_Near">カメラ映像の手前のクリッピング座標</param>
        /// <param name="i_Far">カメラ映像の奥のクリッピング座標</param>
        /// <param name="i_BGColor">背景色</param>
        public static void stfInitialize(
            Camera io_Camera,
            uint i_ScreenWidth,
            uint i_ScreenHeight,
            float i_Near,
            float i_Far,
            Color i_BGColor)
        {
            // カメラの描画比率
            float _camera_rate = (float)i_ScreenWidth / (float)i_ScreenHeight;
            float _screen_rate = (float)Screen.width / (float)Screen.height;

            io_Camera.aspect = _screen_rate;
            
            // カメラサイズ
            if (_camera_rate < _screen_rate)
            {
                // Screen wider than the design, so the height fits exactly. Example: 1280x720
                // (1.78) on a 2400x1000 screen (2.4) gives size 360. orthographicSize is half the
                // view height, so the view is 720 high.
                io_Camera.orthographicSize = (float)i_ScreenHeight * 0.5f;
            }
            else
            {
                // Screen narrower or equal, so the width fits. Example: 1280x720 on a 1600x1200
                // screen (1.33) gives 1280/1.33*0.5 = 480, a view 960 high and 1280 wide.
                io_Camera.orthographicSize = ((float)i_ScreenWidth / _screen_rate) * 0.5f;
            }

            // rect
            io_Camera.rect = new Rect(
                0.0f, 0.0f,
                (float)i_ScreenWidth, (float)i_ScreenHeight);

            // その他
            io_Camera.clearFlags = CameraClearFlags.SolidColor;
            io_Camera.nearClipPlane = i_Near;
            io_Camera.farClipPlane = i_Far;
            io_Camera.backgroundColor = i_BGColor;
        }
    }
}
