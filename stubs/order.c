/*
 * Stand-in for the native table engine (Apollo9.dll), not the real product: a plain replacement
 * written from the callers in src/. This file holds orders (index tags) and seek, scopes,
 * filters, queries, locate, the Eval* calls, roll-your-own filters, relations and collation.
 *
 * An index file is plain text that keeps the order definitions (tag, key, condition, options,
 * descend); the keys live in memory and are rebuilt when the file is opened. Keys are text:
 * character keys compare through the collation byte map, numeric keys compare as numbers,
 * dates as YYYYMMDD, logicals as T or F.
 */
#include <ctype.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include "engine.h"

#define MAX_RYO 256

typedef struct
{
	int used, area, size;	/* size: the highest record number the bitmap holds */
	unsigned char *bits;	/* by record number */
} Ryo;

static Ryo ryos[MAX_RYO];	/* handle 0 is never used */
static int querysize[MAX_AREAS + 1];
static unsigned char collation[256];
static int collationready;

static int area_number(Area *area)
{
	return (int)(area - areas);
}

/* ---- key comparison ---- */

static void collation_reset(void)
{
	int i;

	for(i = 0; i < 256; i++)
		collation[i] = i;
	collationready = 1;
}

/* Compares a and b through the collation map; n < 0 compares whole texts, else the first n bytes. */
static int text_compare(const char *a, const char *b, int n)
{
	const unsigned char *x = (const unsigned char *)a, *y = (const unsigned char *)b;
	int i;

	if(!collationready)
		collation_reset();
	for(i = 0; n < 0 || i < n; i++)
	{
		int c = (x[i] ? collation[x[i]] + 1 : 0) - (y[i] ? collation[y[i]] + 1 : 0);

		if(c)
			return c;
		if(!x[i])
			return 0;
	}
	return 0;
}

static int key_compare(Order *order, const char *a, const char *b)
{
	if(order->keytype == 'N')
	{
		double x = atof(a), y = atof(b);

		return (x > y) - (x < y);
	}
	return text_compare(a, b, -1);
}

static int rtrim_length(const char *text)
{
	int n = strlen(text);

	while(n > 0 && text[n - 1] == ' ')
		n--;
	return n;
}

/* Compares a key with sought text: a prefix of the key, or the whole key when exact. */
static int seek_compare(Order *order, const char *key, const char *text, int length, int exact)
{
	if(order->keytype == 'N')
		return key_compare(order, key, text);
	if(exact)
	{
		int a = rtrim_length(key), b = length < rtrim_length(text) ? length : rtrim_length(text);
		int c = text_compare(key, text, a < b ? a : b);

		return c ? c : (a > b) - (a < b);
	}
	return text_compare(key, text, length);
}

/* ---- orders ---- */

static Order *controlling(Area *area)
{
	if(!area || area->order < 1 || area->order > area->ordercount)
		return NULL;
	return area->orders[area->order - 1];
}

/* The number of the first order of that tag (its first 10 characters, any case), or 0. */
static int tag_number(Area *area, const char *tag)
{
	int i;

	for(i = 0; i < area->ordercount; i++)
		if(!strncasecmp(area->orders[i]->tag, tag, 10))
			return i + 1;
	return 0;
}

static Order *order_by_tag(Area *area, const char *tag)
{
	int n;

	if(!tag || !*tag)
		return controlling(area);
	n = tag_number(area, tag);
	return n ? area->orders[n - 1] : NULL;
}

static Order *order_by_number(Area *area, int number)
{
	if(!area)
		return NULL;
	if(number == 0)
		return controlling(area);
	if(number < 1 || number > area->ordercount)
		return NULL;
	return area->orders[number - 1];
}

static void order_clear(Order *order)
{
	int i;

	for(i = 0; i < order->count; i++)
		free(order->keys[i]);
	order->count = 0;
}

static void order_free(Order *order)
{
	order_clear(order);
	free(order->keys);
	free(order->recnos);
	free(order->expression);
	free(order->condition);
	free(order);
}

/* The key text of a value: numbers formatted to the key's width, dates YYYYMMDD, logicals T/F. */
static char *key_text(Area *area, Order *order, Value *value)
{
	char buffer[64];
	Field *field;

	if(value->type == 'C' || value->type == 'D')
		return strdup(value->text ? value->text : "");
	if(value->type == 'L')
		return strdup(value->number ? "T" : "F");
	field = field_find(area, order->expression);
	snprintf(buffer, sizeof buffer, "%*.*f", order->keylength, field ? field->decimals : 6, value->number);
	return strdup(buffer);
}

/* The key of a record for the order, or NULL when the record is not in it (condition false, bad key). */
static char *record_key(Area *area, Order *order, const unsigned char *buffer, int recno, int check)
{
	Value value;
	char *key;

	if(check && order->condition && !expression_true(area, buffer, recno, order->condition))
		return NULL;
	if(expression_eval(area, buffer, recno, order->expression, &value))
		return NULL;
	if(value.type != order->keytype)
	{
		value_free(&value);
		return NULL;
	}
	key = key_text(area, order, &value);
	value_free(&value);
	return key;
}

static int order_find(Order *order, int recno)
{
	int i;

	for(i = 0; i < order->count; i++)
		if(order->recnos[i] == recno)
			return i;
	return -1;
}

static void order_remove(Order *order, int i)
{
	free(order->keys[i]);
	memmove(order->keys + i, order->keys + i + 1, (order->count - i - 1) * sizeof(char *));
	memmove(order->recnos + i, order->recnos + i + 1, (order->count - i - 1) * sizeof(int));
	order->count--;
}

/* Ascending by key, then by record number; a descending order holds the reverse. */
static int entry_compare(Order *order, const char *key1, int recno1, const char *key2, int recno2)
{
	int c = key_compare(order, key1, key2);

	if(!c)
		c = (recno1 > recno2) - (recno1 < recno2);
	return order->descend ? -c : c;
}

/* Room for one more entry. */
static void order_reserve(Order *order)
{
	if(order->count == order->capacity)
	{
		order->capacity = order->capacity ? order->capacity * 2 : 64;
		order->keys = realloc(order->keys, order->capacity * sizeof(char *));
		order->recnos = realloc(order->recnos, order->capacity * sizeof(int));
	}
}

/* Inserts a key at its place; a unique order keeps only the first record of each key. */
static int order_insert(Order *order, int recno, char *key)
{
	int low = 0, high = order->count, i;

	if(order->unique)
		for(i = 0; i < order->count; i++)
			if(!key_compare(order, order->keys[i], key))
			{
				free(key);
				return 0;
			}
	while(low < high)
	{
		int middle = (low + high) / 2;

		if(entry_compare(order, order->keys[middle], order->recnos[middle], key, recno) < 0)
			low = middle + 1;
		else
			high = middle;
	}
	order_reserve(order);
	memmove(order->keys + low + 1, order->keys + low, (order->count - low) * sizeof(char *));
	memmove(order->recnos + low + 1, order->recnos + low, (order->count - low) * sizeof(int));
	order->keys[low] = key;
	order->recnos[low] = recno;
	order->count++;
	return 1;
}

typedef struct
{
	char *key;
	int recno;
} Entry;

static Order *sorting;

static int sort_compare(const void *a, const void *b)
{
	const Entry *x = a, *y = b;

	return entry_compare(sorting, x->key, x->recno, y->key, y->recno);
}

/* Puts the keys in order (after a build or a collation change). */
static void order_sort(Order *order)
{
	Entry *entries = malloc((order->count + 1) * sizeof(Entry));
	int i;

	for(i = 0; i < order->count; i++)
	{
		entries[i].key = order->keys[i];
		entries[i].recno = order->recnos[i];
	}
	sorting = order;
	qsort(entries, order->count, sizeof(Entry), sort_compare);
	for(i = 0; i < order->count; i++)
	{
		order->keys[i] = entries[i].key;
		order->recnos[i] = entries[i].recno;
	}
	free(entries);
}

/* Builds the keys of every record; an Empty order starts without keys. */
static void order_build(Area *area, Order *order)
{
	unsigned char *buffer = malloc(area->recordlength + 1);
	int recno, i, n;

	order_clear(order);
	for(recno = 1; !order->empty && recno <= area->reccount; recno++)
	{
		char *key;

		if(!record_read(area, recno, buffer) || !(key = record_key(area, order, buffer, recno, 1)))
			continue;
		order_reserve(order);
		order->keys[order->count] = key;
		order->recnos[order->count++] = recno;
	}
	free(buffer);
	order_sort(order);
	if(order->unique)
	{
		/* keep the first record of each key: equal keys are neighbours */
		for(i = n = 0; i < order->count; i++)
			if(n && !key_compare(order, order->keys[n - 1], order->keys[i]))
			{
				if(order->recnos[i] < order->recnos[n - 1])
					order->recnos[n - 1] = order->recnos[i];
				free(order->keys[i]);
			}
			else
			{
				order->keys[n] = order->keys[i];
				order->recnos[n++] = order->recnos[i];
			}
		order->count = n;
	}
}

/* A new order over the area's table, its key type and length taken from a blank record; NULL for a bad expression. */
static Order *order_new(Area *area, const char *file, const char *tag, const char *expression, const char *condition, int option, int descend)
{
	Order *order;
	unsigned char *blank;
	Value value;
	Field *field;
	int i, bad;

	if(!expression || !*expression || area->ordercount >= MAX_ORDERS)
		return NULL;
	blank = malloc(area->recordlength + 1);
	memset(blank, ' ', area->recordlength + 1);
	bad = expression_eval(area, blank, 0, expression, &value);
	if(!bad && condition && *condition)
	{
		Value check;

		bad = expression_eval(area, blank, 0, condition, &check) || check.type != 'L';
		value_free(&check);
	}
	free(blank);
	if(bad)
	{
		value_free(&value);
		return NULL;
	}
	order = calloc(1, sizeof(Order));
	snprintf(order->tag, sizeof order->tag, "%.10s", tag);
	for(i = 0; order->tag[i]; i++)
		order->tag[i] = toupper((unsigned char)order->tag[i]);
	snprintf(order->file, sizeof order->file, "%s", file);
	order->expression = strdup(expression);
	order->condition = condition && *condition ? strdup(condition) : NULL;
	order->unique = (option & 1) != 0;
	order->empty = (option & 2) != 0;
	order->descend = descend != 0;
	order->keytype = value.type;
	field = field_find(area, expression);
	if(value.type == 'N')
		order->keylength = field ? field->length : 20;
	else if(value.type == 'L')
		order->keylength = 1;
	else
		order->keylength = value.length;
	value_free(&value);
	order_build(area, order);
	for(i = 0; order->keytype == 'C' && i < order->count; i++)
		if((int)strlen(order->keys[i]) > order->keylength)
			order->keylength = strlen(order->keys[i]);
	return order;
}

/* The index file's path: beside the table when no folder is given, with an extension by table type. */
static void index_path(Area *area, const char *file, int compound, char *path)
{
	const char *slash = strrchr(file, '/'), *folder = strrchr(area->path, '/');
	static const char *extensions[2][5] = { { ".ntx", ".ntx", ".idx", ".nsx", ".nsx" }, { ".cdx", ".cdx", ".cdx", ".nsx", ".nsx" } };
	int type = area->type >= 0 && area->type <= 4 ? area->type : 0;

	if(!slash && folder)
		snprintf(path, PATH_LENGTH, "%.*s%s", (int)(folder - area->path + 1), area->path, file);
	else
		snprintf(path, PATH_LENGTH, "%s", file);
	if(!strchr(strrchr(path, '/') ? strrchr(path, '/') : path, '.') && strlen(path) + 5 < PATH_LENGTH)
		strcat(path, extensions[compound][type]);
}

static void index_write(const char *path, Order **orders, int count)
{
	FILE *file = fopen(path, "w");
	int i;

	if(!file)
		return;
	fprintf(file, "* Stand-in index file: order definitions; the keys are rebuilt when it is opened.\n");
	for(i = 0; i < count; i++)
	{
		fprintf(file, "TAG %s\nKEY %s\n", orders[i]->tag, orders[i]->expression);
		if(orders[i]->condition)
			fprintf(file, "FOR %s\n", orders[i]->condition);
		fprintf(file, "OPTIONS %d %d %d\n", orders[i]->unique, orders[i]->empty, orders[i]->descend);
	}
	fclose(file);
}

/* Reads the definitions of an index file into orders (without keys); the count, or -1 when the file is missing. */
static int index_read(const char *path, Order **orders)
{
	FILE *file = fopen(path, "r");
	char line[4096];
	int count = 0, length;
	Order *order = NULL;

	if(!file)
		return -1;
	while(fgets(line, sizeof line, file))
	{
		length = strlen(line);
		while(length > 0 && (line[length - 1] == '\n' || line[length - 1] == '\r'))
			line[--length] = 0;
		if(!strncmp(line, "TAG ", 4) && count < MAX_ORDERS)
		{
			order = orders[count++] = calloc(1, sizeof(Order));
			snprintf(order->tag, sizeof order->tag, "%.10s", line + 4);
			snprintf(order->file, sizeof order->file, "%s", path);
		}
		else if(order && !strncmp(line, "KEY ", 4))
			order->expression = strdup(line + 4);
		else if(order && !strncmp(line, "FOR ", 4))
			order->condition = strdup(line + 4);
		else if(order && !strncmp(line, "OPTIONS ", 8))
			sscanf(line + 8, "%d %d %d", &order->unique, &order->empty, &order->descend);
	}
	fclose(file);
	return count;
}

/* Closes the area's orders from a file (all of them when file is NULL). */
static void orders_close(Area *area, const char *file)
{
	int i, n = 0;
	Order *keep = controlling(area);

	for(i = 0; i < area->ordercount; i++)
		if(!file || !strcmp(area->orders[i]->file, file))
		{
			if(area->orders[i] == keep)
				keep = NULL;
			order_free(area->orders[i]);
		}
		else
			area->orders[n++] = area->orders[i];
	area->ordercount = n;
	area->order = 0;
	for(i = 0; keep && i < n; i++)
		if(area->orders[i] == keep)
			area->order = i + 1;
}

/* Opens the orders an index file defines; the number of the first, or 0. */
static int index_open(Area *area, const char *path)
{
	Order *read[MAX_ORDERS];
	int count = index_read(path, read), i, first = 0;

	if(count < 0)
		return 0;
	orders_close(area, path);
	for(i = 0; i < count; i++)
	{
		Order *order = read[i]->expression ? order_new(area, path, read[i]->tag, read[i]->expression, read[i]->condition,
			read[i]->unique | (read[i]->empty << 1), read[i]->descend) : NULL;

		order_free(read[i]);
		if(!order)
			continue;
		area->orders[area->ordercount++] = order;
		if(!first)
			first = area->ordercount;
	}
	if(first)
		area->order = first;
	return first;
}

/* Creates an order in a file (a compound file keeps its other tags), makes it controlling, returns its number. */
static short index_create(const char *file, const char *tag, const char *expression, short option, int descend, const char *condition, int compound)
{
	Area *area = current();
	Order *orders[MAX_ORDERS], *order;
	char path[PATH_LENGTH], name[PATH_LENGTH];
	int count = 0, i;

	if(!area || !file || !*file)
		return 0;
	index_path(area, file, compound, path);
	if(!compound)
	{
		const char *base = strrchr(path, '/') ? strrchr(path, '/') + 1 : path;

		snprintf(name, sizeof name, "%s", base);
		if(strchr(name, '.'))
			*strchr(name, '.') = 0;
		tag = name;
	}
	if(!tag || !*tag)
		return 0;
	order = order_new(area, path, tag, expression, condition, option, descend);
	if(!order)
		return 0;
	if(compound && (count = index_read(path, orders)) < 0)
		count = 0;
	for(i = 0; i < count && strcasecmp(orders[i]->tag, order->tag); i++)
		;
	if(i == MAX_ORDERS)
	{
		for(i = 0; i < count; i++)
			order_free(orders[i]);
		order_free(order);
		return 0;
	}
	if(i < count)
		order_free(orders[i]);
	else
		count++;
	orders[i] = order;
	index_write(path, orders, count);
	for(i = 0; i < count; i++)
		if(orders[i] != order)
			order_free(orders[i]);
	/* an order already open under this file and tag gives its place to the new one (order_new left room for one more) */
	for(i = 0; i < area->ordercount; i++)
		if(!strcmp(area->orders[i]->file, path) && (!compound || !strcasecmp(area->orders[i]->tag, order->tag)))
			break;
	if(i < area->ordercount)
		order_free(area->orders[i]);
	else
		area->ordercount++;
	area->orders[i] = order;
	area->order = i + 1;
	return i + 1;
}

/* Low <= key <= high, comparing the key's prefix of each bound's length. */
static int in_scope(Area *area, Order *order, const char *key)
{
	return (!area->scope[0] || seek_compare(order, key, area->scope[0], strlen(area->scope[0]), 0) >= 0)
		&& (!area->scope[1] || seek_compare(order, key, area->scope[1], strlen(area->scope[1]), 0) <= 0);
}

/* The range [first, last) of the order's entries inside the scope (entries in scope are contiguous). */
static void scope_range(Area *area, Order *order, int *first, int *last)
{
	int i = 0, j;

	while(i < order->count && !in_scope(area, order, order->keys[i]))
		i++;
	for(j = i; j < order->count && in_scope(area, order, order->keys[j]); j++)
		;
	*first = i;
	*last = j;
}

int order_sequence(Area *area, const int **recnos)
{
	Order *order = controlling(area);
	int first, last;

	if(!order)
	{
		*recnos = NULL;
		return area->reccount;
	}
	scope_range(area, order, &first, &last);
	*recnos = order->recnos + first;
	return last - first;
}

void order_update(Area *area, int recno)
{
	unsigned char *buffer;
	int i, at;

	if(!area->ordercount)
		return;
	buffer = malloc(area->recordlength + 1);
	if(record_read(area, recno, buffer))
		for(i = 0; i < area->ordercount; i++)
		{
			Order *order = area->orders[i];
			char *key;

			if(order->empty)
				continue;
			if((at = order_find(order, recno)) >= 0)
				order_remove(order, at);
			if((key = record_key(area, order, buffer, recno, 1)))
				order_insert(order, recno, key);
		}
	free(buffer);
}

void order_rebuild(Area *area)
{
	int i;

	for(i = 0; i < area->ordercount; i++)
		order_build(area, area->orders[i]);
}

/* Ends relation i of the area; the last one takes its place. */
static void relation_remove(Area *area, int i)
{
	free(area->relationexpression[i]);
	area->relationcount--;
	area->relationchild[i] = area->relationchild[area->relationcount];
	area->relationexpression[i] = area->relationexpression[area->relationcount];
}

void order_close_all(Area *area)
{
	int i, a;

	orders_close(area, NULL);
	free(area->filter);
	area->filter = NULL;
	free(area->query);
	area->query = NULL;
	querysize[area_number(area)] = 0;
	free(area->scope[0]);
	free(area->scope[1]);
	area->scope[0] = area->scope[1] = NULL;
	for(i = 0; i < area->relationcount; i++)
		free(area->relationexpression[i]);
	area->relationcount = 0;
	/* the relations into this area end with it, so a table opened there later is not moved */
	for(a = 1; a <= MAX_AREAS; a++)
		for(i = areas[a].relationcount - 1; i >= 0; i--)
			if(areas[a].relationchild[i] == area_number(area))
				relation_remove(&areas[a], i);
	area->ryofilter = 0;
	for(i = 1; i < MAX_RYO; i++)
		if(ryos[i].used && ryos[i].area == area_number(area))
		{
			free(ryos[i].bits);
			ryos[i].used = 0;
		}
}

/* ---- seek and relations ---- */

/* Positions on the first visible record whose key matches; on a miss eof, or with softseek the next key. */
static int order_seek(Area *area, const char *text, int length, int softseek)
{
	Order *order = controlling(area);
	unsigned char *buffer;
	char ymd[9];
	int first, last, i, c, land = 0, found = 0;

	if(!order)
	{
		area->found = 0;
		return 0;
	}
	if(order->keytype == 'D' && (strlen(text) != 8 || strspn(text, "0123456789") != 8) && date_parse(text, ymd))
	{
		text = ymd;
		length = 8;
	}
	if(length < 0 || length > (int)strlen(text))
		length = strlen(text);
	buffer = malloc(area->recordlength + 1);
	scope_range(area, order, &first, &last);
	for(i = first; i < last; i++)
	{
		c = seek_compare(order, order->keys[i], text, length, settings.exact);
		if(order->descend)
			c = -c;
		if(c < 0 || !record_read(area, order->recnos[i], buffer) || !record_visible(area, order->recnos[i], buffer))
			continue;
		found = c == 0;
		if(found || softseek)
			land = order->recnos[i];
		break;
	}
	free(buffer);
	record_load(area, land ? land : area->reccount + 1);
	area->found = found;
	return found;
}

void relation_sync(Area *area)
{
	static unsigned char syncing[MAX_AREAS + 1];	/* a relation never moves an area whose sync is under way */
	int i;

	syncing[area - areas] = 1;
	for(i = 0; i < area->relationcount; i++)
	{
		Area *child = &areas[area->relationchild[i]];
		Value value;
		char *key;

		if(!child->used || syncing[child - areas])
			continue;
		if(area->eof || expression_eval(area, area->record, area->recno, area->relationexpression[i], &value))
		{
			record_load(child, child->reccount + 1);
			child->found = 0;
			continue;
		}
		if(!controlling(child))
		{
			/* without an order the child goes to the record number */
			record_load(child, value.type == 'N' && value.number >= 1 ? (int)value.number : child->reccount + 1);
			child->found = !child->eof;
		}
		else
		{
			key = value.type == 'N' ? NULL : key_text(child, controlling(child), &value);
			if(!key)
			{
				char number[64];

				snprintf(number, sizeof number, "%.15g", value.number);
				key = strdup(number);
			}
			order_seek(child, key, -1, 0);
			free(key);
		}
		value_free(&value);
	}
	syncing[area - areas] = 0;
}

API int sx_Seek(const char *cpKeyValue)
{
	Area *area = current();

	return area ? order_seek(area, cpKeyValue ? cpKeyValue : "", -1, settings.softseek) : 0;
}

API short sx_SeekBin(const char *cpKeyValue, short iLength)
{
	Area *area = current();

	return area ? order_seek(area, cpKeyValue ? cpKeyValue : "", iLength, settings.softseek) : 0;
}

API int sx_Found(void)
{
	Area *area = current();

	return area ? area->found : 0;
}

API void sx_SetSoftSeek(short uiOnOff)
{
	settings.softseek = uiOnOff != 0;
}

API void sx_SetExact(short uiOnOff)
{
	settings.exact = uiOnOff != 0;
}

API void sx_SetRelation(short uiChildArea, const char *cpKeyExpr)
{
	Area *area = current();
	int i;

	if(!area || uiChildArea < 1 || uiChildArea > MAX_AREAS)
		return;
	for(i = 0; i < area->relationcount && area->relationchild[i] != uiChildArea; i++)
		;
	if(i < area->relationcount)
		relation_remove(area, i);
	if(!cpKeyExpr || !*cpKeyExpr || area->relationcount >= MAX_RELATIONS)
		return;
	area->relationchild[area->relationcount] = uiChildArea;
	area->relationexpression[area->relationcount++] = strdup(cpKeyExpr);
	relation_sync(area);
}

/* ---- order calls ---- */

API short sx_Index(const char *cpFilename, const char *cpExpr, short iOption, int bDescend, const char *cpCondition)
{
	return index_create(cpFilename, NULL, cpExpr, iOption, bDescend, cpCondition, 0);
}

API short sx_IndexTag(const char *cpFilename, const char *cpTagName, const char *cpExpr, short iOption, int bDescend, const char *cpCondition)
{
	return index_create(cpFilename, cpTagName, cpExpr, iOption, bDescend, cpCondition, 1);
}

API short sx_IndexOpen(const char *cpFilename)
{
	Area *area = current();
	char path[PATH_LENGTH];

	if(!area || !cpFilename || !*cpFilename)
		return 0;
	index_path(area, cpFilename, 0, path);
	if(!strchr(strrchr(cpFilename, '/') ? strrchr(cpFilename, '/') : cpFilename, '.'))
	{
		FILE *file = fopen(path, "r");

		if(file)
			fclose(file);
		else
			index_path(area, cpFilename, 1, path);
	}
	return index_open(area, path);
}

API void sx_IndexClose(void)
{
	Area *area = current();
	Order *order = controlling(area);
	char file[PATH_LENGTH];

	if(!order)
		return;
	strcpy(file, order->file);
	orders_close(area, file);
}

API void sx_CloseIndexes(void)
{
	Area *area = current();

	if(area)
		orders_close(area, NULL);
}

API void sx_Reindex(void)
{
	Area *area = current();

	if(area)
		order_rebuild(area);
}

API short sx_SetOrder(short iIndex)
{
	Area *area = current();
	int previous;

	if(!area)
		return 0;
	previous = area->order;
	if(iIndex >= 0 && iIndex <= area->ordercount)
		area->order = iIndex;
	return previous;
}

API short sx_IndexOrd(void)
{
	Area *area = current();

	return area ? area->order : 0;
}

API const char *sx_TagName(short iIndex)
{
	Order *order = order_by_number(current(), iIndex);

	return reply_text(order ? order->tag : "");
}

API short sx_TagArea(const char *cpTagName)
{
	Area *area = current();

	return area && cpTagName ? tag_number(area, cpTagName) : 0;
}

API const char *sx_IndexName(short iIndex)
{
	Order *order = order_by_number(current(), iIndex);

	return reply_text(order ? order->file : "");
}

API const char *sx_IndexKey(void)
{
	Order *order = controlling(current());

	return reply_text(order ? order->expression : "");
}

/* The fields the controlling key expression names, joined with "+". */
API const char *sx_IndexKeyField(void)
{
	Area *area = current();
	Order *order = controlling(area);
	char result[1024] = "", name[64];
	const char *p;
	int n;

	for(p = order ? order->expression : ""; *p; )
	{
		if(*p == '\'' || *p == '"')
		{
			const char *end = strchr(p + 1, *p);

			p = end ? end + 1 : p + strlen(p);
			continue;
		}
		if(!isalpha((unsigned char)*p) && *p != '_')
		{
			p++;
			continue;
		}
		for(n = 0; isalnum((unsigned char)*p) || *p == '_'; p++)
			if(n < (int)sizeof name - 1)
				name[n++] = toupper((unsigned char)*p);
		name[n] = 0;
		while(*p == ' ')
			p++;
		if(*p != '(' && field_find(area, name) && strlen(result) + n + 2 < sizeof result)
		{
			if(*result)
				strcat(result, "+");
			strcat(result, name);
		}
	}
	return reply_text(result);
}

API const char *sx_IndexCondition(void)
{
	Order *order = controlling(current());

	return reply_text(order && order->condition ? order->condition : "");
}

API short sx_IndexType(void)
{
	Order *order = controlling(current());

	if(!order)
		return 0;
	return order->condition ? (order->unique ? 4 : 3) : (order->unique ? 2 : 1);
}

API int sx_IndexFlip(void)
{
	Order *order = controlling(current());
	int i, j;

	if(!order)
		return 0;
	for(i = 0, j = order->count - 1; i < j; i++, j--)
	{
		char *key = order->keys[i];
		int recno = order->recnos[i];

		order->keys[i] = order->keys[j];
		order->recnos[i] = order->recnos[j];
		order->keys[j] = key;
		order->recnos[j] = recno;
	}
	order->descend = !order->descend;
	return 1;
}

API short sx_KeyLength(void)
{
	Order *order = controlling(current());

	return order ? order->keylength : 0;
}

API const char *sx_KeyData(void)
{
	Area *area = current();
	Order *order = controlling(area);
	char *key, *text;
	int at;

	if(!order || area->eof)
		return reply_text("");
	if((at = order_find(order, area->recno)) >= 0)
		return reply_text(order->keys[at]);
	key = record_key(area, order, area->record, area->recno, 0);
	text = reply_text(key);
	free(key);
	return text;
}

API int sx_OrderRecNo(void)
{
	Area *area = current();
	Order *order = controlling(area);

	return order && !area->eof ? order_find(order, area->recno) + 1 : 0;
}

/* Adds the current record to an order under a key (the record's own when key is NULL). */
static int key_add(const char *tag, const char *key)
{
	Area *area = current();
	Order *order = area ? order_by_tag(area, tag) : NULL;
	char *text;

	if(!order || area->eof || area->recno < 1 || order_find(order, area->recno) >= 0)
		return 0;
	text = key ? strdup(key) : record_key(area, order, area->record, area->recno, 0);
	return text ? order_insert(order, area->recno, text) : 0;
}

API int sx_KeyAdd(const char *cpTagName)
{
	return key_add(cpTagName, NULL);
}

API int sx_KeyDrop(const char *cpTagName)
{
	Area *area = current();
	Order *order = area ? order_by_tag(area, cpTagName) : NULL;
	int at;

	if(!order || (at = order_find(order, area->recno)) < 0)
		return 0;
	order_remove(order, at);
	return 1;
}

API int sx_RYOKeyAdd(const char *cpTagName, const char *cpKey)
{
	return cpKey ? key_add(cpTagName, cpKey) : 0;
}

API int sx_RYOKeyDrop(const char *cpTagName)
{
	return sx_KeyDrop(cpTagName);
}

API int sx_SetScope(const char *cpLowVal, const char *cpHighVal)
{
	Area *area = current();

	if(!area)
		return 0;
	free(area->scope[0]);
	free(area->scope[1]);
	area->scope[0] = cpLowVal && *cpLowVal ? strdup(cpLowVal) : NULL;
	area->scope[1] = cpHighVal && *cpHighVal ? strdup(cpHighVal) : NULL;
	return 1;
}

API const char *sx_GetScope(short iWhichScope)
{
	Area *area = current();

	return reply_text(area && (iWhichScope == 0 || iWhichScope == 1) ? area->scope[iWhichScope] : "");
}

/* As DESCEND() in expressions. */
API const char *sx_Descend(const char *cpKeyString)
{
	char *text = reply_text(cpKeyString);

	descend_text(text, strlen(text));
	return text;
}

/* ---- collation ---- */

/* Sorts every open order again under the new byte map. */
static void collation_changed(void)
{
	int a, i;

	for(a = 1; a <= MAX_AREAS; a++)
		for(i = 0; areas[a].used && i < areas[a].ordercount; i++)
			order_sort(areas[a].orders[i]);
}

API void sx_SetMachineCollation(void)
{
	collation_reset();
	collation_changed();
}

API void sx_SetSystemCollation(void)
{
	int i;

	collation_reset();
	for(i = 'a'; i <= 'z'; i++)
		collation[i] = toupper(i);
	collation_changed();
}

API short sx_SetCollationRule(short lRuleType, const char *cpSrcSymbSet, const char *cpDstSymbSet, short bResetPrev, short bOem, short lReserved)
{
	int i;

	if(!collationready || bResetPrev || lRuleType == 3)
		collation_reset();
	for(i = 0; lRuleType != 3 && cpSrcSymbSet && cpDstSymbSet && cpSrcSymbSet[i] && cpDstSymbSet[i]; i++)
		collation[(unsigned char)cpSrcSymbSet[i]] = collation[(unsigned char)cpDstSymbSet[i]];
	collation_changed();
	return 1;
}

API void sx_AddDudenCollation(void)
{
}

API void sx_AddEtecCollation(void)
{
}

/* ---- filters and queries ---- */

static Ryo *ryo_get(int handle)
{
	return handle > 0 && handle < MAX_RYO && ryos[handle].used ? &ryos[handle] : NULL;
}

static int ryo_bit(int handle, int recno)
{
	Ryo *ryo = ryo_get(handle);

	return ryo && recno >= 1 && recno <= ryo->size && ryo->bits[recno];
}

int filter_visible(Area *area, int recno, const unsigned char *buffer)
{
	if(area->filter && !expression_true(area, buffer, recno, area->filter))
		return 0;
	if(area->query && (recno < 1 || recno > querysize[area_number(area)] || !area->query[recno]))
		return 0;
	if(area->ryofilter && !ryo_bit(area->ryofilter, recno))
		return 0;
	return 1;
}

API void sx_SetFilter(const char *cpExpression)
{
	Area *area = current();

	if(!area)
		return;
	free(area->filter);
	area->filter = cpExpression && *cpExpression ? strdup(cpExpression) : NULL;
}

API const char *sx_DBFilter(void)
{
	Area *area = current();

	return reply_text(area && area->filter ? area->filter : "");
}

API const char *sx_FilterDlg(int hwnd, const char *cpExpr, const char *cpCaption, short iHasIndexList)
{
	return reply_text(cpExpr);
}

/* Shows the records whose field equals the same-named field of the other area's current record. */
API int sx_FilterAlias(const char *cpAliasName, const char *cpFieldName)
{
	Area *area = current(), *other = NULL;
	Field *field, *mine;
	Value value;
	char *filter;
	int i;

	for(i = 1; cpAliasName && i <= MAX_AREAS; i++)
		if(areas[i].used && !strcasecmp(areas[i].alias, cpAliasName))
			other = &areas[i];
	if(!area || !other || !cpFieldName || !(field = field_find(other, cpFieldName)) || !(mine = field_find(area, cpFieldName)))
		return 0;
	field_value(other, other->record, field, &value);
	filter = malloc(strlen(mine->name) + (value.text ? strlen(value.text) : 0) + 64);
	if(value.type == 'N')
		sprintf(filter, "%s = %.15g", mine->name, value.number);
	else if(value.type == 'L')
		sprintf(filter, value.number ? "%s" : ".NOT. %s", mine->name);
	else
	{
		/* text compares without its trailing blanks, as the two fields' widths may differ */
		char quote = strchr(value.text, '\'') ? '"' : '\'';

		sprintf(filter, "%s(%s) == %c%.*s%c", value.type == 'D' ? "DTOS" : "TRIM", mine->name, quote, rtrim_length(value.text), value.text, quote);
	}
	value_free(&value);
	free(area->filter);
	area->filter = filter;
	return 1;
}

API int sx_Query(const char *cpExpression)
{
	Area *area = current();
	unsigned char *buffer;
	int recno, count = 0;

	if(!area)
		return 0;
	free(area->query);
	area->query = NULL;
	querysize[area_number(area)] = 0;
	if(!cpExpression || !*cpExpression)
		return 0;
	area->query = calloc(area->reccount + 1, 1);
	querysize[area_number(area)] = area->reccount;
	buffer = malloc(area->recordlength + 1);
	for(recno = 1; recno <= area->reccount; recno++)
		if(record_read(area, recno, buffer) && expression_true(area, buffer, recno, cpExpression))
		{
			area->query[recno] = 1;
			count++;
		}
	free(buffer);
	return count;
}

API int sx_QueryRecCount(void)
{
	Area *area = current();
	int recno, count = 0;

	for(recno = 1; area && area->query && recno <= querysize[area_number(area)]; recno++)
		count += area->query[recno] != 0;
	return count;
}

/* An expression in upper case without its blanks, at most size - 1 characters. */
static void squeeze(const char *expression, char *out, int size)
{
	int n;

	for(n = 0; *expression && n < size - 1; expression++)
		if(*expression != ' ')
			out[n++] = toupper((unsigned char)*expression);
	out[n] = 0;
}

/* Full (2) when the expression is over the controlling order's key expression, else None (0). */
API short sx_QueryTest(const char *cpExpression)
{
	Area *area = current();
	Order *order = controlling(area);
	char a[4096], b[4096];
	Value value;

	if(!order || !cpExpression || expression_eval(area, area->record, area->recno, cpExpression, &value))
		return 0;
	value_free(&value);
	squeeze(cpExpression, a, sizeof a);
	squeeze(order->expression, b, sizeof b);
	return strstr(a, b) ? 2 : 0;
}

API int sx_GetQueryBit(int lRecNum)
{
	Area *area = current();

	return area && area->query && lRecNum >= 1 && lRecNum <= querysize[area_number(area)] ? area->query[lRecNum] : 0;
}

/* Grows a bitmap by record number to hold recno, the new bits off. */
static void bits_grow(unsigned char **bits, int *size, int recno)
{
	if(recno > *size)
	{
		*bits = realloc(*bits, recno + 1);
		memset(*bits + *size + 1, 0, recno - *size);
		*size = recno;
	}
}

/* Without a query, setting a bit starts one that shows every record. */
API void sx_SetQueryBit(int lRecNum, int bValue)
{
	Area *area = current();
	int *size;

	if(!area || lRecNum < 1)
		return;
	size = &querysize[area_number(area)];
	if(!area->query)
	{
		*size = area->reccount;
		area->query = malloc(*size + 1);
		memset(area->query, 1, *size + 1);
	}
	bits_grow(&area->query, size, lRecNum);
	area->query[lRecNum] = bValue != 0;
}

/* Finds the next record (in the navigation order) that is visible and matches. */
API int sx_Locate(const char *cpExpression, short iDirection, int bContinue)
{
	Area *area = current();
	const int *recnos;
	unsigned char *buffer;
	int count, i, at = -1, step = iDirection >= 0 ? 1 : -1, recno, result = 0;

	if(!area)
		return 0;
	count = order_sequence(area, &recnos);
	if(bContinue)
		for(i = 0; i < count && at < 0; i++)
			if((recnos ? recnos[i] : i + 1) == area->recno)
				at = i;
	i = bContinue && at >= 0 ? at + step : step > 0 ? 0 : count - 1;
	if(bContinue && at < 0 && area->eof)
		i = step > 0 ? count : count - 1;
	buffer = malloc(area->recordlength + 1);
	for(; i >= 0 && i < count; i += step)
	{
		recno = recnos ? recnos[i] : i + 1;
		if(record_read(area, recno, buffer) && record_visible(area, recno, buffer) && expression_true(area, buffer, recno, cpExpression))
		{
			result = recno;
			break;
		}
	}
	free(buffer);
	if(result)
		record_load(area, result);
	return result;
}

/* ---- evaluation on the current record ---- */

static int evaluate(const char *expression, Value *value)
{
	Area *area = current();

	return area ? expression_eval(area, area->record, area->recno, expression, value) : -1;
}

API int sx_EvalLogical(const char *cpExpression)
{
	Area *area = current();

	return area && expression_true(area, area->record, area->recno, cpExpression);
}

API double sx_EvalNumeric(const char *cpExpression)
{
	Value value;
	double result;

	if(evaluate(cpExpression, &value))
		return 0;
	result = value.type == 'N' ? value.number : 0;
	value_free(&value);
	return result;
}

API const char *sx_EvalString(const char *cpExpression)
{
	Value value;
	char buffer[64];
	const char *text;

	if(evaluate(cpExpression, &value))
		return reply_text("");
	if(value.type == 'N')
	{
		snprintf(buffer, sizeof buffer, "%.15g", value.number);
		text = reply_text(buffer);
	}
	else if(value.type == 'L')
		text = reply_text(value.number ? "T" : "F");
	else if(value.type == 'D')
	{
		date_format(value.text, buffer);
		text = reply_text(buffer);
	}
	else
		text = reply_text(value.text);
	value_free(&value);
	return text;
}

API short sx_EvalTest(const char *cpExpression)
{
	Value value;
	short type;

	if(evaluate(cpExpression, &value))
		return 0;
	type = value.type == 'C' ? 1 : value.type == 'N' ? 2 : value.type == 'L' ? 3 : value.type == 'D' ? 4 : 0;
	value_free(&value);
	return type;
}

/* ---- roll-your-own filters ---- */

static short ryo_new(Area *area, int size)
{
	int i;

	for(i = 1; i < MAX_RYO; i++)
		if(!ryos[i].used)
		{
			ryos[i].used = 1;
			ryos[i].area = area_number(area);
			ryos[i].size = size;
			ryos[i].bits = calloc(size + 1, 1);
			return i;
		}
	return 0;
}

API short sx_RYOFilterCreate(void)
{
	Area *area = current();
	short handle = area ? ryo_new(area, area->reccount) : 0;

	if(handle)
		memset(ryos[handle].bits + 1, 1, area->reccount);
	return handle;
}

/* A copy of the active filter, or else of which records are visible now. */
API short sx_RYOFilterCopy(void)
{
	Area *area = current();
	Ryo *active = area ? ryo_get(area->ryofilter) : NULL;
	unsigned char *buffer;
	short handle;
	int recno;

	if(!area || !(handle = ryo_new(area, active ? active->size : area->reccount)))
		return 0;
	if(active)
	{
		memcpy(ryos[handle].bits, active->bits, active->size + 1);
		return handle;
	}
	buffer = malloc(area->recordlength + 1);
	for(recno = 1; recno <= area->reccount; recno++)
		ryos[handle].bits[recno] = record_read(area, recno, buffer) && record_visible(area, recno, buffer);
	free(buffer);
	return handle;
}

API int sx_RYOFilterSetBit(short iFilterHandle, int lRecNo, short iOnOrOff)
{
	Ryo *ryo = ryo_get(iFilterHandle);

	if(!ryo || lRecNo < 1)
		return 0;
	bits_grow(&ryo->bits, &ryo->size, lRecNo);
	ryo->bits[lRecNo] = iOnOrOff != 0;
	return 1;
}

API int sx_RYOFilterGetBit(short iFilterHandle, int lRecNo)
{
	return ryo_bit(iFilterHandle, lRecNo);
}

/* New makes the filter the active one; the other operations combine it into the active one (or act as New when none is active). */
API int sx_RYOFilterActivate(short iFilterHandle, short iintOperation)
{
	Area *area = current();
	Ryo *ryo = ryo_get(iFilterHandle), *active;
	int recno, x, y, r;

	if(!area || !ryo || iintOperation < 1 || iintOperation > 7)
		return 0;
	active = ryo_get(area->ryofilter);
	if(iintOperation == 1 || !active)
	{
		area->ryofilter = iFilterHandle;
		return 1;
	}
	bits_grow(&active->bits, &active->size, ryo->size);
	for(recno = 1; recno <= active->size; recno++)
	{
		x = active->bits[recno];
		y = ryo_bit(iFilterHandle, recno);
		if(iintOperation >= 5)
			y = !y;
		r = iintOperation == 2 || iintOperation == 5 ? x && y : iintOperation == 3 || iintOperation == 6 ? x || y : x != y;
		active->bits[recno] = r;
	}
	return 1;
}

API int sx_RYOFilterSave(short iFilterHandle, const char *cpFilename)
{
	Ryo *ryo = ryo_get(iFilterHandle);
	FILE *file;
	int recno;

	if(!ryo || !cpFilename || !(file = fopen(cpFilename, "w")))
		return 0;
	fprintf(file, "RYO %d\n", ryo->size);
	for(recno = 1; recno <= ryo->size; recno++)
		fputc(ryo->bits[recno] ? '1' : '0', file);
	fputc('\n', file);
	return fclose(file) == 0;
}

/* Makes a new active filter from a saved one; returns its handle, 0 when the file is missing or bad. */
API int sx_RYOFilterRestore(const char *cpFilename)
{
	Area *area = current();
	FILE *file;
	int size, recno, c;
	short handle = 0;

	if(!area || !cpFilename || !(file = fopen(cpFilename, "r")))
		return 0;
	if(fscanf(file, "RYO %d\n", &size) == 1 && size >= 0 && (handle = ryo_new(area, size)))
	{
		for(recno = 1; recno <= size && (c = fgetc(file)) != EOF; recno++)
			ryos[handle].bits[recno] = c == '1';
		area->ryofilter = handle;
	}
	fclose(file);
	return handle;
}

API int sx_RYOFilterDestroy(short iFilterHandle)
{
	Ryo *ryo = ryo_get(iFilterHandle);
	int i;

	if(!ryo)
		return 0;
	for(i = 1; i <= MAX_AREAS; i++)
		if(areas[i].ryofilter == iFilterHandle)
			areas[i].ryofilter = 0;
	free(ryo->bits);
	ryo->used = 0;
	return 1;
}
