/*
 * Development switches with defaults: every flag starts off except canSaveGame, which starts on.
 */
namespace Assets.Scripts.Domain
{
    public class JsonDevSettings
    {
        public bool loadAssetBundlesFromResources = false;
        public bool useStringsFromCode = false;
        public bool forceClearCache = false;
        public bool canSaveGame = true;
    }
}
