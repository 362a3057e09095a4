/*
 * Maps named fields onto bit ranges of an attached bit buffer and reads or writes them as raw
 * bytes, UTF-8 text, little-endian integers or one of three packed date encodings. AddField
 * registers each range, rejects overlaps and wrong lengths for the date kinds, and advances
 * nextOffset so appended fields follow one another. A buffer must be attached with SetBuffer
 * before any read or write. Each access seeks with lF1a5yNbL1 and then moves bits with mqmaTtlqah
 * or pMQaOKBK1E. The typed writers build little-endian byte arrays for WriteField, and the typed
 * readers decode what ReadField returns.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Text;
namespace e4Q0l6YQKLpFAk0GAe
{
    internal partial class BitFieldLayout
    {
        /// <summary>
        /// Every read and write goes through this buffer, which is null until SetBuffer is called
        /// and again after ClearBuffer.
        /// </summary>
        private pgobaBmP2uybJ28sGt.BitBuffer buffer;
        /// <summary>
        /// Keys are field names and values are BitRange records; ListDictionary.Add throws on a
        /// duplicate name.
        /// </summary>
        private ListDictionary fields;
        /// <summary>
        /// AddField places a field here when it is given no explicit offset.
        /// </summary>
        private int nextOffset;
        public BitFieldLayout()
        {
            fields = new ListDictionary();
        }
        public void SetBuffer(byte[] data, int size)
        {
            buffer = new pgobaBmP2uybJ28sGt.BitBuffer(data, size);
        }
        public void SetBuffer(pgobaBmP2uybJ28sGt.BitBuffer source)
        {
            buffer = source;
        }
        public void ClearBuffer()
        {
            buffer = null;
        }
        /// <summary>
        /// An offset of -1 means append at nextOffset. nextOffset grows by length even when an
        /// explicit offset is given, so a later appended field may start after a gap; the overlap
        /// check below rejects any collision.
        /// </summary>
        public void AddField(string name, BitFieldKind kind, int length, int offset = -1)
        {
            if (offset == -1) { offset = nextOffset; }
            if (kind == BitFieldKind.PackedDateTime && length != 14)
            {
                throw new Exception("FixedUInt20: invalid: " + name + " length: " + 20);
            }
            if (kind == BitFieldKind.FullDate && length != 16)
            {
                throw new Exception("FixedUInt24: invalid: " + name + " length: " + 24);
            }
            if (kind == BitFieldKind.PackedDate && length != 13)
            {
                throw new Exception("NotSupportedStreamTextItemType: " + name);
            }
            // Ranges are inclusive spans from offset to offset+length-1. A new field passes only
            // if each existing one ends before it starts or starts after it ends; an existing
            // field on bits 0..7 allows a new field at bit 8 but rejects one at bit 7.
            foreach (DictionaryEntry item in fields)
            {
                if (((BitRange)item.Value).GetOffset() + ((BitRange)item.Value).GetLength() - 1 < offset)
                {
                    continue;
                }
                if (offset + length - 1 < ((BitRange)item.Value).GetOffset())
                {
                    continue;
                }
                throw new Exception("FreeStreamTextItem: invalid: " + name + " overlapping with " + (string)item.Key + ", see region map");
            }
            fields.Add(name, new BitRange(kind, offset, length));
            nextOffset += length;
        }
        /// <summary>
        /// Removing a field frees its bits for later AddField calls but leaves nextOffset
        /// unchanged.
        /// </summary>
        public void RemoveField(string name)
        {
            if (fields.Contains(name))
            {
                fields.Remove(name);
            }
        }
        /// <summary>
        /// Returns the largest offset+length over all fields, or 0 when there are none; fields at
        /// (0, 8) and (20, 4) give 24, whatever nextOffset holds.
        /// </summary>
        public int GetEndOffset()
        {
            int end = 0, current = default(int);
            {
                IDictionaryEnumerator enumerator = fields.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    DictionaryEntry entry = (DictionaryEntry)enumerator.Current;
                    current = ((BitRange)entry.Value).GetOffset() + ((BitRange)entry.Value).GetLength();
                    if (end >= current)
                    {
                        continue;
                    }
                    end = current;
                }
            }
            return end;
        }
        /// <summary>
        /// Walks the fields across calls: pass cursor as null to start, then pass the same object
        /// back, since it holds the enumerator. Once the walk is finished it returns false with
        /// empty or zero outputs.
        /// </summary>
        public bool NextField(ref object cursor, out string name, out BitFieldKind kind, out int length, out int offset)
        {
            IDictionaryEnumerator enumerator = default(IDictionaryEnumerator); if (cursor == null) { cursor = fields.GetEnumerator(); } enumerator = (IDictionaryEnumerator)cursor;
            if (enumerator.MoveNext())
            {
                name = ""; if ((string)enumerator.Key != null) { name = (string)enumerator.Key; }
                kind = ((BitRange)enumerator.Value).GetKind();
                length = ((BitRange)enumerator.Value).GetLength();
            }
            else
            {
                name = "";
                kind = default(BitFieldKind);
                length = 0;
                offset = 0; return false;
            }
            offset = ((BitRange)enumerator.Value).GetOffset(); return true;
        }
        public void SetNextOffset(int offset = 0)
        {
            nextOffset = offset;
        }
        
        public bool TryGetField(string name, out BitFieldKind kind, out int length, out int offset)
        {
            // ListDictionary's indexer returns null for an unknown name, which becomes a false
            // result with zeroed outputs.
            BitRange range = fields[name] as BitRange;
            if (range != null)
            {
                kind = range.GetKind();
                length = range.GetLength();
                offset = range.GetOffset();
            }
            else
            {
                kind = default(BitFieldKind);
                length = 0;
                offset = 0;
                return false;
            }
            return true;
        }
        /// <summary>
        /// A null or empty name addresses the whole buffer from bit 0, with the length from
        /// paMarlGwUG. Data shorter than the field is written in full and the rest is filled with
        /// zero bits; longer data is cut to the field length. For example, 2 bytes into a 20-bit
        /// field write 16 data bits, then 4 padding bits from a 1-byte array ((4+7)&gt;&gt;3).
        /// </summary>
        public void WriteField(string name, byte[] data)
        {
            int offset = default(int), length = default(int), dataBits = default(int), padBits = default(int);
            byte[] padding = default(byte[]);
            if (!string.IsNullOrEmpty(name))
            {
                BitRange range = (BitRange)fields[name];
                offset = range.GetOffset();
                length = range.GetLength();
            }
            else
            {
                offset = 0;
                length = buffer.paMarlGwUG();
            }
            buffer.lF1a5yNbL1(offset);
            dataBits = data.Length << 3;
            if (dataBits < length)
            {
                padBits = length - dataBits;
                padding = new byte[padBits + 7 >> 3];
                for (int i = 0; i < padding.Length; i++)
                {
                    padding[i] = 0;
                }
                buffer.mqmaTtlqah(data, dataBits);
                buffer.mqmaTtlqah(padding, padBits);
            }
            else
            {
                buffer.mqmaTtlqah(data, length);
            }
        }
        /// <summary>
        /// The UTF-8 bytes are padded or cut to the field length by WriteField, so a multi-byte
        /// character can be split at the end.
        /// </summary>
        public void WriteString(string name, string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            WriteField(name, bytes);
        }
        /// <summary>
        /// bytes[0] holds the lowest 8 bits, so a field narrower than 32 bits receives the
        /// low-order bytes first, which is the order ReadInt expects.
        /// </summary>
        public void WriteInt(string name, int number)
        {
            byte[] bytes = default(byte[]);
            {
                bytes = new byte[4];
                bytes[3] = (byte)(number >> 24);
                bytes[2] = (byte)(number >> 16 & 255);
            }
            bytes[1] = (byte)(number >> 8 & 255);
            bytes[0] = (byte)(number & 255);
            WriteField(name, bytes);
        }
        /// <summary>
        /// The encoder is chosen from the field's registered kind, not by the caller; any kind
        /// other than the three date kinds throws.
        /// </summary>
        public void WriteDate(string name, DateTime date)
        {
            BitFieldKind kind = default(BitFieldKind); int length; int offset;
            TryGetField(name, out kind, out length, out offset);
            byte[] bytes = default(byte[]);
            switch (kind)
            {
                case BitFieldKind.PackedDate:
                    bytes = EncodePackedDate(date);
                    break;
                case BitFieldKind.PackedDateTime:
                    bytes = EncodePackedDateTime(date);
                    break;
                case BitFieldKind.FullDate:
                    bytes = EncodeFullDate(date);
                    break;
                default:
                    throw new Exception("NotSupportedCommandFixedDataType");
            }
            WriteField(name, bytes);
        }
        /// <summary>
        /// Only null returns the whole buffer. The byte count is rounded up, so a 13-bit field
        /// yields 2 bytes.
        /// </summary>
        public byte[] ReadField(string name)
        {
            BitRange range = default(BitRange);
            if (name != null)
            {
                range = (BitRange)fields[name];
            }
            else
            {
                return GetBytes();
            }
            byte[] bytes = new byte[range.GetLength() + 7 >> 3];
            buffer.lF1a5yNbL1(range.GetOffset());
            buffer.pMQaOKBK1E(bytes, range.GetLength());
            return bytes;
        }
        /// <summary>
        /// Rebuilds a little-endian value from at most the first 4 bytes; further bytes are ignored
        /// and no sign extension is done.
        /// </summary>
        public int ReadInt(string name)
        {
            byte[] bytes = ReadField(name);
            int result = bytes[0];
            if (bytes.Length > 1)
            {
                result |= bytes[1] << 8;
            }
            if (bytes.Length > 2)
            {
                result |= bytes[2] << 16;
            }
            if (bytes.Length > 3)
            {
                result |= bytes[3] << 24;
            }
            return result;
        }
        /// <summary>
        /// Picks the decoder from the field's kind and checks the expected length again (13, 14 or
        /// 16 bits) before reading; other kinds throw.
        /// </summary>
        public DateTime ReadDate(string name)
        {
            BitFieldKind kind = default(BitFieldKind); int length, offset;
            TryGetField(name, out kind, out length, out offset);
            switch (kind)
            {
                case BitFieldKind.PackedDate:
                    if (length == 13)
                    {
                        return DecodePackedDate(ReadField(name));
                    }
                    else
                    {
                        throw new Exception("InvalidCommandDataTime");
                    }
                case BitFieldKind.PackedDateTime:
                    if (length == 14)
                    {
                        return DecodePackedDateTime(ReadField(name));
                    }
                    else
                    {
                        throw new Exception("InvalidCommandDataDateTime");
                    }
                case BitFieldKind.FullDate:
                    if (length == 16)
                    {
                        return DecodeFullDate(ReadField(name));
                    }
                    else
                    {
                        throw new Exception("InvalidCommandDateTime");
                    }
                default:
                    throw new Exception("NotSupportedCommandTypeDateTime");
            }
        }
        /// <summary>
        /// ReadField calls this when its name is null; it returns what xcCaCMfZfS gives for the
        /// attached buffer.
        /// </summary>
        public byte[] GetBytes()
        {
            return buffer.xcCaCMfZfS();
        }
        public int GetNextOffset()
        {
            return nextOffset;
        }
        /// <summary>
        /// Puts month-1 at bit 9, day-1 at bit 4 and year-2012 in the low bits, stored
        /// little-endian in two bytes. Month 3, day 5 and year 2013 give 2&lt;&lt;9 | 4&lt;&lt;4 |
        /// 1 = 1089, stored as bytes 0x41, 0x04.
        /// </summary>
        private byte[] EncodePackedDate(DateTime date)
        {
            ushort packed = default(ushort);
            if (date.Year < 2010)
            {
                throw new Exception("EncodeDateType yearf should be greater than 2010");
            }
            if (date.Year > 2041)
            {
                throw new Exception("EncodeDateType yearf should be less than 2041");
            }
            packed = (ushort)(date.Month - 1 << 9 | date.Day - 1 << 4 | date.Year - 2012);
            return new byte[]
            {
                (byte)(packed & 255),
                (byte)(packed >> 8)
            };
        }
        /// <summary>
        /// Uses wider slots: month-1 at bit 10, day-1 at bit 5 and year-2010 in the low 5 bits.
        /// Month 7, day 20 and year 2015 give 6&lt;&lt;10 | 19&lt;&lt;5 | 5 = 6757, stored as bytes
        /// 0x65, 0x1A.
        /// </summary>
        private byte[] EncodePackedDateTime(DateTime date)
        {
            ushort packed = default(ushort);
            if (date.Year < 2010)
            {
                throw new Exception("EncodeDateTimeType year should be greater than 2010");
            }
            if (date.Year > 2041)
            {
                throw new Exception("EncodeDateTimeType year should be less than 2041");
            }
            packed = (ushort)(date.Month - 1 << 10 | date.Day - 1 << 5 | date.Year - 2010);
            return new byte[]
            {
                (byte)(packed & 255),
                (byte)(packed >> 8)
            };
        }
        /// <summary>
        /// Puts year-2000 in the top 7 bits, which is why the range is 2000..2127, month at bit 5
        /// and day in the low 5 bits, without the minus-one offsets of the packed forms.
        /// </summary>
        private byte[] EncodeFullDate(DateTime date)
        {
            ushort packed = default(ushort);
            if (date.Year <= 2127 && date.Year >= 2000)
            {
                packed = (ushort)(date.Year - 2000 << 9 | date.Month << 5 | date.Day);
                return new byte[]
                {
                    (byte)(packed & 255),
                    (byte)(packed >> 8)
                };
            }
            throw new Exception("EncodeDateTimeFullType");
        }
        private DateTime DecodePackedDate(byte[] bytes)
        {
            // Keeps 5 bits of the high byte, giving a 13-bit value; 1089 decodes as year 2012+1,
            // month 1+2, day 1+4.
            ushort packed = (ushort)((ushort)(bytes[1] & 31) << 8 | bytes[0]);
            return new DateTime(2012 + (packed & 15), 1 + (packed >> 9), 1 + (packed >> 4 & 31));
        }
        private DateTime DecodePackedDateTime(byte[] bytes)
        {
            // Keeps 6 bits of the high byte, giving a 14-bit value; 6757 decodes as year 2010+5,
            // month 1+6, day 1+19.
            ushort packed = (ushort)((ushort)(bytes[1] & 63) << 8 | bytes[0]);
            return new DateTime(2010 + (packed & 31), 1 + (packed >> 10), 1 + (packed >> 5 & 31));
        }
        private DateTime DecodeFullDate(byte[] bytes)
        {
            // All 16 bits are used. Month and day are taken as stored, so the DateTime constructor
            // throws if either one decodes to 0.
            ushort packed = (ushort)(bytes[1] << 8 | bytes[0]);
            return new DateTime(2000 + (packed >> 9), (packed & 511) >> 5, packed & 31);
        }
    }
}
