/*
 * Reads an INI-style file once, in the constructor, into a map of section names to key/value maps,
 * both compared case-insensitively. The getters only look values up and fall back to the caller's
 * default when a section or key is missing. Lines matching neither pattern are skipped, including
 * comments and keys with empty values.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace DicLockServices
{
	class IniFileReader
	{
		Dictionary< string, Dictionary< string, string > > mData = new Dictionary< string, Dictionary< string, string > >( StringComparer.OrdinalIgnoreCase );
		
		public IniFileReader( string aFile )
		{
			using ( var fs = new FileStream( aFile, FileMode.Open, FileAccess.Read, FileShare.Read ) )
			{
				using ( var sr = new StreamReader( fs ) )
				{
					var regex_section = new Regex( @"^\s*\[\s*(\S+)\s*\]\s*$" );
					var regex_key = new Regex( @"^\s*(\S+)\s*=\s*(\S.*?)\s*$" );
					Match m;
					// Keys that appear before any section header are stored under the empty
					// section name.
					var current = String.Empty;
					while ( !sr.EndOfStream )
					{
						var line = sr.ReadLine();
						m = regex_section.Match( line );
						if ( m.Success )
						{
							current = m.Groups[ 1 ].Value;
						}
						else
						{
							m = regex_key.Match( line );
							if ( m.Success )
							{
								var key = m.Groups[ 1 ].Value;
								var val = m.Groups[ 2 ].Value;
								Dictionary< string, string > section;
								mData.TryGetValue( current, out section );
								if ( section == null )
								{
									section = new Dictionary< string, string >( StringComparer.OrdinalIgnoreCase );
									mData[ current ] = section;
								}
								// A repeated key makes Add throw, so the later value overwrites
								// the earlier one.
								try
								{
									section.Add( key, val );
								}
								catch
								{
									section[ key ] = val;
								}
							}
						}
					}
				}
			}
		}
		
		public bool HasValue( string aSection, string aKey ) { return GetString( aSection, aKey, null ) != null; }
		
		public bool GetBool( string aSection, string aKey, bool aDefault )
		{
			try
			{
				// A missing key yields the default's ToString, e.g. "True" lowercased to "true",
				// so the default survives; any unlisted text gives false.
				var val = GetString( aSection, aKey, aDefault.ToString() ).ToLowerInvariant();
				return ( val == "true" ) || ( val == "on" ) || ( val == "enable" ) || ( val == "1" );
			}
			catch
			{
				return aDefault;
			}
		}
		
		public string GetString( string aSection, string aKey, string aDefault )
		{
			try
			{
				return mData[ aSection ][ aKey ];
			}
			catch
			{
				return aDefault;
			}
		}
		
		public int GetNumber( string aSection, string aKey, int aDefault )
		{
			try
			{
				// A missing key passes null to int.Parse, which throws, so the default is returned
				// just as for unparsable text.
				return int.Parse( GetString( aSection, aKey, null ) );
			}
			catch
			{
				return aDefault;
			}
		}
	}
}
