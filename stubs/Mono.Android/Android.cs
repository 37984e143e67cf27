// Stand-in for Xamarin's Mono.Android (Android.App, Android.OS, Android.Runtime, Android.Views, Android.Widget)
// and for the phone that runs the app: only the members that the app calls, plus the lifecycle calls the phone makes.
// SetContentView builds the screen from the app's own Resources/layout and Resources/values, copied beside it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
    }

    public class Activity
    {
        private static readonly XNamespace android = "http://schemas.android.com/apk/res/android";
        private readonly Dictionary<int, View> views = new Dictionary<int, View>();

        /// <summary>
        /// Empty here; Android throws SuperNotCalledException when an override of OnCreate,
        /// OnResume or OnPause skips the base call, which this stub never checks.
        /// </summary>
        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnPause()
        {
        }

        // The phone's calls, as Android's performCreate, performResume and performPause.
        public void PerformCreate(Bundle savedInstanceState) => OnCreate(savedInstanceState);

        public void PerformResume() => OnResume();

        public void PerformPause() => OnPause();

        public void SetContentView(int layoutResID)
        {
            var resource = GetType().Assembly.GetTypes().First(type => type.Name == "Resource");
            var layout = resource.GetNestedType("Layout").GetFields().First(field => (int)field.GetValue(null) == layoutResID).Name;
            var ids = resource.GetNestedType("Id");
            var folder = Path.Combine(AppContext.BaseDirectory, "Resources");
            var strings = XDocument.Load(Path.Combine(folder, "values", "Strings.xml")).Root.Elements("string");
            foreach (var element in XDocument.Load(Path.Combine(folder, "layout", layout + ".axml")).Descendants())
            {
                var id = (string)element.Attribute(android + "id");
                // Unlike Android's inflater, elements without an id get no view here.
                if (id == null)
                {
                    continue;
                }
                var view = (View)Activator.CreateInstance(Type.GetType("Android.Widget." + element.Name.LocalName));
                var text = (string)element.Attribute(android + "text");
                if (text != null && text.StartsWith("@string/"))
                {
                    text = strings.First(value => (string)value.Attribute("name") == text.Substring("@string/".Length)).Value;
                }
                if (view is TextView textView)
                {
                    textView.Text = text;
                }
                views[(int)ids.GetField(id.Substring("@+id/".Length)).GetValue(null)] = view;
            }
        }

        public T FindViewById<T>(int id) where T : View => (T)views.GetValueOrDefault(id);
    }
}

namespace Android.OS
{
    public class Bundle
    {
    }
}

namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        // Xamarin adjusts the ids of referenced libraries' resources here; this app has none.
        public static void UpdateIdValues()
        {
        }
    }
}

namespace Android.Views
{
    public class View
    {
        public event EventHandler Click;

        // The phone's tap.
        public void PerformClick() => Click?.Invoke(this, EventArgs.Empty);
    }
}

namespace Android.Widget
{
    public class TextView : View
    {
        public string Text { get; set; }
    }

    public class Button : TextView
    {
    }
}
