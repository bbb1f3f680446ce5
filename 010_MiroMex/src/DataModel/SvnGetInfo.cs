/*
 * Sealed data-contract model pairing a relative path with the kind of node at it.
 */
using MiroMex.Core;
using System.Runtime.Serialization;

namespace MiroMex.DataModel
{
    [DataContract]
    public sealed class SvnGetInfo : FENREVIAClassBase
    {

        [DataMember]
        public string RelativePath { get; set; }
        [DataMember]
        public NodeKindType NodeKind { get; set; }

        /// <summary>
        /// None is the first member, so an unset NodeKind reads as None.
        /// </summary>
        public enum NodeKindType
        {
            None,
            File,
            Directory,
            Unknown
        }

    }
}
