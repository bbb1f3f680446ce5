namespace BasicComponents.BasicDeviceModel.Parameter
{
    /// <summary>
    /// Defines a maximum and a minimum value for a NamedUnsignedInteger parameter.
    /// </summary>
    public class NamedUnsignedIntegerValueRange : ValueConstraintBase
    {
        /// <summary>
        /// Presenters treat the range as inclusive at both ends.
        /// </summary>
        public ulong Max { get; set; }
        public ulong Min { get; set; }        
    }
}
