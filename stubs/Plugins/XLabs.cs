// Stand-in for the XLabs.Forms package, which NuGet doesn't serve here: the image button and the
// gesture view that the app uses, and the gesture result that the view raises when tapped.
using System;
using Xamarin.Forms;
using XLabs.Forms.Behaviors;

namespace XLabs.Forms.Behaviors
{
    public enum GestureType { SingleTap, DoubleTap, Press, Swipe, LongPress, Flick, Pan }

    public class GestureResult
    {
        public GestureType GestureType { get; set; }
    }
}

namespace XLabs.Forms.Controls
{
    public class ImageButton : Button
    {
    }

    public class GesturesContentView : ContentView
    {
        public event EventHandler<GestureResult> GestureRecognized;

        public GesturesContentView()
        {
            var tap = new TapGestureRecognizer();
            tap.Tapped += (sender, e) => GestureRecognized?.Invoke(this, new GestureResult { GestureType = GestureType.SingleTap });
            GestureRecognizers.Add(tap);
        }
    }
}
