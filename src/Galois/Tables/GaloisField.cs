/*
 * Builds exponent and logarithm tables for the binary field of 2^a elements from the reduction
 * polynomial b, so products can be found by adding logarithms. The constructor fills both tables,
 * and BuildTable reads them. For each nonzero e, BuildTable adds 2 at the cube of e and counts
 * every value of e cubed XOR h·(e XOR h).
 */
using System;

namespace Galois.Tables
{
    internal partial class GaloisField : ICloneable
    {
        public ushort[] ExpTable;
        public ushort[] LogTable;

        public uint Degree;
        public uint FieldSize;
        public uint FieldMask;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public GaloisField(uint a, uint b)
        {
            Degree = a;
            FieldSize = 1u << (int)a;
            FieldMask = (1u << (int)a) - 1u;
            LogTable = new ushort[1 << (int)a];
            ExpTable = new ushort[1 << (int)a];
            // Adds the x^a term so that XOR-ing it clears the overflow bit and reduces modulo the
            // polynomial; with a=2, b=3 becomes 7.
            b |= FieldSize;

            uint e = 1u, h;
            // Each step multiplies e by x; for a=2, b=7, e runs 1, 2, 3, giving ExpTable 1, 2, 3
            // and LogTable[3]=2.
            for (h = 0u; h < FieldMask; h++)
            {
                LogTable[e] = (ushort)h;
                ExpTable[h] = (ushort)e;

                e *= 2u;

                if ((e & FieldSize) != 0u)
                {
                    e ^= b;
                }
            }

            // Zero has no logarithm, so FieldMask marks it.
            LogTable[0] = (ushort)FieldMask;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        ~GaloisField()
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public uint[] BuildTable()
        {
            uint[] a = new uint[FieldSize];
            uint b, e, h, i;
            uint n;

            // Index 0 stays at zero, and every other entry starts at 2.
            for (b = 1u; b < FieldSize; b++)
            {
                a[b] = 2u;
            }

            for (e = 1u; e < FieldSize; e++)
            {
                uint l = LogTable[e];
                // Tripling the logarithm modulo FieldMask makes n equal to e cubed.
                n = ExpTable[3u * l % FieldMask];
                a[n] += 2u;

                // h equal to e is skipped in both loops, so e XOR h is never zero and its
                // logarithm is valid.
                for (h = 1u; h < e; h++)
                {
                    i = (uint)LogTable[h] + (uint)LogTable[e ^ h];

                    // Both logarithms are below FieldMask, so one subtraction brings the sum back
                    // in range.
                    if (i >= FieldMask) i -= FieldMask;

                    b = n ^ ExpTable[i];
                    a[b]++;
                }

                for (h = e + 1u; h < FieldSize; h++)
                {
                    i = (uint)LogTable[h] + (uint)LogTable[e ^ h];

                    if (i >= FieldMask) i -= FieldMask;

                    b = n ^ ExpTable[i];
                    a[b]++;
                }
            }

            return a;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public object Clone()
        {
            return new GaloisField(this);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object CloneArray(object a)
        {
            // Array.Clone returns a shallow copy with the same length and element type.
            return ((Array)a).Clone();
        }
    }
}
