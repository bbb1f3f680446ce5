// Stand-in for SharpSvn's authentication (SvnAuthentication, SharpSvn.Security), written for this
// project (the served SharpSvn is a Windows mixed-mode assembly that does not load here).
// DefaultCredentials are passed to Debian's `svn` command line as --username/--password. Before each
// run the SslServerTrustHandlers are asked about the certificate failures svn can name; the failures
// a handler accepts become svn's --trust-server-cert-failures, the others make svn refuse the server.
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

        internal string TrustArgument()
        {
            if (SslServerTrustHandlers == null)
                return null;
            // svn reports the certificate failures only at connect time: offer every failure it
            // can name and pass on the ones the handlers accept.
            var e = new SvnSslServerTrustEventArgs(SvnCertificateTrustFailures.UnknownCertificateAuthority
                | SvnCertificateTrustFailures.CommonNameMismatch | SvnCertificateTrustFailures.CertificateExpired
                | SvnCertificateTrustFailures.CertificateNotValidYet | SvnCertificateTrustFailures.UnknownSslProviderFailure);
            SslServerTrustHandlers(this, e);
            var names = new StringBuilder();
            if ((e.AcceptedFailures & SvnCertificateTrustFailures.UnknownCertificateAuthority) != 0) names.Append(",unknown-ca");
            if ((e.AcceptedFailures & SvnCertificateTrustFailures.CommonNameMismatch) != 0) names.Append(",cn-mismatch");
            if ((e.AcceptedFailures & SvnCertificateTrustFailures.CertificateExpired) != 0) names.Append(",expired");
            if ((e.AcceptedFailures & SvnCertificateTrustFailures.CertificateNotValidYet) != 0) names.Append(",not-yet-valid");
            if ((e.AcceptedFailures & SvnCertificateTrustFailures.UnknownSslProviderFailure) != 0) names.Append(",other");
            return names.Length == 0 ? null : "--trust-server-cert-failures=" + names.ToString(1, names.Length - 1);
        }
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
        public SvnSslServerTrustEventArgs(SvnCertificateTrustFailures failures)
        {
            Failures = failures;
        }

        public SvnCertificateTrustFailures Failures { get; private set; }

        public SvnCertificateTrustFailures AcceptedFailures { get; set; }

        public bool Save { get; set; }
    }
}
