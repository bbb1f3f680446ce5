namespace BasicComponents.BasicDeviceModel.Parameter
{
    /// <summary>
    /// Defines a maximum and a minimum value for a NamedSingle parameter.
    /// </summary>
    public class NamedSingleValueRange : ValueConstraintBase
    {
        /// <summary>
        /// No rule here keeps Min at or below Max.
        /// </summary>
        public float Max { get; set; }
        public float Min { get; set; }        
    }
}
