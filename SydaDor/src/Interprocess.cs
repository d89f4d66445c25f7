using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;
using System.Xml;
using IPSxCore;

namespace SydaDor
{
    /// <summary>
    /// Runs an action while holding a named system mutex (e.g. @"Global\ipsx-servicelog"), so
    /// processes that share a file serialize on it. Waits at most 30 s; an abandoned mutex counts
    /// as acquired.
    /// </summary>
    public static class MutexHelper
    {
        private const int Timeout = 30000;

        public static void DoAction(string mutexName, Action action)
        {
            DoAction<object>(mutexName, o => action(), null);
        }

        public static void DoAction<T>(string mutexName, Action<T> action, T argument)
        {
            var mutexSecurity = new MutexSecurity();
            mutexSecurity.AddAccessRule(new MutexAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null), MutexRights.FullControl, AccessControlType.Allow));
            bool createdNew;
            using (var mutex = new Mutex(false, mutexName, out createdNew, mutexSecurity))
            {
                bool acquired = false;
                try
                {
                    try
                    {
                        acquired = mutex.WaitOne(Timeout, false);
                        if (!acquired)
                            throw new TimeoutException(WPFLocalizeExtension.Engine.LocalizeDictionary.GetString("TimeoutMutexError"));
                    }
                    catch (AbandonedMutexException)
                    {
                        acquired = true;
                    }
                    action(argument);
                }
                finally
                {
                    if (acquired)
                        mutex.ReleaseMutex();
                }
            }
        }
    }

    /// <summary>
    /// A count shared by the processes of the machine, kept in a named semaphore: each instance
    /// adds one while it is on (SetOn) and takes it back with SetOff. Count tells how many are on.
    /// </summary>
    public class InterprocessCounter : IDisposable
    {
        private Semaphore _semaphore;
        private string _name;
        private bool _on;

        public void Init(string name)
        {
            if (_semaphore != null && _name == name)
                return;
            if (_on)
                SetOff();
            _semaphore?.Dispose();
            _name = name;
            bool createdNew;
            _semaphore = new Semaphore(0, int.MaxValue, name, out createdNew);
        }

        public void SetOn()
        {
            if (_semaphore == null || _on)
                return;
            _semaphore.Release();
            _on = true;
        }

        public void SetOff()
        {
            if (_semaphore == null || !_on)
                return;
            _semaphore.WaitOne(0);
            _on = false;
        }

        /// <summary>How many instances (of any process) are on.</summary>
        public int Count()
        {
            if (_semaphore == null)
                return 0;
            int count = _semaphore.Release();
            _semaphore.WaitOne(0);
            return count;
        }

        public void Dispose()
        {
            SetOff();
            _semaphore?.Dispose();
            _semaphore = null;
        }
    }

    /// <summary>
    /// Whether a connection named by Init (e.g. "...-NetworkStatus:IPSxServer") is up: the
    /// processes holding it count themselves in an InterprocessCounter of that name.
    /// </summary>
    public class NetworkStatus
    {
        private readonly InterprocessCounter _counter = new InterprocessCounter();

        public void Init(string name)
        {
            _counter.Init(name);
        }

        public bool Connected => _counter.Count() > 0;

        public override string ToString()
        {
            return Connected ? "Connected" : "Disconnected";
        }
    }

    /// <summary>
    /// The e-mail settings of the service (element "EmailService" of ServiceSettings.xml) and
    /// sending through SMTP.
    /// </summary>
    public class EmailService
    {
        public string Host { get; set; } = string.Empty;
        public int Port { get; set; } = 25;
        public bool EnableSsl { get; set; }
        public string UserName { get; set; } = string.Empty;
        public string Password { get; set; } = string.Empty;
        public string From { get; set; } = string.Empty;
        /// <summary>Recipients, separated by ';' or ','.</summary>
        public string To { get; set; } = string.Empty;

        public MailMessage CreateMessage(string subject, string body, bool isHtml, IEnumerable<string> attachments = null)
        {
            var message = new MailMessage { Subject = subject, Body = body, IsBodyHtml = isHtml };
            if (!string.IsNullOrEmpty(From))
                message.From = new MailAddress(From);
            foreach (var to in To.Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries))
                message.To.Add(to.Trim());
            if (attachments != null)
            {
                foreach (var file in attachments)
                    message.Attachments.Add(new Attachment(file));
            }
            return message;
        }

        public void Send(MailMessage message)
        {
            using (var client = new SmtpClient(Host, Port) { EnableSsl = EnableSsl })
            {
                if (!string.IsNullOrEmpty(UserName))
                    client.Credentials = new NetworkCredential(UserName, Password);
                client.Send(message);
            }
        }

        /// <summary>Sends the message; false (and a log line) when it fails.</summary>
        public bool TrySend(MailMessage message)
        {
            try
            {
                Send(message);
                return true;
            }
            catch (Exception ex)
            {
                Log.TraceException(ex, "EmailService");
                return false;
            }
        }

        public void Read(XmlReader xml)
        {
            Host = xml.GetAttribute("host") ?? string.Empty;
            int port;
            if (int.TryParse(xml.GetAttribute("port"), out port))
                Port = port;
            bool ssl;
            if (bool.TryParse(xml.GetAttribute("ssl"), out ssl))
                EnableSsl = ssl;
            UserName = xml.GetAttribute("user") ?? string.Empty;
            Password = xml.GetAttribute("password") ?? string.Empty;
            From = xml.GetAttribute("from") ?? string.Empty;
            To = xml.GetAttribute("to") ?? string.Empty;
        }

        public void Write(XmlWriter xml)
        {
            xml.WriteStartElement("EmailService");
            xml.WriteAttributeString("host", Host);
            xml.WriteAttributeString("port", Port.ToString());
            xml.WriteAttributeString("ssl", EnableSsl.ToString());
            xml.WriteAttributeString("user", UserName);
            xml.WriteAttributeString("password", Password);
            xml.WriteAttributeString("from", From);
            xml.WriteAttributeString("to", To);
            xml.WriteEndElement();
        }
    }
}
