#!/usr/bin/env bash
# FTP (ProFTPD on 2121), explicit FTPS (ProFTPD with TLS on 2990, self-signed) and SFTP (openssh on
# 2222) on loopback, with the test user ftpuser/ftppass, for the FTP connector's tests.
# SFTP jails ftpuser in its home, as SFTP drop accounts are (the connector takes SFTP paths from the
# server's root), so the home belongs to root and the tests write into /home/ftpuser/upload.
# ProFTPD, not vsftpd: the connector tests a folder with NLST, which vsftpd answers for a missing name
# with an empty list, ProFTPD with 450; and it takes a TLS data upload closed without close_notify.
set -euo pipefail
export DEBIAN_FRONTEND=noninteractive
if ! command -v proftpd >/dev/null || ! [ -f /usr/lib/proftpd/mod_tls.so ] || ! [ -x /usr/sbin/sshd ] || ! command -v openssl >/dev/null; then
  apt-get update -qq
  apt-get install -y -qq proftpd-core proftpd-mod-crypto openssh-server openssl >/dev/null
fi
id ftpuser >/dev/null 2>&1 || useradd -m -s /bin/bash ftpuser
echo 'ftpuser:ftppass' | chpasswd
chown root:root /home/ftpuser && chmod 755 /home/ftpuser
mkdir -p /home/ftpuser/upload && chown ftpuser:ftpuser /home/ftpuser/upload
mkdir -p /run/sshd /etc/ipsx-ci
cert=/etc/ipsx-ci/ftps.pem
[ -f $cert ] || openssl req -x509 -nodes -newkey rsa:2048 -days 3650 -subj /CN=localhost -keyout $cert -out $cert 2>/dev/null

printf '%s\n' 'ServerType standalone' 'ModulePath /usr/lib/proftpd' 'LoadModule mod_tls.c' \
  'DefaultAddress 127.0.0.1' 'SocketBindTight on' 'Port 2121' 'UseIPv6 off' 'User nobody' 'Group nogroup' \
  'PidFile /run/ipsx-ci-proftpd.pid' 'ScoreboardFile /run/ipsx-ci-proftpd.scoreboard' 'WtmpLog off' \
  'UseReverseDNS off' 'RequireValidShell off' 'Umask 022' 'AllowOverwrite on' \
  '<VirtualHost 127.0.0.1>' '  Port 2990' '  RequireValidShell off' '  Umask 022' '  AllowOverwrite on' \
  '  TLSEngine on' '  TLSRequired on' "  TLSRSACertificateFile $cert" "  TLSRSACertificateKeyFile $cert" \
  '  TLSOptions NoSessionReuseRequired' '</VirtualHost>' > /etc/ipsx-ci/proftpd.conf
if [ -f /run/ipsx-ci-proftpd.pid ]; then kill "$(cat /run/ipsx-ci-proftpd.pid)" 2>/dev/null && sleep 1 || true; fi
proftpd -c /etc/ipsx-ci/proftpd.conf 2>/dev/null

[ -f /etc/ssh/ssh_host_ed25519_key ] || ssh-keygen -A >/dev/null
printf '%s\n' 'Port 2222' 'ListenAddress 127.0.0.1' 'PidFile /run/ipsx-ci-sshd.pid' 'UsePAM yes' \
  'PasswordAuthentication yes' 'KbdInteractiveAuthentication yes' 'Subsystem sftp internal-sftp' \
  'Match User ftpuser' '  ChrootDirectory %h' '  ForceCommand internal-sftp' > /etc/ipsx-ci/sshd_config
if [ -f /run/ipsx-ci-sshd.pid ]; then kill "$(cat /run/ipsx-ci-sshd.pid)" 2>/dev/null && sleep 1 || true; fi
/usr/sbin/sshd -f /etc/ipsx-ci/sshd_config
