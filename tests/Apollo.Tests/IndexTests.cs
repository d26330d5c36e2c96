/*
 * Exercises ApolloTable's index, seek, scope, filter, query, locate, expression, bitmap-filter and
 * relation calls on small Fox tables that Make builds in a temp folder. Most assertions compare
 * Tmp.Walk results, whose expected strings list NAME values in the order the visible records are
 * walked. Tests that switch soft seek, exact matching or deleted-record hiding turn them off again
 * in finally blocks. A failing assertion therefore still leaves those switches off.
 */
using System;
using System.Globalization;
using Xunit;

namespace Apollo.Tests
{
	public class IndexTests
	{
		// A table NAME C(10), AGE N(4) with the given rows ("name:age"), open on the returned table.
		static ApolloTable Make(string dir, string file, params string[] rows)
		{
			// The invariant culture is set here for every test that builds a table through Make.
			CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
			ApolloTable t = new ApolloTable();
			t.DatabaseName = dir;
			t.TableName = file;
			t.CreateNew(dir + file, file, ApolloTableType.Fox, 2);
			t.CreateField("NAME", ApolloDBType.Character, 10, 0);
			t.CreateField("AGE", ApolloDBType.Numeric, 4, 0);
			Assert.True(t.CreateExec());
			foreach(string row in rows)
			{
				string[] parts = row.Split(':');
				t.Append();
				t.PutString("NAME", parts[0]);
				t.PutInteger("AGE", int.Parse(parts[1]));
			}
			return t;
		}

		// Job 6: navigation follows key order, numbers sort as numbers; Seek finds or misses by key.
		[Fact]
		public void IndexAndSeek()
		{
			string dir = Tmp.Dir();
			// The records are cy 3, ann -5 and Bob -20; the UPPER key orders them ann, Bob, cy
			// regardless of case.
			ApolloTable t = Make(dir, "x.dbf", "cy:3", "ann:-5", "Bob:-20");
			Assert.Equal(1, t.Index(dir + "names.ntx", "UPPER(NAME)", ApolloIndexOptions.None, false, ""));
			Assert.Equal("ann Bob cy", Tmp.Walk(t));
			Assert.True(t.Seek("BOB"));
			Assert.Equal(3, t.RecNo);
			// The key is padded to the field width of 10, and Bob is second in key order though it
			// is record 3.
			Assert.Equal("BOB       ", t.KeyData());
			Assert.Equal(2, t.OrderRecNo());
			Assert.False(t.Seek("BX"));
			Assert.True(t.EOF());
			// Ages sort as numbers: -20, -5, 3.
			Assert.Equal(2, t.IndexTag(dir + "x.cdx", "AGE", "AGE", ApolloIndexOptions.None, false, ""));
			Assert.Equal("Bob ann cy", Tmp.Walk(t));
			Assert.True(t.Seek("-5"));
			Assert.Equal("ann", t.GetString("NAME"));
			// dee, aged -7, falls between Bob (-20) and ann (-5) in the active order.
			t.Append();
			t.PutString("NAME", "dee");
			t.PutInteger("AGE", -7);
			Assert.Equal("Bob dee ann cy", Tmp.Walk(t));
			// This returns 2, the order that was active before the switch.
			Assert.Equal(2, t.SetOrder(1));
			Assert.Equal("ann Bob cy dee", Tmp.Walk(t));
			Assert.Equal(1, t.IndexOrd());
			Assert.Equal("NAME", t.IndexKeyField());
			Assert.True(t.IndexFlip());
			Assert.Equal("dee cy Bob ann", Tmp.Walk(t));
			t.IndexClose();
			Assert.Equal(0, t.IndexOrd());
			// With no index open, the walk follows record order: cy, ann, Bob, dee.
			Assert.Equal("cy ann Bob dee", Tmp.Walk(t));
			t.Close();
		}

		// Job 7: filter, query and locate see only matching records; Eval* use the current record.
		[Fact]
		public void FilterQueryLocateEvaluate()
		{
			string dir = Tmp.Dir();
			ApolloTable t = Make(dir, "x.dbf", "ann:30", "bob:12", "cy:45", "dee:8");
			// The filter keeps ann (30) and bob (12); cy is excluded by name and dee by age.
			t.SetFilter("AGE > 10 .AND. NAME <> 'cy'");
			Assert.Equal("AGE > 10 .AND. NAME <> 'cy'", t.DBFilter());
			Assert.Equal("ann bob", Tmp.Walk(t));
			t.SetFilter("");
			// The query matches bob (12) and dee (8); clearing bit 4 (dee) leaves only bob.
			Assert.Equal(2, t.Query("AGE < 20"));
			Assert.Equal(2, t.QueryRecCount());
			Assert.Equal("bob dee", Tmp.Walk(t));
			Assert.True(t.GetQueryBit(4));
			t.SetQueryBit(4, false);
			Assert.Equal("bob", Tmp.Walk(t));
			t.Query("");
			// The matches are cy (AGE 45, record 3) and dee ('e' in its name, record 4). Searching
			// from the start finds 3, continuing forward finds 4 and then 0 for none, and
			// searching backward finds 3.
			Assert.Equal(3, t.Locate("AGE > 40 .OR. 'e' $ NAME", 1, false));
			Assert.Equal(4, t.Locate("AGE > 40 .OR. 'e' $ NAME", 1, true));
			Assert.Equal(0, t.Locate("AGE > 40 .OR. 'e' $ NAME", 1, true));
			Assert.Equal(3, t.Locate("AGE > 40 .OR. 'e' $ NAME", -1, true));
			// The current record here is cy, so the results are "CY!" and 90.
			Assert.Equal("CY!", t.EvalString("UPPER(TRIM(NAME)) + '!'"));
			Assert.Equal(90, t.EvalNumeric("AGE * 2"));
			Assert.True(t.EvalLogical("AGE = 45 .AND. RECNO() = 3"));
			Assert.True(t.EvalLogical("AGE>40.AND.AGE<50"));
			// STR rounds 2.5 to 3 and right-aligns it in width 3.
			Assert.Equal("  3", t.EvalString("STR(2.5, 3)"));
			Assert.Equal(ApolloEvalResult.Numeric, t.EvalTest("VAL('1') + LEN(NAME)"));
			Assert.Equal("x > 1", t.FilterDlg(0, "x > 1", "Filter", 0));
			t.Close();
		}

		// Job 8: the active roll-your-own bitmap decides which records are visible.
		[Fact]
		public void RollYourOwnFilter()
		{
			string dir = Tmp.Dir();
			ApolloTable t = Make(dir, "x.dbf", "ann:1", "bob:2", "cy:3");
			short all = t.RYOFilterCreate();
			// Clearing bit 2 hides bob.
			Assert.True(t.RYOFilterSetBit(all, 2, false));
			Assert.False(t.RYOFilterGetBit(all, 2));
			Assert.True(t.RYOFilterActivate(all, RYOOperations.New));
			Assert.Equal("ann cy", Tmp.Walk(t));
			short other = t.RYOFilterCreate();
			t.RYOFilterSetBit(other, 1, false);
			// The And combination also clears bit 1, leaving only cy.
			Assert.True(t.RYOFilterActivate(other, RYOOperations.And));
			Assert.Equal("cy", Tmp.Walk(t));
			Assert.True(t.RYOFilterSave(all, dir + "f.ryo"));
			Assert.True(t.RYOFilterDestroy(all));
			Assert.Equal("ann bob cy", Tmp.Walk(t));
			Assert.True(t.RYOFilterRestore(dir + "f.ryo"));
			Assert.Equal("cy", Tmp.Walk(t));
			t.Close();
		}

		// Job 9: moving the parent puts the child on the matching key, or at EOF when none matches.
		[Fact]
		public void Relation()
		{
			string dir = Tmp.Dir();
			ApolloTable child = Make(dir, "c.dbf", "ann:7", "bob:9");
			child.Index(dir + "c.ntx", "AGE", ApolloIndexOptions.None, false, "");
			ApolloTable parent = Make(dir, "p.dbf", "x:9", "y:7", "z:5");
			// The child is indexed on AGE, so parent x (9) finds bob, y (7) finds ann, and z (5)
			// finds none, leaving the child at EOF.
			parent.SetRelation(child.TableWorkArea, "AGE");
			parent.Go(1);
			Assert.Equal("bob", child.GetString("NAME"));
			parent.Skip();
			Assert.Equal("ann", child.GetString("NAME"));
			parent.Skip();
			Assert.True(child.EOF());
			// Relations back to the parent do not move it again.
			child.SetRelation(parent.TableWorkArea, "AGE");
			child.SetRelation(parent.TableWorkArea, "AGE");
			parent.Go(2);
			Assert.Equal("ann", child.GetString("NAME"));
			Assert.Equal(2, parent.RecNo);
			child.Close();
			ApolloTable other = Make(dir, "o.dbf", "q:1", "r:2");
			parent.GoTop();
			// The table created after the child closed keeps its own position (its last appended
			// record) when the parent moves.
			Assert.Equal(2, other.RecNo);
			other.Close();
			parent.Close();
		}

		// Unique keeps the first record of each key, a condition keeps only matching records,
		// descend reverses; IndexType follows the options and the condition.
		[Fact]
		public void UniqueConditionalDescending()
		{
			string dir = Tmp.Dir();
			ApolloTable t = Make(dir, "x.dbf", "bob:1", "ann:2", "bob:3", "cy:4");
			// Both bob records share a key; the unique index keeps record 1, which is where the
			// seek lands.
			t.Index(dir + "u.ntx", "NAME", ApolloIndexOptions.Unique, false, "");
			Assert.Equal(ApolloIndexType.StandardUnique, t.IndexType());
			Assert.Equal("ann bob cy", Tmp.Walk(t));
			Assert.True(t.Seek("bob"));
			Assert.Equal(1, t.RecNo);
			// Descending, with a condition of AGE > 1, excludes bob of record 1; setting record
			// 3's age to 0 then drops that bob too.
			t.Index(dir + "c.ntx", "NAME", ApolloIndexOptions.None, true, "AGE > 1");
			Assert.Equal(ApolloIndexType.Conditional, t.IndexType());
			Assert.Equal("AGE > 1", t.IndexCondition());
			Assert.Equal("cy bob ann", Tmp.Walk(t));
			t.Go(3);
			t.PutInteger("AGE", 0);
			Assert.Equal("cy ann", Tmp.Walk(t));
			// The Empty option starts the index with no keys. KeyAdd adds cy (record 4), and
			// RYOKeyAdd adds ann (record 2) under the key "zz", which sorts after "cy".
			t.Index(dir + "e.ntx", "NAME", ApolloIndexOptions.Empty, false, "");
			Assert.Equal("", Tmp.Walk(t));
			t.Go(4);
			Assert.True(t.KeyAdd(""));
			t.Go(2);
			Assert.True(t.RYOKeyAdd("", "zz"));
			Assert.Equal("cy ann", Tmp.Walk(t));
			t.Close();
		}

		// Soft seek lands on the next key; exact seek needs the whole key; a scope bounds the walk.
		[Fact]
		public void SoftSeekExactAndScope()
		{
			string dir = Tmp.Dir();
			ApolloTable t = Make(dir, "x.dbf", "amy:1", "bea:2", "bob:3", "cat:4", "dan:5");
			t.Index(dir + "n.ntx", "NAME", ApolloIndexOptions.None, false, "");
			try
			{
				t.SetSoftSeek(true);
				// A soft miss on "bz" stops on cat, the next key; "zz" has no next key and ends at
				// EOF.
				Assert.False(t.Seek("bz"));
				Assert.Equal("cat", t.GetString("NAME"));
				Assert.False(t.Seek("zz"));
				Assert.True(t.EOF());
				t.SetSoftSeek(false);
				// Without exact matching, "b" matches the first key that starts with it; with
				// exact matching, only a whole key like "bob" matches.
				Assert.True(t.Seek("b"));
				Assert.Equal("bea", t.GetString("NAME"));
				t.SetExact(true);
				Assert.False(t.Seek("b"));
				Assert.True(t.Seek("bob"));
			}
			finally
			{
				t.SetSoftSeek(false);
				t.SetExact(false);
			}
			// The scope from "b" to "c" admits bea, bob and cat; GoBottom stays inside it.
			Assert.True(t.SetScope("b", "c"));
			Assert.Equal("b", t.GetScope(0));
			Assert.Equal("c", t.GetScope(1));
			Assert.Equal("bea bob cat", Tmp.Walk(t));
			t.GoBottom();
			Assert.Equal("cat", t.GetString("NAME"));
			t.Close();
		}

		// The filter and SetDeleted both hide records; a bad expression fails cleanly.
		[Fact]
		public void FilterWithDeletedAndBadExpressions()
		{
			string dir = Tmp.Dir();
			ApolloTable t = Make(dir, "x.dbf", "ann:1", "bob:2", "cy:3");
			// bob is marked deleted, and the filter hides ann (age 1).
			t.Go(2);
			t.Delete();
			t.SetFilter("AGE > 1");
			try
			{
				t.SetDeleted(true);
				Assert.Equal("cy", Tmp.Walk(t));
				t.SetDeleted(false);
				Assert.Equal("bob cy", Tmp.Walk(t));
			}
			finally
			{
				t.SetDeleted(false);
			}
			// Malformed expressions yield 0 instead of throwing, and a malformed filter hides
			// every record.
			Assert.Equal(0, (int)t.EvalTest("AGE +"));
			Assert.Equal(0, (int)t.EvalTest("NOSUCH > 1"));
			Assert.Equal(0, t.Query("'a' $"));
			Assert.Equal(0, t.Index(dir + "bad.ntx", "UPPER(", ApolloIndexOptions.None, false, ""));
			t.Query("");
			t.SetFilter("AGE >");
			Assert.Equal("", Tmp.Walk(t));
			t.Close();
		}

		// A compound file keeps its tags: IndexOpen after Close and Open brings them back.
		[Fact]
		public void IndexOpenAfterClose()
		{
			string dir = Tmp.Dir();
			ApolloTable t = Make(dir, "x.dbf", "bob:2", "ann:3", "cy:1");
			t.IndexTag(dir + "x.cdx", "BYNAME", "NAME", ApolloIndexOptions.None, false, "");
			// The second tag is descending and keeps only ages below 3.
			t.IndexTag(dir + "x.cdx", "BYAGEDOWNWARD", "AGE", ApolloIndexOptions.None, true, "AGE < 3");
			t.Close();
			t.Open();
			// After reopening, no tag is active, so the walk is in record order until IndexOpen
			// restores the tags.
			Assert.Equal("bob ann cy", Tmp.Walk(t));
			Assert.Equal(1, t.IndexOpen(dir + "x.cdx"));
			Assert.Equal("BYNAME", t.TagName(1));
			Assert.Equal(2, t.TagArea("BYAGEDOWNWARD"));
			Assert.Equal(dir + "x.cdx", t.IndexName(2));
			Assert.Equal("ann bob cy", Tmp.Walk(t));
			t.SetOrder(2);
			Assert.Equal("AGE", t.IndexKey());
			Assert.Equal("AGE < 3", t.IndexCondition());
			// The tag shows bob (2) and then cy (1) in descending age; the appended dee (0) joins
			// at the end.
			Assert.Equal("bob cy", Tmp.Walk(t));
			t.Append();
			t.PutString("NAME", "dee");
			t.PutInteger("AGE", 0);
			Assert.Equal("bob cy dee", Tmp.Walk(t));
			t.CloseIndexes();
			Assert.Equal(0, t.IndexOrd());
			t.Close();
		}
	}
}
