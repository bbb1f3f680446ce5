// Stand-in for the EF6 provider for Npgsql (EntityFramework6.Npgsql), which no registry serves; written
// for this project from what 011_IQAPDBService's contexts need. It tells EF6 which PostgreSQL store type
// holds each model type (ProviderManifest.xml) and back.
using System;
using System.Data.Entity.Core;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.Metadata.Edm;
using System.Xml;

namespace Npgsql
{
    internal class NpgsqlProviderManifest : DbXmlEnabledProviderManifest
    {
        public NpgsqlProviderManifest()
            : base(XmlReader.Create(typeof(NpgsqlProviderManifest).Assembly.GetManifestResourceStream("Npgsql.ProviderManifest.xml")))
        {
        }

        protected override XmlReader GetDbInformation(string informationType)
        {
            // Reverse engineering a database (store schema) is not needed by the code.
            throw new ProviderIncompatibleException("Npgsql stand-in: no store schema information (" + informationType + ")");
        }

        public override TypeUsage GetEdmType(TypeUsage storeType)
        {
            string name = storeType.EdmType.Name.ToLowerInvariant();
            PrimitiveType edmType = PrimitiveType.GetEdmPrimitiveType(((PrimitiveType)storeType.EdmType).PrimitiveTypeKind);
            Facet facet;
            switch (name)
            {
                case "text":
                    return TypeUsage.CreateStringTypeUsage(edmType, true, false);
                case "varchar":
                    if (storeType.Facets.TryGetValue("MaxLength", false, out facet) && !facet.IsUnbounded && facet.Value != null)
                        return TypeUsage.CreateStringTypeUsage(edmType, true, false, (int)facet.Value);
                    return TypeUsage.CreateStringTypeUsage(edmType, true, false);
                case "bytea":
                    return TypeUsage.CreateBinaryTypeUsage(edmType, false);
                default:
                    return TypeUsage.CreateDefaultTypeUsage(edmType);
            }
        }

        public override TypeUsage GetStoreType(TypeUsage edmType)
        {
            var primitive = edmType.EdmType as PrimitiveType;
            if (primitive == null)
                throw new ArgumentException("Npgsql stand-in: no store type for " + edmType);
            Facet facet;
            switch (primitive.PrimitiveTypeKind)
            {
                case PrimitiveTypeKind.Int32: return TypeUsage.CreateDefaultTypeUsage(StoreTypeNameToStorePrimitiveType["int4"]);
                case PrimitiveTypeKind.Int64: return TypeUsage.CreateDefaultTypeUsage(StoreTypeNameToStorePrimitiveType["int8"]);
                case PrimitiveTypeKind.Binary:
                    return TypeUsage.CreateBinaryTypeUsage(StoreTypeNameToStorePrimitiveType["bytea"], false);
                case PrimitiveTypeKind.String:
                    if (edmType.Facets.TryGetValue("MaxLength", false, out facet) && !facet.IsUnbounded && facet.Value != null)
                        return TypeUsage.CreateStringTypeUsage(StoreTypeNameToStorePrimitiveType["varchar"], true, false, (int)facet.Value);
                    return TypeUsage.CreateStringTypeUsage(StoreTypeNameToStorePrimitiveType["text"], true, false);
                // Any other kind, Boolean and DateTime among them, throws here, while the real
                // provider maps such kinds to PostgreSQL types like bool and timestamp.
                default:
                    throw new NotSupportedException("Npgsql stand-in: no store type for " + primitive.PrimitiveTypeKind);
            }
        }

        public override bool SupportsInExpression()
        {
            return true;
        }
    }
}
