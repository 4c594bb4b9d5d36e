#!/bin/bash
# Starts the stand-in for the BLE network-processor device (not the device's firmware): builds the
# ioctl shim, links a socat pty pair, runs stubs/device.py on the device side and prints the port
# that the program opens.
#   stubs/run.sh                     pair and stand-in in the foreground until Ctrl-C
#   stubs/run.sh EXE [ARGS...]       also runs LD_PRELOAD=<shim> mono EXE ARGS under $DISPLAY,
#                                    from the exe's folder
#   stubs/run.sh --port-only         pair and stand-in in the background, prints the port
#   stubs/run.sh --stop              stops what --port-only started
# BTOOL_DEV_DIR (default /tmp/btool-dev) holds the links, the shim, the pids and device.log;
# DEVICE_ARGS passes options to device.py (see device.py --help).
set -e
stubs=$(cd "$(dirname "$0")" && pwd)
dir=${BTOOL_DEV_DIR:-/tmp/btool-dev}
host=$dir/host
dev=$dir/dev
shim=$dir/build/ioctl_shim.so
mkdir -p "$dir/build"

stop() {
    for f in "$dir/device.pid" "$dir/socat.pid"; do
        if [ -f "$f" ]; then
            kill "$(cat "$f")" 2>/dev/null || true
            rm -f "$f"
        fi
    done
}

if [ "$1" = "--stop" ]; then
    stop
    exit 0
fi

if [ ! -f "$shim" ] || [ "$stubs/ioctl_shim.c" -nt "$shim" ]; then
    gcc -shared -fPIC -O2 -o "$shim" "$stubs/ioctl_shim.c" -ldl
fi

stop
rm -f "$host" "$dev"
socat pty,raw,echo=0,link="$host" pty,raw,echo=0,link="$dev" 2>>"$dir/socat.log" &
echo $! >"$dir/socat.pid"
for _ in $(seq 50); do
    [ -e "$host" ] && [ -e "$dev" ] && break
    sleep 0.1
done
python3 "$stubs/device.py" "$dev" $DEVICE_ARGS 2>"$dir/device.log" &
echo $! >"$dir/device.pid"
for _ in $(seq 50); do
    grep -q "stand-in device on" "$dir/device.log" && break
    sleep 0.1
done

echo "Port: $host"
echo "Shim: $shim"
echo "Log:  $dir/device.log"

if [ "$1" = "--port-only" ]; then
    exit 0
fi

trap stop EXIT
trap 'exit 130' INT TERM
if [ $# -gt 0 ]; then
    # Started from the exe's folder, where it finds its signing keys.
    exe=$(cd "$(dirname "$1")" && pwd)/$(basename "$1")
    shift
    (cd "$(dirname "$exe")" && LD_PRELOAD="$shim" mono "$exe" "$@")
else
    wait
fi
