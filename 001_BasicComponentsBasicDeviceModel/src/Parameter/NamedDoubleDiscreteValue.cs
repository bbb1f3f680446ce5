namespace BasicComponents.BasicDeviceModel.Parameter
{
    /// <summary>
    /// The instance is used as list element in the .ValueConstraints property of a
    /// DoubleParameter.
    /// </summary>
    public class NamedDoubleDiscreteValue : ValueConstraintBase
    {
        /// <summary>
        /// Matched against a DoubleParameter value.
        /// </summary>
        public double Value { get; set; }
    }
}
