#!/usr/bin/env bash
# STAND-IN: starts (or stops) OpenLDAP's slapd as the example.com domain controller on 127.0.0.1:389,
# seeded afresh from seed.ldif, and points the domain at this machine with the hosts entry
# `127.0.0.1 DC=example,DC=com` (the name Mono connects to for LDAP://DC=example,DC=com).
# Usage: slapd.sh start|stop
set -euo pipefail
ad="$(cd "$(dirname "$0")" && pwd)"
run="$ad/run"
case "${1:-}" in
    start)
        grep -qxF '127.0.0.1 DC=example,DC=com' /etc/hosts || echo '127.0.0.1 DC=example,DC=com' >> /etc/hosts
        rm -rf "$run" && mkdir -p "$run/data"
        sed -e "s|@AD@|$ad|g" -e "s|@RUN@|$run|g" "$ad/slapd.conf" > "$run/slapd.conf"
        slapadd -q -f "$run/slapd.conf" -l "$ad/seed.ldif"
        slapd -f "$run/slapd.conf" -h "ldap://127.0.0.1:389/"
        until ldapsearch -x -H ldap://127.0.0.1:389/ -b dc=example,dc=com -s base > /dev/null 2>&1; do sleep 0.2; done
        ;;
    stop)
        [ -f "$run/slapd.pid" ] && kill "$(cat "$run/slapd.pid")"
        ;;
    *)
        echo "usage: $0 start|stop" >&2
        exit 2
        ;;
esac
