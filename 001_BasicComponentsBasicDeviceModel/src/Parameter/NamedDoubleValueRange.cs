namespace BasicComponents.BasicDeviceModel.Parameter
{
    /// <summary>
    /// Defines a maximum and a minimum value for a NamedDouble parameter.
    /// </summary>
    public class NamedDoubleValueRange : ValueConstraintBase
    {
        /// <summary>
        /// No rule here keeps Min at or below Max.
        /// </summary>
        public double Max { get; set; }
        public double Min { get; set; }        
    }
}
