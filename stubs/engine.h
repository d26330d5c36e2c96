/*
 * Stand-in for the native table engine (Apollo9.dll) and its server twin (ApolloInt9.dll).
 * Not the real product: a plain replacement written from the callers in src/, so that the
 * library runs on machines that lack the engine. Declarations shared by the stand-in's files.
 */
#ifndef ENGINE_H
#define ENGINE_H

#include <stdint.h>
#include <stdio.h>

/* Marks an entry point that the library calls; everything else stays hidden. */
#define API __attribute__((visibility("default")))

#define MAX_AREAS 255
#define MAX_ORDERS 50
#define MAX_RELATIONS 16
#define MAX_LOCKS 1024
#define PATH_LENGTH 1024

typedef struct
{
	char name[11];	/* upper case */
	char type;		/* C N F D L I M G */
	int length, decimals;
	int offset;		/* from the start of the record; byte 0 is the deletion flag */
} Field;

/* One order (an index tag): the index file keeps its definition, the keys live in memory. */
typedef struct
{
	char tag[11];
	char file[PATH_LENGTH];
	char *expression, *condition;	/* condition NULL when none */
	int unique, empty, descend;
	char keytype;		/* C N D L: the type of the key expression */
	int keylength;
	int count, capacity;
	int *recnos;		/* record numbers in key order */
	char **keys;		/* keys[i] belongs to recnos[i] */
} Order;

typedef struct
{
	int used;
	char alias[64];
	char path[PATH_LENGTH], memopath[PATH_LENGTH];
	FILE *file, *memo;	/* file is NULL between CreateNew and CreateExec */
	int mode;			/* ApolloOpenMode: 0 read-write, 1 read-only, 2 exclusive */
	int type;			/* ApolloTableType: 1 Ntx, 2 Fox, 3 Nsx, 4 Nsx_Dbt */
	int headerlength, recordlength, fieldcount;
	Field *fields;
	int reccount;
	unsigned char *record;	/* the current record, recordlength bytes, plain (decrypted) */
	int recno;			/* the current record; reccount + 1 past the end */
	int bof, eof, found;
	int maxfields;		/* the room in fields between CreateNew and CreateExec */
	char *filter;		/* SetFilter expression, NULL when none */
	unsigned char *query;	/* Query bitmap by record number, NULL when no query is active */
	int ryofilter;		/* active RYO filter handle, 0 when none */
	Order *orders[MAX_ORDERS];
	int ordercount, order;	/* order: the controlling order 1..ordercount, 0 for natural order */
	char *scope[2];		/* low and high, NULL when not set */
	int relationchild[MAX_RELATIONS];
	char *relationexpression[MAX_RELATIONS];
	int relationcount;
	int locks[MAX_LOCKS];
	int lockcount, filelocked;
	char password[64];
	int encrypted;
	int commitlevel;
} Area;

typedef struct
{
	int deleted, exact, softseek, century, dateformat, epoch, memoblocksize, translate,
		turboread, errorlevel, locktimeout, handles, gaugehook;
} Settings;

extern Area areas[MAX_AREAS + 1];	/* area 0 is never used */
extern int selected;				/* the selected area, 0 for none */
extern Settings settings;
Area *current(void);				/* the selected open area, or NULL */

/* A value of the expression evaluator. */
typedef struct
{
	char type;		/* 'C' text, 'N' number, 'D' date (text "YYYYMMDD", blank when empty), 'L' logical */
	double number;	/* N, and L as 0 or 1 */
	char *text;		/* C and D: malloc'd, owned by the value */
	int length;
} Value;
void value_free(Value *value);

/* dbf.c: tables, records, fields */
char *reply_text(const char *text);	/* a copy of text ("" for NULL) in a buffer of the engine's, for the sx_* text returns that the caller only reads */
void base_name(char *name, size_t size, const char *path);	/* the file name in path without its folder and extension */
Area *area_by_alias(const char *alias);	/* the first open area of that alias (case-insensitive), or NULL */
int area_open(const char *path, const char *alias, int mode, int type);	/* a free area, or 0 */
void area_close(Area *area);
int record_read(Area *area, int recno, unsigned char *buffer);		/* plain record; 0 when out of range */
int record_write(Area *area, int recno, const unsigned char *buffer);	/* encrypts where the table is encrypted */
void record_load(Area *area, int recno);	/* makes recno current (past the end: blank record, eof), then relation_sync */
int record_visible(Area *area, int recno, const unsigned char *buffer);	/* SetDeleted, then filter_visible */
Field *field_find(Area *area, const char *name);	/* case-insensitive; NULL when none */
void field_value(Area *area, const unsigned char *buffer, Field *field, Value *out);
int date_parse(const char *text, char *ymd);	/* text in the SetDateFormat form (two-digit years by SetEpoch), or YYYYMMDD, to "YYYYMMDD"; 0 when bad */
void date_format(const char *ymd, char *text);	/* "YYYYMMDD" to the SetDateFormat/SetCentury form */

/* expr.c: the xBase expression evaluator */
int expression_eval(Area *area, const unsigned char *buffer, int recno, const char *expression, Value *out);	/* 0, or -1 for a bad expression */
int expression_true(Area *area, const unsigned char *buffer, int recno, const char *expression);	/* 1 only for a logical true */
void descend_text(char *text, int length);	/* DESCEND() of text: the printable characters mirrored, so that it stays printable */

/* order.c: orders, filters, relations */
int filter_visible(Area *area, int recno, const unsigned char *buffer);	/* filter, query bitmap, RYO filter */
int order_sequence(Area *area, const int **recnos);	/* the records to walk, their count: the controlling order's within the scope, or NULL for file order (1 to reccount) */
void order_update(Area *area, int recno);	/* the keys follow a written or appended record */
void order_rebuild(Area *area);			/* after Pack, Zap, AppendFrom */
void order_close_all(Area *area);		/* frees orders, filter, query, scope, relations and the area's RYO filters */
void relation_sync(Area *area);			/* positions the related child areas after a move */

/* The sx_* entry points (dbf.c, order.c) as src/ApolloAPI.cs declares them; server.c and sql.c call them (IntPtr text returns are only read). */
void sx_AddDudenCollation(void);
void sx_AddEtecCollation(void);
const char *sx_Alias(short workArea);
void sx_Append(void);
void sx_AppendBlank(void);
short sx_AppendBlankEx(void);
short sx_AppendEx(void);
short sx_AppendFrom(const char *filename, short sourceType, const char *scopeExpr);
const char *sx_BaseDate(void);
const char *sx_BaseName(void);
int sx_BlobToFile(const char *fieldName, const char *filename);
int sx_Bof(void);
void sx_Close(void);
void sx_CloseIndexes(void);
void sx_Commit(void);
int sx_CommitLevel(int newLevel);
int sx_CopyFile(const char *toFileName);
int sx_CopyFileText(const char *cpTextFileName, short iFileType);
int sx_CopyStructure(const char *cpFilename, const char *cpAlias);
int sx_CopyStructureExtended(const char *cpFilename);
int sx_Count(void);
int sx_CreateExec(void);
void sx_CreateField(const char *cpName, const char *cpType, short iLength, short iDecimals);
int sx_CreateFrom(const char *cpFilename, const char *cpAlias, const char *cpStruFile, short iRdeType);
short sx_CreateNew(const char *cpFilename, const char *cpAlias, short iRdeType, short iNumFields);
short sx_CreateNewEx(const char *cpFilename, const char *cpAlias, short iRdeType, short iNumFields, int uiMode);
const char *sx_DBFilter(void);
void sx_DBRlockList(int *vpVar);
int sx_DbfDecrypt(void);
int sx_DbfEncrypt(void);
const char *sx_Decrypt(const char *cpBuffer, const char *cpPassword, int iBuffLen);
void sx_Delete(void);
int sx_Deleted(void);
const char *sx_Descend(const char *cpKeyString);
short sx_Empty(const char *cpFieldName);
const char *sx_Encrypt(const char *cpBuffer, const char *cpPassword, int iBuffLen);
int sx_Eof(void);
short sx_ErrorLevel(short iErrorLevel);
int sx_EvalLogical(const char *cpExpression);
double sx_EvalNumeric(const char *cpExpression);
const char *sx_EvalString(const char *cpExpression);
short sx_EvalTest(const char *cpExpression);
short sx_FieldCount(void);
short sx_FieldDecimals(const char *cpFieldName);
const char *sx_FieldName(short uiFieldNum);
short sx_FieldNum(const char *cpFieldName);
short sx_FieldOffset(const char *cpFieldName);
const char *sx_FieldType(const char *cpFieldName);
short sx_FieldWidth(const char *cpFieldName);
int sx_FilterAlias(const char *cpAliasName, const char *cpFieldName);
const char *sx_FilterDlg(int hwnd, const char *cpExpr, const char *cpCaption, short iHasIndexList);
int sx_Flock(void);
int sx_Found(void);
int sx_GetBitMap(const char *cpFieldName, int hwnd);
int sx_GetBlob(const char *cpFieldName, unsigned char *vpVar);
int sx_GetBlobLength(const char *cpFieldName);
const char *sx_GetByte(const char *cpFieldName);
int sx_GetDateFormat(void);
int sx_GetDateJulian(const char *cpFieldName);
const char *sx_GetDateString(const char *cpFieldName);
double sx_GetDouble(const char *cpFieldName);
short sx_GetInteger(const char *cpFieldName);
short sx_GetLogical(const char *cpFieldName);
int sx_GetLong(const char *cpFieldName);
const char *sx_GetMemo(const char *cpFieldName, short LineWidth);
int sx_GetQueryBit(int lRecNum);
void sx_GetRecord(unsigned char *cpRecord);
const char *sx_GetScope(short iWhichScope);
const char *sx_GetTrimString(const char *cpFieldName);
void sx_GetUDFPath(char *cpTagName, short uiMaxPathLen);
void sx_Go(int lRecNum);
void sx_GoBottom(void);
void sx_GoTop(void);
short sx_Index(const char *cpFilename, const char *cpExpr, short iOption, int bDescend, const char *cpCondition);
void sx_IndexClose(void);
const char *sx_IndexCondition(void);
int sx_IndexFlip(void);
const char *sx_IndexKey(void);
const char *sx_IndexKeyField(void);
const char *sx_IndexName(short iIndex);
short sx_IndexOpen(const char *cpFilename);
short sx_IndexOrd(void);
short sx_IndexTag(const char *cpFilename, const char *cpTagName, const char *cpExpr, short iOption, int bDescend, const char *cpCondition);
short sx_IndexType(void);
int sx_IsEncrypted(short iFileOrRec);
int sx_IsNull(const char *sFieldName);
int sx_KeyAdd(const char *cpTagName);
const char *sx_KeyData(void);
int sx_KeyDrop(const char *cpTagName);
short sx_KeyLength(void);
int sx_Locate(const char *cpExpression, short iDirection, int bContinue);
short sx_LockCount(void);
int sx_Locked(int lRecNum);
int sx_OrderRecNo(void);
void sx_Pack(void);
int sx_PutBlob(const char *cpFieldName, unsigned char *vpData, int lSize);
void sx_PutDateString(const char *cpFieldName, const char *vpData);
void sx_PutDouble(const char *cpFieldName, double vpData);
void sx_PutLogical(const char *cpFieldName, short vpData);
void sx_PutLong(const char *cpFieldName, int vpData);
void sx_PutMemo(const char *cpFieldName, const char *vpData);
void sx_PutRecord(unsigned char *cpRecord);
void sx_PutString(const char *cpFieldName, const char *vpData);
int sx_Query(const char *cpExpression);
int sx_QueryRecCount(void);
short sx_QueryTest(const char *cpExpression);
int sx_RYOFilterActivate(short iFilterHandle, short iintOperation);
short sx_RYOFilterCopy(void);
short sx_RYOFilterCreate(void);
int sx_RYOFilterDestroy(short iFilterHandle);
int sx_RYOFilterGetBit(short iFilterHandle, int lRecNo);
int sx_RYOFilterRestore(const char *cpFilename);
int sx_RYOFilterSave(short iFilterHandle, const char *cpFilename);
int sx_RYOFilterSetBit(short iFilterHandle, int lRecNo, short iOnOrOff);
int sx_RYOKeyAdd(const char *cpTagName, const char *cpKey);
int sx_RYOKeyDrop(const char *cpTagName);
int sx_RecCount(void);
int sx_RecNo(void);
int sx_RecSize(void);
void sx_Recall(void);
void sx_Reindex(void);
int sx_Rlock(int lRecNum);
int sx_Seek(const char *cpKeyValue);
short sx_SeekBin(const char *cpKeyValue, short iLength);
short sx_Select(short uiBaseArea);
void sx_SetCentury(short iValue);
short sx_SetCollationRule(short lRuleType, const char *cpSrcSymbSet, const char *cpDstSymbSet, short bResetPrev, short bOem, short lReserved);
void sx_SetDateFormat(short uiDateType);
void sx_SetDeleted(short uiDeleted);
short sx_SetEpoch(short iBaseYear);
void sx_SetExact(short uiOnOff);
void sx_SetFilter(const char *cpExpression);
void sx_SetGaugeHook(int hwndGauge);
short sx_SetHandles(short iNumHandles);
void sx_SetLockTimeout(short iSeconds);
void sx_SetMachineCollation(void);
short sx_SetMemoBlockSize(short iBlockSize);
short sx_SetOrder(short iIndex);
void sx_SetPassword(const char *cpEncodeKey);
void sx_SetQueryBit(int lRecNum, int bValue);
void sx_SetRelation(short uiChildArea, const char *cpKeyExpr);
int sx_SetScope(const char *cpLowVal, const char *cpHighVal);
void sx_SetSoftSeek(short uiOnOff);
void sx_SetSystemCollation(void);
void sx_SetTranslate(short uiOnOff);
void sx_SetTurboRead(short uiOnOff);
void sx_Skip(int lNumRecs);
int sx_SysProp(uint16_t uiOnOff, int vpData);
short sx_TagArea(const char *cpTagName);
const char *sx_TagName(short iIndex);
void sx_Unlock(int lRecNum);
short sx_Use(const char *cpFilename, const char *cpAlias, short iOpenMode, short iRdeType);
short sx_WorkArea(const char *cpAlias);
void sx_Zap(void);

#endif
