using System;
using Xamarin.Forms;

namespace FireAlert
{
    /// <summary>
    /// Turns a pan on the given view into one directional callback, picked by which axis moved
    /// farther and in which sign.
    /// </summary>
    public class SwipeListener : PanGestureRecognizer
    {
        private ISwipeCallBack mISwipeCallback;

        private double translatedX;
        private double translatedY;

        /// <summary>
        /// The recognizer is attached to the view here; the listener object itself is never added,
        /// so only the inner one raises events.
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
            var obj = (View)sender;
            switch (e.StatusType)
            {
                case GestureStatus.Started:
                    {
                        try
                        {
                            // The offsets are taken only at Started, when they are usually near
                            // zero; Running reads these stored values, not the live totals.
                            translatedX = e.TotalX;
                            translatedY = e.TotalY;
                        }
                        catch(Exception ex ){
                        }  
                        break;
                    }
                case GestureStatus.Running:
                    {
                        // Horizontal wins only on a strict majority; equal offsets, including zero
                        // and zero, fall through to onNothingSwiped.
                        if (translatedX < 0 && Math.Abs(translatedX) > Math.Abs(translatedY))
                        {
                            // Raised on every Running update, so one long drag can fire the
                            // callback many times.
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
