namespace BasicComponents.BasicDeviceModel.Parameter
{
    /// <summary>
    /// The instance is used as list element in the .ValueConstraints property of a
    /// SignedIntegerParameter.
    /// </summary>
    public class NamedSignedIntegerDiscreteValue : ValueConstraintBase
    {
        /// <summary>
        /// Matched against a SignedIntegerParameter value.
        /// </summary>
        public long Value { get; set; }
    }
}
