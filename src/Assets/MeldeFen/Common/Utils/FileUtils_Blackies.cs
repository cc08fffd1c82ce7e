namespace Assets.MeldeFen.Common.Utils
{
    /// <summary>
    /// The game's name for the shared JSON file helpers of FileUtils_M3Core.
    /// </summary>
    public abstract class FileUtils_Blackies : FileUtils_M3Core
    {
    }
}
