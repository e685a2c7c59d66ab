// Stand-in for XamlAnimatedGif.AnimationBehavior (the XamlAnimatedGif library, not served as a package here): the
// attached property SourceStream decodes a GIF stream and plays its frames, composed in order, in an Image.
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace XamlAnimatedGif
{
    /// <summary>
    /// Attached behaviour that animates a GIF in an Image.
    /// </summary>
    public static class AnimationBehavior
    {
        public static readonly DependencyProperty SourceStreamProperty = DependencyProperty.RegisterAttached("SourceStream", typeof(Stream),
            typeof(AnimationBehavior), new PropertyMetadata(null, OnSourceStreamChanged));

        public static Stream GetSourceStream(DependencyObject obj)
        {
            return (Stream)obj.GetValue(SourceStreamProperty);
        }

        public static void SetSourceStream(DependencyObject obj, Stream value)
        {
            obj.SetValue(SourceStreamProperty, value);
        }

        private static void OnSourceStreamChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var image = d as Image;
            if (image == null)
                return;
            image.BeginAnimation(Image.SourceProperty, null);
            image.Source = null;
            var stream = e.NewValue as Stream;
            if (stream == null)
                return;

            GifBitmapDecoder decoder;
            try
            {
                decoder = new GifBitmapDecoder(stream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad);
            }
            catch (Exception)
            {
                // Not a GIF: like the library, the image stays empty.
                return;
            }
            if (decoder.Frames.Count == 0)
                return;
            if (decoder.Frames.Count == 1)
            {
                image.Source = decoder.Frames[0];
                return;
            }

            // Each GIF frame covers part of the canvas; frames are drawn over the previous picture, and a frame with
            // disposal 2 clears its area before the next one.
            int width = GetShort(decoder.Metadata, "/logscrdesc/Width", decoder.Frames[0].PixelWidth);
            int height = GetShort(decoder.Metadata, "/logscrdesc/Height", decoder.Frames[0].PixelHeight);
            var animation = new ObjectAnimationUsingKeyFrames { RepeatBehavior = RepeatBehavior.Forever };
            BitmapSource previous = null;
            TimeSpan time = TimeSpan.Zero;
            foreach (var frame in decoder.Frames)
            {
                var meta = frame.Metadata as BitmapMetadata;
                var rect = new Rect(GetShort(meta, "/imgdesc/Left", 0), GetShort(meta, "/imgdesc/Top", 0), frame.PixelWidth, frame.PixelHeight);
                var visual = new DrawingVisual();
                using (var dc = visual.RenderOpen())
                {
                    if (previous != null)
                        dc.DrawImage(previous, new Rect(0, 0, width, height));
                    dc.DrawImage(frame, rect);
                }
                var composed = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);
                composed.Render(visual);
                composed.Freeze();
                animation.KeyFrames.Add(new DiscreteObjectKeyFrame(composed, KeyTime.FromTimeSpan(time)));

                previous = composed;
                if (GetShort(meta, "/grctlext/Disposal", 0) == 2)
                {
                    var cleared = new DrawingVisual();
                    using (var dc = cleared.RenderOpen())
                    {
                        dc.PushClip(new CombinedGeometry(GeometryCombineMode.Exclude, new RectangleGeometry(new Rect(0, 0, width, height)), new RectangleGeometry(rect)));
                        dc.DrawImage(composed, new Rect(0, 0, width, height));
                    }
                    var next = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);
                    next.Render(cleared);
                    next.Freeze();
                    previous = next;
                }
                // The delay is stored in hundredths of a second; browsers show 0 or 1 as 0.1 s.
                int delay = GetShort(meta, "/grctlext/Delay", 10);
                time += TimeSpan.FromMilliseconds((delay <= 1 ? 10 : delay) * 10);
            }
            animation.Duration = time;
            image.BeginAnimation(Image.SourceProperty, animation);
        }

        private static int GetShort(BitmapMetadata meta, string query, int defaultValue)
        {
            try
            {
                if (meta != null && meta.ContainsQuery(query))
                    return Convert.ToInt32(meta.GetQuery(query));
            }
            catch (NotSupportedException) { }
            return defaultValue;
        }
    }
}
