/*
 * Adds a tap recognizer to the given view that passes each tap, cast to TappedEventArgs, to
 * OnTapUpdated, whose body is empty; the callback object is kept in a field.
 */
using System;
using Xamarin.Forms;

namespace FireAlert
{
    public class TapListener : PanGestureRecognizer
    {
        private ITapCallBack mITapCallback;

        private double translatedX;
        private double translatedY;

        public TapListener(View view, ITapCallBack iTapCallBack)
        {
            this.mITapCallback = iTapCallBack;

            TapGestureRecognizer tap = new TapGestureRecognizer();
            tap.Tapped += (sender, e) =>
            {
                // Tapped is declared with plain EventArgs, so the argument is cast to reach
                // TappedEventArgs.
                OnTapUpdated(sender, (TappedEventArgs)e);

            };
            view.GestureRecognizers.Add(tap);
        }

        private void OnTapUpdated(Object sender, TappedEventArgs e)
        {
        }
    }
}
