#!/usr/bin/env bash
# Builds the module, makes its database from schema.sql where there is none, starts the portal
# stand-in on the port of App.config's licURL and runs the program with the eight arguments:
#   ./start.sh MODE CODE PASSWORD FROMDOC TODOC FUPFROM FUPTO FULLDETAIL
# PORTAL_DATA names another data file for the stand-in; its log (with the captcha codes) is portal.log.
set -eu
cd "$(dirname "$0")"
dotnet build src/Policies_UpdationModule --nologo -v q
bin=src/Policies_UpdationModule/bin/Debug/net48
[ -f "$bin/policies.db" ] || sqlite3 "$bin/policies.db" < "$bin/schema.sql"
python3 stubs/portal/portal.py 8443 "${PORTAL_DATA:-stubs/portal/portal.json}" > portal.log 2>&1 &
portal=$!
trap 'kill $portal' EXIT
until grep -q listening portal.log; do kill -0 $portal; sleep 0.2; done
cd "$bin"
export LANG=en_GB.UTF-8 MONO_IOMAP=all
if [ -n "${DISPLAY:-}" ]; then
  mono Policies_UpdationModule.exe "$@"
else
  xvfb-run -a mono Policies_UpdationModule.exe "$@"
fi
