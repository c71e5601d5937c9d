/*
 * Shows the running install or restore and its outcome. The two workers live on the shared
 * Configuration, and the constructor wires both to the same progress and completion handlers.
 * OnLoaded starts the worker that matches the window's mode, but only when the window flags that
 * it is navigating here. Progress reports add bold step headings, plain sub-step lines and orange
 * warnings to a scrolling stack, each only when its text differs from the last one shown. The
 * completion handler writes the outcome and sets flags on InstallingContent, which is the page's
 * DataContext.
 */
using TelsaTra.Controller;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using static TelsaTra.Controller.Configuration;

namespace TelsaTra.Pages {
    /// <summary>
    /// Interaction logic for InstallingPage.xaml
    /// </summary>
    public partial class Installing : UserControl {

        private Configuration config;
        /// <summary>
        /// Also the DataContext, so its change notifications reach any bindings on this page.
        /// </summary>
        private InstallingContent content;

        /// <summary>
        /// Last major step, minor step and warning shown; progress reports only add output when one
        /// of these changes.
        /// </summary>
        private string currentStepMajor;
        private string currentStepMinor;
        private bool installationSuccessful;
        private string lastWarning;
        private MainWindow window;

        public Installing() {
            config = Configuration.Instance;
            // Install and restore share these handlers; only the wording, chosen from CurrentMode,
            // differs between the two.
            config.InstallWorker.ProgressChanged += new ProgressChangedEventHandler(installWorkerProgressChanged);
            config.InstallWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(installWorkerCompleted);
            config.RestoreWorker.ProgressChanged += new ProgressChangedEventHandler(installWorkerProgressChanged);
            config.RestoreWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(installWorkerCompleted);

            DataContext = content = new InstallingContent();
            Loaded += OnLoaded;
            InitializeComponent();
        }

        public void AddTextBlockToOutput(TextBlock textBlock) {
            Stack_Output.Children.Add(textBlock);
            // Scrolls after every added line so the newest output stays visible.
            Scroll_Output.ScrollToBottom();
        }

        public void OutputBoldLine(string text) {
            TextBlock textBlock = TextBlockFromString(text);
            textBlock.FontWeight = FontWeights.Bold;
            AddTextBlockToOutput(textBlock);
        }

        public void OutputLine(string text) {
            AddTextBlockToOutput(TextBlockFromString(text));
        }

        public void OutputOrangeLine(string text) {
            TextBlock textBlock = TextBlockFromString(text);
            textBlock.Foreground = Brushes.Orange;
            AddTextBlockToOutput(textBlock);
        }

        public void OutputRedLine(string text) {
            TextBlock textBlock = TextBlockFromString(text);
            textBlock.Foreground = Brushes.Red;
            AddTextBlockToOutput(textBlock);
        }

        public TextBlock TextBlockFromString(string text) {
            TextBlock textBlock = new TextBlock();
            textBlock.Text = text;
            // Long messages wrap within the output area.
            textBlock.TextWrapping = TextWrapping.WrapWithOverflow;
            return textBlock;
        }

        #region Event
        private void Button_Back_Click(object sender, RoutedEventArgs e) {
            // Resets the progress display and clears the output before going back, so a later run
            // starts with an empty log.
            content.Failure = false;
            content.PercentageComplete = 0;
            Stack_Output.Children.Clear();
            window.RestorePreviousLinks();
            window.NavigateToPreviousPage();
        }

        private void Button_Finish_Click(object sender, RoutedEventArgs e) {
            // The browser is opened only after a successful run that was not a restore; the
            // address is built from the new application's port number and path.
            if (installationSuccessful && window.CurrentMode != "Restore") {
                Process.Start("http://localhost:" + config.NewWebApplicationDetails.PortNumber + config.NewWebApplicationDetails.ApplicationPath);
            }
            // Closes the application whatever the outcome was.
            Application.Current.Shutdown();
        }

        private void installWorkerCompleted(object sender, RunWorkerCompletedEventArgs e) {
            WorkerProgress state = e.Result as WorkerProgress;
            // e.Result is expected to be a WorkerProgress whose Result decides success or failure.
            installationSuccessful = state.Result.Passed;

            string nounForOperation = window.CurrentMode == "Restore" ? "Restoration" : "Installation";

            if (!installationSuccessful) {
                OutputRedLine(nounForOperation + " Failed");
                OutputRedLine("Details: " + state.Result.Message);
                content.Failure = true;
            } else {
                // Adds a blank line to separate the final message from the last step's output.
                OutputLine("");
                OutputBoldLine(nounForOperation + " Complete!");
                content.Success = true;
            }
        }

        /// <summary>
        /// BackgroundWorker raises ProgressChanged on the thread that started it, which here is the
        /// UI thread via OnLoaded, so controls can be updated directly.
        /// </summary>
        private void installWorkerProgressChanged(object sender, ProgressChangedEventArgs e) {
            WorkerProgress state = e.UserState as WorkerProgress;
            content.PercentageComplete = state.PercentageComplete;
            // For reported major steps "A", "A", "B", this prints bold A, then nothing, then a
            // blank line and bold B; no blank line comes before the first heading.
            if (currentStepMajor != state.StepMajor) {
                if (!string.IsNullOrEmpty(currentStepMajor))
                    OutputLine("");
                currentStepMajor = state.StepMajor;
                OutputBoldLine(currentStepMajor);
            }
            if (currentStepMinor != state.StepMinor) {
                currentStepMinor = state.StepMinor;
                OutputLine(currentStepMinor);
            }
            // The same warning repeated in several reports is printed only once, until the warning
            // text changes.
            if (lastWarning != state.Warning) {
                OutputOrangeLine(state.Warning);
                lastWarning = state.Warning;
            }
        }

        private void OnLoaded(object sender, RoutedEventArgs e) {
            window = Window.GetWindow(this) as MainWindow;
            string currentMode = window.CurrentMode;

            TextBlock_Heading.Text = currentMode == "Restore" ? "Restoring" : "Installing";

            // This flag ensures the worker starts only on a real navigation to this page; a later
            // Loaded event, with the flag already cleared, does not start it again.
            if (window.NavigatingToInstallingPage) {
                window.RemoveAllOtherLinks();
                if (currentMode == "Restore")
                    config.RestoreWorker.RunWorkerAsync();
                else
                    config.InstallWorker.RunWorkerAsync();
                window.NavigatingToInstallingPage = false;
            }
        }
        #endregion
    }

    /// <summary>
    /// Holds the page's failure, success and progress-percentage state. Each setter raises
    /// PropertyChanged only when the value actually changes.
    /// </summary>
    class InstallingContent : INotifyPropertyChanged {

        public event PropertyChangedEventHandler PropertyChanged;

        private bool _Failure = false;
        public bool Failure {
            get {
                return _Failure;
            }
            set {
                if (_Failure != value) {
                    _Failure = value;
                    NotifyPropertyChanged("Failure");
                }
            }
        }

        private int _PercentageComplete = 0;
        public int PercentageComplete {
            get {
                return _PercentageComplete;
            }
            set {
                if (_PercentageComplete != value) {
                    _PercentageComplete = value;
                    NotifyPropertyChanged("PercentageComplete");
                }
            }
        }

        private bool _Success = false;
        public bool Success {
            get {
                return _Success;
            }
            set {
                if (_Success != value) {
                    _Success = value;
                    NotifyPropertyChanged("Success");
                }
            }
        }

        /// <summary>
        /// Raises the event only when at least one handler is subscribed.
        /// </summary>
        private void NotifyPropertyChanged(string propertyName = "") {
            if (PropertyChanged != null) {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
