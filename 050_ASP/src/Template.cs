/*
 * Builds the HTML fragments for a dashboard UI: a dropdown menu button, templates for widgets and
 * lines (each in a plain and a nested form), and a measure-format table row. Each public helper
 * returns a HelperResult whose lambda runs only when the result is rendered, writing fixed markup
 * through WriteLiteralTo and variable values through WriteTo, which HTML-encodes them. The private
 * WriteIcon, WriteFormatOption and WriteAttribute methods produce the repeated pieces, so every
 * icon, format option and optional attribute comes out the same way. The templates write `{{...}}`
 * placeholders verbatim; nothing in this class fills them in.
 */
using System.IO;
using System.Web.Mvc;
using System.Web.WebPages;
using Dorlavex.MultiLingual.LanguageResources;

namespace ASP
{
    public class Template : HelperPage
    {
        /// <summary>
        /// Twenty spaces, so that widget icons line up inside the four levels of nesting written
        /// around them; the markup works the same at any indent.
        /// </summary>
        private const string WidgetButtonIndent = "                    ";
        /// <summary>
        /// Sixteen spaces, one level less than widget icons, because line icons sit directly in the
        /// line header.
        /// </summary>
        private const string LineButtonIndent = "                ";

        /// <summary>
        /// Renders a Bootstrap-style dropdown toggle. `title` appears twice: in the title
        /// attribute, and as visible text when no icon is given. Empty strings, the defaults, leave
        /// out the id and data-id attributes and the icon. An empty title still writes an empty
        /// title attribute.
        /// </summary>
        public static HelperResult DorlavexUiMenu(HtmlHelper html, string id = "", string title = "", string dataID = "", string helpEntry = "", string initialValue = "", bool disabled = false, bool isHidden = false, bool twoLines = false, string icon = "")
        {
            return new HelperResult(writer =>
            {
                WriteLiteralTo(writer, "    <div class=\"btn-group dropdown js-menu ");
                // When disabled, the group gets the "disabled" class here and the button also gets
                // whatever DisableIf returns below.
                WriteTo(writer, disabled ? "disabled" : "");
                WriteLiteralTo(writer, "\"\r\n         ");
                // The id value is not quoted. A whitespace-only id writes nothing, which leaves a
                // blank line in the tag.
                WriteTo(writer, !string.IsNullOrWhiteSpace(id) ? "id=" + id : "");
                WriteLiteralTo(writer, "\r\n         ");
                WriteTo(writer, !string.IsNullOrWhiteSpace(dataID) ? "data-id=" + dataID : "");
                WriteLiteralTo(writer, "\r\n         title=\"");
                WriteTo(writer, title);
                WriteLiteralTo(writer, "\" ");
                // Whatever HideIf returns for isHidden is written inside the opening div tag,
                // through the encoding writer.
                WriteTo(writer, Shared.Web.Extensions.HtmlExtensions.HideIf(html, isHidden));
                WriteLiteralTo(writer, ">\r\n\r\n        <button class=\"btn btn-default dropdown-toggle ");
                WriteTo(writer, twoLines ? "two-lines" : "");
                WriteLiteralTo(writer, "\" data-help=\"");
                WriteTo(writer, helpEntry);
                WriteLiteralTo(writer, "\" data-help-position=\"right right-top\" data-toggle=\"dropdown\"\r\n                ");
                WriteTo(writer, Dorlavex.Extensions.HtmlExtensions.DisableIf(html, disabled));
                WriteLiteralTo(writer, ">\r\n            <div data-id=\"title\">\r\n");
                // With an icon, the visible title and the caret are left out and only the `<i>`
                // element is shown. Without one, the encoded title is followed by a caret.
                if (!string.IsNullOrWhiteSpace(icon))
                {
                    WriteLiteralTo(writer, "                    <i class=\"");
                    WriteTo(writer, icon);
                    WriteLiteralTo(writer, "\"></i>\r\n");
                }
                else
                {
                    WriteTo(writer, title);
                    WriteLiteralTo(writer, " <span class=\"caret\"></span>\r\n");
                }
                WriteLiteralTo(writer, "            </div>\r\n            <div data-id=\"value\">");
                // The value area starts with initialValue, HTML-encoded. An empty string leaves
                // the div empty.
                WriteTo(writer, initialValue);
                WriteLiteralTo(writer, "</div>\r\n        </button>\r\n    </div>\r\n");
            });
        }

        /// <summary>
        /// Client template for a top-level widget, with a fixed 200×400 px starting size. ID, Name
        /// and Description stay as `{{...}}` placeholders. It writes eight icon buttons, each with
        /// a localized title and its own data-help key.
        /// </summary>
        public static HelperResult Widget()
        {
            return new HelperResult(writer =>
            {
                WriteLiteralTo(writer,
                    "    <div data-template=\"widget\">\r\n" +
                    "        <li class=\"dashboard-widget\" data-widget=\"{{ID}}\" style=\"height:200px;width:400px;\">\r\n" +
                    "            <div class=\"widget-header\">\r\n" +
                    "                <div class=\"widget-buttons\">\r\n");
                WriteIcon(writer, WidgetButtonIndent, "ico-plus", Language.Maximise, "Dashboard_Widget_Maximise");
                WriteIcon(writer, WidgetButtonIndent, "ico-minus", Language.Minimise, "Dashboard_Widget_Minimise");
                WriteIcon(writer, WidgetButtonIndent, "ico-open", Language.Analyse, "Dashboard_Widget_Analyse");
                WriteIcon(writer, WidgetButtonIndent, "ico-info", Language.Query, "Dashboard_Widget_Query");
                WriteIcon(writer, WidgetButtonIndent, "ico-clone", Language.Clone, "Dashboard_Widget_Clone");
                // The extra "break" class is added only to the delete icon. The plain line
                // template does not use it.
                WriteIcon(writer, WidgetButtonIndent, "ico-trash break", Language.Delete, "Dashboard_Widget_Delete");
                WriteIcon(writer, WidgetButtonIndent, "ico-edit", Language.Edit, "Dashboard_Widget_Edit");
                WriteIcon(writer, WidgetButtonIndent, "ico-move", Language.Move, "Dashboard_Widget_Move");
                WriteLiteralTo(writer,
                    "                    <p class=\"description\" data-id=\"lblDescription\">{{Description}}</p>\r\n" +
                    "                </div>\r\n" +
                    "                <div class=\"title\">\r\n" +
                    "                    <h5 data-id=\"lblName\">{{Name}}</h5>\r\n" +
                    "                </div>\r\n" +
                    "                <div class=\"widget-messages\"></div>\r\n" +
                    "            </div>\r\n" +
                    "            <div id=\"content-{{ID}}\" class=\"widget-content\"></div>\r\n" +
                    "        </li>\r\n" +
                    "    </div>\r\n");
            });
        }

        /// <summary>
        /// Nested variant of the widget template. It spans the full width with no inline size, is
        /// marked data-type="Nested" and puts the name heading before the buttons with empty name
        /// and description elements. It has no clone icon, so seven icons instead of eight.
        /// </summary>
        public static HelperResult Widget_Nested()
        {
            return new HelperResult(writer =>
            {
                WriteLiteralTo(writer,
                    "    <div data-template=\"widget-nested\">\r\n" +
                    "        <li class=\"dashboard-widget full-width\" data-widget=\"{{ID}}\" data-type=\"Nested\">\r\n" +
                    "            <div class=\"widget-header\">\r\n" +
                    "                <div class=\"widget-buttons\">\r\n" +
                    "                    <h5 data-id=\"lblName\"></h5>\r\n");
                WriteIcon(writer, WidgetButtonIndent, "ico-plus", Language.Maximise, "Dashboard_Widget_Maximise");
                WriteIcon(writer, WidgetButtonIndent, "ico-minus", Language.Minimise, "Dashboard_Widget_Minimise");
                WriteIcon(writer, WidgetButtonIndent, "ico-open", Language.Analyse, "Dashboard_Widget_Analyse");
                WriteIcon(writer, WidgetButtonIndent, "ico-info", Language.Query, "Dashboard_Widget_Query");
                WriteIcon(writer, WidgetButtonIndent, "ico-trash break", Language.Delete, "Dashboard_Widget_Delete");
                WriteIcon(writer, WidgetButtonIndent, "ico-edit", Language.Edit, "Dashboard_Widget_Edit");
                WriteIcon(writer, WidgetButtonIndent, "ico-move", Language.Move, "Dashboard_Widget_Move");
                WriteLiteralTo(writer,
                    "                    <p class=\"description\" data-id=\"lblDescription\"></p>\r\n" +
                    "                </div>\r\n" +
                    "                <div class=\"widget-messages\"></div>\r\n" +
                    "            </div>\r\n" +
                    "            <div id=\"content-{{ID}}\" class=\"widget-content\"></div>\r\n" +
                    "        </li>\r\n" +
                    "    </div>\r\n");
            });
        }

        /// <summary>
        /// Line template: a header with name, description and four icons, followed by an empty `ul`
        /// that receives widgets. The row id placeholder is lowercase `{{id}}`, unlike `{{ID}}` in
        /// the widget templates.
        /// </summary>
        public static HelperResult Line()
        {
            return new HelperResult(writer =>
            {
                WriteLiteralTo(writer,
                    "    <div data-template=\"line\">\r\n" +
                    "        <li class=\"dashboard-line\" data-line-id=\"{{id}}\">\r\n" +
                    "            <div class=\"line-header\">\r\n" +
                    "                <h4 data-id=\"lblName\"></h4>\r\n");
                WriteIcon(writer, LineButtonIndent, "ico-clone", Language.Clone, "Dashboard_Line_Clone");
                WriteIcon(writer, LineButtonIndent, "ico-trash", Language.Delete, "Dashboard_Line_Delete");
                WriteIcon(writer, LineButtonIndent, "ico-edit", Language.Edit, "Dashboard_Line_Edit");
                WriteIcon(writer, LineButtonIndent, "ico-move", Language.Move, "Dashboard_Line_Move");
                WriteLiteralTo(writer,
                    "                <p data-id=\"lblDescription\"></p>\r\n" +
                    "            </div>\r\n" +
                    "            <ul class=\"dashboard-widgets\"></ul>\r\n" +
                    "        </li>\r\n" +
                    "    </div>\r\n");
            });
        }

        /// <summary>
        /// Same markup as Line except for the data-template name and the valueless data-nested
        /// attribute on the `li`.
        /// </summary>
        public static HelperResult Line_Nested()
        {
            return new HelperResult(writer =>
            {
                WriteLiteralTo(writer,
                    "    <div data-template=\"line-nested\">\r\n" +
                    "        <li class=\"dashboard-line\" data-line-id=\"{{id}}\" data-nested>\r\n" +
                    "            <div class=\"line-header\">\r\n" +
                    "                <h4 data-id=\"lblName\"></h4>\r\n");
                WriteIcon(writer, LineButtonIndent, "ico-clone", Language.Clone, "Dashboard_Line_Clone");
                WriteIcon(writer, LineButtonIndent, "ico-trash", Language.Delete, "Dashboard_Line_Delete");
                WriteIcon(writer, LineButtonIndent, "ico-edit", Language.Edit, "Dashboard_Line_Edit");
                WriteIcon(writer, LineButtonIndent, "ico-move", Language.Move, "Dashboard_Line_Move");
                WriteLiteralTo(writer,
                    "                <p data-id=\"lblDescription\"></p>\r\n" +
                    "            </div>\r\n" +
                    "            <ul class=\"dashboard-widgets\"></ul>\r\n" +
                    "        </li>\r\n" +
                    "    </div>\r\n");
            });
        }

        /// <summary>
        /// One template row for choosing a measure's number format: a visibility checkbox, the
        /// name, a format dropdown and custom-format controls with a preview area. `url` is used
        /// only to resolve the loading image path.
        /// </summary>
        public static HelperResult Measure_Format(UrlHelper url)
        {
            return new HelperResult(writer =>
            {
                WriteLiteralTo(writer,
                    "    <table data-template=\"measure_format\">\r\n" +
                    "        <tbody>\r\n" +
                    "            <tr data-measure=\"{{Name}}\">\r\n" +
                    "                <td class=\"center\"><input type='checkbox' checked=\"{{IsVisible}}\" /></td>\r\n" +
                    "                <td>{{Name}}</td>\r\n" +
                    "                <td>\r\n" +
                    "                    <div class='btn-group' data-dsmeasure=\"{{Name}}\">\r\n" +
                    "                        <button class='btn btn-default dropdown-toggle' data-toggle='dropdown' title='Format'>");
                WriteTo(writer, Language.Default);
                WriteLiteralTo(writer,
                    " <span class='caret'></span></button>\r\n" +
                    "                        <ul class='dropdown-menu'>\r\n");

                // Sample value used for previewing every format option. Each option's visible text
                // is this number formatted with that option's format string under the current
                // thread culture.
                double f = 1234.5678;

                // The Default option has an empty data-value, so an empty value stands for "no
                // explicit format".
                WriteLiteralTo(writer, "\r\n                            <li data-value=''><a>");
                WriteTo(writer, Language.Default);
                WriteLiteralTo(writer, "</a></li>\r\n                            <li class='divider'></li>\r\n");
                // Under an English-style culture this shows "1,234.57". `0.00` gives "1234.57",
                // `#,##0` gives "1,235" and `0` gives "1235".
                WriteFormatOption(writer, "#,##0.00", f.ToString("#,##0.00"));
                WriteFormatOption(writer, "0.00", f.ToString("0.00"));
                WriteFormatOption(writer, "#,##0", f.ToString("#,##0"));
                WriteFormatOption(writer, "0", f.ToString("0"));
                // The data-value keeps a real `%`, but the preview escapes it as `\%`, which
                // prints a literal percent sign without multiplying by 100. The preview is
                // therefore "1234.57%", not "123456.78%". `0\%` likewise gives "1235%".
                WriteFormatOption(writer, "0.00%", f.ToString("0.00\\%"));
                WriteFormatOption(writer, "0%", f.ToString("0\\%"));
                WriteLiteralTo(writer,
                    "                            <li class='divider'></li>\r\n" +
                    "                            <li data-value='Custom'><a>");
                WriteTo(writer, Language.Custom);
                WriteLiteralTo(writer,
                    "</a></li>\r\n" +
                    "                        </ul>\r\n" +
                    "                    </div>\r\n" +
                    "                    <div class=\"custom-controls\">\r\n" +
                    "                        <div class=\"form-inline\">\r\n" +
                    "                            <input class=\"form-control\" type=\"text\" />\r\n" +
                    "                            <button class=\"btn btn-default\" data-id=\"ellipsis\" type=\"button\">");
                WriteTo(writer, Language.Ellipsis);
                WriteLiteralTo(writer,
                    "</button>\r\n" +
                    "                        </div>\r\n" +
                    "                    </div>\r\n" +
                    "                </td>\r\n" +
                    "                <td>\r\n" +
                    "                    <div class=\"custom-controls\">\r\n" +
                    "                        <div class=\"custom-example\">\r\n" +
                    "                            <span></span><img");
                // Goes through WriteAttribute, so a null image path leaves the `img` tag with no
                // src attribute at all.
                WriteAttribute(writer, "src", Dorlavex.Extensions.UrlHelperExtensions.Image(url, "loading.gif"));
                WriteLiteralTo(writer,
                    " />\r\n" +
                    "                        </div>\r\n" +
                    "                    </div>\r\n" +
                    "                </td>\r\n" +
                    "            </tr>\r\n" +
                    "        </tbody>\r\n" +
                    "    </table>\r\n");
            });
        }

        /// <summary>
        /// cssClass, indent and helpEntry are written raw into the tag. Only the localized title is
        /// encoded, through WriteAttribute, and a null title produces an icon with no title
        /// attribute.
        /// </summary>
        private static void WriteIcon(TextWriter writer, string indent, string cssClass, string title, string helpEntry)
        {
            WriteLiteralTo(writer, indent + "<i class=\"" + cssClass + "\"");
            WriteAttribute(writer, "title", title);
            WriteLiteralTo(writer, " data-help=\"" + helpEntry + "\"></i>\r\n");
        }

        /// <summary>
        /// format goes unencoded into a single-quoted attribute, which is fine for the fixed
        /// patterns passed here. The example text is HTML-encoded.
        /// </summary>
        private static void WriteFormatOption(TextWriter writer, string format, string example)
        {
            WriteLiteralTo(writer, "                            <li data-value='" + format + "'><a>");
            WriteTo(writer, example);
            WriteLiteralTo(writer, "</a></li>\r\n");
        }

        /// <summary>
        /// Writes ` name="value"` with a leading space, so it can be appended right after a tag
        /// name or another attribute. A null value writes nothing. An empty string still writes the
        /// attribute with an empty value. The name is raw; only the value is encoded.
        /// </summary>
        private static void WriteAttribute(TextWriter writer, string name, object value)
        {
            if (value == null)
            {
                return;
            }

            WriteLiteralTo(writer, " " + name + "=\"");
            WriteTo(writer, value);
            WriteLiteralTo(writer, "\"");
        }
    }
}
