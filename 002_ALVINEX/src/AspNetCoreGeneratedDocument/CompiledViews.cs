using Microsoft.AspNetCore.Razor.Hosting;

[assembly: RazorCompiledItem(typeof(AspNetCoreGeneratedDocument.Views_Institution_InstitutionInspection), "mvc.1.0.view", "/Views/Institution/InstitutionInspection.cshtml")]
[assembly: RazorCompiledItem(typeof(AspNetCoreGeneratedDocument.Views_Shared__ThemeSetting), "mvc.1.0.view", "/Views/Shared/_ThemeSetting.cshtml")]
