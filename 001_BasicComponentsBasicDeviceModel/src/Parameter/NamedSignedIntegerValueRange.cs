namespace BasicComponents.BasicDeviceModel.Parameter
{
    /// <summary>
    /// Defines a maximum and a minimum value for a NamedSignedInteger parameter.
    /// </summary>
    public class NamedSignedIntegerValueRange : ValueConstraintBase
    {
        /// <summary>
        /// No rule here keeps Min at or below Max.
        /// </summary>
        public long Max { get; set; }
        public long Min { get; set; }        
    }
}
