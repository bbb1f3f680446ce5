using BasicComponents.BasicDeviceModel.Parameter;

namespace BasicComponents.BasicDeviceModel.Presentation
{
    /// <summary>
    /// Base class of the presenters of floating point parameters.
    /// </summary>
    public abstract class FloatPresenter : NumericPresenter
    {
        protected FloatPresenter(NumericParameter parameter)
            : base(parameter)
        {
        }
    }
}
