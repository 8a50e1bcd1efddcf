#!/bin/sh
# Part of the spooler stand-in (stubs/winspool): Mono's PrinterSettings.InstalledPrinters comes from CUPS,
# so this adds every stand-in queue ($WINSPOOL_DIR/<queue>/printer) to the local CUPS server as a queue
# that prints to /dev/null. Needs root and Debian's cups package (apt-get install cups).
# Queue names CUPS does not accept (spaces, '/', '#') are skipped.
set -e
dir="${WINSPOOL_DIR:-/tmp/winspool}"
grep -q '^FileDevice Yes' /etc/cups/cups-files.conf 2>/dev/null || echo 'FileDevice Yes' >> /etc/cups/cups-files.conf
if ! lpstat -r 2>/dev/null | grep -q 'is running'; then
    cupsd
    for i in 1 2 3 4 5 6 7 8 9 10; do lpstat -r 2>/dev/null | grep -q 'is running' && break; sleep 1; done
fi
for f in "$dir"/*/printer; do
    [ -f "$f" ] || continue
    q=$(basename "$(dirname "$f")")
    case "$q" in *[\ /\#]*) echo "cups-queues: skipped '$q' (CUPS does not accept the name)"; continue;; esac
    lpadmin -p "$q" -E -v file:/dev/null
done
