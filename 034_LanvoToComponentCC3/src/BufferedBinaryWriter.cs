/*
 * Declares a class with no state and an empty constructor.
 */
namespace LanvoTo.Component.CC3
{
    class BufferedBinaryWriter
    {
        public BufferedBinaryWriter()
        {

        }
    }
}
