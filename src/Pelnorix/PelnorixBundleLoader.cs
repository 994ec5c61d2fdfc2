/*
 * Turns the callback-based AssetBundleLoader into an object that Engine polls each frame. Start
 * launches the load with private callbacks that record progress, completion with the loaded
 * objects, or failure into fields, and the getters only read those fields. GetDatas stays null
 * until IsLoaded is true.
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
    public sealed class PelnorixBundleLoader
    {
        float m_Progress;
        bool m_isLoaded;
        bool m_isError;
        object[] m_oDatas;

        public PelnorixBundleLoader()
        {
        }

        private void prvOnComplete( object[] i_oDatas )
        {
            m_oDatas = i_oDatas;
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

        /// <summary>
        /// Clears the flags before starting, so a reused instance is not reported done or failed
        /// because of its previous load.
        /// </summary>
        public void Start( String i_Url )
        {
            m_isError = false;
            m_isLoaded = false;

            AssetBundleLoader.create().loadAssets( i_Url,
                                                   prvOnComplete,
                                                   prvOnLoading,
                                                   prvOnError,
                                                   false );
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

        public object[] GetDatas()
        {
            return m_oDatas;
        }

    }
}
