namespace BasicComponents.BasicDeviceModel
{
    /// <summary>
    /// Texts of the exceptions thrown by the device model.
    /// </summary>
    internal static class Resources
    {
        internal static string ParameterWriteProtected
        {
            get { return "The parameter is write protected."; }
        }

        internal static string RangeInvalidCheckSettings
        {
            get { return "The value is outside the allowed range. Check the settings."; }
        }

        /// <summary>
        /// The upper bound of 64 matches the ulong that VerifyHexadecimalBitlength parses into.
        /// </summary>
        internal static string InvalidBitlengthSpecified
        {
            get { return "The bit length must be between 1 and 64."; }
        }

        /// <summary>
        /// Thrown by both the binary and the hexadecimal bit length checks of IntegerPresenter.
        /// </summary>
        internal static string ValueExceedsBitLength
        {
            get { return "The value has more bits than the bit length of the parameter."; }
        }
    }
}
