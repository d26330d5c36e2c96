/*
 * Builds a four-row Fox table with NAME, AGE and BORN fields in a fresh temp folder. It indexes,
 * seeks and walks a filter through the table API, then closes the table. It then reads the same
 * file back through an ApolloConnection, running a parameterized SQL command whose Data Source is
 * that folder, and finally deletes the folder.
 */
using System;
using System.Data;
using System.Globalization;
using System.IO;
using Apollo;

// Creates a table in a temp folder, indexes, seeks and filters it, then reads it back through SQL.
class Program
{
	static void Main()
	{
		// With the invariant culture, the doubles concatenated into the output print with a "."
		// decimal point whatever the machine's locale.
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		string dir = Path.Combine(Path.GetTempPath(), "apollo-example-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		// The trailing separator lets dir + "people.dbf" form a path inside the folder.
		dir += Path.DirectorySeparatorChar;

		ApolloTable table = new ApolloTable();
		table.CreateNew(dir + "people.dbf", "PEOPLE", ApolloTableType.Fox, 3);
		table.CreateField("NAME", ApolloDBType.Character, 20, 0);
		table.CreateField("AGE", ApolloDBType.Numeric, 3, 0);
		table.CreateField("BORN", ApolloDBType.Date, 8, 0);
		table.CreateExec();
		string[] names = { "Ada", "Grace", "Linus", "Ken" };
		int[] ages = { 36, 85, 30, 80 };
		for (int i = 0; i < names.Length; i++)
		{
			table.AppendBlank();
			table.PutString("NAME", names[i]);
			table.PutDouble("AGE", ages[i]);
			// Each birth date is 1 January of 2025 minus the age, shifted by the row index; Ada
			// gives 1989-01-01 and Ken gives 1945-01-04.
			table.PutDate("BORN", new DateTime(2025 - ages[i], 1, 1 + i));
		}

		// The key is UPPER(NAME), so the seek below uses an uppercase value; Linus is the third
		// appended record.
		table.Index(dir + "people.idx", "UPPER(NAME)", ApolloIndexOptions.None, false, "");
		Console.WriteLine("Seek LINUS: " + table.Seek("LINUS") + ", record " + table.RecNo);

		// Only Grace (85) and Ken (80) pass, and they print in key order.
		table.SetFilter("AGE > 50");
		Console.WriteLine("Older than 50, by name:");
		for (table.GoTop(); !table.EOF(); table.Skip())
			Console.WriteLine("  " + table.GetTrimString("NAME") + " " + table.GetDouble("AGE"));
		table.Close();

		ApolloConnection connection = new ApolloConnection("Data Source=" + dir);
		connection.Open();
		IDbCommand command = connection.CreateCommand();
		// The :age placeholder is matched by the parameter named "age", giving Ada 36 and Linus
		// 30, ordered by name.
		command.CommandText = "SELECT NAME, AGE, BORN FROM people WHERE AGE < :age ORDER BY NAME";
		IDbDataParameter age = command.CreateParameter();
		age.ParameterName = "age";
		age.Value = 50;
		command.Parameters.Add(age);
		Console.WriteLine("SQL, younger than 50:");
		using (IDataReader reader = command.ExecuteReader())
		{
			while (reader.Read())
				Console.WriteLine("  " + reader.GetString(0) + " " + reader.GetDouble(1) + " " + reader.GetDateTime(2).ToString("yyyy-MM-dd"));
		}
		connection.Close();
		Directory.Delete(dir, true);
	}
}
