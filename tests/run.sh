#!/usr/bin/env bash
# End-to-end tests, one a job: each lays out a drives folder, starts the installer through the
# start command (stubs/run.sh), waits for its window, ends it by its id, then checks the files,
# Support\log.txt and the mail the stand-in stored. Prints "N passed, N failed" last.
set -u
top=$(cd "$(dirname "$0")/.." && pwd)
fixtures=$top/../shared/fixtures
work=$(mktemp -d)
passed=0 failed=0 errors= pids=
trap 'kill $pids 2>/dev/null; rm -rf "$work"' EXIT
dotnet build "$top/src" -c Release -nologo -v q || exit 1
if [ -z "${DISPLAY:-}" ]; then
    Xvfb -displayfd 3 -nolisten tcp 3>"$work/display" 2>/dev/null &
    pids=$!
    until [ -s "$work/display" ]; do sleep 0.1; done
    export DISPLAY=:$(cat "$work/display")
fi

# A 2023 update with JobInfo.mdb, the update's files and templates, CV, WelvivexMO, O: and P:.
layout() {
    d=$work/$1 U=$work/$1/C/Welvivex2023/Update/Update
    mkdir -p "$d"/C/Welvivex2023/{GUI,Support,Database/DatabaseW} "$U"/OrderDB/{GUI,Database/DatabaseW} \
        "$U"/{Shortcut,WelvivexMO,CV2023} "$d/C/WelvivexMO" "$d/C/Planit/CV 2021/Database" \
        "$d"/{O,P}/Welvivex2023/Database/DatabaseW "$d"/C/Welvivex2023/Backup/{0101202400000000,1312202600000000,Settings2019}
    echo old > "$d/C/Welvivex2023/GUI/Welvivex2023.mde"
    echo job > "$d/C/Welvivex2023/Database/JobInfo.mdb"
    for f in Pricing ColourFinishStyles; do
        echo old > "$d/C/Welvivex2023/Database/DatabaseW/$f.mde"
        echo new > "$U/OrderDB/Database/DatabaseW/$f.mde"
    done
    echo new > "$U/OrderDB/GUI/Welvivex2023.mde"
    echo template > "$U/OrderDB/Database/JobInfo.mdb"
    echo template > "$U/OrderDB/Database/Company.mdb"
    echo new > "$U/WelvivexMO/WelvivexMO.mde"
    echo old > "$d/C/WelvivexMO/WelvivexMO.mde"
    echo cvc > "$U/CV2023/The Welvivex Collection.cvc"
    echo cfg > "$U/CV2023/21PMIL6.cfg"
    (cd "$U/Shortcut" && echo lnk > Welvivex2023.lnk && python3 -c "import zipfile; zipfile.ZipFile('OrderDBShortcut.zip', 'w').write('Welvivex2023.lnk')" && rm Welvivex2023.lnk)
    echo exe > "$d/C/Welvivex2023/Update/Welvivex2023Install.exe"
    echo x > "$d/C/Welvivex2023/Update/other.txt"
    touch -d '2 months ago' "$d"/C/Welvivex2023/Backup/{0101202400000000,Settings2019}
    [ -z "${2:-}" ] || cp "$fixtures/$2.mdb" "$d/C/Welvivex2023/Database/Company.mdb"
}

window() { timeout 60 xdotool search --sync --onlyvisible --name "^$1\$" | head -1; }
start() { "$top/stubs/run.sh" "$d" >"$d/run.out" 2>&1 & run=$!; }
# Waits for the main window, then ends the start command (and so the installer) by its id.
finish() {
    [ -n "$(window 'Welvivex Kitchens - OrderDB Update')" ] || errors+="    main window not shown"$'\n'
    kill $run; wait $run 2>/dev/null
    log=$(cat "$d/C/Welvivex2023/Support/log.txt" 2>/dev/null)
}
ok() { eval "$1" || errors+="    $1"$'\n'; }
has() { [[ $log == *"$1"* ]]; }
same() { [ "$(cat "$d/$1")" = "$2" ]; }
# Presses OK on the dialog titled $1, again while it stays open: a key sent as it maps is lost.
press_ok() {
    w=$(window "$1"); [ -n "$w" ] || return 1
    for _ in $(seq 50); do
        xdotool windowfocus --sync "$w" key Return 2>/dev/null; sleep 0.2
        xdotool search --onlyvisible --name "^$1\$" >/dev/null || return 0
    done
    return 1
}
mail_ok() {
    /usr/bin/python3 - "$d" "$1" <<'PY'
import email, glob, sys
d, name = sys.argv[1:]
[path] = glob.glob(d + "/Mail/new/*")
m = email.message_from_binary_file(open(path, "rb"))
body = m.get_payload(decode=True).decode().replace("\r\n", "\n")
assert m["From"] == "installer@company.example", m["From"]
assert m["X-Envelope-To"] == "support@company.example, installer@company.example", m["X-Envelope-To"]
assert m["X-Auth-Login"] == "itdept@company.example", m["X-Auth-Login"]
assert m["Subject"] == "OrderDB 2023 Installer Log - " + name, m["Subject"]
assert body.rstrip("\n") == open(d + "/C/Welvivex2023/Support/log.txt").read().replace("\r\n", "\n").rstrip("\n")
PY
}
result() {
    if [ -z "$errors" ]; then passed=$((passed + 1)); echo "ok - $1"
    else failed=$((failed + 1)); echo "FAIL - $1"; printf %s "$errors"; cat "$d/run.out"; fi
    errors=
}

layout update446 Company446; start; finish
ok 'same C/Welvivex2023/GUI/Welvivex2023.mde new'
for f in Pricing ColourFinishStyles; do
    ok "same C/Welvivex2023/Database/DatabaseW/$f.mde new && same O/Welvivex2023/Database/DatabaseW/$f.mde new"
done
ok '[ -z "$(find "$d/P" -type f)" ]'
ok 'same C/Welvivex2023/Database/JobInfo.mdb job && cmp -s "$fixtures/Company446.mdb" "$d/C/Welvivex2023/Database/Company.mdb"'
ok '[ -f "$d/C/Welvivex2023/GUI/Welvivex2023.lnk" ] && [ -f "$d/C/Users/Installer/Desktop/Welvivex2023.lnk" ]'
ok 'same C/WelvivexMO/WelvivexMO.mde new'
ok 'same "C/Planit/CV 2021/Database/The Welvivex Collection.cvc" cvc && same "C/Planit/CV 2021/Database/21PMIL6.cfg" cfg'
ok '[ "$(ls "$d/C/Welvivex2023/Update")" = Welvivex2023Install.exe ]'
ok '[ "$(ls "$d/C/Welvivex2023/Backup" | xargs)" = "1312202600000000 Settings2019" ]'
ok '[ "$(grep -c "File to check Ok" <<<"$log")" = 5 ] && has "Company - 446,Harbour Kitchens,12 Quay Street,"'
ok 'mail_ok "Harbour Kitchens"'
ok '[ -z "$(ls -d "$top"/*:* "$top"/src/*:* 2>/dev/null)" ]'
result "update for client 446 copies to local and O:, shortcut, WelvivexMO, CV, cleans up, logs and mails"

layout builder Company999; echo b > "$d/C/Welvivex2023/GUI/Welvivex2023Builder.mde"; start; finish
ok 'same P/Welvivex2023/Database/DatabaseW/Pricing.mde new && same P/Welvivex2023/Database/DatabaseW/ColourFinishStyles.mde new'
ok '[ -z "$(find "$d/O" -type f)" ]'
result "a builder front-end sends the update to P:"

layout client999 Company999; start; finish
ok 'has "Skipping mapped drive" && [ -z "$(find "$d/O" "$d/P" -type f)" ]'
result "client 999 skips the mapped drive"

layout install; rm "$d/C/Welvivex2023/Database/JobInfo.mdb"
mkdir -p "$d/C/Welvivex2017/Database"; cp "$fixtures/Company237.mdb" "$d/C/Welvivex2017/Database/Company.mdb"; start; finish
ok 'cmp -s "$fixtures/Company237.mdb" "$d/C/Welvivex2023/Database/Company.mdb" && same C/Welvivex2023/Database/JobInfo.mdb template'
ok 'has "File Company.mdb already exists - skipping" && has "Running Install"'
ok 'mail_ok "Ridge Joinery"'
ok '! has "Could not find"'
result "fresh install migrates the 2017 Company.mdb and lays down the JobInfo template"

layout notemplates; rm "$d/C/Welvivex2023/Database/JobInfo.mdb" "$d"/C/Welvivex2023/Update/Update/OrderDB/Database/*.mdb; start
ok '[ -n "$(window Alert)" ] && [ -f "$d/C/Welvivex2023/Support/log.txt" ] && press_ok Alert'
finish
ok 'has "Could not find JobInfo.mdb" && has "Could not find Company.mdb"'
result "fresh install without templates shows the Alert dialog"

layout empty CompanyEmpty; start; finish
ok 'has "Error: Failed to get client id." && mail_ok Unknown'
layout notable CompanyNoTable; start; finish
ok 'has "Error: Failed to retrieve the required data from the DataBase." && ! has "Company - "'
result "an unreadable client id is logged and leaves the client Unknown"

layout nofrontend; rm "$d/C/Welvivex2023/GUI/Welvivex2023.mde"; start; finish
ok 'has "Welvivex 2023 Frontend not found" && ! has "Running" && ! has "checkclientid"'
ok 'same "C/Planit/CV 2021/Database/21PMIL6.cfg" cfg && [ "$(ls "$d/C/Welvivex2023/Update")" = Welvivex2023Install.exe ]'
result "without a front-end only the CV, WelvivexMO and cleanup steps run"

layout solid Company446; cp "$(command -v sleep)" "$work/Solid"; "$work/Solid" 300 & solid=$!; start
ok 'press_ok Alert'
finish
kill $solid
ok 'has "runUpdate - End"'
result "a running Cabinet Vision is warned about, then the install carries on"

echo "$passed passed, $failed failed"
[ "$failed" = 0 ]
