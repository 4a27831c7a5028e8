#!/usr/bin/env bash
# Makes FontFamilyCharSet.bin and FontCharSet.bin beside this script: the character set tables that
# InstallationIndependentFontFamilyCharSetChecker (Dictionary<FontFamily, CharacterSet>) and
# InstallationIndependentFontCharSetChecker (Dictionary<uint, CharacterSet>, key FontFamilyStyleHelper.ReturnFamilyStyle)
# read with BinaryFormatter. The code's own generator, CharSetFromFontListGenerator, takes each font's character
# map through WPF's GlyphTypeface, which Mono lacks; this takes the same map through fontconfig (fc-query) and
# fills the code's own CharacterSet. The Windows fonts of FontReferences are not here: their free metric twins
# stand in (Liberation Sans/Serif/Mono for Arial, Times New Roman, Courier New).
# Needs fontconfig, fonts-liberation2, mono-complete (mcs) and the .NET SDK.
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
root=$(cd "$here/../.." && pwd)
tmp=$(mktemp -d)
trap 'rm -rf "$tmp"' EXIT
lib=/usr/share/fonts/truetype/liberation2

# FontFamily member, style, font file (the first Regular file of a family also goes into the family table).
# Only families known by name (FontFamilyHelper.IsMachineFontKnownByName) are stored: the resolvers give the
# family they find to fonts with a real style, which other families may not carry. The default families the
# code names (LanguageData's defaults, the checkers' fallback Sans, the replacer's SerifStd) are stored where
# FontFamily makes them named families; a name FontFamily lacks is skipped, a second name of a value stored once.
fonts="
ProportionalSansDefault Regular $lib/LiberationSans-Regular.ttf
Sans Regular $lib/LiberationSans-Regular.ttf
SerifStd Regular $lib/LiberationSerif-Regular.ttf
MonoSerifDefault Regular $lib/LiberationMono-Regular.ttf
Arial Regular $lib/LiberationSans-Regular.ttf
Arial Bold $lib/LiberationSans-Bold.ttf
Arial Italic $lib/LiberationSans-Italic.ttf
Arial BoldItalic $lib/LiberationSans-BoldItalic.ttf
TimesNewRoman Regular $lib/LiberationSerif-Regular.ttf
TimesNewRoman Bold $lib/LiberationSerif-Bold.ttf
TimesNewRoman Italic $lib/LiberationSerif-Italic.ttf
TimesNewRoman BoldItalic $lib/LiberationSerif-BoldItalic.ttf
CourierNew Regular $lib/LiberationMono-Regular.ttf
CourierNew Bold $lib/LiberationMono-Bold.ttf
CourierNew Italic $lib/LiberationMono-Italic.ttf
CourierNew BoldItalic $lib/LiberationMono-BoldItalic.ttf
"
echo "$fonts" | while read -r family style file; do
  [ -n "$family" ] || continue
  echo "$family $style $(fc-query --format '%{charset}' "$file")"
done > "$tmp/charsets.txt"

dotnet build "$root/063_EvroLiaDocumentObjects/063_EvroLiaDocumentObjects.csproj" -v q -nologo >/dev/null
cp "$root"/063_EvroLiaDocumentObjects/bin/Debug/net48/*.dll "$tmp/"
# CharacterSet under the assembly name of its part, so the tables name the type the checkers cast to.
mcs -target:library -out:"$tmp/048_EvroLiaCharacterSetTools.dll" "$root/048_EvroLiaCharacterSetTools/src/CharacterSet.cs"
cat > "$tmp/make.cs" <<'CS'
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using EvroLia.CharacterSetTools;
using EvroLia.DocumentObjects;

static class MakeCharSetFiles
{
    static void Main(string[] args)
    {
        var familyTable = new Dictionary<FontFamily, CharacterSet>();
        var familyStyleTable = new Dictionary<uint, CharacterSet>();
        foreach (string line in File.ReadAllLines(args[0]))
        {
            string[] fields = line.Split(new[] { ' ' }, 3);
            FontFamily family;
            if (!Enum.TryParse(fields[0], out family) || !FontFamilyHelper.IsMachineFontKnownByName(family))
                continue;
            FontStyle style = fields[1] == "BoldItalic" ? FontStyle.Italic | FontStyle.Bold : (FontStyle)Enum.Parse(typeof(FontStyle), fields[1]);
            var charSet = new CharacterSet(true);
            foreach (string range in fields[2].Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] ends = range.Split('-');
                int min = Convert.ToInt32(ends[0], 16);
                int max = Convert.ToInt32(ends[ends.Length - 1], 16);
                for (int code = min; code <= max && code <= 0xFFFF; code++)
                    charSet.Add((char)code);
            }
            uint familyStyle = FontFamilyStyleHelper.ReturnFamilyStyle(family, style);
            if (!familyStyleTable.ContainsKey(familyStyle))
                familyStyleTable.Add(familyStyle, charSet);
            if (style == FontStyle.Regular && !familyTable.ContainsKey(family))
                familyTable.Add(family, charSet);
        }
        using (var stream = File.Create(Path.Combine(args[1], "FontFamilyCharSet.bin")))
            new BinaryFormatter().Serialize(stream, familyTable);
        using (var stream = File.Create(Path.Combine(args[1], "FontCharSet.bin")))
            new BinaryFormatter().Serialize(stream, familyStyleTable);
        Console.WriteLine("{0} families, {1} family styles", familyTable.Count, familyStyleTable.Count);
    }
}
CS
mcs -out:"$tmp/make.exe" -r:"$tmp/048_EvroLiaCharacterSetTools.dll" -r:"$tmp/063_EvroLiaDocumentObjects.dll" "$tmp/make.cs"
mono "$tmp/make.exe" "$tmp/charsets.txt" "$here"
