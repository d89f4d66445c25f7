using System;
using System.Net;

namespace DrareNo.Base
{
    /// <summary>
    /// Wrapper of a connector reaching its target over HTTP, with the proxy settings
    /// "proxyHost", "proxyPort", "proxyBypass" and "proxyBypassList".
    /// </summary>
    public abstract class WebWrapper : Wrapper
    {
        public string ProxyHost { get; set; } = "";
        public string ProxyPort { get; set; } = "";
        /// <summary>
        /// Whether local addresses bypass the proxy.
        /// </summary>
        public bool ProxyBypass { get; set; } = true;
        public string ProxyBypassList { get; set; } = "";

        /// <summary>
        /// The proxy of the last GetProxy; null when none is set.
        /// </summary>
        public WebProxy Proxy { get; protected set; }

        /// <summary>
        /// Clock difference between this machine and the server, for protocols that sign times.
        /// </summary>
        public TimeSpan JetLag { get; set; }

        protected WebWrapper(ConfigBase config) : base(config)
        {
        }

        public override bool SetParameter(string label, string value)
        {
            if (base.SetParameter(label, value))
                return true;
            switch (label.ToLowerInvariant())
            {
                case "proxyhost":
                    ProxyHost = value ?? "";
                    return true;
                case "proxyport":
                    ProxyPort = value ?? "";
                    return true;
                case "proxybypass":
                    ProxyBypass = Tools.CreateLogical(value);
                    return true;
                case "proxybypasslist":
                    ProxyBypassList = value ?? "";
                    return true;
            }
            return false;
        }

        /// <summary>
        /// "http://host:port/" of the proxy, or "" with no proxy host.
        /// </summary>
        public virtual string GetProxyUrl()
        {
            if (string.IsNullOrEmpty(ProxyHost))
                return "";
            var url = ProxyHost.Contains("://") ? ProxyHost : "http://" + ProxyHost;
            if (!string.IsNullOrEmpty(ProxyPort))
                url = url.TrimEnd('/') + ":" + ProxyPort;
            return url.TrimEnd('/') + "/";
        }

        /// <summary>
        /// Builds the proxy from the settings, using the default credentials; null with no proxy
        /// host.
        /// </summary>
        public WebProxy GetProxy()
        {
            var url = GetProxyUrl();
            if (string.IsNullOrEmpty(url))
                return Proxy = null;
            var bypassList = string.IsNullOrEmpty(ProxyBypassList)
                ? new string[0]
                : ProxyBypassList.Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries);
            return Proxy = new WebProxy(new Uri(url), ProxyBypass, bypassList)
            {
                UseDefaultCredentials = true
            };
        }
    }
}
