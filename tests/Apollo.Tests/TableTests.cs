/*
 * Exercises ApolloTable directly on local Fox and Ntx tables: navigation at both ends of the file,
 * typed reads and the record byte layout, creating tables from other tables, appends and puts that
 * survive a reopen, read-only refusal, delete, recall, pack and zap, locks across two work areas,
 * encryption, copying out to dbf and text files and AppendFrom back, and engine settings. Make
 * builds the shared six-field, three-record table and leaves it open; Open reopens a file by
 * folder and name. Tests that change date, deleted or epoch settings restore them in finally
 * blocks, so later tests start from the defaults they assume.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

namespace Apollo.Tests
{
	public class TableTests
	{
		/// <summary>
		/// Make writes these in order, so Walk on an unfiltered table gives them space-separated.
		/// </summary>
		static readonly string[] Names = { "Ann", "Bob", "Cyd" };

		// A Fox table with a field of each kind and three records, open on the returned table.
		static ApolloTable Make(string dir)
		{
			// The invariant culture is set before any value is written, so the numbers and dates
			// checked as text do not depend on the machine's culture.
			CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
			ApolloTable t = new ApolloTable();
			t.DatabaseName = dir;
			t.TableName = "x.dbf";
			// The last argument, 6, matches the six fields defined below.
			t.CreateNew(dir + "x.dbf", "x.dbf", ApolloTableType.Fox, 6);
			t.CreateField("NAME", ApolloDBType.Character, 10, 0);
			// Width 8 with 2 decimals stores 1.5 as the text "    1.50".
			t.CreateField("AMT", ApolloDBType.Numeric, 8, 2);
			t.CreateField("QTY", ApolloDBType.Integer, 4, 0);
			t.CreateField("OK", ApolloDBType.Boolean, 1, 0);
			t.CreateField("BORN", ApolloDBType.Date, 8, 0);
			t.CreateField("NOTE", ApolloDBType.Memo, 10, 0);
			Assert.True(t.CreateExec());
			// Record i+1 gets AMT i+0.5, QTY i*10 and BORN 4 March of year 2020+i, and OK is true
			// only on record 2, so record 1 has QTY 0.
			for(int i = 0; i < 3; i++)
			{
				t.AppendBlank();
				t.PutString("NAME", Names[i]);
				t.PutDouble("AMT", i + 0.5);
				t.PutInteger("QTY", i * 10);
				t.PutBoolean("OK", i == 1);
				t.PutDate("BORN", new DateTime(2020 + i, 3, 4));
				t.PutMemo("NOTE", "note " + Names[i]);
			}
			// The table is returned still open; callers either use it or Close it before reopening
			// the file.
			return t;
		}

		static ApolloTable Open(string dir, string name, ApolloOpenMode mode = ApolloOpenMode.ReadWrite)
		{
			ApolloTable t = new ApolloTable();
			t.DatabaseName = dir;
			t.TableName = name;
			t.OpenMode = mode;
			// Open returns a positive value on success.
			Assert.True(t.Open() > 0);
			return t;
		}

		// Job 1: records come in file order; the ends of the file behave as xBase does.
		[Fact]
		public void WalkRecords()
		{
			string dir = Tmp.Dir();
			Make(dir).Close();
			ApolloTable t = Open(dir, "x.dbf");
			// Walk leaves the table at EOF, where RecNo is RecCount + 1 = 4.
			Assert.Equal("Ann Bob Cyd", Tmp.Walk(t));
			Assert.Equal(4, t.RecNo);
			Assert.False(t.BOF());
			// Skip(-1) from EOF lands on the last record and clears EOF.
			t.Skip(-1);
			Assert.Equal("Cyd", t.GetString("NAME"));
			Assert.False(t.EOF());
			t.GoTop();
			// Skipping back from the top sets BOF but stays on record 1.
			t.Skip(-1);
			Assert.True(t.BOF());
			Assert.Equal(1, t.RecNo);
			t.GoBottom();
			Assert.Equal(3, t.RecNo);
			t.Go(2);
			Assert.Equal("Bob", t.GetString("NAME"));
			// Skip(5) from record 2 runs past the end; at EOF, character fields read as "".
			t.Skip(5);
			Assert.True(t.EOF());
			Assert.Equal("", t.GetString("NAME"));
			Assert.Equal(3, t.RecCount());
			t.Close();
		}

		// Job 2: every type reads back what was written; the structure is the real record layout.
		[Fact]
		public void ReadFieldsAndStructure()
		{
			string dir = Tmp.Dir();
			Make(dir).Close();
			ApolloTable t = new ApolloTable();
			t.DatabaseName = dir;
			t.TableName = "x.dbf";
			// This alias is what WorkArea and Alias check below; the lookup with "FIELDS" shows
			// that case is ignored.
			t.TableAlias = "fields";
			t.Open();
			t.Go(2);
			Assert.Equal("Bob", t.GetTrimString("NAME"));
			// GetString keeps the left padding of a numeric field, and GetTrimString drops it.
			Assert.Equal("    1.50", t.GetString("AMT"));
			Assert.Equal("1.50", t.GetTrimString("AMT"));
			Assert.Equal(1.5, t.GetDouble("AMT"));
			Assert.Equal(10L, t.GetInteger("QTY"));
			Assert.Equal(10, t.GetShort("QTY"));
			Assert.True(t.GetBoolean("OK"));
			// The default format is American without century: month/day/two-digit year.
			Assert.Equal("03/04/21", t.GetDateString("BORN"));
			// 2021-03-04 is 7733 days after 2000-01-01, which gives 2451545 + 7733 = 2459278.
			Assert.Equal((int)(new DateTime(2021, 3, 4) - new DateTime(2000, 1, 1)).TotalDays + 2451545, t.GetDateJulian("BORN"));
			Assert.Equal("note Bob", t.GetMemo("NOTE"));
			// GetByte gives the first character of the field as a string.
			Assert.Equal("B", t.GetByte("NAME"));
			Assert.False(t.Empty("NAME"));
			Assert.Equal(0, t.IsNull("QTY"));

			Assert.Equal(6, t.FieldCount());
			// Field numbers start at 1, and FieldNum ignores case.
			Assert.Equal("AMT", t.FieldName(2));
			Assert.Equal(5, t.FieldNum("born"));
			Assert.Equal(ApolloDBType.Integer, t.FieldType("QTY"));
			Assert.Equal(8, t.FieldWidth("AMT"));
			Assert.Equal(2, t.FieldDecimals("AMT"));
			// Offsets start at 1 because byte 0 of each record is the deletion flag; AMT follows
			// the 10-wide NAME, so it starts at 11.
			Assert.Equal(1, t.FieldOffset("NAME"));
			Assert.Equal(11, t.FieldOffset("AMT"));
			// One flag byte plus the six widths gives 42.
			Assert.Equal(1 + 10 + 8 + 4 + 1 + 8 + 10, t.RecSize);
			byte[] record = new byte[t.RecSize];
			t.GetRecord(record);
			// The offset indexes the buffer directly, and dates are stored as yyyyMMdd.
			Assert.Equal("    1.50", Encoding.ASCII.GetString(record, t.FieldOffset("AMT"), 8));
			Assert.Equal("20210304", Encoding.ASCII.GetString(record, t.FieldOffset("BORN"), 8));
			// A space in the flag byte marks a record that is not deleted.
			Assert.Equal((byte)' ', record[0]);

			Assert.Equal(t.TableWorkArea, t.WorkArea("FIELDS"));
			Assert.Equal("fields", t.Alias(t.TableWorkArea));
			// BaseName is the file name in upper case without its extension, and BaseDate is
			// today, the day the file was last written.
			Assert.Equal("X", t.BaseName());
			Assert.Equal(DateTime.Today.ToString("yyyyMMdd"), t.BaseDate());

			t.Go(1);
			// On record 1, QTY holds 0, so Empty is true and IsNull returns 1.
			Assert.True(t.Empty("QTY"));
			Assert.Equal(1, t.IsNull("QTY"));
			t.PutMemo("NOTE", "one two three four five");
			// With width 9 the memo is broken between words: "one two" fits in 7, "three four"
			// would need 10, so "three" stands alone, and "four five" fills exactly 9.
			Assert.Equal("one two\r\nthree\r\nfour five", t.GetMemo("NOTE", 9));
			byte[] blob = { 0, 1, 255, 7 };
			t.Go(3);
			// A blob can go into the memo field, and bytes 0 and 255 come back unchanged.
			t.PutBlob("NOTE", blob);
			Assert.Equal(4, t.GetBlobLength("NOTE"));
			byte[] back = new byte[4];
			t.GetBlob("NOTE", back);
			Assert.Equal(blob, back);
			t.Close();
		}

		// Job 3: CreateNew, CopyStructure, CopyStructureExtended and CreateFrom make the tables.
		[Fact]
		public void CreateTables()
		{
			string dir = Tmp.Dir();
			ApolloTable t = Make(dir);
			// The memo field makes a .fpt file next to the Fox table.
			Assert.True(File.Exists(dir + "x.fpt"));
			Assert.Equal(3, t.RecCount());
			Assert.True(t.CopyStructure(dir + "s.dbf", "s"));
			// The extended copy writes one record per field, which is why e.dbf later has 6
			// records.
			Assert.True(t.CopyStructureExtended(dir + "e.dbf"));
			t.Close();

			ApolloTable s = Open(dir, "s.dbf");
			Assert.Equal(0, s.RecCount());
			Assert.Equal(6, s.FieldCount());
			Assert.Equal(ApolloDBType.Memo, s.FieldType("NOTE"));
			s.Close();

			// A failed create keeps its own area and leaves the table opened after it alone.
			ApolloTable bad = new ApolloTable();
			bad.CreateNew(dir + "bad.dbf", "bad", ApolloTableType.Fox, 1);
			Assert.False(bad.CreateExec());
			ApolloTable e = Open(dir, "e.dbf");
			// Closing the failed table must leave e open; the RecCount below checks that.
			bad.Close();
			Assert.Equal(6, e.RecCount());
			// CreateFrom into a missing folder returns false, and e stays on E.
			Assert.False(e.CreateFrom(dir + "none" + Path.DirectorySeparatorChar + "f.dbf", "f", dir + "e.dbf", ApolloTableType.Fox));
			Assert.Equal("E", e.BaseName());
			e.Go(2);
			// Record 2 describes AMT: type "N", length 8, 2 decimals.
			Assert.Equal("AMT", e.GetString("FIELD_NAME"));
			Assert.Equal("N", e.GetString("FIELD_TYPE"));
			Assert.Equal(8, e.GetInteger("FIELD_LEN"));
			Assert.Equal(2, e.GetInteger("FIELD_DEC"));
			// On success, e switches to the new table F, which is built from the field rows in
			// e.dbf.
			Assert.True(e.CreateFrom(dir + "f.dbf", "f", dir + "e.dbf", ApolloTableType.Fox));
			Assert.Equal("F", e.BaseName());
			Assert.Equal(6, e.FieldCount());
			Assert.Equal(ApolloDBType.Date, e.FieldType("BORN"));
			Assert.Equal(2, e.FieldDecimals("AMT"));
			e.AppendBlank();
			e.PutString("NAME", "New");
			Assert.Equal("New", e.GetString("NAME"));
			e.Close();
		}

		// Job 4 and the mended CreateNewEx: appends and puts of each kind persist after Close and a new Open.
		[Fact]
		public void AddAndChangeRecords()
		{
			CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
			string dir = Tmp.Dir();
			ApolloTable t = new ApolloTable();
			// An Ntx table with a memo field gets a .dbt file rather than a .fpt.
			t.CreateNewEx(dir + "n.dbf", "n", ApolloTableType.Ntx, 4, ApolloCommitLevel.Normal);
			t.CreateField("NAME", ApolloDBType.Character, 8, 0);
			t.CreateField("PRICE", ApolloDBType.Numeric, 7, 1);
			t.CreateField("DAY", ApolloDBType.Date, 8, 0);
			t.CreateField("TEXT", ApolloDBType.Memo, 10, 0);
			Assert.True(t.CreateExec());
			Assert.True(File.Exists(dir + "n.dbt"));
			// CommitLevel returns the level in force before the call: first Normal from
			// CreateNewEx, then the None just set.
			Assert.Equal(ApolloCommitLevel.Normal, t.CommitLevel(ApolloCommitLevel.None));
			Assert.Equal(ApolloCommitLevel.None, t.CommitLevel(ApolloCommitLevel.Normal));

			// The Ex forms return "" on success and error text otherwise.
			Assert.Equal("", t.AppendEx());
			t.PutString("NAME", "first one too long");
			// Stored in a width-7 field with 1 decimal, 12.25 reads back as 12.3.
			t.PutDouble("PRICE", 12.25);
			// The four-digit year is accepted, but with century off it reads back as "12/31/99".
			t.PutDateString("DAY", "12/31/1999");
			t.PutMemo("TEXT", "memo one");
			Assert.Equal("", t.AppendBlankEx());
			t.PutString("NAME", "second");
			t.PutInteger("PRICE", 7);
			t.PutDate("DAY", new DateTime(2024, 2, 29));
			// The third record is written as raw bytes: the record is read, NAME is overwritten at
			// its offset, and the record is put back.
			t.Append();
			byte[] record = new byte[t.RecSize];
			t.GetRecord(record);
			Encoding.ASCII.GetBytes("third").CopyTo(record, t.FieldOffset("NAME"));
			t.PutRecord(record);
			t.Go(1);
			t.PutString("NAME", "changed");
			// The Commit and Close come before the reopen, which checks that every change reached
			// the files.
			t.Commit();
			t.Close();

			t = Open(dir, "n.dbf");
			Assert.Equal(3, t.RecCount());
			Assert.Equal("changed", t.GetString("NAME"));
			Assert.Equal(12.3, t.GetDouble("PRICE"));
			Assert.Equal("12/31/99", t.GetDateString("DAY"));
			Assert.Equal("memo one", t.GetMemo("TEXT"));
			t.Skip();
			Assert.Equal("second", t.GetString("NAME"));
			Assert.Equal(7, t.GetInteger("PRICE"));
			Assert.Equal("02/29/24", t.GetDateString("DAY"));
			// Record 2 never got a memo, so TEXT is empty.
			Assert.True(t.Empty("TEXT"));
			t.Skip();
			Assert.Equal("third", t.GetString("NAME"));
			t.Close();
		}

		// Job 4: a read-only table refuses appends and puts.
		[Fact]
		public void ReadOnlyTableRefusesWrites()
		{
			string dir = Tmp.Dir();
			Make(dir).Close();
			ApolloTable t = Open(dir, "x.dbf", ApolloOpenMode.ReadOnly);
			// Appends report the refusal as text instead of throwing.
			Assert.Equal("Table is read only (record not written).", t.AppendBlankEx());
			Assert.Equal("Table is read only (record not written).", t.AppendEx());
			t.Go(1);
			// The put and the delete below raise nothing, and the reopen shows neither was
			// written.
			t.PutString("NAME", "Zed");
			t.Delete();
			t.Close();
			t = Open(dir, "x.dbf");
			Assert.Equal(3, t.RecCount());
			Assert.Equal("Ann", t.GetString("NAME"));
			Assert.False(t.Deleted());
			t.Close();
		}

		// Job 5: deleted records hide while SetDeleted is on, Recall brings one back, Pack removes, Zap empties.
		[Fact]
		public void DeleteRecallPackZap()
		{
			string dir = Tmp.Dir();
			ApolloTable t = Make(dir);
			try
			{
				t.Go(2);
				// Record 2 stays deleted; record 1 is deleted and then recalled.
				t.Delete();
				Assert.True(t.Deleted());
				t.Go(1);
				t.Delete();
				t.Recall();
				Assert.False(t.Deleted());
				// While SetDeleted is off, deleted records are still visited.
				Assert.Equal("Ann Bob Cyd", Tmp.Walk(t));
				t.SetDeleted(true);
				Assert.Equal("Ann Cyd", Tmp.Walk(t));
				// Count gives the visible records, while RecCount still counts the hidden one.
				Assert.Equal(2, t.Count());
				Assert.Equal(3, t.RecCount());
				t.GoBottom();
				// Skipping back from the last record passes over hidden record 2.
				t.Skip(-1);
				Assert.Equal("Ann", t.GetString("NAME"));
			}
			finally
			{
				// This is reset before Pack so the walks below see every remaining record.
				t.SetDeleted(false);
			}
			// Pack removes record 2 physically, and the last record keeps its memo.
			t.Pack();
			Assert.Equal(2, t.RecCount());
			Assert.Equal("Ann Cyd", Tmp.Walk(t));
			t.GoBottom();
			Assert.Equal("note Cyd", t.GetMemo("NOTE"));
			t.Zap();
			Assert.Equal(0, t.RecCount());
			// After Zap, GoTop is already at EOF.
			t.GoTop();
			Assert.True(t.EOF());
			t.Close();
		}

		// Job 10: record and file locks are taken, listed and released; another area of the same file cannot take them.
		[Fact]
		public void Locks()
		{
			string dir = Tmp.Dir();
			ApolloTable t = Make(dir);
			// A second work area on the same file competes for the same locks.
			ApolloTable other = Open(dir, "x.dbf");
			Assert.True(t.Rlock(3));
			Assert.True(t.Rlock(1));
			// Record 9 is past RecCount 3, so it cannot be locked.
			Assert.False(t.Rlock(9));
			Assert.True(t.Locked(1));
			Assert.False(t.Locked(2));
			Assert.Equal(2, t.LockCount());
			long[] list = new long[2];
			// DBRlockList fills the array with the held record numbers; the order is not relied
			// on, so the list is sorted before comparing.
			t.DBRlockList(list);
			Assert.Equal(new long[] { 1, 3 }, list.OrderBy(n => n).ToArray());
			Assert.False(other.Rlock(3));
			Assert.True(other.Rlock(2));
			// The file lock fails while the first table still holds a record lock.
			Assert.False(other.Flock());
			t.Unlock(3);
			Assert.Equal(1, t.LockCount());
			Assert.True(other.Rlock(3));
			// Unlock(0) releases every lock the area holds.
			t.Unlock(0);
			Assert.Equal(0, t.LockCount());
			other.Unlock(0);
			Assert.True(t.Flock());
			// Under a file lock every record reports as locked, and the other area cannot lock any
			// record.
			Assert.True(t.Locked(2));
			Assert.False(other.Rlock(2));
			t.Unlock(0);
			Assert.False(t.Locked(2));
			other.Close();
			t.Close();
		}

		// Job 11: an encrypted table reads plain only with its password; Decrypt undoes Encrypt.
		[Fact]
		public void Encryption()
		{
			string dir = Tmp.Dir();
			ApolloTable t = Make(dir);
			// Encryption needs a password first; without one DbfEncrypt returns false.
			Assert.False(t.DbfEncrypt());
			t.SetPassword("secret");
			Assert.True(t.DbfEncrypt());
			Assert.True(t.IsTableEncrypted());
			Assert.True(t.IsRecordEncrypted());
			Assert.Equal("Ann Bob Cyd", Tmp.Walk(t));
			t.Close();
			// Once closed encrypted, the file bytes no longer contain the plain name.
			Assert.DoesNotContain("Bob", Encoding.ASCII.GetString(File.ReadAllBytes(dir + "x.dbf")));

			t = Open(dir, "x.dbf");
			Assert.True(t.IsTableEncrypted());
			t.Go(2);
			// Without the password, reads give the encrypted bytes.
			Assert.NotEqual("Bob", t.GetString("NAME"));
			t.SetPassword("secret");
			Assert.Equal("Bob", t.GetString("NAME"));
			Assert.Equal(10, t.GetInteger("QTY"));
			// DbfDecrypt writes the table back as plain text, which the file check at the end
			// confirms.
			Assert.True(t.DbfDecrypt());
			Assert.False(t.IsTableEncrypted());

			string plain = "Pay 100 to Bob";
			string coded = t.Encrypt(plain, "key", plain.Length);
			Assert.NotEqual(plain, coded);
			// The encrypted text is printable ASCII from space to tilde, and a different key gives
			// different text.
			Assert.All(coded, c => Assert.InRange(c, ' ', '~'));
			Assert.NotEqual(coded, t.Encrypt(plain, "other", plain.Length));
			Assert.Equal(plain, t.Decrypt(coded, "key", coded.Length));
			// The given length holds, past a zero byte.
			string zero = "Pay\0 100";
			Assert.Equal(zero, t.Decrypt(t.Encrypt(zero, "key", zero.Length), "key", zero.Length));
			t.Close();
			Assert.Contains("Bob", Encoding.ASCII.GetString(File.ReadAllBytes(dir + "x.dbf")));
		}

		// Job 12: copies hold the visible records; AppendFrom brings them back from a table or text; BlobToFile writes the memo.
		[Fact]
		public void CopyOutBringIn()
		{
			string dir = Tmp.Dir();
			ApolloTable t = Make(dir);
			t.Go(2);
			t.Delete();
			try
			{
				// With deleted records hidden, every copy skips record 2.
				t.SetDeleted(true);
				Assert.True(t.CopyFile(dir + "c.dbf"));
				Assert.True(t.CopyFileText(dir + "c.txt", ApolloFileType.CommaDelimited));
				Assert.True(t.CopyFileText(dir + "c.sdf", ApolloFileType.SDFFile));
				Assert.True(t.CopyFileText(dir + "c.tab", ApolloFileType.TabDelimited));
			}
			finally
			{
				t.SetDeleted(false);
			}
			string[] lines = File.ReadAllLines(dir + "c.txt");
			Assert.Equal(2, lines.Length);
			// Comma-delimited rows quote characters, trim numbers to "2.50", write logicals as F
			// and dates as yyyyMMdd, and leave out the memo.
			Assert.Equal("\"Cyd\",2.50,20,F,20220304", lines[1]);
			t.GoBottom();
			// BlobToFile writes the memo of the current record, here the last one.
			Assert.True(t.BlobToFile("NOTE", dir + "note.txt"));
			Assert.Equal("note Cyd", File.ReadAllText(dir + "note.txt"));
			// CopyStructure gives an empty table with the same fields to append into.
			Assert.True(t.CopyStructure(dir + "in.dbf", "in"));
			t.Close();

			ApolloTable c = Open(dir, "c.dbf");
			Assert.Equal("Ann Cyd", Tmp.Walk(c));
			c.GoBottom();
			// The dbf copy carries the memo along, unlike the text copies.
			Assert.Equal("note Cyd", c.GetMemo("NOTE"));
			c.Close();

			ApolloTable n = Open(dir, "in.dbf");
			Assert.True(n.AppendFrom(dir + "c.txt", ApolloFileType.CommaDelimited, ""));
			Assert.True(n.AppendFrom(dir + "c.sdf", ApolloFileType.SDFFile, ""));
			Assert.True(n.AppendFrom(dir + "c.tab", ApolloFileType.TabDelimited, ""));
			Assert.True(n.AppendFrom(dir + "c.dbf", ApolloFileType.Fox, ""));
			// Each of the four sources adds the same two records, in the order appended.
			Assert.Equal("Ann Cyd Ann Cyd Ann Cyd Ann Cyd", Tmp.Walk(n));
			for(n.GoTop(); !n.EOF(); n.Skip())
			{
				Assert.Equal(n.GetString("NAME") == "Ann" ? 0.5 : 2.5, n.GetDouble("AMT"));
				Assert.Equal(n.GetString("NAME") == "Ann" ? "03/04/20" : "03/04/22", n.GetDateString("BORN"));
			}
			n.GoBottom();
			Assert.Equal(20, n.GetInteger("QTY"));
			// The last two records came from the dbf copy, so the memo is present there.
			Assert.Equal("note Cyd", n.GetMemo("NOTE"));
			n.Close();
		}

		// Job 13: dates show and parse by the settings; the other settings are kept and give back the value before.
		[Fact]
		public void EngineSettings()
		{
			string dir = Tmp.Dir();
			ApolloTable t = Make(dir);
			try
			{
				t.Go(2);
				// The default is American without century.
				Assert.Equal(ApolloDateFormat.American, t.GetDateFormat());
				t.SetCentury(true);
				Assert.Equal("03/04/2021", t.GetDateString("BORN"));
				t.SetDateFormat((short)ApolloDateFormat.German);
				Assert.Equal(ApolloDateFormat.German, t.GetDateFormat());
				Assert.Equal("04.03.2021", t.GetDateString("BORN"));
				t.SetDateFormat((short)ApolloDateFormat.Ansi);
				Assert.Equal("2021.03.04", t.GetDateString("BORN"));
				t.SetDateFormat((short)ApolloDateFormat.Italian);
				t.SetCentury(false);
				// Italian format is day-month-year with dashes, and the year is two digits again.
				Assert.Equal("04-03-21", t.GetDateString("BORN"));
				t.SetDateFormat((short)ApolloDateFormat.British);
				// With epoch 1900, the two-digit year 30 becomes 1930.
				t.PutDateString("BORN", "05/06/30");
				// The Julian number is turned back into a DateTime counted from 1 January of year
				// 1.
				Assert.Equal(1930, new DateTime(1, 1, 1).AddDays(t.GetDateJulian("BORN") - 1721426).Year);
				// SetEpoch returns the previous epoch; with 1950, the same "30" becomes 2030.
				Assert.Equal(1900, t.SetEpoch(1950));
				t.PutDateString("BORN", "05/06/30");
				t.SetCentury(true);
				Assert.Equal("05/06/2030", t.GetDateString("BORN"));
			}
			finally
			{
				t.SetCentury(false);
				t.SetDateFormat((short)ApolloDateFormat.American);
				t.SetEpoch(1900);
			}
			// SetMemoBlockSize and SetHandles return the previous value, so calling each a second
			// time with that value restores it.
			short block = t.SetMemoBlockSize(32);
			Assert.Equal(32, t.SetMemoBlockSize(block));
			short handles = t.SetHandles(40);
			Assert.Equal(40, t.SetHandles(handles));
			t.SysProp(1234, 5);
			// The second call gives back 5, the value held before it.
			Assert.Equal(5, t.SysProp(1234, 0));
			ApolloErrorLevel level = t.ErrorLevel(ApolloErrorLevel.None);
			Assert.Equal(ApolloErrorLevel.None, t.ErrorLevel(level));
			t.SetTranslate(true);
			t.SetTurboRead(true);
			t.SetLockTimeout(3);
			t.SetGaugeHook(0);
			StringBuilder udfPath = new StringBuilder("old", 10);
			// GetUDFPath replaces the builder's contents; here that gives an empty path.
			t.GetUDFPath(udfPath, 10);
			Assert.Equal("", udfPath.ToString());
			Assert.Equal(0, t.GetBitMap("NOTE", 0));
			Assert.False(string.IsNullOrEmpty(t.Version()));
			t.Close();
		}
	}
}
