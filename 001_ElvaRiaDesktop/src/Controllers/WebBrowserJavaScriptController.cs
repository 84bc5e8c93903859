using System;
using System.ComponentModel.Design;
using System.Runtime.InteropServices;
using System.Security.Permissions;

namespace ElvaRia.Desktop.Controllers
{
	/// <summary>
	/// Controller for asynchronous JavaScript interop operations with the WebBrowser component
	/// </summary>
	[PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
	[ComVisible(true)]
	public class WebBrowserJavaScriptController : IDisposable, IServiceProvider
	{
		#region Private Fields ([WebBrowserJavaScriptController])
		private bool disposed;
		private System.ComponentModel.Design.ServiceContainer services;
		#endregion

		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (!this.disposed)
			{
				try
				{
					this.services.Dispose();
				}
				catch
				{ }

				this.disposed = true;
			}
		}

		object IServiceProvider.GetService(Type serviceType)
		{
			if (this.services != null)
			{
				return this.services.GetService(serviceType);
			}

			return null;
		}

		/// <summary>
		/// Event fires when a script message has been posted from the JavaScript environment to the WebBrowser
		/// </summary>
		public event EventHandler<WebBrowserJavaScriptEventArgs> MessageReceived;

		/// <summary>
		/// Initializes a new instance of the <see cref="WebBrowserJavaScriptController"/> class.
		/// </summary>
		/// <param name="parentProvider">The parent provider.</param>
		public WebBrowserJavaScriptController(IServiceProvider parentProvider)
		{
			this.services = new ServiceContainer(parentProvider);
		}

		/// <summary>
		/// Releases unmanaged resources and performs other cleanup operations before the
		/// <see cref="WebBrowserJavaScriptController"/> is reclaimed by garbage collection.
		/// </summary>
		~WebBrowserJavaScriptController()
		{
			this.Dispose(false);
		}

		#region COM Visible Methods ([WebBrowserJavaScriptController])
		/// <summary>
		/// Receives a message from the JavaScript environment
		/// </summary>
		/// <param name="message">The message posted from the JavaScript environment</param>
		public void PostMessage(string message)
		{
			var e = new WebBrowserJavaScriptEventArgs { JavaScriptMessage = message };
			this.OnMessageReceived(e);
		}
		#endregion

		/// <summary>
		/// Raises the <see cref="MessageReceived"/> event
		/// </summary>
		/// <param name="e">The event arguments</param>
		private void OnMessageReceived(WebBrowserJavaScriptEventArgs e)
		{
			// With no subscribers, the message is dropped.
			if (this.MessageReceived != null)
			{
				this.MessageReceived(this, e);
			}
		}
	}
}
