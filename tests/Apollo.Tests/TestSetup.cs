using System;
using System.IO;
using System.Text;
using Xunit;

// The engine keeps one selected work area for the whole process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Apollo.Tests
{
	static class Tmp
	{
		/// <summary>A new empty folder for a test's tables, with a trailing separator as DatabaseName wants.</summary>
		public static string Dir()
		{
			string dir = Path.Combine(Path.GetTempPath(), "apollo-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			return dir + Path.DirectorySeparatorChar;
		}

		/// <summary>The NAME field of the visible records, from the top, in the controlling order.</summary>
		public static string Walk(ApolloTable t)
		{
			StringBuilder names = new StringBuilder();
			for(t.GoTop(); !t.EOF(); t.Skip())
				names.Append(t.GetString("NAME")).Append(' ');
			return names.ToString().TrimEnd();
		}
	}
}
