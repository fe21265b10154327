# Sourced by test.sh and by hand (see README.md): `source servers.sh DIR` prepares DIR for a run
# and starts the real servers there; `stop_servers` stops them again.
#  - ProgramData (the CommonApplicationData folder of the code) holds Contoso/SpamdService with the
#    spamd service's SpamD.config and Service.config, and the spamd home they name;
#  - JAM_SERVICE_TABLE names the service manager stand-in's table (stubs/ServiceProcess);
#  - spamd listens on 127.0.0.1:783 with --allow-tell and a throwaway home.
jam_root=$(cd "$(dirname "${BASH_SOURCE[0]}")" && pwd)
jam_work=$(mkdir -p "$1" && cd "$1" && pwd)
chmod a+rx "$jam_work"
export MONO_IOMAP=all
export ProgramData="$jam_work/ProgramData"
export JAM_SERVICE_TABLE="$jam_work/services.tsv"
spamd_home="$jam_work/spamd"
mkdir -p "$ProgramData/Contoso/SpamdService" "$spamd_home/home" "$spamd_home/prefs" "$spamd_home/rules" "$spamd_home/SpamAssassin"
for f in SpamD.config Service.config; do
  sed "s|@SPAMD_HOME@|$spamd_home|g" "$jam_root/tests/data/SpamdService/$f" > "$ProgramData/Contoso/SpamdService/$f"
done
sed "s|@SPAMD_HOME@|$spamd_home|g" "$jam_root/tests/data/SpamdService/Path.config" > "$spamd_home/SpamAssassin/Path.config"
mkdir -p "$spamd_home/bayes"
cp /etc/spamassassin/*.pre "$spamd_home/rules/"
# The site rules folder (Path.config's LOCAL_RULES_DIR) is spamd's site config; its local.cf
# names the Bayes database, as SpamdOptions.BayesPath reads it.
printf 'bayes_path %s/bayes/bayes\nlock_method flock\n' "$spamd_home" > "$spamd_home/rules/local.cf"
chown -R nobody "$spamd_home/home" "$spamd_home/bayes" 2>/dev/null
spamd_cmd="spamd -d -L -x --listen=127.0.0.1:783 --allow-tell -u nobody --siteconfigpath=$spamd_home/rules --helper-home-dir=$spamd_home/home --pidfile=$spamd_home/spamd.pid -s $spamd_home/spamd.log"
printf 'SpamdServiceControl\t783\t%s\t%s\n' "$spamd_home/spamd.pid" "$spamd_cmd" > "$JAM_SERVICE_TABLE"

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
  return 0
}

$spamd_cmd && wait_port 783 60
