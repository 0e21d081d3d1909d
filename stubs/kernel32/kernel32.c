/*
 * Stands in for kernel32's private-profile (INI file) functions on Linux. IniFile P/Invokes
 * WritePrivateProfileString, WritePrivateProfileSection, GetPrivateProfileString,
 * GetPrivateProfileInt, GetPrivateProfileSection and GetPrivateProfileSectionNames from
 * "kernel32"; the build compiles this file into libkernel32.so beside the assemblies, where Mono
 * finds it. Behaviour as on Windows, as far as IniFile relies on it: ANSI (char *) strings, the
 * file holding one byte a character as in Windows-1252 (Mono hands strings over as UTF-8: the
 * string parameters are turned into those bytes, other characters into '?', and the value that
 * GetPrivateProfileString returns back into UTF-8; the section blocks are bytes of the file);
 * section and key names compare case-insensitively; a missing file reads as empty and the first
 * write creates it; a missing key gives the default; counts are characters copied, without the
 * final zero, cut to the buffer as Windows cuts them; sections and section names come as
 * zero-separated blocks ending in a double zero. A failed write returns FALSE with the Win32
 * error code in errno, which Mono hands to Marshal.GetLastWin32Error (SetLastError = true).
 */
#define _GNU_SOURCE
#include <ctype.h>
#include <errno.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

/* One line of the file: raw as read or written; name is a section's name (sect set) or a key's
   name with value the text after '=' (NULL without '='); both NULL for blank and comment lines. */
typedef struct { char *raw, *work, *name, *value; int sect; } Line;
typedef struct { Line *l; int n; } Ini;

static char *trim(char *s)
{
  char *e;
  while (isspace((unsigned char)*s)) s++;
  for (e = s + strlen(s); e > s && isspace((unsigned char)e[-1]); ) *--e = 0;
  return s;
}

static void insert(Ini *ini, int at, const char *raw)
{
  Line *l;
  char *s, *e;
  ini->l = realloc(ini->l, (ini->n + 1) * sizeof(Line));
  memmove(ini->l + at + 1, ini->l + at, (ini->n - at) * sizeof(Line));
  ini->n++;
  l = &ini->l[at];
  memset(l, 0, sizeof *l);
  l->raw = strdup(raw);
  s = trim(l->work = strdup(raw));
  if (*s == '[' && (e = strchr(s, ']')) != NULL) {
    *e = 0;
    l->name = trim(s + 1);
    l->sect = 1;
  } else if (*s && *s != ';') {
    if ((e = strchr(s, '=')) != NULL) {
      *e = 0;
      l->value = trim(e + 1);
    }
    l->name = trim(s);
  }
}

static void drop(Ini *ini, int at)
{
  free(ini->l[at].raw);
  free(ini->l[at].work);
  memmove(ini->l + at, ini->l + at + 1, (ini->n - at - 1) * sizeof(Line));
  ini->n--;
}

static void unload(Ini *ini)
{
  while (ini->n > 0) drop(ini, ini->n - 1);
  free(ini->l);
}

/* A missing or unreadable file reads as empty. */
static void load(Ini *ini, const char *path)
{
  FILE *f = path ? fopen(path, "rb") : NULL;
  char *buf = NULL;
  size_t cap = 0;
  ssize_t len;
  ini->l = NULL;
  ini->n = 0;
  if (!f) return;
  while ((len = getline(&buf, &cap, f)) >= 0) {
    while (len > 0 && (buf[len - 1] == '\n' || buf[len - 1] == '\r')) buf[--len] = 0;
    insert(ini, ini->n, buf);
  }
  free(buf);
  fclose(f);
}

/* The UTF-8 string s as one byte a character: characters up to U+00FF as their byte, others as
   '?'; NULL stays NULL. */
static char *to_ansi(const char *s)
{
  char *r, *o;
  unsigned char c;
  unsigned long u;
  int n;
  if (!s) return NULL;
  r = o = malloc(strlen(s) + 1);
  while ((c = (unsigned char)*s++) != 0) {
    n = c >= 0xF0 ? 3 : c >= 0xE0 ? 2 : c >= 0xC0 ? 1 : 0;
    for (u = n ? c & (0x3F >> n) : c; n-- > 0 && (*s & 0xC0) == 0x80; ) u = u << 6 | (*s++ & 0x3F);
    *o++ = u <= 0xFF ? (char)u : '?';
  }
  *o = 0;
  return r;
}

/* Sets errno to the Win32 code for the C error e and returns FALSE. */
static int fail(int e)
{
  errno = (e == ENOENT || e == ENOTDIR) ? 3 /* ERROR_PATH_NOT_FOUND */
        : (e == EACCES || e == EPERM || e == EROFS || e == EISDIR) ? 5 /* ERROR_ACCESS_DENIED */
        : e == EINVAL ? 87 /* ERROR_INVALID_PARAMETER */
        : 29 /* ERROR_WRITE_FAULT */;
  return 0;
}

/* Writes the lines back with Windows line ends; returns TRUE or, on failure, fail(). */
static int save(Ini *ini, const char *path)
{
  FILE *f = fopen(path, "wb");
  int i, e, ok = f != NULL;
  for (i = 0; ok && i < ini->n; i++) ok = fprintf(f, "%s\r\n", ini->l[i].raw) >= 0;
  if (f && fclose(f) != 0) ok = 0;
  e = errno;
  unload(ini);
  return ok ? 1 : fail(e);
}

static int find_sect(Ini *ini, const char *sect)
{
  int i;
  for (i = 0; sect && i < ini->n; i++)
    if (ini->l[i].sect && !strcasecmp(ini->l[i].name, sect)) return i;
  return -1;
}

/* Index of the next section header after s, or the line count. */
static int sect_end(Ini *ini, int s)
{
  for (s++; s < ini->n && !ini->l[s].sect; s++) ;
  return s;
}

static int find_key(Ini *ini, int s, const char *key)
{
  int i, e = sect_end(ini, s);
  for (i = s + 1; key && i < e; i++)
    if (ini->l[i].name && !strcasecmp(ini->l[i].name, key)) return i;
  return -1;
}

/* The section's header index, appended at the end when missing. */
static int add_sect(Ini *ini, const char *sect)
{
  int s = find_sect(ini, sect);
  char *raw;
  if (s >= 0) return s;
  if (asprintf(&raw, "[%s]", sect) < 0) return -1;
  insert(ini, ini->n, raw);
  free(raw);
  return ini->n - 1;
}

/* Sets key=value in section s: replaces the key's line, keeping the name as written there, or
   adds one after the section's last non-blank line. */
static void set_key(Ini *ini, int s, const char *key, const char *value)
{
  int k = find_key(ini, s, key), at = sect_end(ini, s);
  char *raw;
  if (asprintf(&raw, "%s=%s", k >= 0 ? ini->l[k].name : key, value) < 0) return;
  if (k >= 0) {
    drop(ini, k);
    at = k;
  } else {
    while (at > s + 1 && !ini->l[at - 1].name && !ini->l[at - 1].raw[strspn(ini->l[at - 1].raw, " \t")]) at--;
  }
  insert(ini, at, raw);
  free(raw);
}

/* A NULL key deletes the section, a NULL value the key; else the key is set, creating section
   and file as needed. */
static int write_string(const char *sect, const char *key, const char *value, const char *path)
{
  Ini ini;
  int s, k, e;
  if (!sect || !path) return fail(EINVAL);
  load(&ini, path);
  if (!key) {
    if ((s = find_sect(&ini, sect)) >= 0)
      for (e = sect_end(&ini, s); e > s; e--) drop(&ini, s);
  } else if (!value) {
    if ((s = find_sect(&ini, sect)) >= 0 && (k = find_key(&ini, s, key)) >= 0) drop(&ini, k);
  } else if ((s = add_sect(&ini, sect)) >= 0) {
    set_key(&ini, s, key, value);
  }
  return save(&ini, path);
}

int WritePrivateProfileString(const char *sect, const char *key, const char *value, const char *path)
{
  char *s = to_ansi(sect), *k = to_ansi(key), *v = to_ansi(value);
  int r = write_string(s, k, v, path);
  free(s);
  free(k);
  free(v);
  return r;
}

/* Replaces the section's keys by the key=value strings of the block (zero-separated, ending in a
   double zero); strings without '=' are skipped, as Windows does. */
int WritePrivateProfileSection(const char *sect, const char *block, const char *path)
{
  Ini ini;
  int s, i;
  char *item, *eq, *name;
  if (!block) return WritePrivateProfileString(sect, NULL, NULL, path);
  if (!sect || !path) return fail(EINVAL);
  load(&ini, path);
  s = add_sect(&ini, name = to_ansi(sect));
  free(name);
  for (i = sect_end(&ini, s) - 1; i > s; i--)
    if (ini.l[i].name) drop(&ini, i);
  for (; *block; block += strlen(block) + 1) {
    item = strdup(block);
    if ((eq = strchr(item, '=')) != NULL) {
      *eq = 0;
      set_key(&ini, s, trim(item), trim(eq + 1));
    }
    free(item);
  }
  return save(&ini, path);
}

/* Copies the key's value (quotes around it dropped) or, when missing, the default (trailing
   blanks dropped) as UTF-8; at most size - 1 characters, and no more bytes, plus a zero; returns
   the characters copied. */
int GetPrivateProfileString(const char *sect, const char *key, const char *def, char *buf, int size, const char *path)
{
  Ini ini;
  int s, k, n, o;
  char *v = to_ansi(def ? def : ""), *a_sect = to_ansi(sect), *a_key = to_ansi(key);
  const char *src;
  size_t len;
  unsigned char c;
  load(&ini, path);
  if ((s = find_sect(&ini, a_sect)) >= 0 && (k = find_key(&ini, s, a_key)) >= 0 && ini.l[k].value) {
    src = ini.l[k].value;
    len = strlen(src);
    if (len >= 2 && (*src == '"' || *src == '\'') && src[len - 1] == *src) { src++; len -= 2; }
    free(v);
    v = strndup(src, len);
  } else {
    for (len = strlen(v); len > 0 && v[len - 1] == ' '; ) v[--len] = 0;
  }
  unload(&ini);
  free(a_sect);
  free(a_key);
  if (size <= 0) { free(v); return 0; }
  for (n = o = 0; (c = (unsigned char)v[n]) != 0 && o + 1 + (c >= 0x80) < size; n++)
    if (c < 0x80) buf[o++] = c;
    else { buf[o++] = 0xC0 | c >> 6; buf[o++] = 0x80 | (c & 0x3F); }
  buf[o] = 0;
  free(v);
  return n;
}

/* The key's value as an integer; the default when the key is missing or empty. */
int GetPrivateProfileInt(const char *sect, const char *key, int def, const char *path)
{
  char buf[64];
  if (GetPrivateProfileString(sect, key, "", buf, sizeof buf, path) == 0) return def;
  return (int)strtol(buf, NULL, 10);
}

/* Puts the block (len characters, each string with its zero) into buf: the count without the
   final zero, or size - 2 with the last string cut and two zeros when it does not fit. */
static int put_block(char *block, size_t len, char *buf, int size)
{
  if (size < 2) { if (size == 1) *buf = 0; free(block); return 0; }
  if ((int)len + 1 > size) len = size - 2;
  memcpy(buf, block, len);
  buf[len] = 0;
  if (len == 0 || (int)len == size - 2) buf[len + 1] = 0;
  free(block);
  return (int)len;
}

/* The section's lines as key=value strings; comment and blank lines left out. */
int GetPrivateProfileSection(const char *sect, char *buf, int size, const char *path)
{
  Ini ini;
  int s, i, e;
  char *block = NULL, *name = to_ansi(sect);
  size_t len = 0;
  FILE *f = open_memstream(&block, &len);
  load(&ini, path);
  s = find_sect(&ini, name);
  free(name);
  if (s >= 0)
    for (i = s + 1, e = sect_end(&ini, s); i < e; i++)
      if (ini.l[i].name) {
        fputs(ini.l[i].name, f);
        if (ini.l[i].value) fprintf(f, "=%s", ini.l[i].value);
        fputc(0, f);
      }
  fclose(f);
  unload(&ini);
  return put_block(block, len, buf, size);
}

int GetPrivateProfileSectionNames(char *buf, int size, const char *path)
{
  Ini ini;
  int i;
  char *block = NULL;
  size_t len = 0;
  FILE *f = open_memstream(&block, &len);
  load(&ini, path);
  for (i = 0; i < ini.n; i++)
    if (ini.l[i].sect) { fputs(ini.l[i].name, f); fputc(0, f); }
  fclose(f);
  unload(&ini);
  return put_block(block, len, buf, size);
}
