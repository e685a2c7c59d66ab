/*
 * Wraps one entry of the manager's FBX objects list, addressed by Id, so the editor can read and
 * change it. Most properties go straight to the list or to EditorCore on every access and are not
 * cached. Only the custom-properties object, the image properties and the decoded source bitmap
 * are loaded lazily and kept until SetSourceImage, SetFinalImage or UpdateCustomProps drop them.
 * Times in seconds are turned into frame counts through EditorCore before they are stored, and the
 * frame counts are turned back into seconds when read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Media.Imaging;
using FBXPlayerCore;
using BBLogLibraryCore;
using System.Reflection;
using System.Windows.Media;

namespace PelnoRo.Visual
{
    public class VisualObject
    {
        private VisualManager visualManager;
        /// <summary>
        /// Lazily loaded cache of the custom properties; edits made through it are stored only when
        /// UpdateCustomProps runs.
        /// </summary>
        private VOBase _voBase = null;

        #region Main Props
        	/// <summary>
		/// Unique ID of the object, required by FBX List.Get/Set methods.
		/// =0 - in case of not yet added object.
		/// </summary>
		public uint Id { get; private set; }

		/// <summary>
		/// Index on the lower timeline: 
		/// 0 - top level, bigger values are for lower levels.
		/// </summary>		

		public int TimelineLevel { get; set; }
		
		
		/// <summary>
		/// Get's the Visual Object base registered custom object with properties of the desired type (bubble, image...)
		/// on FBX List
		/// </summary>
		public VOBase voBase
		{
			get
			{
				if (_voBase == null)
					{
						try
							{
								// The type requested is derived from the VOType user data stored
								// for this Id, so the loaded object matches the kind of object.
								_voBase = visualManager.FBXObjectsList.LoadCustomProperties(Id, this.ObjectType) as VOBase;
								_voBase.Owner = this;
							}
							catch (Exception ex)
							{
								// On failure the error is logged and null is returned, and because
								// the cache stays null the next access tries to load again.
								BBLog.Error(MethodInfo.GetCurrentMethod(), "Failed loading object from storage");
								BBLog.Exception(MethodInfo.GetCurrentMethod(), ex);
							}
					}
				return _voBase;
			}
		}

		/// <summary>
		/// Asks the list on each call instead of using the cached ImageProperties, so it reflects
		/// removals made after the cache was filled.
		/// </summary>
		public bool Exists => visualManager.FBXObjectsList.GetById(Id) != null;

		public TImagePropertiesCore ImageProperties
		{
			get
			{
				if (_imageProperties == null)
					{
						try
						{
							// Kept until SetSourceImage or SetFinalImage clears it, after which
							// the next access fetches a fresh entry.
							_imageProperties = visualManager.FBXObjectsList.GetById(Id);
						}
						catch (Exception ex)
						{
							BBLog.Error(MethodInfo.GetCurrentMethod(), "Failed loading properties");
							BBLog.Exception(MethodInfo.GetCurrentMethod(), ex);
						}
					}
				return _imageProperties;
			}
		}

		/// <summary>
		/// The object kind is kept as the list entry's user data and is cast to VOType on each
		/// read.
		/// </summary>
		public VOType VOType => (VOType)visualManager.FBXObjectsList.GetUserData(Id);

		public Type ObjectType =>  VOBase.GetTypeFromVOType(VOType);

		#endregion

		#region FBX Props
		/// <summary>
		/// Whether the object is visible or not.
		/// </summary>
		public bool Visible
		{
			get { return visualManager.FBXObjectsList.GetVisible(Id); }
			set { visualManager.FBXObjectsList.SetVisible(Id, value); }
		}

		/// <summary>
		/// Z-index.
		/// </summary>
		public uint Depth
		{
			get { return visualManager.FBXObjectsList.GetDepth(Id); }
			set { visualManager.FBXObjectsList.SetDepth(Id, value); }
		}

		public uint StartFrame
		{
			get { return visualManager.FBXObjectsList.GetStartFrame(Id); }
			private set { visualManager.FBXObjectsList.SetStartFrame(Id, value); }
		}

		/// <summary>
		/// Start position in seconds since the start of the video.
		/// </summary>
			public double Position => visualManager.EditorCore.GetVideoFrameTime(StartFrame);

		public uint LengthInFrames
		{
			get { return visualManager.FBXObjectsList.GetLengthInFrames(Id); }
			private set { visualManager.FBXObjectsList.SetLengthInFrames(Id, value); }
		}

		/// <summary>
		/// Duration in seconds since the start time.
		/// </summary>
		public double Duration => this.LengthInFrames == 0 ? 0 : Math.Max(0, visualManager.EditorCore.GetVideoFrameTime(StartFrame + LengthInFrames - 1, true) - visualManager.EditorCore.GetVideoFrameTime(StartFrame));

		/// <summary>
		/// Turns a fade-in in seconds into a frame count, for example with start 100, if the frame
		/// at startTime + fadeIn is 112 the result is 12, and with a length of 10 it is capped to
		/// 10. A non-positive fadeIn gives 0, and a length of 0 leaves the count uncapped.
		/// </summary>
		public static uint CalcFadeIn(VideoEditorCore editorCore, uint start, uint length, double fadeIn)
			{
				uint fadeInFrames = 0;
				if (fadeIn > 0)
					{
						var startTime = editorCore.GetVideoFrameTime(start);
						fadeInFrames = editorCore.GetVideoFrameByTime(startTime + fadeIn) - start;
						fadeInFrames = Math.Max(fadeInFrames, 1);
						if (length > 0) fadeInFrames = Math.Min(fadeInFrames, length);
					}
				return fadeInFrames;
			}

		/// <summary>
		/// With length 0 the fade is measured back from the end of the video. Otherwise, with start
		/// 100 and length 50, if the frame at endTime - fadeOut is 140 the result is 150 - 140 =
		/// 10, clamped to between 1 and length.
		/// </summary>
		public static uint CalcFadeOut(VideoEditorCore editorCore, uint start, uint length, double fadeOut)
		{
			uint fadeOutFrames = 0;
			if (fadeOut > 0)
			{
				if (length == 0)
					fadeOutFrames = editorCore.GetVideoFramesNumber() - editorCore.GetVideoFrameByTime(editorCore.VideoDuration - fadeOut);
				else
				{
					var endTime = editorCore.GetVideoFrameTime(start + length - 1, true);
					fadeOutFrames = start + length - editorCore.GetVideoFrameByTime(endTime - fadeOut);
					fadeOutFrames = Math.Min(Math.Max(fadeOutFrames, 1), length);
				}
			}
			return fadeOutFrames;
		}

		/// <summary>
		/// Only the frame count is stored, so a fade set before SetPositionAndDuration keeps its
		/// frame count and is not rescaled to the new range.
		/// </summary>
		public double FadeIn
        {
			get
            {
				var framesNumber = visualManager.FBXObjectsList.GetFadeInFrames(Id);
				var fadeIn = 0.0;
				if (framesNumber > 0)
					fadeIn = Math.Max(0, visualManager.EditorCore.GetVideoFrameTime(StartFrame + framesNumber - 1, true) - this.Position);
				return fadeIn;
            }
			set
            {
				var framesNumber = CalcFadeIn(this.visualManager.EditorCore, StartFrame, this.LengthInFrames, value);
				visualManager.FBXObjectsList.SetFadeInFrames(Id, framesNumber);
            }
        }

		public double FadeOut
		{
			get
			{
				var framesNumber = visualManager.FBXObjectsList.GetFadeOutFrames(Id);
				var fadeOut = 0.0;
				if (framesNumber > 0)
				{
					// An object with length 0 runs to the end of the video, so its fade is
					// measured against VideoDuration and the video's total frame count.
					if (this.LengthInFrames == 0)
						fadeOut = Math.Max(0, visualManager.EditorCore.VideoDuration - visualManager.EditorCore.GetVideoFrameTime(visualManager.EditorCore.GetVideoFramesNumber() - framesNumber));
					else fadeOut = Math.Max(0, (Position + Duration) - visualManager.EditorCore.GetVideoFrameTime(StartFrame + LengthInFrames - framesNumber));
				}
				return fadeOut;
			}
			set
			{
				var framesNumber = CalcFadeOut(this.visualManager.EditorCore, StartFrame, this.LengthInFrames, value);
				visualManager.FBXObjectsList.SetFadeOutFrames(Id, framesNumber);
			}
		}

		#region Object position 
		public int Left
		{
			get { return visualManager.FBXObjectsList.GetLeft(Id); }
			set { visualManager.FBXObjectsList.SetLeft(Id, value); }
		}

		public int Top
		{
			get { return visualManager.FBXObjectsList.GetTop(Id); }
			set { visualManager.FBXObjectsList.SetTop(Id, value); }
		}
		#endregion

		#region Images
		private TImagePropertiesCore _imageProperties;

		BitmapImage _sourceImage;

		//Directly used as an external image, to avoid open stream from storage when not needed.
		public BitmapSource SourceImage
		{
			// The decoded bitmap is cached, and SetSourceImage clears it but SetFinalImage does
			// not, because only the source changes there.
			get
			{
				if (_sourceImage == null)
					{
						_sourceImage = new BitmapImage();
						_sourceImage.BeginInit(); //https://msdn.microsoft.com/en-us/library/system.windows.media.imaging.bitmapimage.cacheoption(v=vs.110).aspx
						_sourceImage.CacheOption = BitmapCacheOption.OnLoad; //Load the image when begin init called, close the input stream.   
						// The stream may have been read before, so it is rewound so that decoding
						// starts at the first byte.
						this.SourceImageStream.Position = 0;
						_sourceImage.StreamSource = this.SourceImageStream;
						_sourceImage.EndInit();
					}
				return _sourceImage;
			}
		}

		public Stream SourceImageStream
		{
			get
			{
				// Reloads the stream when it is missing or can no longer be read, for example
				// after it was closed.
				if ((ImageProperties.pSourceImageStream == null) || (!ImageProperties.pSourceImageStream.CanRead))
				{
					ImageProperties.LoadSourceImage();
				}
				return ImageProperties.pSourceImageStream;
			}
		}

		public void SetSourceImage(Stream stream)
		{
			visualManager.FBXObjectsList.SaveImages(Id, stream, null);
			// Dropping both caches makes the next access fetch the new source from the list and
			// decode it again.
			_imageProperties = null;
			_sourceImage = null;
		}

		public void SetFinalImage(BitmapSource image)
		{
			visualManager.FBXObjectsList.SaveImages(Id, null, image);
			_imageProperties = null;
		}

		public BitmapSource FinalImage
		{
			get
			{
				if (ImageProperties.pFinalImage == null)
				{
					ImageProperties.LoadFinalImage();
				}
				return ImageProperties.pFinalImage;
			}
		}
		#endregion

		#endregion

		public void UpdateGifFinalImage()
			{
				// Reading voBase here loads it if it is not cached, and the size is truncated to
				// whole pixels.
				visualManager.EditorCore.UpdateFinalImageFromGifStream(visualManager.FBXObjectsList, Id, (int)voBase.Size.Width, (int)voBase.Size.Height, voBase.Opacity, voBase.Angle, voBase.FlipHoriz, voBase.FlipVert);
			}


		#region More props
		/// <summary>
		/// Converts seconds to frames and stores them. The result is FreezeFrameIntersect if the
		/// move is refused, before any state changes, and Success otherwise.
		/// </summary>
		public VisualObjectEditResult SetPositionAndDuration(double pos, double dur)
		{
			BBLog.Info(MethodInfo.GetCurrentMethod(), "Enter pos = {0}, dur = {1}", pos, dur);
			BBLog.Info(MethodInfo.GetCurrentMethod(), "this.voBase.FreezeFrames = {0}", this.voBase.FreezeFrames);
			if (this.voBase.FreezeFrames)
				{
					if (visualManager.HasFreezeFrameObjectsAt(pos, dur, this))
						{
							BBLog.Info(MethodInfo.GetCurrentMethod(), "Exit, has other object with Freeze Frames");
							return VisualObjectEditResult.FreezeFrameIntersect;
						}
				}

			//restrict duration to end of video
			dur = Math.Min(dur, visualManager.EditorCore.VideoDuration - pos);

			var framesNumber = visualManager.EditorCore.GetVideoFrameByTime(pos);
			uint lengthInFrames = 0;
			// A duration of 0 or less leaves the length at 0, which IsVisibleAtFrame treats as
			// visible to the end of the video.
			if (dur > 0)
			{
				var maxTime = visualManager.EditorCore.GetVideoFrameTime(visualManager.EditorCore.GetVideoFramesNumber() - 1);
				// A range that reaches past the time of the last frame is cut to end at the last
				// frame, with at least 1 frame.
				if (pos + dur > maxTime)
				{
					lengthInFrames = Math.Max(1, visualManager.EditorCore.GetVideoFramesNumber() - framesNumber);
				}
				else
				{
					var framesNumberEnd = visualManager.EditorCore.GetVideoFrameByTime(pos + dur + 0.001);
					// For example, a start frame of 100 and an end frame of 150 give 50 frames,
					// and the result is never less than 1.
					lengthInFrames = Math.Max(1, framesNumberEnd - framesNumber);
				}
			}

      if (this.voBase.FreezeFrames)
      {
          // Removes this object's old freeze range before the new range is frozen, so a move
          // leaves no stale freeze.
          visualManager.RemoveObjectFreezeFrames(this);
          visualManager.FBXEditorCore.FreezeFrame(framesNumber, lengthInFrames);
      }

      this.StartFrame = framesNumber;
			this.LengthInFrames = lengthInFrames;



			if (this.voBase.FreezeFrames)
			{ 
				// Runs after StartFrame and LengthInFrames are stored, so the effects are loaded
				// with the new range.
				visualManager.LoadEffects();
			}


			BBLog.Info(MethodInfo.GetCurrentMethod(), "Exit with true");
			return VisualObjectEditResult.Success;
		}

		public bool IsVisibleAtFrame(uint frame)
		{
			// For example, start 10 and length 5 make frames 10 to 14 visible, while length 0
			// makes every frame from 10 onward visible.
			return this.StartFrame <= frame &&
				(this.LengthInFrames == 0 || this.StartFrame + this.LengthInFrames > frame);
		}
		#endregion

		/// <summary>
		/// Saves the custom properties of the object to the objects list.
		/// </summary>
		public void UpdateCustomProps()
		{
			// Does nothing if voBase was never loaded. Otherwise it saves the cache and clears it,
			// so the next voBase access reloads from the list.
			if (_voBase != null)
			{
				visualManager.FBXObjectsList.SaveCustomProperties(Id, _voBase);
				_voBase = null;
			}
		}

		#region Actions

		public bool Delete()
		{
			// Removes only the list entry and leaves this wrapper's caches as they are.
			return visualManager.FBXObjectsList.RemoveById(Id);
		}

		public VisualObject(VisualManager visualManager, uint objectId)
		{
			// The constructor does not touch the list, so every lookup waits until a property is
			// first read.
			this.visualManager = visualManager;
			this.Id = objectId;
		}
		#endregion
	}
}
