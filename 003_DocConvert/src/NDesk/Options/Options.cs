/*
 * Declares an option callback delegate and option value requirement kinds.
 */
namespace NDesk.Options {
	public delegate void OptionAction<TKey, TValue>(TKey key, TValue value);

	public enum OptionValueType {
		None,
		Optional,
		Required,
	}
}
