/*
 * Carries the print date and user display name used to build the footer text.
 */
using Shared.CQS;
using System;

namespace Dorlavex.Exports.Workbooks.PDF.Footer
{
	internal class GenerateFooterComponentsQuery : IQuery<FooterComponents>
	{
		internal DateTime DatePrinted { get; set; }

		internal string UserDisplayName { get; set; }
	}
}
