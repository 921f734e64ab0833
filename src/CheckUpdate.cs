/*
 * Compares a remote version file with the built-in version. When the remote one is newer, it
 * downloads a fixed list of files into the application directory and starts Updater.exe. Progress
 * goes to the TextBlock handed to the constructor. CheckForUpdatesAsync is the entry point: it
 * runs the comparison, then the download. Both steps catch every exception and report it in the
 * TextBlock and on the console, so callers see no exception.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;


namespace Launcher
{
    class CheckUpdate
    {
        /// <summary>
        /// Compared against the remote text. It must parse with Version.TryParse, or the comparison
        /// falls back to plain string ordering.
        /// </summary>
        public static readonly string CurrentVersion = "0.0.4";
        private const string VersionUrl = "https://raw.githubusercontent.com/example-owner/example-repo/main/version";
        private const string UpdateFilesUrl = "https://raw.githubusercontent.com/example-owner/example-repo/main/Update/"; // Путь к файлам обновления на GitHub
        /// <summary>
        /// The async methods set this element directly, so they rely on resuming on the UI thread.
        /// Awaiting from a WPF event handler keeps that context.
        /// </summary>
        private TextBlock updateStatusTextBlock;

        public CheckUpdate(TextBlock updateStatusTextBlock)
        {
            this.updateStatusTextBlock = updateStatusTextBlock;
        }

        public async Task CheckForUpdatesAsync()
        {
            try
            {
                using (HttpClient client = new HttpClient())
                {
                    // Проверка обновлений
                    updateStatusTextBlock.Text = "Проверка обновлений...";

                    // Получаем версию с сервера
                    string latestVersion = await client.GetStringAsync(VersionUrl);

                    // Завершаем проверку
                    updateStatusTextBlock.Text = "Проверка завершена.";
                    // Trim removes surrounding whitespace, such as a trailing newline in the
                    // remote file, before parsing.
                    if (IsNewerVersion(latestVersion.Trim(), CurrentVersion))
                    {
                        await DownloadUpdateFilesAsync();
                    }
                    else
                    {
                        updateStatusTextBlock.Text = "У вас последняя версия.";
                    }
                }
            }
            catch (Exception ex)
            {
                updateStatusTextBlock.Text = "Ошибка при проверке обновлений.";
                Console.WriteLine($"Ошибка при проверке обновлений: {ex.Message}");
            }
        }


        private bool IsNewerVersion(string latestVersion, string currentVersion)
        {
            Version latest, current;
            // When both strings parse, the comparison goes component by component. For example,
            // 0.0.10 beats 0.0.4 because 10 > 4 in the third component.
            if (Version.TryParse(latestVersion, out latest) && Version.TryParse(currentVersion, out current))
            {
                return latest > current;
            }
            // Used when either string is not a valid version. This culture-sensitive string
            // comparison orders by characters, so 0.0.10 would sort before 0.0.4 ('1' < '4').
            return string.Compare(latestVersion, currentVersion) > 0;
        }

        private async Task DownloadUpdateFilesAsync()
        {
            try
            {
                // Each name is fetched from UpdateFilesUrl plus the name. It is written under the
                // same name in the application directory, replacing any existing file.
                string[] filesToDownload = { "NewLauncher.exe", "Updater.exe", "Newtonsoft.Json.dll" }; // Добавьте здесь список всех необходимых файлов

                using (HttpClient client = new HttpClient())
                {
                    foreach (string file in filesToDownload)
                    {
                        string fileUrl = UpdateFilesUrl + file;
                        string localPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file);

                        // Проверка статуса файла
                        updateStatusTextBlock.Text = $"Скачивание {file}...";

                        // Загружаем файл
                        byte[] fileBytes = await client.GetByteArrayAsync(fileUrl);
                        // Files are written one by one as they arrive. If a later download fails,
                        // the earlier files stay replaced and the remaining ones keep their old
                        // contents.
                        File.WriteAllBytes(localPath, fileBytes);
                    }
                }

                // Reached only after every file is written. The just-downloaded Updater.exe is
                // then started before the message box blocks this method until it is dismissed.
                updateStatusTextBlock.Text = "Обновление завершено. Пожалуйста, перезапустите лаунчер.";
                // Запускаем Updater.exe
                Process.Start(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Updater.exe"));

                MessageBox.Show("Обновление завершено. Пожалуйста, перезапустите лаунчер.", "Обновление завершено", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                updateStatusTextBlock.Text = "Ошибка при загрузке обновлений.";
                Console.WriteLine($"Ошибка при загрузке обновлений: {ex.Message}");
            }
        }
    }
}
