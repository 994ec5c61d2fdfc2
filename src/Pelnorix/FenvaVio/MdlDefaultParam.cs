/*
 * Holds optional default fade times and a subroutine storage name, where -1 or null means not set.
 */
namespace Pelnorix.FenvaVio
{
    //////////////////////////////////////////////

    public sealed class MdlDefaultParam
    {
        public MdlDefaultParam()
        {
            // -1 marks each time as unset; the isSet checks accept any value from 0 upward, so a
            // time of 0 counts as set.
            bgCrossFadeTime      = -1;
            bgmFadeInTime        = -1;
            bgmFadeOutTime       = -1;
            overlapFadeInTime    = -1;
            overlapFadeOutTime   = -1;
            subroutineStorage    = null;
        }

        //////////////////////////////////////////

        public long bgCrossFadeTime      { get; set; }
        public long bgmFadeInTime        { get; set; }
        public long bgmFadeOutTime       { get; set; }
        public long overlapFadeInTime    { get; set; }
        public long overlapFadeOutTime   { get; set; }
        public string subroutineStorage    { get; set; }

        //////////////////////////////////////////

        public bool isSetBgCrossFadeTime()    { return 0 <= bgCrossFadeTime;    }
        public bool isSetBgmFadeInTime()      { return 0 <= bgmFadeInTime;      }
        public bool isSetBgmFadeOutTime()     { return 0 <= bgmFadeOutTime;     }
        public bool isSetOverlapFadeInTime()  { return 0 <= overlapFadeInTime;  }
        public bool isSetOverlapFadeOutTime() { return 0 <= overlapFadeOutTime; }

        /// <summary>
        /// Only null counts as unset for the storage name.
        /// </summary>
        public bool isSetSubroutineStorage() { return null != subroutineStorage; }
    }
}
