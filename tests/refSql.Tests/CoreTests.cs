/*
 * xUnit checks for the refSql helper library's text, date, connection-string, reflection,
 * serialization, logging, CPU and list routines. Each test calls static or extension methods with
 * fixed inputs and asserts the exact outputs. Item, ItemText and ItemFields are plain shapes that
 * the reflection and serialization tests copy between, so the same data can be held as typed
 * properties, as strings or as public fields. File-based tests take a new directory from
 * LogSetup.NewFolder. The log test reads log.txt in the shared LogSetup.Folder.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using refSql.Cl;
using refSql.SqlMod;
using Xunit;

namespace refSql.Tests
{
    /// <summary>
    /// Typed source and target for the reflection, serialization and log tests; When is nullable so
    /// the tests can check how an unset date is skipped or copied.
    /// </summary>
    public class Item
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public DateTime? When { get; set; }
        public bool Active { get; set; }
    }

    /// <summary>
    /// Same property names as Item but with When held as text, so copying between the two exercises
    /// date formatting in one direction and parsing in the other.
    /// </summary>
    public class ItemText
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string When { get; set; }
    }

    /// <summary>
    /// Public fields rather than properties, used to check that the copy helpers read and write
    /// fields as well.
    /// </summary>
    public class ItemFields
    {
        public int Id;
        public string Name;
    }

    public class ParsingJobTests
    {
        [Fact]
        public void Parsing_ReadsLooseText()
        {
            // 3.6 comes back as 4, so the fraction is rounded rather than cut; unreadable text
            // yields the supplied default, here -1.
            Assert.Equal(4, Parsing.GetIntFromString("3.6"));
            Assert.Equal(-1, Parsing.GetIntFromString("abc", -1));
            // The maximum check is inclusive: 10 against a limit of 10 passes, while 11 gives -1.
            Assert.Equal(-1, Parsing.GetIntFromStringMaxVal("11", 10));
            Assert.Equal(10, Parsing.GetIntFromStringMaxVal("10", 10));
            Assert.Equal(1.5, Parsing.GetDoubleFromStr("1.5"));
            // Bad text gives null while an empty string gives 0; GetLongFromStr instead falls back
            // to 0 for bad text.
            Assert.Null(Parsing.GetDoubleFromStr("x"));
            Assert.Equal(0, Parsing.GetDoubleFromStr(""));
            Assert.Equal(12345678901L, Parsing.GetLongFromStr("12345678901"));
            Assert.Equal(0L, Parsing.GetLongFromStr("x"));
            // Booleans are trimmed and matched loosely (" Yes " is true, "0" false), and text
            // matching neither gives null rather than false.
            Assert.True(Parsing.GetBoolFromStr(" Yes "));
            Assert.False(Parsing.GetBoolFromStr("0"));
            Assert.Null(Parsing.GetBoolFromStr("maybe"));
            // Bracket groups and semicolons both separate values; a single unreadable entry makes
            // the whole result empty rather than partial.
            Assert.Equal(new List<double> { 1.5, 2, 3 }, Parsing.GetListDbl("[1.5; 2][3]"));
            Assert.Empty(Parsing.GetListDbl("[1;x]"));
            // Seconds are formatted as m:ss or h:mm:ss: 65 is 1 min 5 s, and 3665.9 is 1 h 1 min 5
            // s with the fraction dropped.
            Assert.Equal("1:05", Parsing.GetTime(65L));
            Assert.Equal("1:01:05", Parsing.GetTime(3665.9));
        }

        [Fact]
        public void Guid_AndExtensionParsers()
        {
            var g = Guid.NewGuid();
            Assert.Equal(g, Parsing.GetGuid(g.ToString()));
            // The older parser returns Guid.Empty for bad input instead of failing, and the ToGuid
            // string extension behaves the same way.
            Assert.Equal(g, Parsing.GetGuidOld(g.ToString()));
            Assert.Equal(Guid.Empty, Parsing.GetGuidOld("abc"));
            Assert.Equal(g, g.ToString().ToGuid());
            Assert.Equal(Guid.Empty, "nope".ToGuid());
            Assert.True(g.ToString().IsGuid());
            Assert.False("abc".IsGuid());
            // ToInt uses -1 as its fallback, GetInt takes the fallback as an argument, and ToLong
            // takes an optional one.
            Assert.Equal(7, "7".ToInt());
            Assert.Equal(-1, "x".ToInt());
            Assert.Equal(5, "x".GetInt(5));
            Assert.Equal(99L, "99".ToLong());
            Assert.Equal(-7L, "abc".ToLong(-7));
            Assert.True("12".IsInt());
            Assert.False("abc".IsInt());
            // IsDouble tolerates surrounding spaces but rejects a comma as the decimal separator.
            Assert.True(" 1.25 ".IsDouble());
            Assert.False("1,25".IsDouble());
        }
    }

    public class DateJobTests
    {
        /// <summary>
        /// Fixed instant with 123 ms, so the formats that drop milliseconds and the tick packing
        /// that keeps them can both be checked.
        /// </summary>
        static readonly DateTime Day = new DateTime(2024, 3, 15, 14, 30, 25, 123);

        [Fact]
        public void DateTimeCl_ReadsAndWritesDates()
        {
            Assert.Equal(new DateTime(2024, 3, 15), DateTimeCl.GetDateTime("2024-03-15"));
            // The D: form with an offset is read as the written time; the offset is not applied.
            Assert.Equal(new DateTime(2024, 3, 15, 14, 30, 25), DateTimeCl.GetDateTime("D:20240315143025+03'00'"));
            Assert.Equal(new DateTime(2024, 3, 15), DateTimeCl.GetDateTime("15.03.2024"));
            // Slash-separated dates are not among the accepted formats.
            Assert.Null(DateTimeCl.GetDateTime("2024/03/15"));
            Assert.Equal(new DateTime(2024, 3, 15, 14, 30, 0), DateTimeCl.GetDataTimeFromStr("2024-03-15 14:30"));
            // GetDataTimeFromStr takes exactly yyyy-MM-dd HH:mm; adding seconds makes it return
            // null.
            Assert.Null(DateTimeCl.GetDataTimeFromStr("2024-03-15 14:30:25"));
            // Packed ticks are yyMMddHHmmss followed by five more digits: 24031514302500000 reads
            // as 24-03-15 14:30:25. Month 13 in the second value, and the too-short third value,
            // each give an empty string.
            Assert.Equal("2024-03-15 14:30", DateTimeCl.GetDateStrFromTicks(24031514302500000));
            Assert.Equal("", DateTimeCl.GetDateStrFromTicks(24131514302500000));
            Assert.Equal("", DateTimeCl.GetDateStrFromTicks(2403151430));
            Assert.Equal("2024-03-15", DateTimeCl.GetDateStr(Day));
            Assert.Equal("14:30", DateTimeCl.GetTimeStr(Day));
        }

        [Fact]
        public void IsDateInRange_BoundsAreInclusiveAndNullIsOpen()
        {
            // Both bounds are inclusive, a null bound is open on that side, and one second outside
            // either bound fails.
            Assert.True(DateTimeCl.IsDateInRange(Day, Day, Day));
            Assert.True(DateTimeCl.IsDateInRange(Day, null, null));
            Assert.False(DateTimeCl.IsDateInRange(Day, Day.AddSeconds(1), null));
            Assert.False(DateTimeCl.IsDateInRange(Day, null, Day.AddSeconds(-1)));
        }

        [Fact]
        public void ExtMet_DateTexts()
        {
            Assert.Equal("2024-03-15 14:30:25", Day.ToStringNoMiliseconds());
            Assert.Equal("14:30:25", Day.ToStringTime());
            // The packed form ends with five fractional digits, so 123 ms becomes 12300;
            // GetDirNameFromLong splits the digits 6/6/5 with underscores.
            Assert.Equal(24031514302512300L, Day.ToLongTicks());
            Assert.Equal("240315_143025_12300", Day.ToLongTicks().GetDirNameFromLong());
            Assert.Equal("Marzec", Day.ToStringMonthPl());
            // ToWhenTitle output depends on DateTime.Now, so the inputs are built relative to it
            // and the expected Polish wording is matched exactly.
            Assert.Equal("dzisiaj", DateTime.Now.ToWhenTitle());
            Assert.Equal("wczoraj", DateTime.Now.AddDays(-1).ToWhenTitle());
            Assert.Equal("za 3 dni", DateTime.Now.AddDays(3).ToWhenTitle());
            Assert.Equal("+2 tygodnie temu", DateTime.Now.AddDays(-20).ToWhenTitle());
            // ToWhen is only checked to differ between hours ago and days ago, and to be
            // repeatable when given an explicit reference time.
            Assert.NotEqual(DateTime.Now.AddHours(-3).ToWhen(), DateTime.Now.AddDays(-3).ToWhen());
            Assert.Equal(Day.AddMinutes(5).ToWhen(Day), Day.AddMinutes(5).ToWhen(Day));
            Assert.Contains("2024", Day.ToStringShort());
            Assert.DoesNotContain(":25", Day.ToStringNoSeconds());
            Assert.NotEmpty(Day.ToStringDayShortPl());
        }
    }

    public class ConnStrJobTests
    {
        /// <summary>
        /// One SQL-login connection string made of four key=value pairs with a trailing semicolon.
        /// </summary>
        const string Conn = "Data Source=srv,1433;Initial Catalog=Shop;User ID=app;Password=secret;";

        [Fact]
        public void ParsingConn_ReadsLoginAndRebuilds()
        {
            var res = ParsingConn.GetConnStr(Conn);
            Assert.True(string.IsNullOrEmpty(res.Err));
            Assert.Equal("srv,1433", res.Ti.DataSource);
            Assert.Equal("Shop", res.Ti.InitialCatalog);
            Assert.Equal("app", res.Ti.UserId);
            Assert.Equal("secret", res.Ti.Password);
            // Rebuilding appends MultipleActiveResultSets=True and a trailing semicolon, and the
            // ConnStr.GetConnStr instance method returns the same text.
            Assert.Equal("Data Source=srv,1433;Initial Catalog=Shop;User ID=app;Password=secret;MultipleActiveResultSets=True;",
                ParsingConn.GetStringFromConnStr(res.Ti));
            Assert.Equal(ParsingConn.GetStringFromConnStr(res.Ti), res.Ti.GetConnStr());
            // UpdateValue replaces one key's value and writes the pairs back without the trailing
            // semicolon.
            Assert.Equal("Data Source=srv,1433;Initial Catalog=Other;User ID=app;Password=secret",
                ParsingConn.UpdateValue(Conn, "Initial Catalog", "Other"));
            // The trailing semicolon does not add an empty fifth pair.
            Assert.Equal(4, ParsingConn.GetListPropVal(Conn).Count);
            // Each pair is split at its first '=', so a password that contains '=' survives
            // intact.
            Assert.Equal("a=b", ParsingConn.GetConnStr("Data Source=s;Password=a=b").Ti.Password);
            Assert.Equal("str.IsNullOrEmpty()", ParsingConn.GetConnStr("").Err);
            // Without a user ID, the built string uses Integrated Security=True and has neither
            // the trailing semicolon nor the MARS option.
            Assert.Equal("Data Source=h;Initial Catalog=c;Integrated Security=True", new ConnStr { DataSource = "h", InitialCatalog = "c" }.GetConnStr());
        }

        [Fact]
        public void LoginAndPasswordAreHidden()
        {
            // In these cases each mask keeps the hidden value's length: a three-character user ID
            // becomes *** and a six-character password ******. Text without such keys is returned
            // unchanged.
            Assert.Equal("Data Source=srv,1433;Initial Catalog=Shop;User ID=***;Password=******;", Conn.NoIdPassword());
            Assert.Equal("abc", StringMod.GetStrWithoutIdAndPass("abc"));
            Assert.Equal("Data Source=x;Password=***", StringMod.GetStrWithoutIdAndPass("Data Source=x;Password=abc"));
        }
    }

    public class StringJobTests
    {
        [Fact]
        public void StringMod_ChecksNamesWithMessages()
        {
            // Validators return an empty string when the input is valid and a Polish message
            // otherwise, so the checks match on fragments of that message.
            Assert.Equal("", StringMod.GetEmailValidErr("jan.kowalski@firma.pl"));
            Assert.Contains("brak symbolu '@'", StringMod.GetEmailValidErr("jan.firma.pl"));
            Assert.Contains("po symbol '.' jest tylko jedna litera", StringMod.GetEmailValidErr("jan@firma.p"));
            Assert.Equal("", StringMod.GetFolderValidErr("My folder-1.2"));
            Assert.Contains("niedozwolone symbol(e) /", StringMod.GetFolderValidErr("a/b"));
            // A domain login needs at least three characters before the backslash and may not have
            // a dot right after it.
            Assert.Equal("", StringMod.GetDomainValidErr(@"corp\jan"));
            Assert.Contains("min. 3 znaki przed symbolem", StringMod.GetDomainValidErr(@"co\jan"));
            Assert.Contains("nie może być za", StringMod.GetDomainValidErr(@"corp\.jan"));
            Assert.Contains("'@'", StringMod.GetNameValidErr("a@b"));
            Assert.Equal("", StringMod.GetNameValidErr("jan"));
        }

        [Fact]
        public void StringMod_SearchPhraseCsvAndNumbers()
        {
            var sm = new StringMod();
            // Bracketed words become field names, quoted text stays one word with its space, and
            // other words are split on spaces.
            sm.SetListFieldsWords("[Name] abc 'x y'");
            Assert.Equal(new[] { "Name" }, sm.ListFields);
            Assert.Contains("abc", sm.ListWords);
            Assert.Contains("x y", sm.ListWords);
            // An unclosed bracket yields no fields, and empty brackets are dropped while the
            // remaining words are kept.
            sm.SetListFieldsWords("[Name abc");
            Assert.Empty(sm.ListFields);
            sm.SetListFieldsWords("[] abc");
            Assert.Equal(new[] { "abc" }, sm.ListWords);
            string spaced = "  a   b  c ";
            // Runs of spaces collapse to one and the ends are trimmed, with the result written
            // back through the ref argument.
            StringMod.RemoveSpaces(ref spaced);
            Assert.Equal("a b c", spaced);
            string csv = "a,\"b\"";
            // The value is wrapped in double quotes and its inner double quotes become single
            // quotes, so the comma stays inside one CSV cell.
            StringMod.NormalizeCsv(ref csv);
            Assert.Equal("\"a,'b'\"", csv);
            // With 3 integer digits and 2 decimals allowed, 12.345 is cut (not rounded) to 12.34.
            // 1234 has too many integer digits and gives 0, and text that is not one number is
            // returned as is.
            Assert.Equal("12.34", StringMod.GetStrWithPrecisionScale("12.345", 3, 2));
            Assert.Equal("0", StringMod.GetStrWithPrecisionScale("1234", 3, 2));
            Assert.Equal("1.2.3", StringMod.GetStrWithPrecisionScale("1.2.3", 3, 2));
            // The comma-separated keywords are joined with spaces and followed by the folder's
            // last name.
            Assert.Equal("music rock Beatles", StringMod.GetKeyWordsWithFolder("music, rock", @"c:\a\Beatles", @"c:\a\b"));
        }

        [Fact]
        public void ExtMet_StringHelpers()
        {
            Assert.True("Hello World".ContainsIgnoreCase("WORLD"));
            Assert.Equal("Hello there", "Hello WORLD".ReplaceIgnoreCase("world", "there"));
            // MaxLenEnd keeps the last characters behind the marker, MaxLenStart keeps the first
            // ones followed by a default "...", and MaxLen simply cuts.
            Assert.Equal("...def", "abcdef".MaxLenEnd(3, "..."));
            Assert.Equal("abc...", "abcdef".MaxLenStart(3));
            Assert.Equal("abc", "abcdef".MaxLen(3));
            Assert.True("jan@firma.pl".IsEmailValid());
            Assert.False("jan@firma".IsEmailValid());
            Assert.True("https://example.org/a".IsUrl());
            Assert.False("example".IsUrl());
            Assert.Equal("http://example.org/", "example.org".GetHttpPrefixValid());
            Assert.Equal("512 B", 512L.ToSize());
            // Sizes divide by 1024 and format with the current culture, hence the ToString calls:
            // 1536 bytes is 1.5 KB.
            Assert.Equal(1.5.ToString() + " KB", 1536L.ToSize());
            Assert.Equal(120.ToString() + " MB", (120L * 1024 * 1024).ToSize());
            // 5000 bytes in 3000 ms is about 1666.7 B/s, or 1.63 KB/s after dividing by 1024; a
            // zero duration gives an empty string instead of a division result.
            Assert.Equal(1.63.ToString() + " KB/s", 5000L.GetSpeed(3000));
            Assert.Equal("", 5000L.GetSpeed(0));
        }
    }

    public class ReflectionJobTests
    {
        [Fact]
        public void ReflectingCopy_CopiesWithDateFormatsAndParsing()
        {
            var when = new DateTime(2024, 3, 15, 14, 30, 25);
            var from = new Item { Id = 3, Name = "a", When = when };
            var text = new ItemText();
            ReflectingCopy.CopyInstanceStatic(from, text, DateFormat.NoSecond);
            Assert.Equal("a", text.Name);
            Assert.Equal(when.ToStringNoSeconds(), text.When);
            var list = new List<Item>();
            ReflectingCopy.CopyListStatic(new[] { new ItemText { Id = 1, Name = "x" } }, list);
            Assert.Equal("x", list.Single().Name);
            var copy = new Item();
            // Instance copies between equal types keep the DateTime value, and CopyListNoByte
            // fills the target list with new items.
            new ReflectingCopy().CopyInstance(from, copy);
            Assert.Equal(when, copy.When);
            var items = new List<Item>();
            new ReflectingCopy().CopyListNoByte(new[] { from }, items);
            Assert.Equal(3, items.Single().Id);
            var fields = new ItemFields();
            // Properties are matched by name to public fields.
            ReflectingCopy.CopyPropsToFields(from, fields);
            Assert.Equal("a", fields.Name);
            var g = Guid.NewGuid();
            var withGuid = new GuidHolder();
            // A string property feeding a Guid property is parsed into the Guid.
            ReflectingCopy.CopyInstanceStatic(new GuidText { Key = g.ToString() }, withGuid, DateFormat.Full);
            Assert.Equal(g, withGuid.Key);
        }

        /// <summary>
        /// String and Guid shapes that share the name Key, for the parse-on-copy check.
        /// </summary>
        public class GuidText { public string Key { get; set; } }
        public class GuidHolder { public Guid Key { get; set; } }

        [Fact]
        public void Reflecting_CopiesSetsAndReads()
        {
            var to = new Item();
            // CopyToInstance takes the target first and the source second, whereas
            // CopyToInstanceFromTo takes source then target.
            Reflecting.CopyToInstance(to, new ItemFields { Id = 2, Name = "f" });
            Assert.Equal("f", to.Name);
            var te = new Item();
            Reflecting.CopyToInstanceFromTo(new ItemFields { Id = 5, Name = "g" }, te);
            Assert.Equal(5, te.Id);
            Assert.Equal("g", te.Name);
            Reflecting.SetPropValue(te, "Name", "h");
            Assert.Equal("h", Reflecting.GetPropertyValue(te, "Name"));
            // The PropertyInfo passed in tells the setter to parse the text into a nullable
            // DateTime.
            Reflecting.SetPropValueParsingObj(te, "When", "2024-03-15 14:30:25", typeof(Item).GetProperty("When"));
            Assert.Equal(new DateTime(2024, 3, 15, 14, 30, 25), te.When);
            var list = new List<Item> { new Item { Id = 2, Name = "b" }, new Item { Id = 1, Name = "a" } };
            // Sorting by the named property happens in place. The grid then has a header row, so
            // with Id in column 0 and Name in column 1, row 2 holds the second sorted item, b.
            Reflecting.SetListOrderBy(list, "Name");
            Assert.Equal("a", list[0].Name);
            string[,] arr = Reflecting.GetArrStrFromList(list);
            Assert.Equal("Name", arr[0, 1]);
            Assert.Equal("b", arr[2, 1]);
        }

        [Fact]
        public void ReflectingPropValue_RoundTripsAndReportsBadNumbers()
        {
            var item = new Item { Id = 7, Name = "n", Active = true };
            // Null properties such as the unset When are left out of the list, and GetInstance
            // rebuilds typed values from the text, including bool and DateTime.
            List<PropValue> list = ReflectingPropValue.GetListPropValue(item);
            Assert.Contains(list, x => x.Prop == "Name" && x.Value == "n");
            Assert.DoesNotContain(list, x => x.Prop == "When");
            var back = ReflectingPropValue.GetInstance<Item>(list);
            Assert.Equal(7, back.Ti.Id);
            Assert.True(back.Ti.Active);
            item.When = new DateTime(2024, 3, 15, 14, 30, 25);
            Assert.Equal(item.When, ReflectingPropValue.GetInstance<Item>(ReflectingPropValue.GetListPropValue(item)).Ti.When);
            // A value that cannot be read as a number is reported in Err as "[Prop] should be
            // number : value".
            var bad = ReflectingPropValue.GetInstance<Item>(new List<PropValue> { new PropValue { Prop = "Id", Value = "x" } });
            Assert.Equal("[Id] should be number : x", bad.Err);
        }

        [Fact]
        public void ReflectingComparison_FindsAddedDeletedModified()
        {
            var start = new List<Item> { new Item { Id = 1, Name = "a" }, new Item { Id = 2, Name = "b" } };
            var end = new List<Item> { new Item { Id = 2, Name = "B" }, new Item { Id = 3, Name = "c" } };
            // Items are paired by Id. Id 3, found only in the end list, counts as added; Id 1,
            // found only in the start list, as deleted; Id 2 as modified, with only Name changed.
            var cmp = new ReflectingComparison<Item>(start, end);
            cmp.SetLists();
            Assert.Equal(3, cmp.ListItemAdded.Single().Id);
            Assert.Equal(1, cmp.ListItemDeleted.Single().Id);
            Assert.Equal(new[] { "Name" }, cmp.ListItemModifiedProp.Single().ListPropMod);
            // IsEqual compares case-sensitively, so 'b' and 'B' differ, and it treats items that
            // differ only in Id as equal.
            Assert.False(Reflecting.IsEqual(start[1], end[0]));
            Assert.True(Reflecting.IsEqual(new Item { Id = 1, Name = "x" }, new Item { Id = 2, Name = "x" }));
        }
    }

    public class SerializingJobTests
    {
        [Fact]
        public void Xml_SavesAndReadsInstancesAndLists()
        {
            string folder = LogSetup.NewFolder("xml");
            string path = Path.Combine(folder, "one.xml");
            Assert.Equal("", Serializing.Save(new Item { Id = 1, Name = "a" }, path));
            Assert.Equal("a", Serializing.GetInstance<Item>(path).Ti.Name);
            Assert.Equal("a", Serializing.GetDeserInstanceFilePath<Item>(path).Name);
            string listPath = Path.Combine(folder, "list");
            // SerList appends .xml to the path it is given, so the reads add the extension.
            Serializing.SerList(new List<Item> { new Item { Id = 2 } }, listPath);
            Assert.Equal(2, Serializing.GetDeserInstanceFilePath<List<Item>>(listPath + ".xml").Single().Id);
            Serializing.SerListMod(new List<Item> { new Item { Id = 3 } }, listPath);
            Assert.Equal(3, Serializing.GetInstance<List<Item>>(listPath + ".xml").Ti.Single().Id);
            // An empty list writes no file at all.
            Serializing.SerListMod(new List<Item>(), Path.Combine(folder, "missing"));
            Assert.False(File.Exists(Path.Combine(folder, "missing.xml")));
            // For a missing file, GetInstance reports an error starting with "File Doesn't Exist",
            // while GetDeserInstanceFilePath returns null.
            Assert.StartsWith("File Doesn't Exist", Serializing.GetInstance<Item>(Path.Combine(folder, "none.xml")).Err);
            Assert.Null(Serializing.GetDeserInstanceFilePath<Item>(Path.Combine(folder, "none.xml")));
            // Save overwrites an existing file that held another type.
            Assert.Equal("", Serializing.Save(new List<string> { "a", "b" }, listPath + ".xml"));
            Assert.Equal(new[] { "a", "b" }, Serializing.GetInstance<List<string>>(listPath + ".xml").Ti);
            Assert.Equal("", Serializing.Save(new List<Item> { new Item { Id = 4 } }, listPath + ".xml"));
            Assert.Equal(4, Serializing.GetInstance<List<Item>>(listPath + ".xml").Ti.Single().Id);
            string filePath = Path.Combine(folder, "sub", "inst.xml");
            // The subfolder is created as needed.
            Serializing.SerInstanceFilePath(new Item { Id = 7 }, filePath);
            Assert.Equal(7, Serializing.GetDeserInstanceFileName<Item>(filePath).Id);
            Assert.Equal("", Serializing.SerInstanceFileName(new Item { Id = 8 }, Path.Combine(folder, "named")));
            Assert.Equal(8, Serializing.GetDeserInstanceFilePath<Item>(Path.Combine(folder, "named.xml")).Id);
            // A bare name with no folder is saved in the application's base directory, so the test
            // builds that path and deletes the file afterwards.
            string bare = "bare" + Guid.NewGuid().ToString("N");
            Assert.Equal("", Serializing.SerInstanceFileName(new Item { Id = 9 }, bare));
            string inBase = AppDomain.CurrentDomain.BaseDirectory + bare + ".xml";
            Assert.Equal(9, Serializing.GetDeserInstanceFilePath<Item>(inBase).Id);
            File.Delete(inBase);
            // Corrupt content gives an error from GetInstance, but GetDeserInstanceFilePath
            // returns a default Item rather than null.
            File.WriteAllText(path, "not xml");
            Assert.NotNull(Serializing.GetInstance<Item>(path).Err);
            Assert.Null(Serializing.GetDeserInstanceFilePath<Item>(path).Name);
        }

        [Fact]
        public void Json_SavesAndReads()
        {
            string path = Path.Combine(LogSetup.NewFolder("json"), "cfg.json");
            Assert.Equal("", SerializingJson.SaveJson(new Item { Id = 4, Name = "j" }, path));
            var res = SerializingJson.GetJsonT<Item>(path);
            // Success shows as an empty or null Error, with the object in JsonT.
            Assert.True(string.IsNullOrEmpty(res.Error));
            Assert.Equal("j", res.JsonT.Name);
            Assert.Equal(4, SerializingJson.GetJsonFromStr<Item>(SerializingJson.GetStrJson(new Item { Id = 4 })).JsonT.Id);
            // Empty input, bad JSON and a missing file each give an error, and a read failure
            // names the file in a "[from: path]" suffix.
            Assert.Equal("json.IsNullOrEmpty()", SerializingJson.GetJsonFromStr<Item>("").Error);
            Assert.NotNull(SerializingJson.GetJsonFromStr<Item>("{bad").Error);
            Assert.NotEmpty(SerializingJson.GetJsonT<Item>(path + ".none").Error);
            File.WriteAllText(path, "{bad");
            Assert.Contains("[from: " + path + "]", SerializingJson.GetJsonT<Item>(path).Error);
            string rel = Path.Combine("refSqlTests", Guid.NewGuid().ToString("N") + ".json");
            // The relative path is placed under an App_Data folder, and PathConfig reports the
            // full path, which the test uses to remove the file and its folder.
            Assert.Equal("", SerializingJson.SaveJsonAppData(new Item { Id = 5 }, rel));
            var fromAppData = SerializingJson.GetJsonTAppData<Item>(rel);
            Assert.Equal(5, fromAppData.JsonT.Id);
            Assert.EndsWith(Path.Combine("App_Data", rel), fromAppData.PathConfig);
            File.Delete(fromAppData.PathConfig);
            Directory.Delete(Path.GetDirectoryName(fromAppData.PathConfig));
        }
    }

    public class LogJobTests
    {
        [Fact]
        public void Log_PutsNewestEntryOnTopWithCallerAndUsage()
        {
            // Entries are written to log.txt in the shared LogSetup folder, newest first.
            string path = Path.Combine(LogSetup.Folder, "log.txt");
            // Each StackFrame records the calling method, which the entry shows along with process
            // and free-space figures.
            LogException.AddLog("first entry", new System.Diagnostics.StackFrame());
            int value = 42;
            // A lambda argument is logged as [name] = value, using the captured variable's name.
            LogException.AddLog("second entry", () => value, new System.Diagnostics.StackFrame());
            LogException.AddLogPropValue(new Item { Id = 9, Name = "p" }, new System.Diagnostics.StackFrame());
            string other = "x";
            LogException.AddLog(() => value, () => other, new System.Diagnostics.StackFrame());
            var log = new LogException();
            // AddException and FileException put their entries below the others; the missing
            // folder in the path is marked with !>>> and <<<.
            log.AddException("appended", "at the end");
            string gone = "gone" + Guid.NewGuid().ToString("N");
            log.FileException(Path.Combine(LogSetup.Folder, gone, "missing.txt"));
            Assert.True(log.IfExceptionExist());
            var lines = File.ReadAllLines(path);
            // The last AddLog call lands on the top line, with its two named values separated by '
            // : '.
            Assert.Contains("[value] = 42 : [other] = x", lines[0]);
            int appended = Array.FindIndex(lines, l => l.EndsWith(": appended : at the end"));
            Assert.True(appended > 0 && lines.Skip(appended).Any(l => l.Contains("FileNotFoundException")));
            Assert.Contains(lines, l => l.Contains("!>>>" + gone + "<<<"));
            int first = Array.FindIndex(lines, l => l.Contains("first entry"));
            int second = Array.FindIndex(lines, l => l.Contains("second entry, [value] = 42"));
            int props = Array.FindIndex(lines, l => l.Contains("[Id]=9 [Name]=p"));
            // Reverse order confirms newest-on-top: the property dump, logged third, sits above
            // the second entry, which sits above the first. The first five lines are shown if the
            // check fails.
            Assert.True(props >= 0 && props < second && second < first, string.Join("\n", lines.Take(5)));
            Assert.Contains("CurrentProcess:", lines[first]);
            Assert.Contains("FreeSpace:", lines[first]);
            Assert.Contains("Log_PutsNewestEntryOnTopWithCallerAndUsage", lines[first]);
        }
    }

    public class CpuJobTests
    {
        [Fact]
        public void GetCpuExceed_FallsBackToOneCore()
        {
            // Expects one core, a 70% threshold, and IsExceeded true only when usage is strictly
            // above it.
            var res = UsageCpu.GetCpuExceed();
            Assert.Equal(1, UsageCpu.GetCoreCount());
            Assert.Equal(70, res.MaxPercent);
            Assert.Equal(res.CpuUsage > 70, res.IsExceeded);
        }
    }

    public class ListJobTests
    {
        [Fact]
        public void ListOp_InsertsDeletesAndMoves()
        {
            var op = new ListOp();
            // Inserting 9 and 2 before 2 moves the existing 2 after 9 rather than duplicating it;
            // with the first flag true, the items go to the end instead.
            Assert.Equal(new List<int> { 1, 9, 2, 3 }, op.GetListResultInsert(false, 2, new List<int> { 1, 2, 3 }, new List<int> { 9, 2 }));
            Assert.Equal(new List<int> { 1, 2, 3, 9 }, op.GetListResultInsert(true, 2, new List<int> { 1, 2, 3 }, new List<int> { 9 }));
            // Inserting 1 with no anchor into a list that holds only 1 leaves IsChaged false.
            op.GetListResultInsert(false, null, new List<int> { 1 }, new List<int> { 1 });
            Assert.False(op.IsChaged);
            var list = new List<int> { 1, 2, 3, 4, 5 };
            // Traced: deleting 2 gives 1,3,4,5; moving 4,5 to the front gives 4,5,1,3; moving 4 to
            // the end with false gives 5,1,3,4.
            ListOp.SetListDeleted(list, new List<int> { 2 });
            ListOp.SetListMoveToBeginEnd(list, new List<int> { 4, 5 });
            Assert.Equal(new List<int> { 4, 5, 1, 3 }, list);
            ListOp.SetListMoveToBeginEnd(list, new List<int> { 4 }, false);
            Assert.True(ListOp.AreEqual(new List<int> { 5, 1, 3, 4 }, list));
            var words = new List<string> { "a" };
            // The case-insensitive dedupe skips A because a is present and adds b.
            ListOp.AddDistinctIgnoreCase(words, new[] { "A", "b" });
            Assert.Equal(new List<string> { "a", "b" }, words);
        }

        [Fact]
        public void ExtMet_ListHelpers()
        {
            var other = new List<string> { "z", "B", "y", "a" };
            // Listed names come first, in the given order and spelling and matched
            // case-insensitively, so B becomes b and a becomes A; the remaining names follow in
            // sorted order.
            other.SortListOrder(new List<string> { "b", "A" });
            Assert.Equal(new List<string> { "b", "A", "y", "z" }, other);
            var ints = new List<int> { 1, 2, 2, 3 };
            // Every occurrence of an excluded value is removed.
            ints.Exclude(new List<int> { 2 });
            Assert.Equal(new List<int> { 1, 3 }, ints);
            // DistinctBy keeps the first item for each key.
            var items = new[] { new Item { Id = 1, Name = "a" }, new Item { Id = 2, Name = "a" } }.DistinctBy(x => x.Name).ToList();
            Assert.Equal(1, items.Single().Id);
        }
    }
}
