/*
 * Shows the licence text from an RTF resource in a non-focusable rich text box. The user can
 * continue only while the agreement check box is ticked.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace TelsaTra.Pages
{
	/// <summary>
	/// Interaction logic for LicenceAgreementPage.xaml
	/// </summary>
	public partial class LicenceAgreementPage : UserControl
	{
		private MainWindow window;

		public LicenceAgreementPage()
		{
			Loaded += OnLoaded;

			InitializeComponent();

			// The text is loaded in the constructor, so it is in place before the page is first
			// shown.
			LoadRTF(Properties.Resources.TermsAndConditions, RichTextBox_Licence);
			RichTextBox_Licence.Focusable = false;
			RichTextBox_Licence.ContextMenu = null;
			RichTextBox_Licence.BorderThickness = new Thickness(0);
		}

		/// <summary>
		/// Loads the RTF from the given string to the Rich Text Box
		/// </summary>
		/// <param name="rtf">RTF string</param>
		/// <param name="richTextBox">Rich Text Box to load</param>
		private static void LoadRTF(string rtf, RichTextBox richTextBox)
		{
			// Both a null and an empty string throw ArgumentNullException.
			if (string.IsNullOrEmpty(rtf))
			{
				throw new ArgumentNullException();
			}

			// The range spans the whole document, so Load replaces whatever it held.
			TextRange textRange = new TextRange(richTextBox.Document.ContentStart, richTextBox.Document.ContentEnd);

			using (var rtfMemoryStream = new MemoryStream())
			{
				using (var rtfStreamWriter = new StreamWriter(rtfMemoryStream))
				{
					rtfStreamWriter.Write(rtf);
					rtfStreamWriter.Flush();
					// The stream is rewound after the flush; otherwise Load would start at the end
					// and read nothing.
					rtfMemoryStream.Seek(0, SeekOrigin.Begin);

					textRange.Load(rtfMemoryStream, DataFormats.Rtf);
				}
			}
		}

		private void Button_Back_Click(object sender, RoutedEventArgs e)
		{
			window.NavigateToPreviousPage();
		}

		private void Button_Next_Click(object sender, RoutedEventArgs e)
		{
			window.NavigateToNextPage();
		}

		private void CheckBox_Checked(object sender, RoutedEventArgs e)
		{
			Button_Next.IsEnabled = true;
		}

		private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
		{
			Button_Next.IsEnabled = false;
		}

		private void OnLoaded(object sender, RoutedEventArgs e)
		{
			window = Window.GetWindow(this) as MainWindow;
			window.RemoveFollowingLinks();

			// Checked and Unchecked fire only on a change, so the Next button is synced here each
			// time the page loads.
			Button_Next.IsEnabled = CheckBox_Agreed.IsChecked.Value;
		}
	}
}
