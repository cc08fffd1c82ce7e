/*
 * Hint product whose Acquire adds two hints through DLSHints.
 */
namespace View.M3.DLS
{
    public class DLSHints2 : DLSHints
    {
        private int _amount = 2;

        protected override int Amount { get { return _amount; } }
    }
}
