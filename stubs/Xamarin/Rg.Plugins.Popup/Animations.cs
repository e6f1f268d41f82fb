// Stand-in for the Rg.Plugins.Popup library: the animations a popup page appears and disappears with.
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Animations
{
    public interface IPopupAnimation
    {
    }

    public enum MoveAnimationOptions
    {
        Center
    }

    /// <summary>
    /// Grows or shrinks the popup's content from ScaleIn to full size and back to ScaleOut.
    /// </summary>
    public class ScaleAnimation : IPopupAnimation
    {
        public MoveAnimationOptions PositionIn { get; set; }

        public MoveAnimationOptions PositionOut { get; set; }

        public double ScaleIn { get; set; }

        public double ScaleOut { get; set; }

        public uint DurationIn { get; set; }

        public uint DurationOut { get; set; }

        public Easing EasingIn { get; set; }

        public Easing EasingOut { get; set; }

        public bool HasBackgroundAnimation { get; set; }
    }
}
