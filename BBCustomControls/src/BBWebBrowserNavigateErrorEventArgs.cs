/*
 * Carries the details of a failed navigation, namely a URL, a frame, a status code and a cancel
 * flag, to the handlers of a navigation error event. The constructor sets each value, and every
 * one of them, Cancel included, can be changed afterwards through its settable property.
 */
using System;

namespace BBCustomControls
{
	public class BBWebBrowserNavigateErrorEventArgs : EventArgs
	{
		private string urlValue;
		private string frameValue;
		private int statusCodeValue;
		private bool cancelValue;
		#region Constructors

		public BBWebBrowserNavigateErrorEventArgs(string url, string frame, int statusCode, bool cancel)
		{
			this.urlValue = url;
			this.frameValue = frame;
			this.statusCodeValue = statusCode;
			this.cancelValue = cancel;
		}
		#endregion Constructors

		#region Public Properties

		public string Url
		{
			get { return this.urlValue; }
			set { this.urlValue = value; }
		}

		public string Frame
		{
			get { return this.frameValue; }
			set { this.frameValue = value; }
		}

		public int StatusCode
		{
			get { return this.statusCodeValue; }
			set { this.statusCodeValue = value; }
		}

		public bool Cancel
		{
			get { return this.cancelValue; }
			set { this.cancelValue = value; }
		}
		#endregion Public Properties
	}
}
