/*
 * Connects a PubnubInstance on view load and subscribes to channel "hello", with the second
 * callback showing text in angle brackets on the label; each button tap reads the label as a
 * number and publishes a message.
 */
using System;
using Foundation;
using UIKit;
using tsc;

namespace sample
{
	[Register ("ViewController")]
	public partial class ViewController : UIViewController
	{
		PubnubInstance pn;
		
		public override void ViewDidLoad ()
		{
			base.ViewDidLoad ();

			pn = new PubnubInstance("YOUR_PUBLISH_KEY", "YOUR_SUBSCRIBE_KEY");
			label1.Text = "0";
			pn.Subscribe("hello", new tscCallback(s => {Console.WriteLine(s);}), new tscCallback(s => {label1.Text = "<" + s + ">";}), new tscCallback(s => {}), new tscCallback(s => {}));
		}
		
		public override void DidReceiveMemoryWarning ()
		{
			base.DidReceiveMemoryWarning ();
			// Release any cached data, images, etc that aren't in use.
		}
		
		#region Custom actions
		
		partial void UIButton3_TouchUpInside (UIButton sender)
		{
			long messageCount = -4;

			// A failed parse sets messageCount to 0, not -4: label "<5>" gives 0, so the label
			// shows 6 and "1" is published.
			Int64.TryParse(label1.Text, out messageCount);
			label1.Text = "" + (messageCount + 6);
			pn.Publish ("hello", new PubnubMessage("" + (messageCount + 1)), new tscCallback(s => {label1.Text = "<" + s + ">";}));
		}
		
		#endregion
	}
}
