/*
 * Runs the svn command-line client as a hidden child process to commit files or to clean up a
 * working copy. One ProcessStartInfo is built on first use and then reused, with each call
 * overwriting its Arguments. Credentials come either from the constructor or from a text file
 * under the common application data folder. Results come back as a bool plus a return code, and
 * the process's standard error text is kept in LastErrorMessage.
 */
using System;
using System.Text;
using System.IO;
using System.Diagnostics;
using System.Collections.Generic;

using MiroMex.Def.common;
using MiroMex.Core;

namespace IQAPSVNService
{
	/// <summary>
	/// svnサービスクラス
	/// </summary>
	internal sealed class PureSVN : FENREVIAClassBase
    {
		/// <summary>
		/// Created once and reused by Commit and CleanUp; only Arguments changes from call to call.
		/// </summary>
		private ProcessStartInfo processInfo;

		public string UserName { get; private set; }
		public string  Password { get; private set; }
		public string        LastErrorMessage { get; private set; }
		public PureSVN(string sUserName, string sPassword)
		{
			this.UserName = sUserName;
			this.Password = sPassword;
			LastErrorMessage = string.Empty;
		}
		public PureSVN()
		{
			this.UserName = SVNServiceDef.SVNSERVICE_DEFAULT_USERID;
			string strAppDataPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
			string  strFile = Path.Combine(strAppDataPath,SVNServiceDef.PASSWORD_FILE_RELATIVE_PATH);

			// If the file is missing, Password stays null, and QuoteArgument later turns it into
			// an empty quoted argument.
			if(File.Exists(strFile))
			{
				string[] strAll = File.ReadAllLines(strFile);
				// Takes the last SVN_PASSWORD_LENGTH characters of the line; for a 20-character
				// line that is Substring(12, 8).
				this.Password = strAll[SVNServiceDef.SVN_PASSWORD_LINE].Substring((strAll[SVNServiceDef.SVN_PASSWORD_LINE].Length - SVNServiceDef.SVN_PASSWORD_LENGTH),SVNServiceDef.SVN_PASSWORD_LENGTH);
			}

			LastErrorMessage = string.Empty;
		}
		/// <summary>
		/// Commit
		/// </summary>
		/// <param name="sComment">コメント</param>
		/// <returns></returns>
		public bool Commit(List<string> lstFiles, string sComment, out uint uiReturnCode)
		{
			// BadParameter stays as the result when lstFiles yields no names, because no process
			// is started then.
			uiReturnCode = (uint)SVNDefine.SVNReturnCode.BadParameter;
			bool result = false;
            LastErrorMessage = string.Empty;

			if (CreateSVNProcessStartInfo() == false)
			{
				return result;
			}

			Process process = null;
			try
			{
				string sFiles = String.Empty;
				foreach (var file in lstFiles)
				{
				if (sFiles != String.Empty)
				{
					sFiles += " ";
				}
				sFiles += QuoteArgument(file);
			    }
				if (!string.IsNullOrEmpty(sFiles))
				{
				//commit --force-log %FILE% -m "%COMMENTS%" -q --no-auth-cache --non-interactive --username %USERNAME% --password %PASSWORD%
				processInfo.Arguments = "commit --force-log " + sFiles + " -m " + QuoteArgument(sComment) + " -q --no-auth-cache --non-interactive --username " + QuoteArgument(this.UserName) + " --password " + QuoteArgument(this.Password);

				process = new Process();
				process.StartInfo = processInfo;
				process.EnableRaisingEvents = true;
                process.Start();

                // Standard error is read to the end before WaitForExit, so the wait does not block
                // on an unread error stream.
                LastErrorMessage = process.StandardError.ReadToEnd();

				process.WaitForExit();
				// Success needs both a zero exit code and empty error text; -q keeps svn's normal
				// output quiet.
				if (process.ExitCode == 0 &&
                    string.IsNullOrEmpty(LastErrorMessage))
				{
                    uiReturnCode = (uint)SVNDefine.SVNReturnCode.OK;
                    result = true;
			    }
				}
			}
			catch (Exception ex)
			{
				// Covers failures such as Process.Start throwing Win32Exception when no svn
				// executable can be found.
				uiReturnCode = (uint)SVNDefine.SVNReturnCode.Exception;
                result = false;
                LastErrorMessage = ex.ToString();
			}
			finally 
			{
				if (process != null) 
				{
					process.Close();
				}
			}

			return result;

		}
		public bool CleanUp(string cleanupFolder, out uint returnCode)
		{
			// Starts out successful; only the failure branches below change it.
			bool result = true;
			returnCode  = (uint)SVNDefine.SVNReturnCode.OK;
			//---------------------------------------------------
			//クリーンアップ実行の準備
			if (CreateSVNProcessStartInfo() == false)
			{
				// 返し値(異常)
				returnCode  = (uint)SVNDefine.SVNReturnCode.Exception;
				return false;
			}
			
			try
			{
				// --remove-unversioned also deletes unversioned files and folders under the
				// target.
				processInfo.Arguments = string.Format("cleanup {0} --remove-unversioned", QuoteArgument(cleanupFolder));

				// StartProcess catches its own exceptions and returns false, so CLEANUP_FAILED
				// covers both a launch failure and a reported svn error.
				if(StartProcess() == false)
				{
					returnCode  = (uint)SVNDefine.SVNReturnCode.CLEANUP_FAILED;
					result = false;
				}
			}
			catch
			{
				// 返し値(異常)
				returnCode  = (uint)SVNDefine.SVNReturnCode.Exception;
				result = false;
			}
			return result;
		}
		private bool CreateSVNProcessStartInfo()
		{
			//---------------------------------------------------
			//プロセス開始用構造体を作る
			//--------------------------------------------------
			if (processInfo == null) 
			{
				processInfo = new ProcessStartInfo();
				processInfo.UseShellExecute = false;
				processInfo.RedirectStandardInput = true;
				processInfo.RedirectStandardOutput = true;
				processInfo.RedirectStandardError = true;
				processInfo.CreateNoWindow = true;
				processInfo.WindowStyle = ProcessWindowStyle.Hidden;
				processInfo.FileName = "svn";
			}
			// This is true every time once the block above has run.
			return (processInfo != null);
		}
		private bool StartProcess()
		{
			Process process = null;
			bool result=true;

			try 
			{
				process = new Process();
				process.StartInfo = processInfo;
				process.EnableRaisingEvents = true;
				process.Start();

				// Stdout is drained asynchronously and stderr is read to the end before the wait,
				// so neither pipe can fill and stall the command.
				process.BeginOutputReadLine();
				LastErrorMessage = process.StandardError.ReadToEnd();

				process.WaitForExit();
				// A run counts as failed only when the exit code is nonzero and standard error has
				// text; a zero exit with warnings still succeeds.
				if(process.ExitCode != 0 && !string.IsNullOrEmpty(LastErrorMessage))
				{
					result = false;
				}
			}
			catch
			{
				result = false;
			} 
			finally 
			{
				if (process != null) 
				{
					process.Close();
					process = null;
				}
			}
			return result;
		}
		/// <summary>
		/// コマンドライン引数として安全に引用符で囲む
		/// </summary>
		private static string QuoteArgument(string value)
		{
			// Applies Windows command-line quoting: a backslash is doubled only when a quote or
			// the closing quote follows it. For example, a"b becomes "a\"b", and null becomes "".
			StringBuilder sb = new StringBuilder("\"");
			int backslashes = 0;
			foreach (char ch in value ?? string.Empty)
			{
				if (ch == '\\')
				{
					backslashes++;
					continue;
				}
				if (ch == '"')
				{
					// n backslashes before a quote become 2n+1, so the quote itself is read as a
					// literal character.
					sb.Append('\\', backslashes * 2 + 1);
				}
				else
				{
					sb.Append('\\', backslashes);
				}
				sb.Append(ch);
				backslashes = 0;
			}
			// Trailing backslashes are doubled so that the closing quote is not escaped; for
			// example, C:\dir\ becomes "C:\dir\\".
			sb.Append('\\', backslashes * 2);
			sb.Append('"');
			return sb.ToString();
		}
    }
}
