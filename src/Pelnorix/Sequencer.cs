/*
 * Runs a scripted scenario one frame at a time. It reads command records from scenario loaders,
 * looks up a handler by each record's "cmd" string, and calls that handler every frame until the
 * handler reports it is done. Two queues share the handler signature: a single main entry in
 * m_CurrentEnterFrame that blocks script progress, and a keyed dictionary of asynchronous entries
 * that handlers move themselves into when their "wait" option is false. Jumps and subroutine calls
 * replace m_CurrentSequence, and subroutine calls push the caller onto a stack in the running work
 * object, which is popped on subroutine_end or at the end of a command list. Initialize must run
 * before Execute, Execute is called once per frame until it returns false, and Release stops all
 * sound and drops the references.
 */
using System;
using System.Collections.Generic;
using Pelnorix.FenvaVio;
using Obsadex;
using Mimir;
using UnityEngine;

namespace Pelnorix
{
    public sealed class Sequencer : KcIReleasable
    {
        /// <summary>
        /// Tells a handler which queue is calling it: Execute passes MAIN with ID 0 for the main
        /// entry, and prvExecAsyncEnterFrame passes ASYNC_SUB with the entry's key in
        /// m_dicAsyncEnterFrame.
        /// </summary>
        public enum EXEC_OWNER
        {
            MAIN,       // メインキュー
            ASYNC_SUB,  // 非同期サブキュー
        }

        private enum LAYER
        {
            BG,         ///< BG レイヤー
            CHAR,       ///< キャラクター レイヤー
            OVERLAP,    ///< オーバーラップ レイヤー
            TEXT,       ///< テキスト レイヤー
            MOVIE_CLIP, ///< ムービークリップ レイヤー
            INPUT,      ///< 入力レイヤー
            MAX,
        }

        /// <summary>
        /// Contract for every command handler: return true to be called again next frame with the
        /// same parameter object, or false when the command has finished. Handlers keep their
        /// progress between calls in io_EFParam.workExecRunCount and io_EFParam.workTempObject; the
        /// multi-frame commands step from 0 to 10 to 20.
        /// </summary>
        public delegate bool dgExec(
            EnterFrameParam io_EFParam,
            EXEC_OWNER      i_Owner,
            uint            i_ID
        );

        /// <summary>
        /// Parent object that canvas_show activates or deactivates and under which quake looks up
        /// the objects it shakes by name.
        /// </summary>
        GameObject                 m_ref_goParent;
        bool                       m_bEnableInput = true;
        /// <summary>
        /// Maps a script command name to its handler; prvParseNextCommand logs and skips any
        /// command whose name is not a key here.
        /// </summary>
        Dictionary<string, dgExec> m_dicExecFuncNameMap;

        /// <summary>
        /// Supplies scenarios, backgrounds, models and sounds; Release only drops this reference
        /// and does not release the resource itself.
        /// </summary>
        FenvaVio.Resource   m_ref_SeqResource;
        SequenceParam    m_CurrentSequence;     // current シナリオの進行情報を持つ
        EnterFrameParam  m_CurrentEnterFrame;   // メインキューの enterFrame 情報
        uint             m_AsyncEnterFrameIndex;    // 非同期キューの enterFrame 情報の共通ID
        /// <summary>
        /// Commands that run without blocking the script, keyed by the value m_AsyncEnterFrameIndex
        /// had when each was added. An entry is removed once its handler returns false, or when an
        /// exclusive command is parsed that lists its cmd name.
        /// </summary>
        Dictionary<uint, EnterFrameParam> m_dicAsyncEnterFrame;

        RunningWorkParam m_RunningWork;  // 実行中のワークの情報を持つ

        /// <summary>
        /// Set by prvExecTEXT when input arrives and kept across commands, so the following text
        /// and r commands are also skipped; prvParseNextCommand clears it only when it parses some
        /// other known command.
        /// </summary>
        bool m_bSkipText;

        SoundManager  m_SoundManager;
        /// <summary>
        /// Scratch key list shared by prvDeleteAsyncEnterFrame and prvExecAsyncEnterFrame and
        /// cleared at the start of each, so removals can happen after enumeration ends.
        /// </summary>
        List<uint>  m_work_vAsyncKey;

        /// <summary>
        /// Builds the per-instance handler table, and the static exclusion table while that is
        /// still null. The queues, sound manager and sequence are not created here, so Initialize
        /// has to run before Execute.
        /// </summary>
        public Sequencer()
        {
            if (null == m_dicExecFuncNameMap)
            {
                m_dicExecFuncNameMap = new Dictionary<string, dgExec>();
                m_dicExecFuncNameMap["label"]                 = prvExecLABEL;
                m_dicExecFuncNameMap["name_area"]             = prvExecNAME_AREA;
                m_dicExecFuncNameMap["text"]                  = prvExecTEXT;
                m_dicExecFuncNameMap["engine_init_bg"]        = prvExecENGINE_INIT_BG;
                m_dicExecFuncNameMap["engine_init_bgm"]       = prvExecENGINE_INIT_BGM;
                m_dicExecFuncNameMap["engine_init_overlap"]   = prvExecENGINE_INIT_OVERLAP;
                m_dicExecFuncNameMap["engine_init_subroutine"]= prvExecENGINE_INIT_SUBROUTINE;
                m_dicExecFuncNameMap["pos_new"]               = prvExecPOS_NEW;
                m_dicExecFuncNameMap["depend_offset_pos"]     = prvExecDEPEND_OFFSET_POS;
                m_dicExecFuncNameMap["overlap_fadein"]        = prvExecOVERLAP_FADEIN;
                m_dicExecFuncNameMap["overlap_fadeout"]       = prvExecOVERLAP_FADEOUT;
                m_dicExecFuncNameMap["jump"]                  = prvExecJUMP;
                m_dicExecFuncNameMap["subroutine"]            = prvExecSUBROUTINE;
                m_dicExecFuncNameMap["subroutine_end"]        = prvExecSUBROUTINE_END;
                m_dicExecFuncNameMap["wait"]                  = prvExecWAIT;
                m_dicExecFuncNameMap["cm"]                    = prvExecCM;
                m_dicExecFuncNameMap["l"]                     = prvExecL;
                m_dicExecFuncNameMap["r"]                     = prvExecR;
                m_dicExecFuncNameMap["msg_window_hide"]       = prvExecMSG_WINDOW_HIDE;
                m_dicExecFuncNameMap["bg"]                    = prvExecBG;
                m_dicExecFuncNameMap["l2d_chara_new"]         = prvExecL2D_CHARA_NEW;
                m_dicExecFuncNameMap["l2d_chara_face"]        = prvExecL2D_CHARA_FACE;
                m_dicExecFuncNameMap["l2d_chara_motion"]      = prvExecL2D_CHARA_MOTION;
                m_dicExecFuncNameMap["l2d_chara_show"]        = prvExecL2D_CHARA_SHOW;
                m_dicExecFuncNameMap["l2d_chara_mod_face"]    = prvExecL2D_CHARA_MOD_FACE;
                m_dicExecFuncNameMap["l2d_chara_mod_motion"]  = prvExecL2D_CHARA_MOD_MOTION;
                m_dicExecFuncNameMap["l2d_chara_hide"]        = prvExecL2D_CHARA_HIDE;
                m_dicExecFuncNameMap["cc_z"]                  = prvExecCC_Z;
                m_dicExecFuncNameMap["cc_move_pos"]           = prvExecCC_MOVE_POS;
                m_dicExecFuncNameMap["cc_move_x"]             = prvExecCC_MOVE_X;
                m_dicExecFuncNameMap["cc_bright"]             = prvExecCC_BRIGHT;
                m_dicExecFuncNameMap["quake"]                 = prvExecQUAKE;
                m_dicExecFuncNameMap["bgm_play"]              = prvExecBGM_PLAY;
                m_dicExecFuncNameMap["bgm_stop"]              = prvExecBGM_STOP;
                m_dicExecFuncNameMap["se_play"]               = prvExecSE_PLAY;
                m_dicExecFuncNameMap["se_stop"]               = prvExecSE_STOP;
                m_dicExecFuncNameMap["voice_play"]            = prvExecVOICE_PLAY;
                m_dicExecFuncNameMap["voice_stop"]            = prvExecVOICE_STOP;
                m_dicExecFuncNameMap["canvas_show"]           = prvExecCANVAS_SHOW;
            }

            // Each entry lists the command names whose pending asynchronous entries are dropped
            // when the key command is parsed. Because both BGM commands are listed, a new bgm_play
            // or bgm_stop stops an older non-waiting BGM fade from being driven before the new
            // command starts.
            if (null == mst_oExclusionCommandMap)
            {
                mst_oExclusionCommandMap = new Dictionary<string, string[]>();
                mst_oExclusionCommandMap["bgm_play"] = new string[] { "bgm_play", "bgm_stop" };
                mst_oExclusionCommandMap["bgm_stop"] = new string[] { "bgm_play", "bgm_stop" };
            }

            m_AsyncEnterFrameIndex = 0;
        }

        static Dictionary<string, string[]> mst_oExclusionCommandMap = null;


        /// <summary>
        /// Loads the command at m_CurrentSequence.index into m_CurrentEnterFrame and returns true.
        /// It returns false only when the command list is exhausted and no caller sequence is left
        /// on the stack. It does not run the command; Execute's loop does that on its next pass.
        /// </summary>
        private bool prvParseNextCommand()
        {
            // The scenario key must be in scenarioMap and the command pack must hold a "cmd_list"
            // list, or this lookup throws.
            ScenarioLoader                 oLoader = m_ref_SeqResource.scenarioMap[ m_CurrentSequence.scenarioKey ];
            Dictionary<string, object>     oCmdPack = oLoader.GetCmdPack();
            List<object>                   vCmdList = oCmdPack["cmd_list"] as List<object>;

            bool  bRes = false;

            m_CurrentEnterFrame.Reset();
            if (m_CurrentSequence.index < vCmdList.Count) {
                Dictionary<string, object>     oCmd = vCmdList[ m_CurrentSequence.index ] as Dictionary<string, object>;
                string                         sCmdName = oCmd[ "cmd" ] as string;

                MmLogUtil.stfDebugLog( ">>> " + sCmdName );

                // Options of a known command are resolved against the sequence's arguments here,
                // so placeholders are substituted once, before the handler's first call.
                if (false != m_dicExecFuncNameMap.ContainsKey(sCmdName)) {
                    m_CurrentEnterFrame.cmd          = sCmdName;
                    m_CurrentEnterFrame.dicOption    = prvParseOptionParam( oCmd["opt"] as Dictionary<string, object>, m_CurrentSequence.argv );
                    m_CurrentEnterFrame.funcExec     = m_dicExecFuncNameMap[ sCmdName ];

                    // Exclusion runs at parse time, before the new command executes even once, so
                    // a pending asynchronous BGM fade is dropped as soon as the next BGM command
                    // is reached, whether or not that command waits.
                    prvCheckAndDeleteExclusionCommand( sCmdName );

                    // Only text and r keep a pending skip; any other known command ends it, so one
                    // skip carries through a run of text and line-break commands.
                    if (   "text" != sCmdName
                        && "r" != sCmdName)
                    {
                        m_bSkipText = false;
                    }
                } else {
                    MmLogUtil.stfDebugLog( "[PelnorixSequencer::prvParseNextCommand] 不明なコマンド -> "+sCmdName );

                    // An unknown command is stepped over here, and the true result lets Execute's
                    // loop go on to the next command in the same frame.
                    m_CurrentSequence.index++;
                }

                bRes = true;
            } else {
                // Reaching the end of a subroutine's list resumes the caller. The caller's index
                // still points at its subroutine command, so it is advanced by one: a caller
                // paused at index 7 continues from index 8.
                if (0 < m_RunningWork.GetSequenceParamStack().Count) {
                    Stack<SequenceParam>  oStack = m_RunningWork.GetSequenceParamStack();

                    m_CurrentSequence = oStack.Pop();
                    m_CurrentSequence.index++;
                    bRes = true;
                }
            }

            return bRes;
        }


        private void prvCheckAndDeleteExclusionCommand( string i_Cmd )
        {
            if (mst_oExclusionCommandMap.ContainsKey( i_Cmd ))
            {
                // この命令と排他するコマンドがある

                string[] sExclusionCmd = mst_oExclusionCommandMap[ i_Cmd ];

                foreach (string sCmd in sExclusionCmd)
                {
                    prvDeleteAsyncEnterFrame( sCmd );
                }
            }
        }


        /// コマンドパックの生オプション群から実行時パラメータ群へパースする
        private Dictionary<string, object> prvParseOptionParam( Dictionary<string, object> i_dicSrc, List<object> i_vArg )
        {
            Dictionary<string, object> dicRes = null;

            // Only sequences entered through subroutine with p1, p2... options carry argv.
            // Otherwise the source dictionary is returned as is and shared with the command pack
            // rather than copied.
            if (   null != i_vArg
                && 0 < i_vArg.Count )
            {
                // A copy is made so that substitution writes into a fresh dictionary and the
                // loaded command pack keeps its placeholders for later calls.
                dicRes = new Dictionary<string, object>( i_dicSrc );

                string                            sTypeKey = null;

                foreach (KeyValuePair<string, object>  oPair in i_dicSrc) {
                    if (!(oPair.Value is string)) {
                        continue;
                    }

                    // Only string values that have a companion "<key>_type_of" entry are
                    // substituted. The companion holds the target type as a number stored as a
                    // long.
                    sTypeKey = oPair.Key+"_type_of";
                    if (!dicRes.ContainsKey( sTypeKey )) {
                        continue;
                    }

                    // Iterating the source while writing to the copy avoids changing the
                    // dictionary being enumerated.
                    dicRes[ oPair.Key ] = prvReplaceFromArgv( (CmdPack.FMT_CMD_OPT_TYPE)(uint)((long)dicRes[sTypeKey]), oPair.Value as string, i_vArg );

                }
            } else {
                dicRes = i_dicSrc;
            }

            return dicRes;
        }


        private object prvReplaceFromArgv( CmdPack.FMT_CMD_OPT_TYPE i_Type, string i_Src, List<object> i_vArg )
        {
            string       sDest = i_Src;
            int          iArgNumResult = -1;
            int          iArgNumStrPos = -1;
            object       val = null;

            while (true) {
                // Each pass searches from the start again, so tokens are handled left to right as
                // earlier ones disappear.
                iArgNumStrPos = sDest.IndexOf( "?@" );
                if (0 > iArgNumStrPos) {
                    val = Utility.stfGetTypedValue( i_Type, sDest, "Pelnorix.Sequencer::prvReplaceFromArgv" );
                    break;
                }

                int          iArgNumBegin = iArgNumStrPos + "?@".Length;
                // The number runs up to the next '?' or to the end of the string; for "x?@3" the
                // number text is "3".
                int          iArgNumEnd = sDest.IndexOf( "?", iArgNumBegin );
                if (0 > iArgNumEnd) {
                    iArgNumEnd = sDest.Length;
                }

                // int.Parse throws on non-digit text between the markers, so a malformed token
                // ends the command parse with an exception.
                iArgNumResult = int.Parse( sDest.Substring( iArgNumBegin, iArgNumEnd - iArgNumBegin ) );
                // Numbers are 1-based. Zero, a negative number, or one larger than the argument
                // count throws; with two arguments only 1 and 2 are valid.
                if (0 >= iArgNumResult) {
                    throw new Exception( "[PelnorixSequencer::prvReplaceFromArgv] 不正な置き換え番号 no -> "+iArgNumResult+" 元文字列 -> "+i_Src );
                }
                if (iArgNumResult > i_vArg.Count) {
                    throw new Exception( "[PelnorixSequencer::prvReplaceFromArgv] 置き換え番号が引数の数より大きい no -> "+iArgNumResult+" 引数の数 -> "+i_vArg.Count+" 元文字列 -> "+i_Src );
                }

                // Replace swaps every occurrence of the token as written, with or without its
                // closing '?', at once. The loop ends when no "?@" remains. An argument that itself
                // contains "?@" is scanned again.
                string       sToken = sDest.Substring( iArgNumStrPos, Math.Min( iArgNumEnd + 1, sDest.Length ) - iArgNumStrPos );
                sDest = sDest.Replace( sToken, i_vArg[iArgNumResult-1] as string );
            }

            return val;
        }


        /// <summary>
        /// Stores a new EnterFrameParam built from the given one, rather than the given object
        /// itself, because Execute resets and reuses the main entry once its handler returns false.
        /// </summary>
        void prvAddAsyncEnterFrame( EnterFrameParam io_EFParam )
        {
            m_dicAsyncEnterFrame[ m_AsyncEnterFrameIndex ] = new EnterFrameParam( io_EFParam );

            // The counter only grows, so each added entry gets a key different from those added
            // before it until the uint wraps.
            m_AsyncEnterFrameIndex++;
        }


        /// <summary>
        /// Matching entries are collected first, then nulled and removed after the loop. Changing
        /// the dictionary while enumerating Keys would invalidate the enumerator.
        /// </summary>
        void prvDeleteAsyncEnterFrame( string i_Cmd )
        {
            Dictionary<uint, EnterFrameParam>.KeyCollection   oCollecion = m_dicAsyncEnterFrame.Keys;
            EnterFrameParam                                   oEF = null;

            m_work_vAsyncKey.Clear();

            foreach (uint l_ID in oCollecion) {
                oEF = m_dicAsyncEnterFrame[ l_ID ];
                // Matching is on the command name stored in each entry, which prvParseNextCommand
                // set from the script's "cmd" value.
                if (i_Cmd == oEF.cmd)
                {
                    m_work_vAsyncKey.Add( l_ID );
                }
            }

            foreach (uint l_ID in m_work_vAsyncKey) {
                m_dicAsyncEnterFrame[ l_ID ] = null;
                m_dicAsyncEnterFrame.Remove( l_ID );
            }
        }


        /// <summary>
        /// Runs every queued asynchronous entry once per frame, passing ASYNC_SUB and the entry's
        /// key. Entries whose handler returns false, and null slots, are collected and removed
        /// after the loop, because removing during enumeration of Keys would invalidate it.
        /// </summary>
        void prvExecAsyncEnterFrame()
        {
            Dictionary<uint, EnterFrameParam>.KeyCollection   oCollecion = m_dicAsyncEnterFrame.Keys;
            bool                                              bCanRemove = false;
            EnterFrameParam                                   oEFParam = null;

            m_work_vAsyncKey.Clear();

            foreach (uint l_ID in oCollecion) {
                bCanRemove = true;

                oEFParam = m_dicAsyncEnterFrame[ l_ID ];
                // A null slot is treated as finished and removed.
                if (null != oEFParam) {
                    if (oEFParam.funcExec(
                            oEFParam,
                            EXEC_OWNER.ASYNC_SUB,
                            l_ID
                    )){
                        bCanRemove = false;
                    }
                }

                if (bCanRemove) {
                    m_work_vAsyncKey.Add(l_ID);
                }
            }

            foreach (uint l_ID in m_work_vAsyncKey) {
                m_dicAsyncEnterFrame.Remove( l_ID );
            }
        }


        /// <summary>
        /// Reads the "&lt;key&gt;_is_default" flag that dicOption holds next to an option; the
        /// entry must exist and be a bool, or the indexer or the cast throws. BG, overlap and BGM
        /// commands use it to decide whether an engine-wide default time replaces the option value.
        /// </summary>
        bool prvPPIsDefaultValue( Dictionary<string, object> i_dicMap, string i_Key )
        {
            string                 sIsDefaultKey = i_Key + "_is_default";

            return (bool)i_dicMap[ sIsDefaultKey ];
        }


        /// <summary>
        /// Shared first step of the multi-frame commands. It advances the step counter to
        /// i_NextRunCount and reads the wait option, where null keeps i_bWaitDefaultValue. When
        /// waiting is off, it queues the command asynchronously and returns true, which tells the
        /// caller to return false so the main queue moves on.
        /// </summary>
        bool prvPPCheckAndAddAsyncEnterFrame(
            EnterFrameParam i_EFParam,
            uint            i_NextRunCount,
            string          i_WaitKey,
            bool            i_bWaitDefaultValue,
            string          i_DebugMsg
        )
        {
            Dictionary<string, object>     dicOption = i_EFParam.dicOption;
            bool                           bRes = false;
            bool                           bWait = i_bWaitDefaultValue;

            // The counter is set before the command is queued, so the asynchronous entry starts at
            // the next step and does not repeat the wait check. A blocking command reaches that
            // step on the next frame.
            i_EFParam.workExecRunCount = i_NextRunCount;
            if (null != dicOption[ i_WaitKey ]) {
                bWait = (bool)dicOption[ i_WaitKey ];
            }

            // For example, wait=false on a bg command queues it at step 10. The queued entry runs
            // its step 10 later in this same Execute call, and the main script parses its next
            // command on the following call.
            if (!bWait) {
                MmLogUtil.stfDebugLog( "!!! "+i_DebugMsg+" 非同期へ" );
                prvAddAsyncEnterFrame( i_EFParam );
                bRes = true;
            }

            return bRes;
        }


        /// <summary>
        /// Looks up a position registered by pos_new; an unknown name is logged and gives (0, 0),
        /// so the command still runs.
        /// </summary>
        Vector2 prvPPGetPos( string i_PosKey, string i_DbgCmdName )
        {
            Dictionary<string, Vector2>     dicPosMap = m_RunningWork.GetPosMap();

            if (!dicPosMap.ContainsKey( i_PosKey )) {
                MmLogUtil.stfDebugLog( "XXX Error. "+i_DbgCmdName+" 位置名が不正 pos="+i_PosKey );
                return new Vector2();
            }
            
            return dicPosMap[ i_PosKey ];
        }


        /// <summary>
        /// Returns the offset record for a name, creating and storing an empty one on first use, so
        /// depend_offset_pos can set fields without checking whether the record exists.
        /// </summary>
        FenvaVioMdlDependParam prvPPChoiceDependParam( string i_Name )
        {
            Dictionary<string, FenvaVioMdlDependParam>   dicDependMap = m_RunningWork.GetDependMap();
            FenvaVioMdlDependParam                       oDependParam = null;

            if (dicDependMap.ContainsKey( i_Name )) {
                oDependParam = dicDependMap[ i_Name ];
            } else {
                oDependParam = new FenvaVioMdlDependParam();
                dicDependMap[ i_Name ] = oDependParam;
            }

            return oDependParam;
        }


        /// <summary>
        /// Sets up per-run state: running work, the main entry and an empty asynchronous queue, the
        /// sound manager with the resource's base volumes, and a sequence at index 0 of
        /// startScenarioKey with no arguments.
        /// </summary>
        public void Initialize( Camera i_MainCamera, GameObject i_goParent, FenvaVio.Resource i_Res )
        {
            m_ref_goParent    = i_goParent;
            m_ref_SeqResource = i_Res;

            m_RunningWork   = new RunningWorkParam(
                i_MainCamera,
                i_goParent,
                i_Res
            );

            m_CurrentEnterFrame = new EnterFrameParam( null );
            m_dicAsyncEnterFrame = new Dictionary<uint, EnterFrameParam>();

            m_SoundManager = new SoundManager();
            m_SoundManager.Initialize(
                i_goParent,
                i_Res.soundMap,
                i_Res.baseVolumeBGM,
                i_Res.baseVolumeSE,
                i_Res.baseVolumeVoice
            );

            m_CurrentSequence = new SequenceParam(
                m_ref_SeqResource.startScenarioKey,
                0,
                null
            );

            m_work_vAsyncKey = new List<uint>();

            MmLogUtil.stfDebugLog( ">>>>>>>>> アルバート起動！ -> "+m_ref_SeqResource.startScenarioKey );
        }


        /// <summary>
        /// Stops SE, voice and BGM before releasing the sound manager so nothing keeps playing,
        /// then drops references. Execute must not be called afterwards because the queues are
        /// null.
        /// </summary>
        public void Release()
        {
            m_CurrentEnterFrame    = null;
            m_dicAsyncEnterFrame   = null;
            m_CurrentSequence      = null;

            KcObjectUtil.stfSafeRelease( ref m_RunningWork );

            if (null != m_SoundManager) {
                m_SoundManager.StopAllSE();
                m_SoundManager.StopAllVoice();
                m_SoundManager.StopAllBGM();
            }
            KcObjectUtil.stfSafeRelease( ref m_SoundManager );

            m_dicExecFuncNameMap         = null;
            m_work_vAsyncKey             = null;
            m_ref_SeqResource            = null;
            m_ref_goParent               = null;
        }


        /// 実行
        /// @return falseを返したら終了
        public bool Execute()
        {
            // Runs one frame. The loop lets a newly parsed command run in the same frame it is
            // read and skips unknown commands. It stops after one main handler call: a true result
            // keeps the command for the next frame, and a false result advances the index. It
            // returns false once the script and every caller sequence are exhausted; the
            // asynchronous queue is then not run, but running work and sound still update.
            bool  bRes = true;

            while (true) {
                // メインキュー実行
                if (null != m_CurrentEnterFrame.funcExec) {
                    // Step counts and handler are kept when the handler returns true, so the next
                    // Execute call resumes the same command at the step it recorded.
                    if (m_CurrentEnterFrame.funcExec( m_CurrentEnterFrame, EXEC_OWNER.MAIN, 0 )) {
                        break;
                    }
                    // Advancing after a handler finishes also moves past a jump target or a
                    // returned-to subroutine call, because those handlers leave index at the
                    // label_map position or at the calling command.
                    m_CurrentEnterFrame.Reset();
                    m_CurrentSequence.index++;
                    break;
                }
                // Reached when the main entry has no handler; after a successful parse, the loop
                // comes back to run the loaded handler.
                if (!prvParseNextCommand()) {
                    MmLogUtil.stfDebugLog( ">>>>>>>>> アルバート終了！" );
                    bRes = false;
                    break;
                }
            }

            // 非同期キュー実行
            if (bRes) {
                // Asynchronous entries run after the main entry, so a command moved there in this
                // call gets its first real step in the same frame.
                prvExecAsyncEnterFrame();
            }

            // These updates run every frame, including the last one, so fades and views started by
            // handlers keep advancing.
            m_RunningWork.Execute();
            m_SoundManager.Execute();

            return bRes;
        }

        /// <summary>
        /// Draws a background. Step 0 handles the wait option, step 10 starts the change, and step
        /// 20 waits while the background view reports running. A missing or unknown storage name
        /// ends the command at step 10 without a change.
        /// </summary>
        private bool prvExecBG( EnterFrameParam io_EFParam, EXEC_OWNER i_Owner, uint i_ID )
        {
            Dictionary<string, object>     dicOption = io_EFParam.dicOption;
            bool                           bRes = true;

            switch (io_EFParam.workExecRunCount) {
                case 0:
                    if (prvPPCheckAndAddAsyncEnterFrame( io_EFParam, 10, "wait", true, "BG" )) {
                        bRes = false;
                    }
                    break;

                case 10:
                    MmLogUtil.stfDebugLog(">>>> BG 描画");
                    string     sStorageName = null;
                    string     sMethodName = null;
                    long       lUseTime = 0;
                    if (null != dicOption[ "storage" ]) {
                        sStorageName = dicOption[ "storage" ] as string;
                    }
                    if (null != dicOption[ "method" ]) {
                        sMethodName = dicOption[ "method" ] as string;
                    }
                    if (null != dicOption[ "time" ]) {
                        lUseTime = (long)dicOption[ "time" ];
                    }
                    // When the option time was left at its default and engine_init_bg set a
                    // crossfade time, that value wins. For example, a default time with an engine
                    // crossfade of 500 gives 500, while an explicit time of 300 stays 300.
                    if (prvPPIsDefaultValue( dicOption, "time" ) && m_RunningWork.GetDefaultParam().isSetBgCrossFadeTime()) {
                        lUseTime = m_RunningWork.GetDefaultParam().bgCrossFadeTime;
                        MmLogUtil.stfDebugLog( "### BG デフォルト値使用 time="+lUseTime );
                    }

                    // Negative times are clamped to 0 before reaching the view.
                    if (0 > lUseTime) {
                        lUseTime = 0;
                    }

                    Dictionary<string, Texture2D>     dicTex = m_ref_SeqResource.imgBGMap;
                    if (null != sStorageName && dicTex.ContainsKey( sStorageName )) {
                        m_RunningWork.GetViewBG().Change( dicTex[sStorageName], sMethodName, lUseTime );

                        io_EFParam.workExecRunCount = 20;
                    } else {
                        bRes = false;
                    }
                    break;

                case 20:
                    if (!m_RunningWork.GetViewBG().IsRunning()) {
                        bRes = false;
                    }
                    break;
            }

            return bRes;
        }



        #region イージング

        /// <summary>
        /// A struct copied by value. It is boxed into workTempObject once and unboxed on each
        /// frame, which works because nothing changes it after Initialize; changes made to an
        /// unboxed copy would not be seen on the next frame.
        /// </summary>
        private struct EasingParam
        {
            public MmMeshSprite   body     { get; private set; }
            public float          from     { get; private set; }
            public float          to       { get; private set; }
            public long           beginTimeMS  { get; private set; }
            public long           execTimeMS  { get; private set; }
            public Func<float, float>  funcEase  { get; private set; }

            public void Initialize( MmMeshSprite io_Body, float i_From, float i_To, long i_ExecTimeMS, Func<float, float> i_funcEase )
            {
                body    = io_Body;
                from    = i_From;
                to      = i_To;
                // The start time is taken when the param is built at step 10, so the move is timed
                // from that frame.
                beginTimeMS = KcTimeUtil.stfGetNowMS();
                execTimeMS = i_ExecTimeMS;
                funcEase = i_funcEase;
            }
        }

        /// <summary>
        /// Shared by all instances and filled on first use; names not in the table fall back to
        /// linear.
        /// </summary>
        static Dictionary<string, Func<float, float> > mst_dicEasingMap = null;

        /// <summary>
        /// Returns the easing function for a short name such as "qdo" or "bci". Each name maps to
        /// the in, in-out, out or out-in variant of one curve family.
        /// </summary>
        Func<float, float> prvPPCC_GetEasingFunction( string i_Ease )
        {
            if (null == mst_dicEasingMap) {
                mst_dicEasingMap = new Dictionary<string, Func<float, float>>();
                mst_dicEasingMap.Add( "line", KcEaseLinear.stfEaseNone );
                mst_dicEasingMap.Add( "qdi", KcEaseQuadratic.stfEaseIn );
                mst_dicEasingMap.Add( "qdio", KcEaseQuadratic.stfEaseInOut );
                mst_dicEasingMap.Add( "qdo", KcEaseQuadratic.stfEaseOut );
                mst_dicEasingMap.Add( "qdoi", KcEaseQuadratic.stfEaseOutIn );
                mst_dicEasingMap.Add( "cbi", KcEaseCubic.stfEaseIn );
                mst_dicEasingMap.Add( "cbio", KcEaseCubic.stfEaseInOut );
                mst_dicEasingMap.Add( "cbo", KcEaseCubic.stfEaseOut );
                mst_dicEasingMap.Add( "cboi", KcEaseCubic.stfEaseOutIn );
                mst_dicEasingMap.Add( "qiti", KcEaseQuint.stfEaseIn );
                mst_dicEasingMap.Add( "qitio", KcEaseQuint.stfEaseInOut );
                mst_dicEasingMap.Add( "qito", KcEaseQuint.stfEaseOut );
                mst_dicEasingMap.Add( "qitoi", KcEaseQuint.stfEaseOutIn );
                mst_dicEasingMap.Add( "qati", KcEaseQuart.stfEaseIn );
                mst_dicEasingMap.Add( "qatio", KcEaseQuart.stfEaseInOut );
                mst_dicEasingMap.Add( "qato", KcEaseQuart.stfEaseOut );
                mst_dicEasingMap.Add( "qatoi", KcEaseQuart.stfEaseOutIn );
                mst_dicEasingMap.Add( "exi", KcEaseExpo.stfEaseIn );
                mst_dicEasingMap.Add( "exio", KcEaseExpo.stfEaseInOut );
                mst_dicEasingMap.Add( "exo", KcEaseExpo.stfEaseOut );
                mst_dicEasingMap.Add( "exoi", KcEaseExpo.stfEaseOutIn );
                mst_dicEasingMap.Add( "eli", KcEaseElastic.stfEaseIn );
                mst_dicEasingMap.Add( "elio", KcEaseElastic.stfEaseInOut );
                mst_dicEasingMap.Add( "elo", KcEaseElastic.stfEaseOut );
                mst_dicEasingMap.Add( "eloi", KcEaseElastic.stfEaseOutIn );
                mst_dicEasingMap.Add( "bki", KcEaseBack.stfEaseIn );
                mst_dicEasingMap.Add( "bkio", KcEaseBack.stfEaseInOut );
                mst_dicEasingMap.Add( "bko", KcEaseBack.stfEaseOut );
                mst_dicEasingMap.Add( "bkoi", KcEaseBack.stfEaseOutIn );
                mst_dicEasingMap.Add( "bci", KcEaseBounce.stfEaseIn );
                mst_dicEasingMap.Add( "bcio", KcEaseBounce.stfEaseInOut );
                mst_dicEasingMap.Add( "bco", KcEaseBounce.stfEaseOut );
                mst_dicEasingMap.Add( "bcoi", KcEaseBounce.stfEaseOutIn );
            }

            Func<float, float> res = null;
            // Callers that omit "ease" reach this with null, which falls back to linear.
            if (null != i_Ease && mst_dicEasingMap.ContainsKey( i_Ease )) {
                res = mst_dicEasingMap[ i_Ease ];
            } else {
                res = KcEaseLinear.stfEaseNone;
            }

            return res;
        }


        /// <summary>
        /// Builds a move from the character's current local X to i_ToX over i_TimeMS. If the
        /// character is not in the view manager, the default struct is returned; its null body
        /// makes prvPPCC_ExecEasing end the move on its first call.
        /// </summary>
        EasingParam prvPPCC_CreateEasingParam( string i_Name, string i_Ease, long i_TimeMS, float i_ToX )
        {
            EasingParam     oEasingParam = new EasingParam();

            ViewCharacter_base             oCharacter = m_RunningWork.GetViewCharacterMan().GetFenvaVioViewCharacter( i_Name );
            if (null == oCharacter) {
                return oEasingParam;
            }

            MmMeshSprite  body = oCharacter.GetMeshSprite();
            oEasingParam = new EasingParam();
            oEasingParam.Initialize(
                body,
                body.GetLocalPosX(),
                i_ToX,
                i_TimeMS,
                prvPPCC_GetEasingFunction( i_Ease )
            );

            return oEasingParam;
        }


        bool prvPPCC_ExecEasing( EasingParam i_EasingParam )
        {
            // A character not shown gives a param without a body; the move then ends at once.
            if (null == i_EasingParam.body) {
                return false;
            }

            long    lNowMS = KcTimeUtil.stfGetNowMS();
            long    lDiffMS = lNowMS - i_EasingParam.beginTimeMS;

            float   toX = i_EasingParam.to;
            bool    bRes = false;

            // While time remains, the eased rate interpolates X. For example, from 100 to 300 over
            // 1000 ms, 250 ms elapsed with linear easing gives rate 0.25 and X 150. Once elapsed
            // reaches execTimeMS, X is set to the exact target and false is returned; a time of 0
            // goes straight there without dividing.
            if (i_EasingParam.execTimeMS > lDiffMS) {
                float       fRate = (float)(lDiffMS) / (float)(i_EasingParam.execTimeMS);
                fRate = i_EasingParam.funcEase( fRate );

                float       fDiffX = i_EasingParam.to - i_EasingParam.from;
                toX = i_EasingParam.from + (fRate * fDiffX);

                bRes = true;
            }

            i_EasingParam.body.SetLocalPos( toX, null, null );

            return bRes;
        }

        #endregion


        /// <summary>
        /// Sets a shown character's z index from zindex, defaulting to -1, and finishes in one
        /// call. A missing name is logged, and a character not in the view manager is ignored.
        /// </summary>
        private bool prvExecCC_Z( EnterFrameParam io_EFParam, EXEC_OWNER i_Owner, uint i_ID )
        {
            Dictionary<string, object>           dicOption = io_EFParam.dicOption;
            string                               sName = null;
            float                                fZIndex = -1;

            if (null != dicOption[ "name" ]) {
                sName = (string)dicOption[ "name" ];
            }

            if (null == sName) {
                MmLogUtil.stfDebugLog( "XXX Error. CHARA_Z 必須パラメータが未定義 name is null." );
            } else {
                if (null != dicOption[ "zindex" ]) {
                    fZIndex = (long)dicOption[ "zindex" ];
                }

                ViewCharacter_base             oViewCharacter = m_RunningWork.GetViewCharacterMan().GetFenvaVioViewCharacter( sName );
                if (null == oViewCharacter) {
                } else {
                    oViewCharacter.SetZIndex( fZIndex );
                }
            }

            return false;
        }


        /// <summary>
        /// Moves a shown character horizontally to a position registered by pos_new plus that
        /// character's depend_offset_pos X. Step 10 checks name and pos and builds the easing; step
        /// 20 advances it each frame until it reports done.
        /// </summary>
        private bool prvExecCC_MOVE_POS( EnterFrameParam io_EFParam, EXEC_OWNER i_Owner, uint i_ID )
        {
            bool                           bRes = true;

            switch (io_EFParam.workExecRunCount) {
                case 0:
                    MmLogUtil.stfDebugLog(">>>> キャラクター移動（位置定義指定）");
                    if (prvPPCheckAndAddAsyncEnterFrame( io_EFParam, 10, "wait", true, "CC_MOVE_POS" )) {
                        bRes = false;
                    }
                    break;

                case 10:
                    MmLogUtil.stfDebugLog(">>>> CC_MOVE_POS");

                    Dictionary<string, object>           dicOption = io_EFParam.dicOption;
                    string                               sName = null;
                    string                               sPosKey = null;
                    if (null != dicOption[ "name" ]) {
                        sName = (string)dicOption[ "name" ];
                    }
                    if (null != dicOption[ "pos" ]) {
                        sPosKey = (string)dicOption[ "pos" ];
                    }

                    // A missing name or pos ends the command at once after logging each missing
                    // option.
                    if (null == sName || null == sPosKey) {
                        if (null == sName) {
                            MmLogUtil.stfDebugLog( "XXX Error. CC_MOVE_POS 必須パラメータが未定義 name is null." );
                        }
                        if (null == sPosKey) {
                            MmLogUtil.stfDebugLog( "XXX Error. CC_MOVE_POS 必須パラメータが未定義 pos is null." );
                        }

                        bRes = false;
                    } else {
                        long                lUseTime = 0;
                        string              sEase = null;

                        if (null != dicOption[ "time" ]) {
                            lUseTime = (long)dicOption[ "time" ];
                        }
                        if (null != dicOption[ "ease" ]) {
                            sEase = (string)dicOption[ "ease" ];
                        }

                        Vector2             oPos = prvPPGetPos( sPosKey, "CC_MOVE_POS" );

                        Dictionary<string, FenvaVioMdlDependParam>   dicDependMap = m_RunningWork.GetDependMap();
                        float               fDependOffsetX = 0;
                        if (dicDependMap.ContainsKey( sName )) {
                            FenvaVioMdlDependParam          oDependParam = dicDependMap[ sName ];
                            fDependOffsetX = oDependParam.offsetX;
                        }
                        // Target X is the position plus the per-character offset; for example, a
                        // position at X 160 and an offset of 20 give 180. Y is not changed by this
                        // command.
                        EasingParam     oEasingParam = prvPPCC_CreateEasingParam(
                            sName,
                            sEase,
                            lUseTime,
                            oPos.x + fDependOffsetX
                        );

                        // The struct is boxed here and read back by value at step 20.
                        io_EFParam.workTempObject = (object)oEasingParam;
                        io_EFParam.workExecRunCount = 20;
                    }
                    break;

                case 20:
                    {
                        EasingParam    oEasingParam = (EasingParam)io_EFParam.workTempObject;
                        if (!prvPPCC_ExecEasing( oEasingParam )) {
                            bRes = false;
                        }
                    }
                    break;
            }

            return bRes;
        }


        /// <summary>
        /// Works like cc_move_pos but takes X directly: center_offset_x is added to 320 to form the
        /// target.
        /// </summary>
        private bool prvExecCC_MOVE_X( EnterFrameParam io_EFParam, EXEC_OWNER i_Owner, uint i_ID )
        {
            bool                           bRes = true;

            switch (io_EFParam.workExecRunCount) {
                case 0:
                    MmLogUtil.stfDebugLog(">>>> キャラクター移動（直指定）");
                    if (prvPPCheckAndAddAsyncEnterFrame( io_EFParam, 10, "wait", true, "CC_MOVE_X" )) {
                        bRes = false;
                    }
                    break;

                case 10:
                    MmLogUtil.stfDebugLog(">>>> CC_MOVE_X");

                    Dictionary<string, object>           dicOption = io_EFParam.dicOption;
                    string                               sName = null;
                    // NaN marks center_offset_x as absent, since 0 is a valid offset.
                    float                                fOffsetX = float.NaN;
                    if (null != dicOption[ "name" ]) {
                        sName = (string)dicOption[ "name" ];
                    }
                    if (null != dicOption[ "center_offset_x" ]) {
                        fOffsetX = (long)dicOption[ "center_offset_x" ];
                    }

                    if (null == sName || float.IsNaN( fOffsetX )) {
                        if (null == sName) {
                            MmLogUtil.stfDebugLog( "XXX Error. CC_MOVE_X 必須パラメータが未定義 name is null." );
                        }
                        if (float.IsNaN( fOffsetX )) {
                            MmLogUtil.stfDebugLog( "XXX Error. CC_MOVE_X 必須パラメータが未定義 offsetX is Nan." );
                        }

                        bRes = false;
                    } else {
                        long                lUseTime = 0;
                        string              sEase = null;

                        if (null != dicOption[ "time" ]) {
                            lUseTime = (long)dicOption[ "time" ];
                        }
                        if (null != dicOption[ "ease" ]) {
                            sEase = (string)dicOption[ "ease" ];
                        }

                        // For example, center_offset_x of -100 gives a target X of 220.
                        float               fPosX = 320 + fOffsetX;

                        EasingParam     oEasingParam = prvPPCC_CreateEasingParam(
                            sName,
                            sEase,
                            lUseTime,
                            fPosX
                        );

                        io_EFParam.workTempObject = (object)oEasingParam;
                        io_EFParam.workExecRunCount = 20;
                    }
                    break;

                case 20:
                    {
                        EasingParam    oEasingParam = (EasingParam)io_EFParam.workTempObject;
                        if (!prvPPCC_ExecEasing( oEasingParam )) {
                            bRes = false;
                        }
                    }
                    break;
            }

            return bRes;
        }


        /// <summary>
        /// Passes value to the character manager's base brightness as a float and finishes in one
        /// call; a missing value is only logged.
        /// </summary>
        private bool prvExecCC_BRIGHT( EnterFrameParam io_EFParam, EXEC_OWNER i_Owner, uint i_ID )
        {
            Dictionary<string, object>           dicOption = io_EFParam.dicOption;
            float                                fValue = float.NaN;

            if (null != dicOption[ "value" ]) {
                fValue = (long)dicOption[ "value" ];
            } else {
                MmLogUtil.stfDebugLog( "XXX Error. CC_BRIGHT 必須パラメータが未定義." );
                return false;
            }

            m_RunningWork.GetViewCharacterMan().SetBaseBrightness( fValue );

            return false;
        }


        /// <summary>
        /// Labels are jump targets found through the command pack's label_map; at run time they do
        /// nothing and finish at once.
        /// </summary>
        private bool prvExecLABEL( EnterFrameParam io_EFParam, EXEC_OWNER i_Owner, uint i_ID )
        {
            return false;
        }


        /// <summary>
        /// Sets the speaker name shown with text. The name option is split on commas: the first
        /// part becomes the active character that prvExecTEXT animates, the second part is shown,
        /// and further parts are ignored. For "a,Hero" the key is "a" and "Hero" is shown. With no
        /// second part, the jname of a registered character is shown, or else the key itself.
        /// </summary>
        private bool prvExecNAME_AREA( EnterFrameParam io_EFParam, EXEC_OWNER i_Owner, uint i_ID )
        {
            Dictionary<string, object>           dicOption = io_EFParam.dicOption;
            RunningWorkParam                     pRunningWork = m_RunningWork;

            string              sCharaName = string.Empty;
            string              sShowName = string.Empty;

            if (null != dicOption[ "name" ]) {
                string                sName = dicOption[ "name" ] as string;
                string[]              vNames = sName.Split( ',' );
                int                   iVCount = vNames.Length;
                if (0 < iVCount) {
                    sCharaName = vNames[0];
                    // Updated only when a name option is given, so a name_area without one keeps
                    // the previous active character.
                    pRunningWork.currentActiveCharacterName = sCharaName;
                }
                if (1 < iVCount) {
                    sShowName = vNames[1];
                }
            }
            if (string.Empty == sShowName) {
                if (pRunningWork.GetCharacterMapLive2D().ContainsKey( sCharaName )) {
                    sShowName = pRunningWork.GetCharacterMapLive2D()[ sCharaName ].jname;
                } else {
                    sShowName = sCharaName;
                }
            }
            pRunningWork.GetViewText().SetNameText( sShowName );

            return false;
        }


        /// <summary>
        /// Turns the whole parent object on or off from enabled, which hides or shows everything
        /// under it.
        /// </summary>
        private bool prvExecCANVAS_SHOW( EnterFrameParam io_EFParam, EXEC_OWNER i_Owner, uint i_ID )
        {
            Dictionary<string, object>           dicOption = io_EFParam.dicOption;

            if (null != dicOption[ "enabled" ]) {
                m_ref_goParent.SetActive( (bool)dicOption[ "enabled" ] );
            }

            return false;
        }

        
        /// <summary>
        /// Overwrites the world X and Y of the named child of the parent with the offset and keeps
        /// its Z. The child must exist, because Find returning null makes the .gameObject access
        /// throw.
        /// </summary>
        void prvPPEffect_SetPos( string i_Name, Vector2 i_Offset )
        {
            GameObject  go = m_ref_goParent.transform.Find( i_Name ).gameObject;
            Vector3     pos = go.transform.position;
            pos.x = i_Offset.x;
            pos.y = i_Offset.y;

            go.transform.position = pos;
        }


        /// <summary>
        /// Shakes the screen. Step 10 starts the shake with count, time, hmax and vmax, each 0 when
        /// absent. Step 20 copies the current shake offset to the background and Live2D root
        /// objects every frame until the shake stops.
        /// </summary>
        private bool prvExecQUAKE( EnterFrameParam io_EFParam, EXEC_OWNER i_Owner, uint i_ID )
        {
            Dictionary<string, object>           dicOption = io_EFParam.dicOption;
            RunningWorkParam                     pRunningWork = m_RunningWork;

            bool                                 bRes = true;
            switch (io_EFParam.workExecRunCount) {
                case 0:
                    if (prvPPCheckAndAddAsyncEnterFrame( io_EFParam, 10, "wait", true, "QUAKE" )) {
                        bRes = false;
                    }
                    break;

                case 10:
                    MmLogUtil.stfDebugLog(">>>> QUAKE 画面揺らし");

                    long                lCount = 0;
                    long                lExecTimeMS = 0;
                    long                lHMax = 0;
                    long                lVMax = 0;

                    if (null != dicOption[ "count" ]) {
                        lCount = (long)dicOption[ "count" ];
                    }
                    if (null != dicOption[ "time" ]) {
                        lExecTimeMS = (long)dicOption[ "time" ];
                    }
                    if (null != dicOption[ "hmax" ]) {
                        lHMax = (long)dicOption[ "hmax" ];
                    }
                    if (null != dicOption[ "vmax" ]) {
                        lVMax = (long)dicOption[ "vmax" ];
                    }

                    pRunningWork.GetCpntQuake().Start(
                        (int)lCount,
                        lExecTimeMS,
                        lHMax,
                        lVMax
                    );

                    io_EFParam.workExecRunCount = 20;
                    break;

                case 20:
                    // The offset is written as an absolute position, so these objects sit at the
                    // offset itself rather than moving relative to where they were.
                    Vector2  offset = pRunningWork.GetCpntQuake().GetOffset();
                    prvPPEffect_SetPos( "ViewBG", offset );
                    prvPPEffect_SetPos( "Live2D Root", offset );

                    if (!pRunningWork.GetCpntQuake().IsRunning()) {
                        bRes = false;
                    }

                    break;
            }

            return bRes;
        }


        /// <summary>
        /// Stores an engine-wide background crossfade time that later bg commands use when their
        /// own time is left at its default.
        /// </summary>
        private bool prvExecENGINE_INIT_BG( EnterFrameParam io_EFParam, EXEC_OWNER i_Owner, uint i_ID )
        {
            Dictionary<string, object>           dicOption = io_EFParam.dicOption;
            MdlDefaultParam                      pDefParam = m_RunningWork.GetDefaultParam();

            if (null != dicOption[ "crossfade_time" ]) {
                pDefParam.bgCrossFadeTime = (long)dicOption[ "crossfade_time" ];
            }

            return false;
        }


        /// <summary>
        /// Stores default BGM fade-in and fade-out times for bgm_play and bgm_stop; each is changed
        /// only when its option is present.
        /// </summary>
        private bool prvExecENGINE_INIT_BGM( EnterFrameParam io_EFParam, EXEC_OWNER i_Owner, uint i_ID )
        {
            Dictionary<string, object>           dicOption = io_EFParam.dicOption;
            MdlDefaultParam                      pDefParam = m_RunningWork.GetDefaultParam();

            if (null != dicOption[ "fadein_time" ]) {
                pDefParam.bgmFadeInTime = (long)dicOption[ "fadein_time" ];
            }
            if (null != dicOption[ "fadeout_time" ]) {
                pDefParam.bgmFadeOutTime = (long)dicOption[ "fadeout_time" ];
            }

            return false;
        }


        /// <summary>
        /// Same pattern for overlap fades, used by overlap_fadein and overlap_fadeout.
        /// </summary>
        private bool prvExecENGINE_INIT_OVERLAP( EnterFrameParam io_EFParam, EXEC_OWNER i_Owner, uint i_ID )
        {
            Dictionary<string, object>           dicOption = io_EFParam.dicOption;
            MdlDefaultParam                      pDefParam = m_RunningWork.GetDefaultParam();

            if (null != dicOption[ "fadein_time" ]) {
                pDefParam.overlapFadeInTime = (long)dicOption[ "fadein_time" ];
            }
            if (null != dicOption[ "fadeout_time" ]) {
                pDefParam.overlapFadeOutTime = (long)dicOption[ "fadeout_time" ];
            }

            return false;
        }


        /// <summary>
        /// Stores the default scenario that subroutine commands use when they name no storage.
        /// </summary>
        private bool prvExecENGINE_INIT_SUBROUTINE( EnterFrameParam io_EFParam, EXEC_OWNER i_Owner, uint i_ID )
        {
            Dictionary<string, object>           dicOption = io_EFParam.dicOption;
            MdlDefaultParam                      pDefParam = m_RunningWork.GetDefaultParam();

            if (null != dicOption[ "storage" ]) {
                pDefParam.subroutineStorage = (string)dicOption[ "storage" ];
            }

            return false;
        }


        /// <summary>
        /// Registers or replaces a named position from center_offset_x and center_offset_y. All
        /// three options must be present or nothing is stored. l2d_chara_show and cc_move_pos read
        /// these positions.
        /// </summary>
        private bool prvExecPOS_NEW( EnterFrameParam io_EFParam, EXEC_OWNER i_Owner, uint i_ID )
        {
            Dictionary<string, object>           dicOption = io_EFParam.dicOption;
            Dictionary<string, Vector2>          dicPosMap = m_RunningWork.GetPosMap();

            if (   null != dicOption[ "name" ]
                && null != dicOption[ "center_offset_x" ]
                && null != dicOption[ "center_offset_y" ] )
            {
                Vector2          oPos = new Vector2();
                oPos.x = (long)dicOption[ "center_offset_x" ];
                oPos.y = (long)dicOption[ "center_offset_y" ];
                dicPosMap[ dicOption[ "name" ] as string ] = oPos;
            }

            return false;
        }


        /// <summary>
        /// Records a per-character offset that cc_move_pos adds to X and l2d_chara_show adds to X
        /// and Y. Incomplete options leave any earlier offset unchanged.
        /// </summary>
        private bool prvExecDEPEND_OFFSET_POS( EnterFrameParam io_EFParam, EXEC_OWNER i_Owner, uint i_ID )
        {
            Dictionary<string, object>           dicOption = io_EFParam.dicOption;

            if (   null != dicOption[ "name" ]
                && null != dicOption[ "offset_x" ]
                && null != dicOption[ "offset_y" ] )
            {
                string                           sName = (string)dicOption[ "name" ];
                FenvaVioMdlDependParam              oDependParam = prvPPChoiceDependParam( sName );

                oDependParam.offsetX = (long)dicOption[ "offset_x" ];
                oDependParam.offsetY = (long)dicOption[ "offset_y" ];
            }
            return false;
        }


        /// <summary>
        /// Looks up a character registered by l2d_chara_new; a missing one is logged and returns
        /// null, and the caller stops on it.
        /// </summary>
        MdlCharacterLive2D prvPPLive2D_GetCharacterLive2D( string i_Name, string i_DbgCmdName )
        {
            Dictionary<string, MdlCharacterLive2D>    dicCharMap = m_RunningWork.GetCharacterMapLive2D();
            if (!dicCharMap.ContainsKey( i_Name )) {
                MmLogUtil.stfDebugLog( "XXX Error. "+i_DbgCmdName+" キャラクタデータ（MdlCharacterLive2D）取得失敗 name="+i_Name );
                return null;
            }

            return dicCharMap[ i_Name ];
        }

        
        /// <summary>
        /// Resolves a face key registered by l2d_chara_face to its model label; an unknown key or a
        /// null label is logged and gives null.
        /// </summary>
        string prvPPLive2D_GetCharacterLive2DFaceLabel( MdlCharacterLive2D i_ModelChara, string i_Name, string i_Face, string i_DbgCmdName )
        {
            if (!i_ModelChara.faceMap.ContainsKey( i_Face )) {
                MmLogUtil.stfDebugLog( "XXX Error. "+i_DbgCmdName+" キャラクタ表情ラベル取得失敗 name="+i_Name+", face="+i_Face );
                return null;
            }

            string       sFaceLabel = i_ModelChara.faceMap[ i_Face ].label;
            if (null == sFaceLabel) {
                MmLogUtil.stfDebugLog( "XXX Error. "+i_DbgCmdName+" キャラクタ表情ラベルが null name="+i_Name+", face="+i_Face );
                return null;
            }

            return sFaceLabel;
        }


        /// <summary>
        /// Resolves a motion key registered by l2d_chara_motion; unknown keys and null entries give
        /// null after logging.
        /// </summary>
        MdlCharMotion prvPPLive2D_GetCharacterLive2DMotion( MdlCharacterLive2D i_ModelChara, string i_Name, string i_MotionKey, string i_DbgCmdName )
        {
            if (!i_ModelChara.motionMap.ContainsKey( i_MotionKey )) {
                MmLogUtil.stfDebugLog( "XXX Error. "+i_DbgCmdName+" キャラクタモーション取得失敗 name="+i_Name+", motion="+i_MotionKey );
                return null;
            }

            MdlCharMotion pMotion = i_ModelChara.motionMap[i_MotionKey];
            if (null == pMotion) {
                MmLogUtil.stfDebugLog( "XXX Error. "+i_DbgCmdName+" キャラクタモーションが null name="+i_Name+", motion="+i_MotionKey );
                return null;
            }

            return pMotion;
        }


        /// <summary>
        /// Registers a character model by name with its reflect flag and display name, finishing in
        /// one call. storage must be present, but only name selects the model, which must already
        /// be in the resource's live2dMap.
        /// </summary>
        private bool prvExecL2D_CHARA_NEW( EnterFrameParam io_EFParam, EXEC_OWNER i_Owner, uint i_ID )
        {
            MmLogUtil.stfDebugLog(">>>> Live2D キャラクタ登録");

            Dictionary<string, object>           dicOption = io_EFParam.dicOption;
            string                               sName = null;
            string                               sStorage= null;

            if (null != dicOption[ "name" ]) {
                sName = (string)dicOption[ "name" ];
            }
            if (null != dicOption[ "storage" ]) {
                sStorage = (string)dicOption[ "storage" ];
            }
            if (null == sName || null == sStorage) {
                if (null == sName) {
                    MmLogUtil.stfDebugLog( "XXX Error. L2D_CHARA_NEW 必須パラメータが未定義 name is null." );
                }
                if (null == sStorage) {
                    MmLogUtil.stfDebugLog( "XXX Error. L2D_CHARA_NEW 必須パラメータが未定義 storage is null." );
                }
            } else {
                bool                             bReflect = false;
                string                           sJName = null;

                if (null != dicOption[ "reflect" ]) {
                    bReflect = (bool)dicOption[ "reflect" ];
                }
                if (null != dicOption[ "jname" ]) {
                    sJName = (string)dicOption[ "jname" ];
                }

                Dictionary<string, GreatMan>     dicLive2D = m_ref_SeqResource.live2dMap;
                if (!dicLive2D.ContainsKey( sName )) {
                    MmLogUtil.stfDebugLog( "XXX Error. L2D_CHARA_NEW model がない name="+sName+", storage="+sStorage );
                } else {
                    Dictionary<string, MdlCharacterLive2D>    dicCharMap = m_RunningWork.GetCharacterMapLive2D();
                    // Re-registering a name releases the old record before the new one replaces
                    // it.
                    if (dicCharMap.ContainsKey( sName )) {
                        MmLogUtil.stfDebugLog( "### L2D_CHARA_NEW すでに同一名が登録されています。上書きします。 name="+sName );
                        if (null != dicCharMap[ sName ]) {
                            dicCharMap[ sName ].Release();
                            dicCharMap[ sName ] = null;
                        }
                    }
                    dicCharMap[ sName ] = new MdlCharacterLive2D( bReflect, sJName );
                }
            }

            return false;
        }


        /// <summary>
        /// Registers a face key for a character, mapped to a model expression label. The label
        /// defaults to the face key when absent or empty, so face "smile" with no label looks up
        /// the expression "smile". The character must be registered and the model must contain the
        /// label; otherwise only a log line results.
        /// </summary>
        private bool prvExecL2D_CHARA_FACE( EnterFrameParam io_EFParam, EXEC_OWNER i_Owner, uint i_ID )
        {
            MmLogUtil.stfDebugLog(">>>> Live2D キャラクタ表情登録");

            Dictionary<string, object>           dicOption = io_EFParam.dicOption;

            string                               sName = null;
            string                               sFace = null;
            if (null != dicOption[ "name" ]) {
                sName = (string)dicOption[ "name" ];
            }
            if (null != dicOption[ "face" ]) {
                sFace = (string)dicOption[ "face" ];
            }

            if (null == sName || null == sFace) {
                if (null == sName) {
                    MmLogUtil.stfDebugLog( "XXX Error. L2D_CHARA_FACE 必須パラメータが未定義 name is null." );
                }
                if (null == sFace) {
                    MmLogUtil.stfDebugLog( "XXX Error. L2D_CHARA_FACE 必須パラメータが未定義 face is null." );
                }
            } else {
                string                           sLabel = string.Empty;

                if (null != dicOption[ "label" ]) {
                    sLabel = (string)dicOption[ "label" ];
                }
                if (string.Empty == sLabel) {
                    sLabel = sFace;
                    MmLogUtil.stfDebugLog( "### L2D_CHARA_FACE face と label を同一にしたよ！ fase = label = \""+sLabel+"\"" );
                }

                MdlCharacterLive2D               pModelChara = prvPPLive2D_GetCharacterLive2D( sName, "L2D_CHARA_MOTION" );
                if (null == pModelChara) {
                } else {
                    if (!m_ref_SeqResource.live2dMap.ContainsKey( sName )) {
                        MmLogUtil.stfDebugLog( "XXX Error. L2D_CHARA_FACE モデルが存在しない name="+sName );
                    } else {
                        GreatMan                         live2d = m_ref_SeqResource.live2dMap[ sName ];
                        if (!live2d.isExistFace( sLabel )) {
                            MmLogUtil.stfDebugLog( "XXX Error. L2D_CHARA_FACE 表情がない name="+sName+", label="+sLabel );
                        } else {
                            // 登録する
                            MdlCharFace    oParts = new MdlCharFace( sLabel );
                            // A face key registered twice has its old entry released and replaced.
                            if (pModelChara.faceMap.ContainsKey( sFace )) {
                                MmLogUtil.stfDebugLog( "### L2D_CHARA_FACE すでに同一名が登録されています。上書きします。 face="+sFace );
                                if (null != pModelChara.faceMap[ sFace ]) {
                                    pModelChara.faceMap[ sFace ].Release();
                                    pModelChara.faceMap[ sFace ] = null;
                                }
                            }
                            pModelChara.faceMap[ sFace ] = oParts;
                        }
                    }
                }
            }

            return false;
        }


        /// <summary>
        /// Registers a motion key for a character as a group and index pair, with index defaulting
        /// to 0. The model must report that the motion exists. An existing key is released and
        /// replaced.
        /// </summary>
        private bool prvExecL2D_CHARA_MOTION( EnterFrameParam io_EFParam, EXEC_OWNER i_Owner, uint i_ID )
        {
            MmLogUtil.stfDebugLog(">>>> Live2D キャラクタモーション登録");

            Dictionary<string, object>           dicOption = io_EFParam.dicOption;

            string                               sName = null;
            string                               sMotion = null;
            string                               sGroup = null;
            if (null != dicOption[ "name" ]) {
                sName = (string)dicOption[ "name" ];
            }
            if (null != dicOption[ "motion" ]) {
                sMotion = (string)dicOption[ "motion" ];
            }
            if (null != dicOption[ "group" ]) {
                sGroup = (string)dicOption[ "group" ];
            }

            if (null == sName || null == sMotion || null == sGroup) {
                if (null == sName) {
                    MmLogUtil.stfDebugLog( "XXX Error. L2D_CHARA_MOTION 必須パラメータが未定義 name is null." );
                }
                if (null == sMotion) {
                    MmLogUtil.stfDebugLog( "XXX Error. L2D_CHARA_MOTION 必須パラメータが未定義 motion is null." );
                }
                if (null == sGroup) {
                    MmLogUtil.stfDebugLog( "XXX Error. L2D_CHARA_MOTION 必須パラメータが未定義 group is null." );
                }
            } else {
                uint                             uiIndex = 0;

                if (null != dicOption[ "index" ]) {
                    uiIndex = (uint)((long)dicOption[ "index" ]);
                }

                MdlCharacterLive2D               pModelChara = prvPPLive2D_GetCharacterLive2D( sName, "L2D_CHARA_MOTION" );
                if (null == pModelChara) {
                } else {
                    if (!m_ref_SeqResource.live2dMap.ContainsKey( sName )) {
                        MmLogUtil.stfDebugLog( "XXX Error. L2D_CHARA_MOTION モデルが存在しない name="+sName );
                    } else {
                        GreatMan                         live2d = m_ref_SeqResource.live2dMap[ sName ];
                        if (!live2d.isExistMotion( sGroup, uiIndex )) {
                            MmLogUtil.stfDebugLog( "XXX Error. L2D_CHARA_MOTION モーションがない name="+sName+", group="+sGroup+", index="+uiIndex );
                        } else {
                            // 登録する
                            MdlCharMotion    oParts = new MdlCharMotion( sGroup, uiIndex );
                            if (pModelChara.motionMap.ContainsKey( sMotion )) {
                                MmLogUtil.stfDebugLog( "### L2D_CHARA_MOTION すでに同一名が登録されています。上書きします。 motion="+sMotion );
                                if (null != pModelChara.motionMap[ sMotion ]) {
                                    pModelChara.motionMap[ sMotion ].Release();
                                    pModelChara.motionMap[ sMotion ] = null;
                                }
                            }
                            pModelChara.motionMap[ sMotion ] = oParts;
                        }
                    }
                }
            }

            return false;
        }


        /// <summary>
        /// Shows a registered character. Step 10 needs name, face, motion and pos, resolves each
        /// through the registration tables, places the character and starts Show. Step 20 waits
        /// while the character reports running. Any failed lookup ends the command without showing
        /// anything.
        /// </summary>
        private bool prvExecL2D_CHARA_SHOW( EnterFrameParam io_EFParam, EXEC_OWNER i_Owner, uint i_ID )
        {
            bool                                 bRes = true;

            switch (io_EFParam.workExecRunCount) {
                case 0:
                    MmLogUtil.stfDebugLog(">>>> Live2D キャラクタ表示");
                    if (prvPPCheckAndAddAsyncEnterFrame( io_EFParam, 10, "wait", true, "L2D_CHARA_SHOW" )) {
                        bRes = false;
                    }
                    break;

                case 10:
                    MmLogUtil.stfDebugLog(">>>> L2D_CHARA_SHOW 描画");

                    Dictionary<string, object>           dicOption = io_EFParam.dicOption;
                    string                               sName = null;
                    string                               sFace = null;
                    string                               sMotion= null;
                    string                               sPos = null;

                    if (null != dicOption[ "name" ]) {
                        sName = (string)dicOption[ "name" ];
                    }
                    if (null != dicOption[ "face" ]) {
                        sFace = (string)dicOption[ "face" ];
                    }
                    if (null != dicOption[ "motion" ]) {
                        sMotion = (string)dicOption[ "motion" ];
                    }
                    if (null != dicOption[ "pos" ]) {
                        sPos = (string)dicOption[ "pos" ];
                    }

                    if (null == sName || null == sFace || null == sMotion || null == sPos) {
                        if (null == sName) {
                            MmLogUtil.stfDebugLog( "XXX Error. L2D_CHARA_SHOW 必須パラメータが未定義 name is null." );
                        }
                        if (null == sFace) {
                            MmLogUtil.stfDebugLog( "XXX Error. L2D_CHARA_SHOW 必須パラメータが未定義 face is null." );
                        }
                        if (null == sMotion) {
                            MmLogUtil.stfDebugLog( "XXX Error. L2D_CHARA_SHOW 必須パラメータが未定義 motion is null." );
                        }
                        if (null == sPos) {
                            MmLogUtil.stfDebugLog( "XXX Error. L2D_CHARA_SHOW 必須パラメータが未定義 pos is null." );
                        }

                        bRes = false;
                    } else {
                        long                lUseTime = 0;
                        bool                bArgReflect = false;
                        float               fZIndex = -1;
                        float               fOffsetX = 0;
                        float               fOffsetY = 0;

                        if (null != dicOption[ "time" ]) {
                            lUseTime = (long)dicOption[ "time" ];
                        }
                        if (null != dicOption[ "reflect" ]) {
                            bArgReflect = (bool)(dicOption[ "reflect" ]);
                        }
                        if (null != dicOption[ "zindex" ]) {
                            fZIndex = (long)(dicOption[ "zindex" ]);
                        }
                        if (null != dicOption[ "offset_x" ]) {
                            fOffsetX = (long)(dicOption[ "offset_x" ]);
                        }
                        if (null != dicOption[ "offset_y" ]) {
                            fOffsetY = (long)(dicOption[ "offset_y" ]);
                        }

                        MdlCharacterLive2D               pModelChara = prvPPLive2D_GetCharacterLive2D( sName, "L2D_CHARA_MOTION" );
                        if (null == pModelChara) {
                            bRes = false;
                        } else {
                            string                       sFaceLabel = prvPPLive2D_GetCharacterLive2DFaceLabel( pModelChara, sName, sFace, "L2D_CHARA_SHOW" );
                            if (null == sFaceLabel) {
                                bRes = false;
                            } else {
                                MdlCharMotion                pMotion = prvPPLive2D_GetCharacterLive2DMotion( pModelChara, sName, sMotion, "L2D_CHARA_SHOW" );
                                if (null == pMotion) {
                                    bRes = false;
                                } else {
                                    Vector2                          oPos = prvPPGetPos( sPos, "L2D_CHARA_SHOW" );

                                    Dictionary<string, FenvaVioMdlDependParam>   dicDependMap = m_RunningWork.GetDependMap();
                                    float               fDependOffsetX = 0;
                                    float               fDependOffsetY = 0;
                                    if (dicDependMap.ContainsKey( sName )) {
                                        FenvaVioMdlDependParam          oDependParam = dicDependMap[ sName ];
                                        fDependOffsetX = oDependParam.offsetX;
                                        fDependOffsetY = oDependParam.offsetY;
                                    }


                                    // The reflect option and the character's registered reflect
                                    // are combined as an exclusive or: either one alone mirrors,
                                    // and both together cancel. For example, reflect=true on a
                                    // character registered with reflect=true is shown unmirrored.
                                    bool                             bReflect = false;

                                    if (bArgReflect){
                                        bReflect = !bReflect;
                                    }
                                    if (pModelChara.reflect) {
                                        bReflect = !bReflect;
                                    }

                                    ViewCharacterManager             oCharacterMan = m_RunningWork.GetViewCharacterMan();
                                    GreatMan                         live2d = m_ref_SeqResource.live2dMap[ sName ];

                                    // The view character is added before it is fetched, and the
                                    // fetched object is cast to the Live2D view type.
                                    oCharacterMan.AddLive2D( sName, live2d );

                                    ViewCharacterLive2D              oCharacter = (ViewCharacterLive2D)oCharacterMan.GetFenvaVioViewCharacter(sName);

                                    oCharacter.SetZIndex( fZIndex );
                                    // Final position on each axis is the pos_new position plus the
                                    // option offset plus the depend_offset_pos offset; for
                                    // example, X 160 + 10 + 20 = 190.
                                    oCharacter.SetPosX( oPos.x + fOffsetX + fDependOffsetX );
                                    oCharacter.SetPosY( oPos.y + fOffsetY + fDependOffsetY );
                                    oCharacter.Show(
                                        sFaceLabel,
                                        pMotion,
                                        lUseTime,
                                        bReflect
                                    );

                                    // The view object is kept for step 20 so the running check
                                    // does not repeat the lookup.
                                    io_EFParam.workTempObject = (object)oCharacter;
                                    io_EFParam.workExecRunCount = 20;
                                }
                            }
                        }
                    }
                    break;

                case 20:
                    ViewCharacterLive2D              oCharacterLive2D = (ViewCharacterLive2D)io_EFParam.workTempObject;
                    if (!oCharacterLive2D.IsRunning()) {
                        bRes = false;
                    }
                    break;
            }

            return bRes;
        }


        /// <summary>
        /// Changes the expression of a shown character in one call. Missing options, unregistered
        /// characters or faces, and characters not in the view are logged or ignored.
        /// </summary>
        private bool prvExecL2D_CHARA_MOD_FACE( EnterFrameParam io_EFParam, EXEC_OWNER i_Owner, uint i_ID )
        {
            MmLogUtil.stfDebugLog(">>>> Live2D 表情変更");
            Dictionary<string, object>           dicOption = io_EFParam.dicOption;

            string                               sName = null;
            string                               sFace = null;
            if (null != dicOption[ "name" ]) {
                sName = (string)dicOption[ "name" ];
            }
            if (null != dicOption[ "face" ]) {
                sFace = (string)dicOption[ "face" ];
            }

            if (null == sName || null == sFace) {
                if (null == sName) {
                    MmLogUtil.stfDebugLog( "XXX Error. L2D_CHARA_MOD_FACE 必須パラメータが未定義 name is null." );
                }
                if (null == sFace) {
                    MmLogUtil.stfDebugLog( "XXX Error. L2D_CHARA_MOD_FACE 必須パラメータが未定義 face is null." );
                }
            } else {
                MdlCharacterLive2D               pModelChara = prvPPLive2D_GetCharacterLive2D( sName, "L2D_CHARA_MOD_FACE" );
                if (null == pModelChara) {
                } else {
                    string                       sFaceLabel = prvPPLive2D_GetCharacterLive2DFaceLabel( pModelChara, sName, sFace, "L2D_CHARA_MOD_FACE" );
                    if (null == sFaceLabel) {
                    } else {
                        ViewCharacterManager             oCharacterMan = m_RunningWork.GetViewCharacterMan();
                        ViewCharacterLive2D              oCharacter = (ViewCharacterLive2D)oCharacterMan.GetFenvaVioViewCharacter(sName);

                        if (null == oCharacter) {
                        } else {
                            oCharacter.ChangeFace(
                                sFaceLabel
                            );
                        }
                    }
                }
            }

            return false;
        }


        /// <summary>
        /// Plays a registered motion on a shown character at MP_FORCE priority. Step 20 waits until
        /// the character reports the motion finished, rather than checking its running state.
        /// </summary>
        private bool prvExecL2D_CHARA_MOD_MOTION( EnterFrameParam io_EFParam, EXEC_OWNER i_Owner, uint i_ID )
        {
            bool                                 bRes = true;

            switch (io_EFParam.workExecRunCount) {
                case 0:
                    MmLogUtil.stfDebugLog(">>>> Live2D モーション変更");
                    if (prvPPCheckAndAddAsyncEnterFrame( io_EFParam, 10, "wait", true, "L2D_CHARA_MOD_MOTION" )) {
                        bRes = false;
                    }
                    break;

                case 10:
                    MmLogUtil.stfDebugLog(">>>> L2D_CHARA_MOD_MOTION 描画");

                    Dictionary<string, object>           dicOption = io_EFParam.dicOption;
                    string                               sName = null;
                    string                               sMotion = null;

                    if (null != dicOption[ "name" ]) {
                        sName = (string)dicOption[ "name" ];
                    }
                    if (null != dicOption[ "motion" ]) {
                        sMotion = (string)dicOption[ "motion" ];
                    }

                    if (null == sName || null == sMotion) {
                        if (null == sName) {
                            MmLogUtil.stfDebugLog( "XXX Error. L2D_CHARA_MOD_MOTION 必須パラメータが未定義 name is null." );
                        }
                        if (null == sMotion) {
                            MmLogUtil.stfDebugLog( "XXX Error. L2D_CHARA_MOD_MOTION 必須パラメータが未定義 motion is null." );
                        }

                        bRes = false;
                    } else {
                        bool                             bArgReflect = false;
                        if (null != dicOption[ "reflect" ]) {
                            bArgReflect = (bool)(dicOption[ "reflect" ]);
                        }

                        MdlCharacterLive2D               pModelChara = prvPPLive2D_GetCharacterLive2D( sName, "L2D_CHARA_MOD_MOTION" );
                        if (null == pModelChara) {
                            bRes = false;
                        } else {
                            MdlCharMotion                pMotion = prvPPLive2D_GetCharacterLive2DMotion( pModelChara, sName, sMotion, "L2D_CHARA_MOD_MOTION" );
                            if (null == pMotion) {
                                bRes = false;
                            } else {
                                bool                             bReflect = false;

                                if (bArgReflect){
                                    bReflect = !bReflect;
                                }
                                if (pModelChara.reflect) {
                                    bReflect = !bReflect;
                                }

                                ViewCharacterManager             oCharacterMan = m_RunningWork.GetViewCharacterMan();
                                ViewCharacterLive2D              oCharacter = (ViewCharacterLive2D)oCharacterMan.GetFenvaVioViewCharacter(sName);

                                if (null == oCharacter) {
                                    bRes = false;
                                } else {
                                    oCharacter.ChangeMotion(
                                        pMotion,
                                        ViewCharacterDef.MOTION_PRIORITY.MP_FORCE
                                    );

                                    io_EFParam.workTempObject = (object)oCharacter;
                                    io_EFParam.workExecRunCount = 20;
                                }
                            }
                        }
                    }
                    break;

                case 20:
                    ViewCharacterLive2D              oCharacterLive2D = (ViewCharacterLive2D)io_EFParam.workTempObject;
                    if (oCharacterLive2D.IsFinishedMotion()) {
                        bRes = false;
                    }
                    break;
            }

            return bRes;
        }
        

        /// <summary>
        /// Hides a shown character over time, which defaults to 0, and waits while it reports
        /// running. A character not in the view ends the command at once.
        /// </summary>
        private bool prvExecL2D_CHARA_HIDE( EnterFrameParam io_EFParam, EXEC_OWNER i_Owner, uint i_ID )
        {
            bool                                 bRes = true;

            switch (io_EFParam.workExecRunCount) {
                case 0:
                    MmLogUtil.stfDebugLog(">>>> Live2D キャラクタ非表示");
                    if (prvPPCheckAndAddAsyncEnterFrame( io_EFParam, 10, "wait", true, "L2D_CHARA_HIDE" )) {
                        bRes = false;
                    }
                    break;

                case 10:
                    MmLogUtil.stfDebugLog(">>>> L2D_CHARA_HIDE");

                    Dictionary<string, object>           dicOption = io_EFParam.dicOption;
                    string                               sName = null;

                    if (null != dicOption[ "name" ]) {
                        sName = (string)dicOption[ "name" ];
                    }

                    if (null == sName) {
                        MmLogUtil.stfDebugLog( "XXX Error. L2D_CHARA_HIDE 必須パラメータが未定義 name is null." );
                        bRes = false;
                    } else {
                        long                lUseTime = 0;

                        if (null != dicOption[ "time" ]) {
                            lUseTime = (long)dicOption[ "time" ];
                        }

                        ViewCharacterManager             oCharacterMan = m_RunningWork.GetViewCharacterMan();
                        ViewCharacterLive2D              oCharacter = (ViewCharacterLive2D)oCharacterMan.GetFenvaVioViewCharacter(sName);

                        if (null == oCharacter) {
                            bRes = false;
                        } else {
                            oCharacter.Hide( lUseTime );

                            io_EFParam.workTempObject = (object)oCharacter;
                            io_EFParam.workExecRunCount = 20;
                        }
                    }
                    break;

                case 20:
                    ViewCharacterLive2D              oCharacterLive2D = (ViewCharacterLive2D)io_EFParam.workTempObject;
                    if (!oCharacterLive2D.IsRunning()) {
                        bRes = false;
                    }
                    break;
            }

            return bRes;
        }


        /// <summary>
        /// Fades in the overlap layer with the color string and a time. It uses the engine default
        /// fade-in time when time is left at its default, and waits until the overlap view stops
        /// running.
        /// </summary>
        private bool prvExecOVERLAP_FADEIN( EnterFrameParam io_EFParam, EXEC_OWNER i_Owner, uint i_ID )
        {
            Dictionary<string, object>           dicOption = io_EFParam.dicOption;
            RunningWorkParam                     pRunningWork = m_RunningWork;
            bool                                 bRes = true;

            switch (io_EFParam.workExecRunCount) {
                case 0:
                    if (prvPPCheckAndAddAsyncEnterFrame( io_EFParam, 10, "wait", true, "OVERLAP_FADEIN" )) {
                        bRes = false;
                    }
                    break;
                case 10:
                    MmLogUtil.stfDebugLog(">>>> OVERLAP_FADEIN 描画");

                    string     sRGBA = null;
                    long       lFadeTime = 0;
                    if (null != dicOption[ "color" ]) {
                        sRGBA = dicOption[ "color" ] as string;
                    }
                    if (null != dicOption[ "time" ]) {
                        lFadeTime = (long)dicOption[ "time" ];
                    }
                    if (prvPPIsDefaultValue( dicOption, "time" ) && pRunningWork.GetDefaultParam().isSetOverlapFadeInTime()) {
                        lFadeTime = pRunningWork.GetDefaultParam().overlapFadeInTime;
                        MmLogUtil.stfDebugLog( "### OVERLAP_FADEIN デフォルト値使用 time="+lFadeTime );
                    }

                    if (0 > lFadeTime) {
                        lFadeTime = 0;
                    }
                    pRunningWork.GetViewOverlap().FadeIn(
                        sRGBA,
                        lFadeTime
                    );

                    io_EFParam.workExecRunCount = 20;
                    break;

                case 20:
                    if (!pRunningWork.GetViewOverlap().IsRunning()) {
                        bRes = false;
                    }
                    break;
            }

            return bRes;
        }


        /// <summary>
        /// Mirror of overlap_fadein without a color, using the default fade-out time.
        /// </summary>
        private bool prvExecOVERLAP_FADEOUT( EnterFrameParam io_EFParam, EXEC_OWNER i_Owner, uint i_ID )
        {
            Dictionary<string, object>           dicOption = io_EFParam.dicOption;
            RunningWorkParam                     pRunningWork = m_RunningWork;

            bool                                 bRes = true;
            switch (io_EFParam.workExecRunCount) {
                case 0:
                    if (prvPPCheckAndAddAsyncEnterFrame( io_EFParam, 10, "wait", true, "OVERLAP_FADEOUT" )) {
                        bRes = false;
                    }
                    break;

                case 10:
                    MmLogUtil.stfDebugLog(">>>> OVERLAP_FADEOUT 描画");

                    long       lFadeTime = 0;
                    if (null != dicOption[ "time" ]) {
                        lFadeTime = (long)dicOption[ "time" ];
                    }
                    if (prvPPIsDefaultValue( dicOption, "time" ) && pRunningWork.GetDefaultParam().isSetOverlapFadeOutTime()) {
                        lFadeTime = pRunningWork.GetDefaultParam().overlapFadeOutTime;
                        MmLogUtil.stfDebugLog( "### OVERLAP_FADEOUT デフォルト値使用 time="+lFadeTime );
                    }

                    if (0 > lFadeTime) {
                        lFadeTime = 0;
                    }
                    
                    pRunningWork.GetViewOverlap().FadeOut(
                        lFadeTime
                    );

                    io_EFParam.workExecRunCount = 20;
                    break;

                case 20:
                    if (!pRunningWork.GetViewOverlap().IsRunning()) {
                        bRes = false;
                    }
                    break;
            }

            return bRes;
        }


        /// <summary>
        /// Builds the sequence that a jump or subroutine moves to. It returns null when the target
        /// option is missing, the scenario is unknown or null, or the label is not in that
        /// scenario's label_map. The scenario key is chosen in rising priority: current scenario,
        /// then i_DefSceKey, then the storage option. With i_bCheckArgs, options p1, p2 and so on
        /// are collected in order.
        /// </summary>
        private SequenceParam prvPPSeq_CreateFenvaVioSequenceParam( Dictionary<string, object> i_dicOption, string i_DefSceKey, string i_TargetKey, string i_StorageKey, bool i_bCheckArgs )
        {
            SequenceParam oSeq = null;

            if (null == i_dicOption[ i_TargetKey ]) {
            } else {
                string                     sLabel = i_dicOption[ i_TargetKey ] as string;
                Dictionary<string, ScenarioLoader>    dicScenarioMap = m_ref_SeqResource.scenarioMap;
                string                     sSceKey = m_CurrentSequence.scenarioKey;

                /// storage が指定されていれば該当するシナリオキーを使用する
                if (null != i_DefSceKey) {
                    sSceKey = i_DefSceKey;
                }
                if (null != i_dicOption[ i_StorageKey ]) {
                    sSceKey = i_dicOption[ i_StorageKey ] as string;
                }

                if (!dicScenarioMap.ContainsKey( sSceKey ) || null == dicScenarioMap[ sSceKey ]) {
                } else {
                    ScenarioLoader         oLoader = dicScenarioMap[ sSceKey ];
                    Dictionary<string, object>      dicCmdPack = oLoader.GetCmdPack();
                    Dictionary<string, object>      dicLabelMap = dicCmdPack[ "label_map" ] as Dictionary<string, object>;

                    if (!dicLabelMap.ContainsKey( sLabel ) || null == dicLabelMap[ sLabel ]) {
                    } else {

                        List<object>  vArgs = null;
                        // 引数群を取得する
                        if (i_bCheckArgs) {
                            string     sArgKey = null;
                            int        iArgNo = 1;
                            vArgs = new List<object>();

                            // Collection stops at the first gap: p1, p2 and p4 give two arguments,
                            // and p4 is never read.
                            while (true) {
                                sArgKey = "p" + iArgNo;

                                if (i_dicOption.ContainsKey( sArgKey )) {
                                    vArgs.Add( i_dicOption[ sArgKey ] );
                                    iArgNo++;
                                } else {
                                    break;
                                }
                            }

                            // An empty argument list is stored as null, so prvParseOptionParam
                            // returns the command options unchanged.
                            if (0 >= vArgs.Count) {
                                vArgs = null;
                            }
                        }

                        // The label_map value is stored as a long and becomes the new index;
                        // Execute adds one after this handler returns.
                        oSeq = new SequenceParam( sSceKey, (int)(long)dicLabelMap[ sLabel ], vArgs );
                    }
                }
            }

            return oSeq;
        }


        /// <summary>
        /// Replaces the current sequence without saving it, so a later return goes to whatever
        /// caller is already on the stack. Arguments are not collected, so the target runs with
        /// null argv and its placeholders are not substituted. An unresolved target leaves the
        /// current sequence running.
        /// </summary>
        private bool prvExecJUMP( EnterFrameParam io_EFParam, EXEC_OWNER i_Owner, uint i_ID )
        {
            Dictionary<string, object>           dicOption = io_EFParam.dicOption;

            SequenceParam    oSeq = prvPPSeq_CreateFenvaVioSequenceParam( dicOption, null, "target", "storage", false );

            if (null != oSeq) {
                m_CurrentSequence = oSeq;
            }

            return false;
        }


        /// <summary>
        /// Calls a label as a subroutine, passing p1, p2... as arguments. When no storage option is
        /// given, it falls back to the engine default storage.
        /// </summary>
        private bool prvExecSUBROUTINE( EnterFrameParam io_EFParam, EXEC_OWNER i_Owner, uint i_ID )
        {
            Dictionary<string, object>           dicOption = io_EFParam.dicOption;
            string                               sDefaultStorage = null;
            MdlDefaultParam                      pDefParam = m_RunningWork.GetDefaultParam();
            if (pDefParam.isSetSubroutineStorage()) {
                sDefaultStorage = pDefParam.subroutineStorage;
            }

            SequenceParam    oSeq = prvPPSeq_CreateFenvaVioSequenceParam( dicOption, sDefaultStorage, "target", "storage", true );

            if (null != oSeq) {
                // The caller is pushed with its index still on this command; both subroutine_end
                // and the end-of-list path advance that index by one after popping.
                m_RunningWork.GetSequenceParamStack().Push( m_CurrentSequence );
                m_CurrentSequence = oSeq;
            }

            return false;
        }


        /// <summary>
        /// Returns to the caller on the stack; with an empty stack it does nothing, and the current
        /// list simply continues.
        /// </summary>
        private bool prvExecSUBROUTINE_END( EnterFrameParam io_EFParam, EXEC_OWNER i_Owner, uint i_ID )
        {
            Stack<SequenceParam>  oStack = m_RunningWork.GetSequenceParamStack();
            if (0 < oStack.Count) {
                m_CurrentSequence = oStack.Pop();
            }

            return false;
        }


        /// <summary>
        /// Waits for time milliseconds using the shared wait component; without time it finishes
        /// immediately.
        /// </summary>
        private bool prvExecWAIT( EnterFrameParam io_EFParam, EXEC_OWNER i_Owner, uint i_ID )
        {
            Dictionary<string, object>           dicOption = io_EFParam.dicOption;
            bool                                 bRes = true;

            switch (io_EFParam.workExecRunCount) {
            case 0:
                if (null != dicOption[ "time" ]) {
                    m_RunningWork.GetCpntWait().Start( (long)dicOption[ "time" ] );
                    io_EFParam.workExecRunCount = 10;
                } else {
                    bRes = false;
                }
                break;
            case 10:
                if (!m_RunningWork.GetCpntWait().IsRunning()) {
                    bRes = false;
                }
                break;
            }

            return bRes;
        }


        /// <summary>
        /// Fade timing for BGM commands, held as a reference object in workTempObject. The start
        /// time is taken when it is constructed at step 10.
        /// </summary>
        private class SoundFadeParam
        {
            public SoundFadeParam( long i_ExecTimeMS, float i_BeginVolume, float i_EndVolume )
            {
                beginTimeMS = KcTimeUtil.stfGetNowMS();
                execTimeMS = i_ExecTimeMS;
                beginVolume = i_BeginVolume;
                endVolume = i_EndVolume;
            }

            public long    beginTimeMS    { get; private set; }
            public long    execTimeMS     { get; private set; }
            public float   beginVolume    { get; private set; }
            public float   endVolume      { get; private set; }
        }


        /// <summary>
        /// Clamps a volume to the range 0 to 100 and scales it to 0 to 1; for example, 150 gives
        /// 1.0, -5 gives 0.0 and 50 gives 0.5.
        /// </summary>
        float prvPPSound_CalcVolume( long i_VolumeParam )
        {
            float                    fRes = 0;
            long                     lParam = i_VolumeParam;

            if (100 < lParam) {
                lParam = 100;
            }
            else if (0 > lParam) {
                lParam = 0;
            }

            fRes = (float)lParam / 100.0f;

            return fRes;
        }


        /// <summary>
        /// True once elapsed time reaches execTimeMS. A fade time of 0 is finished at once, which
        /// is why callers test this before computing the volume, since that calculation divides by
        /// execTimeMS.
        /// </summary>
        bool prvPPSound_IsEndFade( SoundFadeParam i_FadeParam )
        {
            bool  bRes = false;

            long  lNowMS = KcTimeUtil.stfGetNowMS();
            if (lNowMS - i_FadeParam.beginTimeMS >= i_FadeParam.execTimeMS) {
                bRes = true;
            }

            return bRes;
        }


        /// <summary>
        /// Linear interpolation between the begin and end volume; for example, 0 to 1 over 2000 ms
        /// with 500 ms elapsed gives 0.25.
        /// </summary>
        float prvPPSound_GetNowVolume( SoundFadeParam i_FadeParam )
        {
            long        lNowMS = KcTimeUtil.stfGetNowMS();
            long        lDiffMS = lNowMS - i_FadeParam.beginTimeMS;
            float       fRate = (float)lDiffMS / (float)i_FadeParam.execTimeMS;
            float       fValueRange = i_FadeParam.endVolume - i_FadeParam.beginVolume;

            return (fValueRange * fRate) + i_FadeParam.beginVolume;
        }

        /// <summary>
        /// Starts BGM, looping by default at volume 100, sets the output volume to 0, then fades it
        /// up to 1 over the chosen time. The time is the engine default fade-in when the option is
        /// left at its default.
        /// </summary>
        private bool prvExecBGM_PLAY( EnterFrameParam io_EFParam, EXEC_OWNER i_Owner, uint i_ID )
        {
            bool                                 bRes = true;

            switch (io_EFParam.workExecRunCount) {
                case 0:
                    if (prvPPCheckAndAddAsyncEnterFrame( io_EFParam, 10, "wait", true, "BGM_PLAY" )) {
                        bRes = false;
                    }
                    break;
                case 10:
                    MmLogUtil.stfDebugLog(">>>> BGM_PLAY BGM再生");
                    Dictionary<string, object>           dicOption = io_EFParam.dicOption;
                    string                               sStorage = null;
                    if (null != dicOption[ "storage" ]) {
                        sStorage = dicOption[ "storage" ] as string;
                    }

                    if (null == sStorage) {
                        MmLogUtil.stfDebugLog( "XXX Error. BGM_PLAY 必須パラメータが未定義 storage="+sStorage );
                        bRes = false;
                    } else {
                        bool          bLoop = true;
                        long          lVolumeParam = 100;
                        long          lFadeTime = 0;

                        if (null != dicOption[ "loop" ]) {
                            bLoop = (bool)dicOption[ "loop" ];
                        }
                        if (null != dicOption[ "volume" ]) {
                            lVolumeParam = (long)dicOption[ "volume" ];
                        }
                        if (null != dicOption[ "time" ]) {
                            lFadeTime = (long)dicOption[ "time" ];
                        }
                        if (prvPPIsDefaultValue( dicOption, "time" ) && m_RunningWork.GetDefaultParam().isSetBgmFadeInTime()) {
                            lFadeTime = m_RunningWork.GetDefaultParam().bgmFadeInTime;
                            MmLogUtil.stfDebugLog( "### BGM_PLAY デフォルト値使用 time="+lFadeTime );
                        }
                        if (0 > lFadeTime) {
                            lFadeTime = 0;
                        }

                        io_EFParam.workTempObject = new SoundFadeParam( lFadeTime, 0.0f, 1.0f );
                        m_SoundManager.PlayBGM( sStorage, lVolumeParam, bLoop );
                        // Starting silent means the first audible level comes from the fade, so a
                        // fade time of 0 jumps straight to full volume on the next call.
                        m_SoundManager.SetVolumeBGM( 0 );
                        io_EFParam.workExecRunCount = 20;
                    }
                    break;

                // Once the fade ends, the final volume is applied and the command finishes; until
                // then, each call sets the interpolated volume.
                case 20:
                    SoundFadeParam                       oParam = io_EFParam.workTempObject as SoundFadeParam;
                    float                                fVol = 0.0f;
                    if (prvPPSound_IsEndFade( oParam )) {
                        fVol = oParam.endVolume;
                        bRes = false;
                    } else {
                        fVol = prvPPSound_GetNowVolume( oParam );
                    }
                    m_SoundManager.SetVolumeBGM( fVol );
                    break;
            }

            return bRes;
        }


        /// <summary>
        /// Fades the BGM from 1 down to 0 over the chosen time, then stops all BGM. It uses the
        /// engine default fade-out time when time is left at its default.
        /// </summary>
        private bool prvExecBGM_STOP( EnterFrameParam io_EFParam, EXEC_OWNER i_Owner, uint i_ID )
        {
            bool                                 bRes = true;

            switch (io_EFParam.workExecRunCount) {
                case 0:
                    if (prvPPCheckAndAddAsyncEnterFrame( io_EFParam, 10, "wait", true, "BGM_STOP" )) {
                        bRes = false;
                    }
                    break;
                case 10:
                    MmLogUtil.stfDebugLog(">>>> BGM_STOP BGM停止");
                    Dictionary<string, object>           dicOption = io_EFParam.dicOption;
                    long                                 lFadeTime = 0;

                    if (null != dicOption[ "time" ]) {
                        lFadeTime = (long)dicOption[ "time" ];
                    }
                    if (prvPPIsDefaultValue( dicOption, "time" ) && m_RunningWork.GetDefaultParam().isSetBgmFadeOutTime()) {
                        lFadeTime = m_RunningWork.GetDefaultParam().bgmFadeOutTime;
                        MmLogUtil.stfDebugLog( "### BGM_STOP デフォルト値使用 time="+lFadeTime );
                    }
                    if (0 > lFadeTime) {
                        lFadeTime = 0;
                    }

                    io_EFParam.workTempObject = new SoundFadeParam( lFadeTime, 1.0f, 0.0f );
                    io_EFParam.workExecRunCount = 20;
                    break;
                case 20:
                    SoundFadeParam                       oParam = io_EFParam.workTempObject as SoundFadeParam;
                    if (prvPPSound_IsEndFade( oParam )) {
                        m_SoundManager.StopAllBGM();
                        bRes = false;
                    } else {
                        m_SoundManager.SetVolumeBGM( prvPPSound_GetNowVolume( oParam ) );
                    }
                    break;
            }

            return bRes;
        }


        /// <summary>
        /// Plays a sound effect, once by default, at volume 100. clear=true stops every playing
        /// effect first. It finishes in one call, and a missing storage is only logged.
        /// </summary>
        private bool prvExecSE_PLAY( EnterFrameParam io_EFParam, EXEC_OWNER i_Owner, uint i_ID )
        {
            Dictionary<string, object>           dicOption = io_EFParam.dicOption;
            string                               sStorage = null;
            if (null != dicOption[ "storage" ]) {
                sStorage = dicOption[ "storage" ] as string;
            }

            if (null == sStorage) {
                MmLogUtil.stfDebugLog( "XXX Error. SE_PLAY 必須パラメータが未定義 storage="+sStorage );
            } else {
                bool          bLoop = false;
                bool          bClear = false;
                long          lVolumeParam = 100;

                if (null != dicOption[ "loop" ]) {
                    bLoop = (bool)dicOption[ "loop" ];
                }
                if (null != dicOption[ "clear" ]) {
                    bClear = (bool)dicOption[ "clear" ];
                }
                if (null != dicOption[ "volume" ]) {
                    lVolumeParam = (long)dicOption[ "volume" ];
                }

                if (bClear) {
                    m_SoundManager.StopAllSE();
                }
                m_SoundManager.PlaySE( sStorage, lVolumeParam, bLoop );
            }

            return false;
        }


        /// <summary>
        /// Stops every sound effect in one call.
        /// </summary>
        private bool prvExecSE_STOP( EnterFrameParam io_EFParam, EXEC_OWNER i_Owner, uint i_ID )
        {
            m_SoundManager.StopAllSE();
            return false;
        }


        /// <summary>
        /// Plays a voice at volume 100 unless volume is given, first stopping every playing voice
        /// when clear is true; it finishes in one call.
        /// </summary>
        private bool prvExecVOICE_PLAY( EnterFrameParam io_EFParam, EXEC_OWNER i_Owner, uint i_ID )
        {
            Dictionary<string, object>           dicOption = io_EFParam.dicOption;
            string                               sStorage = null;
            if (null != dicOption[ "storage" ]) {
                sStorage = dicOption[ "storage" ] as string;
            }

            if (null == sStorage) {
                MmLogUtil.stfDebugLog( "XXX Error. VOICE_PLAY 必須パラメータが未定義 storage="+sStorage );
            } else {
                bool          bLoop = false;
                bool          bClear = false;
                long          lVolumeParam = 100;

                if (null != dicOption[ "clear" ]) {
                    bClear = (bool)dicOption[ "clear" ];
                }
                if (null != dicOption[ "volume" ]) {
                    lVolumeParam = (long)dicOption[ "volume" ];
                }

                if (bClear) {
                    m_SoundManager.StopAllVoice();
                }
                m_SoundManager.PlayVoice( sStorage, lVolumeParam, bLoop );
            }

            return false;
        }


        /// <summary>
        /// Stops every voice in one call.
        /// </summary>
        private bool prvExecVOICE_STOP( EnterFrameParam io_EFParam, EXEC_OWNER i_Owner, uint i_ID )
        {
            m_SoundManager.StopAllVoice();
            return false;
        }

        
        /// <summary>
        /// Types text into the text view and animates the mouth of the active character set by
        /// name_area while the view is adding words. An input action at any step sets the skip
        /// flag, which completes the text at once. When the command ends, the mouth animation is
        /// stopped.
        /// </summary>
        private bool prvExecTEXT( EnterFrameParam io_EFParam, EXEC_OWNER i_Owner, uint i_ID )
        {
            Dictionary<string, object>           dicOption = io_EFParam.dicOption;
            ViewCharacter_base                   pCharacter = m_RunningWork.GetViewCharacterMan().GetFenvaVioViewCharacter( m_RunningWork.currentActiveCharacterName );

            bool                                 bRes = true;

            // Checked before the step switch, so input on any frame, including the first, takes
            // effect at once.
            if (Utility.stfIsInputAction()) {
                m_bSkipText = true;
            }

            switch (io_EFParam.workExecRunCount) {
                case 0:
                    string       sText = null;

                    if (null != dicOption[ "text" ]) {
                        sText = dicOption[ "text" ] as string;
                    }

                    if (null == sText) {
                        bRes = false;
                    }
                    MmLogUtil.stfDebugLog( sText );
                    m_RunningWork.GetViewText().AddText( sText, 40 );

                    // The mouth animation starts with the text and is then driven word by word at
                    // step 10.
                    if (null != pCharacter) {
                        pCharacter.PlayMouthAutoAnimation();
                    }

                    io_EFParam.workExecRunCount = 10;
                    break;
                case 10:
                    if (m_RunningWork.GetViewText().IsRunning()) {
                        if (null != pCharacter) {
                            string              sCurrentCharacter = m_RunningWork.GetViewText().GetCurrentAddWord();
                            pCharacter.ChangeMouthAnimation( sCurrentCharacter );
                        }
                    } else {
                        bRes = false;
                    }
                    break;
            }

            // With the flag set, the text is completed and the command ends in this same call; the
            // flag stays set for the following text and r commands.
            if (m_bSkipText) {
                m_RunningWork.GetViewText().Skip();
                bRes = false;
            }

            // Covers both ways of finishing, normal and skipped, so the mouth stops in either
            // case.
            if (!bRes) {
                if (null != pCharacter) {
                    pCharacter.StopMouthAnimation();
                }
            }

            return bRes;
        }


        /// <summary>
        /// Clears the text view and finishes at once.
        /// </summary>
        private bool prvExecCM( EnterFrameParam io_EFParam, EXEC_OWNER i_Owner, uint i_ID )
        {
            m_RunningWork.GetViewText().ClearText();

            return false;
        }


        /// <summary>
        /// Waits for input. While none arrives, the return mark is shown with true and the command
        /// stays on the main queue; on the frame of an input action, the mark is updated with false
        /// and the script continues.
        /// </summary>
        private bool prvExecL( EnterFrameParam io_EFParam, EXEC_OWNER i_Owner, uint i_ID )
        {
            RunningWorkParam                     pRunningWork = m_RunningWork;

            bool                                 bRes = true;
            bool                                 bUserExec = true;

            if (Utility.stfIsInputAction()) {
                bUserExec = false;
                bRes = false;
            }

            pRunningWork.GetViewText().ShowReturnMark( bUserExec );

            return bRes;
        }


        /// <summary>
        /// Adds a line break to the text view in one call.
        /// </summary>
        private bool prvExecR( EnterFrameParam io_EFParam, EXEC_OWNER i_Owner, uint i_ID )
        {
            m_RunningWork.GetViewText().AddReturn();

            return false;
        }


        /// <summary>
        /// Hides the message window in one call.
        /// </summary>
        private bool prvExecMSG_WINDOW_HIDE( EnterFrameParam io_EFParam, EXEC_OWNER i_Owner, uint i_ID )
        {
            m_RunningWork.GetViewText().ShowMsgWindow( false );

            return false;
        }
    }
}
