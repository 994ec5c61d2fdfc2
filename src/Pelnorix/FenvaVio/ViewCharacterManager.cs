/*
 * Keeps the character views by name and drives them each frame. Execute first checks whether any
 * character reports a z-index change. If one does, every character with a negative z-index is
 * given one above the current maximum and a list ordered by z-index is built. Every character's
 * Execute then runs. Initialize must run first, because it creates the map and stores the camera
 * that is passed to each new Live2D view.
 */
using UnityEngine;
using System.Collections.Generic;
using Obsadex;

namespace Pelnorix.FenvaVio
{
    //////////////////////////////////////////////
    // キャラクター

    public sealed class ViewCharacterManager : KcIReleasable
    {
        public ViewCharacterManager() {}

        //////////////////////////////////////////
        #region "private メソッド"

        private float prvGetMaxZIndex()
        {
            // Starts at 0, so the result is never negative, even when every z-index is below zero.
            float fZIndexMax = 0.0f;

            foreach ( KeyValuePair<string, ViewCharacter_base> refCharacter in m_dicCharacterMap )
            {
                float fZIndex = refCharacter.Value.GetZIndex();

                if ( fZIndexMax <= fZIndex )
                {
                    fZIndexMax = fZIndex;
                }
            }

            return fZIndexMax;
        }
        //////////////////////////////////////////

        private void prvResetAddChildren()
        {
            List<ViewCharacter_base> objCharLst = new List<ViewCharacter_base>();

            foreach ( KeyValuePair<string, ViewCharacter_base> refCharacter in m_dicCharacterMap )
            {
                objCharLst.Add( refCharacter.Value );
            }

            // Ascending by z-index; equal values compare as 0.
            objCharLst.Sort( (i_A, i_B)=>{
                float fIndexA = i_A.GetZIndex();
                float fIndexB = i_B.GetZIndex();

                int iRet = 0;

                if ( fIndexA < fIndexB )
                {
                    iRet = -1;
                }
                else if ( fIndexA > fIndexB )
                {
                    iRet = 1;
                }
                return iRet;
            });
            objCharLst = null;
        }
        #endregion
        //////////////////////////////////////////
        #region "KcIntf_Management[KcIF_Generic.cs]"
        public void Initialize( UnityEngine.Camera i_MainCamera )
        {
            m_ref_MainCamera = i_MainCamera;

            m_dicCharacterMap = new Dictionary<string, ViewCharacter_base>();
        }

        public void Release()
        {
            if ( null != m_dicCharacterMap )
            {
                // Each non-null character view is released before the map is dropped.
                foreach ( KeyValuePair<string, ViewCharacter_base> refCharacter in m_dicCharacterMap )
                {
                    if ( null != refCharacter.Value)
                    {
                        refCharacter.Value.Release();
                    }
                }

                m_dicCharacterMap = null;
            }

            // Only the reference is dropped; the camera itself is not destroyed here.
            m_ref_MainCamera = null;
        }

        //////////////////////////////////////////
        #endregion
        //////////////////////////////////////////
        public void Execute()
        {
            bool bAnyChangeZIndex = false;

            // ZIndexの変更があるかどうか探す
            foreach ( KeyValuePair<string, ViewCharacter_base> refCharacter in m_dicCharacterMap )
            {
                if ( refCharacter.Value.IsChangeZIndex() )
                {
                    bAnyChangeZIndex = true;
                    break;
                }
            }

            // ZIndexの変更があるものがいたら全体をリセットする
            if ( bAnyChangeZIndex )
            {
                float fZIndex = 0.0f;

                foreach ( KeyValuePair<string, ViewCharacter_base> refCharacter in m_dicCharacterMap )
                {
                    fZIndex = refCharacter.Value.GetZIndex();

                    // A negative z-index is replaced by the current maximum plus 1, and that
                    // maximum includes characters already updated in this loop. With two
                    // characters at -1 and no others, the first in dictionary order gets 1 and the
                    // second gets 2.
                    if ( 0.0 > fZIndex )
                    {
                        fZIndex = this.prvGetMaxZIndex() + 1.0f;
                    }

                    refCharacter.Value.SetZIndex( fZIndex );
                }
                this.prvResetAddChildren();
            }

            // execで実態の位置を変更
            foreach ( KeyValuePair<string, ViewCharacter_base> refCharacter in m_dicCharacterMap )
            {
                // Every character runs on each call, whether or not a z-index changed.
                refCharacter.Value.Execute();
            }
        }

        //////////////////////////////////////////

        public void AddLive2D( string i_Name, GreatMan i_TL2DModel )
        {
            // A name already present is ignored, so the first model added under a name is kept.
            if ( m_dicCharacterMap.ContainsKey( i_Name ) ) { return; }

            ViewCharacterLive2D objLive2D = new ViewCharacterLive2D();
            objLive2D.Initialize( i_TL2DModel, m_ref_MainCamera );
            m_dicCharacterMap[i_Name] = objLive2D;
        }

        //////////////////////////////////////////

        public ViewCharacter_base GetFenvaVioViewCharacter( string i_Name )
        {
            // Returns null for an unknown name.
            ViewCharacter_base refViewCharacter = null;

            if ( m_dicCharacterMap.ContainsKey( i_Name ) ) {
                refViewCharacter = m_dicCharacterMap[i_Name];
            }

            return refViewCharacter;
        }

        //////////////////////////////////////////

        public void SetBaseBrightness( float i_Value )
        {
            // Maps -100..100 to a colour multiplier of 0..1: 0 gives 0.5, 100 gives 1.0 and -100
            // gives 0. Nothing clamps the value here, so inputs outside that range give results
            // outside 0..1.
            float fColor = ( ( i_Value / 100f ) + 1 ) / 2;

            foreach ( KeyValuePair<string, ViewCharacter_base> refCharacter in m_dicCharacterMap )
            {
                refCharacter.Value.GetMeshSprite().SetColors( fColor, fColor, fColor );
            }
        }

        //////////////////////////////////////////

        private UnityEngine.Camera m_ref_MainCamera;

        private Dictionary<string, ViewCharacter_base> m_dicCharacterMap; // キャラクターリスト
    }
}
