/*
 * Stand-in for the native table engine (Apollo9.dll): work areas, .dbf tables and their memo files,
 * records and field values, navigation, copies, locks, encryption and settings.
 * Not the real product: a plain replacement written from the callers in src/.
 */
#include <ctype.h>
#include <limits.h>
#include <math.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>
#include <unistd.h>
#include "engine.h"

Area areas[MAX_AREAS + 1];
int selected;
Settings settings = { 0, 0, 0, 0, 0, 1900, 64, 0, 0, 1, 0, 20, 0 };

#define SYSPROPS 64
static int propcodes[SYSPROPS], propvalues[SYSPROPS], propcount;

Area *current(void)
{
	if(selected < 1 || selected > MAX_AREAS || !areas[selected].used)
		return NULL;
	return &areas[selected];
}

/* The selected area with an open table (not one between CreateNew and CreateExec). */
static Area *table(void)
{
	Area *area = current();
	return area && area->file ? area : NULL;
}

/* Text returned to the caller, who only reads it before the next call. */
char *reply_text(const char *text)
{
	static char *buffers[4];
	static size_t sizes[4];
	static int next;
	size_t length = text ? strlen(text) : 0;
	int i = next;

	next = (next + 1) % 4;
	if(sizes[i] < length + 1)
	{
		buffers[i] = realloc(buffers[i], length + 1);
		sizes[i] = length + 1;
	}
	memcpy(buffers[i], text ? text : "", length + 1);
	return buffers[i];
}

void base_name(char *name, size_t size, const char *path)
{
	const char *base = strrchr(path, '/');
	char *dot;

	snprintf(name, size, "%s", base ? base + 1 : path);
	dot = strrchr(name, '.');
	if(dot)
		*dot = 0;
}

static void put16(unsigned char *p, int v)
{
	p[0] = v & 0xFF;
	p[1] = (v >> 8) & 0xFF;
}

static void put32(unsigned char *p, uint32_t v)
{
	p[0] = v & 0xFF;
	p[1] = (v >> 8) & 0xFF;
	p[2] = (v >> 16) & 0xFF;
	p[3] = (v >> 24) & 0xFF;
}

static uint32_t get32(const unsigned char *p)
{
	return p[0] | (p[1] << 8) | (p[2] << 16) | ((uint32_t)p[3] << 24);
}

static void put32be(unsigned char *p, uint32_t v)
{
	p[0] = (v >> 24) & 0xFF;
	p[1] = (v >> 16) & 0xFF;
	p[2] = (v >> 8) & 0xFF;
	p[3] = v & 0xFF;
}

static uint32_t get32be(const unsigned char *p)
{
	return ((uint32_t)p[0] << 24) | (p[1] << 16) | (p[2] << 8) | p[3];
}

static int readat(FILE *file, long offset, void *buffer, size_t length)
{
	return fseek(file, offset, SEEK_SET) == 0 && fread(buffer, 1, length, file) == length;
}

static int writeat(FILE *file, long offset, const void *buffer, size_t length)
{
	return fseek(file, offset, SEEK_SET) == 0 && fwrite(buffer, 1, length, file) == length;
}

static void trim_right(char *text)
{
	size_t n = strlen(text);
	while(n > 0 && text[n - 1] == ' ')
		text[--n] = 0;
}

static char *trim(char *text)
{
	trim_right(text);
	while(*text == ' ')
		text++;
	return text;
}

/* ---------------------------------------------------------------- dates */

static int leap(int y)
{
	return (y % 4 == 0 && y % 100 != 0) || y % 400 == 0;
}

static int days_in_month(int y, int m)
{
	static const int days[] = { 31, 28, 31, 30, 31, 30, 31, 31, 30, 31, 30, 31 };
	return m == 2 && leap(y) ? 29 : days[m - 1];
}

static int date_valid(int y, int m, int d)
{
	return y >= 1 && y <= 9999 && m >= 1 && m <= 12 && d >= 1 && d <= days_in_month(y, m);
}

/* The order of the parts: 0 month-day-year, 1 year-month-day, 2 day-month-year; and the separator. */
static int date_order(char *separator)
{
	switch(settings.dateformat)
	{
		case 1: *separator = '.'; return 1;
		case 2: case 3: case 6: *separator = '/'; return 2;
		case 4: *separator = '.'; return 2;
		case 5: *separator = '-'; return 2;
		default: *separator = '/'; return 0;
	}
}

void date_format(const char *ymd, char *text)
{
	char separator, year[5], month[3], day[3];
	int order = date_order(&separator), blank = 1, i;
	const char *parts[3];

	for(i = 0; i < 8 && ymd[i]; i++)
		if(ymd[i] != ' ')
			blank = 0;
	if(blank || strlen(ymd) < 8)
	{
		memcpy(year, "    ", 5);
		memcpy(month, "  ", 3);
		memcpy(day, "  ", 3);
	}
	else
	{
		memcpy(year, ymd, 4);
		year[4] = 0;
		memcpy(month, ymd + 4, 2);
		month[2] = 0;
		memcpy(day, ymd + 6, 2);
		day[2] = 0;
	}
	const char *y = settings.century ? year : year + 2;
	if(order == 0)
	{
		parts[0] = month; parts[1] = day; parts[2] = y;
	}
	else if(order == 1)
	{
		parts[0] = y; parts[1] = month; parts[2] = day;
	}
	else
	{
		parts[0] = day; parts[1] = month; parts[2] = y;
	}
	sprintf(text, "%s%c%s%c%s", parts[0], separator, parts[1], separator, parts[2]);
}

int date_parse(const char *text, char *ymd)
{
	char separator;
	int order = date_order(&separator), numbers[3], digits[3], count = 0, y, m, d;
	const char *p = text;

	while(*p == ' ')
		p++;
	if(strlen(p) >= 8 && strspn(p, "0123456789") == 8 && (p[8] == 0 || p[8] == ' '))
	{
		y = (p[0] - '0') * 1000 + (p[1] - '0') * 100 + (p[2] - '0') * 10 + (p[3] - '0');
		m = (p[4] - '0') * 10 + (p[5] - '0');
		d = (p[6] - '0') * 10 + (p[7] - '0');
	}
	else
	{
		while(*p && count < 3)
		{
			if(isdigit((unsigned char)*p))
			{
				numbers[count] = 0;
				digits[count] = 0;
				while(isdigit((unsigned char)*p) && digits[count] < 5)
				{
					numbers[count] = numbers[count] * 10 + (*p++ - '0');
					digits[count]++;
				}
				count++;
			}
			else
				p++;
		}
		if(count < 3)
			return 0;
		int yi = order == 1 ? 0 : 2;
		y = numbers[yi];
		m = numbers[order == 0 ? 0 : 1];
		d = numbers[order == 2 ? 0 : order == 1 ? 2 : 1];
		if(digits[yi] <= 2)
		{
			y += settings.epoch / 100 * 100;
			if(y < settings.epoch)
				y += 100;
		}
	}
	if(!date_valid(y, m, d))
		return 0;
	sprintf(ymd, "%04d%02d%02d", y, m, d);
	return 1;
}

static int julian(const char *ymd)
{
	int y, m, d, a;
	if(sscanf(ymd, "%4d%2d%2d", &y, &m, &d) != 3 || !date_valid(y, m, d))
		return 0;
	a = (14 - m) / 12;
	y = y + 4800 - a;
	m = m + 12 * a - 3;
	return d + (153 * m + 2) / 5 + 365 * y + y / 4 - y / 100 + y / 400 - 32045;
}

static void today(unsigned char *yymmdd)
{
	time_t now = time(NULL);
	struct tm *tm = localtime(&now);
	yymmdd[0] = tm->tm_year;
	yymmdd[1] = tm->tm_mon + 1;
	yymmdd[2] = tm->tm_mday;
}

/* ---------------------------------------------------------------- table files */

/* A field whose data lives in the memo file. */
static int memo_field(const Field *field)
{
	return field->type == 'M' || field->type == 'G';
}

static int memo_type(const Field *fields, int count)
{
	int i;
	for(i = 0; i < count; i++)
		if(memo_field(&fields[i]))
			return 1;
	return 0;
}

/* The memo file beside a table: .fpt for Fox tables, .dbt otherwise, in the case of the extension. */
static void memo_path(const char *path, int type, char *out)
{
	const char *slash = strrchr(path, '/'), *dot = strrchr(path, '.');
	int upper;

	if(!dot || (slash && dot < slash))
		dot = path + strlen(path);
	upper = dot[0] && isupper((unsigned char)dot[1]);
	snprintf(out, PATH_LENGTH, "%.*s%s", (int)(dot - path), path,
		type == 2 ? (upper ? ".FPT" : ".fpt") : (upper ? ".DBT" : ".dbt"));
}

static int memo_is_fpt(const Area *area)
{
	size_t n = strlen(area->memopath);
	return n > 4 && strcasecmp(area->memopath + n - 4, ".fpt") == 0;
}

static void write_memo_header(FILE *memo, int fpt, uint32_t next, int blocksize)
{
	unsigned char header[512];
	memset(header, 0, sizeof header);
	if(fpt)
	{
		put32be(header, next);
		header[6] = (blocksize >> 8) & 0xFF;
		header[7] = blocksize & 0xFF;
	}
	else
	{
		put32(header, next);
		put16(header + 20, blocksize);
	}
	writeat(memo, 0, header, sizeof header);
}

static int memo_blocksize(const Area *area, uint32_t *next)
{
	unsigned char header[24];
	int size;
	if(!area->memo || !readat(area->memo, 0, header, sizeof header))
		return 0;
	if(memo_is_fpt(area))
	{
		*next = get32be(header);
		size = (header[6] << 8) | header[7];
	}
	else
	{
		*next = get32(header);
		size = header[20] | (header[21] << 8);
	}
	return size > 0 ? size : 512;
}

/* Writes an empty table: header, field descriptors, terminator, end mark; and its memo file. */
static int write_table(const char *path, const Field *fields, int count, int type)
{
	unsigned char header[32], descriptor[32];
	int i, length = 1, memo = memo_type(fields, count);
	FILE *file;

	if(!path || !*path || count < 1)
		return 0;
	for(i = 0; i < count; i++)
		length += fields[i].length;
	file = fopen(path, "wb");
	if(!file)
		return 0;
	memset(header, 0, sizeof header);
	header[0] = memo ? (type == 2 ? 0xF5 : 0x83) : 0x03;
	today(header + 1);
	put16(header + 8, 32 + 32 * count + 1);
	put16(header + 10, length);
	fwrite(header, 1, 32, file);
	length = 1;
	for(i = 0; i < count; i++)
	{
		memset(descriptor, 0, sizeof descriptor);
		strncpy((char *)descriptor, fields[i].name, 10);
		descriptor[11] = fields[i].type;
		put32(descriptor + 12, length);
		descriptor[16] = fields[i].length & 0xFF;
		descriptor[17] = fields[i].type == 'C' ? (fields[i].length >> 8) & 0xFF : fields[i].decimals;
		fwrite(descriptor, 1, 32, file);
		length += fields[i].length;
	}
	fputc(0x0D, file);
	fputc(0x1A, file);
	if(fclose(file) != 0)
		return 0;
	if(memo)
	{
		char memopath[PATH_LENGTH];
		int blocksize = settings.memoblocksize > 0 ? settings.memoblocksize : 64;
		memo_path(path, type, memopath);
		file = fopen(memopath, "wb");
		if(!file)
			return 0;
		write_memo_header(file, type == 2, (512 + blocksize - 1) / blocksize, blocksize);
		if(fclose(file) != 0)
			return 0;
	}
	return 1;
}

static void write_header_counts(Area *area)
{
	unsigned char bytes[7];
	today(bytes);
	put32(bytes + 3, area->reccount);
	writeat(area->file, 1, bytes, sizeof bytes);
}

static void refresh_count(Area *area)
{
	unsigned char bytes[4];
	if(readat(area->file, 4, bytes, 4))
		area->reccount = get32(bytes);
}

static void free_area(Area *area)
{
	if(area->file)
		fclose(area->file);
	if(area->memo)
		fclose(area->memo);
	free(area->fields);
	free(area->record);
	memset(area, 0, sizeof *area);
}

/* Opens a table in area number n. */
static int open_in(int n, const char *path, const char *alias, int mode, int type)
{
	Area *area = &areas[n];
	unsigned char header[32], descriptor[32];
	char full[PATH_MAX];
	int i, offset = 1;
	long size;

	if(!path || !realpath(path, full) || strlen(full) >= PATH_LENGTH)
		return 0;
	for(i = 1; i <= MAX_AREAS; i++)
		if(i != n && areas[i].used && areas[i].file && strcmp(areas[i].path, full) == 0 && (mode == 2 || areas[i].mode == 2))
			return 0;
	memset(area, 0, sizeof *area);
	area->file = fopen(full, mode == 1 ? "rb" : "r+b");
	if(!area->file)
		return 0;
	setvbuf(area->file, NULL, _IONBF, 0);
	if(!readat(area->file, 0, header, 32))
	{
		free_area(area);
		return 0;
	}
	area->headerlength = header[8] | (header[9] << 8);
	area->recordlength = header[10] | (header[11] << 8);
	area->reccount = get32(header + 4);
	area->encrypted = header[15] != 0;
	if(area->headerlength < 33 || area->recordlength < 1)
	{
		free_area(area);
		return 0;
	}
	area->fields = calloc((area->headerlength - 32) / 32 + 1, sizeof(Field));
	for(i = 0; 32 + 32 * (i + 1) <= area->headerlength; i++)
	{
		if(!readat(area->file, 32 + 32 * i, descriptor, 32) || descriptor[0] == 0x0D)
			break;
		Field *field = &area->fields[area->fieldcount++];
		memcpy(field->name, descriptor, 10);
		field->name[10] = 0;
		field->type = toupper(descriptor[11]);
		field->length = descriptor[16];
		field->decimals = descriptor[17];
		if(field->type == 'C')
		{
			field->length |= descriptor[17] << 8;
			field->decimals = 0;
		}
		field->offset = offset;
		offset += field->length;
	}
	fseek(area->file, 0, SEEK_END);
	size = ftell(area->file);
	if(area->reccount > (size - area->headerlength) / area->recordlength)
		area->reccount = (size - area->headerlength) / area->recordlength;
	if(memo_type(area->fields, area->fieldcount))
	{
		memo_path(full, type, area->memopath);
		if(access(area->memopath, F_OK) != 0)
			memo_path(full, type == 2 ? 1 : 2, area->memopath);
		area->memo = fopen(area->memopath, mode == 1 ? "rb" : "r+b");
		if(area->memo)
			setvbuf(area->memo, NULL, _IONBF, 0);
	}
	strcpy(area->path, full);
	if(alias && *alias)
		snprintf(area->alias, sizeof area->alias, "%s", alias);
	else
	{
		const char *base = strrchr(full, '/') ? strrchr(full, '/') + 1 : full;
		snprintf(area->alias, sizeof area->alias, "%.*s", (int)strcspn(base, "."), base);
	}
	area->mode = mode;
	area->type = type;
	area->record = malloc(area->recordlength);
	area->commitlevel = 1;
	area->used = 1;
	return 1;
}

static void go_top(Area *area);

/* The first free work area, or 0. */
static int unused_area(void)
{
	int n;
	for(n = 1; n <= MAX_AREAS; n++)
		if(!areas[n].used)
			return n;
	return 0;
}

int area_open(const char *path, const char *alias, int mode, int type)
{
	int n = unused_area();
	if(!n || !open_in(n, path, alias, mode, type))
		return 0;
	go_top(&areas[n]);
	return n;
}

void area_close(Area *area)
{
	if(!area || !area->used)
		return;
	order_close_all(area);
	free_area(area);
	if(selected > 0 && &areas[selected] == area)
		selected = 0;
}

/* ---------------------------------------------------------------- records */

static void crypt_record(const Area *area, int recno, unsigned char *buffer)
{
	uint32_t state = 2166136261u;
	const char *p;
	int i;

	for(p = area->password; *p; p++)
		state = (state ^ (unsigned char)*p) * 16777619u;
	state ^= (uint32_t)recno * 2654435761u;
	for(i = 1; i < area->recordlength; i++)
	{
		state = state * 1103515245u + 12345u;
		buffer[i] ^= (state >> 16) & 0xFF;
	}
}

static void blank_record(const Area *area, unsigned char *buffer)
{
	int i;
	memset(buffer, ' ', area->recordlength);
	for(i = 0; i < area->fieldcount; i++)
		if(area->fields[i].type == 'I')
			memset(buffer + area->fields[i].offset, 0, area->fields[i].length);
}

int record_read(Area *area, int recno, unsigned char *buffer)
{
	if(!area->file || recno < 1 || recno > area->reccount)
		return 0;
	if(!readat(area->file, area->headerlength + (long)(recno - 1) * area->recordlength, buffer, area->recordlength))
		return 0;
	if(area->encrypted)
		crypt_record(area, recno, buffer);
	return 1;
}

int record_write(Area *area, int recno, const unsigned char *buffer)
{
	unsigned char *copy;
	int ok;

	if(!area->file || area->mode == 1 || recno < 1 || recno > area->reccount + 1)
		return 0;
	copy = malloc(area->recordlength + 1);
	memcpy(copy, buffer, area->recordlength);
	if(area->encrypted)
		crypt_record(area, recno, copy);
	copy[area->recordlength] = 0x1A;
	ok = writeat(area->file, area->headerlength + (long)(recno - 1) * area->recordlength, copy,
		area->recordlength + (recno > area->reccount ? 1 : 0));
	free(copy);
	if(!ok)
		return 0;
	if(recno > area->reccount)
		area->reccount = recno;
	write_header_counts(area);
	if(area->commitlevel == 0)
		fsync(fileno(area->file));
	return 1;
}

void record_load(Area *area, int recno)
{
	if(record_read(area, recno, area->record))
	{
		area->recno = recno;
		area->eof = 0;
	}
	else
	{
		blank_record(area, area->record);
		area->recno = area->reccount + 1;
		area->eof = 1;
	}
	area->bof = 0;
	relation_sync(area);
}

int record_visible(Area *area, int recno, const unsigned char *buffer)
{
	if(settings.deleted && buffer[0] == '*')
		return 0;
	return filter_visible(area, recno, buffer);
}

/* ---------------------------------------------------------------- fields and memos */

Field *field_find(Area *area, const char *name)
{
	char wanted[64], *trimmed;
	int i;

	if(!area || !name)
		return NULL;
	snprintf(wanted, sizeof wanted, "%s", name);
	trimmed = trim(wanted);
	for(i = 0; i < area->fieldcount; i++)
		if(strcasecmp(area->fields[i].name, trimmed) == 0)
			return &area->fields[i];
	return NULL;
}

static int memo_block(const unsigned char *buffer, const Field *field)
{
	char text[32];
	int length = field->length < 31 ? field->length : 31;
	memcpy(text, buffer + field->offset, length);
	text[length] = 0;
	return atoi(text);
}

/* The memo data of a field: malloc'd, NUL-terminated; its length in *length. */
static unsigned char *memo_read(Area *area, const unsigned char *buffer, const Field *field, int *length)
{
	uint32_t next;
	int block = memo_block(buffer, field), size = memo_blocksize(area, &next);
	unsigned char header[8], *data;
	long n;

	*length = 0;
	if(block > 0 && size > 0 && readat(area->memo, (long)block * size, header, 8))
	{
		if(memo_is_fpt(area))
			n = get32be(header + 4);
		else
			n = (long)get32(header + 4) - 8;
		if(n > 0 && n < INT_MAX)
		{
			data = malloc(n + 1);
			if(readat(area->memo, (long)block * size + 8, data, n))
			{
				data[n] = 0;
				*length = n;
				return data;
			}
			free(data);
		}
	}
	data = malloc(1);
	data[0] = 0;
	return data;
}

/* Stores memo data in a new block and its number in the record buffer (blank when empty). */
static int memo_write(Area *area, unsigned char *buffer, const Field *field, const void *data, int length, int text)
{
	uint32_t next;
	int size = memo_blocksize(area, &next);
	unsigned char header[8];
	char number[32];

	if(length <= 0)
	{
		memset(buffer + field->offset, ' ', field->length);
		return 1;
	}
	if(!size || area->mode == 1)
		return 0;
	if(memo_is_fpt(area))
	{
		put32be(header, text ? 1 : 0);
		put32be(header + 4, length);
	}
	else
	{
		header[0] = 0xFF;
		header[1] = 0xFF;
		header[2] = 0x08;
		header[3] = 0x00;
		put32(header + 4, length + 8);
	}
	if(!writeat(area->memo, (long)next * size, header, 8) || !writeat(area->memo, (long)next * size + 8, data, length))
		return 0;
	snprintf(number, sizeof number, "%*u", field->length, next);
	memcpy(buffer + field->offset, number, field->length);
	next += (8 + length + size - 1) / size;
	write_memo_header(area->memo, memo_is_fpt(area), next, size);
	return 1;
}

static char *raw_text(const unsigned char *buffer, const Field *field)
{
	char *text = malloc(field->length + 1);
	memcpy(text, buffer + field->offset, field->length);
	text[field->length] = 0;
	return text;
}

static int32_t raw_integer(const unsigned char *buffer, const Field *field)
{
	return field->length >= 4 ? (int32_t)get32(buffer + field->offset) : 0;
}

static double field_number(const unsigned char *buffer, const Field *field)
{
	char *text;
	double value;

	if(field->type == 'I')
		return raw_integer(buffer, field);
	if(field->type == 'L')
		return strchr("TtYy", buffer[field->offset]) && buffer[field->offset] != 0;
	if(memo_field(field))
		return 0;
	text = raw_text(buffer, field);
	value = atof(text);
	free(text);
	return value;
}

void field_value(Area *area, const unsigned char *buffer, Field *field, Value *out)
{
	memset(out, 0, sizeof *out);
	switch(field->type)
	{
		case 'N': case 'F': case 'I': case 'L':
			out->type = field->type == 'L' ? 'L' : 'N';
			out->number = field_number(buffer, field);
			break;
		case 'M': case 'G':
			out->type = 'C';
			out->text = (char *)memo_read(area, buffer, field, &out->length);
			break;
		default:
			out->type = field->type == 'D' ? 'D' : 'C';
			out->text = raw_text(buffer, field);
			out->length = field->length;
	}
}

/* A field as text: C trimmed right, numbers trimmed, D as YYYYMMDD, L as T/F, memo contents. */
static char *field_text(Area *area, const unsigned char *buffer, const Field *field)
{
	char *text, *start;
	int length;

	if(memo_field(field))
		return (char *)memo_read(area, buffer, field, &length);
	if(field->type == 'I')
	{
		text = malloc(16);
		sprintf(text, "%d", (int)raw_integer(buffer, field));
		return text;
	}
	text = raw_text(buffer, field);
	if(field->type == 'C')
	{
		trim_right(text);
		return text;
	}
	start = trim(text);
	memmove(text, start, strlen(start) + 1);
	return text;
}

static void format_number(const Field *field, double value, char *out)
{
	char text[400];
	int decimals = field->decimals;
	if(decimals > 0 && decimals >= field->length - 1)
		decimals = field->length > 2 ? field->length - 2 : 0;
	value = round(value * pow(10, decimals)) / pow(10, decimals);	/* halves away from zero, as xBase rounds */
	snprintf(text, sizeof text, "%*.*f", field->length, decimals, value == 0 ? 0 : value);
	if((int)strlen(text) > field->length)
		memset(text, '*', field->length);
	memcpy(out, text, field->length);
}

/* Puts a value given as text into a field of a record buffer, converting to the field's type. */
static int put_text(Area *area, unsigned char *buffer, const Field *field, const char *value)
{
	unsigned char *target = buffer + field->offset;
	char ymd[9], *copy, *text;
	int n;

	if(memo_field(field))
		return memo_write(area, buffer, field, value, value ? strlen(value) : 0, 1);
	copy = strdup(value ? value : "");
	text = trim(copy);
	if(field->type != 'C' && !*text)
	{
		memset(target, field->type == 'I' ? 0 : ' ', field->length);
		free(copy);
		return 1;
	}
	switch(field->type)
	{
		case 'N': case 'F':
			format_number(field, atof(text), (char *)target);
			break;
		case 'I':
			put32(target, (uint32_t)(int32_t)atol(text));
			break;
		case 'L':
			*target = strchr("TtYy", *text) ? 'T' : 'F';
			break;
		case 'D':
			if(date_parse(text, ymd))
				memcpy(target, ymd, 8);
			else
				memset(target, ' ', field->length);
			break;
		default:
			n = strlen(value ? value : "");
			memset(target, ' ', field->length);
			memcpy(target, value, n < field->length ? n : field->length);
	}
	free(copy);
	return 1;
}

static int is_empty(const unsigned char *buffer, const Field *field)
{
	int i;
	switch(field->type)
	{
		case 'N': case 'F': case 'I': case 'L':
			return field_number(buffer, field) == 0;
		case 'M': case 'G':
			return memo_block(buffer, field) == 0;
		default:
			for(i = 0; i < field->length; i++)
				if(buffer[field->offset + i] != ' ' && buffer[field->offset + i] != 0)
					return 0;
			return 1;
	}
}

/* ---------------------------------------------------------------- navigation */

/* The record at position i of the walk that order_sequence gives. */
static int walk_at(const int *recnos, int i)
{
	return recnos ? recnos[i] : i + 1;
}

static int walk_visible(Area *area, int recno)
{
	unsigned char *buffer = malloc(area->recordlength);
	int visible = record_read(area, recno, buffer) && record_visible(area, recno, buffer);
	free(buffer);
	return visible;
}

/* The position of the current record in the walk; count when past the end or not in it. */
static int walk_position(Area *area, const int *recnos, int count)
{
	int i;
	if(!recnos)
		return area->recno >= 1 && area->recno <= count ? area->recno - 1 : count;
	for(i = 0; i < count; i++)
		if(recnos[i] == area->recno)
			return i;
	return count;
}

/* Goes to the first visible record of the walk, or the last when bottom; with none, past the end and bof. */
static void go_end(Area *area, int bottom)
{
	const int *recnos;
	int count, i, step = bottom ? -1 : 1;

	refresh_count(area);
	count = order_sequence(area, &recnos);
	for(i = bottom ? count - 1 : 0; i >= 0 && i < count; i += step)
		if(walk_visible(area, walk_at(recnos, i)))
		{
			record_load(area, walk_at(recnos, i));
			return;
		}
	record_load(area, area->reccount + 1);
	area->bof = 1;
}

static void go_top(Area *area)
{
	go_end(area, 0);
}

static void skip(Area *area, int n)
{
	const int *recnos;
	int count, position;

	refresh_count(area);
	if(n == 0)
	{
		record_load(area, area->recno);
		return;
	}
	count = order_sequence(area, &recnos);
	position = walk_position(area, recnos, count);
	while(n > 0)
	{
		if(position >= count)
			break;
		position++;
		while(position < count && !walk_visible(area, walk_at(recnos, position)))
			position++;
		n--;
	}
	while(n < 0)
	{
		position--;
		while(position >= 0 && !walk_visible(area, walk_at(recnos, position)))
			position--;
		if(position < 0)
		{
			go_top(area);
			area->bof = 1;
			return;
		}
		n++;
	}
	record_load(area, position < count ? walk_at(recnos, position) : area->reccount + 1);
}

/* ---------------------------------------------------------------- work areas */

API short sx_Use(const char *file, const char *alias, short mode, short type)
{
	int n = area_open(file, alias, mode, type);
	if(n)
		selected = n;
	return n;
}

API short sx_Select(short area)
{
	int previous = selected;
	if(area >= 0 && area <= MAX_AREAS)
		selected = area;
	return previous;
}

API void sx_Close(void)
{
	Area *area = current();
	if(area)
		area_close(area);
}

API const char *sx_Alias(short area)
{
	if(area < 1 || area > MAX_AREAS || !areas[area].used)
		return reply_text("");
	return reply_text(areas[area].alias);
}

Area *area_by_alias(const char *alias)
{
	int i;
	for(i = 1; alias && i <= MAX_AREAS; i++)
		if(areas[i].used && strcasecmp(areas[i].alias, alias) == 0)
			return &areas[i];
	return NULL;
}

API short sx_WorkArea(const char *alias)
{
	Area *area = area_by_alias(alias);
	return area ? area - areas : 0;
}

/* ---------------------------------------------------------------- creating tables */

API short sx_CreateNew(const char *file, const char *alias, short type, short fields)
{
	int n;
	Area *area;

	if(!file || !*file || !(n = unused_area()))
		return 0;
	area = &areas[n];
	memset(area, 0, sizeof *area);
	area->used = 1;
	area->maxfields = fields > 0 ? fields : 1;
	area->fields = calloc(area->maxfields, sizeof(Field));
	area->type = type;
	area->commitlevel = 1;
	snprintf(area->path, sizeof area->path, "%s", file);
	snprintf(area->alias, sizeof area->alias, "%s", alias ? alias : "");
	selected = n;
	return n;
}

API short sx_CreateNewEx(const char *file, const char *alias, short type, short fields, int level)
{
	short n = sx_CreateNew(file, alias, type, fields);
	if(n)
		areas[n].commitlevel = level;
	return n;
}

static void normalize_field(Field *field)
{
	switch(field->type)
	{
		case 'D': field->length = 8; field->decimals = 0; break;
		case 'L': field->length = 1; field->decimals = 0; break;
		case 'I': field->length = 4; field->decimals = 0; break;
		case 'M': case 'G': field->length = 10; field->decimals = 0; break;
		case 'N': case 'F':
			if(field->length < 1 || field->length > 20)
				field->length = field->length < 1 ? 10 : 20;
			break;
		default:
			field->type = 'C';
			field->decimals = 0;
			if(field->length < 1)
				field->length = 1;
			if(field->length > 65500)
				field->length = 65500;
	}
}

API void sx_CreateField(const char *name, const char *type, short length, short decimals)
{
	Area *area = current();
	Field *field;
	int i;

	if(!area || area->file || !name || !*name)
		return;
	if(area->fieldcount >= area->maxfields)
	{
		area->maxfields *= 2;
		area->fields = realloc(area->fields, area->maxfields * sizeof(Field));
	}
	field = &area->fields[area->fieldcount++];
	memset(field, 0, sizeof *field);
	for(i = 0; i < 10 && name[i]; i++)
		field->name[i] = toupper((unsigned char)name[i]);
	field->type = toupper((unsigned char)(type && *type ? *type : 'C'));
	if(field->type == 'B')
		field->type = 'M';
	field->length = length;
	field->decimals = decimals > 0 ? decimals : 0;
	normalize_field(field);
}

/* Writes the table and opens it in the same area, which keeps its commit level; a failed write leaves the area as it was. */
static int create_in(int n, const char *path, Field *fields, int count, const char *alias, int type)
{
	char file[PATH_LENGTH], name[64];
	int level = areas[n].commitlevel;

	snprintf(file, sizeof file, "%s", path);
	snprintf(name, sizeof name, "%s", alias ? alias : "");
	if(!write_table(file, fields, count, type))
		return 0;
	order_close_all(&areas[n]);
	free_area(&areas[n]);
	if(!open_in(n, file, name, 0, type))
	{
		if(selected == n)
			selected = 0;
		return 0;
	}
	areas[n].commitlevel = level;
	selected = n;
	go_top(&areas[n]);
	return 1;
}

API int sx_CreateExec(void)
{
	Area *area = current();

	if(!area || area->file)
		return 0;
	return create_in(selected, area->path, area->fields, area->fieldcount, area->alias, area->type);
}

/* Writes an empty table and opens it exclusively in a free area; NULL when either fails. */
static Area *create_open(const char *file, const Field *fields, int count, int type)
{
	int n;
	if(!write_table(file, fields, count, type) || !(n = area_open(file, NULL, 2, type)))
		return NULL;
	return &areas[n];
}

API int sx_CopyStructure(const char *file, const char *alias)
{
	Area *area = table();
	return area ? write_table(file, area->fields, area->fieldcount, area->type) : 0;
}

API int sx_CopyStructureExtended(const char *file)
{
	static const Field structure[] =
	{
		{ "FIELD_NAME", 'C', 10, 0, 1 }, { "FIELD_TYPE", 'C', 1, 0, 11 },
		{ "FIELD_LEN", 'N', 3, 0, 12 }, { "FIELD_DEC", 'N', 3, 0, 15 }
	};
	Area *area = table(), *target;
	char number[16];
	int i, ok = 1;

	if(!area || !(target = create_open(file, structure, 4, area->type)))
		return 0;
	for(i = 0; i < area->fieldcount && ok; i++)
	{
		const Field *field = &area->fields[i];
		blank_record(target, target->record);
		put_text(target, target->record, &target->fields[0], field->name);
		snprintf(number, sizeof number, "%c", field->type);
		put_text(target, target->record, &target->fields[1], number);
		snprintf(number, sizeof number, "%d", field->type == 'C' ? field->length % 1000 : field->length);
		put_text(target, target->record, &target->fields[2], number);
		snprintf(number, sizeof number, "%d", field->decimals);
		put_text(target, target->record, &target->fields[3], number);
		ok = record_write(target, target->reccount + 1, target->record);
	}
	area_close(target);
	return ok;
}

API int sx_CreateFrom(const char *file, const char *alias, const char *structure, short type)
{
	Area *area = current(), *source;
	Field *fields, *name, *kind, *length, *decimals;
	int n, count = 0, recno, ok;
	char *text;

	if(!area || !(n = area_open(structure, NULL, 1, area->type)))
		return 0;
	source = &areas[n];
	name = field_find(source, "FIELD_NAME");
	kind = field_find(source, "FIELD_TYPE");
	length = field_find(source, "FIELD_LEN");
	decimals = field_find(source, "FIELD_DEC");
	fields = calloc(source->reccount + 1, sizeof(Field));
	for(recno = 1; name && kind && length && recno <= source->reccount; recno++)
	{
		if(!record_read(source, recno, source->record) || source->record[0] == '*')
			continue;
		Field *field = &fields[count++];
		text = field_text(source, source->record, name);
		for(n = 0; n < 10 && text[n]; n++)
			field->name[n] = toupper((unsigned char)text[n]);
		free(text);
		field->type = toupper(source->record[kind->offset]);
		field->length = (int)field_number(source->record, length);
		field->decimals = decimals ? (int)field_number(source->record, decimals) : 0;
		normalize_field(field);
	}
	area_close(source);
	if(!count)
	{
		free(fields);
		return 0;
	}
	n = area - areas;
	ok = create_in(n, file, fields, count, alias, type > 0 ? type : area->type);
	free(fields);
	return ok;
}

/* ---------------------------------------------------------------- navigation entry points */

API void sx_GoTop(void)
{
	Area *area = table();
	if(area)
		go_top(area);
}

API void sx_GoBottom(void)
{
	Area *area = table();
	if(area)
		go_end(area, 1);
}

API void sx_Go(int recno)
{
	Area *area = table();
	if(area)
	{
		refresh_count(area);
		record_load(area, recno);
	}
}

API void sx_Skip(int n)
{
	Area *area = table();
	if(area)
		skip(area, n);
}

API int sx_Bof(void)
{
	Area *area = table();
	return area ? area->bof : 1;
}

API int sx_Eof(void)
{
	Area *area = table();
	return area ? area->eof : 1;
}

API int sx_RecNo(void)
{
	Area *area = table();
	return area ? area->recno : 0;
}

API int sx_RecCount(void)
{
	Area *area = table();
	if(!area)
		return 0;
	refresh_count(area);
	return area->reccount;
}

API int sx_Count(void)
{
	Area *area = table();
	const int *recnos;
	int count, i, visible = 0;

	if(!area)
		return 0;
	refresh_count(area);
	count = order_sequence(area, &recnos);
	for(i = 0; i < count; i++)
		if(walk_visible(area, walk_at(recnos, i)))
			visible++;
	return visible;
}

/* ---------------------------------------------------------------- structure */

API int sx_RecSize(void)
{
	Area *area = table();
	return area ? area->recordlength : 0;
}

API short sx_FieldCount(void)
{
	Area *area = table();
	return area ? area->fieldcount : 0;
}

API const char *sx_FieldName(short n)
{
	Area *area = table();
	if(!area || n < 1 || n > area->fieldcount)
		return reply_text("");
	return reply_text(area->fields[n - 1].name);
}

API short sx_FieldNum(const char *name)
{
	Area *area = table();
	Field *field = field_find(area, name);
	return field ? field - area->fields + 1 : 0;
}

API const char *sx_FieldType(const char *name)
{
	Field *field = field_find(table(), name);
	return reply_text(field ? (char[]){ field->type, 0 } : "");
}

API short sx_FieldWidth(const char *name)
{
	Field *field = field_find(table(), name);
	return field ? field->length : 0;
}

API short sx_FieldDecimals(const char *name)
{
	Field *field = field_find(table(), name);
	return field ? field->decimals : 0;
}

API short sx_FieldOffset(const char *name)
{
	Field *field = field_find(table(), name);
	return field ? field->offset : 0;
}

API const char *sx_BaseName(void)
{
	Area *area = table();
	char name[PATH_LENGTH];
	int i;

	if(!area)
		return reply_text("");
	base_name(name, sizeof name, area->path);
	for(i = 0; name[i]; i++)
		name[i] = toupper((unsigned char)name[i]);
	return reply_text(name);
}

API const char *sx_BaseDate(void)
{
	Area *area = table();
	unsigned char header[4];
	char text[16];

	if(!area || !readat(area->file, 0, header, 4))
		return reply_text("");
	snprintf(text, sizeof text, "%04d%02d%02d", 1900 + header[1], header[2], header[3]);
	return reply_text(text);
}

/* ---------------------------------------------------------------- reading values */

API const char *sx_GetTrimString(const char *name)
{
	Area *area = table();
	Field *field = field_find(area, name);
	char *text, *result;

	if(!field)
		return reply_text("");
	text = memo_field(field) || field->type == 'I' ? field_text(area, area->record, field) : raw_text(area->record, field);
	trim_right(text);
	result = reply_text(text);
	free(text);
	return result;
}

API double sx_GetDouble(const char *name)
{
	Area *area = table();
	Field *field = field_find(area, name);
	return field ? field_number(area->record, field) : 0;
}

API int sx_GetLong(const char *name)
{
	Area *area = table();
	Field *field = field_find(area, name);
	double value = field ? field_number(area->record, field) : 0;

	return value > INT_MAX || value < INT_MIN ? 0 : (int)value;
}

API short sx_GetInteger(const char *name)
{
	return (short)sx_GetLong(name);
}

API short sx_GetLogical(const char *name)
{
	Area *area = table();
	Field *field = field_find(area, name);
	return field && field->type == 'L' && field_number(area->record, field) != 0;
}

/* The "YYYYMMDD" of a date field of the current record; 0 when name is not a date field. */
static int date_field(const char *name, char *ymd)
{
	Area *area = table();
	Field *field = field_find(area, name);

	if(!field || field->type != 'D')
		return 0;
	memcpy(ymd, area->record + field->offset, 8);
	ymd[8] = 0;
	return 1;
}

API const char *sx_GetDateString(const char *name)
{
	char ymd[9], text[16];

	if(!date_field(name, ymd))
		return reply_text("");
	date_format(ymd, text);
	return reply_text(text);
}

API int sx_GetDateJulian(const char *name)
{
	char ymd[9];

	return date_field(name, ymd) ? julian(ymd) : 0;
}

/* Word wraps text at width, lines joined by CR LF. */
static char *wrap(const char *text, int width)
{
	char *out = malloc(strlen(text) * 3 + 3), *o = out;
	const char *line = text;

	while(*line)
	{
		int length = strcspn(line, "\r\n");
		const char *end = line + length;
		while(end - line > width)
		{
			int cut = width;
			while(cut > 0 && line[cut] != ' ')
				cut--;
			if(cut == 0)
				cut = width;
			memcpy(o, line, cut);
			o += cut;
			*o++ = '\r';
			*o++ = '\n';
			line += cut;
			while(line < end && *line == ' ')
				line++;
		}
		memcpy(o, line, end - line);
		o += end - line;
		line = end;
		if(*line == '\r')
			line++;
		if(*line == '\n')
			line++;
		if(end[0])
		{
			*o++ = '\r';
			*o++ = '\n';
		}
	}
	*o = 0;
	return out;
}

API const char *sx_GetMemo(const char *name, short width)
{
	Area *area = table();
	Field *field = field_find(area, name);
	char *text, *wrapped, *result;
	int length;

	if(!field || !memo_field(field))
		return reply_text("");
	text = (char *)memo_read(area, area->record, field, &length);
	if(width > 0)
	{
		wrapped = wrap(text, width);
		free(text);
		text = wrapped;
	}
	result = reply_text(text);
	free(text);
	return result;
}

API int sx_GetBlobLength(const char *name)
{
	Area *area = table();
	Field *field = field_find(area, name);
	int length = 0;

	if(field && memo_field(field))
		free(memo_read(area, area->record, field, &length));
	return length;
}

API int sx_GetBlob(const char *name, unsigned char *buffer)
{
	Area *area = table();
	Field *field = field_find(area, name);
	unsigned char *data;
	int length = 0;

	if(!field || !buffer || !memo_field(field))
		return 0;
	data = memo_read(area, area->record, field, &length);
	memcpy(buffer, data, length);
	free(data);
	return length;
}

API const char *sx_GetByte(const char *name)
{
	Area *area = table();
	Field *field = field_find(area, name);
	return reply_text(field ? (char[]){ area->record[field->offset], 0 } : "");
}

API void sx_GetRecord(unsigned char *buffer)
{
	Area *area = table();
	if(area && buffer)
		memcpy(buffer, area->record, area->recordlength);
}

API short sx_Empty(const char *name)
{
	Area *area = table();
	Field *field = field_find(area, name);
	return field ? is_empty(area->record, field) : 1;
}

API int sx_IsNull(const char *name)
{
	return sx_Empty(name);
}

/* ---------------------------------------------------------------- writing values */

/* Writes the current record to the file, then lets the orders follow it. */
static int commit_record(Area *area)
{
	if(area->recno < 1 || area->recno > area->reccount || !record_write(area, area->recno, area->record))
		return 0;
	order_update(area, area->recno);
	return 1;
}

/* The current area and field when the record can be written. */
static Field *writable(const char *name, Area **area)
{
	*area = table();
	if(!*area || (*area)->mode == 1 || (*area)->eof)
		return NULL;
	return field_find(*area, name);
}

API void sx_PutString(const char *name, const char *value)
{
	Area *area;
	Field *field = writable(name, &area);
	if(field && put_text(area, area->record, field, value))
		commit_record(area);
}

API void sx_PutDouble(const char *name, double value)
{
	Area *area;
	Field *field = writable(name, &area);
	char text[64];

	if(!field)
		return;
	if(field->type == 'N' || field->type == 'F')
		format_number(field, value, (char *)area->record + field->offset);
	else if(field->type == 'I')
		put32(area->record + field->offset, (uint32_t)(int32_t)value);
	else if(field->type == 'L')
		area->record[field->offset] = value != 0 ? 'T' : 'F';
	else
	{
		snprintf(text, sizeof text, "%.*f", field->decimals, value);
		put_text(area, area->record, field, text);
	}
	commit_record(area);
}

API void sx_PutLong(const char *name, int value)
{
	sx_PutDouble(name, value);
}

API void sx_PutLogical(const char *name, short value)
{
	Area *area;
	Field *field = writable(name, &area);
	if(field)
	{
		put_text(area, area->record, field, value ? "T" : "F");
		commit_record(area);
	}
}

API void sx_PutDateString(const char *name, const char *value)
{
	Area *area;
	Field *field = writable(name, &area);
	char ymd[9];

	if(!field)
		return;
	if(field->type == 'D')
	{
		if(value && date_parse(value, ymd))
			memcpy(area->record + field->offset, ymd, 8);
		else
			memset(area->record + field->offset, ' ', 8);
	}
	else
		put_text(area, area->record, field, value);
	commit_record(area);
}

API void sx_PutMemo(const char *name, const char *value)
{
	sx_PutString(name, value);
}

API int sx_PutBlob(const char *name, unsigned char *data, int length)
{
	Area *area;
	Field *field = writable(name, &area);

	if(!field || !memo_field(field))
		return 0;
	if(!memo_write(area, area->record, field, data, data ? length : 0, 0) || !commit_record(area))
		return 0;
	return length > 0 ? length : 1;
}

API void sx_PutRecord(unsigned char *buffer)
{
	Area *area = table();
	if(!area || !buffer || area->mode == 1 || area->eof)
		return;
	memcpy(area->record, buffer, area->recordlength);
	commit_record(area);
}

/* ---------------------------------------------------------------- appending, deleting */

static short append_blank(void)
{
	Area *area = table();
	if(!area)
		return 6;
	if(area->mode == 1)
		return 5;
	refresh_count(area);
	blank_record(area, area->record);
	if(!record_write(area, area->reccount + 1, area->record))
		return 3;
	order_update(area, area->reccount);
	record_load(area, area->reccount);
	return -1;
}

API void sx_Append(void)
{
	append_blank();
}

API void sx_AppendBlank(void)
{
	append_blank();
}

API short sx_AppendEx(void)
{
	return append_blank();
}

API short sx_AppendBlankEx(void)
{
	return append_blank();
}

static void set_deleted(char flag)
{
	Area *area = table();
	if(area && area->mode != 1 && !area->eof)
	{
		area->record[0] = flag;
		commit_record(area);
	}
}

API void sx_Delete(void)
{
	set_deleted('*');
}

API void sx_Recall(void)
{
	set_deleted(' ');
}

API int sx_Deleted(void)
{
	Area *area = table();
	return area && area->record[0] == '*';
}

static void truncate_table(Area *area, int count)
{
	unsigned char end = 0x1A;
	area->reccount = count;
	write_header_counts(area);
	writeat(area->file, area->headerlength + (long)count * area->recordlength, &end, 1);
	ftruncate(fileno(area->file), area->headerlength + (long)count * area->recordlength + 1);
}

API void sx_Pack(void)
{
	Area *area = table();
	unsigned char *buffer;
	int recno, kept = 0;

	if(!area || area->mode == 1)
		return;
	refresh_count(area);
	buffer = malloc(area->recordlength);
	for(recno = 1; recno <= area->reccount; recno++)
		if(record_read(area, recno, buffer) && buffer[0] != '*')
		{
			kept++;
			if(kept != recno)
				record_write(area, kept, buffer);
		}
	free(buffer);
	truncate_table(area, kept);
	order_rebuild(area);
	go_top(area);
}

API void sx_Zap(void)
{
	Area *area = table();
	uint32_t next;
	int size;

	if(!area || area->mode == 1)
		return;
	truncate_table(area, 0);
	if((size = memo_blocksize(area, &next)) > 0)
	{
		write_memo_header(area->memo, memo_is_fpt(area), (512 + size - 1) / size, size);
		ftruncate(fileno(area->memo), 512);
	}
	order_rebuild(area);
	go_top(area);
}

API void sx_Commit(void)
{
	Area *area = table();
	if(area)
	{
		fsync(fileno(area->file));
		if(area->memo)
			fsync(fileno(area->memo));
	}
}

API int sx_CommitLevel(int level)
{
	Area *area = current();
	int previous;

	if(!area)
		return 0;
	previous = area->commitlevel;
	area->commitlevel = level;
	return previous;
}

/* ---------------------------------------------------------------- copies */

/* Copies the record of one area into a record buffer of another, field by field by name. */
static int copy_fields(Area *source, const unsigned char *from, Area *target, unsigned char *to)
{
	int i, length, ok = 1;
	for(i = 0; i < target->fieldcount; i++)
	{
		Field *field = &target->fields[i], *other = field_find(source, field->name);
		if(!other)
			continue;
		if(memo_field(field) && memo_field(other))
		{
			unsigned char *data = memo_read(source, from, other, &length);
			ok &= memo_write(target, to, field, data, length, 1);
			free(data);
		}
		else if(field->type == other->type && field->length == other->length && field->decimals == other->decimals)
			memcpy(to + field->offset, from + other->offset, field->length);
		else
		{
			char *text = field_text(source, from, other);
			ok &= put_text(target, to, field, text);
			free(text);
		}
	}
	return ok;
}

API int sx_CopyFile(const char *file)
{
	Area *area = table(), *target;
	const int *recnos;
	unsigned char *buffer;
	int count, i, recno, ok = 1;

	if(!area || !(target = create_open(file, area->fields, area->fieldcount, area->type)))
		return 0;
	buffer = malloc(area->recordlength);
	refresh_count(area);
	count = order_sequence(area, &recnos);
	for(i = 0; i < count && ok; i++)
	{
		recno = walk_at(recnos, i);
		if(!record_read(area, recno, buffer) || !record_visible(area, recno, buffer))
			continue;
		blank_record(target, target->record);
		target->record[0] = buffer[0];
		ok = copy_fields(area, buffer, target, target->record) && record_write(target, target->reccount + 1, target->record);
	}
	free(buffer);
	area_close(target);
	return ok;
}

API int sx_CopyFileText(const char *file, short type)
{
	Area *area = table();
	const int *recnos;
	unsigned char *buffer;
	int count, i, j, recno, first;
	char separator = type == 0x17 ? '\t' : type == 0x18 ? ' ' : ',';
	FILE *out;

	if(!area)
		return 0;
	if(type >= 1 && type <= 4)
		return sx_CopyFile(file);
	if(type < 0x15 || type > 0x18 || !file || !(out = fopen(file, "wb")))
		return 0;
	buffer = malloc(area->recordlength);
	refresh_count(area);
	count = order_sequence(area, &recnos);
	for(i = 0; i < count; i++)
	{
		recno = walk_at(recnos, i);
		if(!record_read(area, recno, buffer) || !record_visible(area, recno, buffer))
			continue;
		first = 1;
		for(j = 0; j < area->fieldcount; j++)
		{
			Field *field = &area->fields[j];
			char *text, *p;
			if(memo_field(field))
				continue;
			if(type == 0x16)
			{
				if(field->type == 'I')
					fprintf(out, "%11d", (int)raw_integer(buffer, field));
				else
					fwrite(buffer + field->offset, 1, field->length, out);
				continue;
			}
			if(!first)
				fputc(separator, out);
			first = 0;
			text = field_text(area, buffer, field);
			if(field->type == 'C' && type != 0x17)
			{
				fputc('"', out);
				for(p = text; *p; p++)
				{
					if(*p == '"')
						fputc('"', out);
					fputc(*p, out);
				}
				fputc('"', out);
			}
			else
				fputs(text, out);
			free(text);
		}
		fputs("\r\n", out);
	}
	free(buffer);
	return fclose(out) == 0;
}

/* The next value of a delimited line: quoted ("" inside is one quote) or up to the separator. */
static char *next_value(char **line, char separator)
{
	char *p = *line, *value, *o;

	if(*p == '"')
	{
		value = o = ++p;
		while(*p && !(*p == '"' && p[1] != '"'))
		{
			if(*p == '"')
				p++;
			*o++ = *p++;
		}
		if(*p == '"')
			p++;
		*o = 0;
		p += strcspn(p, (char[]){ separator, 0 });
	}
	else
	{
		value = p;
		p += strcspn(p, (char[]){ separator, 0 });
	}
	if(*p == separator)
		*p++ = 0;
	*line = p;
	return value;
}

/* Fills a record from one line of a text file. */
static void text_record(Area *area, unsigned char *buffer, char *line, int type)
{
	char separator = type == 0x17 ? '\t' : type == 0x18 ? ' ' : ',';
	int i, position = 0, length = strlen(line);

	for(i = 0; i < area->fieldcount; i++)
	{
		Field *field = &area->fields[i];
		if(memo_field(field))
			continue;
		if(type == 0x16)
		{
			int width = field->type == 'I' ? 11 : field->length;
			char *value = calloc(width + 1, 1);
			if(position < length)
				memcpy(value, line + position, position + width <= length ? width : length - position);
			position += width;
			put_text(area, buffer, field, value);
			free(value);
		}
		else
		{
			if(separator == ' ')
				while(*line == ' ')
					line++;
			put_text(area, buffer, field, next_value(&line, separator));
		}
	}
}

API short sx_AppendFrom(const char *file, short type, const char *scope)
{
	Area *area = table(), *source;
	unsigned char *buffer;
	int n, recno, ok = 1;

	if(!area || area->mode == 1 || !file)
		return 0;
	refresh_count(area);
	buffer = malloc(area->recordlength);
	if(type >= 0x15 && type <= 0x18)
	{
		FILE *in = fopen(file, "rb");
		char *line = NULL;
		size_t size = 0;
		if(!in)
		{
			free(buffer);
			return 0;
		}
		while(ok && getline(&line, &size, in) >= 0)
		{
			line[strcspn(line, "\r\n")] = 0;
			if(!*line)
				continue;
			blank_record(area, buffer);
			text_record(area, buffer, line, type);
			if(!scope || !*scope || expression_true(area, buffer, area->reccount + 1, scope))
				ok = record_write(area, area->reccount + 1, buffer);
		}
		free(line);
		fclose(in);
	}
	else
	{
		if(!(n = area_open(file, NULL, 1, type >= 1 && type <= 4 ? type : area->type)))
		{
			free(buffer);
			return 0;
		}
		source = &areas[n];
		for(recno = 1; ok && recno <= source->reccount; recno++)
		{
			if(!record_read(source, recno, source->record) || !record_visible(source, recno, source->record))
				continue;
			if(scope && *scope && !expression_true(source, source->record, recno, scope))
				continue;
			blank_record(area, buffer);
			buffer[0] = source->record[0];
			ok = copy_fields(source, source->record, area, buffer) && record_write(area, area->reccount + 1, buffer);
		}
		area_close(source);
	}
	free(buffer);
	order_rebuild(area);
	go_top(area);
	return ok;
}

API int sx_BlobToFile(const char *name, const char *file)
{
	Area *area = table();
	Field *field = field_find(area, name);
	unsigned char *data;
	int length, ok;
	FILE *out;

	if(!field || !memo_field(field) || !file || !(out = fopen(file, "wb")))
		return 0;
	data = memo_read(area, area->record, field, &length);
	ok = fwrite(data, 1, length, out) == (size_t)length;
	free(data);
	return fclose(out) == 0 && ok;
}

/* ---------------------------------------------------------------- locks */

/* The place of recno in the area's record locks, or -1. */
static int lock_index(const Area *area, int recno)
{
	int i;
	for(i = 0; i < area->lockcount; i++)
		if(area->locks[i] == recno)
			return i;
	return -1;
}

/* 1 when another area on the same file holds the record (0: any record) or the file. */
static int locked_elsewhere(Area *area, int recno)
{
	int i;
	for(i = 1; i <= MAX_AREAS; i++)
	{
		Area *other = &areas[i];
		if(other == area || !other->used || !other->file || strcmp(other->path, area->path) != 0)
			continue;
		if(other->filelocked || (recno == 0 && other->lockcount) || lock_index(other, recno) >= 0)
			return 1;
	}
	return 0;
}

API int sx_Rlock(int recno)
{
	Area *area = table();

	if(!area)
		return 0;
	if(recno == 0)
		recno = area->recno;
	refresh_count(area);
	if(recno < 1 || recno > area->reccount || locked_elsewhere(area, recno))
		return 0;
	if(lock_index(area, recno) >= 0)
		return 1;
	if(area->lockcount >= MAX_LOCKS)
		return 0;
	area->locks[area->lockcount++] = recno;
	return 1;
}

API int sx_Flock(void)
{
	Area *area = table();
	if(!area || locked_elsewhere(area, 0))
		return 0;
	area->filelocked = 1;
	return 1;
}

API void sx_Unlock(int recno)
{
	Area *area = table();
	int i;

	if(!area)
		return;
	if(recno == 0)
	{
		area->lockcount = 0;
		area->filelocked = 0;
		return;
	}
	if((i = lock_index(area, recno)) >= 0)
		area->locks[i] = area->locks[--area->lockcount];
}

API int sx_Locked(int recno)
{
	Area *area = table();
	return area && (area->filelocked || lock_index(area, recno) >= 0);
}

API short sx_LockCount(void)
{
	Area *area = table();
	return area ? area->lockcount : 0;
}

API void sx_DBRlockList(int *list)
{
	Area *area = table();
	int i;

	if(area && list)
		for(i = 0; i < area->lockcount; i++)
			list[i] = area->locks[i];
}

/* ---------------------------------------------------------------- encryption */

API void sx_SetPassword(const char *key)
{
	Area *area = table();
	if(area)
	{
		snprintf(area->password, sizeof area->password, "%s", key ? key : "");
		record_load(area, area->recno);
	}
}

/* Rewrites every record with the table marked encrypted or plain. */
static int recrypt(Area *area, int encrypted)
{
	unsigned char *buffer, flag = encrypted;
	int recno, ok = 1;

	if(!area || area->mode == 1 || !area->password[0] || area->encrypted == encrypted)
		return 0;
	refresh_count(area);
	buffer = malloc(area->recordlength);
	for(recno = 1; ok && recno <= area->reccount; recno++)
	{
		ok = record_read(area, recno, buffer);
		area->encrypted = encrypted;
		ok = ok && record_write(area, recno, buffer);
		area->encrypted = !encrypted;
	}
	free(buffer);
	area->encrypted = encrypted;
	writeat(area->file, 15, &flag, 1);
	record_load(area, area->recno);
	return ok;
}

API int sx_DbfEncrypt(void)
{
	return recrypt(table(), 1);
}

API int sx_DbfDecrypt(void)
{
	return recrypt(table(), 0);
}

API int sx_IsEncrypted(short record)
{
	Area *area = table();
	if(!area)
		return 0;
	return record ? area->encrypted && !area->eof : area->encrypted;
}

/* A printable, reversible shift of the printable characters of the length bytes of buffer
   (its text when length is not above 0) by the password. */
static char *shift_text(const char *buffer, const char *password, int length, int direction)
{
	static char *text;
	int i, k = password ? strlen(password) : 0;

	if(length <= 0)
		length = strlen(buffer);
	text = realloc(text, length + 1);
	memcpy(text, buffer, length);
	text[length] = 0;
	for(i = 0; i < length; i++)
	{
		unsigned char c = text[i];
		int shift = ((k ? (unsigned char)password[i % k] : 0) + i * 7 + 13) % 95;
		if(c >= 32 && c < 127)
			text[i] = 32 + (c - 32 + direction * shift + 95) % 95;
	}
	return text;
}

API const char *sx_Encrypt(const char *buffer, const char *password, int length)
{
	return shift_text(buffer, password, length, 1);
}

API const char *sx_Decrypt(const char *buffer, const char *password, int length)
{
	return shift_text(buffer, password, length, -1);
}

/* ---------------------------------------------------------------- settings */

API short sx_ErrorLevel(short level)
{
	int previous = settings.errorlevel;
	settings.errorlevel = level;
	return previous;
}

API short sx_SetEpoch(short year)
{
	int previous = settings.epoch;
	settings.epoch = year;
	return previous;
}

API short sx_SetMemoBlockSize(short size)
{
	int previous = settings.memoblocksize;
	if(size > 0)
		settings.memoblocksize = size;
	return previous;
}

API short sx_SetHandles(short handles)
{
	int previous = settings.handles;
	settings.handles = handles;
	return previous;
}

API int sx_SysProp(unsigned short op, int value)
{
	int i, previous;
	for(i = 0; i < propcount && propcodes[i] != op; i++)
		;
	if(i == propcount)
	{
		if(propcount == SYSPROPS)
			return 0;
		propcodes[propcount] = op;
		propvalues[propcount++] = 0;
	}
	previous = propvalues[i];
	propvalues[i] = value;
	return previous;
}

API void sx_SetCentury(short on)
{
	settings.century = on != 0;
}

API void sx_SetDateFormat(short format)
{
	settings.dateformat = format;
}

API int sx_GetDateFormat(void)
{
	return settings.dateformat;
}

API void sx_SetDeleted(short on)
{
	settings.deleted = on != 0;
}

API void sx_SetTranslate(short on)
{
	settings.translate = on != 0;
}

API void sx_SetTurboRead(short on)
{
	settings.turboread = on != 0;
}

API void sx_SetLockTimeout(short seconds)
{
	settings.locktimeout = seconds;
}

API void sx_SetGaugeHook(int hook)
{
	settings.gaugehook = hook;
}

/* No UDF path is kept: the caller's buffer gets an empty one. */
API void sx_GetUDFPath(char *path, short length)
{
	if(path && length > 0)
		path[0] = 0;
}

API int sx_GetBitMap(const char *name, int hwnd)
{
	return 0;
}
