#!/usr/bin/env bash
# The start command: builds the installer if needed and runs it under Mono with the stand-ins of
# this folder: windrives.c maps C:\, O:\, P:\ to DRIVES/C, DRIVES/O, DRIVES/P; smtpd.py takes the
# mail (stored in DRIVES/Mail) when nothing listens on port 587 already. The user profile is
# DRIVES/C/Users/Installer, and the installer runs from a copy whose mail host is localhost.
# Usage: stubs/run.sh DRIVES
set -eu
here=$(cd "$(dirname "$0")" && pwd)
src=$here/../src
drives=$(cd "${1:?usage: stubs/run.sh DRIVES}" && pwd)
out=$src/bin/Release/net48
if [ ! -f "$out/Welvivex2023Install.exe" ] || [ -n "$(find "$src" "$here/OleDb.cs" -newer "$out/Welvivex2023Install.exe" -type f -not -path '*/bin/*' -not -path '*/obj/*')" ]; then
    dotnet build "$src" -c Release -nologo -v q
fi
mkdir -p "$here/obj"
lib=$here/obj/libwindrives.so
[ "$lib" -nt "$here/windrives.c" ] || cc -shared -fPIC -o "$lib" "$here/windrives.c" -ldl
[ -f "$here/obj/cert.pem" ] || openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj /CN=localhost \
    -addext subjectAltName=DNS:localhost -keyout "$here/obj/key.pem" -out "$here/obj/cert.pem" 2>/dev/null

run=$(mktemp -d)
cp "$out"/* "$run"
sed -i 's/host="[^"]*"/host="localhost"/' "$run/Welvivex2023Install.exe.config"
export XAUTHORITY=${XAUTHORITY:-$HOME/.Xauthority} HOME=$drives/C/Users/Installer
mkdir -p "$HOME/Desktop"
cert-sync --quiet --user "$here/obj/cert.pem" >/dev/null

smtpd= mono=
trap 'kill $mono $smtpd 2>/dev/null; rm -rf "$run"' EXIT
trap 'exit 143' TERM INT
if ! (exec 3<>/dev/tcp/127.0.0.1/587) 2>/dev/null; then
    /usr/bin/python3 -W ignore::DeprecationWarning "$here/smtpd.py" "$here/obj/cert.pem" "$here/obj/key.pem" "$drives/Mail" &
    smtpd=$!
    until (exec 3<>/dev/tcp/127.0.0.1/587) 2>/dev/null; do sleep 0.2; done
else
    echo "port 587 is taken: the mail goes to the server listening there"
fi
cmd=(env WINDRIVES="$drives" LD_PRELOAD="$lib" mono "$run/Welvivex2023Install.exe")
[ -n "${DISPLAY:-}" ] || cmd=(xvfb-run -a "${cmd[@]}")
"${cmd[@]}" &
mono=$!
wait $mono
