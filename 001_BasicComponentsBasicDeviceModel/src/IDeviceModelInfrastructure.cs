using BasicComponents.BaseServices;

namespace BasicComponents.BasicDeviceModel
{
    /// <summary>
    /// The services the device model uses; the device application hands it in.
    /// </summary>
    public interface IDeviceModelInfrastructure
    {
        /// <summary>
        /// Turns the text keys of names, descriptions and presenter formats into texts.
        /// </summary>
        ILanguageService LanguageService { get; }
    }
}
