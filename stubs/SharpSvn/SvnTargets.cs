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

        internal SvnRevision Revision { get; private set; }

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

        /// <summary>
        /// Private here, unlike SharpSvn, where a path target with a revision can be built
        /// directly.
        /// </summary>
        private SvnPathTarget(string path, SvnRevision revision) : base(revision)
        {
            if (path == null)
                throw new ArgumentNullException("path");
            FullPath = Path.GetFullPath(path);
        }

        internal string FullPath { get; private set; }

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
        internal static readonly SvnRevision None = new SvnRevision(null);

        private readonly string m_keyword;

        public SvnRevision(long revision)
        {
            if (revision < 0)
                throw new ArgumentOutOfRangeException("revision");
            Revision = revision;
        }

        /// <summary>
        /// Only None uses this constructor, so no keyword revision such as SharpSvn's Head or Base
        /// can be given here.
        /// </summary>
        private SvnRevision(string keyword)
        {
            m_keyword = keyword;
            Revision = -1L;
        }

        internal long Revision { get; private set; }

        internal bool IsSet
        {
            get { return Revision >= 0 || m_keyword != null; }
        }

        internal string SvnArgument
        {
            get { return m_keyword ?? Revision.ToString(CultureInfo.InvariantCulture); }
        }
    }

    public class SvnRevisionRange
    {
        internal SvnRevisionRange(SvnRevision start, SvnRevision end)
        {
            StartRevision = start;
            EndRevision = end;
        }

        public SvnRevisionRange(long start, long end) : this(new SvnRevision(start), new SvnRevision(end))
        {
        }

        internal SvnRevision StartRevision { get; private set; }

        internal SvnRevision EndRevision { get; private set; }
    }
}
