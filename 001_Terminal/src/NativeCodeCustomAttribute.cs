/*
 * An attribute holding four flags. They are set only through the constructor, because their
 * setters are private, and they keep their values after that.
 */
using System;


namespace Terminal
{
    public class NativeCodeCustomAttribute : Attribute
    {
        public bool ReadWrite { get; private set; }
        public bool ReadOnly { get; private set; }
        public bool Invisible { get; private set; }
        public bool Or { get; private set; }


        public NativeCodeCustomAttribute(bool ReadWrite, bool ReadOnly, bool Invisible, bool Or)
        {
            this.ReadWrite = ReadWrite;
            this.ReadOnly = ReadOnly;
            this.Invisible = Invisible;
            this.Or = Or;
        }
    }
}
