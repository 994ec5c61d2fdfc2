/*
 * Wraps creation and initialization of a GreatMan model in a pollable object, the counterpart of
 * PelnorixBundleLoader for Live2D assets. Start creates the model under the given parent at once
 * and initializes it with callbacks that set the progress, loaded and error fields read by the
 * getters.
 */
using System;
using Mimir;

using UnityEngine;
using UnityEngine.Events;

namespace Pelnorix
{
    /// <summary>
    /// LoaderのLoad処理を、複雑にさせない状態を目指すクラス
    /// </summary>
    public sealed class PelnorixLive2DLoader
    {
        /// <summary>
        /// Applied uniformly to all three axes of the model in Start.
        /// </summary>
        public const float LIVE2D_MODEL_SCALE = 280f;

        float m_Progress;
        bool m_isLoaded;
        bool m_isError;
        GreatMan m_Model;

        public PelnorixLive2DLoader()
        {
        }

        private void prvOnComplete()
        {
            m_isLoaded = true;
        }

        private void prvOnLoading( float i_Progress )
        {
            m_Progress = i_Progress;
        }

        private void prvOnError()
        {
            m_isError = true;
        }

        public void Start( GameObject io_goParent, String i_AssetName )
        {
            m_isError = false;
            m_isLoaded = false;

            // The model exists from this call, so GetLive2DModel returns it even before IsLoaded
            // turns true.
            m_Model = GreatMan.create( io_goParent );

			m_Model.init(i_AssetName,"-DynaRTex",new Vector3(LIVE2D_MODEL_SCALE, LIVE2D_MODEL_SCALE, LIVE2D_MODEL_SCALE),
				prvOnComplete,
				prvOnLoading,
				prvOnError);
        }

        public float GetProgress()
        {
            return m_Progress;
        }

        public Boolean IsError()
        {
            return m_isError;
        }

        public Boolean IsLoaded()
        {
            return m_isLoaded;
        }

        public GreatMan GetLive2DModel()
        {
            return m_Model;
        }

    }
}
