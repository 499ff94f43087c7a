// Stand-in for UIKit and the iOS host (no iOS here). UIApplication.Main loads the app's storyboard
// (named by UIMainStoryboardFile in Info.plist), creates its initial view controller, sets its
// outlets, calls ViewDidLoad, prints each label's text as it changes and fires an action by name
// when the user types "tap <action>" ("quit" leaves).
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Foundation;

namespace UIKit
{
    public class UIView : NSObject
    {
        public string Name;
    }

    public class UILabel : UIView
    {
        string text;
        public string Text
        {
            get => text;
            set { text = value; Console.WriteLine(Name + ": " + value); }
        }
    }

    public class UIButton : UIView { }

    public class UIViewController : NSObject
    {
        public virtual void ViewDidLoad() { }
        public virtual void DidReceiveMemoryWarning() { }
    }

    public class UIApplicationDelegate : NSObject { }

    public static class UIApplication
    {
        static Type registered(Assembly app, string name) =>
            app.GetTypes().FirstOrDefault(t => t.GetCustomAttribute<RegisterAttribute>()?.Name == name)
            ?? throw new InvalidOperationException("no class registered as " + name + " in " + app.GetName().Name);

        public static UIViewController start(Assembly app)
        {
            string dir = Path.GetDirectoryName(app.Location);
            XElement plist = XDocument.Load(Path.Combine(dir, "Info.plist")).Root.Element("dict");
            string storyboard = (string)plist.Elements("key").First(k => k.Value == "UIMainStoryboardFile").ElementsAfterSelf().First();
            XDocument doc = XDocument.Load(Path.Combine(dir, storyboard + ".storyboard"));
            string initial = (string)doc.Root.Attribute("initialViewController");
            XElement scene = doc.Descendants().First(e => (string)e.Attribute("id") == initial);
            var controller = (UIViewController)Activator.CreateInstance(registered(app, (string)scene.Attribute("customClass")));
            foreach (XElement outlet in scene.Element("connections")?.Elements("outlet") ?? Enumerable.Empty<XElement>())
            {
                string property = (string)outlet.Attribute("property");
                XElement view = scene.Descendants().First(e => (string)e.Attribute("id") == (string)outlet.Attribute("destination"));
                PropertyInfo info = controller.GetType().GetProperty(property, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
                    ?? throw new InvalidOperationException("outlet " + property + " is not in " + controller.GetType().Name);
                // Only a label's text is taken from the storyboard view; its other attributes are
                // not applied, as UIKit would apply them.
                var made = (UIView)Activator.CreateInstance(info.PropertyType);
                made.Name = property;
                if (made is UILabel label) label.Text = (string)view.Attribute("text");
                info.SetValue(controller, made);
            }
            controller.ViewDidLoad();
            return controller;
        }

        // Fires the action wired to a button of the storyboard, by its selector (the colon is optional).
        public static void fire(UIViewController controller, string action)
        {
            MethodInfo method = controller.GetType().GetMethods(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
                .FirstOrDefault(m => m.GetCustomAttribute<ActionAttribute>()?.Selector.TrimEnd(':') == action.TrimEnd(':'))
                ?? throw new ArgumentException("no action " + action);
            method.Invoke(controller, new object[] { new UIButton { Name = action } });
        }

        /// <summary>
        /// principalClassName is ignored, and the delegate is created and then dropped without any
        /// of its methods being called, unlike UIKit, which builds the application object from
        /// principalClassName and sends launch messages to its delegate.
        /// </summary>
        public static void Main(string[] args, string principalClassName, string delegateClassName)
        {
            Assembly app = Assembly.GetEntryAssembly();
            Activator.CreateInstance(registered(app, delegateClassName));
            UIViewController controller = start(app);
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 2 && words[0] == "tap")
                    try { fire(controller, words[1]); }
                    catch (ArgumentException e) { Console.WriteLine(e.Message); }
                else Console.WriteLine("commands: tap <action>, quit");
            }
        }
    }
}
