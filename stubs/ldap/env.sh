# Points ADInterface and the Exchange stand-in at the directory started by start.sh (source it).
export USERCONFIG_LDAP="LDAP://127.0.0.1:${LDAP_PORT:-3389}/dc=lab,dc=local"
export USERCONFIG_LDAP_USER="cn=Administrator,cn=Users,dc=lab,dc=local"
export USERCONFIG_LDAP_PASSWORD='Admin#2026'
