#!/usr/bin/env bash
# FTP (ProFTPD on 2121), explicit FTPS (ProFTPD with TLS on 2990, self-signed) and SFTP (openssh on
# 2222) on loopback, with the test user ftpuser/ftppass, for the FTP connector's tests.
# SFTP jails ftpuser in its home, as SFTP drop accounts are (the connector takes SFTP paths from the
# server's root), so the home belongs to root and the tests write into /home/ftpuser/upload.
# ProFTPD, not vsftpd: the connector tests a folder with NLST, which vsftpd answers for a missing name
# with an empty list, ProFTPD with 450; and it takes a TLS data upload closed without close_notify.
# FTP sessions start in binary mode: Mono's FtpWebRequest sends SIZE (the connector's document check)
# without the TYPE I that .NET sends first, and ProFTPD refuses SIZE in ASCII mode.
# /etc/ipsx-ci/ftpuser.ppk: an RSA key in PuTTY's format (version 2) that logs ftpuser in by SFTP;
# SSH.NET 2020 signs with ssh-rsa (SHA-1), which sshd is told to accept.
set -euo pipefail
export DEBIAN_FRONTEND=noninteractive
if ! command -v proftpd >/dev/null || ! [ -f /usr/lib/proftpd/mod_tls.so ] || ! [ -x /usr/sbin/sshd ] || ! command -v openssl >/dev/null || ! command -v puttygen >/dev/null; then
  apt-get update -qq
  apt-get install -y -qq proftpd-core proftpd-mod-crypto openssh-server openssl putty-tools >/dev/null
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
  'UseReverseDNS off' 'RequireValidShell off' 'Umask 022' 'AllowOverwrite on' 'DefaultTransferMode binary' \
  '<VirtualHost 127.0.0.1>' '  Port 2990' '  RequireValidShell off' '  Umask 022' '  AllowOverwrite on' \
  '  TLSEngine on' '  TLSRequired on' "  TLSRSACertificateFile $cert" "  TLSRSACertificateKeyFile $cert" \
  '  TLSOptions NoSessionReuseRequired' '</VirtualHost>' > /etc/ipsx-ci/proftpd.conf
if [ -f /run/ipsx-ci-proftpd.pid ]; then kill "$(cat /run/ipsx-ci-proftpd.pid)" 2>/dev/null && sleep 1 || true; fi
proftpd -c /etc/ipsx-ci/proftpd.conf 2>/dev/null

[ -f /etc/ssh/ssh_host_ed25519_key ] || ssh-keygen -A >/dev/null
key=/etc/ipsx-ci/ftpuser.ppk
[ -f $key ] || puttygen -q -t rsa -b 2048 --ppk-param version=2 --new-passphrase /dev/null -o $key
mkdir -p /home/ftpuser/.ssh && puttygen -L $key > /home/ftpuser/.ssh/authorized_keys
chown -R ftpuser:ftpuser /home/ftpuser/.ssh && chmod 700 /home/ftpuser/.ssh && chmod 600 /home/ftpuser/.ssh/authorized_keys
printf '%s\n' 'Port 2222' 'ListenAddress 127.0.0.1' 'PidFile /run/ipsx-ci-sshd.pid' 'UsePAM yes' \
  'PasswordAuthentication yes' 'KbdInteractiveAuthentication yes' 'PubkeyAcceptedAlgorithms +ssh-rsa' \
  'Subsystem sftp internal-sftp' \
  'Match User ftpuser' '  ChrootDirectory %h' '  ForceCommand internal-sftp' > /etc/ipsx-ci/sshd_config
if [ -f /run/ipsx-ci-sshd.pid ]; then kill "$(cat /run/ipsx-ci-sshd.pid)" 2>/dev/null && sleep 1 || true; fi
/usr/sbin/sshd -f /etc/ipsx-ci/sshd_config
