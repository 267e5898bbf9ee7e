#!/bin/sh
# Builds the native stand-ins for ttscore.dll and ttscaller (speech via espeak-ng) into bin/.
# Needs gcc and libespeak-ng-dev (the project's build.sh installs them).
set -e
cd "$(dirname "$0")"
mkdir -p bin
CFLAGS="-O2 -Wall -Wextra -fPIC -fvisibility=hidden"
gcc $CFLAGS -shared -o bin/libttscore.so ttscore.c espeak_pcm.c -lespeak-ng -lpthread
gcc $CFLAGS -shared -o bin/libttscaller.so ttscaller.c espeak_pcm.c -lespeak-ng -lpthread
echo "built $(pwd)/bin/libttscore.so $(pwd)/bin/libttscaller.so"
