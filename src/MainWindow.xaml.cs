/*
 * Runs the launcher window. It shows a fixed news list sorted newest first, checks for updates on
 * load and on demand, and starts RustClient.exe from the application directory while tracking
 * whether it runs. Discord RPC is initialized in the constructor and polled every five seconds by
 * a DispatcherTimer, which also shows whether a Discord process exists. The presence is updated
 * when the game starts, and RPC is shut down on close together with the game process. The window
 * is moved by dragging with the mouse captured.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using System.Diagnostics;
using System.Collections.ObjectModel;

namespace Launcher
{
    // Структура новости
    public class NewsItem
    {
        public string ImageUrl { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// Kept as text in dd.MM.yyyy form. The constructor parses it for sorting, and any other
        /// format throws FormatException there.
        /// </summary>
        public string Date { get; set; }
    }
    public partial class MainWindow : Window
    {
        private DispatcherTimer _timer;
        /// <summary>
        /// Cursor position inside the window at mouse-down, the fixed anchor while dragging.
        /// </summary>
        private Point clickPosition;
        private bool isDragging = false;
        /// <summary>
        /// Set by StartRustClient; OnClosed kills it if it is still running.
        /// </summary>
        private Process rustProcess;
        /// <summary>
        /// Becomes true after a successful start and false again only in the process's Exited
        /// handler. StartButton_Click checks it.
        /// </summary>
        private bool isGameRunning = false; // Флаг для отслеживания состояния игры
        public ObservableCollection<NewsItem> NewsItems { get; set; }
        public MainWindow()
        {
            InitializeComponent();
            // Runs before the timer starts, so every tick's Discord_RunCallbacks comes after
            // initialization.
            InitializeDiscordRPC();
            StartStatusCheckTimer();
            UpdateStartButtonText(); // Обновление текста кнопки при запуске
            CurrentVersionTextBlock.Text = $"Текущая версия: {CheckUpdate.CurrentVersion}";
            // The update check is deferred to Loaded because a constructor cannot await.
            this.Loaded += MainWindow_Loaded;

            // Инициализация новостей
            NewsItems = new ObservableCollection<NewsItem>
            {
                new NewsItem
                {
                    ImageUrl = "https://i.imgur.com/mmjMAtf.gif", // Пример URL GIF-изображения
                    Title = "Первая новость",
                    Description = "Описание первой новости",
                    Date = "01.01.2023"
                },
                new NewsItem
                {
                    ImageUrl = "https://i.imgur.com/Ehk8S9L.jpeg", // Пример URL изображения
                    Title = "Вторая новость",
                    Description = "Описание второй новости",
                    Date = "02.01.2023"
                },
                new NewsItem
                {
                    ImageUrl = "https://i.imgur.com/KvypCFo.jpeg", // Пример URL изображения
                    Title = "Третья новость",
                    Description = "Описание третьей новости",
                    Date = "03.01.2023"
                }
            };

            // NewsItems keeps insertion order. The control gets a separate sorted copy, so later
            // changes to NewsItems do not reach the view. An item dated the 3rd of a month is
            // listed before one dated the 2nd.
            NewsItemsControl.ItemsSource = NewsItems
                .OrderByDescending(n => DateTime.ParseExact(n.Date, "dd.MM.yyyy", System.Globalization.CultureInfo.InvariantCulture))
                .ToList();
        }
        /// <summary>
        /// async void because it is an event handler. CheckForUpdatesAsync catches its own
        /// exceptions, so none escape here.
        /// </summary>
        private async void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {

            // Инициализация CheckUpdate
            var checkUpdate = new CheckUpdate(UpdateStatusTextBlock);
            await checkUpdate.CheckForUpdatesAsync();
        }
        private void InitializeDiscordRPC()
        {
            const string discordAppId = "YOUR_DISCORD_APPLICATION_ID"; // Ваш идентификатор приложения Discord

            // Passes no handler table, no automatic registration and no Steam id.
            DiscordRpc.Discord_Initialize(discordAppId, IntPtr.Zero, false, null);
        }

        private void StartStatusCheckTimer()
        {
            _timer = new DispatcherTimer();
            // Five seconds bounds how stale the Discord status text can be and sets how often
            // queued RPC callbacks are processed.
            _timer.Interval = TimeSpan.FromSeconds(5); // Интервал проверки и обновления
            _timer.Tick += CheckDiscordStatus;
            _timer.Start();
        }

        /// <summary>
        /// Runs on the UI thread as a DispatcherTimer tick, so it can set the TextBlock directly.
        /// </summary>
        private void CheckDiscordStatus(object sender, EventArgs e)
        {
            bool isDiscordRunning = IsProcessRunning("Discord");
            DiscordStatusTextBlock.Text = isDiscordRunning ? "Discord запущен" : "Discord не запущен";

            // Обновляем статус Discord
            DiscordRpc.Discord_RunCallbacks();
        }

        private bool IsProcessRunning(string processName)
        {
            // Matches the process name without the .exe extension. One or more matches counts as
            // running.
            Process[] processes = Process.GetProcessesByName(processName);
            return processes.Length > 0;
        }
        public void UpdatePresence(string state, string details)
        {
            // A fresh struct on each call, so the fields not set here go out as null or 0.
            var presence = new DiscordRpc.RichPresence();
            presence.state = state;
            presence.details = details;
            // Reset to the current Unix time on every call.
            presence.startTimestamp = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            presence.largeImageKey = "ваш_ключ_изображения"; // Ключ изображения в Discord
            presence.largeImageText = "Описание большого изображения";
            presence.smallImageKey = "ваш_ключ_изображения";
            presence.smallImageText = "Описание маленького изображения";
            presence.instance = 1;

            // Exceptions from marshaling or from loading the native library end up in an error
            // dialog, not in the caller.
            try
            {
                DiscordRpc.Discord_UpdatePresence(ref presence);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Ошибка при обновлении статуса Discord: " + ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Kills the game first, then shuts RPC down and stops the timer on the same thread, so no
        /// tick can call into the library after shutdown.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            // Закрываем RustClient при закрытии лаунчера
            if (rustProcess != null && !rustProcess.HasExited)
            {
                // Only a process this launcher started that has not yet exited is killed.
                rustProcess.Kill();
            }

            DiscordRpc.Discord_Shutdown();
            _timer.Stop();
            base.OnClosed(e);
        }


        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Application.Current.Shutdown(); // Закрытие приложения
        }

        // Обработчик нажатия кнопки "Начать"
        private void StartButton_Click(object sender, RoutedEventArgs e)
        {
            // Refuses a second launch while the flag says the game is running.
            if (!isGameRunning)
            {
                StartRustClient();
            }
            else
            {
                MessageBox.Show("Игра уже запущена.", "Информация", MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }

        // Метод для запуска RustClient.exe
        private void StartRustClient()
        {
            try
            {
                string rustClientPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "RustClient.exe");

                if (File.Exists(rustClientPath))
                {
                    // Process.Start returns as soon as the game launches. Exited fires only
                    // because EnableRaisingEvents is set, and not necessarily on the UI thread,
                    // hence Dispatcher.Invoke before touching the button.
                    rustProcess = Process.Start(rustClientPath);
                    rustProcess.EnableRaisingEvents = true;
                    rustProcess.Exited += (s, args) => Dispatcher.Invoke(() =>
                    {
                        // Игра закрыта: снова разрешаем запуск
                        isGameRunning = false;
                        UpdateStartButtonText();
                    });
                    // The flag and button text flip back only from the Exited handler wired above.
                    isGameRunning = true;
                    UpdateStartButtonText(); // Обновление текста кнопки

                    // Presence is updated only here, at launch.
                    UpdatePresence("Играет в Rust", "Присоединяйтесь к игре!"); // Обновление статуса Discord
                }
                else
                {
                    MessageBox.Show("RustClient.exe не найден в директории приложения.", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Ошибка при запуске RustClient: " + ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        // Метод для обновления текста кнопки "Начать" в зависимости от состояния игры
        private void UpdateStartButtonText()
        {
            StartButton.Content = isGameRunning ? "Игра уже запущена" : "Начать";
        }

        private async void UpdateButton_Click(object sender, RoutedEventArgs e)
        {
            // Each click builds a new CheckUpdate bound to the same status text.
            var checkUpdate = new CheckUpdate(UpdateStatusTextBlock);
            await checkUpdate.CheckForUpdatesAsync();
        }

        private void MinimizeButton_Click(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                isDragging = true;
                // Position relative to the window. Mouse.Capture keeps move events arriving even
                // when the cursor leaves the window.
                clickPosition = e.GetPosition(this);
                Mouse.Capture(this);
            }
        }

        private void Window_MouseMove(object sender, MouseEventArgs e)
        {
            if (isDragging)
            {
                Point currentPosition = e.GetPosition(this);
                // Example: grabbed at (100,20), the cursor now reads (110,25), so the window moves
                // 10 right and 5 down, which puts the cursor back at (100,20) relative to it.
                Left += currentPosition.X - clickPosition.X;
                Top += currentPosition.Y - clickPosition.Y;
            }
        }

        private void Window_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Released)
            {
                isDragging = false;
                // Releasing capture lets other elements receive mouse input again.
                Mouse.Capture(null);
            }
        }
    }
}
