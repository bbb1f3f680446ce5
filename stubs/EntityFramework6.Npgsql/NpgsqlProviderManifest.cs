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
                case "numeric":
                    byte precision, scale;
                    if (TryGetByte(storeType, "Precision", out precision) && TryGetByte(storeType, "Scale", out scale))
                        return TypeUsage.CreateDecimalTypeUsage(edmType, precision, scale);
                    return TypeUsage.CreateDecimalTypeUsage(edmType);
                case "timestamp":
                    return TypeUsage.CreateDateTimeTypeUsage(edmType, null);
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
                case PrimitiveTypeKind.Int16: return TypeUsage.CreateDefaultTypeUsage(StoreTypeNameToStorePrimitiveType["int2"]);
                case PrimitiveTypeKind.Int32: return TypeUsage.CreateDefaultTypeUsage(StoreTypeNameToStorePrimitiveType["int4"]);
                case PrimitiveTypeKind.Int64: return TypeUsage.CreateDefaultTypeUsage(StoreTypeNameToStorePrimitiveType["int8"]);
                case PrimitiveTypeKind.Boolean: return TypeUsage.CreateDefaultTypeUsage(StoreTypeNameToStorePrimitiveType["bool"]);
                case PrimitiveTypeKind.Single: return TypeUsage.CreateDefaultTypeUsage(StoreTypeNameToStorePrimitiveType["float4"]);
                case PrimitiveTypeKind.Double: return TypeUsage.CreateDefaultTypeUsage(StoreTypeNameToStorePrimitiveType["float8"]);
                case PrimitiveTypeKind.Guid: return TypeUsage.CreateDefaultTypeUsage(StoreTypeNameToStorePrimitiveType["uuid"]);
                case PrimitiveTypeKind.DateTime: return TypeUsage.CreateDateTimeTypeUsage(StoreTypeNameToStorePrimitiveType["timestamp"], null);
                case PrimitiveTypeKind.Decimal:
                    byte precision, scale;
                    if (TryGetByte(edmType, "Precision", out precision) && TryGetByte(edmType, "Scale", out scale))
                        return TypeUsage.CreateDecimalTypeUsage(StoreTypeNameToStorePrimitiveType["numeric"], precision, scale);
                    return TypeUsage.CreateDecimalTypeUsage(StoreTypeNameToStorePrimitiveType["numeric"], 19, 4);
                case PrimitiveTypeKind.Binary:
                    return TypeUsage.CreateBinaryTypeUsage(StoreTypeNameToStorePrimitiveType["bytea"], false);
                case PrimitiveTypeKind.String:
                    if (edmType.Facets.TryGetValue("MaxLength", false, out facet) && !facet.IsUnbounded && facet.Value != null)
                        return TypeUsage.CreateStringTypeUsage(StoreTypeNameToStorePrimitiveType["varchar"], true, false, (int)facet.Value);
                    return TypeUsage.CreateStringTypeUsage(StoreTypeNameToStorePrimitiveType["text"], true, false);
                default:
                    throw new NotSupportedException("Npgsql stand-in: no store type for " + primitive.PrimitiveTypeKind);
            }
        }

        public override bool SupportsEscapingLikeArgument(out char escapeCharacter)
        {
            escapeCharacter = '\\';
            return false;
        }

        public override bool SupportsInExpression()
        {
            return true;
        }

        private static bool TryGetByte(TypeUsage type, string facetName, out byte value)
        {
            Facet facet;
            value = 0;
            if (type.Facets.TryGetValue(facetName, false, out facet) && facet.Value != null && !facet.IsUnbounded)
            {
                value = (byte)facet.Value;
                return true;
            }
            return false;
        }
    }
}
