/*
 * Bundles the working state of one run: default parameters, Live2D character models by name, named
 * positions, dependent offsets, a stack of sequence positions, the wait and quake timers, and four
 * views. The constructor creates and initializes every part, Execute advances them in a fixed
 * order once per call, and Release tears them down. The getters return the live objects rather
 * than copies, so callers change the shared state directly.
 */
using System.Collections.Generic;
using Obsadex;

namespace Pelnorix.FenvaVio
{
    //////////////////////////////////////////////
    // 実行時ワーク

    public sealed class RunningWorkParam : KcIReleasable
    {
        public RunningWorkParam( UnityEngine.Camera i_MainCamera, UnityEngine.GameObject i_goParent, Resource i_Resource )
        {
            m_DefaultParam       = new MdlDefaultParam();
            // These containers start empty; other code fills them through the getters.
            m_dicCharacterMapLive2D   = new Dictionary<string, MdlCharacterLive2D>();
            m_dicPosMap          = new Dictionary<string, UnityEngine.Vector2>();
            m_dicDependMap       = new Dictionary<string, FenvaVioMdlDependParam>();
            m_SequenceParamStack = new Stack<SequenceParam>();

            // 通常
            m_CpntWait = new CpntWait();
            // Each part is initialized right after it is created, so every part is ready once the
            // constructor returns.
            m_CpntWait.Initialize();

            m_CpntQuake = new CpntQuake();
            m_CpntQuake.Initialize();

            // VIEW
            m_ViewBG = new ViewBG();
            // The background, overlap and text views attach under i_goParent. The character
            // manager keeps the camera and hands it to each Live2D view it creates, and the
            // overlap and text views also receive i_Resource.
            m_ViewBG.Initialize( i_goParent );

            m_ViewCharacterMan = new ViewCharacterManager();
            m_ViewCharacterMan.Initialize( i_MainCamera );

            m_ViewOverlap = new ViewOverlap();
            m_ViewOverlap.Initialize( i_goParent, i_Resource );

            m_ViewText = new ViewText();
            m_ViewText.Initialize( i_goParent, i_Resource );

            // Starts empty rather than null; Release sets it to null.
            currentActiveCharacterName = string.Empty;
        }

        //////////////////////////////////////////

        public string currentActiveCharacterName { get; set; }

        //////////////////////////////////////////
        #region "KcIReleasable[KcIF_Management.cs]"

        public void Release()
        {
            m_DefaultParam = null;

            // Character models hold their own face and motion maps, so each one is released. The
            // position, depend and stack containers hold nothing with a Release, so they are only
            // dropped.
            Utility.stfReleaseMap<string, MdlCharacterLive2D>( m_dicCharacterMapLive2D, (i_Value)=>{
                i_Value.Release();
            } );
            m_dicCharacterMapLive2D = null;

            m_dicPosMap          = null;
            m_dicDependMap       = null;
            m_SequenceParamStack = null;

            // 通常
            KcObjectUtil.stfSafeRelease<CpntWait>( ref m_CpntWait );
            KcObjectUtil.stfSafeRelease<CpntQuake>( ref m_CpntQuake );

            // VIEW
            KcObjectUtil.stfSafeRelease<ViewBG>( ref m_ViewBG           );
            KcObjectUtil.stfSafeRelease<ViewCharacterManager>( ref m_ViewCharacterMan );
            KcObjectUtil.stfSafeRelease<ViewOverlap>( ref m_ViewOverlap      );
            KcObjectUtil.stfSafeRelease<ViewText>( ref m_ViewText         );

            currentActiveCharacterName = null;
        }

        #endregion
        //////////////////////////////////////////

        public void Execute()
        {
            // 通常
            m_CpntWait.Execute();
            m_CpntQuake.Execute();

            // VIEW
            m_ViewBG.Execute();
            // The views run after both timers have been updated in the same call.
            m_ViewCharacterMan.Execute();
            m_ViewOverlap.Execute();
            m_ViewText.Execute();
        }

        //////////////////////////////////////////

        public MdlDefaultParam GetDefaultParam() { return m_DefaultParam; }
        /// <summary>
        /// Returns the live dictionary, not a copy; models the caller adds here are the ones
        /// Release later frees.
        /// </summary>
        public Dictionary<string, MdlCharacterLive2D> GetCharacterMapLive2D() { return m_dicCharacterMapLive2D; }
        public Dictionary<string, UnityEngine.Vector2>     GetPosMap()      { return m_dicPosMap;    }
        public Dictionary<string, FenvaVioMdlDependParam>     GetDependMap()   { return m_dicDependMap; }
        public Stack<SequenceParam> GetSequenceParamStack() { return m_SequenceParamStack; }

        // 通常
        public CpntWait GetCpntWait()     { return m_CpntWait;     }
        public CpntQuake    GetCpntQuake()    { return m_CpntQuake;    }

        // VIEW
        public ViewBG               GetViewBG()           { return m_ViewBG;           }
        public ViewCharacterManager GetViewCharacterMan() { return m_ViewCharacterMan; }
        public ViewOverlap          GetViewOverlap()      { return m_ViewOverlap;      }
        public ViewText             GetViewText()         { return m_ViewText;         }

        //////////////////////////////////////////

        private MdlDefaultParam                          m_DefaultParam;

        // 各パート
        private Dictionary<string, MdlCharacterLive2D>       m_dicCharacterMapLive2D;
        private Dictionary<string, UnityEngine.Vector2>  m_dicPosMap;
        private Dictionary<string, FenvaVioMdlDependParam>      m_dicDependMap;
        private Stack<SequenceParam>                     m_SequenceParamStack;

        // 通常
        public CpntWait m_CpntWait;
        /// <summary>
        /// These fields are public and also exposed by getters, so both paths reach the same
        /// instance.
        /// </summary>
        public CpntQuake    m_CpntQuake;

        // VIEW
        public ViewBG               m_ViewBG;
        public ViewCharacterManager m_ViewCharacterMan;
        public ViewOverlap          m_ViewOverlap;
        public ViewText             m_ViewText;
    }
}
