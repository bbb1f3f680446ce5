namespace BasicComponents.BasicDeviceModel.Parameter
{
    /// <summary>
    /// Base class for all numeric parameters.
    /// </summary>
    public abstract class NumericParameter : PrimitiveParameter
    {
        // -------------------------------------------------------- Constructors

        /// <summary>
        /// Initializes a new instance of <see cref="NumericParameter"/>.
        /// </summary>
        protected NumericParameter()
            : base()
        {
            
        }
    }
}
