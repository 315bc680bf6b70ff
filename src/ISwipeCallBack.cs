using Xamarin.Forms;

namespace FireAlert
{
    /// <summary>
    /// Receives the one directional callback that SwipeListener raises for a pan on a view.
    /// </summary>
    public interface ISwipeCallBack
    {
        void onLeftSwipe(View view);
        void onRightSwipe(View view);
        void onTopSwipe(View view);
        void onBottomSwipe(View view);
        void onNothingSwiped(View view);
    }
}
