#!/usr/bin/env bash
# Builds VirtualRobot and runs it under Mono, as a user would:
#   tools/run.sh test                   build everything and run all tests
#   tools/run.sh start [a1,a2,...,a6]   build and run the example start (example/)
# Rhino3dm's native library needs glibc 2.38 on Arm64 (Debian 12 has 2.36): there Mono is
# started through Debian 13's loader, fetched once into a cache folder; the system's apt
# setup is left as it is.
set -euo pipefail
cd "$(dirname "$0")/.."
ROOT=$PWD
NUGET=${NUGET_PACKAGES:-$HOME/.nuget/packages}
CACHE=${XDG_CACHE_HOME:-$HOME/.cache}/virtualrobot

mono_cmd() {
    if [ "$(uname -m)" != aarch64 ]; then
        echo mono
        return
    fi
    local D=$CACHE/glibc L=$CACHE/glibc/root/usr/lib/aarch64-linux-gnu
    if [ ! -x "$L/ld-linux-aarch64.so.1" ]; then
        mkdir -p "$D/lists/partial" "$D/deb" "$D/root" >&2
        local URI
        URI=$(sed -n 's/^URIs: *//p' /etc/apt/sources.list.d/debian.sources | head -n 1)
        echo "deb [signed-by=/usr/share/keyrings/debian-archive-keyring.gpg] $URI trixie main" > "$D/trixie.list"
        local APT=(-o Dir::Etc::sourcelist="$D/trixie.list" -o Dir::Etc::sourceparts=- -o Dir::State::Lists="$D/lists")
        apt-get "${APT[@]}" update >&2
        (cd "$D/deb" && apt-get "${APT[@]}" download libc6 libstdc++6 libgcc-s1 >&2)
        for f in "$D"/deb/*.deb; do dpkg-deb -x "$f" "$D/root"; done
    fi
    echo "$L/ld-linux-aarch64.so.1 --library-path $L:/usr/lib/aarch64-linux-gnu:/lib/aarch64-linux-gnu /usr/bin/mono"
}

# Rhino3dm's props file copies only the linux-x64 native library: put the one of this machine beside the build.
copy_native() {
    local rid=linux-x64
    [ "$(uname -m)" = aarch64 ] && rid=linux-arm64
    cp "$NUGET/rhino3dm/8.32.0/runtimes/$rid/native/librhino3dm_native.so" "$1/"
}

case "${1:-test}" in
    test)
        dotnet build tests/Tests.csproj -c Release -nologo -v q
        OUT=$ROOT/tests/bin/Release/net48
        copy_native "$OUT"
        MONO=$(mono_cmd)
        cd "$OUT"
        xvfb-run -a $MONO "$NUGET/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe" Tests.dll -noshadow -xml "$OUT/results.xml"
        ;;
    start)
        shift
        dotnet build example/Example.csproj -c Release -nologo -v q
        OUT=$ROOT/example/bin/Release/net48
        copy_native "$OUT"
        MONO=$(mono_cmd)
        xvfb-run -a $MONO "$OUT/Example.exe" "$@"
        ;;
    *)
        echo "usage: tools/run.sh test | start [a1,a2,a3,a4,a5,a6]" >&2
        exit 2
        ;;
esac
