#!/usr/bin/env bash
# Starts the translator with its stand-ins (see README.md): builds it, installs the localization
# file, starts the translator service stand-in, runs the program under Mono, and stops the
# stand-in when the program ends.
set -eu
repo=$(cd "$(dirname "$0")" && pwd)
port=${TRANSLATOR_PORT:-8080}
dotnet build "$repo/src" -nologo -v quiet
localization=${XDG_CONFIG_HOME:-$HOME/.config}/lanteNexV5/Localization
mkdir -p "$localization"
cp "$repo"/src/Localization/*.jaltaVex "$localization"/
python3 "$repo/stubs/translator_service.py" "$port" 2>/dev/null &
service=$!
trap 'kill $service' EXIT
export http_proxy=http://127.0.0.1:$port
export PATH=$repo/stubs:$PATH
export ALSA_CONFIG_PATH=/usr/share/alsa/alsa.conf:$repo/stubs/asound.conf
mono "$repo/src/bin/Debug/net48/lanteNex.exe"
