#!/bin/sh
# Stand-in for the Tools/ConvertAVI.bat batch file: ConvertAVI.bat "<X264.exe>" "<in.avi>" "<out.mp4>".
# Windows paths come with '\' separators; they are turned into '/' before the encoder runs.
encoder=$(printf '%s' "$1" | tr '\\' '/')
input=$(printf '%s' "$2" | tr '\\' '/')
output=$(printf '%s' "$3" | tr '\\' '/')
exec "$encoder" "$input" "$output"
