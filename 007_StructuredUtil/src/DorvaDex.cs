/*
 * Wraps a CStructuredStorageManager value kept in unmanaged memory and exposes its remove, rename
 * and copy operations to managed callers. Each method copies its string arguments into
 * null-terminated UTF-16 buffers, passes them as ushort pointers, frees the buffers after the call
 * and returns the int result unchanged. The finalizer releases the manager's memory.
 */
namespace StructuredUtil {

	using System;
	using System.Runtime.InteropServices;

	public unsafe class DorvaDex
	{
		public DorvaDex()
		{
			// AllocHGlobal does not initialize the block, so the next line writes a
			// default-constructed value into it before any method uses it.
			m_lpclsStructuredStorageManager = (CStructuredStorageManager*)Marshal.AllocHGlobal( sizeof( CStructuredStorageManager ) ).ToPointer();
			*m_lpclsStructuredStorageManager = new CStructuredStorageManager();
		}

		public int Remove( string lpszRootPath, string lpszFilePath )
		{
			IntPtr ip_RootPath = Marshal.StringToHGlobalUni( lpszRootPath );
			IntPtr ip_FilePath = Marshal.StringToHGlobalUni( lpszFilePath );

			int hr = m_lpclsStructuredStorageManager->RemoveFile( (ushort*)ip_RootPath.ToPointer(), (ushort*)ip_FilePath.ToPointer() );
			// Keeps this object, and so its finalizer that frees the manager block, from running
			// until the native call has returned.
			GC.KeepAlive( this );
 
			Marshal.FreeHGlobal( ip_RootPath );
			Marshal.FreeHGlobal( ip_FilePath );
			
			return hr;
		}

		public int Rename( string lpszRootPath, string lpszOldFilePath, string lpszNewFileName )
		{
			IntPtr ip_RootPath = Marshal.StringToHGlobalUni( lpszRootPath );
			IntPtr ip_OldFilePath = Marshal.StringToHGlobalUni( lpszOldFilePath );
			IntPtr ip_NewFileName = Marshal.StringToHGlobalUni( lpszNewFileName );

			int hr = m_lpclsStructuredStorageManager->RenameFile( (ushort*)ip_RootPath.ToPointer(), (ushort*)ip_OldFilePath.ToPointer(), (ushort*)ip_NewFileName.ToPointer() );
			GC.KeepAlive( this );

			Marshal.FreeHGlobal( ip_RootPath );
			Marshal.FreeHGlobal( ip_OldFilePath );
			Marshal.FreeHGlobal( ip_NewFileName );
			
			return hr;
		}
		
		public int CopyTo( string lpszSrcRootPath, string lpszDestRootPath )
		{
			IntPtr ip_SrcRootPath = Marshal.StringToHGlobalUni( lpszSrcRootPath );
			IntPtr ip_DestRootPath = Marshal.StringToHGlobalUni( lpszDestRootPath );

			int hr = m_lpclsStructuredStorageManager->CopyRootTo( (ushort*)ip_SrcRootPath.ToPointer(), (ushort*)ip_DestRootPath.ToPointer() );
			GC.KeepAlive( this );
 
			Marshal.FreeHGlobal( ip_SrcRootPath );
			Marshal.FreeHGlobal( ip_DestRootPath );
			
			return hr;
		}

		/// <summary>
		/// Frees the block allocated in the constructor.
		/// </summary>
		~DorvaDex()
		{
			Marshal.FreeHGlobal( new IntPtr( m_lpclsStructuredStorageManager ) );
			m_lpclsStructuredStorageManager = null;
		}

		CStructuredStorageManager* m_lpclsStructuredStorageManager;
	}
}
