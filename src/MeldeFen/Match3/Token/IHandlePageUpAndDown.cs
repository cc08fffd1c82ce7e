/*
 * Handles Page Up and Page Down actions.
 */
namespace MeldeFen.Match3.Token
{
    public interface IHandlePageUpAndDown
    {
        void OnPageUp();
        void OnPageDown();
    }
}
