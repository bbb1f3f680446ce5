/*
 * Builds and tests connections to a PostgreSQL database on the local host through the Npgsql
 * provider factory. GetConnection puts together the connection string from the port, a database
 * name derived from the repository ID, a password read from a file in the machine-wide application
 * data folder, and pooling settings. When the caller passes no pool lifetime, it reads one from a
 * registry value under the local machine hive through GetConnectionLifeTime and GetUintValue, or
 * falls back to the default constant. CheckDBConnection calls GetConnection and then opens and
 * closes the result, so that any exception becomes a false result with an error code.
 */
using System;
using System.Data;
using System.Data.Common;
using System.IO;

using Microsoft.Win32;

using IQAPDBService.DBContext;
using IQAPDBService.DataModel;

namespace IQAPDBService
{
    /// <summary>
    /// iQAppPortalサーバDBサービス管理クラス
    /// </summary>
    public class DBServiceManager
    {
        /// <summary>
        /// 指定接続情報にてDB接続を行えるかどうか確認する
        /// </summary>
        /// <param name="uiPort">アクセスポート番号</param>
        /// <param name="uiRepositoryID">リポジトリID</param>
        /// <param name="uiReturnCode">エラー返却用変数</param>
        /// <param name="uiConnectionLifeTime">プールの最大生存時間</param>
        /// <returns>指定接続情報にてDB接続を行えるかどうか</returns>
        public bool CheckDBConnection(uint uiPort, uint uiRepositoryID, out uint uiReturnCode, uint uiConnectionLifeTime = DBServiceDef.DBSERVICE_CONNECTIONLIFETIME_INVALID)
        {
            // Success is set first and only the catch changes it, so the out value is assigned on
            // every path.
            uiReturnCode = (uint)Const.returnDef.STATUSDEF_E_SUCCESS;
            bool bRet = true;
            DbConnection dbConnect = null;
            try
            {
                // Failures inside GetConnection are caught here as well as failed opens, and all
                // are reported as the same check error. These include an unregistered provider and
                // a malformed password file.
                dbConnect = GetConnection(uiPort, uiRepositoryID, uiConnectionLifeTime);
                dbConnect.Open();

                dbConnect.Close();
            }
            catch
            {
                // The exception itself is discarded, so callers see only this code.
                uiReturnCode = (uint)Const.returnDef.STATUSDEF_DB_CHECK_ERROR;
                bRet = false;
            }
            finally
            {
                // The connection is disposed whether Open succeeded or threw.
                if (dbConnect != null)
                {
                    dbConnect.Dispose();
                }
            }

            return bRet;
        }

        /// <summary>
        /// 指定接続情報でDbConnectionを作成する
        /// </summary>
        /// <param name="uiPort">アクセスポート番号</param>
        /// <param name="uiRepositoryID">リポジトリID</param>  
        /// <param name="uiConnectionLifeTime">プールの最大生存時間</param>
        /// <returns>接続情報が設定されたDbConnection</returns>
        public System.Data.Common.DbConnection GetConnection(uint uiPort, uint uiRepositoryID, uint uiConnectionLifeTime = DBServiceDef.DBSERVICE_CONNECTIONLIFETIME_INVALID)
        {
            System.Data.Common.DbConnection conn;

            try
            {
                // Npgsql(PostgreSQL)の設定
                var factory = System.Data.Common.DbProviderFactories.GetFactory(DBServiceDef.DBSERVICE_DEFAULT_PROVIDERINVARIANTNAME);
                // GetFactory throws if no provider is registered under the invariant name, and the
                // catch below passes that exception on to the caller.
                conn = factory.CreateConnection();

                //db名取得
                string strDatabase;
                // Repository 1 uses the bare name db_fenrevia. Any other ID is appended, for example 3
                // gives db_fenrevia3.
                if (1 == uiRepositoryID)
                {
                    strDatabase = string.Format(DBServiceDef.DBSERVICE_DEFAULT_DATABASE, string.Empty);   //リポジトリIDが1の場合はDB名に付与しない
                }
                else
                {
                    strDatabase = string.Format(DBServiceDef.DBSERVICE_DEFAULT_DATABASE, uiRepositoryID);
                }
                
                //パスワード取得
                string strPassword = string.Empty;
                // The common application data folder is shared by all users, so the password file
                // is read from one machine-wide location.
                var strPathLocalAppData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                string strPathPasswordFile = Path.Combine(strPathLocalAppData, DBServiceDef.PASSWORD_FILE_RELATIVE_PATH);
                // If the file is absent, the password stays empty and the string is still built,
                // so the problem only shows when the connection is opened.
                if (File.Exists(strPathPasswordFile))
                {
                    string[] arrLines = File.ReadAllLines(strPathPasswordFile);
                    // Takes the last DB_PASSWORD_LENGTH characters of the line at index 4. For a
                    // 20-character line that is Substring(12, 8). A line shorter than 8
                    // characters, or a file with fewer lines, throws.
                    strPassword = arrLines[DBServiceDef.DB_PASSWORD_LINE].Substring(arrLines[DBServiceDef.DB_PASSWORD_LINE].Length - DBServiceDef.DB_PASSWORD_LENGTH, DBServiceDef.DB_PASSWORD_LENGTH);    //5行目の後ろから8バイト取得
                }

                // The base keys are assigned here and the pooling keys are appended after them, so
                // this assignment has to come first.
                conn.ConnectionString =
                    string.Format("Server={0}; Port={1} ; User Id={2};Password={3};Database={4}", DBServiceDef.DBSERVICE_DEFAULT_SERVERNAME, uiPort.ToString(), DBServiceDef.DBSERVICE_DEFAULT_USERID, strPassword, strDatabase);

                // REGから接続プーリングの最大生存時間を取得
                if (uiConnectionLifeTime == DBServiceDef.DBSERVICE_CONNECTIONLIFETIME_INVALID)
                {
                    // 未指定の場合のみレジストリから取得
                    uint uiTmpLifeTime; //※アクセス用
                    // The registry is read only when the caller left the lifetime at the INVALID
                    // sentinel. An explicit value, such as 2, is used as given.
                    bool bRetLifeTime = GetConnectionLifeTime(RegDef.REGISTRY_SUBKEY_CONNECTIONLIFETIME_DEFAULT, out uiTmpLifeTime);
                    // This fallback is needed. When the registry value is missing,
                    // GetConnectionLifeTime returns false with 0, not 360, and this line turns
                    // that into 360.
                    uiConnectionLifeTime = bRetLifeTime ? uiTmpLifeTime : DBServiceDef.DBSERVICE_CONNECTIONLIFETIME_DEFAULT;
                }
                // DB接続文字列にプール情報を付加
                conn.ConnectionString +=
                    string.Format("; MinPoolSize={0}; ConnectionLifeTime={1}",
                                  DBServiceDef.DBSERVICE_MINPOOLSIZE_DEFAULT,
                                  uiConnectionLifeTime);
            }
            catch
            {
                // The exception is rethrown unchanged, and CheckDBConnection turns it into its
                // error code.
                throw;
            }

            return conn;
        }

        /// <summary>
        /// レジストリから指定プールの最大生存時間を取得
        /// </summary>
        /// <param name="strSubkeyConnestionLifeTime">プールの最大生存時間:プール種別ごとの格納サブキー値</param>
        /// <param name="uiConnectionLifeTime">プールの最大生存時間</param>
        /// <returns>レジストリから指定プールの最大生存時間の取得結果</returns>
        public static bool GetConnectionLifeTime(string strSubkeyConnestionLifeTime, out uint uiConnectionLifeTime)
        {
            bool bResult = false;
            // This 360 reaches the caller only when the subkey is missing or opening it throws.
            // Once GetUintValue runs, a failure there leaves 0.
            uiConnectionLifeTime = DBServiceDef.DBSERVICE_CONNECTIONLIFETIME_DEFAULT;   // デフォルト値を設定

            // The two parts are joined with no separator added here, so the constants must supply
            // any backslash between them.
            string strSubKeyPooling = RegDef.REGISTRY_SUBKEY_BASE + RegDef.REGISTRY_SUBKEY_POOLING;
            RegistryKey regKeyConnectionlifetime = null;
            try
            {
                // プール関連サブキーオープン
                regKeyConnectionlifetime = Registry.LocalMachine.OpenSubKey(strSubKeyPooling);
                // OpenSubKey opens the key read-only and returns null when the key does not exist.
                // A permission failure throws instead and is handled by the catch.
                if (regKeyConnectionlifetime == null)
                {
                    // サブキーオープン失敗
                    return bResult;
                }

                // プールの最大生存時間取得
                bResult = GetUintValue(regKeyConnectionlifetime, strSubkeyConnestionLifeTime, out uiConnectionLifeTime);
            }
            catch
            {
                // Any exception, such as a value that cannot be converted, gives false. The
                // finally block still closes the key.
                return bResult;
            }
            finally
            {
                if (regKeyConnectionlifetime != null)
                {
                    regKeyConnectionlifetime.Close();
                }
            }

            return bResult;
        }

        /// <summary>
        /// 指定レジストリキーから探索対象レジストリ値取得
        /// </summary>
        /// <param name="regKey">レジストリキー</param>
        /// <param name="strName">探索対象レジストリ値</param>
        /// <param name="uiValue">探索対象レジストリ値</param>
        /// <returns>探索対象レジストリ値取得結果</returns>
        private static bool GetUintValue(RegistryKey regKey, string strName, out uint uiValue)
        {
            object objRes = null;
            // The caller receives zero when the value is absent or the conversion throws.
            uiValue = 0;

            // 指定サブキーから指定レジストリ値を検索
            objRes = regKey.GetValue(strName);
            // GetValue returns null when the named value does not exist under the key.
            if (objRes == null)
            {
                return false;
            }

            // 指定レジストリ値を返却用引数にセット
            uiValue = Convert.ToUInt32(objRes);

            return true;
        }
    }
}
