/*
 * An attribute that records one Type, which can also be replaced after construction.
 */
using System;


namespace Terminal
{
    public class NativeCodeTypeAttribute : Attribute
    {
        public Type Type { get; set; }


        public NativeCodeTypeAttribute(Type Type)
        {
            this.Type = Type;
        }
    }
}
