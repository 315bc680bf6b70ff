/*
 * Checks that AnimatedButton plays its press animation before running its callback. The test
 * watches every Scale change for the smallest value, taps the button on the UI thread, and waits
 * until the callback has run.
 */
using PhoneStandIn;
using Xunit;

namespace FireAlert.Tests
{
    public class AnimatedButtonTests : AppTest
    {
        [Fact]
        public void ATapShrinksTheButtonAndBackThenRunsTheCallback()
        {
            // scaleAtCallback stays 0 until the callback runs, so Until can wait on it, because
            // the expected scale at that moment is 1.
            double smallest = 1, scaleAtCallback = 0;
            AnimatedButton button = null;
            button = On(() => new AnimatedButton("Go", () => scaleAtCallback = button.Scale));
            button.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == "Scale" && button.Scale < smallest)
                    smallest = button.Scale;
            };

            On(() => Phone.Tap(button));
            Until(() => scaleAtCallback != 0);
            Assert.Equal(0.95, smallest, 3);
            Assert.Equal(1, scaleAtCallback);
        }
    }
}
