/*
 * Event argument types that carry an identifier and an optional error. The school search variant
 * adds an account name, a result list and a process-wide, increasing order number.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace ElvaRia.Desktop.Controllers
{
	internal class BaseEventArgs : EventArgs
	{
		private readonly Guid id;
		public Guid Id
		{
			get { return id; }
		}

		public Exception Error { get; set; }

		public BaseEventArgs() : base()
		{
			id = Guid.NewGuid();
		}

		public BaseEventArgs(Guid id)
		{
			this.id = id;
		}
	}

	internal class SchoolSearchEventArgs : BaseEventArgs
	{
		private static long lastOrderNumber;
		private long orderNumber;

		public string AccountName { get; set; }
		public List<SchoolSso> Result { get; set; }

		public long OrderNumber
		{
			get { return orderNumber; }
		}

		public SchoolSearchEventArgs()
		{
			// Interlocked keeps order numbers unique across threads; the first instance created
			// gets 1.
			orderNumber = Interlocked.Increment(ref lastOrderNumber);
			Result = new List<SchoolSso>();
		}
	}
}
