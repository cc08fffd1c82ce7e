/*
 * Plain cat entity that adds nothing to the shared CatController behaviour.
 */
namespace Assets.Scripts.Grid
{
    public class SimpleCatController : CatController
    {
        
    }
}
