/*
 * Starts UIKit with the default application class and the AppDelegate delegate.
 */
using UIKit;

namespace sample
{
	public class Application
	{
		static void Main (string[] args)
		{
			UIApplication.Main (args, null, "AppDelegate");
		}
	}
}
