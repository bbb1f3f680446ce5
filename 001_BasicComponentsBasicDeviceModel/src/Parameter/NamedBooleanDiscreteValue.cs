namespace BasicComponents.BasicDeviceModel.Parameter
{
    /// <summary>
    /// The instance is used as list element in the .ValueConstraints property of a
    /// BooleanParameter.
    /// </summary>
    public class NamedBooleanDiscreteValue : ValueConstraintBase
    {
        /// <summary>
        /// Names one of the two boolean values.
        /// </summary>
        public bool Value { get; set; }
    }
}
