/*
 * Carries a Google Drive file's download and browser-view links, with field names matching the
 * Drive API's JSON keys.
 */
using System.Security.Principal;
using System.Web;
using System.Windows.Forms;
using System.Windows.Threading;
using Microsoft.Win32;
using Newtonsoft.Json;

namespace PrideVex.Social
{
	// https://developers.google.com/drive/api/v3/reference/files
	public class GoogleDriveFile
	{
		public string webContentLink;
		public string webViewLink;
	}

}
