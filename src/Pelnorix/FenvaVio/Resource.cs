/*
 * Gathers the assets for one run: the start scenario key, base volumes for BGM, SE and voice, maps
 * of scenarios, background textures, sounds and Live2D models, and three body GameObjects picked
 * out of a loaded asset array by name. The maps start empty and are filled elsewhere. Release
 * frees what each map needs freed and then drops the maps.
 */
using System.Collections.Generic;
using UnityEngine;
using Obsadex;

namespace Pelnorix.FenvaVio
{
    //////////////////////////////////////////////

    public sealed class Resource : KcIReleasable
    {
        public Resource( string i_StartScenarioKey, float i_VolumeBGM, float i_VolumeSE, float i_VolumeVoice, object[] i_BodyAssetObjects )
        {
            startScenarioKey = i_StartScenarioKey;

            baseVolumeBGM   = i_VolumeBGM;
            baseVolumeSE    = i_VolumeSE;
            baseVolumeVoice = i_VolumeVoice;

            scenarioMap = new Dictionary<string, ScenarioLoader>();
            imgBGMap    = new Dictionary<string, Texture2D>();
            soundMap    = new Dictionary<string, AudioClip>();
            live2dMap   = new Dictionary<string, GreatMan>();

            // i_BodyAssetObjects must not be null; entries that are not GameObjects are skipped.
            int                      iLength    = i_BodyAssetObjects.Length;
            int                      i          = 0;
            object                   objLoadObj = null;
            GameObject               goBody     = null;

            for(i=0;i<iLength;++i)
            {
                objLoadObj = i_BodyAssetObjects[i];

                if ( !( objLoadObj is GameObject ) )
                {
                    continue;
                }

                goBody = (GameObject)objLoadObj;

                // Names other than the three listed are not stored, and a repeated name keeps the
                // last match; a property stays null when no object has its name.
                switch ( goBody.name )
                {
                case "Pelnorix"    : bodyGO_Pelnorix    = goBody; break;
                case "Overlap"    : bodyGO_Overlap    = goBody; break;
                case "ReturnMark" : bodyGO_ReturnMark = goBody; break;
                }
                // Every GameObject in the array is deactivated, whether its name matched or not.
                goBody.SetActive( false );
            }
        }

        //////////////////////////////////////////

        public string                            startScenarioKey { get; private set; }

        //////////////////////////////////////////

        public float                             baseVolumeBGM    { get; private set; }
        public float                             baseVolumeSE     { get; private set; }
        public float                             baseVolumeVoice  { get; private set; }

        //////////////////////////////////////////

        public Dictionary<string, ScenarioLoader> scenarioMap     { get; private set; }
        public Dictionary<string, Texture2D>     imgBGMap         { get; private set; }
        public Dictionary<string, AudioClip>     soundMap         { get; private set; }
        public Dictionary<string, GreatMan>      live2dMap        { get; private set; }

        public GameObject                        bodyGO_Pelnorix    { get; private set; }
        public GameObject                        bodyGO_Overlap    { get; private set; }
        public GameObject                        bodyGO_ReturnMark { get; private set; }

        //////////////////////////////////////////
        #region "KcIReleasable[KcIF_Management.cs]"

        public void Release()
        {
            // Scenario loaders get Release and Live2D models get dispose. Textures and clips get
            // an empty callback, so nothing is called on them before their maps are dropped.
            Utility.stfReleaseMap<string, ScenarioLoader>( scenarioMap, (i_Value)=>{
                i_Value.Release();
            });
            scenarioMap = null;

            Utility.stfReleaseMap<string, Texture2D>( imgBGMap, (i_Value)=>{
            });
            imgBGMap = null;

            Utility.stfReleaseMap<string, AudioClip>( soundMap, (i_Value)=>{
            });
            soundMap = null;

            Utility.stfReleaseMap<string, GreatMan>( live2dMap, (i_Value)=>{
                i_Value.dispose();
            });
            live2dMap = null;
        }

        #endregion
        //////////////////////////////////////////
    }
}
