/*
 * Plain data for a build: a numeric version code and a version string.
 */
namespace Assets.Scripts.Domain
{
    public class JsonBuildValues
    {
        public int bundleVersionCode;
        public string bundleVersion;
    }
}
