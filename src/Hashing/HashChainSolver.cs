/*
 * Hashes a byte range with SHA-1, turns the digest into a FieldElement and passes it to a solver
 * along with a value taken from the modulus and HashReduce as a callback. The solver's two result
 * parts are packed into the output. SetModulus must run before DeriveOutput, which reads the
 * modulus for the solver size, the output length and the shift. HashReduce and DeriveOutput share
 * one SHA1 instance.
 */
using System.Security.Cryptography;

namespace Hashing
{
    internal class HashChainSolver
    {
        private FxTrY7P34rOrRB0vKpd.g3kL7OPctvjEBgd9nlC modulus;
        /// <summary>
        /// Zero, or any value not below modulus.cN6qA4ETeh(), selects the default solver path in
        /// DeriveOutput.
        /// </summary>
        private uint bitCount;
        private System.Security.Cryptography.SHA1CryptoServiceProvider sha1;
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public HashChainSolver()
        {
            this.sha1 = new SHA1CryptoServiceProvider();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SetModulus(FxTrY7P34rOrRB0vKpd.g3kL7OPctvjEBgd9nlC value)
        {
            this.modulus = value;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SetBitCount(int value)
        {
            // The cast keeps the bits, so -1 becomes 4294967295, fails the range test in
            // DeriveOutput and takes the default path.
            this.bitCount = (uint)value;
        }

        /// <summary>
        /// Solver callback: it turns value into words and bytes, hashes them with SHA-1, reads the
        /// digest back as a FieldElement and reduces it with % divisor.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private VVGJbNu1Z6GKbWl6ng.FieldElement HashReduce(VVGJbNu1Z6GKbWl6ng.FieldElement value, VVGJbNu1Z6GKbWl6ng.FieldElement divisor)
        {
            uint[] valueWords;
            value.gW0axHY4e0(out valueWords);

            byte[] valueBytes;
            XrjfghPEdOqUP85DW7i.o8dKI3PPoi3LeTK5O2j.oupnQ6x3C8(valueWords, value.CfBauelu85(), out valueBytes);

            byte[] hash = this.sha1.ComputeHash(valueBytes);

            uint[] hashWords;
            XrjfghPEdOqUP85DW7i.o8dKI3PPoi3LeTK5O2j.nCinrEgxWf(hash, 0, hash.Length, out hashWords);
            VVGJbNu1Z6GKbWl6ng.FieldElement hashValue = new VVGJbNu1Z6GKbWl6ng.FieldElement();
            hashValue.Scja3UT4HR(hashWords, (uint)hashWords.Length);

            return hashValue % divisor;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void DeriveOutput(byte[] data, int offset, int count, out byte[] output, out int outputLength)
        {
            mUxib5PWLoJxWykQZ8l.SRAdtEz77kfrR7XDan solver = new mUxib5PWLoJxWykQZ8l.SRAdtEz77kfrR7XDan((int)this.modulus.ryvqdDAy08());

            // Only count bytes from offset are hashed, and data now holds the 20-byte digest.
            data = this.sha1.ComputeHash(data, offset, count);

            // With c = modulus.cN6qA4ETeh() = 160, a bitCount of 80 gives 240, while 0 or 200
            // gives 160 << 1 = 320.
            outputLength = (int)(this.bitCount > 0U && this.bitCount < this.modulus.cN6qA4ETeh() ?
                this.bitCount + this.modulus.cN6qA4ETeh() : this.modulus.cN6qA4ETeh() << 1);

            uint[] words;
            XrjfghPEdOqUP85DW7i.o8dKI3PPoi3LeTK5O2j.nCinrEgxWf(data, 0, data.Length, out words);
            VVGJbNu1Z6GKbWl6ng.FieldElement value = new VVGJbNu1Z6GKbWl6ng.FieldElement();
            value.Scja3UT4HR(words, (uint)words.Length);

            PSI4kg8x0C0uPxWpDi.OZ8VKMfqqs1fsKvXMv result;
            // This is the same test as for outputLength, so the length and the solver method
            // always match.
            if (this.bitCount > 0U && this.bitCount < this.modulus.cN6qA4ETeh())
            {
                result = (PSI4kg8x0C0uPxWpDi.OZ8VKMfqqs1fsKvXMv)solver.v5YnDGVV67(value, (VVGJbNu1Z6GKbWl6ng.FieldElement)this.modulus.m1UqUM5Mp2(), this.HashReduce, this.bitCount);
            }
            else
            {
                result = (PSI4kg8x0C0uPxWpDi.OZ8VKMfqqs1fsKvXMv)solver.Fb3nOwfQJ4(value, (VVGJbNu1Z6GKbWl6ng.FieldElement)this.modulus.m1UqUM5Mp2(), this.HashReduce);
            }

            // pqunuHNYCs shifted left by c bits plus Y77njyFNPB makes one value, which is
            // converted using outputLength.
            uint[] resultWords;
            ((result.pqunuHNYCs << (int)this.modulus.cN6qA4ETeh()) + result.Y77njyFNPB).gW0axHY4e0(out resultWords);
            XrjfghPEdOqUP85DW7i.o8dKI3PPoi3LeTK5O2j.oupnQ6x3C8(resultWords, (uint)outputLength, out output);
        }

    }
}
