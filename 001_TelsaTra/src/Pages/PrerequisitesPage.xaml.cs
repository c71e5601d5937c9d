/*
 * Runs a fixed set of environment and IIS checks and shows each result in a bound list. The user
 * may go on only when no check has failed. PrerequisitesContent is the data context and holds the
 * items and CanProgress. CheckPrerequisites sets each item's Status, and PrerequisiteItem notifies
 * the binding so the list redraws. Warning items are added at the top and do not block progress.
 * The page runs the checks when it loads and again on demand.
 */
using FirstFloor.ModernUI.Windows.Controls;
using InstallerLib;
using static InstallerLib.Utilities;
using TelsaTra.Controller;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace TelsaTra.Pages
{
	/// <summary>
	/// Interaction logic for PrerequisitesPage.xaml
	/// </summary>
	public partial class Prerequisites : UserControl
	{
		/// <summary>
		/// This same instance is the DataContext, so XAML bindings see its changes.
		/// </summary>
		private PrerequisitesContent content;
		private MainWindow window;

		public Prerequisites()
		{
			DataContext = content = new PrerequisitesContent();
			Loaded += OnLoaded;

			InitializeComponent();
		}

		private void Button_Back_Click(object sender, RoutedEventArgs e) => window.NavigateToPreviousPage();

		private void Button_CheckAgain_Click(object sender, RoutedEventArgs e)
		{
			content.CheckPrerequisites();

			// This runs after the checks, because AllPrerequisitesMet reads the statuses they just
			// set.
			content.CanProgress = content.AllPrerequisitesMet;

			// The WebDAV check passes only when the component is absent, so this note explains a
			// failure that might otherwise look backwards.
			if (content.OnlyWebDAVFailed)
			{
				ModernDialog.ShowMessage("Unlike the other IIS components which are required to be installed, it is required that the WebDAV Publishing NOT be installed.", "Please Note", MessageBoxButton.OK);
			}
		}

		private void Button_Next_Click(object sender, RoutedEventArgs e) => window.NavigateToNextPage();

		private void OnLoaded(object sender, RoutedEventArgs e)
		{
			window = Window.GetWindow(this) as MainWindow;
			window.RemoveFollowingLinks();

			// Passing nulls works because the handler never reads sender or e.
			Button_CheckAgain_Click(null, null);
		}
	}

	/// <summary>
	/// A single check row: an ID used to choose the test, the text to show, and a Status raised
	/// through INotifyPropertyChanged.
	/// </summary>
	class PrerequisiteItem : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		public string DisplayName
		{
			get => _DisplayName;
			set
			{
				if (value != _DisplayName)
				{
					_DisplayName = value;
					// The empty property name tells WPF that all properties changed, so bindings
					// to Passed refresh along with the others.
					NotifyPropertyChanged();
				}
			}
		}

		public string ID
		{
			get => _ID;
			set
			{
				if (value != _ID)
				{
					_ID = value;
					NotifyPropertyChanged();
				}
			}
		}

		/// <summary>
		/// A derived view of Status. Setting false gives Failed, and a Warning item reads as not
		/// passed.
		/// </summary>
		public bool Passed
		{
			get => Status == Status.Passed;
			set => Status = value ? Status.Passed : Status.Failed;
		}

		public Status Status
		{
			get => _Status;
			set
			{
				if (value != _Status)
				{
					_Status = value;
					NotifyPropertyChanged();
				}
			}
		}

		private string _DisplayName = string.Empty;
		private string _ID = string.Empty;
		/// <summary>
		/// Items start as Failed, so a check that has not been run counts as unmet.
		/// </summary>
		private Status _Status = Status.Failed;

		private void NotifyPropertyChanged(string propertyName = "") => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
	}

	class PrerequisitesContent : INotifyPropertyChanged
	{
		private bool _CanProgress = false;

		public PrerequisitesContent()
		{
			// The order of this list is the order shown on screen.
			var list = new List<PrerequisiteItem>
			{
				new() {
					ID = "IsAdmin",
					DisplayName = "Installer Running As Administrator"
				},
				new() {
					ID = "RunningInZip",
					DisplayName = "Installer Not Running From Zip File"
				},
				new() {
					ID = "NET_FRAMEWORK_462_HIGHER",
					DisplayName = Constants.PREREQUISITES.Titles["NET_FRAMEWORK_462_HIGHER"]
				},
				new() {
					ID = "MINIMUM_IIS_VERSION",
					DisplayName = Constants.PREREQUISITES.Titles["MINIMUM_IIS_VERSION"]
				},
				new() {
					ID = "ManagementConsole",
					DisplayName = "IIS Component: Management Console"
				},
				 new() {
					ID = "ManagementScriptingTools",
					DisplayName = "IIS Component: Management Scripts and Tools"
				}
			};

			list.Add(new()
			{
				ID = "NET_EXTENSIBILITY_46_HIGHER",
				DisplayName = Constants.PREREQUISITES.Titles["NET_EXTENSIBILITY_46_HIGHER"]
			});

			list.Add(new()
			{
				ID = "ASPNET_46_HIGHER",
				DisplayName = Constants.PREREQUISITES.Titles["ASPNET_46_HIGHER"]
			});

			list.AddRange(new List<PrerequisiteItem>
			{
				new() {
					ID = "ISAPIExtensions",
					DisplayName = "IIS Component: ISAPI Extensions"
				},
				new() {
					ID = "ISAPIFilter",
					DisplayName = "IIS Component: ISAPI Filters"
				},
				new() {
					ID = "DefaultDocument",
					DisplayName = "IIS Component: Default Document"
				},
				new() {
					ID = "HttpErrors",
					DisplayName = "IIS Component: HTTP Errors"
				},
				new() {
					ID = "HttpRedirect",
					DisplayName = "IIS Component: HTTP Redirection"
				},
				new() {
					ID = "StaticContent",
					DisplayName = "IIS Component: Static Content"
				},
				new() {
					ID = "WebDAV",
					DisplayName = "IIS Component: WebDAV Publishing NOT INSTALLED"
				},
				new() {
					ID = "HttpCompressionDynamic",
					DisplayName = "IIS Component: Dynamic Content Compression"
				},
				new() {
					ID = "HttpCompressionStatic",
					DisplayName = "IIS Component: Static Content Compression"
				},
				new() {
					ID = "RequestFiltering",
					DisplayName = "IIS Component: Request Filtering"
				}
			});

			// An ObservableCollection lets the list show warning rows as they are inserted and
			// removed.
			PrerequisiteItems = new(list);
		}

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Only Failed blocks progress; Warning counts as met. An empty collection gives true.
		/// </summary>
		public bool AllPrerequisitesMet
		{
			get
			{
				var result = true;

				foreach (var i in PrerequisiteItems)
					result = result && i.Status != Status.Failed;

				return result;
			}
		}

		public bool CanProgress
		{
			get => _CanProgress;
			set
			{
				if (value != _CanProgress)
				{
					_CanProgress = value;
					NotifyPropertyChanged(nameof(CanProgress));
				}
			}
		}

		/// <summary>
		/// This is a plain property that raises no change notification, so the page reads it
		/// directly after each check.
		/// </summary>
		public bool OnlyWebDAVFailed { get; set; }
		public ObservableCollection<PrerequisiteItem> PrerequisiteItems { get; set; }

		public void CheckPrerequisites()
		{
			var config = Configuration.Instance;
			// Ends true only when WebDAV failed and every other check passed. If WebDAV passes, it
			// becomes false at the WebDAV case; if any other check fails, it becomes false at the
			// check below.
			var onlyWebDAVFailed = true;

			// Warnings from the last run are removed first, so pressing Check Again does not stack
			// duplicates. ToList avoids changing the collection while looping over it.
			foreach (var item in PrerequisiteItems.Where(pi => pi.Status == Status.Warning).ToList())
				PrerequisiteItems.Remove(item);

			foreach (var pi in PrerequisiteItems)
			{

				switch (pi.ID)
				{

					case "IsAdmin":
						pi.Passed = Utilities.IsAdmin();
						break;

					case "RunningInZip":
						pi.Passed = !Utilities.IsRunningInZip();
						break;

					case "NET_FRAMEWORK_462_HIGHER":
						pi.Passed = Utilities.IsNETFramework462OrHigherInstalled();
						break;

					case "MINIMUM_IIS_VERSION":
						pi.Passed = IISUtilities.IsMinimumVersionOrAbove();
						break;

					case "NET_EXTENSIBILITY_46_HIGHER":
					case "ASPNET_46_HIGHER":
						// Both IDs share this path: the component key comes from the constants
						// table with "45" appended.
						pi.Passed = IISUtilities.IsIISComponentInstalled(Constants.PREREQUISITES.IISComponentKeys[pi.ID] + "45");
						break;

					case "WebDAV":
						// This check is inverted, so WebDAV passes only when it is not installed.
						pi.Passed = !IISUtilities.IsIISComponentInstalled(pi.ID);
						onlyWebDAVFailed = onlyWebDAVFailed && !pi.Passed;
						break;

					default:
						pi.Passed = IISUtilities.IsIISComponentInstalled(pi.ID);
						break;

				}

				if (pi.ID != "WebDAV" && pi.Passed == false)
					onlyWebDAVFailed = false;
			}

			OnlyWebDAVFailed = onlyWebDAVFailed;

			// Each warning is inserted at index 0. WebSockets is added after this one, so it ends
			// up above it.
			if (Utilities.MayBeWindowsSBS())
			{
				var pi2 = new PrerequisiteItem
				{
					ID = "WindowsSBS",
					DisplayName = "It appears you may be running Windows Small Business Server or Windows Server Essentials. These versions of Windows are not recommended for EDA installations.",
					Status = Status.Warning
				};

				PrerequisiteItems.Insert(0, pi2);
			}

			if (!Utilities.IsWebSocketsEnabled())
			{
				var pi2 = new PrerequisiteItem
				{
					ID = "WebSockets",
					DisplayName = "IIS Component: WebSockets are not enabled. It's recommended they are enabled.",
					Status = Status.Warning
				};

				PrerequisiteItems.Insert(0, pi2);
			}
		}

		private void NotifyPropertyChanged(string propertyName = "") => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

	}
}
