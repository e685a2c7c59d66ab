/*
 * Declares plain data carriers for the video editor: routed event arguments holding a kind, a
 * result and free-form data, plus bundles for output path updates, MP4, GIF and screenshot export
 * options, and newly created recordings. None of these types does more than store values.
 */
namespace PelnoRo
{
	using System.Windows;
	using System.Windows.Controls;
    using System.IO.Compression;
    using System.Windows.Media.Animation;

    using BBGamesRecorderCore;
    using BBCustomControls;
    using BBLogLibraryCore;


    public class VideoEditorEventArgs : RoutedEventArgs
    {
        public VideoEditorEventKind Kind { get; private set; }
        public bool Result { get; set; }
        public object Data { get; set; }

        public VideoEditorEventArgs(RoutedEvent id, VideoEditorEventKind kind, object data = null)
            : base(id)
        {
            this.Kind = kind;
			// Result starts true, so when no handler touches it the outcome reads as success.
			this.Result = true; //default value
            this.Data = data;
        }
    }

    public class UpdateOutFilePathData
    {
        public BBRecordingInfo RecInfo;
        public string NewPath;
    }

    public class VideoEditorExportMP4Options
	{
		public uint Width, Height;
		public int Quality;
		public int FPS;
	}

	public class VideoEditorExportGIFOptions
	{
		public uint Width, Height;
		public int FPS;
		public bool Loop;
	}

	public class VideoEditorExportScreenshotOptions
	{
		public VideoEditorExportScreenshotFormat Format;
		public double Quality;
	}

	public class NewRecordingInfo
    {
		public BBRecordingInfo RecInfo;
		public EditStatCreateAction CreatedBy;
		public BBMP4Info MP4Info;

        public NewRecordingInfo()
        {
		}
	}
}
