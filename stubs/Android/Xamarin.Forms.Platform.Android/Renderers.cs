// Stand-in for the Xamarin.Forms Android platform: the renderer bases, which pair a Forms view with the native view that the host clicks.
using System;
using AContext = Android.Content.Context;
using AButton = Android.Widget.Button;
using AView = Android.Views.View;

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target)
            : base(handler, target)
        {
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public interface IVisualElementRenderer
    {
        VisualElement Element { get; }

        AView View { get; }

        void SetElement(VisualElement element);
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }

        public TElement NewElement { get; }
    }

    public class ViewRenderer<TView, TNativeView> : IVisualElementRenderer where TView : View where TNativeView : AView
    {
        public ViewRenderer(AContext context)
        {
            Context = context;
        }

        public ViewRenderer()
            : this(Forms.Context)
        {
        }

        public AContext Context { get; }

        public TView Element { get; private set; }

        public TNativeView Control { get; private set; }

        VisualElement IVisualElementRenderer.Element => Element;

        /// <summary>
        /// The renderer's view here is its native control, unlike Xamarin.Forms, where the renderer
        /// is itself the Android view it gives.
        /// </summary>
        AView IVisualElementRenderer.View => Control;

        public void SetElement(VisualElement element)
        {
            var oldElement = Element;
            Element = (TView)element;
            OnElementChanged(new ElementChangedEventArgs<TView>(oldElement, Element));
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TView> e)
        {
        }

        protected void SetNativeControl(TNativeView control)
        {
            // This stub only stores the control, unlike Xamarin.Forms, which also adds it to the
            // renderer as a child view.
            Control = control;
        }
    }

    public class ViewRenderer : ViewRenderer<View, AView>
    {
        public ViewRenderer(AContext context)
            : base(context)
        {
        }

        public ViewRenderer()
        {
        }
    }

    public class ButtonRenderer : ViewRenderer<Button, AButton>
    {
        public ButtonRenderer(AContext context)
            : base(context)
        {
        }

        public ButtonRenderer()
        {
        }
    }
}
