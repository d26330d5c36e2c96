/*
 * Holds the named input values of an ApolloCommand. ApolloParameter stores a name and a value; its
 * other IDbDataParameter members are stored properties or fixed answers. ApolloParameterCollection
 * keeps the parameters in a list in insertion order. Name lookups strip leading colons on both
 * sides and compare case-insensitively, so "age", ":age" and "AGE" find the same entry. Every
 * object-typed member casts to ApolloParameter, so other parameter types throw
 * InvalidCastException.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;

namespace Apollo
{
	/// <summary>
	/// A value for a :name in the SQL; it reaches the query by the type of the value.
	/// </summary>
	public class ApolloParameter : IDbDataParameter
	{
		private string parameterName = "";
		private object value;

		public ApolloParameter()
		{
		}

		public ApolloParameter(string parameterName, object value)
		{
			this.parameterName = parameterName;
			this.value = value;
		}

		public string ParameterName
		{
			get { return parameterName; }
			set { parameterName = value; }
		}

		public object Value
		{
			get { return value; }
			set { this.value = value; }
		}

		public DbType DbType { get; set; }

		public ParameterDirection Direction
		{
			// Direction always reads Input, and setting it has no effect.
			get { return ParameterDirection.Input; }
			set { }
		}

		public bool IsNullable
		{
			get { return true; }
		}

		public string SourceColumn { get; set; }

		public DataRowVersion SourceVersion { get; set; }

		public byte Precision { get; set; }

		public byte Scale { get; set; }

		public int Size { get; set; }
	}

	/// <summary>
	/// The parameters of a command, found by name with or without the leading ':'.
	/// </summary>
	public class ApolloParameterCollection : IDataParameterCollection
	{
		private List<ApolloParameter> list = new List<ApolloParameter>();

		public int Add(object value)
		{
			list.Add((ApolloParameter)value);
			// The returned index is that of the new last entry; the first Add returns 0.
			return list.Count - 1;
		}

		public object this[string parameterName]
		{
			// An unknown name gives an index of -1, which makes the list indexer throw
			// ArgumentOutOfRangeException.
			get { return list[IndexOf(parameterName)]; }
			set { list[IndexOf(parameterName)] = (ApolloParameter)value; }
		}

		public object this[int index]
		{
			get { return list[index]; }
			set { list[index] = (ApolloParameter)value; }
		}

		public bool Contains(string parameterName)
		{
			return IndexOf(parameterName) >= 0;
		}

		public int IndexOf(string parameterName)
		{
			string name = parameterName.TrimStart(':');
			// FindIndex returns the first match or -1; a stored ":AGE" matches a lookup of "age".
			return list.FindIndex(p => string.Equals(p.ParameterName.TrimStart(':'), name, StringComparison.OrdinalIgnoreCase));
		}

		public void RemoveAt(string parameterName)
		{
			// Removing an unknown name throws, since the index is -1.
			list.RemoveAt(IndexOf(parameterName));
		}

		public bool Contains(object value)
		{
			return list.Contains((ApolloParameter)value);
		}

		public int IndexOf(object value)
		{
			return list.IndexOf((ApolloParameter)value);
		}

		public void Insert(int index, object value)
		{
			list.Insert(index, (ApolloParameter)value);
		}

		public void Remove(object value)
		{
			list.Remove((ApolloParameter)value);
		}

		public void RemoveAt(int index)
		{
			list.RemoveAt(index);
		}

		public void Clear()
		{
			list.Clear();
		}

		public bool IsReadOnly
		{
			get { return false; }
		}

		public bool IsFixedSize
		{
			get { return false; }
		}

		public int Count
		{
			get { return list.Count; }
		}

		public bool IsSynchronized
		{
			get { return false; }
		}

		public object SyncRoot
		{
			get { return list; }
		}

		public void CopyTo(Array array, int index)
		{
			((ICollection)list).CopyTo(array, index);
		}

		public IEnumerator GetEnumerator()
		{
			return list.GetEnumerator();
		}
	}
}
