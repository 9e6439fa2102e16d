/*
 * A stand-in for the native virtual machine that the program loads as WP120VM.DLL and wp120vm.dll:
 * a host program that is not rebuilt here. It exports what CAccesVM and CDotNetExecution import,
 * with the records of src/ field for field: the typed stacks of the operations (PileDotNet_*), the
 * machine's arrays (TabDotNet_*), the errors (ErreurDotNet_*), the calls of the machine's
 * procedures (*AppelDelegueDotNet) and RunDotNet, which runs the machine's "program": a script read
 * from standard input, one callback of the table a line, printing a line for each.
 */
#define _GNU_SOURCE
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define EXPORT __attribute__((visibility("default")))

/* The type codes of CDotNetOperation; T_AUCUN asks ConvertitPileDotNet for no conversion. */
enum { T_AUCUN, T_BOOL, T_UI1, T_UI2, T_UI4, T_UI8, T_I1, T_I2, T_I4, T_I8, T_R4, T_R8, T_DECIMAL, T_UIX, T_STR, T_CAR,
	T_DATETIME, T_DUREE, T_OBJET_NET, T_ARR, T_NB };
static const char *g_tabNomType[T_NB] = { "AUCUN", "BOOL", "UI1", "UI2", "UI4", "UI8", "I1", "I2", "I4", "I8", "R4", "R8",
	"DECIMAL", "UIX", "STR", "CAR", "DATETIME", "DUREE", "OBJET_NET", "ARR" };
/* The .NET type of each, for the ParametreNET of a method named without its signature. */
static const char *g_tabTypeDotNet[T_NB] = { "", "System.Boolean", "System.Byte", "System.UInt16", "System.UInt32",
	"System.UInt64", "System.SByte", "System.Int16", "System.Int32", "System.Int64", "System.Single", "System.Double",
	"System.Decimal", "System.IntPtr", "System.String", "System.Char", "System.DateTime", "System.TimeSpan",
	"System.Object", "System.Array" };

/* Strings cross as BSTR: UTF-16 after a 4-byte length in bytes. */
typedef uint16_t *BSTR;

typedef struct { void *pOperation; } CInfoOperationDotNet;
typedef struct { BSTR Assemblage, NameSpace, Classe; } CXInfoClasseDotNet;
typedef struct { int Identifiant; BSTR Nom; BSTR ParametreNET; int NbParametre; } CXInfoMethodeDotNet;
typedef struct { BSTR Nom; } CXInfoMembreDotNet;
typedef struct { int nTypeElement; int nNbElement; } CTableauDotNet;
typedef struct { int nAnnee, nMois, nJour, nHeure, nMinute, nSeconde, nMilliseconde; } CDateTimeDotNet;
typedef struct { int64_t nMillisecondes; } CDureeDotNet;
/* CInfoManipDotNet: its 25 pointers, in the order of g_tabRappel. */
typedef struct { void *tabRappel[25]; } CInfoManipDotNet;

/*
 * One value of a stack or an array. Integers, characters and durations are in i; UI8, I8, R4,
 * R8, DECIMAL (flags, hi, lo, mid, as .NET lays it out), dates and durations start the union, so
 * that a pointer to the union is a pointer to the value.
 */
typedef struct TABLEAU TABLEAU;
typedef struct {
	int nType;
	union { int64_t i; float f; double r; uint32_t d[4]; CDateTimeDotNet dt; BSTR s; void *p; TABLEAU *t; } u;
} VALEUR;
struct TABLEAU { int nType; int nNb; VALEUR *tab; };
/* An operation: its slots, the value last read (what a getter's pointer points to), its error. */
typedef struct { int nNb; VALEUR *tab; VALEUR vLue; char *sErreur; size_t nErreur; } OPERATION;

/* The instances that came back, $1 to $N; $0 is the null pointer. */
static void *g_tabInstance[1 << 12];
static int g_nInstance;
/* Operations opened by AvantAppelDelegueDotNet and not yet closed by ApresAppelDelegueDotNet */
static int g_nOuverte;

static int NumeroInstance(void *p)
{
	int i;
	if (!p)
		return 0;
	for (i = 1; i <= g_nInstance; i++)
		if (g_tabInstance[i] == p)
			return i;
	if (g_nInstance + 1 == sizeof g_tabInstance / sizeof *g_tabInstance)
		return 0;
	g_tabInstance[++g_nInstance] = p;
	return g_nInstance;
}

static BSTR NouveauBSTR(const uint16_t *s, uint32_t n)
{
	uint32_t *p = malloc(4 + 2 * n + 2);
	p[0] = 2 * n;
	if (n)
		memcpy(p + 1, s, 2 * n);
	((uint16_t *)(p + 1))[n] = 0;
	return (BSTR)(p + 1);
}

static uint32_t LongueurBSTR(BSTR s) { return s ? ((uint32_t *)s)[-1] / 2 : 0; }
static void LibereBSTR(BSTR s) { if (s) free((uint32_t *)s - 1); }

/* UTF-8 text to a BSTR, for the characters of the BMP. */
static BSTR Utf8VersBSTR(const char *s)
{
	const unsigned char *c = (const unsigned char *)s;
	uint16_t *tab = malloc(2 * strlen(s) + 2);
	uint32_t n = 0;
	BSTR b;
	while (*c) {
		if (*c < 0x80)
			tab[n++] = *c++;
		else if ((*c & 0xE0) == 0xC0 && c[1]) {
			tab[n++] = (c[0] & 0x1F) << 6 | (c[1] & 0x3F);
			c += 2;
		} else if (c[1] && c[2]) {
			tab[n++] = (c[0] & 0x0F) << 12 | (c[1] & 0x3F) << 6 | (c[2] & 0x3F);
			c += 3;
		} else
			c++;
	}
	b = NouveauBSTR(tab, n);
	free(tab);
	return b;
}

static void EcritUtf16(FILE *f, const uint16_t *s, uint32_t n)
{
	uint32_t k;
	for (k = 0; k < n; k++) {
		unsigned c = s[k];
		if (c < 0x80)
			fputc(c, f);
		else if (c < 0x800)
			fprintf(f, "%c%c", 0xC0 | c >> 6, 0x80 | (c & 0x3F));
		else
			fprintf(f, "%c%c%c", 0xE0 | c >> 12, 0x80 | (c >> 6 & 0x3F), 0x80 | (c & 0x3F));
	}
}

static void EcritBSTR(FILE *f, BSTR s) { EcritUtf16(f, s, LongueurBSTR(s)); }

static void EcritDecimal(FILE *f, const uint32_t *d)
{
	unsigned __int128 m = (unsigned __int128)d[1] << 64 | (uint64_t)d[3] << 32 | d[2];
	int nEchelle = d[0] >> 16 & 0xFF, n = 0;
	char tab[64];
	do {
		tab[n++] = '0' + (int)(m % 10);
		m /= 10;
	} while (m || n <= nEchelle);
	if (d[0] >> 31)
		fputc('-', f);
	while (n--) {
		fputc(tab[n], f);
		if (n == nEchelle && n)
			fputc('.', f);
	}
}

static int AnalyseDecimal(const char *s, uint32_t *d)
{
	unsigned __int128 m = 0;
	int nEchelle = -1, bNegatif = *s == '-';
	if (*s == '-' || *s == '+')
		s++;
	if (!*s)
		return 0;
	for (; *s; s++) {
		if (*s == '.' && nEchelle < 0)
			nEchelle = 0;
		else if (*s >= '0' && *s <= '9') {
			m = m * 10 + (*s - '0');
			if (nEchelle >= 0)
				nEchelle++;
			if (m >> 96)
				return 0;
		} else
			return 0;
	}
	if (nEchelle > 28)
		return 0;
	d[0] = (uint32_t)bNegatif << 31 | (uint32_t)(nEchelle < 0 ? 0 : nEchelle) << 16;
	d[1] = (uint32_t)(m >> 64);
	d[2] = (uint32_t)m;
	d[3] = (uint32_t)(m >> 32);
	return 1;
}

/* A value as text: TYPE:text with its type, text alone without. */
static void EcritValeur(FILE *f, const VALEUR *v, int bAvecType)
{
	int i;
	uint16_t c;
	if (bAvecType)
		fprintf(f, "%s:", g_tabNomType[v->nType]);
	switch (v->nType) {
	case T_AUCUN:
		break;
	case T_UI8: case T_UIX:
		fprintf(f, "%llu", (unsigned long long)v->u.i);
		break;
	case T_R4:
		fprintf(f, "%.7g", v->u.f);
		break;
	case T_R8:
		fprintf(f, "%.15g", v->u.r);
		break;
	case T_DECIMAL:
		EcritDecimal(f, v->u.d);
		break;
	case T_STR:
		EcritBSTR(f, v->u.s);
		break;
	case T_CAR:
		c = (uint16_t)v->u.i;
		EcritUtf16(f, &c, 1);
		break;
	case T_DATETIME:
		fprintf(f, "%04d-%02d-%02dT%02d:%02d:%02d.%03d", v->u.dt.nAnnee, v->u.dt.nMois, v->u.dt.nJour, v->u.dt.nHeure,
			v->u.dt.nMinute, v->u.dt.nSeconde, v->u.dt.nMilliseconde);
		break;
	case T_OBJET_NET:
		fprintf(f, "$%d", NumeroInstance(v->u.p));
		break;
	case T_ARR:
		fprintf(f, "%s:", g_tabNomType[v->u.t->nType]);
		for (i = 0; i < v->u.t->nNb; i++) {
			if (i)
				fputc(',', f);
			EcritValeur(f, &v->u.t->tab[i], 0);
		}
		break;
	default:
		fprintf(f, "%lld", (long long)v->u.i);
	}
}

static void Vide(VALEUR *v)
{
	int i;
	if (v->nType == T_STR)
		LibereBSTR(v->u.s);
	if (v->nType == T_ARR && v->u.t) {
		for (i = 0; i < v->u.t->nNb; i++)
			Vide(&v->u.t->tab[i]);
		free(v->u.t->tab);
		free(v->u.t);
	}
	memset(v, 0, sizeof *v);
}

static TABLEAU *NouveauTableau(int nType, int nNb)
{
	TABLEAU *t = malloc(sizeof *t);
	int i;
	t->nType = nType;
	t->nNb = nNb;
	t->tab = calloc(nNb ? nNb : 1, sizeof(VALEUR));
	for (i = 0; i < nNb; i++)
		t->tab[i].nType = nType;
	return t;
}

static int TypeNomme(const char *s, size_t n)
{
	int k;
	for (k = T_BOOL; k < T_NB; k++)
		if (strlen(g_tabNomType[k]) == n && !strncmp(s, g_tabNomType[k], n))
			return k;
	return T_AUCUN;
}

static int Analyse(int nType, const char *s, VALEUR *v);

/* ELEMENT:e1,e2,... ; the machine's arrays hold no arrays. */
static int AnalyseTableau(const char *s, VALEUR *v)
{
	const char *p = strchr(s, ':');
	int nType = p ? TypeNomme(s, p - s) : T_AUCUN, nNb = 0, bOk = 1;
	char *sCopie, *sReste, *sElement;
	if (nType == T_AUCUN || nType == T_ARR)
		return 0;
	for (s = p + 1; *s; s++)
		nNb += *s == ',';
	v->u.t = NouveauTableau(nType, p[1] ? nNb + 1 : 0);
	sReste = sCopie = strdup(p + 1);
	for (nNb = 0; nNb < v->u.t->nNb && (sElement = strsep(&sReste, ",")); nNb++)
		bOk &= Analyse(nType, sElement, &v->u.t->tab[nNb]);
	free(sCopie);
	return bOk;
}

/* The text of a value of the type; 0 where it is none. */
static int Analyse(int nType, const char *s, VALEUR *v)
{
	char *sFin;
	BSTR b;
	int n = 0;
	memset(v, 0, sizeof *v);
	v->nType = nType;
	switch (nType) {
	case T_AUCUN:
		return 0;
	case T_R4:
		v->u.f = strtof(s, &sFin);
		return *s && !*sFin;
	case T_R8:
		v->u.r = strtod(s, &sFin);
		return *s && !*sFin;
	case T_DECIMAL:
		return AnalyseDecimal(s, v->u.d);
	case T_STR:
		v->u.s = Utf8VersBSTR(s);
		return 1;
	case T_CAR:
		b = Utf8VersBSTR(s);
		v->u.i = b[0];
		n = LongueurBSTR(b) == 1;
		LibereBSTR(b);
		return n;
	case T_DATETIME:
		return sscanf(s, "%d-%d-%dT%d:%d:%d.%d%n", &v->u.dt.nAnnee, &v->u.dt.nMois, &v->u.dt.nJour, &v->u.dt.nHeure,
			&v->u.dt.nMinute, &v->u.dt.nSeconde, &v->u.dt.nMilliseconde, &n) == 7 && !s[n];
	case T_OBJET_NET:
		n = *s == '$' ? (int)strtol(s + 1, &sFin, 10) : -1;
		if (n < 0 || n > g_nInstance || !s[1] || *sFin)
			return 0;
		v->u.p = g_tabInstance[n];
		return 1;
	case T_ARR:
		return AnalyseTableau(s, v);
	default:
		/* Integers, BOOL, DUREE in milliseconds; a real is truncated. */
		v->u.i = nType == T_UI8 || nType == T_UIX ? (int64_t)strtoull(s, &sFin, 10) : strtoll(s, &sFin, 10);
		if (*sFin)
			v->u.i = (int64_t)strtod(s, &sFin);
		if (nType == T_BOOL)
			v->u.i = v->u.i != 0;
		return *s && !*sFin;
	}
}

/*
 * Converts a value to the type, through its text: numbers to one another, numbers and characters
 * to and from strings (a character is its code for a number), dates and durations to and from
 * strings. Objects and arrays stay what they are. 0 where it can't.
 */
static int Convertit(VALEUR *v, int nType)
{
	VALEUR vNouveau;
	char *sTexte;
	size_t nTexte;
	FILE *f;
	int bOk;
	if (v->nType == nType)
		return 1;
	if (v->nType == T_AUCUN || nType == T_AUCUN || v->nType >= T_OBJET_NET || nType >= T_OBJET_NET)
		return 0;
	f = open_memstream(&sTexte, &nTexte);
	if (v->nType == T_CAR && nType != T_STR)
		fprintf(f, "%d", (int)v->u.i);
	else
		EcritValeur(f, v, 0);
	fclose(f);
	bOk = Analyse(nType == T_CAR && v->nType != T_STR ? T_I4 : nType, sTexte, &vNouveau);
	free(sTexte);
	if (!bOk) {
		Vide(&vNouveau);
		return 0;
	}
	Vide(v);
	*v = vNouveau;
	v->nType = nType;
	return 1;
}

static VALEUR *Case(CInfoOperationDotNet *o, int n)
{
	OPERATION *op = o->pOperation;
	return n >= 0 && n < op->nNb ? &op->tab[n] : NULL;
}

static VALEUR *Element(TABLEAU *t, int n) { return t && n >= 0 && n < t->nNb ? &t->tab[n] : NULL; }

/* A copy of the value converted to the type (its zero where it can't), kept until the next read. */
static VALEUR *Lit(CInfoOperationDotNet *o, const VALEUR *v, int nType)
{
	OPERATION *op = o->pOperation;
	Vide(&op->vLue);
	if (v && v->nType != T_ARR) {
		op->vLue = *v;
		if (v->nType == T_STR)
			op->vLue.u.s = NouveauBSTR(v->u.s, LongueurBSTR(v->u.s));
	}
	if (!Convertit(&op->vLue, nType)) {
		Vide(&op->vLue);
		op->vLue.nType = nType;
	}
	return &op->vLue;
}

/* Stores the value in the slot or element; 0, the value dropped, where there is none or the
   element is of another type. */
static int Range(VALEUR *pDestination, VALEUR v, int nTypeExige)
{
	if (!pDestination || (nTypeExige && v.nType != nTypeExige)) {
		Vide(&v);
		return 0;
	}
	Vide(pDestination);
	*pDestination = v;
	return 1;
}

static VALEUR Entier(int nType, int64_t n)
{
	VALEUR v = { nType };
	v.u.i = n;
	return v;
}

static VALEUR Memoire(int nType, const void *p, size_t nTaille)
{
	VALEUR v = { nType };
	memcpy(&v.u, p, nTaille);
	return v;
}

#define TYPE_TAB(t) ((t) ? (t)->nType : T_AUCUN)

/* Values that cross as themselves. */
#define ACCES_VALEUR(NOM, TYPE_LU, TYPE_ECRIT, CODE) \
EXPORT TYPE_LU PileDotNet_Get##NOM(CInfoOperationDotNet *o, int n) { return (TYPE_LU)Lit(o, Case(o, n), CODE)->u.i; } \
EXPORT TYPE_LU TabDotNet_Get##NOM(CInfoOperationDotNet *o, TABLEAU *t, int n) { return (TYPE_LU)Lit(o, Element(t, n), CODE)->u.i; } \
EXPORT int PileDotNet_Set##NOM(CInfoOperationDotNet *o, int n, TYPE_ECRIT x) { return Range(Case(o, n), Entier(CODE, x), 0); } \
EXPORT int TabDotNet_Set##NOM(CInfoOperationDotNet *o, TABLEAU *t, int n, TYPE_ECRIT x) \
	{ return Range(Element(t, n), Entier(CODE, x), TYPE_TAB(t)); }
/* Values that cross as a pointer to them; the getters of dates and durations fill a record. */
#define ECRIT_POINTEUR(NOM, CODE, TAILLE) \
EXPORT int PileDotNet_Set##NOM(CInfoOperationDotNet *o, int n, const void *p) { return Range(Case(o, n), Memoire(CODE, p, TAILLE), 0); } \
EXPORT int TabDotNet_Set##NOM(CInfoOperationDotNet *o, TABLEAU *t, int n, const void *p) \
	{ return Range(Element(t, n), Memoire(CODE, p, TAILLE), TYPE_TAB(t)); }
#define ACCES_POINTEUR(NOM, CODE, TAILLE) ECRIT_POINTEUR(NOM, CODE, TAILLE) \
EXPORT void *PileDotNet_Get##NOM(CInfoOperationDotNet *o, int n) { return &Lit(o, Case(o, n), CODE)->u; } \
EXPORT void *TabDotNet_Get##NOM(CInfoOperationDotNet *o, TABLEAU *t, int n) { return &Lit(o, Element(t, n), CODE)->u; }
#define ACCES_RECORD(NOM, CODE, TAILLE) ECRIT_POINTEUR(NOM, CODE, TAILLE) \
EXPORT void PileDotNet_Get##NOM(CInfoOperationDotNet *o, int n, void *p) { memcpy(p, &Lit(o, Case(o, n), CODE)->u, TAILLE); } \
EXPORT void TabDotNet_Get##NOM(CInfoOperationDotNet *o, TABLEAU *t, int n, void *p) \
	{ memcpy(p, &Lit(o, Element(t, n), CODE)->u, TAILLE); }

ACCES_VALEUR(BOOL, int, uint8_t, T_BOOL)
ACCES_VALEUR(UI1, uint8_t, uint8_t, T_UI1)
ACCES_VALEUR(UI2, uint16_t, uint16_t, T_UI2)
ACCES_VALEUR(UI4, uint32_t, uint32_t, T_UI4)
ACCES_VALEUR(I1, int8_t, int8_t, T_I1)
ACCES_VALEUR(I2, int16_t, int16_t, T_I2)
ACCES_VALEUR(I4, int32_t, int32_t, T_I4)
ACCES_VALEUR(UIX, intptr_t, intptr_t, T_UIX)
ACCES_VALEUR(CAR, int, int, T_CAR)
ACCES_POINTEUR(UI8, T_UI8, 8)
ACCES_POINTEUR(I8, T_I8, 8)
ACCES_POINTEUR(R4, T_R4, 4)
ACCES_POINTEUR(R8, T_R8, 8)
ACCES_POINTEUR(DECIMAL, T_DECIMAL, 16)
ACCES_RECORD(DATETIME, T_DATETIME, sizeof(CDateTimeDotNet))
ACCES_RECORD(DUREE, T_DUREE, sizeof(CDureeDotNet))

/* A string is copied: the one passed belongs to the caller. */
static VALEUR Chaine(BSTR s)
{
	VALEUR v = { T_STR };
	v.u.s = NouveauBSTR(s, LongueurBSTR(s));
	return v;
}

EXPORT BSTR PileDotNet_GetSTR(CInfoOperationDotNet *o, int n) { return Lit(o, Case(o, n), T_STR)->u.s; }
EXPORT BSTR TabDotNet_GetSTR(CInfoOperationDotNet *o, TABLEAU *t, int n) { return Lit(o, Element(t, n), T_STR)->u.s; }
EXPORT int PileDotNet_SetSTR(CInfoOperationDotNet *o, int n, BSTR s) { return Range(Case(o, n), Chaine(s), 0); }
EXPORT int TabDotNet_SetSTR(CInfoOperationDotNet *o, TABLEAU *t, int n, BSTR s) { return Range(Element(t, n), Chaine(s), TYPE_TAB(t)); }

EXPORT void *PileDotNet_GetOBJET_NET(CInfoOperationDotNet *o, int n) { return Lit(o, Case(o, n), T_OBJET_NET)->u.p; }
EXPORT void *TabDotNet_GetOBJET_NET(CInfoOperationDotNet *o, TABLEAU *t, int n) { return Lit(o, Element(t, n), T_OBJET_NET)->u.p; }
EXPORT int PileDotNet_SetOBJET_NET(CInfoOperationDotNet *o, int n, void *p) { return Range(Case(o, n), Memoire(T_OBJET_NET, &p, sizeof p), 0); }
EXPORT int TabDotNet_SetOBJET_NET(CInfoOperationDotNet *o, TABLEAU *t, int n, void *p)
	{ return Range(Element(t, n), Memoire(T_OBJET_NET, &p, sizeof p), TYPE_TAB(t)); }

EXPORT TABLEAU *PileDotNet_GetARR(CInfoOperationDotNet *o, int n)
{
	VALEUR *v = Case(o, n);
	return v && v->nType == T_ARR ? v->u.t : NULL;
}

/* The slot takes the array made by TabDotNet_GetTab. */
EXPORT int PileDotNet_SetARR(CInfoOperationDotNet *o, int n, TABLEAU *t) { return Range(Case(o, n), Memoire(T_ARR, &t, sizeof t), 0); }

EXPORT TABLEAU *TabDotNet_GetTab(CInfoOperationDotNet *o, CTableauDotNet *pInfo)
{
	if (pInfo->nTypeElement <= T_AUCUN || pInfo->nTypeElement >= T_ARR || pInfo->nNbElement < 0)
		return NULL;
	return NouveauTableau(pInfo->nTypeElement, pInfo->nNbElement);
}

EXPORT void TabDotNet_GetInfo(CInfoOperationDotNet *o, TABLEAU *t, CTableauDotNet *pInfo)
{
	pInfo->nTypeElement = TYPE_TAB(t);
	pInfo->nNbElement = t ? t->nNb : 0;
}

/* Converts slot n in place; with T_AUCUN, converts nothing. Gives the slot's type, 0 where it can't. */
EXPORT int ConvertitPileDotNet(CInfoOperationDotNet *o, int n, int nType)
{
	VALEUR *v = Case(o, n);
	if (!v || v->nType == T_AUCUN || nType < T_AUCUN || nType >= T_NB)
		return 0;
	if (nType == T_AUCUN)
		return v->nType;
	return Convertit(v, nType) ? nType : 0;
}

/* Starts the text of the operation's error, "Kind: ...", which the caller writes and closes. */
static FILE *Erreur(CInfoOperationDotNet *o, const char *sGenre)
{
	OPERATION *op = o->pOperation;
	FILE *f;
	free(op->sErreur);
	op->sErreur = NULL;
	f = open_memstream(&op->sErreur, &op->nErreur);
	fprintf(f, "%s: ", sGenre);
	return f;
}

#define ERREUR_NOM(GENRE) \
EXPORT void ErreurDotNet_##GENRE(CInfoOperationDotNet *o, BSTR s) { FILE *f = Erreur(o, #GENRE); EcritBSTR(f, s); fclose(f); }
#define ERREUR_MEMBRE(GENRE) \
EXPORT void ErreurDotNet_##GENRE(CInfoOperationDotNet *o, BSTR sType, BSTR sNom) \
	{ FILE *f = Erreur(o, #GENRE); EcritBSTR(f, sType); fputc('.', f); EcritBSTR(f, sNom); fclose(f); }
#define ERREUR_INDICE(GENRE) \
EXPORT void ErreurDotNet_##GENRE(CInfoOperationDotNet *o, int n) { FILE *f = Erreur(o, #GENRE); fprintf(f, "%d", n); fclose(f); }

ERREUR_NOM(Allocation)
ERREUR_NOM(InstancePasAlloue)
ERREUR_NOM(Exception)
ERREUR_MEMBRE(LectureMembrePropriete)
ERREUR_MEMBRE(EcritureMembrePropriete)
ERREUR_INDICE(AccesMembre)
ERREUR_INDICE(AccesPropriete)

EXPORT void ErreurDotNet_TypeInconnu(CInfoOperationDotNet *o, CXInfoClasseDotNet *pClasse)
{
	FILE *f = Erreur(o, "TypeInconnu");
	EcritBSTR(f, pClasse->Assemblage);
	fputc('|', f);
	EcritBSTR(f, pClasse->NameSpace);
	fputc('|', f);
	EcritBSTR(f, pClasse->Classe);
	fclose(f);
}

EXPORT void ErreurDotNet_MethodeInconnue(CInfoOperationDotNet *o, BSTR sType, CXInfoMethodeDotNet *pMethode)
{
	FILE *f = Erreur(o, "MethodeInconnue");
	EcritBSTR(f, sType);
	fputc('.', f);
	EcritBSTR(f, pMethode->Nom);
	fputc('(', f);
	EcritBSTR(f, pMethode->ParametreNET);
	fputc(')', f);
	fclose(f);
}

EXPORT void ErreurDotNet_ConversionVersWL(CInfoOperationDotNet *o, BSTR sType, int nType)
{
	FILE *f = Erreur(o, "ConversionVersWL");
	EcritBSTR(f, sType);
	fprintf(f, " -> %s", g_tabNomType[nType]);
	fclose(f);
}

EXPORT void ErreurDotNet_ConversionDepuisWL(CInfoOperationDotNet *o, int nType, BSTR sType)
{
	FILE *f = Erreur(o, "ConversionDepuisWL");
	fprintf(f, "%s -> ", g_tabNomType[nType]);
	EcritBSTR(f, sType);
	fclose(f);
}

static CInfoOperationDotNet *NouvelleOperation(int nNb)
{
	CInfoOperationDotNet *o = malloc(sizeof *o);
	OPERATION *op = calloc(1, sizeof *op);
	op->nNb = nNb;
	op->tab = calloc(nNb ? nNb : 1, sizeof(VALEUR));
	o->pOperation = op;
	return o;
}

static void FinOperation(OPERATION *op)
{
	int i;
	for (i = 0; i < op->nNb; i++)
		Vide(&op->tab[i]);
	Vide(&op->vLue);
	free(op->tab);
	free(op->sErreur);
	free(op);
}

/* The record is malloc'ed: the marshaller copies it and frees it. */
EXPORT CInfoOperationDotNet *AvantAppelDelegueDotNet(int nNbParametre) { g_nOuverte++; return NouvelleOperation(nNbParametre); }

EXPORT void ApresAppelDelegueDotNet(CInfoOperationDotNet *o) { g_nOuverte--; FinOperation(o->pOperation); }

/* Runs a procedure of the machine: here, prints its two handles and its parameters. */
EXPORT int AppelDelegueDotNet(CInfoOperationDotNet *o, void *pObjet, void *pProcedure)
{
	OPERATION *op = o->pOperation;
	int i;
	if (!pProcedure) {
		FILE *f = Erreur(o, "AppelDelegueDotNet");
		fputs("no procedure", f);
		fclose(f);
		return 0;
	}
	printf("AppelDelegueDotNet %llu %llu", (unsigned long long)(uintptr_t)pObjet, (unsigned long long)(uintptr_t)pProcedure);
	for (i = 0; i < op->nNb; i++) {
		putchar(' ');
		EcritValeur(stdout, &op->tab[i], 1);
	}
	putchar('\n');
	return 1;
}

EXPORT BSTR GetErreurAppelDelegueDotNet(CInfoOperationDotNet *o)
{
	OPERATION *op = o->pOperation;
	Vide(&op->vLue);
	op->vLue.nType = T_STR;
	op->vLue.u.s = Utf8VersBSTR(op->sErreur ? op->sErreur : "");
	return op->vLue.u.s;
}

/*
 * The callbacks of the table, with the form of their arguments: C a class, I an instance, M a
 * method, N a field or property by name, E an index; * where the callback returns an instance.
 */
static const struct { const char *sNom, *sForme; } g_tabRappel[25] = {
	{ "AppelStatique", "CM" }, { "GetMembreStatique", "CE" }, { "GetMembreStatiqueNom", "CN" },
	{ "SetMembreStatique", "CE" }, { "SetMembreStatiqueNom", "CN" }, { "GetProprieteStatique", "CE" },
	{ "GetProprieteStatiqueNom", "CN" }, { "SetProprieteStatique", "CE" }, { "SetProprieteStatiqueNom", "CN" },
	{ "AlloueObjet", "CE*" }, { "AlloueObjetNom", "CM*" }, { "AppelInstance", "IM" }, { "GetMembreInstance", "IE" },
	{ "GetMembreInstanceNom", "IN" }, { "SetMembreInstance", "IE" }, { "SetMembreInstanceNom", "IN" },
	{ "GetProprieteInstance", "IE" }, { "GetProprieteInstanceNom", "IN" }, { "SetProprieteInstance", "IE" },
	{ "SetProprieteInstanceNom", "IN" }, { "GetMembreProprieteInstance", "IN" }, { "SetMembreProprieteInstance", "IN" },
	{ "LibereObjet", "I" }, { "CopieObjet", "I*" }, { "CompareInstance", "II" } };

/* ParametreNET of a method named without its signature: the .NET types of the values. */
static BSTR Signature(OPERATION *op, int nNb)
{
	char *sTexte;
	size_t nTexte;
	FILE *f = open_memstream(&sTexte, &nTexte);
	BSTR b;
	int i;
	for (i = 0; i < nNb; i++) {
		VALEUR *v = &op->tab[i];
		fprintf(f, "%s%s%s", i ? "," : "", g_tabTypeDotNet[v->nType == T_ARR ? v->u.t->nType : v->nType], v->nType == T_ARR ? "[]" : "");
	}
	fclose(f);
	b = Utf8VersBSTR(sTexte);
	free(sTexte);
	return b;
}

/* Runs one line of the script; 0 where the line is not one. */
static int ExecuteLigne(CInfoManipDotNet *pManip, char *sLigne)
{
	char *tabMot[64], *sMot, *sReste = sLigne, *p;
	int nMot = 0, k, i, nValeur, nEntier = 0, bOk = 1;
	CXInfoClasseDotNet clClasse = { 0 };
	CXInfoMethodeDotNet clMethode = { 0 };
	CXInfoMembreDotNet clMembre = { 0 };
	CInfoOperationDotNet *o;
	OPERATION *op;
	void *p1 = &clClasse, *p2 = NULL, *pRappel;
	const char *sForme;
	VALEUR v;
	intptr_t nRes;
	while (nMot < 64 && (sMot = strsep(&sReste, " \t\r\n")))
		if (*sMot)
			tabMot[nMot++] = sMot;
	for (k = 0; k < 25 && strcmp(tabMot[0], g_tabRappel[k].sNom); k++)
		;
	if (k == 25)
		return 0;
	sForme = g_tabRappel[k].sForme;
	nValeur = nMot - (int)strlen(sForme) - 1 + (sForme[strlen(sForme) - 1] == '*');
	if (nValeur < 0)
		return 0;
	o = NouvelleOperation(nValeur ? nValeur : 1);
	op = o->pOperation;
	for (i = 0; i < nValeur; i++) {
		p = strchr(tabMot[nMot - nValeur + i], ':');
		bOk &= p && Analyse(TypeNomme(tabMot[nMot - nValeur + i], p - tabMot[nMot - nValeur + i]), p + 1, &op->tab[i]);
	}
	if (sForme[0] == 'C') {
		char *sAssemblage = strsep(&tabMot[1], "|"), *sNameSpace = strsep(&tabMot[1], "|");
		bOk &= tabMot[1] && !strchr(tabMot[1], '|');
		clClasse.Assemblage = Utf8VersBSTR(sAssemblage);
		clClasse.NameSpace = Utf8VersBSTR(sNameSpace ? sNameSpace : "");
		clClasse.Classe = Utf8VersBSTR(tabMot[1] ? tabMot[1] : "");
	} else {
		bOk &= Analyse(T_OBJET_NET, tabMot[1], &v);
		p1 = v.u.p;
	}
	switch (sForme[1]) {
	case 'M':
		/* Nom or Nom(System.String,System.Int32) */
		p = strchr(tabMot[2], '(');
		if (p) {
			*p++ = 0;
			p[strcspn(p, ")")] = 0;
		}
		clMethode.Nom = Utf8VersBSTR(tabMot[2]);
		clMethode.ParametreNET = p ? Utf8VersBSTR(p) : Signature(op, nValeur);
		clMethode.NbParametre = nValeur;
		p2 = &clMethode;
		break;
	case 'N':
		clMembre.Nom = Utf8VersBSTR(tabMot[2]);
		p2 = &clMembre;
		break;
	case 'E':
		nEntier = (int)strtol(tabMot[2], &p, 10);
		bOk &= !*p;
		break;
	case 'I':
		bOk &= Analyse(T_OBJET_NET, tabMot[2], &v);
		p2 = v.u.p;
	}
	pRappel = pManip->tabRappel[k];
	if (!bOk)
		nRes = -1;
	else if (!strcmp(sForme, "I*"))
		nRes = ((intptr_t (*)(void *))pRappel)(p1);
	else if (!strcmp(sForme, "I"))
		nRes = ((int (*)(void *, CInfoOperationDotNet *))pRappel)(p1, o);
	else if (sForme[1] == 'I')
		nRes = ((int (*)(void *, void *))pRappel)(p1, p2);
	else if (sForme[1] == 'E')
		nRes = sForme[2] ? ((intptr_t (*)(void *, int, CInfoOperationDotNet *))pRappel)(p1, nEntier, o)
			: ((int (*)(void *, int, CInfoOperationDotNet *))pRappel)(p1, nEntier, o);
	else
		nRes = sForme[2] ? ((intptr_t (*)(void *, void *, CInfoOperationDotNet *))pRappel)(p1, p2, o)
			: ((int (*)(void *, void *, CInfoOperationDotNet *))pRappel)(p1, p2, o);
	if (bOk) {
		printf("%s = ", g_tabRappel[k].sNom);
		if (sForme[strlen(sForme) - 1] == '*')
			printf("$%d", NumeroInstance((void *)nRes));
		else
			printf("%d", (int)nRes);
		if (op->tab[0].nType != T_AUCUN) {
			putchar(' ');
			EcritValeur(stdout, &op->tab[0], 1);
		}
		if (op->sErreur)
			printf(" ! %s", op->sErreur);
		putchar('\n');
	}
	LibereBSTR(clClasse.Assemblage);
	LibereBSTR(clClasse.NameSpace);
	LibereBSTR(clClasse.Classe);
	LibereBSTR(clMethode.Nom);
	LibereBSTR(clMethode.ParametreNET);
	LibereBSTR(clMembre.Nom);
	FinOperation(op);
	free(o);
	return bOk;
}

/*
 * Runs the machine's program: the script on standard input, one callback a line, named by its
 * field of the table less pDelegate, then its class (assembly|namespace|class) or instance ($N),
 * then its method (Nom, or Nom(signature)), field or property (a name or an index) or second
 * instance, then the values of slots 0 to N-1 as TYPE:text. Blank lines and # lines are skipped.
 * At the end, a last line counts the operations of AvantAppelDelegueDotNet left open, if any.
 */
EXPORT int RunDotNet(CInfoManipDotNet *pManip)
{
	char *sLigne = NULL, *sCopie;
	size_t nLigne = 0;
	setvbuf(stdout, NULL, _IOLBF, 0);
	while (getline(&sLigne, &nLigne, stdin) > 0) {
		sLigne[strcspn(sLigne, "\r\n")] = 0;
		if (!sLigne[strspn(sLigne, " \t")] || sLigne[strspn(sLigne, " \t")] == '#')
			continue;
		sCopie = strdup(sLigne);
		if (!ExecuteLigne(pManip, sCopie))
			printf("? %s\n", sLigne);
		free(sCopie);
	}
	free(sLigne);
	if (g_nOuverte)
		printf("RunDotNet ! %d AvantAppelDelegueDotNet left open\n", g_nOuverte);
	return 1;
}
