# Sourced by test.sh and by hand (see README.md): `source servers.sh DIR` prepares DIR for a run
# and starts the real servers there; `stop_servers` stops them again.
#  - ProgramData (the CommonApplicationData folder of the code) holds Contoso/SpamdService with the
#    spamd service's SpamD.config and Service.config, and the spamd home they name;
#  - JAM_SERVICE_TABLE names the service manager stand-in's table (stubs/ServiceProcess), whose
#    sc.exe stand-in is put on PATH; MONO_REGISTRY_PATH names Mono's registry, where each service
#    of the table is registered (HKLM\SYSTEM\CurrentControlSet\Services\NAME, ImagePath);
#  - spamd listens on 127.0.0.1:783 with --allow-tell and a throwaway home;
#  - ProgramFiles holds the ClamAV folder (CYSAREN Software/ClamAV) with clamd.conf, freshclam.conf
#    and the freshclam stand-in; clamd listens on 127.0.0.1:3310 with a database folder
#    (ProgramData/ClamAV) holding one test signature, that of the EICAR test file; the stand-in
#    updates it from the local "mirror" folder.
jam_root=$(cd "$(dirname "${BASH_SOURCE[0]}")" && pwd)
jam_work=$(mkdir -p "$1" && cd "$1" && pwd)
chmod a+rx "$jam_work"
export MONO_IOMAP=all
export ProgramData="$jam_work/ProgramData"
export JAM_SERVICE_TABLE="$jam_work/services.tsv"
export ProgramFiles="$jam_work/ProgramFiles"
export MONO_EVENTLOG_TYPE="local:$jam_work/eventlog"
export MONO_REGISTRY_PATH="$jam_work/registry"
# Mono runs a managed exe found on PATH when it may be executed.
chmod a+x "$jam_root/stubs/ServiceProcess/sc/bin/Release/net48/sc.exe"
export PATH="$jam_root/stubs/ServiceProcess/sc/bin/Release/net48:$PATH"
spamd_home="$jam_work/spamd"

# Registers a service in Mono's registry (a key is a lower-case folder holding values.xml).
register_service() {
  local key="$MONO_REGISTRY_PATH/LocalMachine/system/currentcontrolset/services/${1,,}"
  mkdir -p "$key"
  printf '<values>\n<value name="ImagePath" type="string">%s</value>\n</values>\n' "$2" > "$key/values.xml"
}

mkdir -p "$ProgramData/Contoso/SpamdService" "$spamd_home/home" "$spamd_home/prefs" "$spamd_home/rules" "$spamd_home/SpamAssassin"
for f in SpamD.config Service.config; do
  sed "s|@SPAMD_HOME@|$spamd_home|g" "$jam_root/SpamdService/$f" > "$ProgramData/Contoso/SpamdService/$f"
done
sed "s|@SPAMD_HOME@|$spamd_home|g" "$jam_root/SpamdService/Path.config" > "$spamd_home/SpamAssassin/Path.config"
mkdir -p "$spamd_home/bayes"
cp /etc/spamassassin/*.pre "$spamd_home/rules/"
# The site rules folder (Path.config's LOCAL_RULES_DIR) is spamd's site config; its local.cf
# names the Bayes database, as SpamdOptions.BayesPath reads it.
printf 'bayes_path %s/bayes/bayes\nlock_method flock\n' "$spamd_home" > "$spamd_home/rules/local.cf"
chown -R nobody "$spamd_home/home" "$spamd_home/bayes" 2>/dev/null
spamd_cmd="$(command -v spamd) -d -L -x --listen=127.0.0.1:783 --allow-tell -u nobody --siteconfigpath=$spamd_home/rules --helper-home-dir=$spamd_home/home --pidfile=$spamd_home/spamd.pid -s $spamd_home/spamd.log"
printf 'SpamdServiceControl\t783\t%s\t%s\n' "$spamd_home/spamd.pid" "$spamd_cmd" > "$JAM_SERVICE_TABLE"
register_service SpamdServiceControl "$spamd_cmd"

clamav_bin="$ProgramFiles/CYSAREN Software/ClamAV"
clamav_db="$ProgramData/ClamAV"
mkdir -p "$clamav_bin" "$clamav_db" "$jam_work/mirror"
echo "44d88612fea8a8f36de82e1278abb02f:68:Eicar-Test-Signature" > "$jam_work/mirror/eicar.hdb"
cp "$jam_work/mirror/eicar.hdb" "$clamav_db/"
cp "$jam_root/stubs/freshclam/bin/Release/net48/freshclam.exe" "$clamav_bin/"
# The ClamD service's image, as on Windows: clamd.exe in the ClamAV folder.
ln -sf "$(command -v clamd)" "$clamav_bin/clamd.exe"
printf 'TCPSocket 3310\nTCPAddr 127.0.0.1\nPidFile %s\nDatabaseDirectory %s\nLogFile %s\n' \
  "$jam_work/clamd.pid" "$clamav_db" "$clamav_bin/clamd.log" > "$clamav_bin/clamd.conf"
printf 'DatabaseDirectory %s\nUpdateLogFile %s\nDatabaseCustomURL file://%s\n' \
  "$clamav_db" "$clamav_db/Update.log" "$jam_work/mirror/eicar.hdb" > "$clamav_bin/freshclam.conf"
clamd_cmd="'$clamav_bin/clamd.exe' -c '$clamav_bin/clamd.conf'"
printf 'ClamD\t3310\t%s\t%s\n' "$jam_work/clamd.pid" "$clamd_cmd" >> "$JAM_SERVICE_TABLE"
# Its ImagePath is the start command unquoted, which is how ServiceExePath cuts it after ".exe".
register_service ClamD "${clamd_cmd//\'/}"

# Waits until a port on 127.0.0.1 accepts a connection (at most $2 seconds).
wait_port() {
  for _ in $(seq $(($2 * 4))); do
    (exec 3<>"/dev/tcp/127.0.0.1/$1") 2>/dev/null && return 0
    sleep 0.25
  done
  echo "nothing listens on port $1" >&2
  return 1
}

stop_servers() {
  [ -f "$spamd_home/spamd.pid" ] && kill "$(cat "$spamd_home/spamd.pid")" 2>/dev/null
  [ -f "$jam_work/clamd.pid" ] && kill "$(cat "$jam_work/clamd.pid")" 2>/dev/null
  return 0
}

$spamd_cmd && sh -c "$clamd_cmd" && wait_port 3310 60 && wait_port 783 60
