// Stand-in for the native AngelicaMobile library: data pools, read from the stand-in's own JSON form of .dpc files.
/*
 * .dpc format (the stand-in's own): one UTF-8 JSON object whose members are the pool's top-level
 * variables; member order is kept everywhere.
 *   integer -> SDWORD    number with '.', 'e' or 'E' -> FLOAT    string -> STRING
 *   true/false -> DWORD 1/0    null -> UNDEFINE    object -> STRUCT    array -> dynamic array
 * A key may name a category: "name:TYPE" (TYPE is a TypeCategory name such as DWORD, STRINGA or
 * FLOAT) sets the category of the value, or of each element of an array; "name:TYPE[N]" also
 * makes the array fixed (IsDynamicArray false; N, its length, is not checked). Only a known TYPE
 * counts, so "Attack:01" stays a plain name. An array reports its elements' category (the first
 * element's unless named) and each element carries the array's name.
 * Values: ToInteger of a string is 0, of a FLOAT its truncation; ToFloat of a string is 0;
 * ToString gives the text, an integer in decimal, a FLOAT as %g; Length is the element count of
 * an array, else 1. Expressions: name ( '.' name | '[' index ']' )*, e.g. "equipment_essence[10].name".
 * Handles (variables, iterators, dictionaries) are fresh allocations holding a reference to their
 * pool, so they may be released in any order, also after DataPool_Release; invalid is NULL.
 */
#include "am.h"
#include <atomic>
#include <cmath>
#include <cstdio>
#include <cstdlib>
#include <cstring>
#include <map>
#include <vector>

namespace
{
enum Category { UNDEFINE = 0, DWORD = 3, SDWORD = 7, FLOAT = 9, STRING = 10, STRINGA = 11, STRUCT = 14, CATEGORY_MAX = 16 };

const char* const kCategoryNames[CATEGORY_MAX] = {
    "UNDEFINE", "BYTE", "WORD", "DWORD", "QWORD", "SBYTE", "SWORD", "SDWORD", "SQWORD",
    "FLOAT", "STRING", "STRINGA", "ENUM", "FLAG", "STRUCT", "STRUCTALWAYS"};

struct Node
{
    enum Kind { Scalar, Object, Array } kind = Scalar;
    int32_t cat = UNDEFINE;
    bool dynamic = true;
    std::string name, text;
    int64_t i = 0;
    double f = 0;
    std::vector<Node> kids;
};

struct Pool
{
    Node root;
    std::atomic<int> refs{1};
};

struct Var
{
    Pool* pool;
    const Node* node;
};

// One representation for member and element iterators: the object or array walked (NULL for
// nothing to walk) and a position in it.
struct Iter
{
    Pool* pool;
    const Node* box;
    int32_t index;
};

struct DictKey
{
    std::string space, array;
    std::map<int32_t, int32_t> index;
};

struct Dict
{
    Pool* pool;
    std::vector<DictKey> keys;
};

const char kEmpty[1] = "";

void Ref(Pool* p)
{
    if (p)
        p->refs++;
}

void Unref(Pool* p)
{
    if (p && --p->refs == 0)
        delete p;
}

Var* NewVar(Pool* pool, const Node* n)
{
    if (!n)
        return nullptr;
    Ref(pool);
    return new Var{pool, n};
}

Iter* NewIter(Pool* pool, const Node* box, int32_t index)
{
    Ref(pool);
    return new Iter{pool, box, index};
}

int32_t Count(const Node* box)
{
    return box ? (int32_t)box->kids.size() : 0;
}

const Node* At(const Iter* it)
{
    return it && it->index < Count(it->box) ? &it->box->kids[it->index] : nullptr;
}

const Node* Member(const Node* n, const std::string& name)
{
    if (n && n->kind == Node::Object)
        for (const Node& k : n->kids)
            if (k.name == name)
                return &k;
    return nullptr;
}

const Node* Element(const Node* n, long index)
{
    return n && n->kind == Node::Array && index >= 0 && index < Count(n) ? &n->kids[index] : nullptr;
}

const Node* Find(const Node* root, const char* expr)
{
    const Node* n = root;
    const char* s = expr;
    for (bool start = true; n; start = false)
    {
        if (start || *s == '.')
        {
            if (!start)
                ++s;
            const char* e = s + strcspn(s, ".[");
            n = Member(n, std::string(s, e));
            s = e;
        }
        else if (*s == '[')
        {
            char* e;
            long k = strtol(s + 1, &e, 10);
            if (e == s + 1 || *e != ']')
                return nullptr;
            n = Element(n, k);
            s = e + 1;
        }
        else
            return nullptr;
        if (!*s)
            return n;
    }
    return nullptr;
}

int32_t ToInt(const Node* n)
{
    if (!n || n->kind != Node::Scalar || n->cat == STRING || n->cat == STRINGA)
        return 0;
    return n->cat == FLOAT ? (int32_t)n->f : (int32_t)n->i;
}

std::string Text(const Node* n)
{
    if (!n || n->kind != Node::Scalar || n->cat == UNDEFINE)
        return "";
    if (n->cat == STRING || n->cat == STRINGA)
        return n->text;
    char buf[32];
    if (n->cat == FLOAT)
        snprintf(buf, sizeof buf, "%g", n->f);
    else
        snprintf(buf, sizeof buf, "%lld", (long long)n->i);
    return buf;
}

void AppendUtf8(std::string& out, uint32_t c)
{
    if (c < 0x80)
        out += (char)c;
    else if (c < 0x800)
        out += {(char)(0xC0 | c >> 6), (char)(0x80 | (c & 0x3F))};
    else if (c < 0x10000)
        out += {(char)(0xE0 | c >> 12), (char)(0x80 | (c >> 6 & 0x3F)), (char)(0x80 | (c & 0x3F))};
    else
        out += {(char)(0xF0 | c >> 18), (char)(0x80 | (c >> 12 & 0x3F)), (char)(0x80 | (c >> 6 & 0x3F)), (char)(0x80 | (c & 0x3F))};
}

std::u16string ToUtf16(const std::string& s)
{
    std::u16string out;
    for (size_t i = 0; i < s.size();)
    {
        unsigned char b = s[i];
        int n = b < 0x80 ? 0 : b >= 0xF0 ? 3 : b >= 0xE0 ? 2 : b >= 0xC0 ? 1 : -1;
        uint32_t c = n == 0 ? b : n == 1 ? b & 0x1F : n == 2 ? b & 0x0F : b & 0x07;
        bool ok = n >= 0 && i + n < s.size();
        for (int k = 1; ok && k <= n; ++k)
        {
            unsigned char t = s[i + k];
            ok = (t & 0xC0) == 0x80;
            c = c << 6 | (t & 0x3F);
        }
        if (!ok)
        {
            out += u'\xFFFD';
            ++i;
            continue;
        }
        i += n + 1;
        if (c >= 0x10000)
        {
            out += (char16_t)(0xD800 + ((c - 0x10000) >> 10));
            out += (char16_t)(0xDC00 + (c & 0x3FF));
        }
        else
            out += (char16_t)c;
    }
    return out;
}

// A small JSON reader for the format above.
struct Parser
{
    const char* p;
    const char* end;

    void Space()
    {
        while (p < end && (*p == ' ' || *p == '\t' || *p == '\n' || *p == '\r'))
            ++p;
    }

    bool Eat(char c)
    {
        Space();
        if (p < end && *p == c)
        {
            ++p;
            return true;
        }
        return false;
    }

    bool Hex4(uint32_t& c)
    {
        if (end - p < 4)
            return false;
        char buf[5] = {p[0], p[1], p[2], p[3], 0};
        char* e;
        c = (uint32_t)strtoul(buf, &e, 16);
        p += 4;
        return e == buf + 4;
    }

    bool String(std::string& out)
    {
        if (!Eat('"'))
            return false;
        while (p < end && *p != '"')
        {
            if (*p != '\\')
            {
                out += *p++;
                continue;
            }
            if (++p >= end)
                return false;
            char e = *p++;
            uint32_t c, lo;
            switch (e)
            {
            case 'b': out += '\b'; break;
            case 'f': out += '\f'; break;
            case 'n': out += '\n'; break;
            case 'r': out += '\r'; break;
            case 't': out += '\t'; break;
            case 'u':
                if (!Hex4(c))
                    return false;
                if (c >= 0xD800 && c < 0xDC00 && end - p >= 6 && p[0] == '\\' && p[1] == 'u')
                {
                    p += 2;
                    if (!Hex4(lo))
                        return false;
                    c = 0x10000 + ((c - 0xD800) << 10) + (lo - 0xDC00);
                }
                AppendUtf8(out, c);
                break;
            default: out += e; break;
            }
        }
        return Eat('"');
    }

    // "name:TYPE" or "name:TYPE[N]" with a known TYPE; otherwise the whole key is the name.
    static void Key(const std::string& key, std::string& name, int32_t& cat, bool& fixed)
    {
        name = key;
        cat = -1;
        fixed = false;
        size_t colon = key.rfind(':');
        if (colon == std::string::npos)
            return;
        std::string type = key.substr(colon + 1);
        size_t bracket = type.find('[');
        bool isArray = bracket != std::string::npos && type.back() == ']' &&
                       type.find_first_not_of("0123456789", bracket + 1) == type.size() - 1;
        if (isArray)
            type.erase(bracket);
        for (int32_t k = 0; k < CATEGORY_MAX; ++k)
        {
            if (type == kCategoryNames[k])
            {
                name = key.substr(0, colon);
                cat = k;
                fixed = isArray;
            }
        }
    }

    static void Name(Node& n, const std::string& name)
    {
        n.name = name;
        if (n.kind == Node::Array)
            for (Node& k : n.kids)
                Name(k, name);
    }

    bool Value(Node& n)
    {
        Space();
        if (p >= end)
            return false;
        if (*p == '{')
        {
            ++p;
            n.kind = Node::Object;
            n.cat = STRUCT;
            if (Eat('}'))
                return true;
            do
            {
                std::string key, name;
                int32_t cat;
                bool fixed;
                if (!String(key) || !Eat(':'))
                    return false;
                n.kids.emplace_back();
                Node& kid = n.kids.back();
                if (!Value(kid))
                    return false;
                Key(key, name, cat, fixed);
                Name(kid, name);
                if (cat >= 0)
                {
                    kid.cat = cat;
                    if (kid.kind == Node::Array)
                        for (Node& e : kid.kids)
                            e.cat = cat;
                }
                kid.dynamic = !fixed;
            } while (Eat(','));
            return Eat('}');
        }
        if (*p == '[')
        {
            ++p;
            n.kind = Node::Array;
            if (!Eat(']'))
            {
                do
                {
                    n.kids.emplace_back();
                    if (!Value(n.kids.back()))
                        return false;
                } while (Eat(','));
                if (!Eat(']'))
                    return false;
            }
            n.cat = n.kids.empty() ? UNDEFINE : n.kids[0].cat;
            return true;
        }
        if (*p == '"')
        {
            n.cat = STRING;
            return String(n.text);
        }
        for (const char* word : {"true", "false", "null"})
        {
            size_t len = strlen(word);
            if ((size_t)(end - p) >= len && strncmp(p, word, len) == 0)
            {
                p += len;
                n.cat = word[0] == 'n' ? UNDEFINE : DWORD;
                n.i = word[0] == 't' ? 1 : 0;
                n.f = (double)n.i;
                return true;
            }
        }
        std::string num;
        while (p < end && strchr("+-0123456789.eE", *p))
            num += *p++;
        if (num.empty())
            return false;
        char* e;
        if (num.find_first_of(".eE") != std::string::npos)
        {
            n.cat = FLOAT;
            n.f = strtod(num.c_str(), &e);
            n.i = (int64_t)n.f;
        }
        else
        {
            n.cat = SDWORD;
            n.i = strtoll(num.c_str(), &e, 10);
            n.f = (double)n.i;
        }
        return *e == 0;
    }
};

Pool* Load(const char* fileName)
{
    std::string data;
    if (!fileName || !af_read(fileName, data))
        return nullptr;
    Parser parser{data.data(), data.data() + data.size()};
    if (data.compare(0, 3, "\xEF\xBB\xBF") == 0)
        parser.p += 3;
    Pool* pool = new Pool;
    parser.Space();
    bool ok = parser.p < parser.end && *parser.p == '{' && parser.Value(pool->root);
    parser.Space();
    if (!ok || parser.p != parser.end)
    {
        delete pool;
        return nullptr;
    }
    return pool;
}

const Node* NodeOf(void* var)
{
    return var ? ((Var*)var)->node : nullptr;
}

Iter* Range(Var* v, Node::Kind kind, bool atEnd)
{
    const Node* box = v && v->node->kind == kind ? v->node : nullptr;
    return NewIter(v ? v->pool : nullptr, box, atEnd ? Count(box) : 0);
}

Iter* RangeAt(Iter* it, Node::Kind kind, bool atEnd)
{
    const Node* n = At(it);
    const Node* box = n && n->kind == kind ? n : nullptr;
    return NewIter(it ? it->pool : nullptr, box, atEnd ? Count(box) : 0);
}

const char* NameOf(const Node* n, int32_t* length)
{
    *length = n ? (int32_t)n->name.size() : 0;
    return n ? n->name.c_str() : kEmpty;
}
}

AM_EXPORT void* DataPool_CreateFromFileA(const char* fileName, uint32_t)
{
    return Load(fileName);
}

AM_EXPORT void* DataPool_CreateFromFileA_PCK(const char* fileName, uint32_t)
{
    return Load(fileName);
}

AM_EXPORT void DataPool_Release(void* pool)
{
    Unref((Pool*)pool);
}

AM_EXPORT void* DataPool_QueryByExpression(void* pool, const char* expr)
{
    if (!pool || !expr)
        return nullptr;
    return NewVar((Pool*)pool, Find(&((Pool*)pool)->root, expr));
}

AM_EXPORT void* DataPool_Begin(void* pool)
{
    return NewIter((Pool*)pool, pool ? &((Pool*)pool)->root : nullptr, 0);
}

AM_EXPORT void* DataPool_End(void* pool)
{
    const Node* root = pool ? &((Pool*)pool)->root : nullptr;
    return NewIter((Pool*)pool, root, Count(root));
}

AM_EXPORT void* DataPool_BuildDict(void* pool)
{
    if (!pool)
        return nullptr;
    Ref((Pool*)pool);
    return new Dict{(Pool*)pool, {}};
}

// Indexes the structs of the array by their key member (as an integer; the first one wins).
AM_EXPORT int32_t DataPoolDict_SetKeyOfArray(void* dict, const char* space, const char* variable, const char* key)
{
    if (!dict)
        return 0;
    Dict* d = (Dict*)dict;
    const Node* array = Find(&d->pool->root, variable);
    if (!array || array->kind != Node::Array)
        return -1;
    DictKey entry{space, variable, {}};
    for (int32_t i = 0; i < Count(array); ++i)
    {
        const Node* k = Member(&array->kids[i], key);
        if (k)
            entry.index.emplace(ToInt(k), i);
    }
    d->keys.push_back(entry);
    return (int32_t)entry.index.size();
}

AM_EXPORT void DataPoolDict_Release(void* dict)
{
    if (!dict)
        return;
    Unref(((Dict*)dict)->pool);
    delete (Dict*)dict;
}

// The element index, with the array's expression (owned by the dictionary) in *variable; -1 if none.
AM_EXPORT int32_t DataPoolDict_FindByKey(void* dict, const char* space, int32_t key, const char** variable, int32_t* length)
{
    if (!dict)
        return -1;
    for (const DictKey& entry : ((Dict*)dict)->keys)
    {
        auto found = entry.index.find(key);
        if (entry.space == space && found != entry.index.end())
        {
            *variable = entry.array.c_str();
            *length = (int32_t)entry.array.size();
            return found->second;
        }
    }
    return -1;
}

AM_EXPORT void* DataPoolElementIterator_Clone(void* it)
{
    Iter* i = (Iter*)it;
    return i ? NewIter(i->pool, i->box, i->index) : nullptr;
}

AM_EXPORT int32_t DataPoolElementIterator_sub(void* a, void* b)
{
    return a && b ? ((Iter*)a)->index - ((Iter*)b)->index : 0;
}

AM_EXPORT int32_t DataPoolIterator_Compare(void* a, void* b)
{
    if (!a || !b)
        return a == b;
    return ((Iter*)a)->box == ((Iter*)b)->box && ((Iter*)a)->index == ((Iter*)b)->index;
}

AM_EXPORT int32_t DataPoolElementIterator_Compare(void* a, void* b)
{
    return DataPoolIterator_Compare(a, b);
}

AM_EXPORT void* DataPoolIterator_inc(void* it)
{
    Iter* i = (Iter*)it;
    if (i && i->index < Count(i->box))
        ++i->index;
    return it;
}

AM_EXPORT void* DataPoolElementIterator_inc(void* it)
{
    return DataPoolIterator_inc(it);
}

AM_EXPORT void* DataPoolIterator_Begin(void* it) { return RangeAt((Iter*)it, Node::Object, false); }
AM_EXPORT void* DataPoolIterator_End(void* it) { return RangeAt((Iter*)it, Node::Object, true); }
AM_EXPORT void* DataPoolIterator_ArrayBegin(void* it) { return RangeAt((Iter*)it, Node::Array, false); }
AM_EXPORT void* DataPoolIterator_ArrayEnd(void* it) { return RangeAt((Iter*)it, Node::Array, true); }

AM_EXPORT void* DataPoolIterator_ToVariable(void* it)
{
    return it ? NewVar(((Iter*)it)->pool, At((Iter*)it)) : nullptr;
}

AM_EXPORT const char* DataPoolIterator_Name(void* it, int32_t* length)
{
    return NameOf(At((Iter*)it), length);
}

AM_EXPORT void DataPoolIterator_Release(void* it)
{
    if (!it)
        return;
    Unref(((Iter*)it)->pool);
    delete (Iter*)it;
}

AM_EXPORT void DataPoolVariable_Release(void* var)
{
    if (!var)
        return;
    Unref(((Var*)var)->pool);
    delete (Var*)var;
}

AM_EXPORT void* DataPoolVariable_MemberOf(void* var, const char* member)
{
    return var && member ? NewVar(((Var*)var)->pool, Member(NodeOf(var), member)) : nullptr;
}

AM_EXPORT void* DataPoolVariable_IndexOf(void* var, int32_t index)
{
    return var ? NewVar(((Var*)var)->pool, Element(NodeOf(var), index)) : nullptr;
}

AM_EXPORT int32_t DataPoolVariable_ToInteger(void* var)
{
    return ToInt(NodeOf(var));
}

AM_EXPORT float DataPoolVariable_ToFloat(void* var)
{
    const Node* n = NodeOf(var);
    if (!n || n->kind != Node::Scalar || n->cat == STRING || n->cat == STRINGA)
        return 0;
    return n->cat == FLOAT ? (float)n->f : (float)n->i;
}

// The returned handle is the text itself (UTF-16, NUL-terminated, the length in UTF-16 units);
// clstd_String_Free frees it.
AM_EXPORT void* DataPoolVariable_ToStringW(void* var, const char16_t** text, int32_t* length)
{
    std::u16string s = ToUtf16(Text(NodeOf(var)));
    char16_t* buf = (char16_t*)malloc((s.size() + 1) * sizeof(char16_t));
    memcpy(buf, s.c_str(), (s.size() + 1) * sizeof(char16_t));
    *text = buf;
    *length = (int32_t)s.size();
    return buf;
}

AM_EXPORT void clstd_String_Free(void* text)
{
    free(text);
}

AM_EXPORT int32_t DataPoolVariable_Length(void* var)
{
    const Node* n = NodeOf(var);
    return !n ? 0 : n->kind == Node::Array ? Count(n) : 1;
}

AM_EXPORT void* DataPoolVariable_Begin(void* var) { return Range((Var*)var, Node::Object, false); }
AM_EXPORT void* DataPoolVariable_End(void* var) { return Range((Var*)var, Node::Object, true); }
AM_EXPORT void* DataPoolVariable_ArrayBegin(void* var) { return Range((Var*)var, Node::Array, false); }
AM_EXPORT void* DataPoolVariable_ArrayEnd(void* var) { return Range((Var*)var, Node::Array, true); }

AM_EXPORT int32_t DataPoolVariable_Category(void* var)
{
    const Node* n = NodeOf(var);
    return n ? n->cat : UNDEFINE;
}

AM_EXPORT const char* DataPoolVariable_Name(void* var, int32_t* length)
{
    return NameOf(NodeOf(var), length);
}

AM_EXPORT int32_t DataPoolVariable_IsDynamicArray(void* var)
{
    const Node* n = NodeOf(var);
    return n && n->kind == Node::Array && n->dynamic;
}
