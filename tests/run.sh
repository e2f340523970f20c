#!/usr/bin/env bash
# Builds the translator and its tests, starts the translator service stand-in, and runs the tests
# with xunit's console runner under Mono in Xvfb, with a HOME of their own.
set -eu
repo=$(cd "$(dirname "$0")/.." && pwd)
port=${TRANSLATOR_PORT:-8081}
python3 "$repo/stubs/translator_service.py" "$port" 2>/dev/null &
service=$!
trap 'kill $service' EXIT
dotnet build "$repo/tests" -nologo -v quiet
runner=${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe
HOME=$(mktemp -d)
export HOME
export http_proxy=http://127.0.0.1:$port
export PATH=$repo/stubs:$PATH
export ALSA_CONFIG_PATH=/usr/share/alsa/alsa.conf:$repo/stubs/asound.conf
export TRANSLATOR_SOUND_FILE=$HOME/sound.raw
xvfb-run -a -s "-screen 0 480x640x24" mono "$runner" "$repo/tests/bin/Debug/net48/lanteNex.Tests.dll" -noshadow "$@"
