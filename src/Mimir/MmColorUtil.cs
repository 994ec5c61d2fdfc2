/*
 * Builds Unity Color values from byte channels or from hexadecimal text. Each string variant
 * parses the text as one 32-bit number, masks and shifts out the channel bytes, and passes them to
 * stfCreateColor.
 */
using System;
using UnityEngine;

namespace Mimir
{
    public static class MmColorUtil
    {
        /// <summary>
        /// 色作成
        /// </summary>
        /// <param name="i_R">Redカラー</param>
        /// <param name="i_G">Greenカラー</param>
        /// <param name="i_B">Blueカラー</param>
        /// <param name="i_A">Alpha値</param>
        /// <returns>Colorに分別された色</returns>
        public static Color stfCreateColor(byte i_R, byte i_G, byte i_B, byte i_A)
        {
            // Multiplying by 1/255 maps a byte onto Unity's 0–1 range: 255 gives 1.0, 51 gives 0.2
            // and 0 gives 0.
            float _Mul = (1.0f/255.0f);
            Color _Color = new Color(i_R* _Mul, i_G* _Mul, i_B* _Mul, i_A* _Mul);
            return _Color;
        }

        /// <summary>
        /// RBG色からColor作成
        /// </summary>
        /// <param name="i_RGB">RBG色</param>
        /// <param name="i_Alpha">Alpha値</param>
        /// <returns>Colorに分別された色</returns>
        public static Color stfCreateColorFromRGB(string i_RGB, float i_Alpha)
        {
            // RGBAに変換
            uint _RGB = Convert.ToUInt32(i_RGB, 16);
            // Only the low 24 bits are read, as RRGGBB: "FF8000" gives r 1.0, g 0.502, b 0. The 0
            // passed as alpha is replaced on the next line by i_Alpha, which is already in 0–1.
            // Convert throws FormatException on non-hex text and OverflowException past 32 bits.
            Color _Color = MmColorUtil.stfCreateColor(
                (byte)((_RGB & 0x00FF0000) >> 16),
                (byte)((_RGB & 0x0000FF00) >> 8),
                (byte)(_RGB & 0x000000FF),
                0
            );
            _Color.a = i_Alpha;

            return _Color;
        }

        /// <summary>
        /// RGBA値からColor作成
        /// </summary>
        /// <param name="i_RGBA">RGBA値</param>
        /// <returns>Colorに分別された色</returns>
        public static Color stfCreateColorFromRGBA(string i_RGBA)
        {
            // RGBAに変換
            uint _RGBA = Convert.ToUInt32(i_RGBA, 16);
            // Reads RRGGBBAA: "FF800080" gives r 1.0, g 0.502, b 0, a 0.502. Six-digit text shifts
            // the channels, so "FF8000" reads as r 0, g 1.0, b 0.502, a 0.
            Color _Color = MmColorUtil.stfCreateColor(
                (byte)((_RGBA & 0xFF000000) >> 24),
                (byte)((_RGBA & 0x00FF0000) >> 16),
                (byte)((_RGBA & 0x0000FF00) >> 8),
                (byte)(_RGBA & 0x000000FF)
            );

            return _Color;
        }

        /// <summary>
        /// ARGB値からColor作成
        /// </summary>
        /// <param name="i_ARGB">ARGB値</param>
        /// <returns>Colorに分別された色</returns>
        public static Color stfCreateColorFromARGB(string i_ARGB)
        {
            // ARGBAに変換
            uint _ARGB = Convert.ToUInt32(i_ARGB, 16);
            // Reads AARRGGBB: "80FF8000" gives a 0.502, r 1.0, g 0.502, b 0. Six-digit text leaves
            // the alpha byte at 0, so the color is fully transparent.
            Color _Color = MmColorUtil.stfCreateColor(
                (byte)((_ARGB & 0x00FF0000) >> 16),
                (byte)((_ARGB & 0x0000FF00) >> 8),
                (byte)((_ARGB & 0x000000FF)),
                (byte)((_ARGB & 0xFF000000) >> 24)
            );

            return _Color;
        }
    }
}
