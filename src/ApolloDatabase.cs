/*
 * Holds the settings and the registered SQL queries for one database, and moves them between a
 * closed and an open state under a single lock. Setting AccessMethod to Server while closed
 * obtains a connection handle from ApolloAPI. OpenDatabaseConnection then passes the host, port,
 * credentials, server name and group name to that handle, activates it, sets the deleted flag at
 * DLL level and creates each registered query. CloseDatabaseConnection frees the queries and
 * deactivates the handle. Settings are read only when the database opens, so they should be
 * assigned before opening.
 */
using System;
using System.Text;

namespace Apollo
{


/**
 * This class represents a database
 */
	internal class ApolloDatabase
	{
		private string			database;
		private ApolloAccessMethod	accessMethod;
		private string			user = "";
		private string			password = "";
		private string			host;
		private int				port;
		private string			serverName;
		private string			groupName;
		private string			tableList;
		private ApolloTableType		tableType;
		private bool			opened;
		private	ApolloSQLQuery[]		queries;
		private ApolloConnection	connection;
		/// <summary>
		/// Zero means no server handle is held; only the AccessMethod setter changes this value.
		/// </summary>
		private int				connectionID;
		/// <summary>
		/// Defaults to true and is passed to vs_SetDeleted on each open, so a change made while
		/// open takes effect at the next open.
		/// </summary>
		private bool deleted = true;

		private object syncRoot = new Object(); 

		public ApolloDatabase(ApolloConnection connection)
		{
			this.database = "";
			this.connection = connection;
			accessMethod = ApolloAccessMethod.Local;
			user = "";
			password = "";
			host = "127.0.0.1";
			port = 8121;
			serverName = "";
			groupName = "";
			this.opened = false;
			queries = new ApolloSQLQuery[0];
			connectionID = 0;
			this.TableType = ApolloTableType.Fox;
		}

		~ApolloDatabase()
		{
			// The connection is closed first because the AccessMethod setter ignores changes while
			// opened; switching to Local then releases any server handle.
			CloseDatabaseConnection();
			AccessMethod = ApolloAccessMethod.Local;
		}

		public void OpenDatabaseConnection()
		{
			lock (syncRoot)
			{
				// Repeated opens are no-ops, so queries are not created twice.
				if (opened)
				{
					return;
				}

				if (accessMethod == ApolloAccessMethod.Server)
				{
					StringBuilder hostSB = new StringBuilder(host);
					StringBuilder userSB = new StringBuilder(user);
					StringBuilder passwordSB = new StringBuilder(password);
					StringBuilder serverNameSB = new StringBuilder(serverName);
					StringBuilder groupNameSB = new StringBuilder(groupName);
						
					ApolloAPI.vs_con_SetHost(connectionID, hostSB);
					ApolloAPI.vs_con_SetPort(connectionID, port);
					ApolloAPI.vs_con_SetUser(connectionID, userSB);
					ApolloAPI.vs_con_SetPassword(connectionID, passwordSB);
					ApolloAPI.vs_con_SetServerName(connectionID, serverNameSB);
					ApolloAPI.vs_con_SetGroupName(connectionID, groupNameSB);
					ApolloAPI.vs_con_SetActive(connectionID, true);
				}

				// We must set deleted settings on dll level!
				ApolloAPI.vs_SetDeleted(Deleted);

				// Queries are created only after the server handle is active and the deleted flag
				// is set.
				for (int i = 0; i < queries.Length; i++)
				{
					queries[i].CreateQuery();
				}

				this.opened = true;
			}
		}

		public void CloseDatabaseConnection()
		{
			lock (syncRoot)
			{
				if (!opened)
				{
					return;
				}

				// Queries are freed before the server handle is deactivated, which reverses the
				// order used when opening.
				for (int i = 0; i < queries.Length; i++)
				{
					queries[i].FreeQuery();
				}

				if (accessMethod == ApolloAccessMethod.Server)
				{
					ApolloAPI.vs_con_SetActive(connectionID, false);
				}

				this.opened = false;
			}
		}

		internal ApolloSQLQuery NewSQLQuery(string connectionString)
		{
			// The query is built outside the lock. The array grows by one and keeps registration
			// order: two queries become three, with the new one at index 2. This method does not
			// create the query even if the database is already open.
			ApolloSQLQuery query = new ApolloSQLQuery(this);
			lock (syncRoot)
			{
				ApolloSQLQuery[] newQueries = new ApolloSQLQuery[queries.Length+1];

				for (int i = 0; i < queries.Length; i++)
				{
					newQueries[i] = queries[i];
				}

				queries = newQueries;
				queries[queries.GetUpperBound(0)] = query;
			}

			return query;
		}

		internal bool DropQuery(ApolloSQLQuery query)
		{
			lock (syncRoot)
			{
				int queryPos = -1;
				for (int i = 0; i < queries.Length; i++)
				{
					// The match uses reference equality. An unregistered query returns false and
					// nothing is freed.
					if (queries[i] == query)
					{
						queryPos = i;
						break;
					}
				}

				if (queryPos < 0)
				{
					return false;
				}

				queries[queryPos].FreeQuery();

				// Entries after the removed slot shift down by one: dropping B at position 1 from
				// [A,B,C] copies index 0 to 0 and index 2 to 1, giving [A,C].
				ApolloSQLQuery[] newQueries = new ApolloSQLQuery[queries.Length-1];
				for (int i = 0; i < newQueries.Length; i++)
				{
					if (i < queryPos)
					{
						newQueries[i] = queries[i];
					} 	
					else 
					{
						newQueries[i] = queries[i+1];
					}
				}

				queries = newQueries;
			}
			
			return true;
		}

		public int ConnectionID 
		{
			get 
			{
				return connectionID;
			}
		}

		#region Properties
		public string Database
 		{
			get
			{
				return database;
			}
			set
			{
				this.database = value;
			}
		}

		public string Password
		{
			get
			{
				return password;
			}
			set
			{
				this.password = value;
			}
		}

		public ApolloAccessMethod AccessMethod
		{
			get
			{
				return accessMethod;
			}
			set
			{
				// The setter is ignored while open or when the value is unchanged. Switching to
				// Server initialises a new handle. Switching away uninitialises the current handle
				// and resets it to 0.
				if(!opened && accessMethod != value)
				{
					this.accessMethod = value;
					if (accessMethod == ApolloAccessMethod.Server)
					{
						connectionID = ApolloAPI.vs_con_InitConn();
					} 
					else 
					{
						ApolloAPI.vs_con_UnInitConn(connectionID);
						connectionID = 0;
					}
				}
			}
		}

		public string User
		{
			get
			{
				return user;
			}
			set
			{
				this.user = value;
			}
		}


		public string Host
		{
			get
			{
				return host;
			}
			set
			{
				this.host = value;
			}
		}

		public int Port
		{
			get
			{
				return port;
			}
			set
			{
				this.port = value;
			}
		}

		public string ServerName
		{
			get
			{
				return serverName;
			}
			set
			{
				this.serverName = value;
			}
		}

		public string GroupName
		{
			get
			{
				return groupName;
			}
			set
			{
				this.groupName = value;
			}
		}

		public string TableList
		{
			get
			{
				return tableList;
			}
			set
			{
				this.tableList = value;
			}
		}



		public ApolloConnection Connection
		{
			get
			{
				return connection;
			}
		}


		public ApolloTableType TableType
		{
			get
			{
				return tableType;
			}
			set
			{
				tableType = value;
			}
		}
		

		public bool Deleted 
		{
			get
			{
				return deleted;
			}
			set
			{
				deleted = value;
			}
		}





		#endregion
	}
}
