/*
 * Wraps one table of a record engine in an object that remembers its work area, connection
 * settings and access method, and sends each operation to either the local sx_ functions or the
 * server vs_ functions of ApolloAPI. Open, CreateNew or CreateNewEx stores the work area number
 * the engine returns. Until then workArea is 0, and most methods fail in GetFocus with a
 * TableNotOpened exception. The engine acts on whichever area was selected last, so table
 * operations take one lock shared by every instance, select this table's area through GetFocus and
 * Select, and only then make the call. Local calls return numeric flags that become bool by
 * testing for nonzero, while server calls already return bool. A few calls skip GetFocus because
 * they act on settings or on an area passed as an argument, so they work before Open.
 */
using System;
using System.Text;
using System.Runtime.InteropServices; 
namespace Apollo
{
	/// <summary>
	/// Setting properties only stores values; nothing reaches the engine until Open. TableName,
	/// DatabaseName, OpenMode, TableType and the connection fields must therefore be set first, and
	/// changing them while a table is open does nothing until it is closed and reopened.
	/// </summary>
	public class ApolloTable
	{
		/// <summary>
		/// Read on every call to choose between the sx_ and vs_ functions. Changing it while a
		/// table is open sends later calls, Close included, to the other API with the same area
		/// number.
		/// </summary>
		public ApolloAccessMethod AccessMethod
		{
			get { return accessMethod; }
			set { accessMethod = value; }
		}
		private ApolloAccessMethod accessMethod;
		
		/// <summary>
		/// For a server table this is sent to vs_UseDotNet as its own argument instead of being
		/// joined to the table name.
		/// </summary>
		public string DatabaseName
		{
			get { return databaseName; }
			set { databaseName = value; }
		}
		private string databaseName;
		
		/// <summary>
		/// Read only by the server path of Open, together with Port, User and Password; the local
		/// path ignores it.
		/// </summary>
		public string Host
		{
			get { return host; }
			set { host = value; }
		}
		private string host;
		
		public ApolloOpenMode OpenMode
		{
			get { return openMode; }
			set { openMode = value; }
		}
		private ApolloOpenMode openMode;
		
		/// <summary>
		/// The connection password handed to vs_UseDotNet, separate from the key that SetPassword
		/// passes to the engine for the selected area.
		/// </summary>
		public string Password
		{
			get { return password; }
			set { password = value; }
		}
		private string password;
		
		public int Port
		{
			get { return port; }
			set { port = value; }
		}
		private int port;
		
		/// <summary>
		/// Selects this table's area before reading, so the number is always for this table's
		/// current position and never for another instance's area.
		/// </summary>
		public int RecNo
		{
			get
			{
				lock(SyncRoot)
				{
					GetFocus();
					
					if(accessMethod == ApolloAccessMethod.Local)
						return ApolloAPI.sx_RecNo();
					else
						return ApolloAPI.vs_RecNo();
				}
			}
		}

		/// <summary>
		/// Reads the record size of this table's area, and throws TableNotOpened through GetFocus
		/// while the table is closed.
		/// </summary>
		public int RecSize
		{
			get
			{
				lock(SyncRoot)
				{
					GetFocus();
				
					if(accessMethod == ApolloAccessMethod.Local)
						return ApolloAPI.sx_RecSize();
					else
						return ApolloAPI.vs_RecSize();
				}
			}
		}
		
		/// <summary>
		/// Static, so one lock serializes every ApolloTable instance in the process. Selecting an
		/// area and calling the engine have to happen as one step, because another thread selecting
		/// its own area in between would make the call act on the wrong table.
		/// </summary>
		private static object syncRoot = new Object();

		private static object SyncRoot
		{
			get {return syncRoot;}
		}

		/// <summary>
		/// Passed as the alias to sx_Use on the local path only; the server path of Open does not
		/// send it.
		/// </summary>
		public string TableAlias
		{
			get { return tableAlias; }
			set { tableAlias = value; }
		}
		private string tableAlias;
		
		public string TableName
		{
			get { return tableName; }
			// Setting TableName also overwrites TableAlias with the same value, so a custom alias
			// must be assigned after the name, not before it.
			set 
			{
				tableName = value; 
				tableAlias = value;
			}
		}
		private string tableName;
		
		public ApolloTableType TableType
		{
			get { return tableType; }
			set { tableType = value; }
		}
		private ApolloTableType tableType;
		
		/// <summary>
		/// Read-only. It changes only through Open, CreateNew, CreateNewEx and Close, and 0 means
		/// no area is held.
		/// </summary>
		public short TableWorkArea
		{
			get { return workArea; }
		}
		
		public string User
		{
			get { return user; }
			set { user = value; }
		}
		private string user;
		/// <summary>
		/// GetFocus treats any value of 0 or less as not opened, while Open treats any nonzero
		/// value as already open and returns it.
		/// </summary>
		private short workArea;
		
		/// <summary>
		/// Defaults to a local, read-write Fox table with no area. Host and Port hold server
		/// defaults that matter only if AccessMethod is changed from Local before Open.
		/// </summary>
		public ApolloTable()
		{
			tableType		= ApolloTableType.Fox;
			accessMethod	= ApolloAccessMethod.Local;
			openMode		= ApolloOpenMode.ReadWrite;
			workArea		= 0;
			host			= "127.0.0.1";
			port			= 8121;
			user			= "";
			password		= "";
			databaseName	= "";
		}
		
		/// <summary>
		/// Acts on the area that GetFocus selects, so the table must be open even though the call
		/// takes no argument.
		/// </summary>
		public void AddDudenCollation()
		{
			lock(SyncRoot)
			{
				GetFocus();
			
				if(accessMethod == ApolloAccessMethod.Local)
					ApolloAPI.sx_AddDudenCollation();
				else
					ApolloAPI.vs_AddDudenCollation();
			}
		}
		
		/// <summary>
		/// Same pattern as AddDudenCollation: this table's area is selected first, then the
		/// matching engine call is made.
		/// </summary>
		public void AddEtecCollation()
		{
			lock(SyncRoot)
			{
				GetFocus();
			
				if(accessMethod == ApolloAccessMethod.Local)
					ApolloAPI.sx_AddEtecCollation();
				else
					ApolloAPI.vs_AddEtecCollation();
			}
		}
		
		/// <summary>
		/// The parameter hides the workArea field, so this looks up whatever area number is passed
		/// in, not this table's own. There is no GetFocus call, so it works while this table is
		/// closed.
		/// </summary>
		public string Alias(short workArea)
		{
			lock(SyncRoot)
			{
				if(accessMethod == ApolloAccessMethod.Local)
					return ApolloAPI.sx_Alias(workArea);
				else
					return ApolloAPI.vs_Alias(workArea);
			}
		}
		
		/// <summary>
		/// No status comes back from this call; AppendEx makes the same kind of append and reports
		/// the engine's status code as text.
		/// </summary>
		public void Append()
		{
			lock(SyncRoot)
			{
				GetFocus();
			
				if(accessMethod == ApolloAccessMethod.Local)
					ApolloAPI.sx_Append();
				else
					ApolloAPI.vs_Append();
			}
		}
		
		/// <summary>
		/// The blank-record counterpart of Append; like Append, it returns nothing, and
		/// AppendBlankEx is the variant that reports a status.
		/// </summary>
		public void AppendBlank()
		{
			lock(SyncRoot)
			{
				GetFocus();
			
				if(accessMethod == ApolloAccessMethod.Local)
					ApolloAPI.sx_AppendBlank();
				else
					ApolloAPI.vs_AppendBlank();
			}
		}
		
		/// <summary>
		/// Turns the engine status into a message: -1 gives an empty string, codes 1 to 6 give the
		/// texts below, and anything else gives the generic text. For example, a status of 5
		/// returns the read-only message.
		/// </summary>
		public string AppendBlankEx()
		{
			short res;
			lock (SyncRoot)
			{
				try
				{
					GetFocus();
				
					if(accessMethod == ApolloAccessMethod.Local)
						res = ApolloAPI.sx_AppendBlankEx();
					else
						res = ApolloAPI.vs_AppendBlankEx();

					switch(res)
					{
						case -1 : return "";
						case 1  : return "Table lock failure (record not written).";
						case 2  : return "File seek error (record not written).";
						case 3  : return "File write error (record not written).";
						case 4  : return "Key insertion failure (record written/index corrupted).";
						case 5  : return "Table is read only (record not written).";
						case 6  : return "Current work area invalid (record not written).";
						default : return "Undefined Error";
					}
				}
				catch
				{
					// Every exception is caught, including the TableNotOpened one that GetFocus
					// throws for a closed table, and reported as the generic text. Callers
					// therefore cannot tell a closed table from an unknown status code.
					return "Undefined Error";
				}
			}
		}
		
		/// <summary>
		/// Uses the same status-to-message mapping as AppendBlankEx, applied to the result of
		/// sx_AppendEx or vs_AppendEx.
		/// </summary>
		public string AppendEx()
		{
			short res;
			lock (SyncRoot)
			{
				try
				{
					GetFocus();
				
					if(accessMethod == ApolloAccessMethod.Local)
						res = ApolloAPI.sx_AppendEx();
					else
						res = ApolloAPI.vs_AppendEx();

					switch(res)
					{
						case -1 : return "";
						case 1  : return "Table lock failure (record not written).";
						case 2  : return "File seek error (record not written).";
						case 3  : return "File write error (record not written).";
						case 4  : return "Key insertion failure (record written/index corrupted).";
						case 5  : return "Table is read only (record not written).";
						case 6  : return "Current work area invalid (record not written).";
						default : return "Undefined Error";
					}
				}
				catch
				{
					// As in AppendBlankEx, a closed table or any other exception ends here with
					// the generic text instead of being thrown.
					return "Undefined Error";
				}
			}
		}
		
		/// <summary>
		/// The file type enum is narrowed to short on both paths. The local result counts as
		/// success when it is nonzero.
		/// </summary>
		public bool AppendFrom(string fileName, ApolloFileType sourceType, string scopeExpr)
		{
			lock(SyncRoot)
			{
				GetFocus();
			
				if(accessMethod == ApolloAccessMethod.Local)
					return (ApolloAPI.sx_AppendFrom(fileName, (short)sourceType, scopeExpr) != 0);
				else
					return ApolloAPI.vs_AppendFrom(fileName, (short)sourceType, scopeExpr);
			}
		}
		
		/// <summary>
		/// Returns the engine's string for this table's area unchanged on both paths.
		/// </summary>
		public string BaseDate()
		{
			lock(SyncRoot)
			{
				GetFocus();
			
				if(accessMethod == ApolloAccessMethod.Local)
					return ApolloAPI.sx_BaseDate();
				else
					return ApolloAPI.vs_BaseDate();
			}
		}
		
		public string BaseName()
		{
			lock(SyncRoot)
			{
				GetFocus();
			
				if(accessMethod == ApolloAccessMethod.Local)
					return ApolloAPI.sx_BaseName();
				else
					return ApolloAPI.vs_BaseName();
			}
		}
		
		/// <summary>
		/// Writes the named field's data to the given file; the local flag is turned into bool by
		/// testing for nonzero.
		/// </summary>
		public bool BlobToFile(string fieldName, string filename)
		{
			lock(SyncRoot)
			{
				GetFocus();
			
				if(accessMethod == ApolloAccessMethod.Local)
					return (ApolloAPI.sx_BlobToFile(fieldName, filename) != 0);
				else
					return ApolloAPI.vs_BlobToFile(fieldName, filename);
			}
		}
		
		/// <summary>
		/// Flag for this table's area; the local engine's number is true when nonzero, and the
		/// server's bool is returned directly.
		/// </summary>
		public bool BOF()
		{
			lock(SyncRoot)
			{
				GetFocus();
				
				if(accessMethod == ApolloAccessMethod.Local)
					return (ApolloAPI.sx_Bof() != 0);
				else
					return ApolloAPI.vs_Bof();
			}
		}
		
		/// <summary>
		/// workArea is tested outside the lock and set to 0 even when no engine call was made. A
		/// second Close, or a Close on a table never opened, therefore does nothing. After Close,
		/// every GetFocus-based method throws until Open runs again.
		/// </summary>
		public void Close()
		{
			if(workArea > 0)
			{
				lock(SyncRoot)
				{
					GetFocus();
			
					if(accessMethod == ApolloAccessMethod.Local)
						ApolloAPI.sx_Close();
					else
						ApolloAPI.vs_Close();
				}	
			}
			// Clearing the number lets a later Open reach the engine again instead of returning
			// the old area.
			workArea = 0;
		}
		
		/// <summary>
		/// Closes indexes for this table's area only, because GetFocus selects it first.
		/// </summary>
		public void CloseIndexes()
		{
			lock(SyncRoot)
			{
				GetFocus();
			
				if(accessMethod == ApolloAccessMethod.Local)
					ApolloAPI.sx_CloseIndexes();
				else
					ApolloAPI.vs_CloseIndexes();
			}
		}
		
		public void Commit()
		{
			lock(SyncRoot)
			{
				GetFocus();
			
				if(accessMethod == ApolloAccessMethod.Local)
					ApolloAPI.sx_Commit();
				else
					ApolloAPI.vs_Commit();
			}
		}
		
		/// <summary>
		/// Passes the new level as an int and casts the engine's reply back to ApolloCommitLevel; a
		/// number with no matching member still casts without error.
		/// </summary>
		public ApolloCommitLevel CommitLevel(ApolloCommitLevel newLevel)
		{
			lock(SyncRoot)
			{
				GetFocus();
			
				if(accessMethod == ApolloAccessMethod.Local)
					return (ApolloCommitLevel) ApolloAPI.sx_CommitLevel((int)newLevel);
				else
					return (ApolloCommitLevel) ApolloAPI.vs_CommitLevel((int)newLevel);
			}
		}
		
		/// <summary>
		/// The local result is nonzero on success; the server returns bool directly.
		/// </summary>
		public bool CopyFile(string toFileName)
		{
			lock(SyncRoot)
			{
				GetFocus();
			
				if(accessMethod == ApolloAccessMethod.Local)
					return (ApolloAPI.sx_CopyFile(toFileName) != 0);
				else
					return ApolloAPI.vs_CopyFile(toFileName);
			}
		}
		
		/// <summary>
		/// The file type enum is narrowed to short, as in AppendFrom.
		/// </summary>
		public bool CopyFileText(string textFileName, ApolloFileType fileType)
		{
			lock(SyncRoot)
			{
				GetFocus();
			
				if(accessMethod == ApolloAccessMethod.Local)
					return (ApolloAPI.sx_CopyFileText(textFileName, (short)fileType) != 0);
				else
					return ApolloAPI.vs_CopyFileText(textFileName, (short)fileType);
			}
		}
		
		public bool CopyStructure(string filename, string alias)
		{		
			lock(SyncRoot)
			{
				GetFocus();
			
				if(accessMethod == ApolloAccessMethod.Local)
					return (ApolloAPI.sx_CopyStructure(filename, alias) != 0);
				else
					return ApolloAPI.vs_CopyStructure(filename, alias);
			}
		}
		
		public bool CopyStructureExtended(string filename)
		{
			lock(SyncRoot)
			{
				GetFocus();
			
				if(accessMethod == ApolloAccessMethod.Local)
					return (ApolloAPI.sx_CopyStructureExtended(filename) != 0);
				else
					return ApolloAPI.vs_CopyStructureExtended(filename);
			}
		}
		
		/// <summary>
		/// The engine's count is returned as an int without further processing.
		/// </summary>
		public int Count()
		{
			lock(SyncRoot)
			{
				GetFocus();
			
				if(accessMethod == ApolloAccessMethod.Local)
					return ApolloAPI.sx_Count();
				else
					return ApolloAPI.vs_Count();
			}
		}
		
		public bool CreateExec()
		{
			lock(SyncRoot)
			{
				GetFocus();
			
				if(accessMethod == ApolloAccessMethod.Local)
					return (ApolloAPI.sx_CreateExec() != 0);
				else
					return ApolloAPI.vs_CreateExec();
			}
		}
		
		/// <summary>
		/// Blob is rewritten to Memo before the call, so a field requested as Blob gets Memo's type
		/// code. The enum value is cast to char and sent as a one-character string, so each
		/// ApolloDBType member's numeric value is used as that character. FieldType reverses this
		/// by reading the first character of the engine's reply.
		/// </summary>
		public void CreateField(string name, ApolloDBType type, short length, short decimals)
		{
			if(type == ApolloDBType.Blob)
				type = ApolloDBType.Memo;

			lock(SyncRoot)
			{
				GetFocus();
			
				if(accessMethod == ApolloAccessMethod.Local)
					ApolloAPI.sx_CreateField(name, ((char)type).ToString(), length, decimals);
				else
					ApolloAPI.vs_CreateField(name, ((char)type).ToString(), length, decimals);
			}
		}
		
		/// <summary>
		/// Unlike CreateNew, this calls GetFocus, so a table must already be open in this instance,
		/// and the result does not change workArea.
		/// </summary>
		public bool CreateFrom(string filename, string alias, string struFile, ApolloTableType rdeType)
		{
			lock(SyncRoot)
			{
				GetFocus();
			
				if(accessMethod == ApolloAccessMethod.Local)
					return (ApolloAPI.sx_CreateFrom(filename, alias, struFile, (short)rdeType) != 0);
				else
					return ApolloAPI.vs_CreateFrom(filename, alias, struFile, (short)rdeType);
			}
		}
		
		/// <summary>
		/// Skips GetFocus because no area exists yet. The returned number is stored in workArea and
		/// also returned, so a result of 0 or less leaves the table closed for every later
		/// GetFocus-based call.
		/// </summary>
		public short CreateNew(string filename, string alias, ApolloTableType rdeType, short numFields)
		{
			lock(SyncRoot)
			{
				if(accessMethod == ApolloAccessMethod.Local)
					return workArea = ApolloAPI.sx_CreateNew(filename, alias, (short)rdeType, numFields);
				else
					return workArea = ApolloAPI.vs_CreateNew(filename, alias, (short)rdeType, numFields);
			}
		}
		
		/// <summary>
		/// Like CreateNew, the returned area is stored as this table's work area without calling
		/// GetFocus.
		/// </summary>
		public short CreateNewEx(string filename, string alias, ApolloTableType rdeType, short numFields, ApolloCommitLevel commitLevel)
		{
			lock(SyncRoot)
			{
				if(accessMethod == ApolloAccessMethod.Local)
					return workArea = ApolloAPI.sx_CreateNewEx(filename, alias, (short)rdeType, numFields, (int)commitLevel);
				else
					return workArea = ApolloAPI.vs_CreateNewEx(filename, alias, (short)rdeType, numFields, (int)commitLevel);
			}
		}
		
		/// <summary>
		/// Acts on the selected area; the local flag is turned into bool by testing for nonzero.
		/// </summary>
		public bool DbfDecrypt()
		{
			lock(SyncRoot)
			{
				GetFocus();
			
				if(accessMethod == ApolloAccessMethod.Local)
					return (ApolloAPI.sx_DbfDecrypt() != 0);
				else
					return ApolloAPI.vs_DbfDecrypt();
			}
		}
		
		public bool DbfEncrypt()
		{
			lock(SyncRoot)
			{
				GetFocus();
			
				if(accessMethod == ApolloAccessMethod.Local)
					return (ApolloAPI.sx_DbfEncrypt() != 0);
				else
					return ApolloAPI.vs_DbfEncrypt();
			}
		}
		
		/// <summary>
		/// Reads the filter text for this table's area; SetFilter is the matching setter.
		/// </summary>
		public string DBFilter()
		{
			lock(SyncRoot)
			{
				GetFocus();
			
				if(accessMethod == ApolloAccessMethod.Local)
					return ApolloAPI.sx_DBFilter();
				else
					return ApolloAPI.vs_DBFilter();
			}
		}
		
		/// <summary>
		/// The caller's array sets how many lock entries can be received. A temporary int array of
		/// the same length is filled by the engine, and each value is widened into vpVar; for
		/// example, 42 becomes 42L. A null vpVar throws after GetFocus and before the engine call.
		/// </summary>
		public void DBRlockList(long[] vpVar)
		{
			lock(SyncRoot)
			{
				GetFocus();
			
				// The engine writes 32-bit record numbers.
				int[] locks = new int[vpVar.Length];
				if(accessMethod == ApolloAccessMethod.Local)
					ApolloAPI.sx_DBRlockList(locks);
				else
					ApolloAPI.vs_DBRlockList(locks);
				// Every slot is copied. Slots the engine did not write keep the 0 that a new int
				// array starts with.
				Array.Copy(locks, vpVar, locks.Length);
			}
		}
		
		/// <summary>
		/// The local result is returned as it is, while the server result passes through
		/// ApolloAPI.TakeServerText with the same buffLen before it is returned.
		/// </summary>
		public string Decrypt(string buffer, string password, int buffLen)
		{
			lock(SyncRoot)
			{
				GetFocus();
			
				if(accessMethod == ApolloAccessMethod.Local)
					return ApolloAPI.sx_Decrypt(buffer, password, buffLen);
				else
					return ApolloAPI.TakeServerText(ApolloAPI.vs_Decrypt(buffer, password, buffLen), buffLen);
			}
		}
		public void Delete()
		{
			lock(SyncRoot)
			{
				GetFocus();
			
				if(accessMethod == ApolloAccessMethod.Local)
					ApolloAPI.sx_Delete();
				else
					ApolloAPI.vs_Delete();
			}
		}

		/// <summary>
		/// Reads the deleted flag of this table's current record; SetDeleted is a separate setting
		/// that skips GetFocus.
		/// </summary>
		public bool Deleted()
		{
			lock(SyncRoot)
			{
				GetFocus();
			
				if(accessMethod == ApolloAccessMethod.Local)
					return (ApolloAPI.sx_Deleted() != 0);
				else
					return ApolloAPI.vs_Deleted();
			}
		}
	
		/// <summary>
		/// Returns the engine's transformed key string unchanged on both paths.
		/// </summary>
		public string Descend(string keyString)
		{
			lock(SyncRoot)
			{
				GetFocus();
			
				if(accessMethod == ApolloAccessMethod.Local)
					return ApolloAPI.sx_Descend(keyString);
				else
					return ApolloAPI.vs_Descend(keyString);
			}
		}
		
		public bool Empty(string fieldName)
		{
			lock(SyncRoot)
			{
				GetFocus();
			
				if(accessMethod == ApolloAccessMethod.Local)
					return (ApolloAPI.sx_Empty(fieldName) != 0);
				else
					return ApolloAPI.vs_Empty(fieldName);
			}
		}
		
		/// <summary>
		/// Same split as Decrypt: only the server result goes through TakeServerText.
		/// </summary>
		public string Encrypt(string buffer, string password, int buffLen)
		{
			lock(SyncRoot)
			{
				GetFocus();
			
				if(accessMethod == ApolloAccessMethod.Local)
					return ApolloAPI.sx_Encrypt(buffer, password, buffLen);
				else
					return ApolloAPI.TakeServerText(ApolloAPI.vs_Encrypt(buffer, password, buffLen), buffLen);
			}
		}
		

		/// <summary>
		/// Local numeric flag is true when nonzero; the server path returns its bool directly.
		/// </summary>
		public bool EOF()
		{
			lock(SyncRoot)
			{
				GetFocus();
				
				if(accessMethod == ApolloAccessMethod.Local)
					return (ApolloAPI.sx_Eof() != 0);
				else
					return ApolloAPI.vs_Eof();
			}
		}
		
		/// <summary>
		/// No GetFocus call, so the level can be set before any table is open. The enum is narrowed
		/// to short, and the engine's reply is cast back to ApolloErrorLevel without a range check.
		/// </summary>
		public ApolloErrorLevel ErrorLevel(ApolloErrorLevel errorLevel)
		{
			lock(SyncRoot)
			{
				if(accessMethod == ApolloAccessMethod.Local)
					return (ApolloErrorLevel) ApolloAPI.sx_ErrorLevel((short)errorLevel);
				else
					return (ApolloErrorLevel) ApolloAPI.vs_ErrorLevel((short)errorLevel);
			}
		}
		
		/// <summary>
		/// Evaluates against this table's area; the local number becomes bool by testing for
		/// nonzero.
		/// </summary>
		public bool EvalLogical(string expression)
		{
			lock(SyncRoot)
			{
				GetFocus();
			
				if(accessMethod == ApolloAccessMethod.Local)
					return (ApolloAPI.sx_EvalLogical(expression) != 0);
				else
					return ApolloAPI.vs_EvalLogical(expression);
			}
		}
		
		public double EvalNumeric(string expression)
		{
			lock(SyncRoot)
			{
				GetFocus();
			
				if(accessMethod == ApolloAccessMethod.Local)
					return ApolloAPI.sx_EvalNumeric(expression);
				else
					return ApolloAPI.vs_EvalNumeric(expression);
			}
		}
		
		public string EvalString(string expression)
		{
			lock(SyncRoot)
			{
				GetFocus();
			
				if(accessMethod == ApolloAccessMethod.Local)
					return ApolloAPI.sx_EvalString(expression);
				else
					return ApolloAPI.vs_EvalString(expression);
			}
		}
		
		/// <summary>
		/// The engine's result number is cast to ApolloEvalResult without a range check.
		/// </summary>
		public ApolloEvalResult EvalTest(string expression)
		{
			lock(SyncRoot)
			{
				GetFocus();
			
				if(accessMethod == ApolloAccessMethod.Local)
					return (ApolloEvalResult) ApolloAPI.sx_EvalTest(expression);
				else
					return (ApolloEvalResult) ApolloAPI.vs_EvalTest(expression);
			}
		}
		
		/// <summary>
		/// Counts fields of this table's area, which GetFocus selects first.
		/// </summary>
		public short FieldCount()
		{
			lock(SyncRoot)
			{
				GetFocus();
				
				if(accessMethod == ApolloAccessMethod.Local)
					return ApolloAPI.sx_FieldCount();
				else
					return ApolloAPI.vs_FieldCount();
			}
		}
		
		public short FieldDecimals(string fieldName)
		{
			lock(SyncRoot)
			{
				GetFocus();
				
				if(accessMethod == ApolloAccessMethod.Local)
					return ApolloAPI.sx_FieldDecimals(fieldName);
				else
					return ApolloAPI.vs_FieldDecimals(fieldName);
			}
		}
		
		/// <summary>
		/// Takes a field number and returns its name; FieldNum does the reverse lookup.
		/// </summary>
		public string FieldName(short fieldNum)
		{
			lock(SyncRoot)
			{
				GetFocus();
			
				if(accessMethod == ApolloAccessMethod.Local)
					return ApolloAPI.sx_FieldName(fieldNum);
				else
					return ApolloAPI.vs_FieldName(fieldNum);
			}
		}
		
		public short FieldNum(string fieldName)
		{
			lock(SyncRoot)
			{
				GetFocus();
			
				if(accessMethod == ApolloAccessMethod.Local)
					return ApolloAPI.sx_FieldNum(fieldName);
				else
					return ApolloAPI.vs_FieldNum(fieldName);
			}
		}
		
		public short FieldOffset(string fieldName)
		{
			lock(SyncRoot)
			{
				GetFocus();
			
				if(accessMethod == ApolloAccessMethod.Local)
					return ApolloAPI.sx_FieldOffset(fieldName);
				else
					return ApolloAPI.vs_FieldOffset(fieldName);
			}
		}
		
		/// <summary>
		/// Only the first character of the engine's type string is used, cast to the enum. An empty
		/// reply would throw IndexOutOfRangeException at index 0.
		/// </summary>
		public ApolloDBType FieldType(string fieldName)
		{
			lock(SyncRoot)
			{
				GetFocus();
			
				if(accessMethod == ApolloAccessMethod.Local)
					return (ApolloDBType) (char) ApolloAPI.sx_FieldType(fieldName)[0];
				else
					return (ApolloDBType) (char) ApolloAPI.vs_FieldType(fieldName)[0];
			}
		}
		
		/// <summary>
		/// GetString also calls this on its server path to size its read buffer.
		/// </summary>
		public short FieldWidth(string fieldName)
		{
			lock(SyncRoot)
			{
				GetFocus();
			
				if(accessMethod == ApolloAccessMethod.Local)
					return ApolloAPI.sx_FieldWidth(fieldName);
				else
					return ApolloAPI.vs_FieldWidth(fieldName);
			}
		}
		
		/// <summary>
		/// Splits an existing file path at its last backslash into databaseName, the folder
		/// including the backslash, and tableName, the trimmed and upper-cased file name. For
		/// example, C:\data\cust.dbf gives C:\data\ and CUST.DBF. Unlike the TableName setter, it
		/// leaves tableAlias unchanged.
		/// </summary>
		private bool FileExists(string fileName)
		{	
			if(System.IO.File.Exists(fileName)) 
			{
				try
				{				
					// LastIndexOf returns -1 when there is no backslash, so pPath+1 is 0,
					// databaseName becomes empty and the whole name becomes tableName. Forward
					// slashes are not treated as separators.
					int pPath = fileName.LastIndexOf("\\");
				
					databaseName = fileName.Substring(0,pPath+1);
				
					int length = fileName.Length - (pPath + 1);

					fileName = fileName.Substring(pPath+1, length);
				
					tableName = fileName.Trim().ToUpper();
					
					return true;
				}
				catch
				{
					// On any failure both names are reset to empty strings.
					tableName = "";
					databaseName = "";
					return false;
				}
			}
			else
			{
				// When the file does not exist, databaseName and tableName are left as they were.
				return false;				
			}
		}
		
		public int FilterAlias(string aliasName, string fieldName)
		{
			lock(SyncRoot)
			{
				GetFocus();
			
				if(accessMethod == ApolloAccessMethod.Local)
					return ApolloAPI.sx_FilterAlias(aliasName, fieldName);
				else
					return ApolloAPI.vs_FilterAlias(aliasName, fieldName);
			}
		}
		
		/// <summary>
		/// The window handle travels as an int, and hasIndexList is passed through unchanged as a
		/// short.
		/// </summary>
		public string FilterDlg(int hwnd, string expr, string caption, short hasIndexList)
		{
			lock(SyncRoot)
			{
				GetFocus();
			
				if(accessMethod == ApolloAccessMethod.Local)
					return ApolloAPI.sx_FilterDlg(hwnd, expr, caption, hasIndexList);
				else
					return ApolloAPI.vs_FilterDlg(hwnd, expr, caption, hasIndexList);
			}
		}
		
		/// <summary>
		/// Applies to this table's area; the local number becomes bool by testing for nonzero.
		/// </summary>
		public bool Flock()
		{
			lock(SyncRoot)
			{
				GetFocus();
			
				if(accessMethod == ApolloAccessMethod.Local)
					return (ApolloAPI.sx_Flock() != 0);
				else
					return ApolloAPI.vs_Flock();
			}
		}
		
		public bool Found()
		{
			lock(SyncRoot)
			{
				GetFocus();
			
				if(accessMethod == ApolloAccessMethod.Local)
					return (ApolloAPI.sx_Found() != 0);
				else
					return ApolloAPI.vs_Found();
			}
		}
		
		/// <summary>
		/// Window handle is passed as an int; the engine's int result is returned unchanged.
		/// </summary>
		public int GetBitMap(string fieldName, int hwnd)
		{
			lock(SyncRoot)
			{
				GetFocus();
			
				if(accessMethod == ApolloAccessMethod.Local)
					return ApolloAPI.sx_GetBitMap(fieldName, hwnd);
				else
					return ApolloAPI.vs_GetBitMap(fieldName, hwnd);
			}
		}
		
		/// <summary>
		/// The engine writes into the caller's array, and no length is passed with it, so sizing it
		/// is entirely up to the caller.
		/// </summary>
		public int GetBlob(string fieldName, byte[] vpVar)
		{
			lock(SyncRoot)
			{
				GetFocus();
			
				if(accessMethod == ApolloAccessMethod.Local)
					return ApolloAPI.sx_GetBlob(fieldName, vpVar);
				else
					return ApolloAPI.vs_GetBlob(fieldName, vpVar);
			}
		}
		
		public int GetBlobLength(string fieldName)
		{
			lock(SyncRoot)
			{
				GetFocus();
			
				if(accessMethod == ApolloAccessMethod.Local)
					return ApolloAPI.sx_GetBlobLength(fieldName);
				else
					return ApolloAPI.vs_GetBlobLength(fieldName);
			}
		}
		
		/// <summary>
		/// Uses the engine's logical getter; locally a nonzero value means true.
		/// </summary>
		public bool GetBoolean(string fieldName)
		{
			lock(SyncRoot)
			{
				GetFocus();
			
				if(accessMethod == ApolloAccessMethod.Local)
					return (ApolloAPI.sx_GetLogical(fieldName) != 0);
				else
					return ApolloAPI.vs_GetLogical(fieldName);
			}
		}
		
		public string GetByte(string fieldName)
		{
			lock(SyncRoot)
			{
				GetFocus();
			
				if(accessMethod == ApolloAccessMethod.Local)
					return ApolloAPI.sx_GetByte(fieldName);
				else
					return ApolloAPI.vs_GetByte(fieldName);
			}
		}
		
		/// <summary>
		/// The engine's date format number is cast to ApolloDateFormat without a range check.
		/// </summary>
		public ApolloDateFormat GetDateFormat()
		{
			lock(SyncRoot)
			{
				GetFocus();
			
				if(accessMethod == ApolloAccessMethod.Local)
					return (ApolloDateFormat) ApolloAPI.sx_GetDateFormat();
				else
					return (ApolloDateFormat) ApolloAPI.vs_GetDateFormat();
			}
		}
		
		public int GetDateJulian(string fieldName)
		{
			lock(SyncRoot)
			{
				GetFocus();
			
				if(accessMethod == ApolloAccessMethod.Local)
					return ApolloAPI.sx_GetDateJulian(fieldName);
				else
					return ApolloAPI.vs_GetDateJulian(fieldName);
			}
		}
		
		public string GetDateString(string fieldName)
		{
			lock(SyncRoot)
			{
				GetFocus();
			
				if(accessMethod == ApolloAccessMethod.Local)
					return ApolloAPI.sx_GetDateString(fieldName);
				else
					return ApolloAPI.vs_GetDateString(fieldName);
			}
		}
		
		public double GetDouble(string fieldName)
		{
			lock(SyncRoot)
			{
				GetFocus();
			
				if(accessMethod == ApolloAccessMethod.Local)
					return ApolloAPI.sx_GetDouble(fieldName);
				else
					return ApolloAPI.vs_GetDouble(fieldName);
			}
		}
		
		/// <summary>
		/// Must run inside the SyncRoot lock. It rejects a closed table, meaning area 0 or less,
		/// with ApolloException before any engine call. It then makes this table's area the
		/// selected one so the next engine call acts on it.
		/// </summary>
		private void GetFocus()
		{
			if(workArea <= 0)
			{
				throw new ApolloException(ApolloErrorCodes.TableNotOpened);
			}
			
			Select();
		}
		
		/// <summary>
		/// Returns long from the engine's long getters. GetShort, by contrast, uses the engine's
		/// integer getters and returns int.
		/// </summary>
		public long GetInteger(string fieldName)
		{
			lock(SyncRoot)
			{
				GetFocus();
			
				if(accessMethod == ApolloAccessMethod.Local)
					return ApolloAPI.sx_GetLong(fieldName);
				else
					return ApolloAPI.vs_GetLong(fieldName);
			}
		}
		
		public string GetMemo(string fieldName, short lineWidth)
		{
			lock(SyncRoot)
			{
				GetFocus();
			
				if(accessMethod == ApolloAccessMethod.Local)
					return ApolloAPI.sx_GetMemo(fieldName, lineWidth);
				else
					return ApolloAPI.vs_GetMemo(fieldName, lineWidth);
			}
		}
		
		/// <summary>
		/// Overload that passes a lineWidth of 0 to the main GetMemo.
		/// </summary>
		public string GetMemo(string fieldName)
		{
			return GetMemo(fieldName, (short)0);
		}
		
		public bool GetQueryBit(int recNum)
		{
			lock(SyncRoot)
			{
				GetFocus();
			
				if(accessMethod == ApolloAccessMethod.Local)
					return (ApolloAPI.sx_GetQueryBit(recNum) != 0);
				else
					return ApolloAPI.vs_GetQueryBit(recNum);
			}
		}
		
		/// <summary>
		/// The engine writes into the caller's array, and no length is passed with it, so sizing it
		/// is entirely up to the caller.
		/// </summary>
		public void GetRecord(byte[] record)
		{
			lock(SyncRoot)
			{
				GetFocus();
			
				if(accessMethod == ApolloAccessMethod.Local)
					ApolloAPI.sx_GetRecord(record);
				else
					ApolloAPI.vs_GetRecord(record);
			}
		}
		
		public string GetScope(short whichScope)
		{
			lock(SyncRoot)
			{
				GetFocus();
			
				if(accessMethod == ApolloAccessMethod.Local)
					return ApolloAPI.sx_GetScope(whichScope);
				else
					return ApolloAPI.vs_GetScope(whichScope);
			}
		}
		
		/// <summary>
		/// Maps to sx_GetInteger and vs_GetInteger, whose result is returned as an int.
		/// </summary>
		public int GetShort(string fieldName)
		{
			lock(SyncRoot)
			{
				GetFocus();
			
				if(accessMethod == ApolloAccessMethod.Local)
					return ApolloAPI.sx_GetInteger(fieldName);
				else
					return ApolloAPI.vs_GetInteger(fieldName);
			}
		}
		
		/// <summary>
		/// Locally the result of sx_GetTrimString is returned as it is. On the server path the
		/// value is read into a buffer sized to the field width, and trailing spaces are cut.
		/// </summary>
		public string GetString(string fieldName)
		{
			lock(SyncRoot)
			{
				GetFocus();
			
				if(accessMethod == ApolloAccessMethod.Local)
					return ApolloAPI.sx_GetTrimString(fieldName);
				else
				{
					// FieldWidth takes SyncRoot again and repeats GetFocus. This works because the
					// same thread already holds the lock, and a Monitor lets its owner enter
					// again.
					int length = FieldWidth(fieldName);
					StringBuilder sb = new StringBuilder(length);
					// The return value is treated as the count of characters written, and the
					// builder is cut to it. For example, width 10 holding ABC plus seven spaces
					// gives length 10, then TrimEnd yields ABC.
					length = ApolloAPI.vs_GetString(fieldName, sb, length);
					sb.Length = length;
					return sb.ToString().TrimEnd();
				}
			}
		}
		
		/// <summary>
		/// Also strips leading spaces, which GetString keeps. The nested GetString call enters the
		/// same lock again and selects the area a second time.
		/// </summary>
		public string GetTrimString(string fieldName)  
		{
			lock(SyncRoot)
			{
				GetFocus();
			
				return GetString(fieldName).Trim();
			}
		}
		
		/// <summary>
		/// No GetFocus call, so this works without an open table; the engine fills the caller's
		/// StringBuilder, given maxBufLen as its limit.
		/// </summary>
		public void GetUDFPath(StringBuilder udfPath, short maxBufLen)
		{
			lock(SyncRoot)
			{
				if(accessMethod == ApolloAccessMethod.Local)
					ApolloAPI.sx_GetUDFPath(udfPath, maxBufLen);
				else
					ApolloAPI.vs_GetUDFPath(udfPath, maxBufLen);
			}
		}
		
		/// <summary>
		/// Moves this table's area to the given record number; the record number is passed
		/// unchanged.
		/// </summary>
		public void Go(int recNum)
		{
			lock(SyncRoot)
			{
				GetFocus();
			
				if(accessMethod == ApolloAccessMethod.Local)
					ApolloAPI.sx_Go(recNum);
				else
					ApolloAPI.vs_Go(recNum);
			}
		}
		
		public void GoBottom()
		{
			lock(SyncRoot)
			{
				GetFocus();
			
				if(accessMethod == ApolloAccessMethod.Local)
					ApolloAPI.sx_GoBottom();
				else
					ApolloAPI.vs_GoBottom();
			}
		}
		
		public void GoTop()
		{
			lock(SyncRoot)
			{
				GetFocus();
			
				if(accessMethod == ApolloAccessMethod.Local)
					ApolloAPI.sx_GoTop();
				else
					ApolloAPI.vs_GoTop();
			}
		}
		
		/// <summary>
		/// The descend flag becomes 1 or 0 for the local engine but stays bool for the server. The
		/// option enum is narrowed to short on both paths.
		/// </summary>
		public short Index(string fileName, string expr, ApolloIndexOptions option, bool descend, string condition)
		{
			lock(SyncRoot)
			{
				GetFocus();
			
				if(accessMethod == ApolloAccessMethod.Local)
					return ApolloAPI.sx_Index(fileName, expr, (short)option, (descend ? 1 : 0), condition);
				else
					return ApolloAPI.vs_Index(fileName, expr, (short)option, descend, condition);
			}
		}
		
		public void IndexClose()
		{
			lock(SyncRoot)
			{
				GetFocus();
			
				if(accessMethod == ApolloAccessMethod.Local)
					ApolloAPI.sx_IndexClose();
				else
					ApolloAPI.vs_IndexClose();
			}
		}
		
		public string IndexCondition()
		{
			lock(SyncRoot)
			{
				GetFocus();
			
				if(accessMethod == ApolloAccessMethod.Local)
					return ApolloAPI.sx_IndexCondition();
				else
					return ApolloAPI.vs_IndexCondition();
			}
		}

		public bool IndexFlip()
		{
			lock(SyncRoot)
			{
				GetFocus();
			
				if(accessMethod == ApolloAccessMethod.Local)
					return (ApolloAPI.sx_IndexFlip() != 0);
				else
					return ApolloAPI.vs_IndexFlip();
			}
		}
		
		public string IndexKey()
		{
			lock(SyncRoot)
			{
				GetFocus();
			
				if(accessMethod == ApolloAccessMethod.Local)
					return ApolloAPI.sx_IndexKey();
				else
					return ApolloAPI.vs_IndexKey();
			}
		}

		public string IndexKeyField()
		{
			lock(SyncRoot)
			{
				GetFocus();
			
				if(accessMethod == ApolloAccessMethod.Local)
					return ApolloAPI.sx_IndexKeyField();
				else
					return ApolloAPI.vs_IndexKeyField();
			}
		}
		
		public string IndexName(short index)
		{
			lock(SyncRoot)
			{
				GetFocus();
			
				if(accessMethod == ApolloAccessMethod.Local)
					return ApolloAPI.sx_IndexName(index);
				else
					return ApolloAPI.vs_IndexName(index);
			}
		}
		
		/// <summary>
		/// Opens an index for this table's area and returns the engine's short result unchanged.
		/// </summary>
		public short IndexOpen(string filename)
		{
			lock(SyncRoot)
			{
				GetFocus();
			
				if(accessMethod == ApolloAccessMethod.Local)
					return ApolloAPI.sx_IndexOpen(filename);
				else
					return ApolloAPI.vs_IndexOpen(filename);
			}
		}
		
		public short IndexOrd()
		{
			lock(SyncRoot)
			{
				GetFocus();
			
				if(accessMethod == ApolloAccessMethod.Local)
					return ApolloAPI.sx_IndexOrd();
				else
					return ApolloAPI.vs_IndexOrd();
			}
		}
		
		/// <summary>
		/// Same argument conversions as Index, with a tag name added.
		/// </summary>
		public short IndexTag(string filename, string tagName, string expr, ApolloIndexOptions option, bool descend, string condition)
		{
			lock(SyncRoot)
			{
				GetFocus();
			
				if(accessMethod == ApolloAccessMethod.Local)
					return ApolloAPI.sx_IndexTag(filename, tagName, expr, (short)option, (descend ? 1 : 0), condition);
				else
					return ApolloAPI.vs_IndexTag(filename, tagName, expr, (short)option, descend, condition);
			}
		}

		
		/// <summary>
		/// The engine's number is cast to ApolloIndexType without a range check.
		/// </summary>
		public ApolloIndexType IndexType()
		{
			lock(SyncRoot)
			{
				GetFocus();
			
				if(accessMethod == ApolloAccessMethod.Local)
					return (ApolloIndexType) ApolloAPI.sx_IndexType();
				else
					return (ApolloIndexType) ApolloAPI.vs_IndexType();
			}
		}
		
		/// <summary>
		/// Returns the engine's raw int instead of a bool, unlike most flag calls in this class.
		/// </summary>
		public int IsNull(string fieldName)
		{
			lock(SyncRoot)
			{
				GetFocus();
			
				if(accessMethod == ApolloAccessMethod.Local)
					return ApolloAPI.sx_IsNull(fieldName);
				else
					return ApolloAPI.vs_IsNull(fieldName);
			}
		}
		
		/// <summary>
		/// Passes 1 to the engine's encryption query, while IsTableEncrypted passes 0 to the same
		/// call.
		/// </summary>
		public bool IsRecordEncrypted()
		{
			lock(SyncRoot)
			{
				GetFocus();
			
				if(accessMethod == ApolloAccessMethod.Local)
					return ( ApolloAPI.sx_IsEncrypted(1) != 0);
				else
					return ApolloAPI.vs_IsEncrypted(1);
			}
		}
	
	
		public bool IsTableEncrypted()
		{
			lock(SyncRoot)
			{
				GetFocus();
			
				if(accessMethod == ApolloAccessMethod.Local)
					return ( ApolloAPI.sx_IsEncrypted(0) != 0);
				else
					return ApolloAPI.vs_IsEncrypted(0);
			}
		}
		
		/// <summary>
		/// Local result is nonzero on success; the server's bool is returned as is.
		/// </summary>
		public bool KeyAdd(string tagName)
		{
			lock(SyncRoot)
			{
				GetFocus();
			
				if(accessMethod == ApolloAccessMethod.Local)
					return ( ApolloAPI.sx_KeyAdd(tagName) != 0);
				else
					return ApolloAPI.vs_KeyAdd(tagName);
			}
		}
		
		public string KeyData()
		{
			lock(SyncRoot)
			{
				GetFocus();
			
				if(accessMethod == ApolloAccessMethod.Local)
					return ApolloAPI.sx_KeyData();
				else
					return ApolloAPI.vs_KeyData();
			}
		}
		
		public bool KeyDrop(string tagName)
		{
			lock(SyncRoot)
			{
				GetFocus();
			
				if(accessMethod == ApolloAccessMethod.Local)
					return ( ApolloAPI.sx_KeyDrop(tagName) != 0);
				else
					return ApolloAPI.vs_KeyDrop(tagName);
			}
		}
		
		public int KeyLength()
		{
			lock(SyncRoot)
			{
				GetFocus();
			
				if(accessMethod == ApolloAccessMethod.Local)
					return ApolloAPI.sx_KeyLength();
				else
					return ApolloAPI.vs_KeyLength();
			}
		}
		
		/// <summary>
		/// cont becomes 1 or 0 locally and stays bool for the server. direction is passed through
		/// unchanged.
		/// </summary>
		public int Locate(string expression, short direction, bool cont)
		{
			lock(SyncRoot)
			{
				GetFocus();
			
				if(accessMethod == ApolloAccessMethod.Local)
					return ApolloAPI.sx_Locate(expression, direction, (cont ? 1 : 0));
				else
					return ApolloAPI.vs_Locate(expression, direction, cont);
			}
		}
		
		public short LockCount()
		{
			lock(SyncRoot)
			{
				GetFocus();
			
				if(accessMethod == ApolloAccessMethod.Local)
					return ApolloAPI.sx_LockCount();
				else
					return ApolloAPI.vs_LockCount();
			}
		}
		
		/// <summary>
		/// Checks the lock state of the given record within this table's area.
		/// </summary>
		public bool Locked(int recNum)
		{
			lock(SyncRoot)
			{
				GetFocus();
			
				if(accessMethod == ApolloAccessMethod.Local)
					return ( ApolloAPI.sx_Locked(recNum) != 0);
				else
					return ApolloAPI.vs_Locked(recNum);
			}
		}
		
		public int OrderRecNo()
		{
			lock(SyncRoot)
			{
				GetFocus();
			
				if(accessMethod == ApolloAccessMethod.Local)
					return ApolloAPI.sx_OrderRecNo();
				else
					return ApolloAPI.vs_OrderRecNo();
			}
		}
		
		/// <summary>
		/// Runs on this table's area, selected by GetFocus just before the call.
		/// </summary>
		public void Pack()
		{
			lock(SyncRoot)
			{
				GetFocus();
			
				if(accessMethod == ApolloAccessMethod.Local)
					ApolloAPI.sx_Pack();
				else
					ApolloAPI.vs_Pack();
			}
		}
		
		/// <summary>
		/// The length sent is the whole array's length, so the entire array is stored. A null array
		/// throws NullReferenceException after GetFocus and before any engine call.
		/// </summary>
		public int PutBlob(string fieldName, byte[] vpData)
		{
			lock(SyncRoot)
			{
				GetFocus();
			
				if(accessMethod == ApolloAccessMethod.Local)
					return ApolloAPI.sx_PutBlob(fieldName, vpData, vpData.Length);
				else
					return ApolloAPI.vs_PutBlob(fieldName, vpData, vpData.Length);
			}
		}
		
		/// <summary>
		/// true is sent locally as the short 1 and false as 0, while the server gets the bool.
		/// </summary>
		public void PutBoolean(string fieldName, bool val)
		{
			lock(SyncRoot)
			{
				GetFocus();
			
				if(accessMethod == ApolloAccessMethod.Local)
					ApolloAPI.sx_PutLogical(fieldName, (short)(val ? 1 : 0));
				else
					ApolloAPI.vs_PutLogical(fieldName, val);
			}
		}
		
		/// <summary>
		/// The date is formatted with ToShortDateString, which follows the current thread culture.
		/// The text the engine receives, for example month-first or day-first, therefore depends on
		/// the culture and not on SetDateFormat. The time of day is dropped.
		/// </summary>
		public void PutDate(string fieldName, DateTime val)
		{
			lock(SyncRoot)
			{
				GetFocus();
			
				if(accessMethod == ApolloAccessMethod.Local)
					ApolloAPI.sx_PutDateString(fieldName, val.ToShortDateString());
				else
					ApolloAPI.vs_PutDateString(fieldName, val.ToShortDateString());
			}
		}
		
		public void PutDateString(string fieldName, string val)
		{
			lock(SyncRoot)
			{
				GetFocus();
			
				if(accessMethod == ApolloAccessMethod.Local)
					ApolloAPI.sx_PutDateString(fieldName, val);
				else
					ApolloAPI.vs_PutDateString(fieldName, val);
			}
		}
		
		public void PutDouble(string fieldName, Double val)
		{
			lock(SyncRoot)
			{
				GetFocus();
			
				if(accessMethod == ApolloAccessMethod.Local)
					ApolloAPI.sx_PutDouble(fieldName, val);
				else
					ApolloAPI.vs_PutDouble(fieldName, val);
			}
		}
		
		/// <summary>
		/// The local path uses sx_PutLong and the server path uses vs_PutInteger; both receive the
		/// same 32-bit value.
		/// </summary>
		public void PutInteger(string fieldName, Int32 val)
		{
			lock(SyncRoot)
			{
				GetFocus();
			
				if(accessMethod == ApolloAccessMethod.Local)
					ApolloAPI.sx_PutLong(fieldName, val);
				else
					ApolloAPI.vs_PutInteger(fieldName, val);
			}
		}
		
		public void PutMemo(string fieldName, string val)
		{
			lock(SyncRoot)
			{
				GetFocus();
			
				if(accessMethod == ApolloAccessMethod.Local)
					ApolloAPI.sx_PutMemo(fieldName, val);
				else
					ApolloAPI.vs_PutMemo(fieldName, val);
			}
		}
		
		/// <summary>
		/// The caller's array is sent as the record contents with no length, so its layout and size
		/// are the caller's responsibility.
		/// </summary>
		public void PutRecord(byte[] record)
		{
			lock(SyncRoot)
			{
				GetFocus();
			
				if(accessMethod == ApolloAccessMethod.Local)
					ApolloAPI.sx_PutRecord(record);
				else
					ApolloAPI.vs_PutRecord(record);
			}
		}
		
		public void PutString(string fieldName, string val)
		{
			lock(SyncRoot)
			{
				GetFocus();
			
				if(accessMethod == ApolloAccessMethod.Local)
					ApolloAPI.sx_PutString(fieldName, val);
				else
					ApolloAPI.vs_PutString(fieldName, val);
			}
		}
		
		/// <summary>
		/// Runs the expression against this table's area and returns the engine's int result
		/// unchanged.
		/// </summary>
		public int Query(string expression)
		{
			lock(SyncRoot)
			{
				GetFocus();
			
				if(accessMethod == ApolloAccessMethod.Local)
					return ApolloAPI.sx_Query(expression);
				else
					return ApolloAPI.vs_Query(expression);
			}
		}
		
		public int QueryRecCount()
		{
			lock(SyncRoot)
			{
				GetFocus();
			
				if(accessMethod == ApolloAccessMethod.Local)
					return ApolloAPI.sx_QueryRecCount();
				else
					return ApolloAPI.vs_QueryRecCount();
			}
		}
		
		/// <summary>
		/// The engine's result is cast to ApolloOptimizeResult without a range check.
		/// </summary>
		public ApolloOptimizeResult QueryTest(string expression)
		{
			lock(SyncRoot)
			{
				GetFocus();
			
				if(accessMethod == ApolloAccessMethod.Local)
					return (ApolloOptimizeResult) ApolloAPI.sx_QueryTest(expression);
				else
					return (ApolloOptimizeResult) ApolloAPI.vs_QueryTest(expression);
			}
		}
		
		public void Recall()
		{
			lock(SyncRoot)
			{
				GetFocus();
			
				if(accessMethod == ApolloAccessMethod.Local)
					ApolloAPI.sx_Recall();
				else
					ApolloAPI.vs_Recall();
			}
		}

		public int RecCount()
		{
			lock(SyncRoot)
			{
				GetFocus();
			
				if(accessMethod == ApolloAccessMethod.Local)
					return ApolloAPI.sx_RecCount();
				else
					return ApolloAPI.vs_RecCount();
			}
		}
		
		public void Reindex()
		{
			lock(SyncRoot)
			{
				GetFocus();
			
				if(accessMethod == ApolloAccessMethod.Local)
					ApolloAPI.sx_Reindex();
				else
					ApolloAPI.vs_Reindex();
			}
		}
		
		/// <summary>
		/// Locks one record of this table's area; the local number becomes bool by testing for
		/// nonzero.
		/// </summary>
		public bool Rlock(int recNum)
		{
			lock(SyncRoot)
			{
				GetFocus();
			
				if(accessMethod == ApolloAccessMethod.Local)
					return ( ApolloAPI.sx_Rlock(recNum) != 0);
				else
					return ApolloAPI.vs_Rlock(recNum);
			}
		}
		
		/// <summary>
		/// The operation enum is narrowed to short on both paths.
		/// </summary>
		public bool RYOFilterActivate(short filterHandle, RYOOperations boolOperation)
		{
			lock(SyncRoot)
			{
				GetFocus();
			
				if(accessMethod == ApolloAccessMethod.Local)
					return ( ApolloAPI.sx_RYOFilterActivate(filterHandle, (short)boolOperation) != 0);
				else
					return ApolloAPI.vs_RYOFilterActivate(filterHandle, (short)boolOperation);
			}
		}
		
		public short RYOFilterCopy()
		{
			lock(SyncRoot)
			{
				GetFocus();
			
				if(accessMethod == ApolloAccessMethod.Local)
					return ApolloAPI.sx_RYOFilterCopy();
				else
					return ApolloAPI.vs_RYOFilterCopy();
			}
		}
		
		public short RYOFilterCreate()
		{
			lock(SyncRoot)
			{
				GetFocus();
			
				if(accessMethod == ApolloAccessMethod.Local)
					return ApolloAPI.sx_RYOFilterCreate();
				else
					return ApolloAPI.vs_RYOFilterCreate();
			}
		}
		
		public bool RYOFilterDestroy(short filterHandle)
		{
			lock(SyncRoot)
			{
				GetFocus();
			
				if(accessMethod == ApolloAccessMethod.Local)
					return (ApolloAPI.sx_RYOFilterDestroy(filterHandle) != 0);
				else
					return ApolloAPI.vs_RYOFilterDestroy(filterHandle);
			}
		}
		
		public bool RYOFilterGetBit(short filterHandle, int recNo)
		{
			lock(SyncRoot)
			{
				GetFocus();
			
				if(accessMethod == ApolloAccessMethod.Local)
					return (ApolloAPI.sx_RYOFilterGetBit(filterHandle, recNo) != 0);
				else
					return ApolloAPI.vs_RYOFilterGetBit(filterHandle, recNo);
			}
		}
		
		public bool RYOFilterRestore(string filename)
		{
			lock(SyncRoot)
			{
				GetFocus();
			
				if(accessMethod == ApolloAccessMethod.Local)
					return (ApolloAPI.sx_RYOFilterRestore(filename) != 0);
				else
					return ApolloAPI.vs_RYOFilterRestore(filename);
			}
		}
		
		public bool RYOFilterSave(short filterHandle, string filename)
		{
			lock(SyncRoot)
			{
				GetFocus();
			
				if(accessMethod == ApolloAccessMethod.Local)
					return (ApolloAPI.sx_RYOFilterSave(filterHandle, filename) != 0);
				else
					return ApolloAPI.vs_RYOFilterSave(filterHandle, filename);
			}	
		}
		
		/// <summary>
		/// onOrOff becomes the short 1 or 0 locally and stays bool for the server.
		/// </summary>
		public bool RYOFilterSetBit(short filterHandle, int recNo, bool onOrOff)
		{
			lock(SyncRoot)
			{
				GetFocus();
			
				if(accessMethod == ApolloAccessMethod.Local)
					return (ApolloAPI.sx_RYOFilterSetBit(filterHandle, recNo, (short)(onOrOff ? 1 : 0)) != 0);
				else
					return ApolloAPI.vs_RYOFilterSetBit(filterHandle, recNo, onOrOff);
			}
		}
		
		public bool RYOKeyAdd(string tagName, string key)
		{
			lock(SyncRoot)
			{
				GetFocus();
			
				if(accessMethod == ApolloAccessMethod.Local)
					return ( ApolloAPI.sx_RYOKeyAdd(tagName, key) != 0);
				else
					return ApolloAPI.vs_RYOKeyAdd(tagName, key);
			}
		}
		
		public bool RYOKeyDrop(string tagName)
		{
			lock(SyncRoot)
			{
				GetFocus();
			
				if(accessMethod == ApolloAccessMethod.Local)
					return ( ApolloAPI.sx_RYOKeyDrop(tagName) != 0);
				else
					return ApolloAPI.vs_RYOKeyDrop(tagName);
			}
		}
		
		/// <summary>
		/// Searches the active order of this table's area; the local number becomes bool by testing
		/// for nonzero.
		/// </summary>
		public bool Seek(string keyValue)
		{
			lock(SyncRoot)
			{
				GetFocus();
			
				if(accessMethod == ApolloAccessMethod.Local)
					return ( ApolloAPI.sx_Seek(keyValue) != 0);
				else
					return ApolloAPI.vs_Seek(keyValue);
			}
		}
		
		public bool SeekBin(string keyValue, short length)
		{
			lock(SyncRoot)
			{
				GetFocus();
			
				if(accessMethod == ApolloAccessMethod.Local)
					return ( ApolloAPI.sx_SeekBin(keyValue, length) != 0);
				else
					return ApolloAPI.vs_SeekBin(keyValue, length);
			}
		}
		
		/// <summary>
		/// Called only from GetFocus, which has already rejected a closed table, so the number
		/// passed here is always positive.
		/// </summary>
		private void Select()
		{
			if(accessMethod == ApolloAccessMethod.Local)
				ApolloAPI.sx_Select(workArea);
			else
				ApolloAPI.vs_Select(workArea);
		}

		/// <summary>
		/// Applied without GetFocus, so it can run before Open. SetDateFormat, SetDeleted,
		/// SetEpoch, SetMemoBlockSize and SetTranslate also skip GetFocus.
		/// </summary>
		public void SetCentury(bool value)
		{
			lock(SyncRoot)
			{			
				if(accessMethod == ApolloAccessMethod.Local)
					ApolloAPI.sx_SetCentury((short)(value ? 1 : 0));
				else
					ApolloAPI.vs_SetCentury(value);
			}
		}
		
		/// <summary>
		/// The rule type enum is narrowed to short; the remaining arguments pass through unchanged.
		/// </summary>
		public short SetCollationRule(ApolloRuleType ruleType, string srcSymbSet, string dstSymbSet, short resetPrev, short oem, short reserved)
		{
			lock(SyncRoot)
			{
				GetFocus();
			
				if(accessMethod == ApolloAccessMethod.Local)
					return ApolloAPI.sx_SetCollationRule((short)ruleType, srcSymbSet, dstSymbSet, resetPrev, oem, reserved);
				else
					return ApolloAPI.vs_SetCollationRule((short)ruleType, srcSymbSet, dstSymbSet, resetPrev, oem, reserved);
			}
		}
		
		public void SetDateFormat(short dateType)
		{
			lock(SyncRoot)
			{
				if(accessMethod == ApolloAccessMethod.Local)
					ApolloAPI.sx_SetDateFormat(dateType);
				else
					ApolloAPI.vs_SetDateFormat(dateType);
			}
		}
		
		public void SetDeleted(bool deleted)
		{
			lock(SyncRoot)
			{
				if(accessMethod == ApolloAccessMethod.Local)
					ApolloAPI.sx_SetDeleted((short)(deleted ? 1 : 0));
				else
					ApolloAPI.vs_SetDeleted(deleted);
			}
		}
		
		public short SetEpoch(short baseYear)
		{
			lock(SyncRoot)
			{
			
				if(accessMethod == ApolloAccessMethod.Local)
					return ApolloAPI.sx_SetEpoch(baseYear);
				else
					return ApolloAPI.vs_SetEpoch(baseYear);
			}
		}
		
		/// <summary>
		/// Unlike SetCentury, this calls GetFocus, so a table must be open even though no area is
		/// passed.
		/// </summary>
		public void SetExact(bool onOff)
		{
			lock(SyncRoot)
			{
				GetFocus();
			
				if(accessMethod == ApolloAccessMethod.Local)
					ApolloAPI.sx_SetExact((short)(onOff ? 1 : 0));
				else
					ApolloAPI.vs_SetExact(onOff);
			}
		}
		
		public void SetFilter(string expression)
		{
			lock(SyncRoot)
			{
				GetFocus();
			
				if(accessMethod == ApolloAccessMethod.Local)
					ApolloAPI.sx_SetFilter(expression);
				else
					ApolloAPI.vs_SetFilter(expression);
			}
		}
		
		public void SetGaugeHook(int hwndGauge)
		{
			lock(SyncRoot)
			{
				GetFocus();
			
				if(accessMethod == ApolloAccessMethod.Local)
					ApolloAPI.sx_SetGaugeHook(hwndGauge);
				else
					ApolloAPI.vs_SetGaugeHook(hwndGauge);
			}
		}
		
		/// <summary>
		/// Needs an open table because it goes through GetFocus, although the count itself is not
		/// tied to an area argument.
		/// </summary>
		public short SetHandles(short numHandles)
		{
			lock(SyncRoot)
			{
				GetFocus();
			
				if(accessMethod == ApolloAccessMethod.Local)
					return ApolloAPI.sx_SetHandles(numHandles);
				else
					return ApolloAPI.vs_SetHandles(numHandles);
			}
		}
		
		public void SetLockTimeout(short seconds)
		{
			lock(SyncRoot)
			{
				GetFocus();
			
				if(accessMethod == ApolloAccessMethod.Local)
					ApolloAPI.sx_SetLockTimeout(seconds);
				else
					ApolloAPI.vs_SetLockTimeout(seconds);
			}
		}
		
		public void SetMachineCollation()
		{
			lock(SyncRoot)
			{
				GetFocus();
			
				if(accessMethod == ApolloAccessMethod.Local)
					ApolloAPI.sx_SetMachineCollation();
				else
					ApolloAPI.vs_SetMachineCollation();
			}
		}
		
		public short SetMemoBlockSize(short blockSize)
		{
			lock(SyncRoot)
			{
			
				if(accessMethod == ApolloAccessMethod.Local)
					return ApolloAPI.sx_SetMemoBlockSize(blockSize);
				else
					return ApolloAPI.vs_SetMemoBlockSize(blockSize);
			}
		}
		
		/// <summary>
		/// Selects an order on this table's area and returns the engine's short result unchanged.
		/// </summary>
		public short SetOrder(short index)
		{
			lock(SyncRoot)
			{
				GetFocus();
			
				if(accessMethod == ApolloAccessMethod.Local)
					return ApolloAPI.sx_SetOrder(index);
				else
					return ApolloAPI.vs_SetOrder(index);
			}
		}
		
		public void SetPassword(string encodeKey)
		{
			lock(SyncRoot)
			{
				GetFocus();
			
				if(accessMethod == ApolloAccessMethod.Local)
					ApolloAPI.sx_SetPassword(encodeKey);
				else
					ApolloAPI.vs_SetPassword(encodeKey);
			}
		}
		
		/// <summary>
		/// value becomes the int 1 or 0 locally, not a short as in the other flag setters, and
		/// stays bool for the server.
		/// </summary>
		public void SetQueryBit(int recNum, bool value)
		{
			lock(SyncRoot)
			{
				GetFocus();
			
				if(accessMethod == ApolloAccessMethod.Local)
					ApolloAPI.sx_SetQueryBit(recNum, (value ? 1 : 0));
				else
					ApolloAPI.vs_SetQueryBit(recNum, value);
			}
		}
		
		/// <summary>
		/// childArea is another area number, such as the TableWorkArea of a second open
		/// ApolloTable. Only this table's area is selected first.
		/// </summary>
		public void SetRelation(short childArea, string keyExpr)
		{
			lock(SyncRoot)
			{
				GetFocus();
			
				if(accessMethod == ApolloAccessMethod.Local)
					ApolloAPI.sx_SetRelation(childArea, keyExpr);
				else
					ApolloAPI.vs_SetRelation(childArea, keyExpr);
			}
		}
		
		public bool SetScope(string lowVal, string highVal)
		{
			lock(SyncRoot)
			{
				GetFocus();
			
				if(accessMethod == ApolloAccessMethod.Local)
					return ( ApolloAPI.sx_SetScope(lowVal, highVal) != 0 );
				else
					return ApolloAPI.vs_SetScope(lowVal, highVal);
			}
		}
		
		public void SetSoftSeek(bool onOff)
		{
			lock(SyncRoot)
			{
				GetFocus();
			
				if(accessMethod == ApolloAccessMethod.Local)
					ApolloAPI.sx_SetSoftSeek((short)(onOff ? 1 : 0));
				else
					ApolloAPI.vs_SetSoftSeek(onOff);
			}
		}
		
		public void SetSystemCollation()
		{
			lock(SyncRoot)
			{
				GetFocus();
			
				if(accessMethod == ApolloAccessMethod.Local)
					ApolloAPI.sx_SetSystemCollation();
				else
					ApolloAPI.vs_SetSystemCollation();
			}
		}
		
		public void SetTranslate(bool onOff)
		{
			lock(SyncRoot)
			{
				if(accessMethod == ApolloAccessMethod.Local)
					ApolloAPI.sx_SetTranslate((short)(onOff ? 1 : 0));
				else
					ApolloAPI.vs_SetTranslate(onOff);
			}
		}
		
		public void SetTurboRead(bool onOff)
		{
			lock(SyncRoot)
			{
				GetFocus();
			
				if(accessMethod == ApolloAccessMethod.Local)
					ApolloAPI.sx_SetTurboRead((short)(onOff ? 1 : 0));
				else
					ApolloAPI.vs_SetTurboRead(onOff);
			}
		}
		
		public void Skip(int numOfRecs)
		{
			lock(SyncRoot)
			{
				GetFocus();
			
				if(accessMethod == ApolloAccessMethod.Local)
					ApolloAPI.sx_Skip(numOfRecs);
				else
					ApolloAPI.vs_Skip(numOfRecs);
			}
		}
		
		public void Skip()
		{
			Skip(1);
		}

		/// <summary>
		/// opCode is cast to ushort, which keeps only its low 16 bits in the default unchecked
		/// context, so 65537 arrives as 1. vpData is passed as a plain int on both paths.
		/// </summary>
		public int SysProp(int opCode, int vpData)
		{
			lock(SyncRoot)
			{
				GetFocus();
			
				if(accessMethod == ApolloAccessMethod.Local)
					return ApolloAPI.sx_SysProp((ushort)opCode, vpData);
				else
					return ApolloAPI.vs_SysProp((ushort)opCode, vpData);
			}
		}
		
		/// <summary>
		/// Only the local path trims the tag name, so a null name throws there but is handed
		/// unchanged to the server call.
		/// </summary>
		public short TagArea(string tagName)
		{
			lock(SyncRoot)
			{
				GetFocus();
			
				if(accessMethod == ApolloAccessMethod.Local)
					return ApolloAPI.sx_TagArea(tagName.Trim());
				else
					return ApolloAPI.vs_TagArea(tagName);
			}
		}


		public string TagName(short index)
		{
			lock(SyncRoot)
			{
				GetFocus();
			
				if(accessMethod == ApolloAccessMethod.Local)
					return ApolloAPI.sx_TagName(index);
				else
					return ApolloAPI.vs_TagName(index);
			}
		}

		public void Unlock(int recNum)
		{
			lock(SyncRoot)
			{
				GetFocus();
			
				if(accessMethod == ApolloAccessMethod.Local)
					ApolloAPI.sx_Unlock(recNum);
				else
					ApolloAPI.vs_Unlock(recNum);
			}
		}
		
		/// <summary>
		/// Always calls the server function vs_Version, takes no lock and ignores the access
		/// method, even for a local table.
		/// </summary>
		public string Version()
		{
			return ApolloAPI.vs_Version();
		}
		
		/// <summary>
		/// Looks up an alias without selecting this table's area, so it can be used while this
		/// table is closed.
		/// </summary>
		public short WorkArea(string alias)
		{
			lock(SyncRoot)
			{
				if(accessMethod == ApolloAccessMethod.Local)
					return ApolloAPI.sx_WorkArea(alias);
				else
					return ApolloAPI.vs_WorkArea(alias);
			}
		}
		
		/// <summary>
		/// Acts on this table's area, which GetFocus selects immediately before the call.
		/// </summary>
		public void Zap()
		{
			lock(SyncRoot)
			{
				GetFocus();
			
				if(accessMethod == ApolloAccessMethod.Local)
					ApolloAPI.sx_Zap();
				else
					ApolloAPI.vs_Zap();
			}
		}
	
		/// <summary>
		/// A nonzero work area means the table is already open, so the existing handle is returned
		/// and the engine is not called again. Locally, the full path is databaseName followed by
		/// tableName, so databaseName must end with a separator, for example "C:\\data\\" plus
		/// "CUST.DBF". When the file is missing, an InvalidOperationException is thrown.
		/// </summary>
		public short Open()
		{
			if(workArea != 0)
				return workArea;

			lock(SyncRoot)
			{
				if(accessMethod == ApolloAccessMethod.Local)
				{
					if(System.IO.File.Exists(databaseName + tableName))
					{
						// The returned area is stored even when it is 0, in which case the table
						// stays closed and later calls throw TableNotOpened.
						workArea = ApolloAPI.sx_Use(databaseName + tableName, 
							tableAlias, 
							(short)openMode, 
							(short)tableType);

					}
					else
					{
						throw new
							InvalidOperationException("Table " + tableName + " does not exist in " + databaseName);
					}
		
				}
				else
				{
					// The server call gets the folder and table name as separate arguments, along
					// with the connection fields and the access method narrowed to short.
					// tableAlias is not sent.
					workArea = ApolloAPI.vs_UseDotNet(databaseName, 
						tableName, 
						(short)openMode, 
						(short)tableType, 
						host,
						user,
						password,
						port,
						(short)accessMethod);
		
				}

				
			}

			// A result of 0 or less leaves every GetFocus-based call throwing TableNotOpened.
			return workArea;

		}
	}
}
