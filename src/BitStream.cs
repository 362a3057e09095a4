/// <summary>
/// Packs and unpacks bit fields most-significant-bit first in a byte buffer, with a byte cursor and
/// a running bit count that reads and writes share. Constructors either allocate a buffer rounded
/// up to whole bytes or wrap an existing array through SetBuffer, which also resets both cursors.
/// The integer helpers split values into big-endian byte arrays and pass them through WriteBits, or
/// read into such arrays through ReadBits and reassemble them. GetBuffer hands back the same array
/// afterwards. A partial byte at the end of a write or read does not advance the byte cursor, so
/// the next call keeps filling or draining that byte.
/// </summary>
internal class BitStream
{
    private byte[] buffer;
    private int bytePosition;
    private int bitPosition;
    private int bitLength;
    private byte[] leftMasks;
    private byte[] rightMasks;

    public BitStream()
    {
        this.leftMasks = new byte[9] { 0, 0x80, 0xc0, 0xe0, 240, 0xf8, 0xfc, 0xfe, 0xff };
        this.rightMasks = new byte[9] { 0, 1, 3, 7, 15, 0x1f, 0x3f, 0x7f, 0xff };
        this.bytePosition = 0;
        this.bitPosition = 0;
    }

    public BitStream(int bitCount) : this()
    {
        // Rounds up to whole bytes, e.g. 12 bits gives (12 + 7) >> 3 = 2 bytes.
        this.buffer = new byte[(bitCount + 7) >> 3];
    }

    public BitStream(byte[] data) : this()
    {
        this.SetBuffer(data, data.Length << 3);
    }

    /// <summary>
    /// bitCount bounds reads: the final-byte branch in ReadBits compares the cursor against it.
    /// </summary>
    public void SetBuffer(byte[] data, int bitCount)
    {
        this.buffer = data;
        this.bitLength = bitCount;
        this.bitPosition = 0;
        this.bytePosition = 0;
    }

    public int WriteBits(byte value, int count)
    {
        return this.WriteBits(new byte[] { value }, count);
    }

    public int WriteBits(byte[] data, int count)
    {
        int index = 0;
        // Bits still free in the current byte: 8 on a byte boundary, and bitPosition 3 leaves 5.
        int free = 8 - (this.bitPosition & 7);
        if (count >= free)
        {
            if ((free & 7) != 0)
            {
                // Shifts the bits already in the byte up by free and fills the gap from data[0],
                // then moves on to the next byte.
                this.buffer[this.bytePosition] = (byte) ((this.buffer[this.bytePosition] << free) | (data[0] >> ((count < 8) ? (count - free) : (8 - free))));
                this.bitPosition += free;
                count -= free;
                this.bytePosition++;
                while (count >= 8)
                {
                    this.buffer[this.bytePosition] = (byte) ((data[index] << free) | (data[index + 1] >> (8 - free)));
                    index++;
                    this.bytePosition++;
                    this.bitPosition += 8;
                    count -= 8;
                }
            }
            else
            {
                // On a byte boundary, whole bytes copy straight across.
                while (count >= 8)
                {
                    this.buffer[this.bytePosition] = data[index];
                    this.bytePosition++;
                    index++;
                    this.bitPosition += 8;
                    count -= 8;
                }
            }
        }
        if (count > 0)
        {
            // Leftover bits come from the low end of data[index], and the byte cursor stays put so
            // the next write shifts them up. Writing 5 with count 3 on a fresh stream stores 5 and
            // sets bitPosition to 3.
            this.buffer[this.bytePosition] = (byte) ((this.buffer[this.bytePosition] << count) | (data[index] & ((1 << count) - 1)));
            this.bitPosition += count;
        }
        // Returns the bits written in this trailing step, or 0 when the write ended on a byte
        // boundary.
        return count;
    }

    public int WriteUInt32(uint value)
    {
        // Most significant byte first, so an aligned write copies the four bytes in big-endian
        // order.
        byte[] bytes = new byte[] { (byte) (value >> 0x18), (byte) ((value >> 0x10) & 0xffL), (byte) ((value >> 8) & 0xffL), (byte) (value & 0xffL) };
        return this.WriteBits(bytes, 0x20);
    }

    public int WriteUInt16(ushort value)
    {
        byte[] bytes = new byte[] { (byte) (value >> 8), (byte) (value & 0xff) };
        return this.WriteBits(bytes, 0x10);
    }

    public int ReadBits(byte[] data, int count)
    {
        int index = 0;
        // Bit offset inside the current byte; a nonzero offset means each output byte straddles
        // two buffer bytes.
        int offset = this.bitPosition & 7;
        if ((offset & 7) != 0)
        {
            while (count >= (0x10 - offset))
            {
                // Joins the low 8 - offset bits of this byte with the top offset bits of the next
                // one.
                data[index] = (byte) ((this.buffer[this.bytePosition] << offset) | (this.buffer[this.bytePosition + 1] >> (8 - offset)));
                count -= 8;
                this.bytePosition++;
                this.bitPosition += 8;
                index++;
            }
            if (count > 0)
            {
                if (count < (8 - offset))
                {
                    // The requested bits lie wholly inside the current byte, so they are shifted
                    // down and masked to count bits.
                    data[index] = (byte) ((this.buffer[this.bytePosition] >> ((8 - offset) - count)) & ((1 << count) - 1));
                    this.bitPosition += count;
                    count = 0;
                }
                else
                {
                    // Takes the rest of the current byte, then shifts it left to leave room for
                    // the bits merged in below it.
                    data[index] = (byte) (this.buffer[this.bytePosition] & ((1 << (8 - offset)) - 1));
                    count -= 8 - offset;
                    this.bitPosition += 8 - offset;
                    this.bytePosition++;
                    data[index] = (byte) (data[index] << ((count < offset) ? count : offset));
                }
            }
        }
        else
        {
            while (count >= 8)
            {
                data[index] = this.buffer[this.bytePosition];
                count -= 8;
                this.bytePosition++;
                this.bitPosition += 8;
                index++;
            }
        }
        if (count > 0)
        {
            // With a full byte still ahead, the top count bits are taken: byte 0xB4 with count 3
            // gives (0xB4 >> 5) & 7 = 5. Otherwise the shift is measured from the end set by
            // bitLength.
            if ((this.bitPosition + 8) <= this.bitLength)
            {
                data[index] = (byte) (data[index] | ((this.buffer[this.bytePosition] >> (8 - count)) & ((1 << count) - 1)));
            }
            else
            {
                data[index] = (byte) ((this.buffer[this.bytePosition] >> ((this.bitLength & 7) - count)) & ((1 << count) - 1));
            }
            this.bitPosition += count;
        }
        return count;
    }

    public int ReadUInt16(out ushort value)
    {
        return this.ReadUInt16(out value, 0x10);
    }

    public int ReadUInt16(out ushort value, int count)
    {
        byte[] bytes = new byte[2];
        int result = this.ReadBits(bytes, count);
        // bytes[0] becomes the high byte of the result.
        value = (ushort) ((bytes[0] << 8) | bytes[1]);
        return result;
    }

    public int ReadUInt32(out uint value)
    {
        return this.ReadUInt32(out value, 0x20);
    }

    public int ReadUInt32(out uint value, int count)
    {
        byte[] bytes = new byte[4];
        int result = this.ReadBits(bytes, count);
        value = ((uint) bytes[0] << 0x18) | ((uint) bytes[1] << 0x10) | ((uint) bytes[2] << 8) | bytes[3];
        return result;
    }

    public byte[] GetBuffer()
    {
        return this.buffer;
    }
}
