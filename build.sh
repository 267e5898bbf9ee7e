#!/bin/bash
# Installs what is missing (Debian packages, NuGet restore), builds the native speech stand-ins and the projects.
set -e
cd "$(dirname "$0")"
need=""
for p in mono-complete xvfb xauth espeak-ng libespeak-ng-dev ffmpeg gcc; do
	dpkg -s "$p" >/dev/null 2>&1 || need="$need $p"
done
if [ -n "$need" ]; then
	apt-get update -qq
	DEBIAN_FRONTEND=noninteractive apt-get install -y -qq $need >/dev/null
fi
bash stubs/ttscore/build.sh
dotnet build tests/Tests.csproj -nologo -v q -clp:ErrorsOnly
