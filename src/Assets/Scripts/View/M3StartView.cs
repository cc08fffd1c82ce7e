/*
 * Declares public static object slots, named for parts of a start screen and left unassigned here;
 * nothing in this class reads or writes them.
 */
namespace Assets.Scripts.View {
    public class M3StartView {

        public static object
            IsVisible,
            Click,
            ClickText,
            Click1,
            Click1Text,
            Back,
            Text,
            HasPriceText,
            HasTextAndPrice,
            ClickColor,
            Has2Buttons,
            Targets,
            AddLives,
            RestoreLife,
            Boosters,
            OpenDSLView;
    }
}
