namespace BasicComponents.BasicDeviceModel.Parameter
{
    /// <summary>
    /// The instance is used as list element in the .ValueConstraints property of a
    /// UnsignedIntegerParameter.
    /// </summary>
    public class NamedUnsignedIntegerDiscreteValue : ValueConstraintBase
    {
        /// <summary>
        /// Presenters compare this with == against the parameter value.
        /// </summary>
        public ulong Value { get; set; }
    }
}
