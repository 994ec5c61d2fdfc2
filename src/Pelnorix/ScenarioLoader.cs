/*
 * Downloads a scenario JSON file through WWW and parses it into a command pack dictionary,
 * reporting its state by polling. Initialize starts the request. Loading is called repeatedly and,
 * once the download finishes or fails, disposes the WWW and latches LOADED or ERROR; GetCmdPack
 * and GetError then expose the outcome. Release frees the request and clears the pack.
 */
namespace Pelnorix
{
    using Obsadex;
    using Mimir;
    using UnityEngine;
    using System;
    using System.Collections.Generic;
    using MiniJSON;


    /** シナリオローダ */
    public sealed class ScenarioLoader : KcIReleasable
    {
        //================================
        // 列挙型定義
        //================================

        public enum LOAD_RESULT
        {
            /** 読み込み結果なし */
            NONE = 0,

            /** 読み込み中 */
            NOW_LOADING,

            /** 読み込み完了 */
            LOADED,

            /** エラー */
            ERROR,
        }

        //================================
        // メンバ変数
        //================================

        /** ダウンロード用WWW */
        private WWW m_WWW;

        /** 読み込み結果 */
        private LOAD_RESULT m_Result;

        /** エラーコード */
        private string m_Error;

        /** シナリオコマンドパック */
        private Dictionary<String, System.Object> m_dicCmdPack;


        //================================
        // コンストラクタ
        //================================

        //----------------------------------------------------------------
        /** コンストラクタ */
        public ScenarioLoader()
        {
        }


        //================================
        // プライベートメソッド
        //================================

        //----------------------------------------------------------------
        /** WWWの解放 */
        private void prvDisposeWWW()
        {
            if ( null != m_WWW )
            {
                m_WWW.Dispose();
                m_WWW = null;
            }
        }


        //----------------------------------------------------------------
        /** 読み込み終了時 */
        private void prvLoaded()
        {
            string cmd_json = m_WWW.text;

            // The as cast yields null if the JSON's top level is not an object, and GetCmdPack
            // then returns null.
            m_dicCmdPack = Json.Deserialize( cmd_json ) as Dictionary<String, System.Object>;
        }


        //================================
        // パブリックメソッド
        //================================

        //----------------------------------------------------------------
        /** 初期化 */
        public void Initialize( string i_Host, string i_FileName )
        {
            // For a host containing http, the scenario's version from ResourcesManager is appended
            // as a query string, so "s01.json" with version 3 becomes "s01.json?3". Other hosts
            // use the bare path.
            if (i_Host.Contains ("http")) {
                int version = ResourcesManager.getAssetBundleVersion (i_FileName);
                i_FileName = i_FileName + "?" + version;
            }


            UnityEngine.Debug.Log("ScenarioLoader: " + i_Host + i_FileName);

            m_WWW = new WWW( i_Host + i_FileName );
            m_Result = LOAD_RESULT.NOW_LOADING;
        }


        //----------------------------------------------------------------
        /** 解放 */
        public void Release()
        {
            prvDisposeWWW();

            if ( null != m_dicCmdPack )
            {
                // Clearing also empties the dictionary for anyone still holding the reference
                // returned by GetCmdPack.
                m_dicCmdPack.Clear();
                m_dicCmdPack = null;
            }
        }


        //----------------------------------------------------------------
        /** 読み込み */
        public LOAD_RESULT Loading()
        {
            // Before Initialize the result is NONE, and it is returned as is without touching any
            // request.
            if ( LOAD_RESULT.NONE == m_Result )
            {
                return m_Result;
            }

            // Once disposed, the WWW is null, so later calls skip this block and keep returning
            // the latched LOADED or ERROR.
            if ( null != m_WWW )
            {
                // The error is checked before isDone, so a failed download is never parsed.
                if ( false == string.IsNullOrEmpty( m_WWW.error ) )
                {
                    m_Error = m_WWW.error;
                    prvDisposeWWW();
                    m_Result = LOAD_RESULT.ERROR;
                }
                else if ( true == m_WWW.isDone )
                {
                    prvLoaded();

                    prvDisposeWWW();
                    m_Result = LOAD_RESULT.LOADED;
                }
                else
                {
                    m_Result = LOAD_RESULT.NOW_LOADING;
                }
            }

            return m_Result;
        }


        //----------------------------------------------------------------
        /** コマンドパックを返す */
        public Dictionary<String, System.Object> GetCmdPack()
        {
            return m_dicCmdPack;
        }

        //----------------------------------------------------------------
        /** エラーコードを返す */
        public string GetError()
        {
            // Null until a download fails.
            return m_Error;
        }

    }

}
