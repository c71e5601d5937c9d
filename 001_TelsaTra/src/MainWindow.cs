using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace TelsaTra
{
    /// <summary>
    /// The installer's window: a list of links on the left, one for each page reached so far, and the current page
    /// beside it. The pages move through it with NavigateToNextPage/NavigateToPreviousPage; the order depends on
    /// CurrentMode ("NewOrInPlace", "Parallel" or "Restore", set by the install type page).
    /// </summary>
    public class MainWindow : Window
    {
        private const string PagesPath = "/TelsaTra;component/src/Pages/";

        private static readonly string[] InstallPages =
        {
            "WelcomePage", "LicenceAgreementPage", "PrerequisitesPage", "InstallTypePage", "WebServerPage",
            "DBInstallPage", "DBApplicationPage", "UserLicencePage", "StartInstallPage", "InstallingPage"
        };

        // A restore takes the web application and database names from the backup record.
        private static readonly string[] RestorePages =
        {
            "WelcomePage", "LicenceAgreementPage", "PrerequisitesPage", "InstallTypePage", "DBInstallPage",
            "StartInstallPage", "InstallingPage"
        };

        private static readonly Dictionary<string, string> Titles = new Dictionary<string, string>
        {
            { "WelcomePage", "Welcome" },
            { "LicenceAgreementPage", "Licence Agreement" },
            { "PrerequisitesPage", "Prerequisites" },
            { "InstallTypePage", "Install Type" },
            { "WebServerPage", "Web Server" },
            { "DBInstallPage", "Database" },
            { "DBApplicationPage", "Application Databases" },
            { "UserLicencePage", "Licence" },
            { "StartInstallPage", "Start" },
            { "InstallingPage", "Installing" }
        };

        private readonly ListBox links = new ListBox { Width = 180, Margin = new Thickness(0, 0, 12, 0) };
        private readonly ContentControl pageHost = new ContentControl();
        private readonly Dictionary<string, FrameworkElement> loadedPages = new Dictionary<string, FrameworkElement>();
        private readonly List<string> removedLinks = new List<string>();
        private string currentPage;
        private bool changingLinks;

        public string CurrentMode { get; set; } = "NewOrInPlace";

        /// <summary>Set when the web server page has chosen a new application: the database page fills in its names once.</summary>
        public bool PopulateDatabaseNames { get; set; }

        /// <summary>Set on each move forward onto the installing page, so that page starts its worker once per arrival.</summary>
        public bool NavigatingToInstallingPage { get; set; }

        public MainWindow()
        {
            Title = "EDA Install Wizard";
            Width = 900;
            Height = 620;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;

            var layout = new DockPanel { Margin = new Thickness(16) };
            DockPanel.SetDock(links, Dock.Left);
            layout.Children.Add(links);
            layout.Children.Add(pageHost);
            Content = layout;

            links.SelectionChanged += OnLinkSelected;
            ShowPage(PageSequence[0], addLink: true);
        }

        private string[] PageSequence => CurrentMode == "Restore" ? RestorePages : InstallPages;

        public void NavigateToNextPage()
        {
            var sequence = PageSequence;
            var index = Array.IndexOf(sequence, currentPage);
            if (index < 0 || index + 1 >= sequence.Length)
                return;

            var next = sequence[index + 1];
            if (next == "InstallingPage")
                NavigatingToInstallingPage = true;
            ShowPage(next, addLink: true);
        }

        public void NavigateToPreviousPage()
        {
            var sequence = PageSequence;
            var index = Array.IndexOf(sequence, currentPage);
            if (index <= 0)
                return;

            ShowPage(sequence[index - 1], addLink: false);
        }

        /// <summary>Drops the links after the current page: going back means those pages must be passed again.</summary>
        public void RemoveFollowingLinks()
        {
            var index = LinkNames.IndexOf(currentPage);
            if (index < 0)
                return;

            changingLinks = true;
            while (links.Items.Count > index + 1)
                links.Items.RemoveAt(index + 1);
            changingLinks = false;
        }

        /// <summary>Leaves only the current page's link while the installation runs; RestorePreviousLinks brings the others back.</summary>
        public void RemoveAllOtherLinks()
        {
            changingLinks = true;
            removedLinks.Clear();
            foreach (var name in LinkNames.Where(name => name != currentPage))
                removedLinks.Add(name);
            links.Items.Clear();
            links.Items.Add(LinkFor(currentPage));
            links.SelectedIndex = 0;
            changingLinks = false;
        }

        public void RestorePreviousLinks()
        {
            changingLinks = true;
            links.Items.Clear();
            foreach (var name in removedLinks.Concat(new[] { currentPage }).OrderBy(name => Array.IndexOf(PageSequence, name)))
                links.Items.Add(LinkFor(name));
            removedLinks.Clear();
            links.SelectedIndex = LinkNames.IndexOf(currentPage);
            changingLinks = false;
        }

        private List<string> LinkNames => links.Items.Cast<ListBoxItem>().Select(item => (string)item.Tag).ToList();

        private static ListBoxItem LinkFor(string page) => new ListBoxItem { Content = Titles[page], Tag = page };

        private void ShowPage(string page, bool addLink)
        {
            if (!loadedPages.TryGetValue(page, out var element))
            {
                element = (FrameworkElement)Application.LoadComponent(new Uri(PagesPath + page + ".xaml", UriKind.Relative));
                loadedPages[page] = element;
            }

            currentPage = page;
            changingLinks = true;
            if (addLink && !LinkNames.Contains(page))
                links.Items.Add(LinkFor(page));
            links.SelectedIndex = LinkNames.IndexOf(page);
            changingLinks = false;
            pageHost.Content = element;
        }

        private void OnLinkSelected(object sender, SelectionChangedEventArgs e)
        {
            if (changingLinks || !(links.SelectedItem is ListBoxItem item))
                return;

            var page = (string)item.Tag;
            if (page != currentPage)
                ShowPage(page, addLink: false);
        }
    }
}
