#!/usr/bin/env bash
# Regenerates, with protoc, the protobuf message classes of common-linq.dto.proto that the project
# does not hold yet. The schema is read from the descriptor embedded in
# src/Contracts/BuildingBlocks.CommonLinq.cs (CommonLinqDtoReflection), so the output always
# matches the descriptor the project already ships.
# Usage, from the project's root:  tools/gen-contracts.sh OUT.cs
# Classes the project already defines in full (the reflection holder, CommonLinqExpression,
# CommonLinqExpressionRules2, CommonLinqExpressionRules5, CommonLinqQueryDatasetTransformDefinition)
# are left out, and so are the legacy GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE branches, as in
# the project's own generated files. Needs dotnet (to restore Grpc.Tools) and python3.
set -euo pipefail
out=${1:?usage: gen-contracts.sh OUT.cs}
src=src/Contracts/BuildingBlocks.CommonLinq.cs
[ -f "$src" ] || { echo "run from the project's root ($src not found)" >&2; exit 2; }
work=$(mktemp -d)
trap 'rm -rf "$work"' EXIT
cat > "$work/t.csproj" <<'P'
<Project Sdk="Microsoft.NET.Sdk">
  <PropertyGroup><TargetFramework>net10.0</TargetFramework></PropertyGroup>
  <ItemGroup><PackageReference Include="Grpc.Tools" Version="2.85.0" PrivateAssets="all" /></ItemGroup>
</Project>
P
dotnet restore "$work/t.csproj" --packages "$work/pkgs" >/dev/null
tools=$work/pkgs/grpc.tools/2.85.0
case "$(uname -m)" in aarch64|arm64) arch=linux_arm64 ;; *) arch=linux_x64 ;; esac
protoc=$tools/tools/$arch/protoc
chmod +x "$protoc"
python3 - "$src" "$work/ours.bin" <<'PY'
import re, sys, base64
s = open(sys.argv[1]).read()
parts = re.findall(r'"([^"]*)"', re.search(r'string\.Concat\((.*?)\)\);', s, re.S).group(1))
d = base64.b64decode(''.join(parts))
def varint(n):
    b = b''
    while True:
        x = n & 0x7f; n >>= 7
        if n: b += bytes([x | 0x80])
        else: return b + bytes([x])
open(sys.argv[2], 'wb').write(b'\x0a' + varint(len(d)) + d)
PY
"$protoc" -I "$tools/build/native/include" --include_imports -o "$work/deps.bin" google/protobuf/wrappers.proto google/protobuf/any.proto
cat "$work/deps.bin" "$work/ours.bin" > "$work/all.bin"
mkdir "$work/gen"
"$protoc" --descriptor_set_in="$work/all.bin" --csharp_out="$work/gen" common-linq.dto.proto
python3 - "$work/gen/CommonLinqDto.cs" "$out" <<'PY'
import re, sys
s = open(sys.argv[1]).read()
# keep the branch for buffer messages, drop the legacy #else branch (protoc never nests these)
lines, mode = [], None
for line in s.split('\n'):
    t = line.strip()
    if t == '#if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE':
        mode = 'if'; continue
    if mode and t == '#else':
        mode = 'else'; continue
    if mode and t == '#endif':
        mode = None; continue
    if mode != 'else':
        lines.append(line)
s = '\n'.join(lines)
have = {'CommonLinqDtoReflection', 'CommonLinqExpression', 'CommonLinqExpressionRules2',
        'CommonLinqExpressionRules5', 'CommonLinqQueryDatasetTransformDefinition'}
# Drop the classes the project already has: each block runs from the doc comment or attribute
# lines above its declaration to the line that closes it.
pat = re.compile(r'(?m)^  public (?:sealed |static )?partial class (\w+)')
decl = list(pat.finditer(s))
cut = []
for k, m in enumerate(decl):
    if m.group(1) not in have:
        continue
    # start: walk back over the doc comment / attribute lines right above the declaration
    st = m.start()
    while True:
        prev = s.rfind('\n', 0, st - 1) + 1
        line = s[prev:st]
        if re.match(r'  (?:///|\[)', line):
            st = prev
        else:
            break
    # end: the line "  }" that closes this class
    en = s.find('\n  }\n', m.end()) + len('\n  }\n')
    cut.append((st, en))
for st, en in sorted(cut, reverse=True):
    s = s[:st] + s[en:]
s = re.sub(r'\n{3,}', '\n\n', s)
open(sys.argv[2], 'w').write(s)
PY
echo "wrote $out ($(wc -c < "$out") bytes); add the base class and interfaces the Abstractions need, as the project's own generated files do"
