namespace TorroVia.Core.Interfaces {
    public interface IAppSettings {
        /// <summary>
        /// A String separated by | with the domains of which the cookies won't be deleted while "Clean Cookies" is active.
        /// Like this: Google|.login.live.com|facebook.com|.microsoft.com .
        /// Domains are matched dynamically when cleaning. This results in: a.facebook.com, www.facebook.com and next.facebook.com not being deleted too.
        /// </summary>
        string ProtectedCookieDomains { get; }
    }
}
