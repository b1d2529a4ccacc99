#!/usr/bin/env bash
# Stand-in for the shop's printers: starts CUPS if it is not running and adds, for every printer name in
# the [PRINTER] section of src/data/config.ini, a CUPS queue on cups-pdf (Debian's printer-driver-cups-pdf).
# Each print job comes out as a PDF in /var/spool/cups-pdf/WebPrinter, named <title>-job_<id>.pdf.
set -eu
cd "$(dirname "$0")/.."
pdfdir=/var/spool/cups-pdf/WebPrinter
mkdir -p "$pdfdir"
sed -i -e "s|^#\?Out .*|Out $pdfdir|" -e "s|^#\?AnonDirName .*|AnonDirName $pdfdir|" -e "s|^#\?Label .*|Label 2|" /etc/cups/cups-pdf.conf
if lpstat -r | grep -q "not running"; then
    cupsd
    until lpstat -r | grep -q "is running"; do sleep 0.2; done
fi
for name in $(awk -F= '/^\[/ { section = $0 } section == "[PRINTER]" && NF == 2 { print $2 }' src/data/config.ini | tr -d '\r' | sort -u); do
    lpadmin -p "$name" -E -v cups-pdf:/ -P /usr/share/ppd/cups-pdf/CUPS-PDF_noopt.ppd
done
