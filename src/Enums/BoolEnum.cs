/*
 * Enum holding false and true as named values.
 */
namespace TorroVia.Core.Enums
{
    public enum BoolEnum
    {
        /// <summary>
        /// False is 0 and True is 1.
        /// </summary>
        False,
        True
    }
}
