/*
 * Stand-in for the native engine's server side (ApolloInt9.dll), not the real product: a plain
 * replacement written from the callers in src/. The server is this machine, so every vs_* table
 * call does what its sx_* twin does, by calling it, with the C# types of src/ApolloAPI.cs's vs_*
 * declarations: bool is a 4-byte int (0 or 1), and a returned string is malloc'd text that the
 * runtime frees. Also the server connection handles (vs_con_*).
 */
#include <stdlib.h>
#include <string.h>
#include "engine.h"

/* A malloc'd copy of the length bytes (the text when length is not above 0) that Encrypt and
   Decrypt return, for the caller to free. */
static char *copy_buffer(const char *text, int length)
{
	char *copy;

	if(length <= 0)
		length = strlen(text);
	copy = malloc(length + 1);
	memcpy(copy, text, length + 1);
	return copy;
}

API void vs_AddDudenCollation(void)
{
	sx_AddDudenCollation();
}

API void vs_AddEtecCollation(void)
{
	sx_AddEtecCollation();
}

API char *vs_Alias(short uiWorkArea)
{
	return strdup(sx_Alias(uiWorkArea));
}

API void vs_Append(void)
{
	sx_Append();
}

API void vs_AppendBlank(void)
{
	sx_AppendBlank();
}

API short vs_AppendBlankEx(void)
{
	return sx_AppendBlankEx();
}

API short vs_AppendEx(void)
{
	return sx_AppendEx();
}

API int vs_AppendFrom(const char *cpFilename, short iSourceType, const char *cpScopeExpr)
{
	return sx_AppendFrom(cpFilename, iSourceType, cpScopeExpr) != 0;
}

API char *vs_BaseDate(void)
{
	return strdup(sx_BaseDate());
}

API char *vs_BaseName(void)
{
	return strdup(sx_BaseName());
}

API int vs_BlobToFile(const char *cpFieldName, const char *cpFilename)
{
	return sx_BlobToFile(cpFieldName, cpFilename) != 0;
}

API int vs_Bof(void)
{
	return sx_Bof() != 0;
}

API void vs_Close(void)
{
	sx_Close();
}

API void vs_CloseIndexes(void)
{
	sx_CloseIndexes();
}

API void vs_Commit(void)
{
	sx_Commit();
}

API int vs_CommitLevel(int newLevel)
{
	return sx_CommitLevel(newLevel);
}

API int vs_CopyFile(const char *cpToFileName)
{
	return sx_CopyFile(cpToFileName) != 0;
}

API int vs_CopyFileText(const char *cpTextFileName, short iFileType)
{
	return sx_CopyFileText(cpTextFileName, iFileType) != 0;
}

API int vs_CopyStructure(const char *cpFilename, const char *cpAlias)
{
	return sx_CopyStructure(cpFilename, cpAlias) != 0;
}

API int vs_CopyStructureExtended(const char *cpFilename)
{
	return sx_CopyStructureExtended(cpFilename) != 0;
}

API int vs_Count(void)
{
	return sx_Count();
}

API int vs_CreateExec(void)
{
	return sx_CreateExec() != 0;
}

API void vs_CreateField(const char *cpName, const char *cpType, short iLength, short iDecimals)
{
	sx_CreateField(cpName, cpType, iLength, iDecimals);
}

API int vs_CreateFrom(const char *cpFilename, const char *cpAlias, const char *cpStruFile, short iRdeType)
{
	return sx_CreateFrom(cpFilename, cpAlias, cpStruFile, iRdeType) != 0;
}

API short vs_CreateNew(const char *cpFilename, const char *cpAlias, short iRdeType, short iNumFields)
{
	return sx_CreateNew(cpFilename, cpAlias, iRdeType, iNumFields);
}

API short vs_CreateNewEx(const char *cpFilename, const char *cpAlias, short iRdeType, short iNumFields, int uiMode)
{
	return sx_CreateNewEx(cpFilename, cpAlias, iRdeType, iNumFields, uiMode);
}

API char *vs_DBFilter(void)
{
	return strdup(sx_DBFilter());
}

API void vs_DBRlockList(int *vpVar)
{
	sx_DBRlockList(vpVar);
}

API int vs_DbfDecrypt(void)
{
	return sx_DbfDecrypt() != 0;
}

API int vs_DbfEncrypt(void)
{
	return sx_DbfEncrypt() != 0;
}

API char *vs_Decrypt(const char *cpBuffer, const char *cpPassword, int iBuffLen)
{
	return copy_buffer(sx_Decrypt(cpBuffer, cpPassword, iBuffLen), iBuffLen);
}

API void vs_Delete(void)
{
	sx_Delete();
}

API int vs_Deleted(void)
{
	return sx_Deleted() != 0;
}

API char *vs_Descend(const char *cpKeyString)
{
	return strdup(sx_Descend(cpKeyString));
}

API int vs_Empty(const char *cpFieldName)
{
	return sx_Empty(cpFieldName) != 0;
}

API char *vs_Encrypt(const char *cpBuffer, const char *cpPassword, int iBuffLen)
{
	return copy_buffer(sx_Encrypt(cpBuffer, cpPassword, iBuffLen), iBuffLen);
}

API int vs_Eof(void)
{
	return sx_Eof() != 0;
}

API short vs_ErrorLevel(short iErrorLevel)
{
	return sx_ErrorLevel(iErrorLevel);
}

API int vs_EvalLogical(const char *cpExpression)
{
	return sx_EvalLogical(cpExpression) != 0;
}

API double vs_EvalNumeric(const char *cpExpression)
{
	return sx_EvalNumeric(cpExpression);
}

API char *vs_EvalString(const char *cpExpression)
{
	return strdup(sx_EvalString(cpExpression));
}

API short vs_EvalTest(const char *cpExpression)
{
	return sx_EvalTest(cpExpression);
}

API short vs_FieldCount(void)
{
	return sx_FieldCount();
}

API short vs_FieldDecimals(const char *cpFieldName)
{
	return sx_FieldDecimals(cpFieldName);
}

API char *vs_FieldName(short uiFieldNum)
{
	return strdup(sx_FieldName(uiFieldNum));
}

API short vs_FieldNum(const char *cpFieldName)
{
	return sx_FieldNum(cpFieldName);
}

API short vs_FieldOffset(const char *cpFieldName)
{
	return sx_FieldOffset(cpFieldName);
}

API char *vs_FieldType(const char *cpFieldName)
{
	return strdup(sx_FieldType(cpFieldName));
}

API short vs_FieldWidth(const char *cpFieldName)
{
	return sx_FieldWidth(cpFieldName);
}

API int vs_FilterAlias(const char *cpAliasName, const char *cpFieldName)
{
	return sx_FilterAlias(cpAliasName, cpFieldName);
}

API char *vs_FilterDlg(int hwnd, const char *cpExpr, const char *cpCaption, short iHasIndexList)
{
	return strdup(sx_FilterDlg(hwnd, cpExpr, cpCaption, iHasIndexList));
}

API int vs_Flock(void)
{
	return sx_Flock() != 0;
}

API int vs_Found(void)
{
	return sx_Found() != 0;
}

API int vs_GetBitMap(const char *cpFieldName, int hwnd)
{
	return sx_GetBitMap(cpFieldName, hwnd);
}

API int vs_GetBlob(const char *cpFieldName, unsigned char *vpVar)
{
	return sx_GetBlob(cpFieldName, vpVar);
}

API int vs_GetBlobLength(const char *cpFieldName)
{
	return sx_GetBlobLength(cpFieldName);
}

API char *vs_GetByte(const char *cpFieldName)
{
	return strdup(sx_GetByte(cpFieldName));
}

API int vs_GetDateFormat(void)
{
	return sx_GetDateFormat();
}

API int vs_GetDateJulian(const char *cpFieldName)
{
	return sx_GetDateJulian(cpFieldName);
}

API char *vs_GetDateString(const char *cpFieldName)
{
	return strdup(sx_GetDateString(cpFieldName));
}

API double vs_GetDouble(const char *cpFieldName)
{
	return sx_GetDouble(cpFieldName);
}

API short vs_GetInteger(const char *cpFieldName)
{
	return sx_GetInteger(cpFieldName);
}

API int vs_GetLogical(const char *cpFieldName)
{
	return sx_GetLogical(cpFieldName) != 0;
}

API int vs_GetLong(const char *cpFieldName)
{
	return sx_GetLong(cpFieldName);
}

API char *vs_GetMemo(const char *cpFieldName, short LineWidth)
{
	return strdup(sx_GetMemo(cpFieldName, LineWidth));
}

API int vs_GetQueryBit(int lRecNum)
{
	return sx_GetQueryBit(lRecNum) != 0;
}

API void vs_GetRecord(unsigned char *cpRecord)
{
	sx_GetRecord(cpRecord);
}

API char *vs_GetScope(short iWhichScope)
{
	return strdup(sx_GetScope(iWhichScope));
}

API void vs_GetUDFPath(char *cpTagName, short uiMaxPathLen)
{
	sx_GetUDFPath(cpTagName, uiMaxPathLen);
}

API void vs_Go(int lRecNum)
{
	sx_Go(lRecNum);
}

API void vs_GoBottom(void)
{
	sx_GoBottom();
}

API void vs_GoTop(void)
{
	sx_GoTop();
}

API short vs_Index(const char *cpFilename, const char *cpExpr, short iOption, int bDescend, const char *cpCondition)
{
	return sx_Index(cpFilename, cpExpr, iOption, bDescend != 0, cpCondition);
}

API void vs_IndexClose(void)
{
	sx_IndexClose();
}

API char *vs_IndexCondition(void)
{
	return strdup(sx_IndexCondition());
}

API int vs_IndexFlip(void)
{
	return sx_IndexFlip() != 0;
}

API char *vs_IndexKey(void)
{
	return strdup(sx_IndexKey());
}

API char *vs_IndexKeyField(void)
{
	return strdup(sx_IndexKeyField());
}

API char *vs_IndexName(short iIndex)
{
	return strdup(sx_IndexName(iIndex));
}

API short vs_IndexOpen(const char *cpFilename)
{
	return sx_IndexOpen(cpFilename);
}

API short vs_IndexOrd(void)
{
	return sx_IndexOrd();
}

API short vs_IndexTag(const char *cpFilename, const char *cpTagName, const char *cpExpr, short iOption, int bDescend, const char *cpCondition)
{
	return sx_IndexTag(cpFilename, cpTagName, cpExpr, iOption, bDescend != 0, cpCondition);
}

API short vs_IndexType(void)
{
	return sx_IndexType();
}

API int vs_IsEncrypted(short iFileOrRec)
{
	return sx_IsEncrypted(iFileOrRec) != 0;
}

API int vs_IsNull(const char *sFieldName)
{
	return sx_IsNull(sFieldName);
}

API int vs_KeyAdd(const char *cpTagName)
{
	return sx_KeyAdd(cpTagName) != 0;
}

API char *vs_KeyData(void)
{
	return strdup(sx_KeyData());
}

API int vs_KeyDrop(const char *cpTagName)
{
	return sx_KeyDrop(cpTagName) != 0;
}

API short vs_KeyLength(void)
{
	return sx_KeyLength();
}

API int vs_Locate(const char *cpExpression, short iDirection, int bContinue)
{
	return sx_Locate(cpExpression, iDirection, bContinue != 0);
}

API short vs_LockCount(void)
{
	return sx_LockCount();
}

API int vs_Locked(int lRecNum)
{
	return sx_Locked(lRecNum) != 0;
}

API int vs_OrderRecNo(void)
{
	return sx_OrderRecNo();
}

API void vs_Pack(void)
{
	sx_Pack();
}

API int vs_PutBlob(const char *cpFieldName, unsigned char *vpData, int lSize)
{
	return sx_PutBlob(cpFieldName, vpData, lSize);
}

API void vs_PutDateString(const char *cpFieldName, const char *vpData)
{
	sx_PutDateString(cpFieldName, vpData);
}

API void vs_PutDouble(const char *cpFieldName, double vpData)
{
	sx_PutDouble(cpFieldName, vpData);
}

API void vs_PutLogical(const char *cpFieldName, int vpData)
{
	sx_PutLogical(cpFieldName, vpData != 0);
}

API void vs_PutMemo(const char *cpFieldName, const char *vpData)
{
	sx_PutMemo(cpFieldName, vpData);
}

API void vs_PutRecord(unsigned char *cpRecord)
{
	sx_PutRecord(cpRecord);
}

API void vs_PutString(const char *cpFieldName, const char *vpData)
{
	sx_PutString(cpFieldName, vpData);
}

API int vs_Query(const char *cpExpression)
{
	return sx_Query(cpExpression);
}

API int vs_QueryRecCount(void)
{
	return sx_QueryRecCount();
}

API short vs_QueryTest(const char *cpExpression)
{
	return sx_QueryTest(cpExpression);
}

API int vs_RYOFilterActivate(short iFilterHandle, short iintOperation)
{
	return sx_RYOFilterActivate(iFilterHandle, iintOperation) != 0;
}

API short vs_RYOFilterCopy(void)
{
	return sx_RYOFilterCopy();
}

API short vs_RYOFilterCreate(void)
{
	return sx_RYOFilterCreate();
}

API int vs_RYOFilterDestroy(short iFilterHandle)
{
	return sx_RYOFilterDestroy(iFilterHandle) != 0;
}

API int vs_RYOFilterGetBit(short iFilterHandle, int lRecNo)
{
	return sx_RYOFilterGetBit(iFilterHandle, lRecNo) != 0;
}

API int vs_RYOFilterRestore(const char *cpFilename)
{
	return sx_RYOFilterRestore(cpFilename) != 0;
}

API int vs_RYOFilterSave(short iFilterHandle, const char *cpFilename)
{
	return sx_RYOFilterSave(iFilterHandle, cpFilename) != 0;
}

API int vs_RYOFilterSetBit(short iFilterHandle, int lRecNo, int iOnOrOff)
{
	return sx_RYOFilterSetBit(iFilterHandle, lRecNo, iOnOrOff != 0) != 0;
}

API int vs_RYOKeyAdd(const char *cpTagName, const char *cpKey)
{
	return sx_RYOKeyAdd(cpTagName, cpKey) != 0;
}

API int vs_RYOKeyDrop(const char *cpTagName)
{
	return sx_RYOKeyDrop(cpTagName) != 0;
}

API int vs_RecCount(void)
{
	return sx_RecCount();
}

API int vs_RecNo(void)
{
	return sx_RecNo();
}

API int vs_RecSize(void)
{
	return sx_RecSize();
}

API void vs_Recall(void)
{
	sx_Recall();
}

API void vs_Reindex(void)
{
	sx_Reindex();
}

API int vs_Rlock(int lRecNum)
{
	return sx_Rlock(lRecNum) != 0;
}

API int vs_Seek(const char *cpKeyValue)
{
	return sx_Seek(cpKeyValue) != 0;
}

API int vs_SeekBin(const char *cpKeyValue, short iLength)
{
	return sx_SeekBin(cpKeyValue, iLength) != 0;
}

API short vs_Select(short uiBaseArea)
{
	return sx_Select(uiBaseArea);
}

API void vs_SetCentury(int iValue)
{
	sx_SetCentury(iValue != 0);
}

API short vs_SetCollationRule(short lRuleType, const char *cpSrcSymbSet, const char *cpDstSymbSet, short bResetPrev, short bOem, short lReserved)
{
	return sx_SetCollationRule(lRuleType, cpSrcSymbSet, cpDstSymbSet, bResetPrev, bOem, lReserved);
}

API void vs_SetDateFormat(short uiDateType)
{
	sx_SetDateFormat(uiDateType);
}

API void vs_SetDeleted(int uiDeleted)
{
	sx_SetDeleted(uiDeleted != 0);
}

API short vs_SetEpoch(short iBaseYear)
{
	return sx_SetEpoch(iBaseYear);
}

API void vs_SetExact(int uiOnOff)
{
	sx_SetExact(uiOnOff != 0);
}

API void vs_SetFilter(const char *cpExpression)
{
	sx_SetFilter(cpExpression);
}

API void vs_SetGaugeHook(int hwndGauge)
{
	sx_SetGaugeHook(hwndGauge);
}

API short vs_SetHandles(short iNumHandles)
{
	return sx_SetHandles(iNumHandles);
}

API void vs_SetLockTimeout(short iSeconds)
{
	sx_SetLockTimeout(iSeconds);
}

API void vs_SetMachineCollation(void)
{
	sx_SetMachineCollation();
}

API short vs_SetMemoBlockSize(short iBlockSize)
{
	return sx_SetMemoBlockSize(iBlockSize);
}

API short vs_SetOrder(short iIndex)
{
	return sx_SetOrder(iIndex);
}

API void vs_SetPassword(const char *cpEncodeKey)
{
	sx_SetPassword(cpEncodeKey);
}

API void vs_SetQueryBit(int lRecNum, int bValue)
{
	sx_SetQueryBit(lRecNum, bValue != 0);
}

API void vs_SetRelation(short uiChildArea, const char *cpKeyExpr)
{
	sx_SetRelation(uiChildArea, cpKeyExpr);
}

API int vs_SetScope(const char *cpLowVal, const char *cpHighVal)
{
	return sx_SetScope(cpLowVal, cpHighVal) != 0;
}

API void vs_SetSoftSeek(int uiOnOff)
{
	sx_SetSoftSeek(uiOnOff != 0);
}

API void vs_SetSystemCollation(void)
{
	sx_SetSystemCollation();
}

API void vs_SetTranslate(int uiOnOff)
{
	sx_SetTranslate(uiOnOff != 0);
}

API void vs_SetTurboRead(int uiOnOff)
{
	sx_SetTurboRead(uiOnOff != 0);
}

API void vs_Skip(int lNumRecs)
{
	sx_Skip(lNumRecs);
}

API int vs_SysProp(uint16_t uiOnOff, int vpData)
{
	return sx_SysProp(uiOnOff, vpData);
}

API short vs_TagArea(const char *cpTagName)
{
	return sx_TagArea(cpTagName);
}

API char *vs_TagName(short iIndex)
{
	return strdup(sx_TagName(iIndex));
}

API void vs_Unlock(int lRecNum)
{
	sx_Unlock(lRecNum);
}

API short vs_WorkArea(const char *cpAlias)
{
	return sx_WorkArea(cpAlias);
}

API void vs_Zap(void)
{
	sx_Zap();
}

/* The padded field value: the raw field text (as text for I, M and G), at most len chars and a NUL; returns the count. */
API int vs_GetString(const char *cpFieldName, char *buffer, int len)
{
	Area *area = current();
	Field *field = area && area->file ? field_find(area, cpFieldName) : NULL;
	const char *value = field && strchr("IMG", field->type) ? sx_GetTrimString(cpFieldName) : NULL;
	int n = 0;

	if(field)
	{
		n = value ? (int)strlen(value) : field->length;
		n = n < len ? n : len;
		memcpy(buffer, value ? value : (const char *)area->record + field->offset, n);
	}
	buffer[n] = 0;
	return n;
}

API void vs_PutInteger(const char *cpFieldName, int vpData)
{
	sx_PutLong(cpFieldName, vpData);
}

/* What the server keeps of each table's connection; it is this machine, so nothing is checked. */
typedef struct
{
	char host[256], user[64], password[64];
	int port, access;
} Remote;

static Remote remotes[MAX_AREAS + 1];

static void keep(char *to, const char *from, size_t size)
{
	snprintf(to, size, "%s", from ? from : "");
}

/* Opens folder + table; the alias is the table name without folder and extension. */
API short vs_UseDotNet(const char *cpFolder, const char *cpTable, short iOpenMode, short iRdeType,
	const char *ConnectionHost, const char *ConnectionUser, const char *ConnectionPassword,
	int ConnectionPort, short AccessMethod)
{
	char path[PATH_LENGTH], alias[64];
	const char *folder = cpFolder ? cpFolder : "";
	const char *table = cpTable ? cpTable : "";
	const char *backslash = strrchr(table, '\\');
	size_t n = strlen(folder);
	short area;

	if(n == 0 || folder[n - 1] == '/' || folder[n - 1] == '\\')
	{
		snprintf(path, sizeof path, "%s%s", folder, table);
	}
	else
	{
		snprintf(path, sizeof path, "%s/%s", folder, table);
	}
	base_name(alias, sizeof alias, backslash ? backslash + 1 : table);
	area = sx_Use(path, alias, iOpenMode, iRdeType);
	if(area)
	{
		keep(remotes[area].host, ConnectionHost, sizeof remotes[area].host);
		keep(remotes[area].user, ConnectionUser, sizeof remotes[area].user);
		keep(remotes[area].password, ConnectionPassword, sizeof remotes[area].password);
		remotes[area].port = ConnectionPort;
		remotes[area].access = AccessMethod;
	}
	return area;
}

API char *vs_Version(void)
{
	return strdup("Stand-in for the native table engine and its server (not the real product), 1.0");
}

/* Server connection handles: InitConn gives 1, 2, ...; UnInitConn frees one for reuse. */
typedef struct
{
	int used, port, active;
	char *host, *user, *password, *servername, *groupname;
} Connection;

/* A fixed table, never moved: the runtime's finalizer thread may free a handle while another is made. */
#define MAX_CONNECTIONS 256
static Connection connections[MAX_CONNECTIONS];

static Connection *connection(int id)
{
	return id > 0 && id <= MAX_CONNECTIONS && connections[id - 1].used ? &connections[id - 1] : NULL;
}

static void set(char **to, const char *from)
{
	free(*to);
	*to = strdup(from ? from : "");
}

API int vs_con_InitConn(void)
{
	int i;

	for(i = 0; i < MAX_CONNECTIONS && connections[i].used; i++)
	{
	}
	if(i == MAX_CONNECTIONS)
	{
		return 0;
	}
	memset(&connections[i], 0, sizeof *connections);
	connections[i].used = 1;
	return i + 1;
}

API void vs_con_UnInitConn(int ConnID)
{
	Connection *c = connection(ConnID);

	if(c)
	{
		free(c->host);
		free(c->user);
		free(c->password);
		free(c->servername);
		free(c->groupname);
		memset(c, 0, sizeof *c);
	}
}

API void vs_con_SetHost(int ConnID, const char *cpHost)
{
	Connection *c = connection(ConnID);

	if(c)
	{
		set(&c->host, cpHost);
	}
}

API void vs_con_SetUser(int ConnID, const char *cpUser)
{
	Connection *c = connection(ConnID);

	if(c)
	{
		set(&c->user, cpUser);
	}
}

API void vs_con_SetPassword(int ConnID, const char *cpPassword)
{
	Connection *c = connection(ConnID);

	if(c)
	{
		set(&c->password, cpPassword);
	}
}

API void vs_con_SetServerName(int ConnID, const char *cpServerName)
{
	Connection *c = connection(ConnID);

	if(c)
	{
		set(&c->servername, cpServerName);
	}
}

API void vs_con_SetGroupName(int ConnID, const char *cpGroupName)
{
	Connection *c = connection(ConnID);

	if(c)
	{
		set(&c->groupname, cpGroupName);
	}
}

API void vs_con_SetPort(int ConnID, int iPort)
{
	Connection *c = connection(ConnID);

	if(c)
	{
		c->port = iPort;
	}
}

API void vs_con_SetActive(int ConnID, int uiOnOff)
{
	Connection *c = connection(ConnID);

	if(c)
	{
		c->active = uiOnOff != 0;
	}
}
