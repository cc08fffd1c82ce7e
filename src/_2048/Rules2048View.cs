/*
 * Animated view that opens itself as soon as it starts.
 */
using Items.Common;
using View.Challenge;

namespace _2048 {
    public class Rules2048View : AbstractAnimatedView {
        private void Start() {
           Open();
        }
    }
}
