#!/usr/bin/env bash
# Builds the sensor and runs it as PRTG does against the stand-in storage system (stubs/ontap.py).
cd "$(dirname "$0")/.."
work=$(mktemp -d)
trap 'kill $(jobs -p) 2>/dev/null; rm -rf "$work"' EXIT
openssl req -x509 -newkey rsa:2048 -nodes -subj /CN=localhost -days 1 -keyout "$work/key.pem" -out "$work/cert.pem" 2>/dev/null
cat "$work/key.pem" "$work/cert.pem" > "$work/both.pem"
python3 stubs/ontap.py stubs/ontap.json 18443 "$work/both.pem" 2>/dev/null &
python3 stubs/ontap.py stubs/ontap.json 18080 2>/dev/null &
python3 -c 'import socket, time; s = socket.socket(); s.bind(("127.0.0.1", 18099)); s.listen(); time.sleep(60)' &
dotnet build LifSensor.csproj -nologo -v q -o tests/out >/dev/null || exit 1
passed=0 failed=0
login="-host=127.0.0.1 -user=admin -password=secret -sensorid=1"

# check NAME PATTERN ARGUMENTS...: the sensor's document, its tags turned into spaces, must match PATTERN.
check()
{
    out=$(dotnet tests/out/LifSensor.dll "${@:3}" | sed -E 's/(<[^>]+>)+/ /g')
    if [[ $out == $2 ]]; then passed=$((passed + 1)); else failed=$((failed + 1)); echo "FAIL $1: $out"; fi
}

check "LIF over HTTPS" " Packets sent 1200 Count Absolute Auto Errors sent 2 Count Absolute Auto Data sent 987654321 BytesBandwidth Absolute Auto Packets recieved 3400 Count Absolute Auto Errors recieved 1 Count Absolute Auto Data recieved 123456789 BytesBandwidth Absolute Auto OK - Current port: e0c " $login -port=18443 -uuid=lif-e0c -debug="$work/debug.log"
grep -q "Ontapi: 1.180" "$work/debug.log" && passed=$((passed + 1)) || { failed=$((failed + 1)); echo "FAIL debug log"; }
check "LIF over HTTP" "* Packets sent 7 *OK - Current port: e0d " $login -port=18080 -https=0 -uuid=lif-e0d
check "wrong password" " 1 Bad login/password  " -host=127.0.0.1 -user=admin -password=wrong -sensorid=1 -port=18080 -https=0 -uuid=lif-e0c
check "unknown UUID" " 1 API failed " $login -port=18443 -uuid=lif-none
check "HTTP against HTTPS" " 1 Protocol Error " $login -port=18443 -https=0 -uuid=lif-e0c
check "no answer" " 1 Timeout: *" $login -port=18099 -timeout=1 -uuid=lif-e0c
check "missing counters" " 1 Error " $login -port=18443 -uuid=lif-partial
check "no parameters" " 1 Missing parameter: host (The host address of the server) "
check "empty parameter" " 1 Missing parameter: uuid (Nic UUID) " $login -uuid=
check "port not integer" " 1 Parameter port must be an integer " $login -port=x
check "port out of range" " 1 Parameter port must be between 1 and 65535 " $login -port=65536
check "unknown parameter" " 1 Unknown parameter: -colour=red " $login -colour=red
echo "$passed passed, $failed failed"
[ $failed = 0 ]
