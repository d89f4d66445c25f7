using System;
using System.Reflection;
using System.Windows.Forms;
using DrareNo.FTP;
using Xunit;

namespace FTP.Tests
{
    /// <summary>
    /// A Fact that needs an X display (Windows Forms under Mono): run with xvfb-run.
    /// </summary>
    public sealed class DisplayFactAttribute : FactAttribute
    {
        public DisplayFactAttribute()
        {
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("DISPLAY")))
                Skip = "needs an X display: xvfb-run -a dotnet test tests/FTP.Tests";
        }
    }

    /// <summary>
    /// FtpHelper keeps one SFTP session for the process: the classes using it run one at a time.
    /// </summary>
    [Collection("SFTP session")]
    public class DlgConnectionTests
    {
        static T Control<T>(Form form, string name) =>
            (T)form.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);

        /// <summary>
        /// Editing an SFTP connection: OK stays off until Connect has logged in with the values
        /// shown; OK then writes them back into the connection.
        /// </summary>
        [DisplayFact]
        public void OkOnlyAfterSuccessfulConnect()
        {
            var config = new Config();
            var connection = new Config.Connection(config) { Name = "sftp", Protocol = ConnectionType.Sftp, Host = "127.0.0.1", Port = 2222, Username = "ftpuser" };
            var dlg = new DlgConnection();
            dlg.Init(config, connection);
            dlg.Show();
            Control<TextBox>(dlg, "ctlPassword").Text = "ftppass";
            Control<CheckBox>(dlg, "chkDisableStrictHostKeyVerification").Checked = true;
            Assert.Equal("2222", Control<TextBox>(dlg, "ctlPort").Text);
            Assert.False(Control<Button>(dlg, "btnOk").Enabled);

            Control<Button>(dlg, "btnConnect").PerformClick();
            Assert.True(connection.IsReady(), config.LastError.Message);
            Assert.True(Control<Button>(dlg, "btnOk").Enabled);

            Control<Button>(dlg, "btnOk").PerformClick();
            Assert.Equal(DialogResult.OK, dlg.DialogResult);
            Assert.Equal("ftppass", connection.Password);
            Assert.Equal(AuthenticationMode.Password, connection.AuthenticationMode);
            Assert.True(connection.DisableStrictHostKeyVerification);
        }

        /// <summary>
        /// A stored certificate whose subject does not begin with CN= survives OK unchanged.
        /// </summary>
        [DisplayFact]
        public void OkKeepsStoredCertificate()
        {
            const string key = "0A1B:CN=Ca@E=user@example.com, CN=Client";
            var config = new Config();
            var connection = new Config.Connection(config) { Name = "sftp", Protocol = ConnectionType.Sftp, Host = "127.0.0.1", Port = 2222, Username = "ftpuser", Password = "ftppass", DisableStrictHostKeyVerification = true, CertificatePath = key };
            var dlg = new DlgConnection();
            dlg.Init(config, connection);
            dlg.Show();
            Control<Button>(dlg, "btnConnect").PerformClick();
            Control<Button>(dlg, "btnOk").PerformClick();
            Assert.Equal(DialogResult.OK, dlg.DialogResult);
            Assert.Equal(key, connection.CertificatePath);
        }
    }
}
