#!/usr/bin/env python3
# Part of the stand-in for the native PDF engine igpdfnu / igPDFnu.dll (see ../igpdfnu.h): it keeps
# handles and answers so the managed code runs; it renders and parses nothing.
#
# Reads the [DllImport] declarations of the PDF engine in 054_A and 036_A and writes
#   entrypoints.txt  - every entry point the managed code calls, with the C signature used here
#   entries_gen.c    - a default body for each entry point not written by hand in engine.c
# Run from the repository root:  python3 stubs/igpdfnu/tools/gen_entries.py
import re, os, sys, collections

ROOTS = ['054_A', '036_A']
LIBS = {'"igpdfnu"', '"igPDFnu.dll"', '"igPDFnu"', 'NativeLibrary', 'NativeLibraryName',
        'ImGearPDFObject.NativeLibraryName'}
OUT = os.path.join(os.path.dirname(os.path.abspath(__file__)), '..')

def strip_comments(s):
    out = []; i = 0; n = len(s)
    while i < n:
        c = s[i]
        if s.startswith('//', i):
            j = s.find('\n', i); i = n if j < 0 else j
        elif s.startswith('/*', i):
            j = s.find('*/', i + 2); i = n if j < 0 else j + 2
        elif c == '"':
            j = i + 1
            if i > 0 and s[i - 1] == '@':
                while True:
                    j = s.find('"', j)
                    if j < 0: j = n; break
                    if j + 1 < n and s[j + 1] == '"': j += 2; continue
                    break
            else:
                while j < n and s[j] != '"':
                    if s[j] == '\\': j += 1
                    j += 1
            out.append(s[i:j + 1]); i = j + 1
        elif c == "'":
            j = i + 1
            while j < n and s[j] != "'":
                if s[j] == '\\': j += 1
                j += 1
            out.append(s[i:j + 1]); i = j + 1
        else:
            out.append(c); i += 1
    return ''.join(out)

def split_top(s):
    parts = []; depth = 0; cur = ''
    for ch in s:
        if ch in '([<{': depth += 1
        elif ch in ')]>}': depth -= 1
        if ch == ',' and depth == 0:
            parts.append(cur); cur = ''
        else:
            cur += ch
    if cur.strip(): parts.append(cur)
    return [p.strip() for p in parts]

def close_of(s, i, o, c):
    d = 0
    for j in range(i, len(s)):
        if s[j] == o: d += 1
        elif s[j] == c:
            d -= 1
            if d == 0: return j
    return -1

files = []
for r in ROOTS:
    for dp, dn, fn in os.walk(r):
        files += [os.path.join(dp, f) for f in fn if f.endswith('.cs')]
files.sort()
texts = {f: strip_comments(open(f, encoding='utf-8-sig', errors='replace').read()) for f in files}

# ---- types named in the declarations: enums (underlying type), delegates, classes
enums = {}; delegates = {}
for f, s in texts.items():
    for m in re.finditer(r'\benum\s+(\w+)\s*(?::\s*([\w.]+))?\s*\{', s):
        enums.setdefault(m.group(1), m.group(2) or 'int')
    for m in re.finditer(r'\bdelegate\s+([\w.]+)\s+(\w+)\s*\(([^)]*)\)', s):
        delegates.setdefault(m.group(2), (m.group(1), split_top(m.group(3))))

decls = []
for f in files:
    s = texts[f]
    for m in re.finditer(r'\[\s*(?:System\.Runtime\.InteropServices\.)?DllImport\s*\(', s):
        a = m.end() - 1; b = close_of(s, a, '(', ')')
        args = split_top(s[a + 1:b])
        if args[0] not in LIBS:
            continue
        opts = {}
        for x in args[1:]:
            k, _, v = x.partition('=')
            opts[k.strip()] = v.strip()
        e = s.find(']', b)
        d = s[e + 1:]
        d = d[:d.find(';')].strip()
        attrs = []
        while d.startswith('['):
            k = close_of(d, 0, '[', ']'); attrs.append(d[1:k]); d = d[k + 1:].strip()
        p = d.find('('); q = close_of(d, p, '(', ')')
        head = d[:p].split()
        name = head[-1]; ret = head[-2]
        ep = opts.get('EntryPoint', '"%s"' % name).strip('"')
        decls.append(dict(file=f, ret=ret, name=name, ep=ep, opts=opts, attrs=attrs,
                          params=split_top(d[p + 1:q])))

# ---- C types
INTS = {'int': 'int32_t', 'Int32': 'int32_t', 'uint': 'uint32_t', 'UInt32': 'uint32_t',
        'short': 'int16_t', 'Int16': 'int16_t', 'ushort': 'uint16_t', 'UInt16': 'uint16_t',
        'byte': 'uint8_t', 'Byte': 'uint8_t', 'long': 'int64_t', 'Int64': 'int64_t',
        'float': 'float', 'Single': 'float', 'double': 'double', 'Double': 'double'}
PTRS = {'IntPtr', 'nint'}
# formatted classes whose layout the stand-in reads or writes (sequential Int32 fields)
KNOWN = {'ImGearPDFFixedRect': 'IGFixedRect', 'ImGearPDFFixedMatrix': 'IGFixedMatrix',
         'ImGearPDFFixedPoint': 'IGFixedPoint', 'ImGearPDFFixedQuad': 'IGFixedQuad'}
# 036's CRC (markup colour) is written nowhere yet; it is the last argument and is not read here
MISSING_ENUMS = {'eDocFormat': 'int', 'PDFSaveMode': 'int'}

def base(t):
    t = t.replace('global::', '')
    for pre in ('System.Text.', 'System.', 'Core.', 'ImageGear.Formats.PDF.'):
        if t.startswith(pre): t = t[len(pre):]
    return t

def cparam(p, cs):
    """-> (ctype, kind, name) ; kind: ptr int real bool s8 s16 s32 sb8 sb16 ref arr known obj fn"""
    marshal = ' '.join(re.findall(r'MarshalAs\s*\(([^\]]*)\)', p))
    p2 = re.sub(r'\[[^\]]+\]', ' ', p)
    p2 = re.sub(r'=.*', '', p2).split()
    name = p2[-1]; toks = p2[:-1]
    mod = ''
    if toks[0] in ('ref', 'out', 'in'): mod = toks[0]; toks = toks[1:]
    t = base(' '.join(toks)).replace(' ', '')
    arr = t.endswith('[]')
    if arr: t = t[:-2]
    wide = 'LPWStr' in marshal or (cs == 'Unicode' and 'LPStr' not in marshal)
    custom = 'StringMarshaler' in marshal
    if t in ('string', 'String'):
        if arr: return ('const char **', 'arr', name)
        if custom: return ('const wchar_t *', 's32', name)
        return ('const uint16_t *', 's16', name) if wide else ('const char *', 's8', name)
    if t == 'StringBuilder':
        return ('uint16_t *', 'sb16', name) if wide else ('char *', 'sb8', name)
    if t in ('bool', 'Boolean'):
        ct = 'uint8_t' if re.search(r'\b(I1|U1)\b', marshal) else 'int32_t'
        if arr: return (ct + ' *', 'arr', name)
        return (ct + ' *', 'ref', name) if mod else (ct, 'bool', name)
    if t in PTRS:
        if arr: return ('void **', 'arr', name)
        return ('void **', 'ref', name) if mod else ('void *', 'ptr', name)
    ct = INTS.get(t) or INTS.get(enums.get(t, MISSING_ENUMS.get(t, '')), None)
    if ct:
        if arr: return (ct + ' *', 'arr', name)
        if mod: return (ct + ' *', 'ref', name)
        return (ct, 'real' if ct in ('float', 'double') else 'int', name)
    if t in delegates:
        return ('ig_fn_' + t, 'fn', name)
    if t in KNOWN:
        return (KNOWN[t] + ' *', 'known', name)
    # formatted classes and structs passed by reference: their layout is not read here
    return ('void *', 'obj', name)

def cret(r, attrs):
    t = base(r)
    if t == 'void': return 'void'
    if t in ('string', 'String'): return 'char *'          # LPStr return: the caller frees it
    if t in ('bool', 'Boolean'): return 'int32_t'
    if t in PTRS: return 'void *'
    ct = INTS.get(t) or INTS.get(enums.get(t, MISSING_ENUMS.get(t, '')), None)
    if ct: return ct
    return 'void *'   # a class returned (ImGearPDEFont) comes back as a pointer

by = collections.OrderedDict()
for d in sorted(decls, key=lambda d: d['ep']):
    by.setdefault(d['ep'], []).append(d)

sigs = {}
for ep, ds in by.items():
    # the fullest declaration decides (the others differ only in enum names)
    d = max(ds, key=lambda d: len(d['params']))
    cs = d['opts'].get('CharSet', '').replace('CharSet.', '')
    ps = [cparam(p, cs) for p in d['params']]
    seen = collections.Counter()
    fixed = []
    for ct, k, n in ps:
        n = re.sub(r'\W', '', n)
        if n in ('default', 'char', 'int', 'long', 'short', 'signed', 'unsigned', 'register'): n = n + '_'
        seen[n] += 1
        if seen[n] > 1: n = '%s%d' % (n, seen[n])
        fixed.append((ct, k, n))
    sigs[ep] = (cret(d['ret'], d['attrs']), fixed)

def proto(ep):
    r, ps = sigs[ep]
    args = ', '.join(('%s%s' % (ct, n) if ct.endswith('*') else '%s %s' % (ct, n)) for ct, k, n in ps) or 'void'
    return '%s %s(%s)' % (r, ep, args)

used_delegates = sorted({ct[6:] for r, ps in sigs.values() for ct, k, n in ps if k == 'fn'})

# ---- hand-written entry points
hand = set()
for f in os.listdir(OUT):
    if f.endswith('.c') and f != 'entries_gen.c':
        hand |= set(re.findall(r'^IGAPI\s+[\w\s\*]+?\b(\w+)\s*\(', open(os.path.join(OUT, f)).read(), re.M))

# work that needs the real engine: refused through the error state of the object called
ENGINE_WORK = re.compile(r'^(Draw|Render|Save|Open(File|Mem)|Print|Convert|Flatten|Verify|Extract|Translate|XLate|'
                         r'Embed|Subset|Apply|Enumerate|Read|Write|Resolve|Calc|Mark|Append|Prepare|Finalize|'
                         r'FindSysFont|Sum|ToCosDict|RemoveXFA|Create\w*Signature$|\w*WidthsNow$|CreateToUnicodeNow$|'
                         r'GetExtractionData$|VerifyAndFix$|FlattenedEnumElems$|AddEncoded$)')
# getters of something every such object has: made on first call, then the same handle
CHILD = {
    'CPDDoc_GetSignatureArray': 'CPDFSignatureArray', 'CPDFSignatures_GetSignatureArray': 'CPDFSignatureArray',
    'CPDDoc_GetCosDoc': 'CCosDoc', 'CPDDoc_GetBookmarkRoot': 'CPDBookmark', 'CPDDoc_GetCASFile': 'CASFile',
    'CPDEForm_GetContent': 'CPDEContent', 'CPDEGroup_GetContent': 'CPDEContent',
    'CPDEContainer_GetContent': 'CPDEContent', 'CPDFAcroformField_GetFont': 'CPDEFont',
    'CPDETextItem_GetFont': 'CPDEFont', 'CPDEFont_GetCosObj': 'CCosObj', 'CPDEImage_GetCosObj': 'CCosObj',
    'CPDEColorSpace_GetCosObj': 'CCosObj', 'CPDEPattern_GetCosObj': 'CCosObj', 'CPDEShading_GetCosObj': 'CCosObj',
    'CPDOCMD_GetCosObj': 'CCosObj', 'CPDAction_GetDict': 'CCosDict', 'CPDEShading_GetDict': 'CCosDict',
    'CCosStream_GetDict': 'CCosDict', 'CASFile_GetFileSys': 'CASFileSys', 'CASFile_GetPathName': 'CASPathName',
}

# text read into a buffer the caller passes as IntPtr with its size in characters: UTF-32 as
# 054's StringMarshaler reads it back on Linux
WIDE_TEXT = {'CPDFAcroformField_GetAlternateName': 'AlternateName', 'CPDFAcroformField_GetDefaultStyle': 'DefaultStyle',
             'CPDFAcroformField_GetFontName': 'FontName', 'CPDFAcroformField_GetMappingName': 'MappingName',
             'CPDFAcroformChoiceOption_GetExportValue': 'ExportValue', 'CPDFAcroformChoiceOption_GetLabel': 'Label',
             'CPDFTextAcroformField_GetRichTextValue': 'RichTextValue',
             'CPDFWidgetAnnotation_GetButtonNormalCaption': 'ButtonNormalCaption'}

def zero(r):
    return {'void': '', 'char *': 'NULL', 'void *': 'NULL', 'float': '0.0f', 'double': '0.0'}.get(r, '0')

def body(ep):
    r, ps = sigs[ep]
    cls, _, m = ep.partition('_')
    L = []
    self_ = next((n for ct, k, n in ps if k == 'ptr'), None)
    first_is_self = ps and ps[0][1] == 'ptr'
    L.append('\tig_trace("%s");' % ep)
    unused = [n for ct, k, n in ps]
    ret = lambda v: L.append('\treturn %s;' % v) if r != 'void' else L.append('\treturn;')
    # out values start empty: references to numbers and handles are zeroed
    for ct, k, n in ps:
        if k == 'ref' and not (m.startswith('Set') or m.startswith('Put')):
            L.append('\tif (%s) *%s = 0;' % (n, n))
    sf = self_ if first_is_self else 'NULL'
    key = re.sub(r'^(Get|Is|Has|Set|Put)', '', m) or m
    valp = [(ct, k, n) for ct, k, n in ps[1 if first_is_self else 0:]]
    if m in ('Delete', 'Release', 'Dispose', 'Close', 'Unlink') and first_is_self:
        L.append('\tig_delete(%s);' % self_)
        ret(zero(r))
    elif ep in WIDE_TEXT:
        L.append('\treturn (%s)ig_prop_str_out(%s, "%s", %s, %s, 4);' % (r, self_, WIDE_TEXT[ep], ps[1][2], ps[2][2]))
    elif ep in CHILD and r == 'void *' and first_is_self:
        L.append('\treturn ig_child(%s, "%s", "%s");' % (self_, key, CHILD[ep]))
    elif ENGINE_WORK.search(m):
        L.append('\tig_refuse(%s, "%s");' % (sf, ep))
        ret(zero(r))
    elif re.match(r'(Create|Acquire|Copy|New)', m) and r == 'void *':
        L.append('\tig_obj *o = ig_new("%s", NULL);' % cls)
        # a creator handed a document or another object keeps it as its parent
        if self_: L.append('\to->parent = ig_get(%s);' % self_)
        L.append('\treturn o;')
    elif re.match(r'(Get|Is|Has|Known|IndexOf|Count)', m):
        idx = [n for ct, k, n in valp if k == 'int' and re.search(r'(?i)index|pos|nth|^n[A-Z]|num|^i$|page', n)]
        if r == 'void *':
            if idx and first_is_self:
                L.append('\tig_index_error(%s, "%s", (long)%s);' % (self_, ep, idx[0]))
                ret('NULL')
            else:
                ret('ig_prop_ptr(%s, "%s")' % (sf, key))
        else:
            # strings come back as the stored text, else empty
            for i, (ct, k, n) in enumerate(valp):
                size = next((nn for cc, kk, nn in valp[i + 1:] if kk == 'int'), None)
                if k in ('sb8', 'sb16'):
                    w = '1' if k == 'sb8' else '2'
                    call = 'ig_prop_str_out(%s, "%s", %s, %s, %s)' % (sf, key, n, size if size else '1', w)
                    if r in ('void', 'float', 'double'):
                        L.append('\t' + call + ';')
                    else:
                        L.append('\treturn (%s)%s;' % (r, call))
                elif k == 'known' and not re.match(r'(Is|Has)', m):
                    L.append('\tig_prop_bytes_out(%s, "%s", %s, sizeof *%s);' % (sf, key, n, n))
            if r == 'void':
                ret('')
            elif r in ('float', 'double'):
                ret('(%s)ig_prop_real(%s, "%s")' % (r, sf, key))
            elif r == 'char *':
                ret('ig_strdup8("")')
            else:
                ret('(%s)ig_prop_int(%s, "%s")' % (r, sf, key))
    elif m.startswith('Set') and first_is_self and valp:
        # the value set: the first argument after the object, passing over a document handed along
        vals = [p for p in valp if not (p[1] == 'ptr' and re.search(r'(?i)doc', p[2]))] or valp
        ct, k, n = vals[0]
        if k in ('int', 'bool'):
            L.append('\tig_set_int(%s, "%s", (long long)%s);' % (self_, key, n))
        elif k == 'real':
            L.append('\tig_set_real(%s, "%s", %s);' % (self_, key, n))
        elif k == 'ptr':
            L.append('\tig_set_ptr(%s, "%s", %s);' % (self_, key, n))
        elif k in ('s8', 's16', 's32'):
            L.append('\tig_set_str(%s, "%s", %s, %s);' % (self_, key, n, {'s8': 1, 's16': 2, 's32': 4}[k]))
        elif k == 'known':
            L.append('\tif (%s) ig_set_bytes(%s, "%s", %s, sizeof *%s);' % (n, self_, key, n, n))
        ret(zero(r))
    else:
        # bookkeeping calls (Add, Put, Insert, Attach, Register, Lock, ...) succeed and keep nothing
        ret(zero(r))
    return L

hdr = '''/*
 * Stand-in for the native PDF engine igpdfnu / igPDFnu.dll, as the managed PDF library
 * (054_A) and the document comparison (036_A) call it. It keeps handles and answers so the
 * managed code runs; it renders and parses nothing.
 *
 * GENERATED by tools/gen_entries.py from the [DllImport] declarations: the default body of
 * every entry point not written by hand in engine.c. Getters answer what a setter stored,
 * else nothing (zero, empty text, no handle); work that needs the real engine (drawing,
 * parsing, saving, signing, converting) is refused through the object's error state.
 */
#include "igpdfnu.h"

'''
out = [hdr]
for dname in used_delegates:
    rt, dps = delegates[dname]
    cr = cret(rt, [])
    args = ', '.join(cparam(p, '')[0] for p in dps) or 'void'
    out.append('typedef %s (*ig_fn_%s)(%s);\n' % (cr, dname, args))
out.append('\n')
gen = []
for ep in sigs:
    if ep in hand: continue
    gen.append(ep)
    r, ps = sigs[ep]
    out.append('IGAPI ' + proto(ep) + '\n{\n')
    for n in [n for ct, k, n in ps]:
        pass
    b = body(ep)
    used = '\n'.join(b)
    for ct, k, n in ps:
        if not re.search(r'\b%s\b' % re.escape(n), used):
            b.insert(1, '\t(void)%s;' % n)
    out.append('\n'.join(b) + '\n}\n\n')
open(os.path.join(OUT, 'entries_gen.c'), 'w').write(''.join(out))
with open(os.path.join(OUT, 'entrypoints.txt'), 'w') as f:
    f.write('# The entry points of the native PDF engine igpdfnu / igPDFnu.dll that 054_A and 036_A import\n'
            '# (written by tools/gen_entries.py); the stand-in exports exactly these.\n')
    for ep in sigs:
        f.write(ep + '\n')
with open(os.path.join(OUT, 'tools', 'signatures.txt'), 'w') as f:
    f.write('/* Stand-in for the native PDF engine igpdfnu / igPDFnu.dll: the C signatures of its entry points,\n'
            '   as read from the [DllImport] declarations of 054_A and 036_A (tools/gen_entries.py). */\n')
    for dname in used_delegates:
        rt, dps = delegates[dname]
        f.write('typedef %s (*ig_fn_%s)(%s);\n' % (cret(rt, []), dname, ', '.join(cparam(p, '')[0] for p in dps) or 'void'))
    for ep in sigs:
        f.write(proto(ep) + ';\n')
print('%d entry points, %d hand-written, %d generated' % (len(sigs), len(hand & set(sigs)), len(gen)))
missing = hand - set(sigs)
if missing: print('hand-written but not imported:', sorted(missing))
