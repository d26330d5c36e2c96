/*
 * Describes one column of an Apollo table as a read-only record. Only code in the same assembly
 * can construct it, and the public properties return the values fixed by the constructor.
 */
using System;

namespace Apollo
{
	public class ApolloColumn
	{
		private string name;
		private ApolloDBType apolloDBType;
		private Type type;
		private int dataSize;
		private short columnWidth;
		private short columnDecimals;
		private bool unique;
		private bool reservedWord;

		internal ApolloColumn(string _name, ApolloDBType _apolloDBType, int _dataSize, short _columnWidth, short _columnDecimals, bool _unique, bool _reservedWord)
		{
			name = _name;
			apolloDBType = _apolloDBType;
			// The CLR type is resolved once, from the database type, by ApolloAPI.GetFieldType.
			// Type therefore always matches the ApolloDBType that the column was built with.
			type = ApolloAPI.GetFieldType(apolloDBType);
			dataSize = _dataSize;
			columnWidth = _columnWidth;
			columnDecimals = _columnDecimals;
			unique = _unique;
			reservedWord = _reservedWord;
		}

		public string Name 
		{
			get { return name; }
			set {}
		}

		public ApolloDBType ApolloDBType
		{
			get { return apolloDBType; }
			set {}
		}

		public Type Type
		{
			get { return type; }
			set {}
		}
		
		public int DataSize
		{
			get { return dataSize; }
			set {}
		}

		public short ColumnWidth
		{
			get { return columnWidth; }
			set {}
		}

		public short ColumnDecimals
		{
			get { return columnDecimals; }
			set {}
		}
		
		public bool Unique
		{
			get { return unique; }
			set {}
		}

		public bool ReservedWord
		{
			get { return reservedWord; }
			set {}
		}
	}

}
