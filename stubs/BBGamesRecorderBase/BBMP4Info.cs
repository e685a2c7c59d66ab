// Stand-in for the MP4 reader of BBGamesRecorderBase.dll (native, not available). It reads the
// duration, the video size and the frame rate from the file's header boxes (mvhd, tkhd, mdhd, stts);
// null when the file can not be read.
using System;
using System.IO;
using System.Reflection;
using System.Text;
using BBLogLibraryCore;

namespace BBGamesRecorderCore
{
  public class BBMP4Info
  {
    /// <summary>Seconds.</summary>
    public double Duration { get; private set; }
    public uint Width { get; private set; }
    public uint Height { get; private set; }
    public double FPS { get; private set; }

    private uint trackWidth;
    private uint trackHeight;
    private uint trackTimescale;

    public static BBMP4Info GetInfo(string path)
    {
      try
      {
        using (BinaryReader r = new BinaryReader(File.OpenRead(path)))
        {
          BBMP4Info info = new BBMP4Info();
          info.ReadBoxes(r, r.BaseStream.Length);
          return info.Duration > 0 ? info : null;
        }
      }
      catch (Exception ex)
      {
        BBLog.Error(MethodBase.GetCurrentMethod(), "Failed reading {0}", path);
        BBLog.Exception(MethodBase.GetCurrentMethod(), ex);
        return null;
      }
    }

    private void ReadBoxes(BinaryReader r, long end)
    {
      while (r.BaseStream.Position + 8 <= end)
      {
        long start = r.BaseStream.Position;
        long size = ReadUInt32(r);
        string type = Encoding.ASCII.GetString(r.ReadBytes(4));
        if (size == 1)
        {
          size = (long)ReadUInt64(r);
        }
        else if (size == 0)
        {
          size = end - start;
        }
        switch (type)
        {
          case "moov":
          case "mdia":
          case "minf":
          case "stbl":
            ReadBoxes(r, start + size);
            break;
          case "trak":
            trackWidth = trackHeight = trackTimescale = 0;
            ReadBoxes(r, start + size);
            break;
          case "mvhd":
            {
              bool v1 = r.ReadByte() == 1;
              r.ReadBytes(3 + (v1 ? 16 : 8));
              uint timescale = ReadUInt32(r);
              ulong duration = v1 ? ReadUInt64(r) : ReadUInt32(r);
              Duration = timescale > 0 ? (double)duration / timescale : 0;
            }
            break;
          case "tkhd":
            {
              bool v1 = r.ReadByte() == 1;
              r.ReadBytes(3 + (v1 ? 32 : 20) + 52);
              trackWidth = ReadUInt32(r) >> 16;
              trackHeight = ReadUInt32(r) >> 16;
            }
            break;
          case "mdhd":
            {
              bool v1 = r.ReadByte() == 1;
              r.ReadBytes(3 + (v1 ? 16 : 8));
              trackTimescale = ReadUInt32(r);
            }
            break;
          case "stts":
            {
              r.ReadBytes(4);
              uint entries = ReadUInt32(r);
              if (entries > 0 && trackWidth > 0 && Width == 0)
              {
                ReadUInt32(r);
                uint delta = ReadUInt32(r);
                Width = trackWidth;
                Height = trackHeight;
                FPS = delta > 0 ? (double)trackTimescale / delta : 0;
              }
            }
            break;
        }
        r.BaseStream.Position = start + size;
      }
    }

    private static uint ReadUInt32(BinaryReader r)
    {
      byte[] b = r.ReadBytes(4);
      return (uint)(b[0] << 24 | b[1] << 16 | b[2] << 8 | b[3]);
    }

    private static ulong ReadUInt64(BinaryReader r)
    {
      return (ulong)ReadUInt32(r) << 32 | ReadUInt32(r);
    }
  }
}
