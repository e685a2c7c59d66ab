/*
 * Each frame is redrawn onto a fresh bitmap of the final size, with its transforms applied, and
 * the whole gif is encoded only after the last frame. Progress is reported once per frame. Both
 * ref outputs are assigned only on success, so a stop part-way leaves them as they were.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace FBXPlayerCore
{
	public partial class TImagePropertiesCore
	{
	//-----------------------------------------------------------------------------
	// Draws every frame of the gif at the final size, opacity, rotation and flips, and encodes the
	// frames as a new gif into pFinalStream. Returns false when there is no source or the progress
	// event stops it.

	[return: MarshalAs(UnmanagedType.U1)]
	public static bool CreateFinalImageFromGifStream(Stream pSourceStream, int i32FinalFrameWidth, int i32FinalFrameHeight, double dOpacity, double dRotateDegrees, [MarshalAs(UnmanagedType.U1)] bool flipHoriz, [MarshalAs(UnmanagedType.U1)] bool flipVert, ref Stream pFinalStream, ref uint ui32FramesNumber, TProgressEvent ProgressEvent)
	{
		if(pSourceStream == null)
			return false;

		// Rewinding lets a stream that was read before still decode from its start. OnLoad decodes
		// all frames now.
		pSourceStream.Position = 0;
		GifBitmapDecoder gifDecoder = new GifBitmapDecoder(pSourceStream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad);
		GifBitmapEncoder gifEncoder = new GifBitmapEncoder();

		// Rotation and flips pivot on the output centre: for 200x100 that is (100, 50).
		double dCenterX = i32FinalFrameWidth / 2.0;
		double dCenterY = i32FinalFrameHeight / 2.0;

		for(int i = 0; i < gifDecoder.Frames.Count; i++)
		{
			DrawingVisual drawingVisual = new DrawingVisual();
			using(DrawingContext drawingContext = drawingVisual.RenderOpen())
			{
				// The transforms are pushed outermost first, so each frame is scaled into the
				// rectangle, flipped, then rotated.
				drawingContext.PushTransform(new RotateTransform(dRotateDegrees, dCenterX, dCenterY));
				drawingContext.PushTransform(new ScaleTransform(flipHoriz ? -1 : 1, flipVert ? -1 : 1, dCenterX, dCenterY));
				drawingContext.PushOpacity(dOpacity);
				drawingContext.DrawImage(gifDecoder.Frames[i], new Rect(0, 0, i32FinalFrameWidth, i32FinalFrameHeight));
			}

			// At 96 dpi one unit is one pixel, so the rectangle fills the bitmap exactly.
			RenderTargetBitmap frameBitmap = new RenderTargetBitmap(i32FinalFrameWidth, i32FinalFrameHeight, 96, 96, PixelFormats.Pbgra32);
			frameBitmap.Render(drawingVisual);
			gifEncoder.Frames.Add(BitmapFrame.Create(frameBitmap));

			// The count is 1-based: for 3 frames the calls are (1,3), (2,3), (3,3).
			if(ProgressEvent != null && !ProgressEvent((ulong)i + 1, (ulong)gifDecoder.Frames.Count))
				return false;
		}

		MemoryStream finalStream = new MemoryStream();
		gifEncoder.Save(finalStream);
		// The stream is rewound so that the caller reads it from the start.
		finalStream.Position = 0;

		pFinalStream = finalStream;
		ui32FramesNumber = (uint)gifDecoder.Frames.Count;

		return true;
	}
	}
}
