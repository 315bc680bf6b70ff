/*
 * Turns pan gestures on one view into swipe callbacks. The constructor adds a new pan recognizer
 * to the view, and its updates record the pan's latest totals. On completion, the dominant axis
 * and its sign choose one of the five ISwipeCallBack methods, which is given the panned view.
 */
using System;
using Xamarin.Forms;

namespace FireAlert
{
    public class SwipeListener : PanGestureRecognizer
    {
        /// <summary>
        /// Receiver of the swipe calls; AlertEdits passes itself.
        /// </summary>
        private ISwipeCallBack mISwipeCallback;

        private double translatedX;
        private double translatedY;

        /// <summary>
        /// Only the inner recognizer is added to the view, not this object, and its handler keeps
        /// this listener alive.
        /// </summary>
        public SwipeListener(View view,ISwipeCallBack iSwipeCallBack)
        {
            this.mISwipeCallback = iSwipeCallBack;

            PanGestureRecognizer panGesture = new PanGestureRecognizer();
            panGesture.PanUpdated += OnPanUpdated;
            view.GestureRecognizers.Add(panGesture);
        }

        private void OnPanUpdated(Object sender, PanUpdatedEventArgs e)
        {
            // The sender is the view the recognizer was added to, passed on so a callback can tell
            // which view was swiped.
            var obj = (View)sender;
            switch (e.StatusType)
            {
                case GestureStatus.Started:
                    {
                        try
                        {
                            // Started carries no totals, so the offsets start from zero.
                            translatedX = e.TotalX;
                            translatedY = e.TotalY;
                        }
                        catch(Exception ex ){
                        }  
                        break;
                    }
                case GestureStatus.Running:
                    {
                        // Each update carries the pan's totals so far; the last ones pick the
                        // direction when the pan completes.
                        translatedX = e.TotalX;
                        translatedY = e.TotalY;
                        break;
                    }
                case GestureStatus.Completed:
                    {
                        // The axis with the larger magnitude wins: TotalX -80 and TotalY 20 give
                        // left, while TotalX 30 and TotalY -50 give top. Equal magnitudes, such as
                        // 40 and -40, fall through to onNothingSwiped.
                        if (translatedX < 0 && Math.Abs(translatedX) > Math.Abs(translatedY))
                        {
                            mISwipeCallback.onLeftSwipe(obj);
                        }
                        else if (translatedX > 0 && translatedX > Math.Abs(translatedY))
                        {
                            mISwipeCallback.onRightSwipe(obj);
                        }
                        else if (translatedY < 0 && Math.Abs(translatedY) > Math.Abs(translatedX))
                        {
                            mISwipeCallback.onTopSwipe(obj);
                        }
                        else if (translatedY > 0 && translatedY > Math.Abs(translatedX))
                        {
                            mISwipeCallback.onBottomSwipe(obj);
                        }
                        else
                        {
                            mISwipeCallback.onNothingSwiped(obj);
                        }
                        break;
                    }
            }

        }
    }
}
