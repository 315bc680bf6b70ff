namespace FireAlert
{
    /// <summary>
    /// Receiver of the taps that TapListener attaches to a view.
    /// </summary>
    public interface ITapCallBack
    {
    }
}
