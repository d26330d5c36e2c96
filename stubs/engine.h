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
	FILE *file, *memo;
	int mode;			/* ApolloOpenMode: 0 read-write, 1 read-only, 2 exclusive */
	int type;			/* ApolloTableType: 1 Ntx, 2 Fox, 3 Nsx, 4 Nsx_Dbt */
	int headerlength, recordlength, fieldcount;
	Field *fields;
	int reccount;
	unsigned char *record;	/* the current record, recordlength bytes, plain (decrypted) */
	int recno;			/* the current record; reccount + 1 past the end */
	int bof, eof, found;
	int creating, maxfields;	/* between CreateNew and CreateExec */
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
int area_open(const char *path, const char *alias, int mode, int type);	/* a free area, or 0 */
void area_close(Area *area);
int record_read(Area *area, int recno, unsigned char *buffer);		/* plain record; 0 when out of range */
int record_write(Area *area, int recno, const unsigned char *buffer);	/* encrypts where the table is encrypted */
void record_load(Area *area, int recno);	/* makes recno current (past the end: blank record, eof), then relation_sync */
int record_visible(Area *area, int recno, const unsigned char *buffer);	/* SetDeleted, then filter_visible */
Field *field_find(Area *area, const char *name);	/* case-insensitive; NULL when none */
void field_value(Area *area, const unsigned char *buffer, Field *field, Value *out);
int date_parse(const char *text, char *ymd);	/* text in the SetDateFormat/SetCentury/SetEpoch form to "YYYYMMDD"; 0 when bad */
void date_format(const char *ymd, char *text);	/* "YYYYMMDD" to the SetDateFormat/SetCentury form */

/* expr.c: the xBase expression evaluator */
int expression_eval(Area *area, const unsigned char *buffer, int recno, const char *expression, Value *out);	/* 0, or -1 for a bad expression */
int expression_true(Area *area, const unsigned char *buffer, int recno, const char *expression);	/* 1 only for a logical true */

/* order.c: orders, filters, relations */
int filter_visible(Area *area, int recno, const unsigned char *buffer);	/* filter, query bitmap, RYO filter */
int order_sequence(Area *area, const int **recnos);	/* the controlling order's records within the scope (their count), or -1 in natural order */
void order_update(Area *area, int recno);	/* the keys follow a written or appended record */
void order_rebuild(Area *area);			/* after Pack, Zap, AppendFrom */
void order_close_all(Area *area);		/* frees orders, filter, query, scope and relations */
void relation_sync(Area *area);			/* positions the related child areas after a move */

#endif
