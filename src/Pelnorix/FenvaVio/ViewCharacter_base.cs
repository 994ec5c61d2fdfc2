/*
 * Shared base for character views: a three-way fade state plus a Z index and a flag that marks
 * when it changed. Subclasses call prtInitialize from their own Initialize and implement hiding,
 * mouth animation, flipping and positioning. Because Execute clears the flag, IsChangeZIndex
 * reports true only between a SetZIndex call and the next Execute.
 */
using UnityEngine;

using Obsadex;
using Mimir;

namespace Pelnorix.FenvaVio
{
    public abstract class ViewCharacter_base : KcIReleasable
    {
        protected enum STATE
        {
            ST_NONE     = 0,
            ST_SHOW     ,
            ST_HIDE     ,
        };

        // Zインデックス
        private float m_zIndex;
        
        private bool m_bChangeZIndex;

        /// <summary>
        /// ST_SHOW and ST_HIDE mean a fade is in progress; subclasses set ST_NONE when it finishes.
        /// </summary>
        protected STATE m_State;

        public abstract void Hide(long i_TimeMS);

        public abstract void ChangeMouthAnimation(string i_Word);
        public abstract void PlayMouthAutoAnimation();
        public abstract void StopMouthAnimation();

        public abstract MmMeshSprite GetMeshSprite();
        public abstract void SetPosX(float i_X);
        public abstract void SetPosY(float i_Y);
        public abstract void FlipX(bool i_bFlipX);

        public ViewCharacter_base()
        {}

        protected void prtInitialize()
        {
            m_State   = STATE.ST_NONE;
            m_zIndex        = 0;
            // Starts set, so the initial Z index of 0 is reported as a change until the first
            // Execute.
            m_bChangeZIndex = true;
        }

        public virtual void Release()
        {}

        public virtual void Execute()
        {
            // Subclasses must call base.Execute, or the Z index flag stays set.
            m_bChangeZIndex = false;
        }

        public void SetZIndex(float i_ZIndex)
        {
            m_zIndex        = i_ZIndex;
            m_bChangeZIndex = true;
        }

        public bool IsChangeZIndex()
        {
            return m_bChangeZIndex;
        }

        public float GetZIndex()
        {
            return m_zIndex;
        }

        public bool IsRunning()
        {
            return (STATE.ST_NONE != m_State );
        }
    }
}
