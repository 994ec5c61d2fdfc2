// Stand-in for the Live2D plug-in (a renderer): models, motions, poses and physics keep what they are
// given and draw nothing. A motion lasts as long as its .mtn data says ($fps and the longest value list).
using System;
using UnityEngine;

namespace live2d
{
    public static class Live2D
    {
        public const int L2D_RENDER_DRAW_MESH_NOW = 0;
        public const int L2D_RENDER_DRAW_MESH = 1;
        public static void init() { }
    }

    public static class UtSystem
    {
        static long userTime = -1;
        /// <summary>The time set by the game, or the system's until it sets one.</summary>
        public static long getUserTimeMSec() { return userTime < 0 ? Environment.TickCount64 : userTime; }
        public static void setUserTimeMSec(long t) { userTime = t; }
    }

    public abstract class ALive2DModel
    {
        /// <summary>
        /// The canvas width is fixed at 1280 for every model here, whereas the plug-in takes it
        /// from the loaded moc data.
        /// </summary>
        internal float canvasWidth = 1280f;
        public float getCanvasWidth() { return canvasWidth; }
        /// <summary>
        /// The id, value and weight are dropped here; the plug-in stores the value on the model for
        /// its next update and draw.
        /// </summary>
        public void setParamFloat(string id, float value, float weight = 1f) { }
        public void update() { }
        public void draw() { }
    }

    public class Live2DModelUnity : ALive2DModel
    {
        /// <summary>
        /// The moc bytes are never read, so any array, even null, gives a model; the plug-in parses
        /// them.
        /// </summary>
        public static Live2DModelUnity loadModel(byte[] moc) { return new Live2DModelUnity(); }
        public void setTexture(int no, Texture2D texture) { }
        public void setMatrix(Matrix4x4 m) { }
        public int getRenderMode() { return Live2D.L2D_RENDER_DRAW_MESH; }
    }

    public abstract class AMotion
    {
        internal long durationMS;
        internal bool loop;
    }

    public class Live2DMotion : AMotion
    {
        public static Live2DMotion loadMotion(byte[] data)
        {
            Live2DMotion m = new Live2DMotion();
            string text = System.Text.Encoding.UTF8.GetString(data ?? new byte[0]);
            float fps = 30f;
            int frames = 0;
            foreach (string raw in text.Split('\n'))
            {
                string line = raw.Trim();
                if (line.StartsWith("$fps=")) float.TryParse(line.Substring(5), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out fps);
                else if (line.Length > 0 && line[0] != '#' && line[0] != '$' && line.Contains("="))
                    frames = Math.Max(frames, line.Substring(line.IndexOf('=') + 1).Split(',').Length);
            }
            m.durationMS = fps > 0 ? (long)(frames * 1000 / fps) : 0;
            return m;
        }
        public void setLoop(bool loop) { this.loop = loop; }
    }

    public class EyeBlinkMotion
    {
        public void setParam(ALive2DModel model) { }
    }

    public class MotionQueueManager
    {
        AMotion current;
        long startMS;

        public int startMotion(AMotion motion, bool autoDelete)
        {
            current = motion;
            startMS = UtSystem.getUserTimeMSec();
            return 0;
        }
        public bool isFinished()
        {
            if (current == null) return true;
            if (current.loop) return false;
            return UtSystem.getUserTimeMSec() - startMS >= current.durationMS;
        }
        public void updateParam(ALive2DModel model) { }
    }
}

namespace live2d.framework
{
    public class L2DExpressionMotion : AMotion
    {
        public static L2DExpressionMotion loadJson(char[] buf) { return new L2DExpressionMotion(); }
    }

    public class L2DPose
    {
        public static L2DPose load(char[] buf) { return new L2DPose(); }
        public void updateParam(ALive2DModel model) { }
    }

    public class L2DPhysics
    {
        public static L2DPhysics load(byte[] buf) { return new L2DPhysics(); }
        public void updateParam(ALive2DModel model) { }
    }
}
