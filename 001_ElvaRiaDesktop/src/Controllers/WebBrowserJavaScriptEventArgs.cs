/*
 * Event data carrying a single JavaScript message string for handlers.
 */
using System;

namespace ElvaRia.Desktop.Controllers
{
	public class WebBrowserJavaScriptEventArgs : EventArgs
	{
		public string JavaScriptMessage { get; set; }
	}
}
