/*
 * Stores editor settings for text-box presets and stickers, saved and loaded through BBSettings
 * under a file name taken from BBConst. The constructor and Reset rebuild the non-serialized
 * lists: seven preset text-box pairs, plus sticker lists built by scanning a folder under the
 * application base directory and a folder under the custom data path. The serialized lists hold
 * sticker source paths for favourites and recents, recent font names, and StickerItem records
 * (file name, MD5 hash, origin URL) that track the files in the custom folder. AddCustomSticker
 * copies a file into the custom folder unless a record with the same length and hash already
 * exists, in which case it reuses that file. SyncCustomStickers keeps the StickerItem records
 * aligned with CustomStickerList before every duplicate lookup.
 */
using PrideVex;
using BBCustomControls;
using BBGamesRecorderCore;
using BBLogLibraryCore;
using PelnoRo.Properties;
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using System.Xml.Serialization;

namespace PelnoRo.Visual
{
    public class VisualSettings : BBSettings
    {
        /// <summary>
        /// Item1 is the full-size preset. Item2 is a clone of it with a smaller font and, for some
        /// presets, different padding, border thickness or background.
        /// </summary>
        [XmlIgnore]
        public List<Tuple<VOTextBox, VOTextBox>> DefaultTextBoxList { get; private set; }

        /// <summary>
        /// Rebuilt by scanning the default sticker folder and never serialized.
        /// </summary>
        [XmlIgnore]
        public List<VOSticker> DefaultStickerList { get; private set; }

        /// <summary>
        /// Rebuilt by scanning the custom sticker folder. Entries are matched to
        /// CustomStickerListEx records by path.
        /// </summary>
        [XmlIgnore]
        public List<VOSticker> CustomStickerList { get; private set; }

        /// <summary>
        /// Load overwrites this with the running application's version.
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        /// Holds sticker source image paths, compared by exact string equality.
        /// </summary>
        public List<string> FavouriteStickerList { get; set; }

        /// <summary>
        /// Most recent first. It holds source image paths and is pruned by UpdateRecentStickers.
        /// </summary>
        public List<string> RecentStickerList { get; set; }

        public List<string> RecentFontList { get; set; }

        /// <summary>
        /// One record per file in the custom sticker folder. A record's full path is the custom
        /// folder combined with its FileName.
        /// </summary>
        public List<StickerItem> CustomStickerListEx { get; set; }

        /// <summary>
        /// Compared against the lowercased extension, so ".PNG" is accepted.
        /// </summary>
        private static readonly string[] AllowedStickerFiles = { ".jpeg", ".jpg", ".bmp", ".png", ".gif" };

        /// <summary>
        /// Jpeg maps to ".jpg", never ".jpeg".
        /// </summary>
        private static readonly Dictionary<ImageFormat, string> AllowedStickerFormats = new Dictionary<ImageFormat, string>
        {
            { ImageFormat.Jpeg, ".jpg" },
            { ImageFormat.Bmp, ".bmp" },
            { ImageFormat.Png, ".png" },
            { ImageFormat.Gif, ".gif" },
        };

        /// <summary>
        /// Keys are lowercase file names without extension. Names that are not present yield no
        /// sound.
        /// </summary>
        private static readonly Dictionary<string, string> StickerSounds = new Dictionary<string, string>();

        /// <summary>
        /// The lists must exist before Reset runs, because Reset clears them. Construction
        /// therefore also scans both sticker folders.
        /// </summary>
        public VisualSettings()
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            DefaultTextBoxList = new List<Tuple<VOTextBox, VOTextBox>>();
            DefaultStickerList = new List<VOSticker>();
            CustomStickerList = new List<VOSticker>();
            FavouriteStickerList = new List<string>();
            RecentStickerList = new List<string>();
            RecentFontList = new List<string>();
            CustomStickerListEx = new List<StickerItem>();
            Reset();
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        /// <summary>
        /// Clearing CustomStickerListEx discards stored origin URLs while the files remain on disk.
        /// Records that SyncCustomStickers rebuilds later have no OriginUrl.
        /// </summary>
        public void Reset()
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            ResetDefaultTextBox();
            ResetDefaultStickers();
            ResetCustomStickers();
            FavouriteStickerList.Clear();
            RecentStickerList.Clear();
            RecentFontList.Clear();
            CustomStickerListEx.Clear();
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        public static bool IsStickerAllowed(string file)
        {
            // Examples: "Cat.PNG" gives ".png" and passes; "a.webp" fails; a name without an
            // extension gives "" and fails.
            var ext = Path.GetExtension(file).ToLower();
            return AllowedStickerFiles.FirstOrDefault(x => x == ext) != null;
        }

        public static bool IsStickerFormatAllowed(ImageFormat format)
        {
            // Matches by ImageFormat.Equals against the four keys, so Tiff or Icon returns false.
            return AllowedStickerFormats.Where(x => format.Equals(x.Key)).Count() > 0;
        }

        public static string GetStickerExtensionByFormat(ImageFormat format)
        {
            // Returns null for a format that is not in the table.
            return AllowedStickerFormats.Where(x => format.Equals(x.Key)).Select(x => x.Value).FirstOrDefault();
        }

        /// <summary>
        /// Clears the list and adds seven pairs. Height is NaN in every preset, so only width is
        /// given: 212 for the three plain text presets and 101 for the four boxed ones.
        /// </summary>
        public void ResetDefaultTextBox()
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            DefaultTextBoxList.Clear();
            int width = 212;
            int widthEx = 101;

            var text = new VOTextBox
            {
                Size = new Size(width, double.NaN),
                TextRtf = Resources.Add_large_text,
                VerticalAlignment = System.Windows.VerticalAlignment.Center,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                Background = Brushes.Transparent,
                Padding = new Thickness(5),
                FontFamily = "Arial",
                FontSize = 80,
                FontStyle = FontStyles.Normal,
                FontWeight = FontWeights.Bold,
                Foreground = Brushes.White
            };
            // The preview starts as a copy of the preset; only its font size changes here, from 80
            // to 28.
            var text_preview = text.Clone() as VOTextBox;
            text_preview.FontSize = 28;
            DefaultTextBoxList.Add(new Tuple<VOTextBox, VOTextBox>(text, text_preview));

            text = new VOTextBox
            {
                Size = new Size(width, double.NaN),
                TextRtf = Resources.Add_medium_text,
                VerticalAlignment = System.Windows.VerticalAlignment.Center,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                Background = Brushes.Transparent,
                Padding = new Thickness(5),
                FontFamily = "Courier New",
                FontSize = 55,
                FontStyle = FontStyles.Normal,
                FontWeight = FontWeights.Bold,
                Foreground = Brushes.White
            };
            text_preview = text.Clone() as VOTextBox;
            text_preview.FontSize = 21;
            DefaultTextBoxList.Add(new Tuple<VOTextBox, VOTextBox>(text, text_preview));

            text = new VOTextBox
            {
                Size = new Size(width, double.NaN),
                TextRtf = Resources.Add_small_text,
                VerticalAlignment = System.Windows.VerticalAlignment.Center,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                Background = Brushes.Transparent,
                Padding = new Thickness(5),
                FontFamily = "Arial",
                FontSize = 30,
                FontStyle = FontStyles.Normal,
                FontWeight = FontWeights.Bold,
                Foreground = Brushes.White
            };
            text_preview = text.Clone() as VOTextBox;
            text_preview.FontSize = 16;
            // Only this preview's bottom padding grows from 5 to 22.
            text_preview.Padding = new Thickness(5, 5, 5, 22);
            DefaultTextBoxList.Add(new Tuple<VOTextBox, VOTextBox>(text, text_preview));

            text = new VOTextBox
            {
                Size = new Size(widthEx, double.NaN),
                TextRtf = Resources.Text_in_a_Box.ToUpper(),
                VerticalAlignment = System.Windows.VerticalAlignment.Center,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                Background = new BrushConverter().ConvertFromString("#272a2d") as SolidColorBrush,
                Padding = new Thickness(5),
                FontFamily = "Arial",
                FontSize = 30,
                FontStyle = FontStyles.Normal,
                FontWeight = FontWeights.Bold,
                Foreground = Brushes.White
            };
            text_preview = text.Clone() as VOTextBox;
            text_preview.FontSize = 15;
            // The preview uses a different background from the preset.
            text_preview.Background = new BrushConverter().ConvertFromString("#4A5259") as SolidColorBrush;
            DefaultTextBoxList.Add(new Tuple<VOTextBox, VOTextBox>(text, text_preview));

            text = new VOTextBox
            {
                Size = new Size(widthEx, double.NaN),
                TextRtf = Resources.Text_in_a_Box.ToUpper(),
                VerticalAlignment = System.Windows.VerticalAlignment.Center,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                Background = new BrushConverter().ConvertFromString("#000FB484") as SolidColorBrush,
                BorderBrush = Brushes.White,
                BorderThickness = new Thickness(4),
                Padding = new Thickness(5),
                FontFamily = "Courier New",
                FontSize = 30,
                FontStyle = FontStyles.Normal,
                FontWeight = FontWeights.Bold,
                Foreground = Brushes.White
            };
            text_preview = text.Clone() as VOTextBox;
            text_preview.FontSize = 14;
            // The preview's border is thinned from 4 to 2.
            text_preview.BorderThickness = new Thickness(2);
            DefaultTextBoxList.Add(new Tuple<VOTextBox, VOTextBox>(text, text_preview));

            text = new VOTextBox
            {
                Size = new Size(widthEx, double.NaN),
                TextRtf = Resources.Text_in_a_Box,
                VerticalAlignment = System.Windows.VerticalAlignment.Center,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                Background = new BrushConverter().ConvertFromString("#e3e3e3") as SolidColorBrush,
                BorderBrush = new BrushConverter().ConvertFromString("#686868") as SolidColorBrush,
                BorderThickness = new Thickness(4),
                CornerRadius = new CornerRadius(4),
                Padding = new Thickness(5),
                FontFamily = "Georgia",
                FontSize = 40,
                FontStyle = FontStyles.Normal,
                FontWeight = FontWeights.Bold,
                Foreground = Brushes.Black
            };
            text_preview = text.Clone() as VOTextBox;
            text_preview.FontSize = 15;
            DefaultTextBoxList.Add(new Tuple<VOTextBox, VOTextBox>(text, text_preview));

            text = new VOTextBox
            {
                Size = new Size(widthEx, double.NaN),
                TextRtf = Resources.Text_in_a_Box.ToUpper(),
                VerticalAlignment = System.Windows.VerticalAlignment.Center,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                Background = new BrushConverter().ConvertFromString("#000FB484") as SolidColorBrush,
                BorderBrush = Brushes.White,
                BorderThickness = new Thickness(4),
                CornerRadius = new CornerRadius(15),
                Padding = new Thickness(5),
                FontFamily = "Arial",
                FontSize = 35,
                FontStyle = FontStyles.Normal,
                FontWeight = FontWeights.Bold,
                Foreground = Brushes.White
            };
            text_preview = text.Clone() as VOTextBox;
            text_preview.FontSize = 15;
            text_preview.BorderThickness = new Thickness(2);
            DefaultTextBoxList.Add(new Tuple<VOTextBox, VOTextBox>(text, text_preview));

            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        /// <summary>
        /// Resolved against the application base directory, so it does not depend on the current
        /// working directory.
        /// </summary>
        public static string GetDefaultStickersFolder()
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Stickers");
        }

        public void ResetDefaultStickers()
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            EnumStickerFolder(GetDefaultStickersFolder(), DefaultStickerList);
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        public static string GetCustomStickersFolder()
        {
            // Lives under the BBSettings custom data path, separate from the default folder.
            return Path.Combine(BBSettings.GetCustomDataPath(), "Stickers");
        }

        public void ResetCustomStickers()
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            EnumStickerFolder(GetCustomStickersFolder(), CustomStickerList);
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        /// <summary>
        /// Clears SourceImageFilePath first, which is why AddCustomSticker reads that path before
        /// calling this. The image comes from SideDialogStickerList.CreateDownsizedStickerImage and
        /// may be null, which callers check.
        /// </summary>
        private void SetStickerImage(VOSticker sticker, string imagePath)
        {
            sticker.SourceImageFilePath = null;
            sticker.SourceImage = SideDialogStickerList.CreateDownsizedStickerImage(imagePath);

            // Only a .gif is opened to count frames; more than one frame marks the sticker
            // animated. A decode failure is swallowed and leaves IsAnimated unchanged.
            if (Path.GetExtension(imagePath).ToLower() == ".gif")
            {
                try
                {
                    using (var gifStream = new FileStream(imagePath, FileMode.Open, FileAccess.Read))
                    {
                        var gifDecoder = new System.Windows.Media.Imaging.GifBitmapDecoder(
                            gifStream, 
                            System.Windows.Media.Imaging.BitmapCreateOptions.PreservePixelFormat, 
                            System.Windows.Media.Imaging.BitmapCacheOption.None);

                        sticker.IsAnimated = (gifDecoder.Frames.Count > 1);
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Clears the list even when the folder is missing, which leaves it empty. Any exception is
        /// logged, and stickers added before it remain in the list.
        /// </summary>
        private void EnumStickerFolder(string path, List<VOSticker> list)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");

            try
            {
                list.Clear();

                if (Directory.Exists(path))
                {
                    // Files are sorted by full path with the default string comparer, which fixes
                    // the list order.
                    foreach (var file in Directory.GetFiles(path).OrderBy(x => x))
                    {

                        // Zero-length files and extensions outside the allowed list are skipped
                        // before any image load.
                        if (new FileInfo(file).Length > 0 && IsStickerAllowed(file))
                        {
                            var sticker = new VOSticker() { Size = new Size(double.NaN, double.NaN), SoundSourcePath = GetStickerSound(file) };

                            SetStickerImage(sticker, file);

                            // A file whose image fails to load is left out of the list.
                            if (sticker.SourceImage != null)
                            {
                                list.Add(sticker);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                BBLog.Error(MethodBase.GetCurrentMethod(), "In catch block");
                BBLog.Exception(MethodBase.GetCurrentMethod(), ex);
            }

            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        public VOSticker FindCustomStickerByUrl(string url)
        {
            // Compares trimmed values without regard to case. A null url matches the first record
            // whose OriginUrl is also null.
            var item = CustomStickerListEx.FirstOrDefault(x => string.Compare(x.OriginUrl?.Trim(), url?.Trim(), true) == 0);

            if (item != null)
            {
                // Maps the record back to a loaded sticker by path. It returns null if no loaded
                // sticker has that file.
                return CustomStickerList.FirstOrDefault(
                    x => BBUtils.PathsEqual( x.GetSourceImagePath(), Path.Combine(GetCustomStickersFolder(), item.FileName) ) );
            }

            return null;
        }

        /// <summary>
        /// First drops records whose file has no loaded sticker in CustomStickerList. It then adds
        /// a record, with MD5 hash and no OriginUrl, for each loaded sticker that has none.
        /// </summary>
        private void SyncCustomStickers()
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");

            CustomStickerListEx = CustomStickerListEx
                                    .Where(x => CustomStickerList.Any( y => BBUtils.PathsEqual(y.GetSourceImagePath(), Path.Combine(GetCustomStickersFolder(), x.FileName) )))
                                    .ToList();

            foreach (var item in CustomStickerList)
            {
                var path = item.GetSourceImagePath();

                if (!CustomStickerListEx.Any(x => BBUtils.PathsEqual(path, Path.Combine(GetCustomStickersFolder(), x.FileName)) ))
                {
                    var hash = BBUtils.GetFileMD5(path);
                    var ss = new StickerItem() { FileName = Path.GetFileName(path), Hash = hash };
                    CustomStickerListEx.Add(ss);
                }
            }

            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        private StickerItem FindCustomSticker(long size, string hash)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");

            // Syncing first means every record checked below points at a file that a loaded
            // sticker uses.
            SyncCustomStickers();

            var item = CustomStickerListEx
                            .Where(x =>
                            {
                                var size1 = new FileInfo(Path.Combine(GetCustomStickersFolder(), x.FileName)).Length;
                                // A record matches only when both the file length on disk and the
                                // stored hash are equal.
                                return size == size1 && hash == x.Hash;
                            })
                            .FirstOrDefault();

            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit with {0}", item != null);
            return item;
        }

        /// <summary>
        /// Content already in the custom folder is reused rather than copied again; only its origin
        /// URL is updated. New content is copied under a free name, and the copy is removed if its
        /// image cannot be loaded.
        /// </summary>
        public void AddCustomSticker(VOSticker sticker, string originUrl)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");

            Directory.CreateDirectory(GetCustomStickersFolder());

            // Prefers the staged SourceImageFilePath, since SetStickerImage later clears it.
            var sourceFile = sticker.SourceImageFilePath ?? sticker.GetSourceImagePath();
            var hash = BBUtils.GetFileMD5(sourceFile);
            var length = new FileInfo(sourceFile).Length;
            var existSticker = FindCustomSticker(length, hash);
            var destFile = existSticker != null ?
                            Path.Combine(GetCustomStickersFolder(), existSticker.FileName) : null;
            // Stays true only when matching content already exists. In that case the sticker is
            // not added to CustomStickerList again.
            var existShared = true;

            if (existSticker == null)
            {
                existShared = false;

                var fileName = Path.GetFileName(sourceFile);
                destFile = Path.Combine(GetCustomStickersFolder(), fileName);
                int counter = 1;

                while (File.Exists(destFile))
                {
                    // Name collisions add a counter: with "cat.png" taken, it tries "cat_1.png",
                    // then "cat_2.png".
                    destFile = Path.Combine(GetCustomStickersFolder(), Path.GetFileNameWithoutExtension(fileName) + "_" + (counter++).ToString() + Path.GetExtension(fileName));
                }

                File.Copy(sourceFile, destFile);


                existSticker = new StickerItem() { FileName = Path.GetFileName(destFile), Hash = hash, OriginUrl = originUrl };
                CustomStickerListEx.Add(existSticker);
            }
            else
            {
                if (existSticker.OriginUrl != originUrl)
                {
                    existSticker.OriginUrl = originUrl;
                }
            }

            // The sticker is loaded from the file in the custom folder, not from the original
            // source.
            SetStickerImage(sticker, destFile);

            if (sticker.SourceImage != null)
            {
                if (existShared == false)
                {
                    CustomStickerList.Add(sticker);
                }

                // Runs for reused content as well, so adding a duplicate still moves it to the
                // front of the recent list.
                StickerRecentAdd(sticker);
            }
            else
            {
                if (existShared == false)
                {
                    try
                    {
                        // The record added above stays in CustomStickerListEx until the next
                        // SyncCustomStickers drops it, because no loaded sticker uses that file.
                        File.Delete(destFile);
                    }
                    catch
                    {
                    }
                }
            }

            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        /// <summary>
        /// Sends the file to the recycle bin, showing only error dialogs. Failures are logged, and
        /// both list entries are removed even when the delete fails.
        /// </summary>
        public void DeleteCustomSticker(VOSticker sticker)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");

            string path = null;

            try
            {
                path = sticker.GetSourceImagePath();

                if (File.Exists(path))
                {
                    sticker.SourceImage = null;
                    GC.Collect();
                    Microsoft.VisualBasic.FileIO.FileSystem.DeleteFile(path,
                                                Microsoft.VisualBasic.FileIO.UIOption.OnlyErrorDialogs,
                                                Microsoft.VisualBasic.FileIO.RecycleOption.SendToRecycleBin);
                }
            }
            catch (Exception ex)
            {
                BBLog.Error(MethodBase.GetCurrentMethod(), "In catch block");
                BBLog.Exception(MethodBase.GetCurrentMethod(), ex);
            }

            CustomStickerList.Remove(sticker);

            // The record is found by the path captured before the delete.
            var x1 = CustomStickerListEx.FirstOrDefault(x => BBUtils.PathsEqual(path, Path.Combine(GetCustomStickersFolder(), x.FileName)));

            if (x1 != null)
            {
                CustomStickerListEx.Remove(x1);
            }

            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        /// <summary>
        /// Toggles the sticker's source path: adds it when absent and removes it when present.
        /// </summary>
        public void StickerStarSwitch(VOSticker sticker)
        {
            var s = FavouriteStickerList.FirstOrDefault(x => x == sticker.GetSourceImagePath());
            if (s == null)
            {
                FavouriteStickerList.Add(sticker.GetSourceImagePath());
            }
            else
            {
                FavouriteStickerList.Remove(s);
            }
        }

        /// <summary>
        /// Moves the path to the front without duplicating it. UpdateRecentStickers then drops
        /// paths that no default or custom sticker has.
        /// </summary>
        public void StickerRecentAdd(VOSticker sticker)
        {
            var s = RecentStickerList.FirstOrDefault(x => x == sticker.GetSourceImagePath());

            if (s != null)
            {
                RecentStickerList.Remove(s);
            }

            RecentStickerList.Insert(0, sticker.GetSourceImagePath());

            UpdateRecentStickers();
        }

        public bool IsCustomSticker(VOSticker sticker)
        {
            // Uses exact string equality, unlike the PathsEqual comparisons used for
            // CustomStickerListEx.
            return CustomStickerList.Any(x => x.GetSourceImagePath() == sticker.GetSourceImagePath());
        }

        public bool IsGiphySticker(VOSticker sticker)
        {
            var name = Path.GetFileName(sticker.GetSourceImagePath());
            // Decided by the file name prefix alone; the check is case-sensitive.
            return name.StartsWith("FBXCustomGiphy");
        }

        public void UpdateRecentStickers()
        {
            for (int i = 0; i < RecentStickerList.Count; i++)
            {
                if (!DefaultStickerList.Any(x => x.GetSourceImagePath() == RecentStickerList[i]))
                {
                    if (!CustomStickerList.Any(x => x.GetSourceImagePath() == RecentStickerList[i]))
                    {
                        // The i-- keeps the index on the element that shifted into this slot. With
                        // [a,b,c] and b gone, i goes 1 to 0 and back to 1, so c is still checked.
                        RecentStickerList.RemoveAt(i--);
                    }
                }
            }
        }

        private string GetStickerSound(string file)
        {
            var name = Path.GetFileNameWithoutExtension(file).ToLower();
            if (!StickerSounds.ContainsKey(name))
            {
                return null;
            }
            return StickerSounds[name];
        }

        public void FontRecentAdd(string font)
        {
            // Remove does nothing when the font is absent, so each font appears once and the
            // newest is first; the list has no size limit.
            RecentFontList.Remove(font);
            RecentFontList.Insert(0, font);
        }

        public void Save()
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");

            BBSettings.Save(BBConst.EditorVisualSettingsFileName, 
                            this, 
                            (string)null /*dir*/, 
                            false);

            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        public static VisualSettings Load()
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");

            // The result is cast to VisualSettings, then Version is replaced, so a stored version
            // is not kept in memory.
            var settings = (VisualSettings)BBSettings.Load(BBConst.EditorVisualSettingsFileName, 
                                                            typeof(VisualSettings), 
                                                            (string)null /*dir*/);

            settings.Version = BBUtils.GetApplicationVersion();

            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
            return settings;
        }
    }
}
