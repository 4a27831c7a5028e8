# Lists the .cs files the 054_A project compiles (src/**/*.cs less its Compile Remove lines).
import glob, os, re, fnmatch
here = os.path.dirname(os.path.abspath(__file__))
part = os.path.dirname(here)
proj = [p for p in glob.glob(os.path.join(part, '054_A.csproj*'))][0]
removes = [r.replace('\\', '/') for r in re.findall(r'<Compile Remove="([^"]+)"', open(proj).read())]
def built():
    for f in sorted(glob.glob(os.path.join(part, 'src', '**', '*.cs'), recursive=True)):
        rel = os.path.relpath(f, part)
        if not any(fnmatch.fnmatch(rel, r) for r in removes):
            yield f
if __name__ == '__main__':
    for f in built(): print(f)
