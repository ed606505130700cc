// TDS tokens for the SQL Server stand-in: what it writes back and the typed values it reads.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Mono.Data.Sqlite;

namespace SqlServerStandIn
{
    class TdsWriter
    {
        readonly MemoryStream _ms = new MemoryStream();
        static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };

        public int Length => (int)_ms.Length;
        public byte[] ToArray() => _ms.ToArray();
        public void Byte(byte b) => _ms.WriteByte(b);
        public void Bytes(byte[] b) => _ms.Write(b, 0, b.Length);
        public void UShort(int v) => Bytes(BitConverter.GetBytes((ushort)v));
        public void UShortBE(int v) { Byte((byte)(v >> 8)); Byte((byte)v); }
        public void Int(int v) => Bytes(BitConverter.GetBytes(v));
        public void Long(long v) => Bytes(BitConverter.GetBytes(v));
        public void BVarChar(string s) { Byte((byte)s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }
        public void UsVarChar(string s) { UShort(s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }

        public void EnvChange(byte type, string now, string old)
        {
            var e = new TdsWriter();
            e.Byte(type); e.BVarChar(now); e.BVarChar(old);
            Byte(0xE3); UShort(e.Length); Bytes(e.ToArray());
        }

        public void EnvChangeCollation()
        {
            Byte(0xE3); UShort(8); Byte(7); Byte(5); Bytes(Collation); Byte(0);
        }

        public void Error(int number, string message)
        {
            var e = new TdsWriter();
            // Severity is always 16, state and line number are always 1, and the procedure name is
            // empty, whatever failed; SQL Server reports each of these from the real error.
            e.Int(number); e.Byte(1); e.Byte(16); e.UsVarChar(message); e.BVarChar("SqlServerStandIn"); e.BVarChar(""); e.Int(1);
            Byte(0xAA); UShort(e.Length); Bytes(e.ToArray());
        }

        public void Done(ushort status, ushort curCmd, long count, byte token = 0xFD)
        {
            Byte(token); UShort(status); UShort(curCmd); Long(count);
        }

        public void Collate() => Bytes(Collation);
    }

    class TdsReader
    {
        readonly byte[] _b;
        public int Pos;
        public TdsReader(byte[] b) { _b = b; }

        public byte Byte() => _b[Pos++];
        public int UShort() { int v = BitConverter.ToUInt16(_b, Pos); Pos += 2; return v; }
        public byte[] Take(int n) { var r = new byte[n]; Buffer.BlockCopy(_b, Pos, r, 0, n); Pos += n; return r; }
        public string Unicode(int chars) => Encoding.Unicode.GetString(Take(chars * 2));

        /// <summary>
        /// Reads TYPE_INFO and then the value of an RPC parameter, in the nullable types SqlClient
        /// sends parameters in.
        /// </summary>
        public object TypedValue()
        {
            byte t = Byte();
            switch (t)
            {
                case 0x26: case 0x68: case 0x6D: case 0x6F: case 0x24:
                    {
                        Byte();
                        int len = Byte();
                        if (len == 0) return null;
                        var v = Take(len);
                        if (t == 0x68) return v[0] != 0;
                        if (t == 0x24) return new Guid(v);
                        if (t == 0x6F) return DateTimeOf(v);
                        if (t == 0x6D) return len == 4 ? BitConverter.ToSingle(v, 0) : BitConverter.ToDouble(v, 0);
                        if (len == 1) return (object)v[0];
                        if (len == 2) return BitConverter.ToInt16(v, 0);
                        if (len == 4) return BitConverter.ToInt32(v, 0);
                        return BitConverter.ToInt64(v, 0);
                    }
                case 0x6A: case 0x6C:
                    {
                        Byte(); Byte(); int scale = Byte();
                        int len = Byte();
                        if (len == 0) return null;
                        var v = Take(len);
                        var mag = new byte[16];
                        Buffer.BlockCopy(v, 1, mag, 0, len - 1);
                        var d = new decimal(BitConverter.ToInt32(mag, 0), BitConverter.ToInt32(mag, 4), BitConverter.ToInt32(mag, 8), v[0] == 0, (byte)scale);
                        return d;
                    }
                case 0x2A: case 0x28: case 0x29: case 0x2B:
                    {
                        int scale = t == 0x28 ? 0 : Byte();
                        int len = Byte();
                        if (len == 0) return null;
                        var v = Take(len);
                        // For a datetimeoffset, the two trailing offset bytes are skipped and the
                        // UTC time comes back as a plain DateTime; SQL Server keeps the offset.
                        int timeLen = t == 0x28 ? 0 : len - (t == 0x29 ? 0 : 3) - (t == 0x2B ? 2 : 0);
                        long ticks = 0;
                        for (int i = timeLen - 1; i >= 0; i--) ticks = (ticks << 8) | v[i];
                        for (int i = scale; i < 7; i++) ticks *= 10;
                        if (t == 0x29) return new DateTime(ticks);
                        int days = v[timeLen] | (v[timeLen + 1] << 8) | (v[timeLen + 2] << 16);
                        return new DateTime(1, 1, 1).AddDays(days).AddTicks(ticks);
                    }
                case 0xE7: case 0xA7: case 0xEF: case 0xAF: case 0xA5: case 0xAD:
                    {
                        int max = UShort();
                        bool text = t != 0xA5 && t != 0xAD;
                        // The five collation bytes are skipped, and char and varchar text is
                        // decoded with Encoding.Default, not with the code page that the collation
                        // names, which is what SQL Server uses.
                        if (text) Take(5);
                        byte[] v;
                        if (max == 0xFFFF) v = Plp();
                        else
                        {
                            int len = UShort();
                            v = len == 0xFFFF ? null : Take(len);
                        }
                        if (v == null) return null;
                        if (!text) return v;
                        return t == 0xE7 || t == 0xEF ? Encoding.Unicode.GetString(v) : Encoding.Default.GetString(v);
                    }
                default:
                    // Other parameter types, such as xml, sql_variant or table-valued parameters,
                    // throw here, though SQL Server accepts them.
                    throw new NotSupportedException("TDS type 0x" + t.ToString("X2"));
            }
        }

        byte[] Plp()
        {
            long total = BitConverter.ToInt64(Take(8), 0);
            if (total == -1) return null;
            var ms = new MemoryStream();
            while (true)
            {
                int chunk = BitConverter.ToInt32(Take(4), 0);
                if (chunk == 0) break;
                ms.Write(Take(chunk), 0, chunk);
            }
            return ms.ToArray();
        }

        static DateTime DateTimeOf(byte[] v)
        {
            int days = BitConverter.ToInt32(v, 0);
            uint ticks = BitConverter.ToUInt32(v, 4);
            return new DateTime(1900, 1, 1).AddDays(days).AddMilliseconds(Math.Round(ticks / 0.3));
        }
    }

    /// <summary>COLMETADATA and ROW tokens for a SQLite result.</summary>
    static class ResultWriter
    {
        enum Kind { Int, BigInt, SmallInt, TinyInt, Bit, Text, DateTime, Guid, Decimal, Float, Binary }

        /// <summary>declared gives the type of a result that SQLite declares none for, by its name.</summary>
        public static long Write(SqliteDataReader reader, TdsWriter w, bool bitResult, Dictionary<string, string> declared)
        {
            int n = reader.FieldCount;
            var rows = new List<object[]>();
            while (reader.Read())
            {
                var row = new object[n];
                for (int i = 0; i < n; i++) row[i] = Value(reader, i);
                rows.Add(row);
            }
            var kinds = new Kind[n];
            var scales = new byte[n];
            for (int i = 0; i < n; i++)
            {
                string type;
                if (!declared.TryGetValue(reader.GetName(i) ?? "", out type)) type = reader.GetDataTypeName(i);
                kinds[i] = bitResult ? Kind.Bit : KindOf(type, rows.Select(r => r[i]).FirstOrDefault(v => v != null));
                if (kinds[i] == Kind.Int && rows.Any(r => r[i] != null && !FitsInt(r[i]))) kinds[i] = Kind.BigInt;
                if (kinds[i] == Kind.Decimal)
                    scales[i] = (byte)rows.Where(r => r[i] != null).Select(r => (int)(decimal.GetBits(ToDecimal(r[i]))[3] >> 16 & 0xFF)).DefaultIfEmpty(0).Max();
            }
            w.Byte(0x81); w.UShort(n);
            for (int i = 0; i < n; i++)
            {
                // Every column goes out with user type 0 and only the nullable flag set, whatever
                // the table declares; SQL Server sends each column's real nullability and flags.
                w.Int(0); w.UShort(0x0001);
                TypeInfo(w, kinds[i], scales[i]);
                w.BVarChar(reader.GetName(i) ?? "");
            }
            foreach (var row in rows)
            {
                w.Byte(0xD1);
                for (int i = 0; i < n; i++) WriteValue(w, kinds[i], scales[i], row[i]);
            }
            return rows.Count;
        }

        static object Value(SqliteDataReader reader, int i)
        {
            if (reader.IsDBNull(i)) return null;
            try { return reader.GetValue(i); }
            catch { return Convert.ToString(reader.GetValue(i), CultureInfo.InvariantCulture); }
        }

        static bool FitsInt(object v)
        {
            try { long l = Convert.ToInt64(v); return l >= int.MinValue && l <= int.MaxValue; }
            catch { return true; }
        }

        static Kind KindOf(string declared, object sample)
        {
            string d = (declared ?? "").ToLowerInvariant();
            if (d.Contains("bigint")) return Kind.BigInt;
            if (d.Contains("smallint")) return Kind.SmallInt;
            if (d.Contains("tinyint")) return Kind.TinyInt;
            if (d == "bit" || d.StartsWith("bit")) return Kind.Bit;
            if (d.Contains("int")) return Kind.Int;
            if (d.Contains("char") || d.Contains("text") || d.Contains("sysname")) return Kind.Text;
            if (d.Contains("date") || d.Contains("time")) return Kind.DateTime;
            if (d.Contains("uniqueidentifier")) return Kind.Guid;
            if (d.Contains("decimal") || d.Contains("numeric") || d.Contains("money")) return Kind.Decimal;
            if (d.Contains("float") || d.Contains("real") || d.Contains("double")) return Kind.Float;
            if (d.Contains("binary") || d.Contains("blob")) return Kind.Binary;
            switch (sample)
            {
                case null: return Kind.Text;
                case bool _: return Kind.Bit;
                case long _: case int _: case short _: case byte _: return Kind.Int;
                case double _: case float _: return Kind.Float;
                case decimal _: return Kind.Decimal;
                case DateTime _: return Kind.DateTime;
                case Guid _: return Kind.Guid;
                case byte[] _: return Kind.Binary;
                default: return Kind.Text;
            }
        }

        /// <summary>
        /// Each kind maps to one wire type whatever its declared size. All text goes as
        /// nvarchar(max), all binary as varbinary(max), and every decimal with precision 38. Every
        /// date or time goes as an 8-byte datetime, so a datetime2 is rounded to 1/300 second. SQL
        /// Server describes each column by its own type.
        /// </summary>
        static void TypeInfo(TdsWriter w, Kind k, byte scale)
        {
            switch (k)
            {
                case Kind.Int: w.Byte(0x26); w.Byte(4); break;
                case Kind.BigInt: w.Byte(0x26); w.Byte(8); break;
                case Kind.SmallInt: w.Byte(0x26); w.Byte(2); break;
                case Kind.TinyInt: w.Byte(0x26); w.Byte(1); break;
                case Kind.Bit: w.Byte(0x68); w.Byte(1); break;
                case Kind.DateTime: w.Byte(0x6F); w.Byte(8); break;
                case Kind.Guid: w.Byte(0x24); w.Byte(16); break;
                case Kind.Decimal: w.Byte(0x6A); w.Byte(17); w.Byte(38); w.Byte(scale); break;
                case Kind.Float: w.Byte(0x6D); w.Byte(8); break;
                case Kind.Binary: w.Byte(0xA5); w.UShort(0xFFFF); break;
                default: w.Byte(0xE7); w.UShort(0xFFFF); w.Collate(); break;
            }
        }

        static void WriteValue(TdsWriter w, Kind k, byte scale, object v)
        {
            if (v == null)
            {
                if (k == Kind.Text || k == Kind.Binary) w.Long(-1);
                else w.Byte(0);
                return;
            }
            switch (k)
            {
                case Kind.Int: w.Byte(4); w.Int(Convert.ToInt32(Num(v))); break;
                case Kind.BigInt: w.Byte(8); w.Long(Convert.ToInt64(Num(v))); break;
                case Kind.SmallInt: w.Byte(2); w.UShort(Convert.ToInt16(Num(v))); break;
                case Kind.TinyInt: w.Byte(1); w.Byte(Convert.ToByte(Num(v))); break;
                case Kind.Bit: w.Byte(1); w.Byte((byte)(Bool(v) ? 1 : 0)); break;
                case Kind.Float: w.Byte(8); w.Bytes(BitConverter.GetBytes(Convert.ToDouble(Num(v), CultureInfo.InvariantCulture))); break;
                case Kind.Guid: w.Byte(16); w.Bytes((v is Guid g ? g : new Guid(Convert.ToString(v))).ToByteArray()); break;
                case Kind.DateTime:
                    {
                        DateTime dt = v is DateTime d ? d : DateTime.Parse(Convert.ToString(v, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
                        w.Byte(8);
                        w.Int((dt.Date - new DateTime(1900, 1, 1)).Days);
                        w.Int((int)Math.Round(dt.TimeOfDay.TotalMilliseconds * 0.3));
                        break;
                    }
                case Kind.Decimal:
                    {
                        decimal d = Math.Abs(ToDecimal(v));
                        for (int i = 0; i < scale; i++) d *= 10;
                        int[] bits = decimal.GetBits(decimal.Truncate(d));
                        w.Byte(17); w.Byte((byte)(ToDecimal(v) < 0 ? 0 : 1));
                        w.Int(bits[0]); w.Int(bits[1]); w.Int(bits[2]); w.Int(0);
                        break;
                    }
                case Kind.Binary: Plp(w, v as byte[] ?? Encoding.UTF8.GetBytes(Convert.ToString(v))); break;
                default: Plp(w, Encoding.Unicode.GetBytes(Text(v))); break;
            }
        }

        static object Num(object v) => v is string s ? (object)double.Parse(s, CultureInfo.InvariantCulture) : v is bool b ? (b ? 1 : 0) : v;
        static bool Bool(object v) => v is bool b ? b : v is string s ? (s == "1" || s.Equals("true", StringComparison.OrdinalIgnoreCase)) : Convert.ToInt64(v) != 0;
        static decimal ToDecimal(object v) => v is string s ? decimal.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture) : Convert.ToDecimal(v, CultureInfo.InvariantCulture);

        static string Text(object v)
        {
            if (v is DateTime d) return d.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
            if (v is byte[] b) return Encoding.UTF8.GetString(b);
            return Convert.ToString(v, CultureInfo.InvariantCulture);
        }

        static void Plp(TdsWriter w, byte[] data)
        {
            w.Long(data.Length);
            if (data.Length > 0) { w.Int(data.Length); w.Bytes(data); }
            w.Int(0);
        }
    }
}
