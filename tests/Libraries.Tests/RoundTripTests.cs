/*
 * Checks that each command and result the clients send survives being written and read back. Trip
 * fills every instance field of a new object by reflection through Fill and Value, drawing each
 * value from the seed counter so that values differ. It then writes the object with ToStream,
 * requires GetStreamSize to equal the bytes written, reads a fresh object with FromStream and
 * requires the whole stream to be consumed. Finally Same walks both objects field by field and
 * element by element. xUnit makes a new class instance for each test, so seed starts at 1 in every
 * test.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using Nordemex.Core.Data;
using Nordemex.RemoteCommand;
using Nordemex.Report;
using Xunit;

namespace Libraries.Tests
{
    /// <summary>
    /// Every field of each command and result the clients send is given a distinct value, written
    /// with ToStream, read into a new object with FromStream and compared field by field.
    /// </summary>
    public class RoundTripTests
    {
        /// <summary>
        /// Every Value call increments seed, including calls for list elements and nested objects,
        /// so numbers are never reused within a test; Guids are random instead.
        /// </summary>
        int seed = 1;

        // Fills every instance field below Cmd/ResultCmd; lists get two filled elements.
        object Fill(object o, int depth = 0)
        {
            // The walk goes from the concrete type up its base chain and stops at Cmd, ResultCmd
            // or object, so fields declared there keep their constructed values. DeclaredOnly
            // visits each field once, at the type that declares it, and private fields are filled
            // too.
            for (Type t = o.GetType(); t != typeof(Cmd) && t != typeof(ResultCmd) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    f.SetValue(o, Value(f.FieldType, f.GetValue(o), depth));
            return o;
        }

        object Value(Type type, object current, int depth)
        {
            // n is taken before the type is tested, so even a type returned unchanged uses up a
            // number.
            int n = seed++;
            // The text includes characters beyond ASCII, so the string encoding must carry
            // multi-byte characters to pass.
            if (type == typeof(string)) return "s" + n + " žluťoučký €";
            if (type == typeof(int)) return n;
            // Shifting by 40 bits needs more than 32 bits of storage; for example, n = 3 gives
            // 3,298,534,883,328.
            if (type == typeof(ulong)) return (ulong)n << 40;
            if (type == typeof(double)) return n + 0.5;
            if (type == typeof(bool)) return true;
            // The 16 milliseconds and the added n days make a round trip fail if sub-second
            // precision or the date is lost.
            if (type == typeof(DateTime)) return new DateTime(2020, 1, 1, 13, 14, 15, 16).AddDays(n);
            if (type == typeof(Guid)) return Guid.NewGuid();
            if (type == typeof(byte[])) return new byte[] { 1, 2, (byte)n };
            // An enum gets the raw number n, whether or not a member has that value.
            if (type.IsEnum) return Enum.ToObject(type, n);
            if (typeof(IList).IsAssignableFrom(type))
            {
                IList list = (IList)Activator.CreateInstance(type);
                // At depth 3 and deeper, lists stay empty, which ends the recursion through nested
                // lists. Elements are made for the list's first generic argument.
                for (int i = 0; depth < 3 && i < 2; i++)
                    list.Add(Value(type.GetGenericArguments()[0], null, depth + 1));
                return list;
            }
            if (type.IsValueType || type.IsClass)
                return Fill(current ?? Activator.CreateInstance(type, true), depth + 1);
            return current;
        }

        static void Same(object a, object b, string path)
        {
            // Leaves are compared with Equals. DateTime equality compares ticks only, so a change
            // of Kind alone would pass, and doubles must match exactly.
            if (a == null || b == null || a is string || a.GetType().IsPrimitive || a.GetType().IsEnum || a is DateTime || a is Guid)
            {
                Assert.True(Equals(a, b), path + ": " + a + " != " + b);
                return;
            }
            // Strings are caught above; byte arrays and lists are compared here in order. The path
            // records the index so that a failure names the element.
            if (a is IEnumerable)
            {
                IEnumerator ea = ((IEnumerable)a).GetEnumerator(), eb = ((IEnumerable)b).GetEnumerator();
                int i = 0;
                while (ea.MoveNext())
                {
                    Assert.True(eb.MoveNext(), path + " is shorter");
                    Same(ea.Current, eb.Current, path + "[" + i++ + "]");
                }
                Assert.False(eb.MoveNext(), path + " is longer");
                return;
            }
            for (Type t = a.GetType(); t != typeof(Cmd) && t != typeof(ResultCmd) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    Same(f.GetValue(a), f.GetValue(b), path + "." + f.Name);
        }

        // Writes the filled object, checks GetStreamSize against the bytes written, reads it back.
        void Trip<T>(Action<T> adjust = null) where T : new()
        {
            T sent = (T)Fill(new T());
            // adjust runs after Fill, so a test can replace values that FromStream is not expected
            // to reproduce.
            adjust?.Invoke(sent);
            MemoryStream stream = new MemoryStream();
            typeof(T).GetMethod("ToStream", new[] { typeof(MemoryStream) }).Invoke(sent, new object[] { stream });
            // The size a type reports must equal what it actually wrote.
            Assert.Equal(stream.Length, (int)typeof(T).GetMethod("GetStreamSize").Invoke(sent, null));
            T read = new T();
            stream.Position = 0;
            typeof(T).GetMethod("FromStream", new[] { typeof(MemoryStream) }).Invoke(read, new object[] { stream });
            // FromStream must read exactly as many bytes as ToStream wrote, no fewer.
            Assert.Equal(stream.Length, stream.Position);
            Same(sent, read, typeof(T).Name);
        }

        [Fact]
        public void SystemInfoSurvives() { Trip<CmdInfoSys>(); Trip<ResultInfoSys>(); }

        [Fact]
        public void ReportInfoWithItsThreeListsSurvives() { Trip<CmdInfoRep>(); Trip<ResultInfoRep>(); }

        [Fact]
        public void UserManagementSurvives() { Trip<CmdInfoUM>(); Trip<ResultInfoUM>(); }

        [Fact]
        public void BatchListsSurvive()
        {
            Trip<CmdInfoBatch>(); Trip<ResultInfoBatch>();
            Trip<CmdInfoBatchIdList>(); Trip<ResultCmdInfoBatchIdList>();
        }

        [Fact]
        public void GenerationCommandsSurviveWithItemListAndWebParameters()
        {
            // Each FromStream keeps only some format and target bits; these are the ones kept.
            Trip<CmdGenRep>(c => { c.m_FormatMask = FormatType.Pdf | FormatType.Excel | FormatType.Txt; c.m_TargetMask = TargetType.File | TargetType.App | TargetType.Web; });
            Trip<CmdGenTimeRep>(c => { c.m_FormatMask = FormatType.Pdf | FormatType.Excel | FormatType.Txt; c.m_TargetMask = TargetType.File | TargetType.App | TargetType.Web; });
            Trip<CmdGenBatchRep>(c => { c.m_FormatMask = FormatType.Web | FormatType.Mhtml | FormatType.GenerateDirect; c.m_TargetMask = TargetType.Web | TargetType.File | TargetType.Printer; });
            Trip<ResultCmdGenRep>();
        }

        [Fact]
        public void GenerationStateSurvivesWithItsFileStruct() { Trip<CmdGetGenRqState>(); Trip<ResultCmdGetGenRqState>(); }

        [Fact]
        public void WebReportSurvivesWithItsWebElementList()
        {
            Trip<CmdWebRep>(); Trip<ResultCmdWebRep>();
            Trip<CmdGetWebRepRqState>(); Trip<ResultCmdGetWebRepRqState>();
        }

        /// <summary>
        /// Fill gives BufferSize a number unrelated to Buffer, so before the trip BufferSize is set
        /// to the buffer's length.
        /// </summary>
        [Fact]
        public void GetFileSurvives() { Trip<CmdGetRepFile>(); Trip<ResultCmdGetRepFile>(c => c.BufferSize = c.Buffer.Length); }
    }
}
