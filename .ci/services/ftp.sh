#!/usr/bin/env bash
# FTP (vsftpd, plain on 2121 and explicit TLS on 2990) and SFTP (openssh on 2222) on loopback,
# with the test user ftpuser/ftppass, for the FTP connector's tests.
set -euo pipefail
export DEBIAN_FRONTEND=noninteractive
if ! command -v vsftpd >/dev/null || ! [ -x /usr/sbin/sshd ] || ! command -v openssl >/dev/null; then
  apt-get update -qq
  apt-get install -y -qq vsftpd openssh-server openssl >/dev/null
fi
id ftpuser >/dev/null 2>&1 || useradd -m -s /bin/bash ftpuser
echo 'ftpuser:ftppass' | chpasswd
mkdir -p /var/run/vsftpd/empty /run/sshd /etc/ipsx-ci
cert=/etc/ipsx-ci/vsftpd.pem
[ -f $cert ] || openssl req -x509 -nodes -newkey rsa:2048 -days 3650 -subj /CN=localhost -keyout $cert -out $cert 2>/dev/null
common="listen=YES
listen_ipv6=NO
listen_address=127.0.0.1
anonymous_enable=NO
local_enable=YES
write_enable=YES
local_umask=022
pam_service_name=vsftpd
secure_chroot_dir=/var/run/vsftpd/empty
seccomp_sandbox=NO
pasv_enable=YES
pasv_address=127.0.0.1
pasv_min_port=40000
pasv_max_port=40100
background=YES"
printf '%s\nlisten_port=2121\n' "$common" > /etc/ipsx-ci/vsftpd-plain.conf
printf '%s\nlisten_port=2990\npasv_min_port=40101\npasv_max_port=40200\nssl_enable=YES\nforce_local_logins_ssl=YES\nforce_local_data_ssl=YES\nrequire_ssl_reuse=NO\nrsa_cert_file=%s\nrsa_private_key_file=%s\n' "$common" $cert $cert > /etc/ipsx-ci/vsftpd-tls.conf
pkill -f 'vsftpd /etc/ipsx-ci' || true
vsftpd /etc/ipsx-ci/vsftpd-plain.conf
vsftpd /etc/ipsx-ci/vsftpd-tls.conf
[ -f /etc/ssh/ssh_host_rsa_key ] || ssh-keygen -A >/dev/null
pkill -f 'sshd -p 2222' || true
/usr/sbin/sshd -p 2222 -o ListenAddress=127.0.0.1 -o PasswordAuthentication=yes -o KbdInteractiveAuthentication=yes
