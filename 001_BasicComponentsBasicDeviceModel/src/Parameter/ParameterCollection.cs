namespace BasicComponents.BasicDeviceModel.Parameter
{
    /// <summary>
    /// The container for related <see cref="ParameterBase"/> objects.
    /// </summary>
    public class ParameterCollection : ListBase<ParameterBase, IParameter, IParameterCollection>, IParameterCollection
    {
        // ---------------------------------------------------------- Constructor

        public ParameterCollection()
            : base()
        {
        }
    }
}
