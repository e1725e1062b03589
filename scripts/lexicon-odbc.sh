# The portal's lexicon data source. Source it from bash (". scripts/lexicon-odbc.sh FOLDER") or run
# it ("bash scripts/lexicon-odbc.sh FOLDER"): it builds FOLDER/LexiconWeb.db with sqlite3 from
# src/WebPortal/App_Data/LexiconWeb.sql and writes FOLDER/odbc.ini with the data source
# [DR Lexicon Web] on unixODBC's SQLite3 driver; sourced, it also exports ODBCINI=FOLDER/odbc.ini,
# which the sites started from that shell pass on to unixODBC. FOLDER defaults to start.sh's run
# folder: ${RUN_DIR:-/tmp/nordemex-run}/odbc.
# Needs the Debian packages sqlite3, unixodbc and libsqliteodbc.
lexicon_odbc() {
    local root dir
    root=$(cd "$(dirname "${BASH_SOURCE[0]}")/.." && pwd)
    dir=$(mkdir -p "${1:-${RUN_DIR:-/tmp/nordemex-run}/odbc}" && cd "${1:-${RUN_DIR:-/tmp/nordemex-run}/odbc}" && pwd)
    rm -f "$dir/LexiconWeb.db"
    sqlite3 -bail "$dir/LexiconWeb.db" < "$root/src/WebPortal/App_Data/LexiconWeb.sql" || return 1
    printf '[DR Lexicon Web]\nDriver = SQLite3\nDatabase = %s\n' "$dir/LexiconWeb.db" > "$dir/odbc.ini"
    export ODBCINI="$dir/odbc.ini"
}
lexicon_odbc "${1:-}"
