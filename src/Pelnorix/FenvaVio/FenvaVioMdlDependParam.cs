/*
 * Holds an X and Y offset as a plain mutable pair, both starting at zero.
 */
namespace Pelnorix.FenvaVio
{
    //////////////////////////////////////////////

    public sealed class FenvaVioMdlDependParam
    {
        public FenvaVioMdlDependParam()
        {
            offsetX = 0.0f;
            offsetY = 0.0f;
        }

        //////////////////////////////////////////

        public float offsetX { get; set; }
        public float offsetY { get; set; }
    }
}
