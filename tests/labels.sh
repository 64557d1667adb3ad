#!/bin/bash
# End-to-end: the program keeps a CSV it fails to print, then prints one into lp0.
cd "$(dirname "$0")/.." || exit 1
dotnet build -v q -o "$PWD/bin" src/ConsoleApp2 >/dev/null || { echo "FAIL: build"; echo "0 passed, 1 failed"; exit 1; }
tmp=$(mktemp -d) dir='C:\Users\Station User\Desktop\Blood Lab 1 FTP\Bloodsuite'
mkdir "$tmp/$dir" "$tmp/usb" && ln -s "$tmp/p/lp0" "$tmp/usb/"
(cd "$tmp" && ZEBRA_USB_DIR="$tmp/usb" exec dotnet "$OLDPWD/bin/ConsoleApp2.dll") >"$tmp/out" & pid=$!
trap 'kill $pid; rm -rf "$tmp"' EXIT
header='Labornummer;Test-ID;Test' t='a CSV becomes two labels in lp0 and is deleted, one that fails is kept'
for i in $(seq 60); do
  echo "$header" > "$tmp/h$i.csv" && mv "$tmp/h$i.csv" "$tmp/$dir/" && sleep 0.5
  [ -e "$tmp/$dir/h$i.csv" ] || break
done
printf '%s\n' "$header" 1\;2\;3 >"$tmp/bad.csv" && mv "$tmp/bad.csv" "$tmp/$dir/"
for i in $(seq 60); do grep -q Connection "$tmp/out" || sleep 0.5; done; mkdir "$tmp/p"
printf '%s\r\n' "$header" '2412110001;4711;Blutbild' '2412110002;4712;Kleines Blutbild' > "$tmp/in.csv"
echo note > "$tmp/note.txt" && mv "$tmp/note.txt" "$tmp/in.csv" "$tmp/$dir/"
for i in $(seq 60); do [ -e "$tmp/$dir/in.csv" ] && sleep 0.5; done
label() { printf '%s' "^XA^PW319^FT29,106^A0N,29,28^FH\\^FD$3^FS^FT210,43^A0N,33,33^FH\\^FDHS^FS^BY2,3,30^FT29,77^BCN,,N,N^FD>:$1^FS^FT29,43^A0N,33,33^FH\\^FD$1^FS^FT177,106^A0N,29,28^FH\\^FD$2^FS^PQ1,0,1,Y^XZ"; }
if [ -e "$tmp/$dir/bad.csv" ] && [ ! -e "$tmp/$dir/in.csv" ] && [ -e "$tmp/$dir/note.txt" ] &&
   [ "$(cat "$tmp/usb/lp0")" = "$(label 2412110001 4711 Blutbild)$(label 2412110002 4712 'Kleines Blutbild')" ]; then
  echo "ok: $t"; echo "1 passed, 0 failed"
else
  echo "FAIL: $t"; cat "$tmp/usb/lp0"; echo; echo "0 passed, 1 failed"; exit 1
fi
