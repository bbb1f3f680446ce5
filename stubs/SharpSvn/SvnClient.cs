// Stand-in for SharpSvn's SvnClient, written for this project (the served SharpSvn is a Windows
// mixed-mode assembly that does not load here). It does the real work through Debian's `svn` command
// line client: GetInfo runs `svn info --xml`, Export runs `svn export`, with the credentials set in
// Authentication.DefaultCredentials; server certificates are accepted only when a
// SslServerTrustHandlers handler accepts the failures.
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;
using SharpSvn.Security;

namespace SharpSvn
{
    public class SvnClient : IDisposable
    {
        private readonly SvnAuthentication m_authentication = new SvnAuthentication();

        public SvnAuthentication Authentication
        {
            get { return m_authentication; }
        }

        public bool GetInfo(SvnTarget target, out SvnInfoEventArgs info)
        {
            if (target == null)
                throw new ArgumentNullException("target");
            var xml = new XmlDocument();
            xml.LoadXml(Run("info", "--xml", target.SvnArgument));
            var entry = (XmlElement)xml.SelectSingleNode("/info/entry");
            info = new SvnInfoEventArgs(long.Parse(entry.GetAttribute("revision"), CultureInfo.InvariantCulture));
            return true;
        }

        public bool Export(SvnTarget from, string toPath)
        {
            if (from == null)
                throw new ArgumentNullException("from");
            string path = toPath.Replace('\\', Path.DirectorySeparatorChar);
            Directory.CreateDirectory(path);
            Run("export", "--force", from.SvnArgument, path);
            return true;
        }

        private string Run(params string[] arguments)
        {
            var args = new StringBuilder("--non-interactive --no-auth-cache");
            var credential = m_authentication.DefaultCredentials as NetworkCredential;
            if (credential != null)
                args.Append(" --username ").Append(Quote(credential.UserName)).Append(" --password ").Append(Quote(credential.Password));
            string trust = m_authentication.TrustArgument();
            if (trust != null)
                args.Append(' ').Append(trust);
            foreach (var argument in arguments)
                args.Append(' ').Append(Quote(argument));

            var start = new ProcessStartInfo("svn", args.ToString())
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            using (var process = Process.Start(start))
            {
                var error = process.StandardError.ReadToEndAsync();
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                if (process.ExitCode != 0)
                    throw new SvnException(error.Result.Trim());
                return output;
            }
        }

        private static string Quote(string value)
        {
            return "\"" + (value ?? string.Empty).Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
        }

        public void Dispose()
        {
        }
    }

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

    public class SvnInfoEventArgs : EventArgs
    {
        public SvnInfoEventArgs(long revision)
        {
            Revision = revision;
        }

        public long Revision { get; private set; }
    }

    public class SvnException : Exception
    {
        public SvnException(string message) : base(message)
        {
        }
    }

    public abstract class SvnTarget
    {
        internal abstract string SvnArgument { get; }

        public static implicit operator SvnTarget(Uri uri)
        {
            return uri == null ? null : new SvnUriTarget(uri);
        }
    }

    public class SvnUriTarget : SvnTarget
    {
        private readonly Uri m_uri;
        private readonly long m_revision = -1;

        public SvnUriTarget(Uri uri)
        {
            m_uri = uri;
        }

        public SvnUriTarget(Uri uri, long revision) : this(uri)
        {
            m_revision = revision;
        }

        internal override string SvnArgument
        {
            get { return m_uri.AbsoluteUri + (m_revision >= 0 ? "@" + m_revision.ToString(CultureInfo.InvariantCulture) : string.Empty); }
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
