/*
 * Builds a small MP4 made only of nested boxes, so tests can open a movie without real media data.
 * Box prefixes its content with a four-byte big-endian size and the type. Track nests the track
 * header, media header, handler and a sample table with one description and one timing entry.
 * Write joins a file-type box, a movie box holding a video and a sound track, and a zero-filled
 * data box into movie.mp4.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace BradeVan.Tests
{
    /// <summary>
    /// Writes a movie file that holds only MP4 headers: a video track of equal frames and a sound track.
    /// </summary>
    internal static class Mp4Headers
    {
        /// <summary>
        /// Big-endian, keeping only the low 32 bits of v.
        /// </summary>
        private static byte[] U32(long v) { return new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v }; }

        private static byte[] U16(int v) { return new[] { (byte)(v >> 8), (byte)v }; }

        private static byte[] Box(string type, params byte[][] content)
        {
            byte[] body = content.SelectMany(b => b).ToArray();
            // The size includes the 8 header bytes, so an empty body gives a size of 8.
            return U32(body.Length + 8).Concat(Encoding.ASCII.GetBytes(type)).Concat(body).ToArray();
        }

        private static byte[] Track(string handler, uint timescale, uint samples, uint delta, uint width, uint height, byte[] sampleEntry)
        {
            byte[] tkhd = new byte[84];
            // Width and height sit at the end of the track header in 16.16 fixed point, so 640 is
            // written as 640 << 16.
            U32(width << 16).CopyTo(tkhd, 76);
            U32(height << 16).CopyTo(tkhd, 80);
            byte[] mdhd = new byte[24];
            U32(timescale).CopyTo(mdhd, 12);
            byte[] hdlr = new byte[25];
            Encoding.ASCII.GetBytes(handler).CopyTo(hdlr, 8);
            // The time-to-sample table has a single entry: samples entries, each delta units long.
            // With timescale 1000 and delta 40, every frame lasts 40 ms.
            return Box("trak", Box("tkhd", tkhd), Box("mdia", Box("mdhd", mdhd), Box("hdlr", hdlr),
                Box("minf", Box("stbl", Box("stsd", new byte[4], U32(1), sampleEntry), Box("stts", new byte[4], U32(1), U32(samples), U32(delta))))));
        }

        /// <summary>
        /// frames at 1000 / delta fps, 640x360, and 2 channel 16 bit 48000 Hz sound.
        /// </summary>
        public static string Write(string folder, uint frames, uint delta)
        {
            // Channel count 2 and sample size 16, then the rate 48000 in 16.16 form.
            byte[] mp4a = Box("mp4a", new byte[16], U16(2), U16(16), new byte[4], U32(48000u << 16));
            byte[] movie = Box("ftyp", Encoding.ASCII.GetBytes("isom"), new byte[4])
                .Concat(Box("moov", Track("vide", 1000, frames, delta, 640, 360, Box("avc1", new byte[70])), Track("soun", 48000, 100, 1024, 0, 0, mp4a)))
                .Concat(Box("mdat", new byte[64])).ToArray();
            string path = Path.Combine(folder, "movie.mp4");
            File.WriteAllBytes(path, movie);
            return path;
        }

        public static string NewFolder()
        {
            // The trailing separator lets callers append file names by plain concatenation.
            string folder = Path.Combine(Path.GetTempPath(), "fbx-tests", Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(folder);
            return folder;
        }
    }
}
