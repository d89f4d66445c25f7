using System;
using System.Collections.Generic;
using System.IO;

namespace DrareNo.Base
{
    /// <summary>
    /// What a cloud connector tells the broker: its application key, secret and callback, and
    /// how a user authorizes it. Authorize returns the token string
    /// ("oauth_token=...&amp;name=value...").
    /// </summary>
    public abstract class OAuthBrokerDelegateBase
    {
        public string AppKey { get; set; }
        public string AppSecret { get; set; }
        public string Callback { get; set; }

        protected OAuthBrokerDelegateBase(string appKey, string appSecret, string callback)
        {
            AppKey = appKey;
            AppSecret = appSecret;
            Callback = callback;
        }

        public abstract string Authorize(string user);
    }

    /// <summary>
    /// Keeps the token of a cloud connector: from a string, or from a file that is written after
    /// the user authorized the application.
    /// </summary>
    public class OAuthBroker
    {
        private readonly OAuthBrokerDelegateBase _delegate;
        private readonly Dictionary<string, string> _parts = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public OAuthBroker(OAuthBrokerDelegateBase brokerDelegate)
        {
            _delegate = brokerDelegate;
        }

        public bool Connect(string token)
        {
            _parts.Clear();
            if (string.IsNullOrEmpty(token))
                return false;
            foreach (var part in token.Split('&'))
            {
                var index = part.IndexOf('=');
                if (index > 0)
                    _parts[Uri.UnescapeDataString(part.Substring(0, index))] = Uri.UnescapeDataString(part.Substring(index + 1));
            }
            return !string.IsNullOrEmpty(GetAccessCode());
        }

        /// <summary>
        /// Reads the token kept at path; with none, asks the user through the delegate and keeps
        /// the answer there.
        /// </summary>
        public bool Connect(string path, string user)
        {
            if (!string.IsNullOrEmpty(path) && File.Exists(path))
                return Connect(File.ReadAllText(path));
            var token = _delegate.Authorize(user);
            if (!Connect(token))
                return false;
            if (!string.IsNullOrEmpty(path))
                File.WriteAllText(path, token);
            return true;
        }

        public string GetTokenPart(string name)
        {
            return _parts.TryGetValue(name, out var value) ? value : null;
        }

        public string GetAccessCode()
        {
            return GetTokenPart("oauth_token");
        }
    }

    /// <summary>
    /// Web wrapper of a cloud connector: the OAuth settings and the broker holding the token.
    /// </summary>
    public abstract class OAuthWebWrapper : WebWrapper
    {
        private OAuthBroker _broker;

        public string OauthAppKey { get; set; }
        public string OauthAppSecret { get; set; }
        public string OauthCallback { get; set; }
        public string OauthPath { get; set; }
        public string OauthString { get; set; }
        public string OauthUser { get; set; }
        public string OauthStyle { get; set; }

        protected OAuthWebWrapper(ConfigBase config) : base(config)
        {
        }

        protected abstract OAuthBrokerDelegateBase OAuthBrokerDelegate { get; }

        public OAuthBroker OAuthBroker => _broker ??= new OAuthBroker(OAuthBrokerDelegate);

        public override bool SetParameter(string label, string value)
        {
            if (base.SetParameter(label, value))
                return true;
            switch (label.ToLowerInvariant())
            {
                case "oauthappkey":
                    OauthAppKey = value;
                    return true;
                case "oauthappsecret":
                    OauthAppSecret = value;
                    return true;
                case "oauthcallback":
                    OauthCallback = value;
                    return true;
                case "oauthpath":
                    OauthPath = value;
                    return true;
                case "oauthstring":
                    OauthString = value;
                    return true;
                case "oauthuser":
                    OauthUser = value;
                    return true;
                case "oauthstyle":
                    OauthStyle = value;
                    return true;
            }
            return false;
        }
    }
}
