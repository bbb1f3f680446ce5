/*
 * Reads the application's data folder path from the WorkingPlace value under the FDC APP key in
 * HKEY_LOCAL_MACHINE and makes sure that folder exists. GetApplicationDataFolder opens the key,
 * reads the value through GetRegValue, and checks the directory, closing the key in a finally
 * block. A missing key, a missing value, a failed read or a folder that is not on disk all end in
 * an exception to the caller. The caller never gets a path that did not exist at the time of the
 * check.
 */
using System;
using Microsoft.Win32;
using System.IO;

namespace FDConfigurator
{
    /// <summary>
    ///  FDCで使われる共通のメソッドをまとめたクラス
    /// </summary>
    public class FDCUtility
    {
        /// <summary>
        /// データ格納フォルダ格納用のレジストリ キーの文字列
        /// </summary>
        private const string REGISTRY_FDC_APPPATH = @"Software\MELVIRIX\FDConfigurator\APP";
        /// <summary>
        /// データ格納先フォルダのレジストリ値の文字列
        /// </summary>
        private const string REGISTRY_FDC_NAME_WORKINGPLACE = "WorkingPlace";

        // /////////////////////////////
        // メソッド
        // /////////////////////////////

        /// <summary>
        /// アプリケーションデータフォルダのパスを取得します。
        /// </summary>
        /// <returns>アプリケーション共通データ格納フォルダ</returns>
        public static string GetApplicationDataFolder()
        {
            // アプリケーション共通データ格納場所
            string strApplicationDataFolder = "";

            // Declared outside the try block so that the finally block can close the key even when
            // a step throws.
            Microsoft.Win32.RegistryKey regKeyFDC = null;
            try
            {
                // 作業フォルダをレジストリから取得する。
                regKeyFDC = OpenFDCAppRegKey();
                // Returns null in three cases: the subkey is missing (null key), the value name is
                // missing, or the read threw. A single null check here covers all three.
                object regValue = GetRegValue(regKeyFDC, REGISTRY_FDC_NAME_WORKINGPLACE);
                if (regValue == null)
                {
                    // Any of those null cases is raised as a plain Exception that carries the
                    // default message.
                    throw new Exception();
                }

                // 作業フォルダを取得
                strApplicationDataFolder = regValue.ToString();

                // An empty value fails here too, because Directory.Exists("") is false. So the
                // returned string is always an existing directory.
                if (System.IO.Directory.Exists(strApplicationDataFolder) == false)
                {
                    throw new Exception();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                // Logs the message to the console and then passes the exception on, so this method
                // never returns an empty path.
                throw ex;
            }
            finally
            {
                // Runs on success and on failure alike. The close method accepts null for the case
                // where the subkey was not found.
                CloseFDCAppRegKey(regKeyFDC);
            }
            return strApplicationDataFolder;
        }

        /// <summary>
        /// FDC共通設定情報を保持するレジストリを開きます。
        /// </summary>
        /// <returns>FDC共通設定保持のレジストリ</returns>
        private static Microsoft.Win32.RegistryKey OpenFDCAppRegKey()
        {
            // Opens the key read-only. OpenSubKey returns null instead of throwing when the subkey
            // is absent.
            Microsoft.Win32.RegistryKey regKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(REGISTRY_FDC_APPPATH);
            return regKey;
        }

        /// <summary>
        /// レジストリの値を取得します。
        /// </summary>
        /// <param name="regKey">開いているレジストリキー</param>
        /// <param name="getName">取得するレジストリ値の名称</param>
        /// <returns></returns>
        private static Object GetRegValue(Microsoft.Win32.RegistryKey regKey, string getName)
        {
            // A null key means the subkey could not be opened, so there is nothing to read.
            if (regKey == null)
            {
                return null;
            }
            Object regValue = null;
            try
            {
                // GetValue returns null when no value with this name exists under the key.
                regValue = regKey.GetValue(getName);
                if (regValue == null)
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                // A read error, such as a denied access, is logged and turned into a null result
                // instead of being passed on.
                Console.WriteLine(ex.Message);
                regValue = null;
            }
            return regValue;
        }

        /// <summary>
        /// FDC共通設定情報を保持しているレジストリを閉じます。
        /// </summary>
        /// <param name="regKey"></param>
        private static void CloseFDCAppRegKey(Microsoft.Win32.RegistryKey regKey)
        {
            // Guards against the null key that OpenSubKey gives when the subkey is missing.
            if (regKey != null)
            {
                regKey.Close();
            }
        }
    }
}
