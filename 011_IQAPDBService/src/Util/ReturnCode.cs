namespace IQAPDBService.Util
{
    /// <summary>
    /// DBサービスリポジトリの復帰コード(OK = 1: ErrUtility.IsSuccess)
    /// </summary>
    public enum ReturnCode : uint
    {
        /// <summary>
        /// OK matches the 1 used as success by every other code set here.
        /// </summary>
        OK = 0x00000001,
        ArgumentError = 0x05000002,
        DBAccessError = 0x05000003,
        DBAccessCommandError = 0x05000004,
        TargetDataNonExistent = 0x05000006,
    }
}
