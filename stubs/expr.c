/*
 * Stand-in for the native table engine (Apollo9.dll), not the real product: a plain replacement
 * written from the callers in src/. This file is the small xBase expression evaluator that serves
 * filters, queries, locate, index keys and conditions, relations and the Eval* calls.
 */
#include <ctype.h>
#include <math.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include "engine.h"

typedef struct
{
	Area *area;
	const unsigned char *buffer;
	int recno;
	const char *p;
} Parser;

static int parse_or(Parser *parser, Value *out);

void value_free(Value *value)
{
	free(value->text);
	value->text = NULL;
}

static void set_text(Value *value, const char *text, int length)
{
	value->type = 'C';
	value->number = 0;
	value->text = malloc(length + 1);
	memcpy(value->text, text, length);
	value->text[length] = 0;
	value->length = length;
}

static void set_number(Value *value, double number)
{
	value->type = 'N';
	value->number = number;
	value->text = NULL;
	value->length = 0;
}

static void set_logical(Value *value, int on)
{
	value->type = 'L';
	value->number = on ? 1 : 0;
	value->text = NULL;
	value->length = 1;
}

static void set_date(Value *value, const char *ymd)
{
	set_text(value, ymd, 8);
	value->type = 'D';
}

static int date_blank(const Value *value)
{
	int i;

	for(i = 0; value->text[i]; i++)
		if(value->text[i] != ' ')
			return 0;
	return 1;
}

/* Days since an epoch, for date arithmetic (the civil calendar). */
static long days_from_ymd(int y, int m, int d)
{
	long era;
	int yoe, doy, doe;

	y -= m <= 2;
	era = (y >= 0 ? y : y - 399) / 400;
	yoe = y - era * 400;
	doy = (153 * (m + (m > 2 ? -3 : 9)) + 2) / 5 + d - 1;
	doe = yoe * 365 + yoe / 4 - yoe / 100 + doy;
	return era * 146097 + doe;
}

static void ymd_from_days(long z, char *ymd)
{
	long era, y;
	int doe, yoe, doy, mp, d, m;
	char text[32];

	era = (z >= 0 ? z : z - 146096) / 146097;
	doe = z - era * 146097;
	yoe = (doe - doe / 1460 + doe / 36524 - doe / 146096) / 365;
	y = yoe + era * 400;
	doy = doe - (365 * yoe + yoe / 4 - yoe / 100);
	mp = (5 * doy + 2) / 153;
	d = doy - (153 * mp + 2) / 5 + 1;
	m = mp + (mp < 10 ? 3 : -9);
	y += m <= 2;
	snprintf(text, sizeof text, "%04ld%02d%02d", y % 10000, m % 100, d % 100);
	memcpy(ymd, text, 9);
}

static long date_days(const Value *value)
{
	int y, m, d;

	if(sscanf(value->text, "%4d%2d%2d", &y, &m, &d) != 3)
		return 0;
	return days_from_ymd(y, m, d);
}

static void skip(Parser *parser)
{
	while(*parser->p == ' ' || *parser->p == '\t')
		parser->p++;
}

/* Consumes a word such as ".AND." (case-insensitive) when it comes next. */
static int accept(Parser *parser, const char *word)
{
	size_t n = strlen(word);

	skip(parser);
	if(strncasecmp(parser->p, word, n) != 0)
		return 0;
	parser->p += n;
	return 1;
}

static int compare_values(Value *left, Value *right, int exact, int *result)
{
	if(left->type != right->type)
		return -1;
	if(left->type == 'N' || left->type == 'L')
	{
		*result = (left->number > right->number) - (left->number < right->number);
		return 0;
	}
	if(left->type == 'C' && !exact)
	{
		/* text compares over the right side's length */
		int n = right->length;

		*result = strncmp(left->text, right->text, n);
		if(*result == 0 && left->length < n)
			*result = -1;
		return 0;
	}
	if(left->type == 'C' && exact == 2)
	{
		/* SetExact on: trailing blanks do not count */
		int a = left->length, b = right->length, n;

		while(a > 0 && left->text[a - 1] == ' ')
			a--;
		while(b > 0 && right->text[b - 1] == ' ')
			b--;
		n = a < b ? a : b;
		*result = strncmp(left->text, right->text, n);
		if(*result == 0)
			*result = (a > b) - (a < b);
		return 0;
	}
	*result = strcmp(left->text, right->text);
	return 0;
}

void descend_text(char *text, int length)
{
	int i;

	for(i = 0; i < length; i++)
		if((unsigned char)text[i] >= 0x20 && (unsigned char)text[i] <= 0x7E)
			text[i] = 0x20 + 0x7E - text[i];
}

static int function_call(Parser *parser, const char *name, Value *args, int count, Value *out)
{
	Value *a = args;
	char buffer[64];
	int i, n, start;

	if(!strcasecmp(name, "DELETED") && count == 0)
	{
		set_logical(out, parser->buffer && parser->buffer[0] == '*');
		return 0;
	}
	if(!strcasecmp(name, "RECNO") && count == 0)
	{
		set_number(out, parser->recno);
		return 0;
	}
	if(!strcasecmp(name, "IIF") && count == 3 && a[0].type == 'L')
	{
		Value *pick = a[0].number ? &a[1] : &a[2];

		*out = *pick;
		pick->text = NULL;
		return 0;
	}
	if(!strcasecmp(name, "EMPTY") && count == 1)
	{
		if(a[0].type == 'N' || a[0].type == 'L')
			set_logical(out, a[0].number == 0);
		else
		{
			for(i = 0; a[0].text[i] == ' ' || a[0].text[i] == '\t' || a[0].text[i] == '\r' || a[0].text[i] == '\n'; i++)
				;
			set_logical(out, a[0].text[i] == 0);
		}
		return 0;
	}
	if(!strcasecmp(name, "DESCEND") && count == 1)
	{
		if(a[0].type == 'N')
			set_number(out, -a[0].number);
		else if(a[0].type == 'L')
			set_logical(out, !a[0].number);
		else if(a[0].type == 'D')
			set_number(out, date_blank(&a[0]) ? 0 : -(double)date_days(&a[0]));
		else
		{
			set_text(out, a[0].text, a[0].length);
			descend_text(out->text, out->length);
		}
		return 0;
	}
	if(!strcasecmp(name, "STR") && count >= 1 && count <= 3 && a[0].type == 'N')
	{
		int width = 10, decimals = 0;

		if(count >= 2)
		{
			if(a[1].type != 'N')
				return -1;
			width = (int)a[1].number;
		}
		if(count == 3)
		{
			if(a[2].type != 'N')
				return -1;
			decimals = (int)a[2].number;
		}
		if(width < 1 || width > 40 || decimals < 0 || decimals > 20)
			return -1;
		a[0].number = round(a[0].number * pow(10, decimals)) / pow(10, decimals);	/* halves away from zero */
		n = snprintf(buffer, sizeof buffer, "%*.*f", width, decimals, a[0].number == 0 ? 0 : a[0].number);
		if(n > width)
			memset(buffer, '*', n = width);
		set_text(out, buffer, n);
		return 0;
	}
	if(!strcasecmp(name, "YEAR") || !strcasecmp(name, "MONTH") || !strcasecmp(name, "DAY"))
	{
		int y = 0, m = 0, d = 0;

		if(count != 1 || a[0].type != 'D')
			return -1;
		sscanf(a[0].text, "%4d%2d%2d", &y, &m, &d);
		set_number(out, toupper(name[0]) == 'Y' ? y : toupper(name[0]) == 'M' ? m : d);
		return 0;
	}
	/* the rest take text first */
	if(count < 1 || (a[0].type != 'C' && a[0].type != 'D'))
		return -1;
	if(!strcasecmp(name, "DTOS") && count == 1 && a[0].type == 'D')
	{
		set_text(out, a[0].text, a[0].length);
		return 0;
	}
	if(a[0].type != 'C')
		return -1;
	if((!strcasecmp(name, "UPPER") || !strcasecmp(name, "LOWER")) && count == 1)
	{
		set_text(out, a[0].text, a[0].length);
		for(i = 0; i < out->length; i++)
			out->text[i] = toupper(name[0]) == 'U' ? toupper((unsigned char)out->text[i]) : tolower((unsigned char)out->text[i]);
		return 0;
	}
	if((!strcasecmp(name, "TRIM") || !strcasecmp(name, "RTRIM") || !strcasecmp(name, "LTRIM") || !strcasecmp(name, "ALLTRIM")) && count == 1)
	{
		int from = 0, to = a[0].length;

		if(toupper(name[0]) == 'L' || toupper(name[0]) == 'A')
			while(from < to && a[0].text[from] == ' ')
				from++;
		if(toupper(name[0]) != 'L')
			while(to > from && a[0].text[to - 1] == ' ')
				to--;
		set_text(out, a[0].text + from, to - from);
		return 0;
	}
	if(!strcasecmp(name, "LEN") && count == 1)
	{
		set_number(out, a[0].length);
		return 0;
	}
	if(!strcasecmp(name, "VAL") && count == 1)
	{
		set_number(out, atof(a[0].text));
		return 0;
	}
	if(!strcasecmp(name, "CTOD") && count == 1)
	{
		char ymd[9];

		if(!date_parse(a[0].text, ymd))
			strcpy(ymd, "        ");
		set_date(out, ymd);
		return 0;
	}
	if((!strcasecmp(name, "LEFT") || !strcasecmp(name, "RIGHT")) && count == 2 && a[1].type == 'N')
	{
		n = (int)a[1].number;
		if(n < 0)
			n = 0;
		if(n > a[0].length)
			n = a[0].length;
		set_text(out, toupper(name[0]) == 'L' ? a[0].text : a[0].text + a[0].length - n, n);
		return 0;
	}
	if(!strcasecmp(name, "SUBSTR") && (count == 2 || count == 3) && a[1].type == 'N' && (count == 2 || a[2].type == 'N'))
	{
		start = (int)a[1].number;
		if(start < 0)
			start = a[0].length + start + 1;
		if(start < 1)
			start = 1;
		n = count == 3 ? (int)a[2].number : a[0].length;
		if(start > a[0].length || n < 0)
			n = 0;
		else if(n > a[0].length - start + 1)
			n = a[0].length - start + 1;
		set_text(out, a[0].text + (n ? start - 1 : 0), n);
		return 0;
	}
	return -1;
}

static int parse_primary(Parser *parser, Value *out)
{
	const char *p;
	char name[64];
	int n;

	skip(parser);
	p = parser->p;
	if(*p == '(')
	{
		parser->p++;
		if(parse_or(parser, out))
			return -1;
		if(!accept(parser, ")"))
		{
			value_free(out);
			return -1;
		}
		return 0;
	}
	if(*p == '\'' || *p == '"')
	{
		const char *end = strchr(p + 1, *p);

		if(!end)
			return -1;
		set_text(out, p + 1, end - p - 1);
		parser->p = end + 1;
		return 0;
	}
	if(isdigit((unsigned char)*p) || (*p == '.' && isdigit((unsigned char)p[1])))
	{
		char *end;

		set_number(out, strtod(p, &end));
		if(end[-1] == '.' && isalpha((unsigned char)*end))
			end--;	/* 30.AND. : the dot starts the operator */
		parser->p = end;
		return 0;
	}
	if(accept(parser, ".T.") || accept(parser, ".Y."))
	{
		set_logical(out, 1);
		return 0;
	}
	if(accept(parser, ".F.") || accept(parser, ".N."))
	{
		set_logical(out, 0);
		return 0;
	}
	if(!isalpha((unsigned char)*p) && *p != '_')
		return -1;
	for(n = 0; isalnum((unsigned char)*p) || *p == '_'; p++)
		if(n < (int)sizeof name - 1)
			name[n++] = *p;
	name[n] = 0;
	parser->p = p;
	if(accept(parser, "("))
	{
		Value args[3];
		int count = 0, i, result;

		if(!accept(parser, ")"))
		{
			do
			{
				if(count == 3 || parse_or(parser, &args[count]))
				{
					for(i = 0; i < count; i++)
						value_free(&args[i]);
					return -1;
				}
				count++;
			}
			while(accept(parser, ","));
			if(!accept(parser, ")"))
			{
				for(i = 0; i < count; i++)
					value_free(&args[i]);
				return -1;
			}
		}
		result = function_call(parser, name, args, count, out);
		for(i = 0; i < count; i++)
			value_free(&args[i]);
		return result;
	}
	{
		Area *area = parser->area;
		const unsigned char *buffer = parser->buffer;
		Field *field;

		if(accept(parser, "->"))
		{
			char alias[64];

			strcpy(alias, name);
			skip(parser);
			p = parser->p;
			for(n = 0; isalnum((unsigned char)*p) || *p == '_'; p++)
				if(n < (int)sizeof name - 1)
					name[n++] = *p;
			name[n] = 0;
			parser->p = p;
			if(strcasecmp(alias, "FIELD") != 0 && (!area || strcasecmp(alias, area->alias) != 0))
			{
				area = area_by_alias(alias);
				buffer = area ? area->record : NULL;
			}
		}
		if(!area || !buffer || !(field = field_find(area, name)))
			return -1;
		field_value(area, buffer, field, out);
		if(out->text)
			out->length = strlen(out->text);
		return 0;
	}
}

static int parse_unary(Parser *parser, Value *out)
{
	if(accept(parser, "-"))
	{
		if(parse_unary(parser, out))
			return -1;
		if(out->type != 'N')
		{
			value_free(out);
			return -1;
		}
		out->number = -out->number;
		return 0;
	}
	if(accept(parser, "+"))
		return parse_unary(parser, out);
	return parse_primary(parser, out);
}

static int parse_multiply(Parser *parser, Value *out)
{
	Value right;
	char op;

	if(parse_unary(parser, out))
		return -1;
	for(;;)
	{
		skip(parser);
		op = *parser->p;
		if(op != '*' && op != '/' && op != '%')
			return 0;
		parser->p++;
		if(parse_unary(parser, &right))
		{
			value_free(out);
			return -1;
		}
		if(out->type != 'N' || right.type != 'N' || (op != '*' && right.number == 0))
		{
			value_free(out);
			value_free(&right);
			return -1;
		}
		if(op == '*')
			out->number *= right.number;
		else if(op == '/')
			out->number /= right.number;
		else
			out->number = fmod(out->number, right.number);
	}
}

static int parse_additive(Parser *parser, Value *out)
{
	Value right;
	char op, ymd[9];

	if(parse_multiply(parser, out))
		return -1;
	for(;;)
	{
		skip(parser);
		op = *parser->p;
		if((op != '+' && op != '-') || parser->p[1] == '>')
			return 0;
		parser->p++;
		if(parse_multiply(parser, &right))
		{
			value_free(out);
			return -1;
		}
		if(out->type == 'C' && right.type == 'C')
		{
			/* "-" moves the left side's trailing blanks to the end */
			int keep = out->length, length = out->length + right.length;
			char *text = malloc(length + 1);

			if(op == '-')
				while(keep > 0 && out->text[keep - 1] == ' ')
					keep--;
			memcpy(text, out->text, keep);
			memcpy(text + keep, right.text, right.length);
			memset(text + keep + right.length, ' ', length - keep - right.length);
			text[length] = 0;
			value_free(out);
			out->text = text;
			out->length = length;
		}
		else if(out->type == 'N' && right.type == 'N')
			out->number += op == '+' ? right.number : -right.number;
		else if(out->type == 'D' && right.type == 'N')
		{
			if(!date_blank(out))
			{
				ymd_from_days(date_days(out) + (long)(op == '+' ? right.number : -right.number), ymd);
				memcpy(out->text, ymd, 8);
			}
		}
		else if(out->type == 'N' && right.type == 'D' && op == '+')
		{
			double days = out->number;

			*out = right;
			right.text = NULL;
			if(!date_blank(out))
			{
				ymd_from_days(date_days(out) + (long)days, ymd);
				memcpy(out->text, ymd, 8);
			}
		}
		else if(out->type == 'D' && right.type == 'D' && op == '-')
		{
			double days = date_days(out) - date_days(&right);

			value_free(out);
			set_number(out, days);
		}
		else
		{
			value_free(out);
			value_free(&right);
			return -1;
		}
		value_free(&right);
	}
}

static int parse_comparison(Parser *parser, Value *out)
{
	static const char *ops[] = { "==", "!=", "<>", "<=", ">=", "=", "#", "<", ">", "$" };
	Value right;
	int op, result = 0, i;

	if(parse_additive(parser, out))
		return -1;
	for(op = 0; op < 10; op++)
		if(accept(parser, ops[op]))
			break;
	if(op == 10)
		return 0;
	if(parse_additive(parser, &right))
	{
		value_free(out);
		return -1;
	}
	if(op == 9)
	{
		if(out->type != 'C' || right.type != 'C')
			i = -1;
		else
		{
			i = 0;
			result = strstr(right.text, out->text) != NULL;
		}
	}
	else
	{
		/* == is always exact; the others follow SetExact */
		i = compare_values(out, &right, op == 0 ? 1 : settings.exact ? 2 : 0, &result);
		switch(op)
		{
		case 0: case 5: result = result == 0; break;
		case 1: case 2: case 6: result = result != 0; break;
		case 3: result = result <= 0; break;
		case 4: result = result >= 0; break;
		case 7: result = result < 0; break;
		default: result = result > 0; break;
		}
	}
	value_free(out);
	value_free(&right);
	if(i)
		return -1;
	set_logical(out, result);
	return 0;
}

static int parse_not(Parser *parser, Value *out)
{
	skip(parser);
	if(accept(parser, ".NOT.") || (parser->p[0] == '!' && parser->p[1] != '=' && accept(parser, "!")))
	{
		if(parse_not(parser, out))
			return -1;
		if(out->type != 'L')
		{
			value_free(out);
			return -1;
		}
		out->number = !out->number;
		return 0;
	}
	return parse_comparison(parser, out);
}

/* Level 1: terms of level 0 joined by .OR.; level 0: terms of parse_not joined by .AND. */
static int parse_logical(Parser *parser, Value *out, int level)
{
	Value right;

	if(level ? parse_logical(parser, out, 0) : parse_not(parser, out))
		return -1;
	while(accept(parser, level ? ".OR." : ".AND."))
	{
		if(level ? parse_logical(parser, &right, 0) : parse_not(parser, &right))
		{
			value_free(out);
			return -1;
		}
		if(out->type != 'L' || right.type != 'L')
		{
			value_free(out);
			value_free(&right);
			return -1;
		}
		out->number = level ? out->number || right.number : out->number && right.number;
	}
	return 0;
}

static int parse_or(Parser *parser, Value *out)
{
	return parse_logical(parser, out, 1);
}

int expression_eval(Area *area, const unsigned char *buffer, int recno, const char *expression, Value *out)
{
	Parser parser;

	out->type = 0;
	out->text = NULL;
	out->number = 0;
	out->length = 0;
	if(!expression)
		return -1;
	parser.area = area;
	parser.buffer = buffer;
	parser.recno = recno;
	parser.p = expression;
	if(parse_or(&parser, out))
	{
		out->type = 0;
		out->text = NULL;
		return -1;
	}
	skip(&parser);
	if(*parser.p)
	{
		value_free(out);
		out->type = 0;
		return -1;
	}
	return 0;
}

int expression_true(Area *area, const unsigned char *buffer, int recno, const char *expression)
{
	Value value;
	int result;

	if(expression_eval(area, buffer, recno, expression, &value))
		return 0;
	result = value.type == 'L' && value.number != 0;
	value_free(&value);
	return result;
}
