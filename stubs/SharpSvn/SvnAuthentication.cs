// Stand-in for SharpSvn's authentication (SvnAuthentication, SharpSvn.Security), written for this
// project (the served SharpSvn is a Windows mixed-mode assembly that does not load here).
// DefaultCredentials are passed to Debian's `svn` command line as --username/--password. When svn
// refuses the server certificate, the SslServerTrustHandlers are asked about the failures it named;
// if they accept them all, they become svn's --trust-server-cert-failures for the client's later runs.
using System;
using System.Net;
using System.Text;
using SharpSvn.Security;

namespace SharpSvn
{
    public class SvnAuthentication
    {
        public ICredentials DefaultCredentials { get; set; }

        public event EventHandler<SvnSslServerTrustEventArgs> SslServerTrustHandlers;

        /// <summary>
        /// Asks the handlers about the failures svn named ("issuer is not trusted, certificate issued for
        /// a different hostname, ..."); returns svn's --trust-server-cert-failures option when they accept all.
        /// </summary>
        internal string TrustArgument(string svnFailures)
        {
            if (SslServerTrustHandlers == null)
                return null;
            var failures = SvnCertificateTrustFailures.None;
            var names = new StringBuilder();
            foreach (var known in s_failures)
            {
                if (svnFailures.Contains(known.Item1))
                {
                    failures |= known.Item2;
                    names.Append(',').Append(known.Item3);
                }
            }
            if (failures == SvnCertificateTrustFailures.None)
                return null;
            var e = new SvnSslServerTrustEventArgs(failures);
            SslServerTrustHandlers(this, e);
            return (e.AcceptedFailures & failures) == failures ? "--trust-server-cert-failures=" + names.ToString(1, names.Length - 1) : null;
        }

        // svn's words for each failure, the flag, and svn's name for it on the command line.
        private static readonly Tuple<string, SvnCertificateTrustFailures, string>[] s_failures =
        {
            Tuple.Create("issuer is not trusted", SvnCertificateTrustFailures.UnknownCertificateAuthority, "unknown-ca"),
            Tuple.Create("different hostname", SvnCertificateTrustFailures.CommonNameMismatch, "cn-mismatch"),
            Tuple.Create("has expired", SvnCertificateTrustFailures.CertificateExpired, "expired"),
            Tuple.Create("not yet valid", SvnCertificateTrustFailures.CertificateNotValidYet, "not-yet-valid"),
            Tuple.Create("other reason", SvnCertificateTrustFailures.UnknownSslProviderFailure, "other"),
        };
    }
}

namespace SharpSvn.Security
{
    [Flags]
    public enum SvnCertificateTrustFailures
    {
        None = 0,
        CertificateNotValidYet = 0x01,
        CertificateExpired = 0x02,
        CommonNameMismatch = 0x04,
        UnknownCertificateAuthority = 0x08,
        UnknownSslProviderFailure = 0x40000000,
    }

    public class SvnSslServerTrustEventArgs : EventArgs
    {
        internal SvnSslServerTrustEventArgs(SvnCertificateTrustFailures failures)
        {
            Failures = failures;
        }

        public SvnCertificateTrustFailures Failures { get; private set; }

        public SvnCertificateTrustFailures AcceptedFailures { get; set; }

        public bool Save { get; set; }
    }
}
