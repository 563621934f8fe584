#!/usr/bin/env bash
# Makes the setup's embedded files: rc.zip (payload/ with install.ini, the licence text, the files it
# names, the data zip, the page images and the program's stand-in exe) and mfontsetup9030.exe.
# Needs mcs, zip and ImageMagick's convert.
set -euo pipefail
cd "$(dirname "$0")"
work=$(mktemp -d)
cp payload/* "$work/"
mcs -nologo -out:"$work/accounts.exe" src/accounts.cs
mcs -nologo -out:mfontsetup9030.exe src/mfontsetup9030.cs
i=0
for page in "1:Welcome" "2:Licence agreement" "3:Install folder" "4:Copy and installation" "5:Installing" "5b:Installing" "6:Demo company"; do
  convert -size 650x488 gradient:'#dfe9f5-#ffffff' -fill '#1f4e79' -draw 'rectangle 0,0 650,50' \
    -fill white -pointsize 22 -annotate +14+34 "Setup: ${page#*:}" "$work/w${page%%:*}.png"
done
mkdir -p "$work/d/sdata" "$work/d/help"
echo "Program data folder" > "$work/d/sdata/readme.txt"
echo "Help: start the program from its desktop shortcut." > "$work/d/help/index.txt"
(cd "$work/d" && zip -qr ../data.zip sdata help)
rm -rf "$work/d" rc.zip
(cd "$work" && zip -qr "$OLDPWD/rc.zip" .)
rm -rf "$work"
