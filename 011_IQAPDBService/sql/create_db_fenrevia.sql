-- Creates the version-1 database of the iQAppPortal server on PostgreSQL: the role MAPUSER, the
-- database db_fenrevia (repository 1), the schema fenrevia and the tables the models in
-- src/DataModel map. MAPDBMigrator then adds the version-2 and version-3 parts (DBInformation,
-- ChangedNameHistories, the branch/revision columns and ObjectSubType of "Object").
-- Run as a PostgreSQL superuser; the password is a psql variable and must be the 8 characters the
-- server reads from its password file (last 8 characters of line index 5):
--   psql -v ON_ERROR_STOP=1 -v password=XXXXXXXX -d postgres -f create_db_fenrevia.sql

CREATE ROLE "MAPUSER" LOGIN PASSWORD :'password';
CREATE DATABASE db_fenrevia OWNER "MAPUSER" ENCODING 'UTF8' TEMPLATE template0;

\connect db_fenrevia
SET ROLE "MAPUSER";
CREATE SCHEMA fenrevia AUTHORIZATION "MAPUSER";

CREATE TABLE fenrevia."Object" (
    "ObjectID" bigserial PRIMARY KEY,
    "RegistratedDate" character varying,
    "RegistratedTime" character varying,
    "TagFileVersion" character varying,
    "TagFileCreatedDate" character varying,
    "TagFileCreatedTime" character varying,
    "TagFileModifiedDate" character varying,
    "TagFileModifiedTime" character varying,
    "TagSpecVersion" character varying,
    "Language" character varying,
    "ObjectName" character varying,
    "ObjectType" character varying,
    "ObjectSupportModel" character varying,
    "ObjectVersion" character varying,
    "ObjectCreatedDate" character varying,
    "ObjectCreatedTime" character varying,
    "ObjectModifiedDate" character varying,
    "ObjectModifiedTime" character varying,
    "ObjectFileName" character varying,
    "ObjectFileSize" bigint NOT NULL,
    "Creator" character varying,
    "Remarks" character varying,
    "DelFlg" bigint NOT NULL,
    "ParentObjectID" bigint NOT NULL,
    "ObjectRelativePath" character varying,
    "FileConfiguration" bigint NOT NULL,
    "Position" bigint NOT NULL
);

CREATE TABLE fenrevia."Feature" (
    "ObjectID" bigint NOT NULL,
    "SubID" bigint NOT NULL,
    "FeatureName" character varying,
    "Category" character varying,
    "DataType" character varying,
    "Data" character varying,
    "Unit" character varying,
    "Align" bigint NOT NULL,
    "FilePath" character varying,
    "ImageData" bytea,
    "Comment" character varying,
    "StructID" bigint NOT NULL,
    PRIMARY KEY ("ObjectID", "SubID")
);

CREATE TABLE fenrevia."FeatureDetail" (
    "ObjectID" bigint NOT NULL,
    "SubID" bigint NOT NULL,
    "FeatureDetailID" bigint NOT NULL,
    "FilePath" character varying,
    "ImageData" bytea,
    "StructElementID" bigint NOT NULL,
    "Data" character varying,
    PRIMARY KEY ("ObjectID", "SubID", "FeatureDetailID")
);

CREATE TABLE fenrevia."RelationItems" (
    "ObjectID" bigint NOT NULL,
    "SubID" bigint NOT NULL,
    "DataType" bigint NOT NULL,
    "Data" character varying,
    "FilePath" character varying,
    "ImageData" bytea,
    "Comment" character varying,
    PRIMARY KEY ("ObjectID", "SubID")
);

CREATE TABLE fenrevia."UseTagDetail" (
    "ObjectID" bigint NOT NULL,
    "TagID" bigint NOT NULL,
    "UpdateDate" character varying,
    "UpdateTime" character varying,
    PRIMARY KEY ("ObjectID", "TagID")
);

CREATE TABLE fenrevia."UserDefinedTag" (
    "TagID" bigserial PRIMARY KEY,
    "TagName" character varying,
    "TagColor_R" integer NOT NULL,
    "TagColor_G" integer NOT NULL,
    "TagColor_B" integer NOT NULL,
    "DelFlg" integer NOT NULL
);

CREATE TABLE fenrevia."Struct" (
    "StructID" bigint PRIMARY KEY,
    "StructName" character varying
);

CREATE TABLE fenrevia."StructElement" (
    "StructElementID" bigserial PRIMARY KEY,
    "ElementName" character varying,
    "DataType" character varying,
    "Unit" character varying,
    "Comment" character varying,
    "StructID" bigint NOT NULL
);
