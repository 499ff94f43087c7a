// Stand-in for the Android app framework that the apps use (no Android here): Activity, Bundle,
// Button and the resource id manager. SetContentView inflates the app's Resources/layout/<name>.axml,
// naming layouts, ids and strings by the app's Resource class; a missing layout or id throws.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Android.OS
{
    public class Bundle { }
}

namespace Android.Content
{
    public class Context { }
}

namespace Android.Util
{
    public static class Log { }
}

namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        static bool done;

        // Runs the app's Resource.UpdateIdValues once, which hands the app's ids on to its libraries.
        public static void UpdateIdValues()
        {
            if (done || App.Launcher.app == null) return;
            done = true;
            App.Launcher.resource(App.Launcher.app).GetMethod("UpdateIdValues")?.Invoke(null, null);
        }
    }
}

namespace Android.Views
{
    public class View
    {
        public int Id;
        public string IdName;
        public override string ToString() => "[" + IdName + "] " + GetType().Name;
    }
}

namespace Android.Widget
{
    public class TextView : Views.View
    {
        public string Text { get; set; }
        public override string ToString() => base.ToString() + ": " + Text;
    }

    public class Button : TextView
    {
        public event EventHandler Click;
        public void PerformClick() => Click?.Invoke(this, EventArgs.Empty);
    }
}

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
        public string Icon { get; set; }
    }

    public class Activity : Content.Context
    {
        public readonly List<Views.View> Views = new List<Views.View>();

        protected virtual void OnCreate(OS.Bundle savedInstanceState) { }

        internal void create() => OnCreate(null);

        public void SetContentView(int layoutResID)
        {
            Assembly app = GetType().Assembly;
            Type resource = Launcher.resource(app);
            string name = Launcher.name(resource, "Layout", layoutResID);
            string dir = Path.Combine(Path.GetDirectoryName(app.Location), "Resources");
            string file = Path.Combine(dir, "layout", name + ".axml");
            if (!File.Exists(file)) throw new FileNotFoundException("layout " + name + " is missing", file);
            var strings = Directory.GetFiles(Path.Combine(dir, "values"), "*.xml").SelectMany(f => XDocument.Load(f).Descendants("string"))
                .ToDictionary(s => "@string/" + (string)s.Attribute("name"), s => s.Value);
            XNamespace android = "http://schemas.android.com/apk/res/android";
            Views.Clear();
            // Only elements carrying android:id become views here, in document order, and a tag
            // with no widget class here becomes a plain View. Android inflates every element of
            // the layout.
            foreach (XElement e in XDocument.Load(file).Descendants())
            {
                string id = (string)e.Attribute(android + "id");
                if (id == null) continue;
                string idName = id.Substring(id.IndexOf('/') + 1);
                FieldInfo field = resource.GetNestedType("Id")?.GetField(idName);
                if (field == null) throw new InvalidOperationException("id " + idName + " of layout " + name + " is not in " + resource.FullName + ".Id");
                Type type = typeof(Widget.TextView).Assembly.GetType("Android.Widget." + e.Name.LocalName) ?? typeof(Views.View);
                var view = (Views.View)Activator.CreateInstance(type);
                view.Id = (int)field.GetValue(null);
                view.IdName = idName;
                if (view is Widget.TextView text)
                {
                    string value = (string)e.Attribute(android + "text");
                    // An unknown @string name is kept here as literal text, while Android's build
                    // fails on an unknown resource reference.
                    text.Text = value != null && strings.ContainsKey(value) ? strings[value] : value;
                }
                Views.Add(view);
            }
        }

        public T FindViewById<T>(int id) where T : Views.View => Views.OfType<T>().FirstOrDefault(v => v.Id == id);
    }
}
