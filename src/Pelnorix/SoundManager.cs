/* ------------------------------------------------------------------------- */
/* SoundManager.cs
/*
/* サウンド管理
/* ------------------------------------------------------------------------- */
using UnityEngine;

namespace Pelnorix
{
    /// <summary>
    /// Plays clips from a caller-supplied key-to-clip map, creating one GameObject with its own
    /// AudioSource per play under a body object and tracking each by a play ID. The category (BGM,
    /// SE or voice) is recorded only in the object's name prefix, which the stop-all and volume
    /// updates search for. Execute must be called regularly so that finished one-shot sounds are
    /// destroyed.
    /// </summary>
    public sealed class SoundManager : Obsadex.KcIReleasable
    {
        /* ----------------------------------------------------------------- */
        // private
        private const string GAMEOBJECT_NAME = "Sound";
        /// <summary>
        /// Object names are prefix plus play ID, and prvFindTarget matches by substring, so no
        /// prefix may contain another; otherwise stop-all and volume calls would hit both
        /// categories.
        /// </summary>
        private const string GO_NAME_PREFIX_SE    = "SE Inst:";
        private const string GO_NAME_PREFIX_BGM   = "BGM Inst:";
        private const string GO_NAME_PREFIX_VOICE = "VOICE Inst:";

        /* As Reference */
        private System.Collections.Generic.Dictionary<System.String, UnityEngine.AudioClip> m_ref_dicSoundMap;

        /* As ObjectReference */
        private UnityEngine.GameObject m_goBody;

        /* As Dictionary */
        private System.Collections.Generic.Dictionary<System.UInt32, PlayClipParam> m_dicPlayingMap;

        /* As UInt32: Value */
        private System.UInt32 m_PlayIDCount;

        /* As Float: Value */
        private System.Single m_MasterVolumeBGM;
        /// <summary>
        /// The master volume of each category is multiplied into every new play and reapplied to
        /// running sounds by the SetMasterVolume methods.
        /// </summary>
        private System.Single m_MasterVolumeSE;
        private System.Single m_MasterVolumeVoice;

        /* As List: Work */
        private System.Collections.Generic.List<System.UInt32> m_work_vPlayID;

        /* As UInt32: Work */
        private System.UInt32           m_work_ExecCount;

        /* ----------------------------------------------------------------- */
        private sealed class PlayClipParam
        {
            /// <summary>
            /// maxVolume is the per-play percentage divided by 100. It is kept so that volume
            /// changes can be recomputed with a different master.
            /// </summary>
            public PlayClipParam(UnityEngine.GameObject i_goBody, System.Single i_MaxVolume)
            {
                this.goBody = i_goBody;
                this.maxVolume = i_MaxVolume;
            }

            public UnityEngine.GameObject goBody   { get; private set; }
            public System.Single   maxVolume { get; private set; }
        }

        /* ----------------------------------------------------------------- */
        public SoundManager() 
        {
            /* Do nothing */
        }

        /* ----------------------------------------------------------------- */
        private System.UInt32 prvPlaySound(System.String         i_NamePrefix,
                                           System.String         i_Key, 
                                           System.Single       i_MasterVolume,
                                           System.Int64          i_MaxVolume, 
                                           System.Boolean        i_bLoop)
        {
            // An unknown key plays nothing and returns 0. IDs are handed out from 1 upward, so 0
            // serves as the invalid ID.
            if (!m_ref_dicSoundMap.ContainsKey(i_Key))
            {
                /* 無効プレイID返却 */
                return 0;
            }

            System.UInt32 playID = m_PlayIDCount;
            m_PlayIDCount++;

            GameObject go = Utility.stfCreateGameObject(m_goBody, i_NamePrefix + playID.ToString(), Pelnorix.Engine.Z_TYPE.ZERO);
            AudioSource asrc = go.AddComponent<AudioSource>();

            // i_MaxVolume is a percentage: a master of 0.8 and a max of 50 give 0.8 * 0.5 = 0.4.
            // No clamping is done here.
            System.Single playVolume = i_MasterVolume * (i_MaxVolume / 100f); 
                                                                         
            asrc.clip = this.m_ref_dicSoundMap[i_Key];
            asrc.loop = i_bLoop;
            asrc.volume = playVolume;
            asrc.Play();

            // maxVolume holds the max volume rate alone, so a later update multiplies in the master
            // volume in force then.
            this.m_dicPlayingMap[playID] = new PlayClipParam(go, i_MaxVolume / 100f);

            /* PlayIDを返却 */
            return playID;
        }

        /* ----------------------------------------------------------------- */
        private void prvFindTarget(System.String i_FindString)
        {
            // The shared work list is rebuilt on each call, and its contents hold only until the
            // next search or Execute.
            this.m_work_vPlayID.Clear();
            foreach (var kvp in this.m_dicPlayingMap)
            {
                // IndexOf finds the prefix anywhere in the name; the clip key is not part of the
                // name.
                if (0 <= kvp.Value.goBody.name.IndexOf(i_FindString))
                {
                    this.m_work_vPlayID.Add(kvp.Key);
                }
            }
        }

        /* ----------------------------------------------------------------- */
        private void prvStopAll(System.String i_FindString)
        {
            /* 該当PlayIDリストの作成 */
            prvFindTarget(i_FindString);

            /* 該当サウンドを全て停止 */
            foreach(System.UInt32 id in this.m_work_vPlayID)
            {
                // IDs are collected first because Stop removes entries, and removing from the
                // dictionary inside its own foreach would throw.
                Stop(id);
            }
        }

        /* ----------------------------------------------------------------- */
        private void prvUpdateVolume(System.String i_FindString, System.Single i_VolumeRate)
        {
            prvFindTarget(i_FindString);

            AudioSource asrc = null;
            foreach (System.UInt32 id in this.m_work_vPlayID)
            {
                asrc = this.m_dicPlayingMap[id].goBody.GetComponent<AudioSource>();
                // The new volume is the stored max volume rate times the given volume: a master
                // volume, or the master times a fade rate.
                asrc.volume = this.m_dicPlayingMap[id].maxVolume * i_VolumeRate;
            }
        }

        /* ----------------------------------------------------------------- */
        public void Initialize(GameObject i_goParent,
                               System.Collections.Generic.Dictionary<System.String, 
                               AudioClip> i_dicSoundMap,
                               System.Single i_BaseVolumeBGM,
                               System.Single i_BaseVolumeSE,
                               System.Single i_BaseVolumeVoice)
        {
            // The clip map is kept by reference, not copied, so keys added to it later become
            // playable.
            this.m_ref_dicSoundMap = i_dicSoundMap;
            this.m_goBody         = Utility.stfCreateGameObject(i_goParent, GAMEOBJECT_NAME, Engine.Z_TYPE.ZERO);
            this.m_dicPlayingMap   = new System.Collections.Generic.Dictionary<System.UInt32, PlayClipParam>();
            // Starts at 1 because 0 is the invalid ID that prvPlaySound returns for an unknown
            // key.
            m_PlayIDCount          = 1;

            this.m_MasterVolumeBGM   = i_BaseVolumeBGM;
            this.m_MasterVolumeSE    = i_BaseVolumeSE;
            this.m_MasterVolumeVoice = i_BaseVolumeVoice;

            this.m_work_vPlayID = new System.Collections.Generic.List<System.UInt32>();
        }

        /* ----------------------------------------------------------------- */
        public void Release()
        {
            if (null != this.m_dicPlayingMap)
            {
                // Destroy runs for every tracked sound, looping ones included; Unity carries out
                // Object.Destroy at the end of the frame.
                foreach (var playClipParam in this.m_dicPlayingMap)
                {
                    Object.Destroy(playClipParam.Value.goBody);
                }
                this.m_dicPlayingMap = null;
            }

            /* BodyGameObject */
            Mimir.MmObjectUtil.stfSafeDestroy(ref this.m_goBody);

            this.m_work_vPlayID         = null;
            // The clip map belongs to the caller, so only the reference is dropped.
            this.m_ref_dicSoundMap      = null;
        }

        /* ----------------------------------------------------------------- */
        public void Execute()
        {
            // Masking with 0x03 cycles the counter through 1, 2, 3, 0, so the cleanup below runs
            // on every fourth call, starting with the fourth.
            this.m_work_ExecCount = (this.m_work_ExecCount + 1) & 0x03;
            if (this.m_work_ExecCount != 0)
            {
                return;
            }

            /* PlayIDの削除対象をリストアップ */
            this.m_work_vPlayID.Clear();
            foreach (var kvp in this.m_dicPlayingMap)
            {
                AudioSource audioSource = kvp.Value.goBody.GetComponent<AudioSource>();
                // Only non-looping sources that have stopped are removed; a looping sound stays
                // tracked until Stop or a stop-all removes it.
                if (!audioSource.isPlaying && !audioSource.loop)
                {
                    this.m_work_vPlayID.Add(kvp.Key);
                }
            }

            /* 再生されていないクリップを削除する */
            foreach(System.UInt32 playID in this.m_work_vPlayID)
            {
                // Removal goes through Stop after the scan, for the same reason as in prvStopAll.
                Stop(playID);
            }
        }

        /* ----------------------------------------------------------------- */
        public System.UInt32 PlayBGM(System.String      i_Key, 
                                   System.Int64       i_MaxVolume,
                                   System.Boolean      i_bLoop)
        {
            // Returns the play ID to pass to Stop, or 0 when the key is unknown.
            return prvPlaySound(GO_NAME_PREFIX_BGM, i_Key, this.m_MasterVolumeBGM, i_MaxVolume, i_bLoop);
        }

        /* ----------------------------------------------------------------- */
        public System.UInt32 PlaySE(System.String     i_Key,
                                   System.Int64      i_MaxVolume,
                                   System.Boolean      i_bLoop)
        {
            return prvPlaySound(GO_NAME_PREFIX_SE, i_Key, this.m_MasterVolumeSE, i_MaxVolume, i_bLoop);
        }

        /* ----------------------------------------------------------------- */
        public System.UInt32 PlayVoice(System.String     i_Key, 
                                      System.Int64      i_MaxVolume,
                                      System.Boolean      i_bLoop)
        {
            return prvPlaySound(GO_NAME_PREFIX_VOICE, i_Key, this.m_MasterVolumeVoice, i_MaxVolume, i_bLoop);
        }

        /* ----------------------------------------------------------------- */
        public void Stop(System.UInt32 i_PlayID)
        {
            // An unknown or already removed ID, including 0, is ignored.
            if (this.m_dicPlayingMap.ContainsKey(i_PlayID))
            {
                Object.Destroy(this.m_dicPlayingMap[i_PlayID].goBody);
                this.m_dicPlayingMap.Remove(i_PlayID);
            }
        }

        /* ----------------------------------------------------------------- */
        public void StopAllBGM()
        {
            prvStopAll(GO_NAME_PREFIX_BGM);
        }

        /* ----------------------------------------------------------------- */
        public void StopAllSE()
        {
            prvStopAll(GO_NAME_PREFIX_SE);
        }

        /* ----------------------------------------------------------------- */
        public void StopAllVoice()
        {
            prvStopAll(GO_NAME_PREFIX_VOICE);
        }

        /* ----------------------------------------------------------------- */
        public void SetMasterVolumeBGM(System.Single i_Volume)
        {
            // Stores the new master and rescales every BGM already playing to maxVolume * master;
            // BGM started later also uses it.
            this.m_MasterVolumeBGM = i_Volume;

            prvUpdateVolume(GO_NAME_PREFIX_BGM, this.m_MasterVolumeBGM);
        }

        /* ----------------------------------------------------------------- */
        public System.Single GetMasterVolumeBGM()
        {
            return this.m_MasterVolumeBGM;
        }

        /* ----------------------------------------------------------------- */
        public void SetVolumeBGM(System.Single i_Volume)
        {
            // A temporary rate on top of the master, such as a fade: a master of 0.8, a max rate
            // of 0.5 and i_Volume 0.5 give 0.2. The master itself is unchanged, so a BGM started
            // afterwards plays at master * max again.
            prvUpdateVolume(GO_NAME_PREFIX_BGM, this.m_MasterVolumeBGM * i_Volume);
        }

        /* ----------------------------------------------------------------- */
        public void SetMasterVolumeSE(System.Single i_Volume)
        {
            this.m_MasterVolumeSE = i_Volume;

            // Same rescaling as for BGM, applied to sounds with the SE prefix.
            prvUpdateVolume(GO_NAME_PREFIX_SE, this.m_MasterVolumeSE);
        }

        /* ----------------------------------------------------------------- */
        public System.Single GetMasterVolumeSE()
        {
            return this.m_MasterVolumeSE;
        }

        /* ----------------------------------------------------------------- */
        public void SetMasterVolumeVoice(System.Single i_Volume)
        {
            this.m_MasterVolumeVoice = i_Volume;

            // Same rescaling as for BGM, applied to sounds with the voice prefix.
            prvUpdateVolume(GO_NAME_PREFIX_VOICE, this.m_MasterVolumeVoice);
        }

        /* ----------------------------------------------------------------- */
        public System.Single GetMasterVolumeVoice()
        {
            return this.m_MasterVolumeVoice;
        }
    }
}
