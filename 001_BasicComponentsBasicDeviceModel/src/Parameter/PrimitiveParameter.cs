namespace BasicComponents.BasicDeviceModel.Parameter
{
    /// <summary>
    /// Base class of the parameters holding one primitive value in a data package item.
    /// </summary>
    public abstract class PrimitiveParameter : ParameterBase
    {
        /// <summary>
        /// Initializes a new instance of <see cref="PrimitiveParameter"/>.
        /// </summary>
        protected PrimitiveParameter()
            : base()
        {
        }

        /// <summary>
        /// Method used to validate the current value.
        /// </summary>
        protected abstract bool IsCurrentValueAllowed();

        /// <summary>
        /// Sets <see cref="ParameterBase.State"/> from the current value: OutOfRange when it is
        /// not allowed, Modified when it differs from the device replication value, else Ok.
        /// </summary>
        protected override void UpdateState()
        {
            if (Active && DataPackageItem != null)
            {
                if (!IsCurrentValueAllowed())
                {
                    State = ParameterState.OutOfRange;
                }
                else if (DataPackageItem.IsDeviceReplicationValueDifferent)
                {
                    State = ParameterState.Modified;
                }
                else
                {
                    State = ParameterState.Ok;
                }
            }
            base.UpdateState();
        }
    }
}
