/*
 * Empty application delegate; Register gives it the Objective-C name AppDelegate, which Main
 * passes.
 */
using Foundation;
using UIKit;

namespace sample
{
	[Register ("AppDelegate")]
	public class AppDelegate : UIApplicationDelegate
	{
	}
}
