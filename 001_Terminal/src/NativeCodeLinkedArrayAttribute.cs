/*
 * Settings for ShortArrayLinkedStringListConverter. ChunkSize is the byte width of each entry,
 * LinkedPropertyName names the byte-array property, and MinValue and MaxValue must be short arrays
 * indexed by entry.
 */
using System;


namespace Terminal
{
    public class NativeCodeLinkedArrayAttribute : Attribute
    {
        public int ChunkSize { get; set; }
        public string LinkedPropertyName { get; set; }
        public object MinValue { get; set; }
        public object MaxValue { get; set; }


        public NativeCodeLinkedArrayAttribute(int ChunkSize, string LinkedPropertyName, object MinValue = null, object MaxValue = null)
        {
            this.ChunkSize = ChunkSize;
            this.LinkedPropertyName = LinkedPropertyName;
            this.MinValue = MinValue;
            this.MaxValue = MaxValue;
        }
    }
}
