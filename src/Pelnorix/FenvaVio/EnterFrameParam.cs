/*
 * Holds one per-frame command: the function to run, its command name, an option dictionary and
 * scratch state for the run. The constructor can also copy another instance.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Pelnorix.FenvaVio
{
    //////////////////////////////////////////////

    public sealed class EnterFrameParam
    {
        public EnterFrameParam( EnterFrameParam i_Src = null )
        {
            // Clears every property first, so a null source gives an empty instance.
            Reset();

            if ( null != i_Src )
            {
                funcExec           = i_Src.funcExec          ;
                cmd                = i_Src.cmd               ;
                // The dictionary is new but its values are shared with the source. The source's
                // dicOption must not be null, because the Dictionary copy constructor rejects
                // null.
                dicOption          = new Dictionary<string,object>(i_Src.dicOption);
                workExecRunCount   = i_Src.workExecRunCount  ;
                workTempObject     = null                    ; // 転写しない
            }
        }

        //////////////////////////////////////////

        public Sequencer.dgExec                  funcExec         { get; set; }
        public string                            cmd              { get; set; }
        public Dictionary<string, object>        dicOption        { get; set; }
        public uint                              workExecRunCount { get; set; }
        public object                            workTempObject   { get; set; }

        //////////////////////////////////////////

        public void Reset()
        {
            funcExec            = null;
            cmd                 = null;
            dicOption           = null;
            workExecRunCount    = 0;
            workTempObject      = null;
        }
    }
}
