// Stand-in for the Android platform (Android.Views, Android.Widget): native views, which the host clicks.
using Android.Content;

namespace Android.Views
{
    public class View : Java.Lang.Object
    {
        private IOnClickListener onClickListener;

        public View(Context context)
        {
            Context = context;
        }

        public Context Context { get; }

        public TextAlignment TextAlignment { get; set; }

        public void SetOnClickListener(IOnClickListener l)
        {
            onClickListener = l;
        }

        /// <summary>
        /// What a finger on the view does: true when a listener got the click.
        /// </summary>
        public virtual bool PerformClick()
        {
            onClickListener?.OnClick(this);
            return onClickListener != null;
        }

        public interface IOnClickListener
        {
            void OnClick(View v);
        }
    }

    public enum TextAlignment
    {
        Inherit = 0,
        Center = 4
    }
}

namespace Android.Widget
{
    public class Button : Android.Views.View
    {
        public Button(Context context)
            : base(context)
        {
        }
    }
}
