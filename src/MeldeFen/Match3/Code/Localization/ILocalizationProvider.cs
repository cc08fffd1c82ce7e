/*
 * Returns the text stored under a localization key.
 */
namespace MeldeFen.Match3.Code.Localization
{
    public interface ILocalizationProvider
    {
        string Get(string key);
    }
}
