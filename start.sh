#!/usr/bin/env bash
# Starts the launcher as Unity would, against stand-ins: builds, makes the stand-in APK
# (run/game.apk) and the CDN's content (run/cdn), starts the CDN stand-in on this machine, runs the
# example with http_proxy pointing at it, and stops the CDN. run/data is the phone's data folder
# and stays between runs (the cache); rm -rf run starts afresh.
set -euo pipefail
cd "$(dirname "$0")"
PORT=${CDN_PORT:-18080}
W=run
dotnet build Launcher.slnx -nologo -v q -clp:ErrorsOnly
rm -rf $W/apk $W/cdn $W/packs
mkdir -p $W/apk/assets/android $W/cdn/dev/android_cn $W/data $W/packs/1/Game $W/packs/2/Game

# The APK: its version resource (src/Resources/version.txt) says Program=1.0.0, Resources=1.0.0, 3 assets.
cp stubs/GameCore/bin/Debug/net10.0/maingame.dll $W/apk/assets/android/maingame.data
echo "ui 1.0.0" > $W/apk/assets/android/ui.txt
echo "sound 1.0.0" > $W/apk/assets/android/sound.txt
rm -f $W/game.apk; (cd $W/apk && zip -qr ../game.apk assets)

# The CDN: version.cfg in GameDescription's lines, updates.cfg and the packs, entries under Game/.
CDN=$W/cdn/dev/android_cn
printf 'Program=1.0.0\nResources=1.0.2\nAssets=3\nType=dev\nLogo=1\n' > $CDN/version.cfg
echo "ui 1.0.1" > $W/packs/1/Game/ui.txt
echo "ui 1.0.2" > $W/packs/2/Game/ui.txt
cp stubs/GameCore/bin/Debug/net10.0/maingame.dll $W/packs/2/Game/maingame.data
(cd $W/packs/1 && zip -qr ../../cdn/dev/android_cn/1.0.0_1.0.1.zip Game)
(cd $W/packs/2 && zip -qr ../../cdn/dev/android_cn/1.0.1_1.0.2.zip Game)
mb() { awk -v b="$(stat -c %s "$1")" 'BEGIN { printf "%.3f", b / 1048576 }'; }
printf '1.0.0-1.0.1/%s\n1.0.1-1.0.2/%s\n' "$(mb $CDN/1.0.0_1.0.1.zip)" "$(mb $CDN/1.0.1_1.0.2.zip)" > $CDN/updates.cfg

dotnet stubs/Cdn/bin/Debug/net10.0/Cdn.dll $W/cdn $PORT &
CDN_PID=$!
trap 'kill $CDN_PID 2>/dev/null' EXIT
for i in $(seq 50); do (echo > /dev/tcp/127.0.0.1/$PORT) 2>/dev/null && break; sleep 0.2; done

env -u no_proxy -u NO_PROXY http_proxy=http://127.0.0.1:$PORT dotnet example/bin/Debug/net10.0/Example.dll $W/game.apk $W/data
