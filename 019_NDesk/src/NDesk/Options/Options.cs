/*
 * Declares the callback shape and the value-requirement kinds for command-line options.
 */
namespace NDesk.Options
{
    public delegate void OptionAction<TKey, TValue>(TKey key, TValue value);

    public enum OptionValueType
    {
        None,
        Optional,
        Required,
    }
}
