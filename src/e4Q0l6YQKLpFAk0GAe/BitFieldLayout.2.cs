/*
 * Defines BitRange, the record BitFieldLayout keeps for each named field: its kind, its starting
 * bit offset, its length in bits, and a Value object that callers can set.
 */
namespace e4Q0l6YQKLpFAk0GAe
{
    internal partial class BitFieldLayout
    {
        private class BitRange
        {
            private BitFieldKind kind;
            private int offset;
            private int length;
            private object userValue;
            public BitRange()
            {
                kind = default(BitFieldKind);
                offset = 0;
                length = 0;
                userValue = null;
            }
            /// <summary>
            /// AddField uses this constructor. Offset and length are counted in bits, and userValue
            /// stays null until Value is set.
            /// </summary>
            public BitRange(BitFieldKind kind, int offset, int length)
            {
                this.kind = kind;
                this.offset = offset;
                this.length = length;
            }
            public BitFieldKind GetKind()
            {
                return kind;
            }
            public int GetOffset()
            {
                return offset;
            }
            public int GetLength()
            {
                return length;
            }
            public object Value
            {
                get
                {
                    return userValue;
                }

                set
                {
                    userValue = value;
                }

            }
        }
    }
}
