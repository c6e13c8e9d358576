/*
 * TSValueData holding bytes, wrapped in a ByteArray when given an array.
 */
using System;

namespace PRITANEX.Shared.Items
{
    [Serializable]
    public class TSBlob : TSValueData<ByteArray>
    {
        public TSBlob() { }


        public TSBlob(byte[] image) : base(new ByteArray(image))
        { }
    }
}
