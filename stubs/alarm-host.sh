#!/usr/bin/env bash
# Stand-in for the alarm company's host: a network namespace joined to this machine by a veth pair (needs root).
# alarm-host.sh up [N] | down [N] | exec N COMMAND...   N in 1..254 (default 1); this machine is 10.213.N.1, the alarm host 10.213.N.2.
set -e
n=${2:-1} ns=alarmhost${2:-1}
command -v ip >/dev/null || { apt-get update -qq && apt-get install -y -qq iproute2 >/dev/null; }
case $1 in
up)
	ip link del ah$n 2>/dev/null || true
	ip netns del $ns 2>/dev/null || true
	ip netns add $ns
	ip link add ah$n type veth peer name ah${n}p netns $ns
	ip addr add 10.213.$n.1/30 dev ah$n
	ip link set ah$n up
	ip -n $ns addr add 10.213.$n.2/30 dev ah${n}p
	ip -n $ns link set ah${n}p up
	ip -n $ns link set lo up
	echo 10.213.$n.2 ;;
down)
	ip link del ah$n 2>/dev/null || true
	ip netns del $ns 2>/dev/null || true ;;
exec)
	shift 2
	exec ip netns exec $ns "$@" ;;
*)
	echo "usage: $0 up [N] | down [N] | exec N COMMAND..." >&2; exit 2 ;;
esac
