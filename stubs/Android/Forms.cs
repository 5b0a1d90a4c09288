// Stand-in for Xamarin.Forms.Platform.Android (the Forms Android platform, not to be had here):
// initialising Forms on the phone, the Forms activity and the renderer export.
using System;
using Android.Content;
using Android.OS;
using Android.Support.V7.App;
using PhoneStandIn;

namespace Xamarin.Forms.Platform.Android
{
    public static class Forms
    {
        public static void SetFlags(params string[] flags) => Device.SetFlags(flags);

        public static void Init(Context activity, Bundle bundle) => Phone.Current.InitForms();
    }

    public class FormsAppCompatActivity : AppCompatActivity
    {
        Application mApplication;

        public static int TabLayoutResource { get; set; }

        public static int ToolbarResource { get; set; }

        protected void LoadApplication(Application application)
        {
            mApplication = application;
            Phone.Current.LoadApplication(application);
        }

        /// <summary>
        /// Only Start and Resume reach the application here; the Forms activity also sends Sleep
        /// when it pauses or stops, so Application.OnSleep never runs under this stub.
        /// </summary>
        protected internal override void OnStart()
        {
            base.OnStart();
            mApplication?.SendStart();
        }

        protected internal override void OnResume()
        {
            base.OnResume();
            mApplication?.SendResume();
        }

        /// <summary>
        /// The shown page takes the back button first (a NavigationPage pops); otherwise the
        /// activity finishes.
        /// </summary>
        public override void OnBackPressed()
        {
            if (mApplication?.MainPage?.SendBackButtonPressed() != true)
                base.OnBackPressed();
        }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target)
        {
        }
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

    public interface IVisualElementRenderer
    {
        VisualElement Element { get; }

        void SetElement(VisualElement element);
    }
}
