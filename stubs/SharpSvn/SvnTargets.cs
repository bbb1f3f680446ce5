// Stand-in for SharpSvn's targets and revisions, written for this project (the served SharpSvn is a
// Windows mixed-mode assembly that does not load here). A target is a repository URL or a working
// copy path with an optional revision; it is handed to Debian's `svn` command line as URL@REV or PATH.
using System;
using System.Globalization;
using System.IO;

namespace SharpSvn
{
    public abstract class SvnTarget
    {
        protected SvnTarget(SvnRevision revision)
        {
            Revision = revision ?? SvnRevision.None;
        }

        public SvnRevision Revision { get; private set; }

        internal abstract string SvnArgument { get; }

        internal abstract bool IsUri { get; }

        public static implicit operator SvnTarget(Uri uri)
        {
            return uri == null ? null : new SvnUriTarget(uri);
        }

        public static implicit operator SvnTarget(string pathOrUri)
        {
            if (pathOrUri == null)
                return null;
            Uri uri;
            if (pathOrUri.Contains("://") && Uri.TryCreate(pathOrUri, UriKind.Absolute, out uri))
                return new SvnUriTarget(uri);
            return new SvnPathTarget(pathOrUri);
        }
    }

    public class SvnUriTarget : SvnTarget
    {
        public SvnUriTarget(Uri uri) : this(uri, SvnRevision.None)
        {
        }

        public SvnUriTarget(Uri uri, SvnRevision revision) : base(revision)
        {
            if (uri == null)
                throw new ArgumentNullException("uri");
            Uri = uri;
        }

        public SvnUriTarget(Uri uri, long revision) : this(uri, new SvnRevision(revision))
        {
        }

        public SvnUriTarget(string uriString) : this(new Uri(uriString))
        {
        }

        public SvnUriTarget(string uriString, SvnRevision revision) : this(new Uri(uriString), revision)
        {
        }

        public SvnUriTarget(string uriString, long revision) : this(new Uri(uriString), new SvnRevision(revision))
        {
        }

        public Uri Uri { get; private set; }

        internal override bool IsUri
        {
            get { return true; }
        }

        internal override string SvnArgument
        {
            get { return Uri.AbsoluteUri + (Revision.IsSet ? "@" + Revision.SvnArgument : string.Empty); }
        }
    }

    public class SvnPathTarget : SvnTarget
    {
        public SvnPathTarget(string path) : this(path, SvnRevision.None)
        {
        }

        public SvnPathTarget(string path, SvnRevision revision) : base(revision)
        {
            if (path == null)
                throw new ArgumentNullException("path");
            TargetPath = path;
            FullPath = Path.GetFullPath(path);
        }

        public string TargetPath { get; private set; }

        public string FullPath { get; private set; }

        internal override bool IsUri
        {
            get { return false; }
        }

        internal override string SvnArgument
        {
            get { return FullPath + (Revision.IsSet ? "@" + Revision.SvnArgument : (FullPath.Contains("@") ? "@" : string.Empty)); }
        }
    }

    public class SvnRevision
    {
        public static readonly SvnRevision None = new SvnRevision(null);
        public static readonly SvnRevision Head = new SvnRevision("HEAD");
        public static readonly SvnRevision Base = new SvnRevision("BASE");
        public static readonly SvnRevision Working = new SvnRevision("WORKING");
        public static readonly SvnRevision Zero = new SvnRevision(0L);

        private readonly string m_keyword;

        public SvnRevision(long revision)
        {
            if (revision < 0)
                throw new ArgumentOutOfRangeException("revision");
            Revision = revision;
        }

        private SvnRevision(string keyword)
        {
            m_keyword = keyword;
            Revision = -1L;
        }

        public long Revision { get; private set; }

        internal bool IsSet
        {
            get { return Revision >= 0 || m_keyword != null; }
        }

        internal string SvnArgument
        {
            get { return m_keyword ?? Revision.ToString(CultureInfo.InvariantCulture); }
        }

        public static implicit operator SvnRevision(long revision)
        {
            return new SvnRevision(revision);
        }
    }

    public class SvnRevisionRange
    {
        public SvnRevisionRange(SvnRevision start, SvnRevision end)
        {
            StartRevision = start;
            EndRevision = end;
        }

        public SvnRevisionRange(long start, long end) : this(new SvnRevision(start), new SvnRevision(end))
        {
        }

        public SvnRevision StartRevision { get; private set; }

        public SvnRevision EndRevision { get; private set; }
    }
}
