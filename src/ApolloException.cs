/*
 * Builds InvalidOperationException messages by using an ApolloErrorCodes value's integer as an
 * index into Errors, so the array's order must match the codes.
 */
using System;

namespace Apollo
{
	public class ApolloException : InvalidOperationException
	{
		internal ApolloException(ApolloErrorCodes error) 
			: base(Errors[(int)error])
		{
		}

		private static string[] Errors = new string[] 
		{
			"Table not opened",
			"Must specify a DataSource prior to Open",
			"Cannot change connection string while the connection is open",
			"Connection must be valid and open"
		};
	}
}
