// Stand-in for CardsView's Android renderer (PanCardView.Droid, not served here). The app only calls Preserve() so the
// linker keeps the renderer; no CardsView is used, so there is nothing to render and no Android dependency.
namespace PanCardView.Droid
{
    public class CardsViewRenderer
    {
        public static void Preserve()
        {
        }
    }
}
