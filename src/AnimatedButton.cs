/*
 * Builds a tappable view that shows centered white text in a padded vertical stack, and plays a
 * quick shrink-and-restore animation on each tap before running an optional callback. The label is
 * the only child. FontSize and TextColor forward straight to it, so they hold no state of their
 * own.
 */
using Xamarin.Forms;

namespace FireAlert
{
    public class AnimatedButton : ContentView
    {
        readonly Label _textLabel;
        readonly StackLayout _layout;

        public AnimatedButton(string text, System.Action callback = null)
        {
            _layout = new StackLayout
            {
                Padding = 5,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Vertical
            };

            _textLabel = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                Text = text,
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                XAlign = TextAlignment.Center
            };

            _layout.Children.Add(_textLabel);

   

            GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(async (o) =>
                {
                    await this.ScaleTo(0.95, 50, Easing.CubicOut);
                    await this.ScaleTo(1, 50, Easing.CubicIn);

                    if (callback != null)
                        callback();
                })
            });

            Content = _layout;
        }

        public virtual double FontSize
        {
            get { return _textLabel.FontSize; }
            set
            {
                _textLabel.FontSize = value;
            }
        }

        public virtual Color TextColor
        {
            get { return _textLabel.TextColor; }
            set
            {
                _textLabel.TextColor = value;
            }
        }

    }
}
