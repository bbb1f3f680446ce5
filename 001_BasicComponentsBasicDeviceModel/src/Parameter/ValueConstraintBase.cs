namespace BasicComponents.BasicDeviceModel.Parameter
{
    /// <summary>
    /// Base of the named discrete values and value ranges that constrain a parameter.
    /// </summary>
    public abstract class ValueConstraintBase
    {
        /// <summary>
        /// The name shown beside a value that matches the constraint; may be empty.
        /// </summary>
        public string Name { get; set; }
    }
}
