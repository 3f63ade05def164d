/*
 * Lists the localizations Ru, En and Cn; None is the default value 0.
 */
namespace SupportLib
{
    public enum LocalizationType
    {
        None,
        Ru,
        En,
        Cn,
    }
}
