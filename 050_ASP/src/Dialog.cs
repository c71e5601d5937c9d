/*
 * Builds the markup of the shared modal dialogs as HelperResults, each a deferred writer that
 * emits its dialog only when the page renders it. Every public method calls WriteStart, writes its
 * body, then WriteEnd; the two must pair, since WriteStart leaves the outer, dialog, content and
 * body divs open and WriteEnd closes them. Form pieces come from WriteInput, WriteSelect and
 * WriteCheckbox. Translated text goes through WriteTo, which HTML-encodes strings, while ids,
 * names and types are joined into raw literal markup.
 */
using System.IO;
using System.Web.Mvc;
using System.Web.WebPages;
using Dorlavex.Content.help;
using Shared.Web.Extensions;
using Language = Dorlavex.MultiLingual.LanguageResources.Language;

namespace ASP
{
    /// <summary>
    /// The pages' shared dialogs, beside UI and Template. Each is a hidden modal that client script opens and fills;
    /// its form fields carry the names of the parameters the action it posts to takes.
    /// </summary>
    public class Dialog : HelperPage
    {
        /// <summary>
        /// Adds the open query to a dashboard line: the dashboards and their lines come from User/Dashboards.
        /// </summary>
        public static HelperResult Dashboard_AddQuery()
        {
            return new HelperResult(writer =>
            {
                WriteStart(writer, "dgDashboardAddQuery", Language.AddToDashboard, null);
                WriteLiteralTo(writer, "                <form>\r\n");
                // Both selects are written with no options, so script has to fill dashboardID and
                // lineID before the dialog can be used.
                WriteSelect(writer, "dashboardID", Language.Dashboard);
                WriteSelect(writer, "lineID", Language.Line);
                // A plain text box posted as name; passing Add to WriteEnd gives the footer both
                // Cancel and a btnSave labelled Add.
                WriteInput(writer, "name", Language.Name, "text");
                WriteLiteralTo(writer, "                </form>\r\n");
                WriteEnd(writer, Language.Add);
            });
        }

        /// <summary>
        /// The read-only details of a dimension item (Query/Properties), written into the body by script.
        /// </summary>
        public static HelperResult Information()
        {
            return new HelperResult(writer =>
            {
                WriteStart(writer, "dgInformation", Language.Information, null);
                // An empty div found by its data-id; the item's details are written into it by
                // script each time the dialog opens.
                WriteLiteralTo(writer, "                <div data-id=\"content\"></div>\r\n");
                // With null the footer holds only a btnCancel labelled Close, and there is no
                // btnSave to bind.
                WriteEnd(writer, null);
            });
        }

        /// <summary>
        /// Search within one field: the field select is written empty for script to fill, and
        /// search takes the text the field should contain.
        /// </summary>
        public static HelperResult AdvancedSearch()
        {
            return new HelperResult(writer =>
            {
                // Unlike Information, this passes a help address, so the header also gets a help
                // link.
                WriteStart(writer, "dgAdvancedSearch", Language.AdvancedSearch, HelpURL.Dialog_AdvancedSearch);
                WriteLiteralTo(writer, "                <form>\r\n");
                WriteSelect(writer, "field", Language.Field);
                WriteInput(writer, "search", Language.Contains, "text");
                WriteLiteralTo(writer, "                </form>\r\n");
                WriteEnd(writer, Language.Search);
            });
        }

        /// <summary>
        /// A number format (Query/FormatNumber: number, format) with its example.
        /// </summary>
        public static HelperResult Format()
        {
            return new HelperResult(writer =>
            {
                WriteStart(writer, "dgFormat", Language.Format, null);
                // The hidden number input has no visible control; script sets the number the
                // example is computed for, and it posts beside format.
                WriteLiteralTo(writer, "                <form>\r\n                    <input type=\"hidden\" name=\"number\" data-number />\r\n");
                WriteInput(writer, "format", Language.Format, "text");
                // The example paragraph sits inside the form but has no name, so only number and
                // format are posted.
                WriteLiteralTo(writer, "                    <p data-id=\"example\"></p>\r\n                </form>\r\n");
                WriteEnd(writer, Language.Apply);
            });
        }

        /// <summary>
        /// A cell's whole value (Query/ParagraphValue: query, databaseID, rowIndex, columnIndex).
        /// </summary>
        public static HelperResult Value()
        {
            return new HelperResult(writer =>
            {
                WriteStart(writer, "dgValue", Language.Value, HelpURL.Dialog_Value);
                // Readonly with 12 rows, so a long value can be read and selected but not edited;
                // only a Close button follows.
                WriteLiteralTo(writer, "                <textarea class=\"form-control\" data-id=\"value\" rows=\"12\" readonly></textarea>\r\n");
                WriteEnd(writer, null);
            });
        }

        /// <summary>
        /// Picks items from a list that script fills; the filter box narrows it.
        /// </summary>
        public static HelperResult Choose(HtmlHelper html)
        {
            return new HelperResult(writer =>
            {
                WriteStart(writer, "dgChoose", Language.Choose, null);
                // The filter box has a data-id but no name, so it is read by script and never
                // posted.
                WriteLiteralTo(writer, "                <input class=\"form-control\" data-id=\"txtFilter\" type=\"text\"");
                // The placeholder goes through WriteAttribute, so the translated Filter text is
                // encoded inside quotes.
                WriteAttribute(writer, "placeholder", Language.Filter);
                WriteLiteralTo(writer, " />\r\n                <ul class=\"list-unstyled\" data-id=\"items\"></ul>\r\n                <p data-id=\"loading\" ");
                // Whatever html.Hide() yields is written inside the paragraph's opening tag,
                // between its attributes and the closing '>'.
                WriteTo(writer, html.Hide());
                WriteLiteralTo(writer, ">");
                WriteTo(writer, Language.Loading);
                WriteLiteralTo(writer, "</p>\r\n");
                WriteEnd(writer, Language.Select);
            });
        }

        /// <summary>
        /// The user's custom properties of a database (Custom/FetchPropertiesByDatabase, saved by Custom/SaveBatch:
        /// deleted ids and updated rows of ID, Name, Dimension, Column).
        /// </summary>
        public static HelperResult CustomProperties()
        {
            return new HelperResult(writer =>
            {
                WriteStart(writer, "dgCustomProperties", Language.CustomProperties, HelpURL.Dialog_CustomProperties);
                // Four header cells: Name, Dimension, Column and a fourth, unlabelled one; rows
                // that script adds to tbody must keep that column order.
                WriteLiteralTo(writer, "                <table class=\"table\" data-id=\"tbCustomProperties\">\r\n                    <thead><tr><th>");
                WriteTo(writer, Language.Name);
                WriteLiteralTo(writer, "</th><th>");
                WriteTo(writer, Language.Dimension);
                WriteLiteralTo(writer, "</th><th>");
                WriteTo(writer, Language.Column);
                WriteLiteralTo(writer, "</th><th></th></tr></thead>\r\n                    <tbody></tbody>\r\n                </table>\r\n");
                WriteEnd(writer, Language.Save);
            });
        }

        /// <summary>
        /// Query/Export's type; the query goes with it as json.
        /// </summary>
        public static HelperResult CustomExport()
        {
            return new HelperResult(writer =>
            {
                WriteStart(writer, "dgCustomExport", Language.CustomExport, null);
                // Written inline rather than through WriteSelect because this select needs fixed
                // options.
                WriteLiteralTo(writer, "                <form>\r\n                    <div class=\"form-group\">\r\n                        <label class=\"control-label\" for=\"type\">");
                WriteTo(writer, Language.Format);
                // XLSX, CSV and PDF are the values type posts; with no selected attribute the
                // browser starts on the first option, XLSX.
                WriteLiteralTo(writer, "</label>\r\n                        <select class=\"form-control\" name=\"type\">\r\n" +
                    "                            <option value=\"XLSX\">XLSX</option>\r\n" +
                    "                            <option value=\"CSV\">CSV</option>\r\n" +
                    "                            <option value=\"PDF\">PDF</option>\r\n" +
                    "                        </select>\r\n                    </div>\r\n                </form>\r\n");
                WriteEnd(writer, Language.Export);
            });
        }

        /// <summary>
        /// Query/FormatMeasures' measures (Name, IsVisible, FormatString), one row a measure from Template.Measure_Format.
        /// </summary>
        public static HelperResult MeasuresFormatting()
        {
            return new HelperResult(writer =>
            {
                WriteStart(writer, "dgMeasuresFormatting", Language.MeasuresFormatting, HelpURL.Dialog_MeasuresFormatting);
                // Four columns, Visible, Measure, Format and Preview, with only the first carrying
                // class center; each row from Template.Measure_Format must fill them in that
                // order.
                WriteLiteralTo(writer, "                <table class=\"table\" data-id=\"tbMeasures\">\r\n                    <thead><tr><th class=\"center\">");
                WriteTo(writer, Language.Visible);
                WriteLiteralTo(writer, "</th><th>");
                WriteTo(writer, Language.Measure);
                WriteLiteralTo(writer, "</th><th>");
                WriteTo(writer, Language.Format);
                WriteLiteralTo(writer, "</th><th>");
                WriteTo(writer, Language.Preview);
                WriteLiteralTo(writer, "</th></tr></thead>\r\n                    <tbody></tbody>\r\n                </table>\r\n");
                WriteEnd(writer, Language.Save);
            });
        }

        /// <summary>
        /// Builds a custom format string (the measure row's ellipsis), its example from Query/FormatNumber.
        /// </summary>
        public static HelperResult MeasuresFormattingStringBuilder()
        {
            return new HelperResult(writer =>
            {
                WriteStart(writer, "dgMeasuresFormattingStringBuilder", Language.Format, HelpURL.Dialog_MeasuresFormattingStringBuilder);
                WriteLiteralTo(writer, "                <form>\r\n");
                WriteInput(writer, "prefix", Language.Prefix, "text");
                // decimalPlaces uses input type number, unlike prefix and suffix, so the browser
                // keeps it to numeric entry.
                WriteInput(writer, "decimalPlaces", Language.DecimalPlaces, "number");
                WriteInput(writer, "suffix", Language.Suffix, "text");
                // Written inline with the same markup WriteCheckbox produces; ticked it posts
                // percentage=true, unticked the browser posts nothing for it.
                WriteLiteralTo(writer, "                    <div class=\"checkbox\"><label><input type=\"checkbox\" name=\"percentage\" value=\"true\" data-boolean=\"true\" />");
                WriteTo(writer, Language.Percentage);
                WriteLiteralTo(writer, "</label></div>\r\n");
                // The finished format string sits in a plain text box after the builder fields, so
                // it can still be seen and edited before Apply.
                WriteInput(writer, "format", Language.Format, "text");
                WriteLiteralTo(writer, "                    <p data-id=\"example\"></p>\r\n                </form>\r\n");
                WriteEnd(writer, Language.Apply);
            });
        }

        /// <summary>
        /// The administration's Users/ChangePassword: ids, autogeneratePassword, newPassword, confirmPassword,
        /// forceChange, emailDetails. The typed passwords are hidden while autogenerate is ticked.
        /// </summary>
        public static HelperResult ChangePassword(HtmlHelper html)
        {
            return new HelperResult(writer =>
            {
                WriteStart(writer, "dgChangePassword", Language.ChangePassword, null);
                // ids has no visible control; script must set it before Save, since the form never
                // collects it from the user.
                WriteLiteralTo(writer, "                <form>\r\n                    <input type=\"hidden\" name=\"ids\" />\r\n");
                WriteCheckbox(writer, "autogeneratePassword", Language.AutogeneratePassword);
                // divPasswords wraps both password boxes so script can hide or show them together
                // through one data-id.
                WriteLiteralTo(writer, "                    <div data-id=\"divPasswords\">\r\n");
                WriteInput(writer, "newPassword", Language.NewPassword, "password");
                WriteInput(writer, "confirmPassword", Language.ConfirmPassword, "password");
                WriteLiteralTo(writer, "                    </div>\r\n");
                // Each checkbox posts true when ticked and is absent when not, so a missing flag
                // means unticked.
                WriteCheckbox(writer, "forceChange", Language.ForcePasswordChange);
                WriteCheckbox(writer, "emailDetails", Language.EmailDetailsToUser);
                WriteLiteralTo(writer, "                </form>\r\n");
                WriteEnd(writer, Language.Save);
            });
        }

        /// <summary>
        /// Opens a dialog: the outer div takes the id script finds it by, the header gets the
        /// encoded title, and the body is left open for the caller's content.
        /// </summary>
        internal static void WriteStart(TextWriter writer, string id, string title, string helpUrl)
        {
            WriteLiteralTo(writer, "<div id=\"" + id + "\" class=\"modal dorlavex-dialog\">\r\n    <div class=\"modal-dialog\">\r\n        <div class=\"modal-content\">\r\n            <div class=\"modal-header\">\r\n                <h4 class=\"modal-title\">");
            WriteTo(writer, title);
            WriteLiteralTo(writer, "</h4>\r\n");
            // The help link is optional; without an address the header holds only the title.
            if (helpUrl != null)
            {
                // target _blank opens the help in a new tab; the address passes through
                // WriteAttribute and is encoded.
                WriteLiteralTo(writer, "                <a class=\"btn btn-default btn-ico right\" target=\"_blank\"");
                WriteAttribute(writer, "href", helpUrl);
                WriteLiteralTo(writer, "><i class=\"ico-help\"></i></a>\r\n");
            }
            // The header closes here but modal-body stays open; WriteEnd's first closing div ends
            // it.
            WriteLiteralTo(writer, "            </div>\r\n            <div class=\"modal-body\">\r\n");
        }

        /// <summary>
        /// Closes the body and writes Cancel and, with a text, the primary button (btnSave); without one, only Close.
        /// </summary>
        internal static void WriteEnd(TextWriter writer, string primary)
        {
            // Closes modal-body and opens the footer; buttons carry data-id rather than id, so
            // every dialog can reuse btnCancel and btnSave without clashing ids.
            WriteLiteralTo(writer, "            </div>\r\n            <div class=\"modal-footer\">\r\n                <button class=\"btn btn-default\" data-id=\"btnCancel\">");
            WriteTo(writer, primary == null ? Language.Close : Language.Cancel);
            WriteLiteralTo(writer, "</button>\r\n");
            if (primary != null)
            {
                WriteLiteralTo(writer, "                <button class=\"btn btn-primary\" data-id=\"btnSave\">");
                WriteTo(writer, primary);
                WriteLiteralTo(writer, "</button>\r\n");
            }
            // Closes the footer, then the content, dialog and outer divs that WriteStart opened.
            WriteLiteralTo(writer, "            </div>\r\n        </div>\r\n    </div>\r\n</div>\r\n");
        }

        /// <summary>
        /// A labelled form group with one input; name is both the posted field name and the label's
        /// for, and type is text, number or password as callers pass it.
        /// </summary>
        private static void WriteInput(TextWriter writer, string name, string label, string type)
        {
            WriteLiteralTo(writer, "                    <div class=\"form-group\">\r\n                        <label class=\"control-label\" for=\"" + name + "\">");
            WriteTo(writer, label);
            WriteLiteralTo(writer, "</label>\r\n                        <input class=\"form-control\" type=\"" + type + "\" name=\"" + name + "\" />\r\n                    </div>\r\n");
        }

        /// <summary>
        /// Like WriteInput but writes an empty select, for lists that script fills.
        /// </summary>
        private static void WriteSelect(TextWriter writer, string name, string label)
        {
            WriteLiteralTo(writer, "                    <div class=\"form-group\">\r\n                        <label class=\"control-label\" for=\"" + name + "\">");
            WriteTo(writer, label);
            WriteLiteralTo(writer, "</label>\r\n                        <select class=\"form-control\" name=\"" + name + "\"></select>\r\n                    </div>\r\n");
        }

        /// <summary>
        /// A checkbox whose posted value is true; the label wraps the input, so clicking the text
        /// toggles it.
        /// </summary>
        private static void WriteCheckbox(TextWriter writer, string name, string label)
        {
            WriteLiteralTo(writer, "                    <div class=\"checkbox\"><label><input type=\"checkbox\" name=\"" + name + "\" value=\"true\" data-boolean=\"true\" />");
            WriteTo(writer, label);
            WriteLiteralTo(writer, "</label></div>\r\n");
        }

        /// <summary>
        /// Writes a leading space so the attribute can follow others; the value goes through
        /// WriteTo and is encoded, while the name is written raw.
        /// </summary>
        private static void WriteAttribute(TextWriter writer, string name, object value)
        {
            WriteLiteralTo(writer, " " + name + "=\"");
            WriteTo(writer, value);
            WriteLiteralTo(writer, "\"");
        }
    }
}
