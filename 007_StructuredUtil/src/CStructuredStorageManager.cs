namespace StructuredUtil {

	using System;
	using System.Collections.Generic;
	using System.IO;
	using OpenMcdf;

	/// <summary>
	/// Structured storage manager behind DorvaDex: removes, renames and copies elements of OLE
	/// compound files, on OpenMcdf. Paths inside a compound file name storages and streams
	/// separated by '\' or '/'. Results are HRESULTs (S_OK or an STG_E_ code).
	/// </summary>
	public unsafe struct CStructuredStorageManager
	{
		public const int S_OK = 0;
		public const int STG_E_FILENOTFOUND = unchecked( (int)0x80030002 );
		public const int STG_E_PATHNOTFOUND = unchecked( (int)0x80030003 );
		public const int STG_E_ACCESSDENIED = unchecked( (int)0x80030005 );
		public const int STG_E_INVALIDPOINTER = unchecked( (int)0x80030009 );
		public const int STG_E_FILEALREADYEXISTS = unchecked( (int)0x80030050 );
		public const int STG_E_INVALIDHEADER = unchecked( (int)0x800300FB );
		public const int STG_E_INVALIDNAME = unchecked( (int)0x800300FC );
		public const int E_FAIL = unchecked( (int)0x80004005 );

		/// <summary>
		/// Removes the storage or stream lpszFilePath from the compound file lpszRootPath.
		/// </summary>
		public int RemoveFile( ushort* lpszRootPath, ushort* lpszFilePath )
		{
			if ( null == lpszRootPath || null == lpszFilePath )
			{
				return STG_E_INVALIDPOINTER;
			}
			string filePath = new string( (char*)lpszFilePath );
			return Run( new string( (char*)lpszRootPath ), true, delegate( RootStorage root ) {
				string name;
				Storage parent = OpenParent( root, filePath, out name );
				if ( !parent.ContainsEntry( name ) )
				{
					return STG_E_FILENOTFOUND;
				}
				parent.Delete( name );
				return S_OK;
			} );
		}

		/// <summary>
		/// Gives the storage or stream lpszOldFilePath the name lpszNewFileName in the same storage.
		/// </summary>
		public int RenameFile( ushort* lpszRootPath, ushort* lpszOldFilePath, ushort* lpszNewFileName )
		{
			if ( null == lpszRootPath || null == lpszOldFilePath || null == lpszNewFileName )
			{
				return STG_E_INVALIDPOINTER;
			}
			string newName = new string( (char*)lpszNewFileName );
			if ( 0 == newName.Length || newName.Length > 31 || newName.IndexOfAny( new char[] { '\\', '/', ':', '!' } ) >= 0 )
			{
				return STG_E_INVALIDNAME;
			}
			string oldPath = new string( (char*)lpszOldFilePath );
			return Run( new string( (char*)lpszRootPath ), true, delegate( RootStorage root ) {
				string name;
				Storage parent = OpenParent( root, oldPath, out name );
				EntryInfo info;
				if ( !parent.TryGetEntryInfo( name, out info ) )
				{
					return STG_E_FILENOTFOUND;
				}
				if ( parent.ContainsEntry( newName ) )
				{
					return STG_E_FILEALREADYEXISTS;
				}
				// OpenMcdf has no rename: the element is copied under the new name, then the old one
				// is deleted.
				if ( EntryType.Storage == info.Type )
				{
					Storage source = parent.OpenStorage( name );
					Storage target = parent.CreateStorage( newName );
					source.CopyTo( target );
					target.CLSID = source.CLSID;
					target.StateBits = source.StateBits;
				}
				else
				{
					using ( CfbStream source = parent.OpenStream( name ) )
					using ( CfbStream target = parent.CreateStream( newName ) )
					{
						source.CopyTo( target );
					}
				}
				parent.Delete( name );
				return S_OK;
			} );
		}

		/// <summary>
		/// Writes the compound file lpszDestRootPath anew as a copy of everything under the root of
		/// lpszSrcRootPath.
		/// </summary>
		public int CopyRootTo( ushort* lpszSrcRootPath, ushort* lpszDestRootPath )
		{
			if ( null == lpszSrcRootPath || null == lpszDestRootPath )
			{
				return STG_E_INVALIDPOINTER;
			}
			string destPath = new string( (char*)lpszDestRootPath );
			return Run( new string( (char*)lpszSrcRootPath ), false, delegate( RootStorage src ) {
				using ( RootStorage dest = RootStorage.Create( destPath, OpenMcdf.Version.V3, StorageModeFlags.None ) )
				{
					src.CopyTo( dest );
					dest.CLSID = src.CLSID;
				}
				return S_OK;
			} );
		}

		private delegate int StorageJob( RootStorage root );

		/// <summary>
		/// Opens the compound file, runs the job on its root and maps failures to HRESULTs.
		/// </summary>
		private static int Run( string rootPath, bool write, StorageJob job )
		{
			if ( !File.Exists( rootPath ) )
			{
				return Directory.Exists( Path.GetDirectoryName( Path.GetFullPath( rootPath ) ) ) ? STG_E_FILENOTFOUND : STG_E_PATHNOTFOUND;
			}
			try
			{
				using ( RootStorage root = write
					? RootStorage.Open( rootPath, FileMode.Open, FileAccess.ReadWrite, StorageModeFlags.None )
					: RootStorage.OpenRead( rootPath, StorageModeFlags.None ) )
				{
					return job( root );
				}
			}
			catch ( KeyNotFoundException )
			{
				return STG_E_PATHNOTFOUND;
			}
			catch ( DirectoryNotFoundException )
			{
				return STG_E_PATHNOTFOUND;
			}
			catch ( FileNotFoundException )
			{
				return STG_E_FILENOTFOUND;
			}
			catch ( UnauthorizedAccessException )
			{
				return STG_E_ACCESSDENIED;
			}
			catch ( FileFormatException )
			{
				return STG_E_INVALIDHEADER;
			}
			catch ( IOException )
			{
				return STG_E_ACCESSDENIED;
			}
			catch ( Exception )
			{
				return E_FAIL;
			}
		}

		/// <summary>
		/// Walks the storages named in path and returns the one that holds its last element.
		/// </summary>
		private static Storage OpenParent( RootStorage root, string path, out string name )
		{
			string[] parts = path.Split( new char[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries );
			if ( 0 == parts.Length )
			{
				throw new KeyNotFoundException( path );
			}
			Storage storage = root;
			for ( int i = 0; i < parts.Length - 1; i++ )
			{
				storage = storage.OpenStorage( parts[i] );
			}
			name = parts[parts.Length - 1];
			return storage;
		}
	}
}
