/*
 * Stand-in for the native engine's SQL queries (vs_sql_* of ApolloInt9.dll), not the real product:
 * a plain replacement written from the callers in src/. The SQL itself goes to SQLite: each run
 * loads the .dbf tables into a fresh in-memory database through the table engine, binds the
 * :name parameters, runs the statements, keeps a SELECT's rows for the cursor calls and writes
 * the rows that INSERT, UPDATE or DELETE changed back to the .dbf files.
 */
#include <ctype.h>
#include <dirent.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <unistd.h>
#include <sqlite3.h>
#include "engine.h"

/* A value: a parameter, or a cell of the result. */
typedef struct
{
	int type;			/* SQLITE_INTEGER, SQLITE_FLOAT, SQLITE_TEXT, SQLITE_BLOB or SQLITE_NULL */
	sqlite3_int64 integer;
	double number;
	char *data;			/* text or blob bytes with a NUL after them; numbers as text; NULL for SQL NULL */
	int size;
} Cell;

typedef struct
{
	char *name;			/* without the leading ':' */
	Cell value;
} Param;

typedef struct
{
	char *table, *alias, *password;
	int type;
} Entry;

/* A table loaded for a run: its area, which records it loaded and which rows the SQL changed. */
typedef struct
{
	char *name;
	int area, reccount;
	unsigned char *loaded;		/* by record number */
	sqlite3_int64 *changed;
	int changedcount;
} Loaded;

typedef struct
{
	int used;
	char *database, *sql;
	int tabletype, deleted, connection;
	Entry *tables;
	int tablecount;
	Param *params;
	int paramcount;
	Loaded *loaded;			/* during a run */
	int loadedcount;
	int columns, rows, row;	/* the result: rows x columns cells, row is the current one (0 based) */
	char **names;
	char *types;
	int *widths;
	Cell *cells;
} Query;

/* A fixed table, never moved: the runtime's finalizer thread may free a query while another is made. */
#define MAX_QUERIES 1024
static Query queries[MAX_QUERIES];

static Query *query(int id)
{
	return id > 0 && id <= MAX_QUERIES && queries[id - 1].used ? &queries[id - 1] : NULL;
}

static Cell *cell(int id, int no)
{
	Query *q = query(id);

	if(!q || no < 1 || no > q->columns || q->row >= q->rows)
	{
		return NULL;
	}
	return &q->cells[q->row * q->columns + no - 1];
}

static void set(char **to, const char *from)
{
	free(*to);
	*to = strdup(from ? from : "");
}

static void cell_free(Cell *c)
{
	free(c->data);
	memset(c, 0, sizeof *c);
}

static void result_free(Query *q)
{
	int i;

	for(i = 0; i < q->columns; i++)
	{
		free(q->names[i]);
	}
	for(i = 0; i < q->rows * q->columns; i++)
	{
		cell_free(&q->cells[i]);
	}
	free(q->names);
	free(q->types);
	free(q->widths);
	free(q->cells);
	q->names = NULL;
	q->types = NULL;
	q->widths = NULL;
	q->cells = NULL;
	q->columns = q->rows = q->row = 0;
}

API int vs_sql_InitQuery(void)
{
	int i;

	for(i = 0; i < MAX_QUERIES && queries[i].used; i++)
	{
	}
	if(i == MAX_QUERIES)
	{
		return 0;
	}
	memset(&queries[i], 0, sizeof *queries);
	queries[i].used = 1;
	queries[i].deleted = 1;
	return i + 1;
}

API void vs_sql_UnInitQuery(int QueryID)
{
	Query *q = query(QueryID);
	int i;

	if(!q)
	{
		return;
	}
	result_free(q);
	for(i = 0; i < q->tablecount; i++)
	{
		free(q->tables[i].table);
		free(q->tables[i].alias);
		free(q->tables[i].password);
	}
	for(i = 0; i < q->paramcount; i++)
	{
		free(q->params[i].name);
		cell_free(&q->params[i].value);
	}
	free(q->tables);
	free(q->params);
	free(q->database);
	free(q->sql);
	memset(q, 0, sizeof *q);
}

API void vs_sql_SetDatabaseName(int QueryID, const char *pVal)
{
	Query *q = query(QueryID);

	if(q)
	{
		set(&q->database, pVal);
	}
}

API void vs_sql_SetSQL(int QueryID, const char *cpCmdText)
{
	Query *q = query(QueryID);

	if(q)
	{
		set(&q->sql, cpCmdText);
	}
}

API void vs_sql_SetTableType(int QueryID, short iVal)
{
	Query *q = query(QueryID);

	if(q)
	{
		q->tabletype = iVal;
	}
}

API void vs_sql_SetDeleted(int QueryID, int Deleted)
{
	Query *q = query(QueryID);

	if(q)
	{
		q->deleted = Deleted != 0;
	}
}

API void vs_sql_SetApolloConnection(int QueryID, int ConnID)
{
	Query *q = query(QueryID);

	if(q)
	{
		q->connection = ConnID;
	}
}

API void vs_sql_AddTable(int QueryID, const char *pTableName, const char *pAlias, short pTableType,
	const char *Password, short bSetTranslate, const char *pIndexes)
{
	Query *q = query(QueryID);
	Entry *e;

	if(!q || !pTableName || !*pTableName)
	{
		return;
	}
	q->tables = realloc(q->tables, (q->tablecount + 1) * sizeof *q->tables);
	e = &q->tables[q->tablecount++];
	memset(e, 0, sizeof *e);
	set(&e->table, pTableName);
	set(&e->alias, pAlias);
	set(&e->password, Password);
	e->type = pTableType;
}

/* The parameter of that name (with or without the ':'), made empty; a new one when there is none. */
static Cell *param(int id, const char *name)
{
	Query *q = query(id);
	Param *p;
	int i;

	if(!q || !name)
	{
		return NULL;
	}
	if(*name == ':')
	{
		name++;
	}
	for(i = 0; i < q->paramcount && strcasecmp(q->params[i].name, name) != 0; i++)
	{
	}
	if(i == q->paramcount)
	{
		q->params = realloc(q->params, ++q->paramcount * sizeof *q->params);
		q->params[i].name = strdup(name);
		memset(&q->params[i].value, 0, sizeof(Cell));
	}
	p = &q->params[i];
	cell_free(&p->value);
	return &p->value;
}

static void param_data(Cell *c, int type, const void *data, int size)
{
	c->type = type;
	c->size = size;
	c->data = malloc(size + 1);
	memcpy(c->data, data, size);
	c->data[size] = 0;
}

API void vs_sql_SetParamString(int QueryID, const char *pName, const char *pVal)
{
	Cell *c = param(QueryID, pName);

	if(c)
	{
		param_data(c, SQLITE_TEXT, pVal ? pVal : "", pVal ? strlen(pVal) : 0);
	}
}

API void vs_sql_SetParamInteger(int QueryID, const char *pName, int pVal)
{
	Cell *c = param(QueryID, pName);

	if(c)
	{
		c->type = SQLITE_INTEGER;
		c->integer = pVal;
	}
}

API void vs_sql_SetParamBoolean(int QueryID, const char *pName, int bVal)
{
	vs_sql_SetParamInteger(QueryID, pName, bVal != 0);
}

API void vs_sql_SetParamFloat(int QueryID, const char *pName, double bVal)
{
	Cell *c = param(QueryID, pName);

	if(c)
	{
		c->type = SQLITE_FLOAT;
		c->number = bVal;
	}
}

/* The date YYYYMMDD is bound as the text 'YYYY-MM-DD' that the tables' dates are in SQL. */
API void vs_sql_SetParamDate(int QueryID, const char *pName, int64_t iVal)
{
	Cell *c = param(QueryID, pName);
	char date[32];

	if(c)
	{
		snprintf(date, sizeof date, "%04d-%02d-%02d", (int)(iVal / 10000), (int)(iVal / 100 % 100), (int)(iVal % 100));
		param_data(c, SQLITE_TEXT, date, strlen(date));
	}
}

API void vs_sql_SetParamBlob(int QueryID, const char *pName, unsigned char *pVal, int iSize)
{
	Cell *c = param(QueryID, pName);

	if(c)
	{
		param_data(c, SQLITE_BLOB, pVal, iSize);
	}
}

API void vs_sql_SetParamNull(int QueryID, const char *pName)
{
	Cell *c = param(QueryID, pName);

	if(c)
	{
		c->type = SQLITE_NULL;
	}
}

/* The SQL column type keeps the .dbf type and width: "TEXT C(10)", "REAL N(8,2)", ... */
static void decltype(Field *f, char *out, size_t size)
{
	const char *affinity;

	switch(f->type)
	{
	case 'N':
	case 'F':
		affinity = "REAL";
		break;
	case 'I':
	case 'L':
		affinity = "INTEGER";
		break;
	case 'B':
	case 'G':
		affinity = "BLOB";
		break;
	default:
		affinity = "TEXT";
		break;
	}
	snprintf(out, size, "%s %c(%d,%d)", affinity, f->type, f->length, f->decimals);
}

/* Binds a field of a record as its SQL value. */
static void bind_field(sqlite3_stmt *stmt, int i, Area *area, const unsigned char *buffer, Field *f)
{
	Value v;
	int n;

	field_value(area, buffer, f, &v);
	switch(f->type)
	{
	case 'N':
	case 'F':
		sqlite3_bind_double(stmt, i, v.number);
		break;
	case 'I':
	case 'L':
		sqlite3_bind_int64(stmt, i, (sqlite3_int64)v.number);
		break;
	case 'D':
		if(isdigit((unsigned char)v.text[0]))
		{
			char date[16];

			snprintf(date, sizeof date, "%.4s-%.2s-%.2s", v.text, v.text + 4, v.text + 6);
			sqlite3_bind_text(stmt, i, date, -1, SQLITE_TRANSIENT);
		}
		break;
	case 'B':
	case 'G':
		sqlite3_bind_blob(stmt, i, v.text, v.length, SQLITE_TRANSIENT);
		break;
	case 'M':
		sqlite3_bind_text(stmt, i, v.text, v.length, SQLITE_TRANSIENT);
		break;
	default:
		n = v.length;
		while(n > 0 && v.text[n - 1] == ' ')
		{
			n--;
		}
		sqlite3_bind_text(stmt, i, v.text, n, SQLITE_TRANSIENT);
		break;
	}
	value_free(&v);
}

static char *message(const char *format, const char *what)
{
	size_t n = strlen(format) + strlen(what) + 1;
	char *s = malloc(n);

	snprintf(s, n, format, what);
	return s;
}

/* Loads a .dbf file into the SQL table name; 0, or -1 with *err set. */
static int load(Query *q, sqlite3 *db, const char *path, const char *name, int type, const char *password, char **err)
{
	char *sql, *p, decl[64];
	sqlite3_stmt *stmt = NULL;
	unsigned char *buffer;
	Loaded *l;
	Area *area;
	int a, i, recno;

	a = area_open(path, "", 0, type);
	if(!a)
	{
		*err = message("Cannot open table %s", path);
		return -1;
	}
	area = &areas[a];
	if(password)
	{
		snprintf(area->password, sizeof area->password, "%s", password);
	}
	sql = malloc(64 + strlen(name) + area->fieldcount * 80);
	p = sql + sprintf(sql, "CREATE TABLE \"%s\" (", name);
	for(i = 0; i < area->fieldcount; i++)
	{
		decltype(&area->fields[i], decl, sizeof decl);
		p += sprintf(p, "%s\"%s\" %s", i ? ", " : "", area->fields[i].name, decl);
	}
	strcpy(p, ")");
	if(sqlite3_exec(db, sql, NULL, NULL, NULL) != SQLITE_OK)
	{
		*err = strdup(sqlite3_errmsg(db));
		free(sql);
		area_close(area);
		return -1;
	}
	q->loaded = realloc(q->loaded, (q->loadedcount + 1) * sizeof *q->loaded);
	l = &q->loaded[q->loadedcount++];
	memset(l, 0, sizeof *l);
	l->name = strdup(name);
	l->area = a;
	l->reccount = area->reccount;
	l->loaded = calloc(area->reccount + 1, 1);

	/* The row's rowid is the record number. */
	p = sql + sprintf(sql, "INSERT INTO \"%s\" (rowid", name);
	for(i = 0; i < area->fieldcount; i++)
	{
		p += sprintf(p, ", \"%s\"", area->fields[i].name);
	}
	p += sprintf(p, ") VALUES (?");
	for(i = 0; i < area->fieldcount; i++)
	{
		p += sprintf(p, ", ?");
	}
	strcpy(p, ")");
	sqlite3_prepare_v2(db, sql, -1, &stmt, NULL);
	free(sql);

	buffer = malloc(area->recordlength);
	sqlite3_exec(db, "BEGIN", NULL, NULL, NULL);
	for(recno = 1; recno <= area->reccount; recno++)
	{
		if(!record_read(area, recno, buffer) || (q->deleted && buffer[0] == '*'))
		{
			continue;
		}
		sqlite3_bind_int(stmt, 1, recno);
		for(i = 0; i < area->fieldcount; i++)
		{
			bind_field(stmt, i + 2, area, buffer, &area->fields[i]);
		}
		sqlite3_step(stmt);
		sqlite3_reset(stmt);
		sqlite3_clear_bindings(stmt);
		l->loaded[recno] = 1;
	}
	sqlite3_exec(db, "COMMIT", NULL, NULL, NULL);
	sqlite3_finalize(stmt);
	free(buffer);
	return 0;
}

static void join(char *path, const char *folder, const char *file)
{
	size_t n = strlen(folder);

	if(*file == '/' || n == 0)
	{
		snprintf(path, PATH_LENGTH, "%s", file);
	}
	else
	{
		snprintf(path, PATH_LENGTH, "%s%s%s", folder, folder[n - 1] == '/' ? "" : "/", file);
	}
}

static int dbf_name(const char *file)
{
	size_t n = strlen(file);

	return n > 4 && strcasecmp(file + n - 4, ".dbf") == 0;
}

/* A path whose file is missing takes the name of its folder's file that matches it in any case. */
static void any_case(char *path)
{
	char *slash = strrchr(path, '/');
	struct dirent *entry;
	DIR *dir;

	if(access(path, F_OK) == 0 || !slash)
	{
		return;
	}
	*slash = 0;
	dir = opendir(*path ? path : "/");
	*slash = '/';
	while(dir && (entry = readdir(dir)) != NULL)
	{
		if(strcasecmp(entry->d_name, slash + 1) == 0)
		{
			snprintf(slash + 1, PATH_LENGTH - (slash + 1 - path), "%s", entry->d_name);
			break;
		}
	}
	if(dir)
	{
		closedir(dir);
	}
}

/* Loads the added tables, or else every .dbf table of the database folder that opens. */
static int load_all(Query *q, sqlite3 *db, char **err)
{
	const char *folder = q->database && *q->database ? q->database : ".";
	char path[PATH_LENGTH], name[256];
	struct dirent *entry;
	DIR *dir;
	Entry *e;
	int i, rc = 0;

	for(i = 0; i < q->tablecount && rc == 0; i++)
	{
		e = &q->tables[i];
		join(path, folder, e->table);
		if(!dbf_name(path))
		{
			strncat(path, ".dbf", PATH_LENGTH - strlen(path) - 1);
		}
		any_case(path);
		if(*e->alias)
		{
			snprintf(name, sizeof name, "%s", e->alias);
		}
		else
		{
			base_name(name, sizeof name, path);
		}
		rc = load(q, db, path, name, e->type ? e->type : q->tabletype, e->password, err);
	}
	if(q->tablecount)
	{
		return rc;
	}
	dir = opendir(folder);
	if(!dir)
	{
		*err = message("Cannot read the database folder %s", folder);
		return -1;
	}
	while(rc == 0 && (entry = readdir(dir)) != NULL)
	{
		if(dbf_name(entry->d_name))
		{
			join(path, folder, entry->d_name);
			base_name(name, sizeof name, path);
			/* A table that cannot be loaded is left out: SQL that names it finds no such table. */
			if(load(q, db, path, name, q->tabletype, NULL, err) != 0)
			{
				free(*err);
				*err = NULL;
			}
		}
	}
	closedir(dir);
	return rc;
}

/* Update hook: notes the rows of the loaded tables that the SQL inserts, updates or deletes. */
static void changed(void *data, int op, const char *database, const char *table, sqlite3_int64 rowid)
{
	Query *q = data;
	Loaded *l;
	int i;

	for(i = 0; i < q->loadedcount; i++)
	{
		l = &q->loaded[i];
		if(strcmp(database, "main") == 0 && strcasecmp(l->name, table) == 0)
		{
			l->changed = realloc(l->changed, (l->changedcount + 1) * sizeof *l->changed);
			l->changed[l->changedcount++] = rowid;
		}
	}
}

/* Deletes row by row (no truncate optimization), so that the update hook sees every row. */
static int authorize(void *data, int action, const char *table, const char *b, const char *c, const char *d)
{
	return action == SQLITE_DELETE && table && strncasecmp(table, "sqlite_", 7) != 0 ? SQLITE_IGNORE : SQLITE_OK;
}

static void bind(Query *q, sqlite3_stmt *stmt)
{
	const char *name;
	Cell *c;
	int i, k;

	for(i = 1; i <= sqlite3_bind_parameter_count(stmt); i++)
	{
		name = sqlite3_bind_parameter_name(stmt, i);
		for(k = 0; name && k < q->paramcount; k++)
		{
			if(strcasecmp(q->params[k].name, name + 1) != 0)
			{
				continue;
			}
			c = &q->params[k].value;
			switch(c->type)
			{
			case SQLITE_INTEGER:
				sqlite3_bind_int64(stmt, i, c->integer);
				break;
			case SQLITE_FLOAT:
				sqlite3_bind_double(stmt, i, c->number);
				break;
			case SQLITE_TEXT:
				sqlite3_bind_text(stmt, i, c->data, c->size, SQLITE_STATIC);
				break;
			case SQLITE_BLOB:
				sqlite3_bind_blob(stmt, i, c->data, c->size, SQLITE_STATIC);
				break;
			default:
				sqlite3_bind_null(stmt, i);
				break;
			}
		}
	}
}

/* Copies the statement's rows out as the query's result; returns the last step's code. */
static int keep(Query *q, sqlite3_stmt *stmt)
{
	int n = sqlite3_column_count(stmt), capacity = 0, i, k, rc, width;
	const char *decl;
	char type;
	Cell *c;

	q->columns = n;
	q->names = calloc(n, sizeof *q->names);
	q->types = calloc(n, 1);
	q->widths = calloc(n, sizeof *q->widths);
	for(i = 0; i < n; i++)
	{
		q->names[i] = strdup(sqlite3_column_name(stmt, i));
		decl = sqlite3_column_decltype(stmt, i);
		if(decl && sscanf(decl, "%*s %c(%d", &type, &width) == 2 && strchr("CNFDLIMBG", type))
		{
			q->types[i] = type;
			q->widths[i] = width;
		}
	}
	while((rc = sqlite3_step(stmt)) == SQLITE_ROW)
	{
		if(q->rows == capacity)
		{
			capacity = capacity ? capacity * 2 : 16;
			q->cells = realloc(q->cells, capacity * n * sizeof *q->cells);
		}
		for(i = 0; i < n; i++)
		{
			c = &q->cells[q->rows * n + i];
			memset(c, 0, sizeof *c);
			c->type = sqlite3_column_type(stmt, i);
			if(c->type == SQLITE_NULL)
			{
				continue;
			}
			c->integer = sqlite3_column_int64(stmt, i);
			c->number = sqlite3_column_double(stmt, i);
			if(c->type == SQLITE_BLOB)
			{
				param_data(c, SQLITE_BLOB, sqlite3_column_blob(stmt, i), sqlite3_column_bytes(stmt, i));
			}
			else
			{
				param_data(c, c->type, sqlite3_column_text(stmt, i), sqlite3_column_bytes(stmt, i));
			}
		}
		q->rows++;
	}
	/*
	 * A computed column: I, N, B or C by its first value, N when one is real or past 32 bits;
	 * 10, 20, or the longest value wide.
	 */
	for(i = 0; i < n; i++)
	{
		if(q->types[i])
		{
			continue;
		}
		type = 0;
		width = 0;
		for(k = 0; k < q->rows; k++)
		{
			c = &q->cells[k * n + i];
			if(!type && c->type != SQLITE_NULL)
			{
				type = c->type == SQLITE_INTEGER ? 'I' : c->type == SQLITE_FLOAT ? 'N' : c->type == SQLITE_BLOB ? 'B' : 'C';
			}
			if(type == 'I' && (c->type == SQLITE_FLOAT || c->integer != (int32_t)c->integer))
			{
				type = 'N';
			}
			if(c->size > width)
			{
				width = c->size;
			}
		}
		q->types[i] = type ? type : 'C';
		q->widths[i] = q->types[i] == 'I' ? 10 : q->types[i] == 'N' ? 20 : width;
	}
	return rc;
}

static int truth(sqlite3_stmt *stmt, int i)
{
	const unsigned char *s;

	if(sqlite3_column_type(stmt, i) == SQLITE_TEXT)
	{
		s = sqlite3_column_text(stmt, i);
		return strchr("TtYy1", s[0]) != NULL && s[0];
	}
	return sqlite3_column_double(stmt, i) != 0;
}

/* The first eight digits of a date such as 'YYYY-MM-DD' as "YYYYMMDD"; 0 when there are fewer. */
static int date_digits(const char *text, char *ymd)
{
	int n = 0;

	for(; text && *text && n < 8; text++)
	{
		if(isdigit((unsigned char)*text))
		{
			ymd[n++] = *text;
		}
	}
	ymd[n] = 0;
	return n == 8;
}

/* Writes a row of the SQL table into the current record, field by field. */
static void put_row(Area *area, sqlite3_stmt *stmt, int appended)
{
	const unsigned char *s;
	char ymd[9];
	Field *f;
	Value v;
	int i, n, size;

	for(i = 0; i < area->fieldcount; i++)
	{
		f = &area->fields[i];
		switch(f->type)
		{
		case 'N':
		case 'F':
			sx_PutDouble(f->name, sqlite3_column_double(stmt, i));
			break;
		case 'I':
			sx_PutLong(f->name, sqlite3_column_int(stmt, i));
			break;
		case 'L':
			sx_PutLogical(f->name, truth(stmt, i));
			break;
		case 'D':
			/* YYYYMMDD, which the date parser takes whatever the date format */
			sx_PutDateString(f->name, date_digits((const char *)sqlite3_column_text(stmt, i), ymd) ? ymd : "");
			break;
		case 'M':
		case 'B':
		case 'G':
			/* Memo and blob data go to the side file only when they changed. */
			s = f->type == 'M' ? sqlite3_column_text(stmt, i) : sqlite3_column_blob(stmt, i);
			size = sqlite3_column_bytes(stmt, i);
			field_value(area, area->record, f, &v);
			n = appended ? size == 0 : v.length == size && (size == 0 || memcmp(v.text, s, size) == 0);
			value_free(&v);
			if(n)
			{
				break;
			}
			if(f->type == 'M')
			{
				sx_PutMemo(f->name, s ? (const char *)s : "");
			}
			else
			{
				sx_PutBlob(f->name, (unsigned char *)(s ? s : (const unsigned char *)""), size);
			}
			break;
		default:
			s = sqlite3_column_text(stmt, i);
			sx_PutString(f->name, s ? (const char *)s : "");
			break;
		}
	}
}

static int rowid_order(const void *a, const void *b)
{
	sqlite3_int64 x = *(const sqlite3_int64 *)a, y = *(const sqlite3_int64 *)b;

	return x < y ? -1 : x > y;
}

/*
 * Writes the changed rows back to their tables: a row loaded from record n updates record n,
 * a new row is appended, and a loaded row that is gone deletes its record.
 */
static void write_back(Query *q, sqlite3 *db)
{
	sqlite3_stmt *stmt;
	sqlite3_int64 rowid;
	char sql[300];
	Loaded *l;
	int saved = selected, i, k, old;

	for(i = 0; i < q->loadedcount; i++)
	{
		l = &q->loaded[i];
		if(!l->changedcount)
		{
			continue;
		}
		qsort(l->changed, l->changedcount, sizeof *l->changed, rowid_order);
		snprintf(sql, sizeof sql, "SELECT * FROM \"%s\" WHERE rowid = ?", l->name);
		if(sqlite3_prepare_v2(db, sql, -1, &stmt, NULL) != SQLITE_OK)
		{
			continue;
		}
		selected = l->area;
		for(k = 0; k < l->changedcount; k++)
		{
			rowid = l->changed[k];
			if(k > 0 && rowid == l->changed[k - 1])
			{
				continue;
			}
			old = rowid <= l->reccount && l->loaded[rowid];
			sqlite3_bind_int64(stmt, 1, rowid);
			if(sqlite3_step(stmt) == SQLITE_ROW)
			{
				if(old)
				{
					sx_Go((int)rowid);
				}
				else
				{
					sx_AppendBlank();
				}
				put_row(&areas[l->area], stmt, !old);
			}
			else if(old)
			{
				sx_Go((int)rowid);
				sx_Delete();
			}
			sqlite3_reset(stmt);
		}
		sqlite3_finalize(stmt);
		sx_Commit();
	}
	selected = saved;
}

/*
 * Loads the tables and runs the SQL; rows: keep the rows of a statement that returns them.
 * The files change only when every statement succeeds.
 */
static int run(Query *q, int rows, char **err)
{
	sqlite3_stmt *stmt;
	const char *tail;
	sqlite3 *db;
	int rc, before, changes = -1, i;

	result_free(q);
	sqlite3_open(":memory:", &db);
	if(load_all(q, db, err) == 0)
	{
		before = sqlite3_total_changes(db);
		sqlite3_update_hook(db, changed, q);
		sqlite3_set_authorizer(db, authorize, NULL);
		tail = q->sql ? q->sql : "";
		while(*tail && !*err)
		{
			stmt = NULL;
			if(sqlite3_prepare_v2(db, tail, -1, &stmt, &tail) != SQLITE_OK)
			{
				*err = strdup(sqlite3_errmsg(db));
				break;
			}
			if(!stmt)
			{
				continue;
			}
			bind(q, stmt);
			if(rows && sqlite3_column_count(stmt) > 0)
			{
				result_free(q);
				rc = keep(q, stmt);
			}
			else
			{
				while((rc = sqlite3_step(stmt)) == SQLITE_ROW)
				{
				}
			}
			if(rc != SQLITE_DONE)
			{
				*err = strdup(sqlite3_errmsg(db));
			}
			sqlite3_finalize(stmt);
		}
		changes = sqlite3_total_changes(db) - before;
		if(!*err)
		{
			write_back(q, db);
		}
	}
	for(i = 0; i < q->loadedcount; i++)
	{
		area_close(&areas[q->loaded[i].area]);
		free(q->loaded[i].name);
		free(q->loaded[i].loaded);
		free(q->loaded[i].changed);
	}
	free(q->loaded);
	q->loaded = NULL;
	q->loadedcount = 0;
	sqlite3_close(db);
	if(*err)
	{
		result_free(q);
		return -1;
	}
	return changes;
}

API int vs_sql_Open(int QueryID, char **ErrorMsg)
{
	Query *q = query(QueryID);

	*ErrorMsg = NULL;
	if(!q)
	{
		*ErrorMsg = strdup("Invalid query");
		return 0;
	}
	return run(q, 1, ErrorMsg) >= 0;
}

API int vs_sql_ExecSQL(int QueryID, char **ErrorMsg)
{
	Query *q = query(QueryID);

	*ErrorMsg = NULL;
	if(!q)
	{
		*ErrorMsg = strdup("Invalid query");
		return -1;
	}
	return run(q, 0, ErrorMsg);
}

API int vs_sql_Eof(int QueryID)
{
	Query *q = query(QueryID);

	return !q || q->row >= q->rows;
}

API void vs_sql_Next(int QueryID)
{
	Query *q = query(QueryID);

	if(q && q->row < q->rows)
	{
		q->row++;
	}
}

API int vs_sql_FieldCount(int QueryID)
{
	Query *q = query(QueryID);

	return q ? q->columns : 0;
}

/* Copies at most size-1 chars and a NUL; returns the text's full length. */
static int copy(char *buffer, int size, const char *text, int length)
{
	int n = length < size - 1 ? length : size - 1;

	if(size > 0)
	{
		memcpy(buffer, text, n > 0 ? n : 0);
		buffer[n > 0 ? n : 0] = 0;
	}
	return length;
}

API int vs_sql_FieldName(int QueryID, int No, char *strPtr, int iStrLen)
{
	Query *q = query(QueryID);
	const char *name = q && No >= 1 && No <= q->columns ? q->names[No - 1] : "";

	return copy(strPtr, iStrLen, name, strlen(name));
}

API int vs_sql_FieldType(int QueryID, int No, char *strPtr)
{
	Query *q = query(QueryID);

	strPtr[0] = q && No >= 1 && No <= q->columns ? q->types[No - 1] : 'C';
	strPtr[1] = 0;
	return strPtr[0];
}

API int vs_sql_FieldWidth(int QueryID, int No)
{
	Query *q = query(QueryID);

	return q && No >= 1 && No <= q->columns ? q->widths[No - 1] : 0;
}

/* The current row's value as text, or -1 for SQL NULL. */
API int vs_sql_GetString(int QueryID, int FieldNo, char *Value, int Len)
{
	Cell *c = cell(QueryID, FieldNo);

	if(!c || c->type == SQLITE_NULL)
	{
		copy(Value, Len, "", 0);
		return -1;
	}
	return copy(Value, Len, c->data, c->size);
}

API int vs_sql_GetMemo(int QueryID, int FieldNo, char *memPtr, int iMemoLen)
{
	return vs_sql_GetString(QueryID, FieldNo, memPtr, iMemoLen);
}

API int vs_sql_GetInteger(int QueryID, int FieldNo)
{
	Cell *c = cell(QueryID, FieldNo);

	return c ? (int)c->integer : 0;
}

API double vs_sql_GetDouble(int QueryID, int FieldNo)
{
	Cell *c = cell(QueryID, FieldNo);

	return c ? c->number : 0;
}

API int vs_sql_GetBoolean(int QueryID, int FieldNo)
{
	Cell *c = cell(QueryID, FieldNo);

	if(!c || c->type == SQLITE_NULL)
	{
		return 0;
	}
	if(c->type == SQLITE_TEXT)
	{
		return c->data[0] && strchr("TtYy1", c->data[0]) != NULL;
	}
	return c->number != 0;
}

/* The date as the number YYYYMMDD from 'YYYY-MM-DD' (or YYYYMMDD); 0 when empty or NULL. */
API int64_t vs_sql_GetDate(int QueryID, int FieldNo)
{
	Cell *c = cell(QueryID, FieldNo);
	char ymd[9];

	return date_digits(c ? c->data : NULL, ymd) ? atoll(ymd) : 0;
}

API int vs_sql_GetBlobLength(int QueryID, int FieldNo)
{
	Cell *c = cell(QueryID, FieldNo);

	return c && c->type != SQLITE_NULL ? c->size : 0;
}

API int vs_sql_GetBlob(int QueryID, int FieldNo, unsigned char *Buffer, int Size)
{
	Cell *c = cell(QueryID, FieldNo);
	int n = c && c->type != SQLITE_NULL ? c->size : 0;

	if(n > Size)
	{
		n = Size;
	}
	if(n > 0)
	{
		memcpy(Buffer, c->data, n);
	}
	return n;
}
