#pragma warning disable 1591

namespace AspNetCoreGeneratedDocument
{
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Razor;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Mvc.ViewFeatures;

    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Views/Shared/_ThemeSetting.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    #nullable restore
    internal sealed class Views_Shared__ThemeSetting : Microsoft.AspNetCore.Mvc.Razor.RazorPage<dynamic>
    #nullable disable
    {
        #pragma warning disable 1998
        public override async System.Threading.Tasks.Task ExecuteAsync()
        {
            WriteLiteral("<a href=\"javascript:;\" data-toggle=\"theme-panel-expand\" class=\"theme-collapse-btn\"><i class=\"fa fa-cog\"></i></a>\r\n<div class=\"theme-panel-content\" data-scrollbar=\"true\" data-height=\"100%\">\r\n    <h5>App Settings</h5>\r\n\r\n    <!-- BEGIN theme-list -->\r\n    <div class=\"theme-list\">\r\n        <div class=\"theme-list-item\"><a href=\"javascript:;\" class=\"theme-list-link bg-red\" data-theme-class=\"theme-red\" data-toggle=\"theme-selector\" data-bs-toggle=\"tooltip\" data-bs-trigger=\"hover\" data-bs-container=\"body\" data-bs-title=\"Red\">&nbsp;</a></div>\r\n        <div class=\"theme-list-item\"><a href=\"javascript:;\" class=\"theme-list-link bg-pink\" data-theme-class=\"theme-pink\" data-toggle=\"theme-selector\" data-bs-toggle=\"tooltip\" data-bs-trigger=\"hover\" data-bs-container=\"body\" data-bs-title=\"Pink\">&nbsp;</a></div>\r\n        <div class=\"theme-list-item\"><a href=\"javascript:;\" class=\"theme-list-link bg-orange\" data-theme-class=\"theme-orange\" data-toggle=\"theme-selector\" data-bs-toggle=\"tooltip\" data-bs-trigger=\"hover\" data-bs-contain");
            WriteLiteral("er=\"body\" data-bs-title=\"Orange\">&nbsp;</a></div>\r\n        <div class=\"theme-list-item\"><a href=\"javascript:;\" class=\"theme-list-link bg-yellow\" data-theme-class=\"theme-yellow\" data-toggle=\"theme-selector\" data-bs-toggle=\"tooltip\" data-bs-trigger=\"hover\" data-bs-container=\"body\" data-bs-title=\"Yellow\">&nbsp;</a></div>\r\n        <div class=\"theme-list-item\"><a href=\"javascript:;\" class=\"theme-list-link bg-lime\" data-theme-class=\"theme-lime\" data-toggle=\"theme-selector\" data-bs-toggle=\"tooltip\" data-bs-trigger=\"hover\" data-bs-container=\"body\" data-bs-title=\"Lime\">&nbsp;</a></div>\r\n        <div class=\"theme-list-item\"><a href=\"javascript:;\" class=\"theme-list-link bg-green\" data-theme-class=\"theme-green\" data-toggle=\"theme-selector\" data-bs-toggle=\"tooltip\" data-bs-trigger=\"hover\" data-bs-container=\"body\" data-bs-title=\"Green\">&nbsp;</a></div>\r\n        <div class=\"theme-list-item\"><a href=\"javascript:;\" class=\"theme-list-link bg-teal\" data-theme-class=\"theme-teal\" data-toggle=\"theme-selector\" data-bs-toggle=\"toolt");
            WriteLiteral("ip\" data-bs-trigger=\"hover\" data-bs-container=\"body\" data-bs-title=\"Teal\">&nbsp;</a></div>\r\n        <div class=\"theme-list-item\"><a href=\"javascript:;\" class=\"theme-list-link bg-cyan\" data-theme-class=\"theme-cyan\" data-toggle=\"theme-selector\" data-bs-toggle=\"tooltip\" data-bs-trigger=\"hover\" data-bs-container=\"body\" data-bs-title=\"Cyan\">&nbsp;</a></div>\r\n        <div class=\"theme-list-item\"><a href=\"javascript:;\" class=\"theme-list-link bg-blue\" data-theme-class=\"theme-blue\" data-toggle=\"theme-selector\" data-bs-toggle=\"tooltip\" data-bs-trigger=\"hover\" data-bs-container=\"body\" data-bs-title=\"Blue\">&nbsp;</a></div>\r\n        <div class=\"theme-list-item\"><a href=\"javascript:;\" class=\"theme-list-link bg-purple\" data-theme-class=\"theme-purple\" data-toggle=\"theme-selector\" data-bs-toggle=\"tooltip\" data-bs-trigger=\"hover\" data-bs-container=\"body\" data-bs-title=\"Purple\">&nbsp;</a></div>\r\n        <div class=\"theme-list-item\"><a href=\"javascript:;\" class=\"theme-list-link bg-indigo\" data-theme-class=\"theme-indigo\" data-tog");
            WriteLiteral("gle=\"theme-selector\" data-bs-toggle=\"tooltip\" data-bs-trigger=\"hover\" data-bs-container=\"body\" data-bs-title=\"Indigo\">&nbsp;</a></div>\r\n        <div class=\"theme-list-item\"><a href=\"javascript:;\" class=\"theme-list-link bg-black\" data-theme-class=\"theme-gray-600\" data-toggle=\"theme-selector\" data-bs-toggle=\"tooltip\" data-bs-trigger=\"hover\" data-bs-container=\"body\" data-bs-title=\"Black\">&nbsp;</a></div>\r\n    </div>\r\n    <!-- END theme-list -->\r\n\r\n    <div class=\"theme-panel-divider\"></div>\r\n\r\n    <div class=\"row mt-10px\">\r\n        <div class=\"col-8 control-label text-dark fw-bold\">\r\n            <div>Dark Mode <span class=\"badge bg-primary ms-1 py-2px position-relative\" style=\"top: -1px;\">NEW</span></div>\r\n            <div class=\"lh-14\">\r\n                <small class=\"text-dark opacity-50\">\r\n                    Adjust the appearance to reduce glare and give your eyes a break.\r\n                </small>\r\n            </div>\r\n        </div>\r\n        <div class=\"col-4 d-flex\">\r\n            <div class=\"form-check form");
            WriteLiteral("-switch ms-auto mb-0\">\r\n                <input type=\"checkbox\" class=\"form-check-input\" name=\"app-theme-dark-mode\" id=\"appThemeDarkMode\" value=\"1\" />\r\n                <label class=\"form-check-label\" for=\"appThemeDarkMode\">&nbsp;</label>\r\n            </div>\r\n        </div>\r\n    </div>\r\n\r\n    <div class=\"theme-panel-divider\"></div>\r\n\r\n    <!-- BEGIN theme-switch -->\r\n    <div class=\"row mt-10px align-items-center\">\r\n        <div class=\"col-8 control-label text-dark fw-bold\">Header Fixed</div>\r\n        <div class=\"col-4 d-flex\">\r\n            <div class=\"form-check form-switch ms-auto mb-0\">\r\n                <input type=\"checkbox\" class=\"form-check-input\" name=\"app-header-fixed\" id=\"appHeaderFixed\" value=\"1\" checked />\r\n                <label class=\"form-check-label\" for=\"appHeaderFixed\">&nbsp;</label>\r\n            </div>\r\n        </div>\r\n    </div>\r\n    <div class=\"row mt-10px align-items-center\">\r\n        <div class=\"col-8 control-label text-dark fw-bold\">Header Inverse</div>\r\n        <div class=\"col-4 d-flex\">");
            WriteLiteral("\r\n            <div class=\"form-check form-switch ms-auto mb-0\">\r\n                <input type=\"checkbox\" class=\"form-check-input\" name=\"app-header-inverse\" id=\"appHeaderInverse\" value=\"1\" checked />\r\n                <label class=\"form-check-label\" for=\"appHeaderInverse\">&nbsp;</label>\r\n            </div>\r\n        </div>\r\n    </div>\r\n    <div class=\"row mt-10px align-items-center\">\r\n        <div class=\"col-8 control-label text-dark fw-bold\">Sidebar Fixed</div>\r\n        <div class=\"col-4 d-flex\">\r\n            <div class=\"form-check form-switch ms-auto mb-0\">\r\n                <input type=\"checkbox\" class=\"form-check-input\" name=\"app-sidebar-fixed\" id=\"appSidebarFixed\" value=\"1\" checked />\r\n                <label class=\"form-check-label\" for=\"appSidebarFixed\">&nbsp;</label>\r\n            </div>\r\n        </div>\r\n    </div>\r\n    <div class=\"row mt-10px align-items-center\">\r\n        <div class=\"col-md-8 control-label text-dark fw-bold\">Gradient Enabled</div>\r\n        <div class=\"col-md-4 d-flex\">\r\n            <div cla");
            WriteLiteral("ss=\"form-check form-switch ms-auto mb-0\">\r\n                <input type=\"checkbox\" class=\"form-check-input\" name=\"app-gradient-enabled\" id=\"appGradientEnabled\" value=\"1\" />\r\n                <label class=\"form-check-label\" for=\"appGradientEnabled\">&nbsp;</label>\r\n            </div>\r\n        </div>\r\n    </div>\r\n    <!-- END theme-switch -->\r\n\r\n    <div class=\"theme-panel-divider\"></div>\r\n\r\n    <a href=\"javascript:;\" class=\"btn btn-default d-block w-100 rounded-pill\" data-toggle=\"reset-local-storage\"><b>Reset Local Storage</b></a>\r\n</div>");
        }
        #pragma warning restore 1998
        #nullable restore
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public Microsoft.AspNetCore.Mvc.ViewFeatures.IModelExpressionProvider ModelExpressionProvider { get; private set; } = default!;
        #nullable disable
        #nullable restore
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public Microsoft.AspNetCore.Mvc.IUrlHelper Url { get; private set; } = default!;
        #nullable disable
        #nullable restore
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public Microsoft.AspNetCore.Mvc.IViewComponentHelper Component { get; private set; } = default!;
        #nullable disable
        #nullable restore
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public Microsoft.AspNetCore.Mvc.Rendering.IJsonHelper Json { get; private set; } = default!;
        #nullable disable
        #nullable restore
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<dynamic> Html { get; private set; } = default!;
        #nullable disable
    }
}
#pragma warning restore 1591
