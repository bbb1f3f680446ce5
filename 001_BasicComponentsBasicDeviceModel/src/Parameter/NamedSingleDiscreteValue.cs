namespace BasicComponents.BasicDeviceModel.Parameter
{
    /// <summary>
    /// The instance is used as list element in the .ValueConstraints property of a
    /// SingleParameter.
    /// </summary>
    public class NamedSingleDiscreteValue : ValueConstraintBase
    {
        /// <summary>
        /// Matched against a SingleParameter value.
        /// </summary>
        public float Value { get; set; }
    }
}
