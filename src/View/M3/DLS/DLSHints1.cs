/*
 * Hint product whose Acquire adds one hint through DLSHints.
 */
namespace View.M3.DLS
{
    public class DLSHints1 : DLSHints
    {
        private int _amount = 1;

        protected override int Amount { get { return _amount; } }
    }
}
