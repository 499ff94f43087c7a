// The Android host stand-in: loads the app assembly, creates its MainLauncher activity, calls
// OnCreate, shows the views as text and clicks a view when asked.
// Usage: Android <app.dll>, then type "click <id>" or "quit".
using System;
using System.Linq;
using System.Reflection;

namespace Android.App
{
    public static class Launcher
    {
        internal static Assembly app;

        internal static Type resource(Assembly app) =>
            app.GetTypes().FirstOrDefault(t => t.Name == "Resource" && t.GetNestedType("Layout") != null)
            ?? throw new InvalidOperationException("no Resource class in " + app.GetName().Name);

        internal static string name(Type resource, string kind, int id) =>
            resource.GetNestedType(kind)?.GetFields().FirstOrDefault(f => f.FieldType == typeof(int) && (int)f.GetValue(null) == id)?.Name
            ?? throw new InvalidOperationException("no " + kind + " with id " + id + " in " + resource.FullName);

        public static Activity start(Assembly assembly)
        {
            app = assembly;
            Runtime.ResourceIdManager.UpdateIdValues();
            Type main = assembly.GetTypes().FirstOrDefault(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true)
                ?? throw new InvalidOperationException("no MainLauncher activity in " + assembly.GetName().Name);
            var activity = (Activity)Activator.CreateInstance(main);
            // Only OnCreate runs here, with a null bundle, whereas Android goes on to call OnStart
            // and OnResume.
            activity.create();
            return activity;
        }

        public static void click(Activity activity, string id)
        {
            var view = activity.Views.FirstOrDefault(v => v.IdName == id) ?? throw new ArgumentException("no view " + id);
            (view as Widget.Button ?? throw new ArgumentException(id + " is not a button")).PerformClick();
        }

        static int Main(string[] args)
        {
            Activity activity = start(Assembly.LoadFrom(args[0]));
            string line;
            do
            {
                foreach (var view in activity.Views) Console.WriteLine(view);
                Console.Write("> ");
                line = Console.ReadLine();
                if (line == null || line.Trim() == "quit") return 0;
                string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (words.Length != 2 || words[0] != "click") { Console.WriteLine("commands: click <id>, quit"); continue; }
                try { click(activity, words[1]); }
                catch (ArgumentException e) { Console.WriteLine(e.Message); }
                catch (Exception e)
                {
                    // An exception out of the app's handler stops the app, as on a device.
                    Console.WriteLine(activity.GetType().Namespace + " has stopped: " + e);
                    return 1;
                }
            } while (true);
        }
    }
}
