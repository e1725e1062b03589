/*
 * Gives the wire types one byte layout however the caller reaches the stream: MemoryStream
 * overloads write directly, BinaryWriter overloads flush the writer and write to its base stream,
 * and BinaryReader overloads read from the base stream. Every value goes through Put/Get and the
 * PutInt/PutString/PutTime helpers. IStreamable types in the program build their own layouts from
 * these pieces and compute sizes with the matching *Size methods, which must stay equal to the
 * bytes written.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using Nordemex.Core.Generation;

namespace Nordemex.Core.Data
{
    /// <summary>
    /// One fixed byte layout for the MemoryStream and the BinaryWriter/BinaryReader overloads,
    /// whatever encoding the writer or reader was made with: Int32 and bool (0/1) as 4-byte
    /// little-endian ints, Guid as its 16 ToByteArray bytes, DateTime as a 16-byte SYSTEMTIME
    /// (wYear, wMonth, wDayOfWeek, wDay, wHour, wMinute, wSecond, wMilliseconds) and a string as
    /// an Int32 byte count followed by UTF-8 bytes (null goes out as an empty string).
    /// </summary>
    public static class Serializer
    {
        /// <summary>
        /// A fixed encoder, separate from whatever encoding a BinaryWriter or BinaryReader was
        /// built with. false turns off the byte order mark.
        /// </summary>
        private static readonly Encoding utf8 = new UTF8Encoding(false);

        private static void Put(Stream s, byte[] b) { s.Write(b, 0, b.Length); }

        /// <summary>
        /// Stream.Read may return fewer bytes than asked, so it loops until n bytes arrive. A read
        /// of 0 means the stream has ended, and this throws EndOfStreamException rather than return
        /// a short buffer.
        /// </summary>
        private static byte[] Get(Stream s, int n)
        {
            byte[] b = new byte[n];
            int got = 0;
            while (got < n)
            {
                int r = s.Read(b, got, n - got);
                if (r <= 0) throw new EndOfStreamException();
                got += r;
            }
            return b;
        }

        // A BinaryWriter does not buffer, so writing to its base stream keeps the position exact.
        private static Stream Out(BinaryWriter writer) { writer.Flush(); return writer.BaseStream; }

        private static void PutInt(Stream s, int v) { Put(s, BitConverter.GetBytes(v)); }
        private static int GetInt(Stream s) { return BitConverter.ToInt32(Get(s, 4), 0); }

        // Int32
        public static void ToStream(MemoryStream stream, Int32 value) { PutInt(stream, value); }
        public static void FromStream(MemoryStream stream, ref Int32 value) { value = GetInt(stream); }

        // string
        public static int StringSize(string value) { return 4 + utf8.GetByteCount(value ?? ""); }

        /// <summary>
        /// Example: "é" encodes to 2 UTF-8 bytes, so this writes the Int32 2 and then those 2
        /// bytes, and StringSize gives 6. Null and "" both write a zero count.
        /// </summary>
        private static void PutString(Stream s, string value)
        {
            byte[] b = utf8.GetBytes(value ?? "");
            PutInt(s, b.Length);
            Put(s, b);
        }

        /// <summary>
        /// Reads the count first and then exactly that many bytes. A zero count gives "", never
        /// null.
        /// </summary>
        private static string GetString(Stream s) { return utf8.GetString(Get(s, GetInt(s))); }

        public static void StringToStream(string value, MemoryStream stream) { PutString(stream, value); }
        public static void StringToStream(string value, BinaryWriter writer) { PutString(Out(writer), value); }
        public static void StringFromStream(ref string value, MemoryStream stream) { value = GetString(stream); }
        public static void StringFromStream(ref string value, BinaryReader reader) { value = GetString(reader.BaseStream); }
        public static void ToStream(MemoryStream stream, string value) { PutString(stream, value); }
        public static void FromStream(MemoryStream stream, ref string value) { value = GetString(stream); }

        // bool
        public static int BoolSize() { return 4; }
        /// <summary>
        /// Written as a full Int32. On reading, any nonzero value is true.
        /// </summary>
        public static void BoolToStream(bool value, MemoryStream stream) { PutInt(stream, value ? 1 : 0); }
        public static void BoolFromStream(ref bool value, MemoryStream stream) { value = GetInt(stream) != 0; }

        // Guid
        public static int GuidStreamSize(Guid value) { return 16; }
        /// <summary>
        /// new Guid(byte[]) is the inverse of ToByteArray, so a Guid read back equals the one
        /// written.
        /// </summary>
        public static void GuidToStream(Guid value, BinaryWriter writer) { Put(Out(writer), value.ToByteArray()); }
        public static void GuidToStream(MemoryStream stream, Guid value) { Put(stream, value.ToByteArray()); }
        public static void GuidFromStream(ref Guid value, BinaryReader reader) { value = new Guid(Get(reader.BaseStream, 16)); }
        public static void GuidFromStream(MemoryStream stream, ref Guid value) { value = new Guid(Get(stream, 16)); }

        // DateTime as SYSTEMTIME
        public static int SystemtimeSize() { return 16; }

        public static void SystemtimeInit(ref DateTime value) { value = new DateTime(1970, 2, 1); }

        /// <summary>
        /// Each field is written as a UInt16, with DayOfWeek as 0 for Sunday through 6. Ticks below
        /// a millisecond and DateTime.Kind are not written.
        /// </summary>
        private static void PutTime(Stream s, DateTime t)
        {
            ushort[] f = { (ushort)t.Year, (ushort)t.Month, (ushort)t.DayOfWeek, (ushort)t.Day,
                (ushort)t.Hour, (ushort)t.Minute, (ushort)t.Second, (ushort)t.Millisecond };
            foreach (ushort u in f) Put(s, BitConverter.GetBytes(u));
        }

        /// <summary>
        /// wDayOfWeek (f[2]) is read but never used, because DateTime derives the weekday itself.
        /// The short-circuit order calls DaysInMonth only after the year and month are in range, so
        /// that check cannot throw.
        /// </summary>
        private static DateTime GetTime(Stream s)
        {
            byte[] b = Get(s, 16);
            int[] f = new int[8];
            for (int i = 0; i < 8; i++) f[i] = BitConverter.ToUInt16(b, 2 * i);
            // An all-zero or otherwise invalid SYSTEMTIME reads as DateTime.MinValue.
            if (f[0] < 1 || f[0] > 9999 || f[1] < 1 || f[1] > 12 || f[3] < 1 || f[3] > DateTime.DaysInMonth(f[0], f[1])
                || f[4] > 23 || f[5] > 59 || f[6] > 59 || f[7] > 999)
                return DateTime.MinValue;
            return new DateTime(f[0], f[1], f[3], f[4], f[5], f[6], f[7]);
        }

        public static void SystemtimeToStream(DateTime value, MemoryStream stream) { PutTime(stream, value); }
        public static void SystemtimeToStream(DateTime value, BinaryWriter writer) { PutTime(Out(writer), value); }
        public static void SystemtimeFromStream(ref DateTime value, MemoryStream stream) { value = GetTime(stream); }
        public static void SystemtimeFromStream(ref DateTime value, BinaryReader reader) { value = GetTime(reader.BaseStream); }

        // string vector: Int32 count, then the strings
        public static int StringVectorSize(List<string> list)
        {
            int size = 4;
            foreach (string s in list) size += StringSize(s);
            return size;
        }

        /// <summary>
        /// Writes the Int32 count and then each string in list order. StringVectorSize gives the
        /// same byte total.
        /// </summary>
        public static void StringVectortoStream(List<string> list, BinaryWriter writer)
        {
            Stream s = Out(writer);
            PutInt(s, list.Count);
            foreach (string item in list) PutString(s, item);
        }

        /// <summary>
        /// Assigns a new list to the ref parameter, so a list the caller held before is left
        /// untouched.
        /// </summary>
        public static void StringVectorFromStream(ref List<string> list, BinaryReader reader)
        {
            int n = GetInt(reader.BaseStream);
            list = new List<string>();
            for (int i = 0; i < n; i++) list.Add(GetString(reader.BaseStream));
        }

        // BatchIdInfo: Id, TimeStart, TimeEnd
        public static int BatchIdInfoStreamSize(BatchIdInfo info) { return StringSize(info.Id) + 2 * SystemtimeSize(); }

        /// <summary>
        /// Writes Id, TimeStart and TimeEnd in that order, which BatchIdInfoFromStream and
        /// BatchIdInfoStreamSize both assume.
        /// </summary>
        public static void BatchIdInfoToStream(MemoryStream stream, BatchIdInfo info)
        {
            PutString(stream, info.Id);
            PutTime(stream, info.TimeStart);
            PutTime(stream, info.TimeEnd);
        }

        public static void BatchIdInfoFromStream(MemoryStream stream, ref BatchIdInfo info)
        {
            info.Id = GetString(stream);
            info.TimeStart = GetTime(stream);
            info.TimeEnd = GetTime(stream);
        }

        // ItemList and BrowseItem carry their own layout
        public static int GetStreamSize(IStreamable value) { return value.GetStreamSize(); }
        /// <summary>
        /// ItemList writes its own layout, so this overload only forwards to it.
        /// </summary>
        public static void ToStream(BinaryWriter writer, ItemList list) { list.ToStream(writer); }
        public static void FromStream(BinaryReader reader, ItemList list) { list.FromStream(reader); }
    }
}
