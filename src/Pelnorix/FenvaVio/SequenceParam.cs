/*
 * Records a point in a scenario: its key, an index and an argument list. Key and index can change
 * after construction, while argv keeps the list passed in, not a copy.
 */
using System.Collections.Generic;

namespace Pelnorix.FenvaVio
{
    //////////////////////////////////////////////

    public sealed class SequenceParam
    {
        public SequenceParam( string i_Key, int i_Index, List<object> i_Arg )
        {
            scenarioKey  = i_Key;
            index        = i_Index;
            argv = i_Arg;
        }

        //////////////////////////////////////////

        public string scenarioKey { get; set; }
        public int    index       { get; set; }
        public List<object> argv { get; private set; }
    }
}
