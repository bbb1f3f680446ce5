namespace IQAPDBService
{
	/// <summary>
	/// DB接続関連レジストリ定義クラス
	/// </summary>
	public class RegDef
	{
		/// <summary>レジストリ格納ベースサブキー</summary>
		internal const string REGISTRY_SUBKEY_BASE = @"Software\MELVIRIX\iQAppPortalServer";

        /// <summary>プール関連サブキー</summary>
		internal const string REGISTRY_SUBKEY_POOLING = @"\Pooling";

        /// <summary>通常時プールの最大生存時間 格納サブキー値</summary>
		internal const string REGISTRY_SUBKEY_CONNECTIONLIFETIME_DEFAULT = "CONNECTIONLIFETIME_DEFAULT";

		/// <summary>起動時プールの最大生存時間 格納サブキー値</summary>
		internal const string REGISTRY_SUBKEY_CONNECTIONLIFETIME_STARTUP = "CONNECTIONLIFETIME_STARTUP";
	}
}
