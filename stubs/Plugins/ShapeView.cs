// Stand-in for the XFShapeView package, which NuGet doesn't serve here: a view with a progress
// value from 0 to 100 that a phone's renderer would draw as a filling ring.
using Xamarin.Forms;

namespace XFShapeView
{
    public class ShapeView : View
    {
        public static readonly BindableProperty ProgressProperty =
            BindableProperty.Create(nameof(Progress), typeof(float), typeof(ShapeView), 0f);

        public float Progress
        {
            get { return (float)GetValue(ProgressProperty); }
            set { SetValue(ProgressProperty, value); }
        }
    }
}
