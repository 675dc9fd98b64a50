/*
 * Defines the option value kinds and the two-argument callback delegate type.
 */
using System.Security.Permissions;


namespace NDesk.Options
{
	public enum OptionValueType {
		None,
		Optional,
		Required,
	}

	public delegate void OptionAction <TKey, TValue> (TKey key, TValue value);
}
