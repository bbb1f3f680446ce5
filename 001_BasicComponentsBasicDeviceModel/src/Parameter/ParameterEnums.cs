namespace BasicComponents.BasicDeviceModel.Parameter
{
    /// <summary>
    /// The state of a parameter or of a value tested against it.
    /// </summary>
    public enum ParameterState
    {
        /// <summary>The value is allowed and equals the current value.</summary>
        Ok,
        /// <summary>The value is allowed but differs from the current (resp. device) value.</summary>
        Modified,
        /// <summary>The value lies inside the absolute limits but matches none of the constraints.</summary>
        OutOfRange,
        /// <summary>The value lies outside the absolute limits.</summary>
        AbsoluteOutOfRange
    }

    /// <summary>
    /// Determines the access rights to a parameter.
    /// </summary>
    public enum ParameterAccessRights
    {
        ReadWrite,
        ReadOnly,
        WriteOnly
    }

    /// <summary>
    /// The encoding of the characters of a <see cref="StringParameter"/>.
    /// </summary>
    public enum ParameterStringEncoding
    {
        ASCII,
        ExtendedASCII,
        UTF8,
        UTF16,
        UTF32
    }
}
