/*
 * Renders an institution inspection page. It writes an empty table with six column headers, then
 * fills two named sections: "Css" with DataTables stylesheet links, and "Scripts" with DataTables
 * script tags plus inline JavaScript. The script puts the table in server-side mode, so every
 * page, search or sort change sends a GET request to the GetInstitutionInspection action, and each
 * returned row is mapped onto the six columns. A markAsInspected function posts one institution id
 * to the Inspected action and reloads the table when the response reports success.
 */
using TALTETRA.Config;
using TALTETRA.Security;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Razor;
using Microsoft.AspNetCore.Mvc.Razor.Internal;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.AspNetCore.Mvc.ViewFeatures;
using Microsoft.AspNetCore.Razor.Hosting;
using System.Threading.Tasks;

namespace AspNetCoreGeneratedDocument
{
    /// <summary>
    /// The identifier links this class to the view path that it renders for.
    /// </summary>
    [RazorCompiledItemMetadata("Identifier", "/Views/Institution/InstitutionInspection.cshtml")]
    internal sealed class Views_Institution_InstitutionInspection : RazorPage<object>
    {
        /// <summary>
        /// App-relative paths starting with "~"; WriteUrlAttribute resolves each one and writes the
        /// links in array order.
        /// </summary>
        private static readonly string[] StyleSheets =
        {
            "~/assets/plugins/datatables.net-bs5/css/dataTables.bootstrap5.min.css",
            "~/assets/plugins/datatables.net-responsive-bs5/css/responsive.bootstrap5.min.css",
            "~/assets/plugins/datatables.net-fixedheader-bs5/css/fixedHeader.bootstrap5.min.css"
        };

        /// <summary>
        /// Order matters: the core jquery.dataTables file loads first, and each extension's base
        /// file loads before its bootstrap5 styling file, because the later files build on the
        /// earlier ones.
        /// </summary>
        private static readonly string[] Scripts =
        {
            "~/assets/plugins/datatables.net/js/jquery.dataTables.min.js",
            "~/assets/plugins/datatables.net-bs5/js/dataTables.bootstrap5.min.js",
            "~/assets/plugins/datatables.net-responsive/js/dataTables.responsive.min.js",
            "~/assets/plugins/datatables.net-responsive-bs5/js/responsive.bootstrap5.min.js",
            "~/assets/plugins/datatables.net-fixedheader/js/dataTables.fixedHeader.min.js",
            "~/assets/plugins/datatables.net-fixedheader-bs5/js/fixedHeader.bootstrap5.min.js"
        };

        /// <summary>
        /// Properties marked RazorInject are filled from dependency injection before ExecuteAsync
        /// runs.
        /// </summary>
        [RazorInject]
        public IHttpContextAccessor _httpContext { get; private set; }

        [RazorInject]
        public IAppConfig _config { get; private set; }

        [RazorInject]
        public ILoginSessionBL _session { get; private set; }

        [RazorInject]
        public IModelExpressionProvider ModelExpressionProvider { get; private set; }

        [RazorInject]
        public IUrlHelper Url { get; private set; }

        [RazorInject]
        public IViewComponentHelper Component { get; private set; }

        [RazorInject]
        public IJsonHelper Json { get; private set; }

        [RazorInject]
        public IHtmlHelper<object> Html { get; private set; }

        public override async Task ExecuteAsync()
        {
            WriteLiteral("\r\n");

            // These values go into the dynamic ViewBag before any markup is written, so they are
            // set for the rest of the render.
            ViewBag.Administration = "active";
            ViewBag.Action = "Institution List";
            ViewBag.Caption = "Institution List";
            ViewBag.PageHeader = "";

            LoginSession login = _session.GetUser(_httpContext.HttpContext);

            // The table has only a header, because rows arrive later through the AJAX source. The
            // script selects the table by the id "Institution", and the six headers line up with
            // the six entries in the script's columns array.
            WriteLiteral("\r\n<div class=\"panel-body\">\r\n    <table id=\"Institution\" class=\"table table-striped table-bordered align-middle\">\r\n        <thead>\r\n            <tr>\r\n                <th width=\"12%\" data-orderable=\"false\">Manage</th>\r\n                <th class=\"text-nowrap\">Registration Number</th>\r\n                <th class=\"text-nowrap\">Institution Name</th>\r\n                <th class=\"text-nowrap\">Parent Council</th>\r\n                <th class=\"text-nowrap\">Status</th>\r\n                <th class=\"text-nowrap\">Registration Date</th>\r\n            </tr>\r\n        </thead>\r\n    </table>\r\n</div>\r\n\r\n\r\n");

            // DefineSection only registers this callback, so its writes go to the "Css" section
            // and not into the page body.
            DefineSection("Css", async () =>
            {
                WriteLiteral("\r\n    <!-- ================== BEGIN page-css ================== -->\r\n");
                foreach (var styleSheet in StyleSheets)
                {
                    WriteLiteral("    <link");
                    WriteUrlAttribute("href", styleSheet);
                    WriteLiteral(" rel=\"stylesheet\" />\r\n");
                }
                WriteLiteral("    <!-- ================== END page-css ================== -->\r\n");
            });

            WriteLiteral("\r\n");

            // The script tags come before the inline block, so DataTable is defined by the time
            // document ready fires.
            DefineSection("Scripts", async () =>
            {
                WriteLiteral("\r\n    <!-- ================== BEGIN Additional Scripts ================== -->\r\n");
                foreach (var script in Scripts)
                {
                    WriteLiteral("    <script");
                    WriteUrlAttribute("src", script);
                    WriteLiteral("></script>\r\n");
                }

                // Write HTML-encodes the URL resolved by Url.Action and places it inside a
                // JavaScript string literal.
                WriteLiteral("    <script>\r\n        $(document).ready(function () {\r\n            $('#Institution').DataTable({\r\n                \"processing\": true,\r\n                \"serverSide\": true,\r\n                \"ajax\": {\r\n                    \"url\": \"");
                Write(Url.Action("GetInstitutionInspection", "Institution"));
                // The data callback adds searchTerm, sortColumn and sortOrder to each request.
                // With the default order [[2,'asc']], sortColumn is columns[2].data, which is
                // "InstitutionName", and sortOrder is "asc". dataSrc turns camelCase response
                // fields into the PascalCase keys that the columns use. A missing field becomes an
                // empty string, except status, which shows "Pending Inspection".
                WriteLiteral("\",\r\n                    \"type\": \"GET\",\r\n                    \"data\": function (d) {\r\n                        d.draw = d.draw;\r\n                        d.start = d.start;\r\n                        d.length = d.length;\r\n                        d.searchTerm = d.search.value;\r\n                        d.sortColumn = d.columns[d.order[0].column].data;\r\n                        d.sortOrder = d.order[0].dir;\r\n                    },\r\n                    \"dataSrc\": function (json) {\r\n                        var processedData = json.data.map(item => {\r\n                            return {\r\n                                Manage: item.manage || \"\",\r\n                                RegistrationNumber: item.registrationNumber || \"\",\r\n                                InstitutionName: item.institutionName || \"\",\r\n\r\n                                CouncilName: item.councilName || \"\",\r\n                                RegistrationDate: item.registrationDate || \"\",\r\n                                Status: item.status || \"Pending Inspection\"\r\n                            };\r\n                        });\r\n                        return processedData;\r\n                    }\r\n                },\r\n                \"order\": [[2, 'asc']],\r\n                \"columns\": [\r\n                    { \"data\": \"Manage\", \"orderable\": false, \"defaultContent\": \"\" },\r\n                    { \"data\": \"RegistrationNumber\" },\r\n                    { \"data\": \"InstitutionName\" },\r\n                    { \"data\": \"CouncilName\" },\r\n                    { \"data\": \"Status\" },\r\n                    { \"data\": \"RegistrationDate\" }\r\n\r\n                ]\r\n            });\r\n        });\r\n\r\n        function markAsInspected(institutionId) {\r\n            var institution = {\r\n                InstitutionId: institutionId\r\n            };\r\n\r\n            // Send the POST request via AJAX\r\n            $.ajax({\r\n                type: \"POST\",\r\n                url: '");
                // The request body is a single form field named "input" that holds the JSON text
                // of an object with an InstitutionId field.
                Write(Url.Action("Inspected", "Institution"));
                // Passing false to ajax.reload keeps the current page position. A response without
                // success, or a transport error, shows an alert and leaves the table as it is.
                WriteLiteral("',\r\n                data: { input: JSON.stringify(institution) },\r\n                success: function (response) {\r\n                    console.log(response);\r\n                    if (response.success) {\r\n                        // Reload the table after success to reflect the changes\r\n                        $('#Institution').DataTable().ajax.reload(null, false);\r\n                    } else {\r\n                        alert(\"Failed to update: \");\r\n                    }\r\n                },\r\n                error: function (xhr, status, error) {\r\n                    console.error(\"Error occurred: \" + error);\r\n                    alert(\"An error occurred while updating.\");\r\n                }\r\n            });\r\n        }\r\n    </script>\r\n\r\n    <!-- ================== END Additional Scripts ================== -->\r\n");
            });
        }

        /// <summary>
        /// Writes the attribute as name='value' with one value. Url.Content turns the leading "~"
        /// into the app's base path, so "~/assets/x.css" under root "/" becomes "/assets/x.css".
        /// Passing false marks the value as non-literal, so it is HTML-encoded.
        /// </summary>
        private void WriteUrlAttribute(string name, string path)
        {
            BeginWriteAttribute(name, " " + name + "='", 0, "'", 0, 1);
            WriteAttributeValue("", 0, Url.Content(path), 0, path.Length, false);
            EndWriteAttribute();
        }
    }
}
