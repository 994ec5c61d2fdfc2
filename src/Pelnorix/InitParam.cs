/* ------------------------------------------------------------------------- */
/* InitParam.cs
/*
/* Pelnorixを初期化する為のパラメータ
/* ------------------------------------------------------------------------- */
namespace Pelnorix
{
    /// <summary>
    /// Bundle of startup settings. The constructor is the only place values are set, because every
    /// property has a private setter.
    /// </summary>
    public sealed class InitParam
    {
        /// <summary>
        /// The three volume arguments default to 1.0 when omitted. No argument is checked, so null
        /// paths or any float volume are stored exactly as passed.
        /// </summary>
        public InitParam(string      i_PathBundleHost,
                         string      i_PathScenario, 
                         string      i_PathData, 
                         string      i_BodyAssetFileName,
                         float        i_ZBase,
                         float        i_ZStep,
                         float        i_BgmVolume = 1.0f,
                         float        i_SeVolume = 1.0f,
                         float        i_VoiceVolume = 1.0f)
        {
            this.pathBundleHost    = i_PathBundleHost;
            this.pathScenario      = i_PathScenario;
            this.pathData          = i_PathData;
            this.bodyAssetFileName = i_BodyAssetFileName;
            this.ZBase             = i_ZBase;
            this.ZStep             = i_ZStep;
            this.bgmVolume         = i_BgmVolume;
            this.seVolume          = i_SeVolume;
            this.voiceVolume       = i_VoiceVolume;
        }

        /// <summary>
        /// Read-only from outside; every value is the one given to the constructor.
        /// </summary>
        public string pathBundleHost { get; private set; }
        public string pathScenario { get; private set; }
        public string pathData { get; private set; }
        public string bodyAssetFileName { get; private set; }
        public float ZBase { get; private set; }
        public float ZStep { get; private set; }
        public float bgmVolume { get; private set; }
        public float seVolume { get; private set; }
        public float voiceVolume { get; private set; }
    }
}
/* vim: set expandtab ts=4 sw=4: */
