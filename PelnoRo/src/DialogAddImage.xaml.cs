/*
 * Runs a modal dialog that yields one temporary image file, either downloaded from a URL or picked
 * from disk, keeping allowed formats as they are and re-encoding others to PNG. The static
 * ShowDialog builds the window and hands back loadedFileName only when the dialog ends with OK. A
 * disk pick is copied to a temp file at once and held in loadedPCFileName. In web mode, OK starts
 * a background download whose result is posted back to the UI thread before the dialog closes. The
 * single cancelToken is tripped by Cancel and by closing, and temp files that are not handed out
 * are deleted along the way.
 */
using PrideVex;
using BBLogLibraryCore;
using PelnoRo.Visual;
using Microsoft.Win32;
using System;
using System.Drawing;
using System.IO;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace PelnoRo
{
    /// <summary>
    /// Interaction logic for DialogAddImage.xaml
    /// </summary>
    public partial class DialogAddImage : Syncfusion.Windows.Shared.ChromelessWindow
    {
        /// <summary>
        /// One source per dialog, created in the constructor and never replaced; Cancel or closing
        /// the window trips it to stop a running web download.
        /// </summary>
        CancellationTokenSource cancelToken;
        /// <summary>
        /// Path handed back by ShowDialog. It is set only right before DialogResult becomes true,
        /// from either the download result or loadedPCFileName.
        /// </summary>
        string loadedFileName;
        /// <summary>
        /// Temp copy from the latest successful disk pick. It is deleted when a newer pick
        /// succeeds, when a download wins, or when the dialog closes without OK.
        /// </summary>
        string loadedPCFileName;

        #region Properties

        /// <summary>
        /// Defaults to true. btnOk_Click tests it before IsPCImageLoaded, so while it is true OK
        /// always starts a download, even if a disk image is loaded.
        /// </summary>
        public static readonly DependencyProperty IsWebModeProperty = DependencyProperty.Register("IsWebMode", typeof(bool), typeof(DialogAddImage), new PropertyMetadata(true));

        public bool IsWebMode
        {
            get { return (bool)GetValue(IsWebModeProperty); }
            set { SetValue(IsWebModeProperty, value); }
        }

        public static readonly DependencyProperty IsPCModeProperty = DependencyProperty.Register("IsPCMode", typeof(bool), typeof(DialogAddImage), new PropertyMetadata(false));

        public bool IsPCMode
        {
            get { return (bool)GetValue(IsPCModeProperty); }
            set { SetValue(IsPCModeProperty, value); }
        }

        /// <summary>
        /// Set by edtImageUrl_TextChanged; it is true for any non-blank text, so it does not mean
        /// the form of the URL was checked.
        /// </summary>
        public static readonly DependencyProperty IsWebUrlCorrectProperty = DependencyProperty.Register("IsWebUrlCorrect", typeof(bool), typeof(DialogAddImage), new PropertyMetadata(false));

        public bool IsWebUrlCorrect
        {
            get { return (bool)GetValue(IsWebUrlCorrectProperty); }
            set { SetValue(IsWebUrlCorrectProperty, value); }
        }

        /// <summary>
        /// Raised when a download starts and cleared on the UI thread once the download task ends,
        /// whether it succeeded, failed or was cancelled.
        /// </summary>
        public static readonly DependencyProperty IsImageLoadingProperty = DependencyProperty.Register("IsImageLoading", typeof(bool), typeof(DialogAddImage), new PropertyMetadata(false));

        public bool IsImageLoading
        {
            get { return (bool)GetValue(IsImageLoadingProperty); }
            set { SetValue(IsImageLoadingProperty, value); }
        }

        /// <summary>
        /// Set true after the first successful disk pick and not reset here, so a later failed pick
        /// leaves the earlier file usable.
        /// </summary>
        public static readonly DependencyProperty IsPCImageLoadedProperty = DependencyProperty.Register("IsPCImageLoaded", typeof(bool), typeof(DialogAddImage), new PropertyMetadata(false));

        public bool IsPCImageLoaded
        {
            get { return (bool)GetValue(IsPCImageLoadedProperty); }
            set { SetValue(IsPCImageLoadedProperty, value); }
        }
        #endregion Properties

        public DialogAddImage()
        {
            InitializeComponent();

            AllowsTransparency = true;

            Owner = Application.Current.MainWindow;

            cancelToken = new CancellationTokenSource();
        }

        /// <summary>
        /// The token source is disposed at finalization rather than on close, so a download
        /// continuation that runs after the window has closed can still read cancelToken.
        /// </summary>
        ~DialogAddImage()
        {
            cancelToken.Dispose();
        }

        #region Dialog Show

        /// <summary>
        /// Blocks until the dialog closes and returns true with fileName set only on OK. In that
        /// case the temp file stays on disk for the caller, because Closed deletes files only when
        /// DialogResult is false.
        /// </summary>
        public static bool ShowDialog(out string fileName)
        {
            fileName = null;

            DialogAddImage dialog = new DialogAddImage();

            bool? result = dialog.ShowDialog();

            if (result == true)
            {
                fileName = dialog.loadedFileName;

                return true;
            }

            return false;
        }

        /// <summary>
        /// Runs after every close, whether by OK, Cancel or the window frame. A modal window closed
        /// without setting DialogResult reports false here, so the disk copy is cleaned up then
        /// too.
        /// </summary>
        private void ChromelessWindow_Closed(object sender, EventArgs e)
        {
            // Stop a running web download, if any
            cancelToken.Cancel();

            // При ОК файл будет использован, тут нужно просто чистить временные файлы
            if (DialogResult == false)
            {
                // Удаление временного файла, загруженного с ПК (в случае удачной загрузки, он не удалится в процессе работы)
                DeleteLoadedPCFile();
            }
        }
        #endregion Dialog Show

        #region Loading Images

        /// <summary> Загружает изображение по URL и возвращает временный файл с ним </summary>
        private async Task<string> LoadImageFromWeb(string url)
        {
            // Runs on the thread pool with cancelToken.Token, so a source cancelled before the
            // work starts yields a cancelled task without running it. Returns the final temp path,
            // or null after any failure other than cancellation; such failures are logged.
            return await Task.Run(() =>
                {
                    string tempFile = null;

                    try
                    {
                        // Создание временного файла (без расширения)
                        tempFile = BBUtils.GetTempFile("image.dat");

                        // Загрузка изображения из web
                        using (FileStream fileStream = File.Open(tempFile, FileMode.OpenOrCreate, FileAccess.ReadWrite))
                        {
                            HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(url);

                            using (Stream httpResponse = httpWebRequest.GetResponse().GetResponseStream())
                            {
                                const int BUFFER_SIZE = 4096;

                                byte[] buffer = new byte[BUFFER_SIZE];

                                int bytesRead = 0;

                                do
                                {
                                    // Each pass copies up to 4096 bytes and then checks for
                                    // cancellation, so Cancel takes effect within one chunk. The
                                    // final Read returns 0, writes nothing and ends the loop.
                                    bytesRead = httpResponse.Read(buffer, 0, BUFFER_SIZE);

                                    fileStream.Write(buffer, 0, bytesRead);

                                    cancelToken.Token.ThrowIfCancellationRequested();
                                }
                                while (bytesRead > 0);
                            }
                        }

                        // Проверка формата изображения
                        string imageFileName = null;

                        // Opening the download as a Bitmap is what rejects non-image data: the
                        // constructor throws, the catch logs it, and the method returns null.
                        using (Bitmap img = new Bitmap(tempFile))
                        {
                            // Allowed formats are copied byte for byte under an extension matching
                            // their format; any other image that decodes is re-encoded as PNG.
                            if (VisualSettings.IsStickerFormatAllowed(img.RawFormat))
                            {
                                // Оставляем исходный формат
                                imageFileName = BBUtils.GetTempFile("WebImage" + VisualSettings.GetStickerExtensionByFormat(img.RawFormat));

                                File.Copy(tempFile, imageFileName, true);
                            }
                            else
                            {
                                // Изменяем формат на PNG
                                imageFileName = BBUtils.GetTempFile("WebImage.png");

                                img.Save(imageFileName, System.Drawing.Imaging.ImageFormat.Png);
                            }
                        }

                        // Удаление временного файла
                        if (File.Exists(tempFile))
                        {
                            File.Delete(tempFile);
                        }

                        return imageFileName;
                    }
                    catch (Exception ex)
                    {
                        // При отмене, пробрасываем исключение
                        if (ex is OperationCanceledException)
                        {
                            // Rethrown so that the exception, tied to the same token given to
                            // Task.Run, marks the task Canceled instead of returning null. This
                            // lets btnOk_Click tell a cancel from a failure.
                            throw;
                        }

                        BBLog.Exception(MethodInfo.GetCurrentMethod(), ex);
                    }

                    // Удаление временного файла
                    if (File.Exists(tempFile))
                    {
                        File.Delete(tempFile);
                    }

                    return null;
                }, cancelToken.Token
            );
        }

        /// <summary>
        /// Returns a temp copy of the picked file, or null if the user backs out or loading fails;
        /// lblPCStatus is updated on both success and failure. The temp name keeps the picked name
        /// with the extension swapped. For example, if photo.bmp is not an allowed format, the name
        /// passed to GetTempFile is photo.png.
        /// </summary>
        private string LoadImageFromPC()
        {
            // Создание диалогового окна
            OpenFileDialog loadPCFileDialog = new OpenFileDialog();

            loadPCFileDialog.Title = Properties.Resources.Open_File;

            loadPCFileDialog.Filter = Properties.Resources.Dialog_image_filter;

            loadPCFileDialog.Multiselect = false;

            // Результат работы диалогового окна (Пользователь выбрал файл и нажал "Ok" в диалоге?)
            bool? openResult = loadPCFileDialog.ShowDialog();

            if (openResult == true)
            {
                try
                {
                    string tempFile = null;

                    string fileName = Path.GetFileName(loadPCFileDialog.FileName);

                    // Загрузка изображения

                    using (Bitmap img = new Bitmap(loadPCFileDialog.FileName))
                    {
                        if (VisualSettings.IsStickerFormatAllowed(img.RawFormat))
                        {
                            // Оставляем исходный формат
                            tempFile = BBUtils.GetTempFile(Path.ChangeExtension(fileName, VisualSettings.GetStickerExtensionByFormat(img.RawFormat)));

                            File.Copy(loadPCFileDialog.FileName, tempFile, true);
                        }
                        else
                        {
                            // Изменяем формат на PNG
                            tempFile = BBUtils.GetTempFile(Path.ChangeExtension(fileName, ".png"));

                            img.Save(tempFile, System.Drawing.Imaging.ImageFormat.Png);
                        }
                    }

                    // Отображение фактического имени файла с ПК (нужно в основном для режима без расширения)
                    lblPCStatus.Text = fileName;

                    return tempFile;

                }
                catch (Exception ex)
                {
                    BBLog.Exception(MethodInfo.GetCurrentMethod(), ex);

                    // Сообщение о неудаче
                    lblPCStatus.Text = Properties.Resources.Failed_loading_image;
                }
            }

            return null;
        }

        /// <summary>
        /// File.Exists returns false for a null path, so this does nothing before any disk pick has
        /// succeeded.
        /// </summary>
        private void DeleteLoadedPCFile()
        {
            // Удаление временного файла, если он есть
            if (File.Exists(loadedPCFileName))
            {
                File.Delete(loadedPCFileName);
            }
        }

        #endregion Loading Images


        /// <summary>
        /// In web mode this starts the download and returns at once; the dialog closes later from
        /// the continuation. Otherwise it closes with the disk copy, but only if one has loaded;
        /// with neither, the click does nothing.
        /// </summary>
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            if (IsWebMode == true)
            {
                IsImageLoading = true;

                // The continuation runs on a thread-pool thread whatever the task's outcome, so
                // all UI and field work is posted back through the Dispatcher.
                LoadImageFromWeb(edtImageUrl.Text).ContinueWith
                (
                    task =>
                    {
                        Dispatcher.BeginInvoke(new Action(() => 
                        {
							IsImageLoading = false;

							// Result is read only for a task that was not cancelled, because
							// reading it on a cancelled task would throw. A non-null result after
							// cancellation was requested means the window closed while the last
							// chunk finished, so that file is deleted instead of kept.
							if (task.IsCanceled == false)
							{
								// Если при загрузке произошла ошибка (например, в ссылке недопустимые символы), то результат равен null (при отмене не так)
								if (task.Result == null)
								{
									// Отображение сообщения о неудачной загрузке
									lblWebStatus.Text = Properties.Resources.Image_not_found;
								}
								else if (cancelToken.IsCancellationRequested)
								{
									// The window is already closed, so the downloaded file is not needed
									File.Delete(task.Result);
								}
								else
								{
									// Удаление временного файла, загруженного с ПК
									DeleteLoadedPCFile();

									// Запомненный файл
									loadedFileName = task.Result;

									// Закрываем с ОК
									DialogResult = true;
								}
							}
                        }), System.Windows.Threading.DispatcherPriority.Background);
                    }
                );
            }
            else if (IsPCImageLoaded == true)
            {
                // Запомненный файл
                loadedFileName = loadedPCFileName;

                // Закрываем с ОК
                DialogResult = true;
            }
        }


        /// <summary>
        /// The old disk copy is deleted only after a new pick succeeds, so a cancelled or failed
        /// pick keeps the earlier file.
        /// </summary>
        private void btnOpenFile_Click(object sender, RoutedEventArgs e)
        {
            string fileName = LoadImageFromPC();

            if (fileName != null)
            {
                // Удаление старого файла, загруженного с ПК
                DeleteLoadedPCFile();

                loadedPCFileName = fileName;

                IsPCImageLoaded = true;
            }
        }

        /// <summary>
        /// Setting DialogResult closes the window, which raises Closed. Closed cancels the source a
        /// second time, which has no further effect, and deletes the disk copy.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Останавливаем процесс загрузки, если производится
            cancelToken.Cancel();

            DialogResult = false;
        }

        /// <summary>
        /// Enter acts like clicking OK only when the button is enabled. The null sender and
        /// arguments are fine because btnOk_Click reads neither.
        /// </summary>
        private void edtImageUrl_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Эмуляция нажатия кнопки по Enter в текстовом поле
            if (e.Key == System.Windows.Input.Key.Return)
            {
                if (btnOk.IsEnabled == true)
                {
                    btnOk_Click(null, null);
                }
            }
        }

        private void edtImageUrl_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Строка на непустоту
            IsWebUrlCorrect = (string.IsNullOrWhiteSpace(edtImageUrl.Text) == false);
        }
    }
}
