/*
 * Registers services and cookie sign-in, then builds the app and runs its request pipeline with
 * the default controller route.
 */
using Microsoft.AspNetCore.Authentication.Cookies;
using MailCommunication;
using Solrivel.Encryption.Service;
using TALTETRA.Mapping;
using TALTETRA.Services;

var builder = WebApplication.CreateBuilder(args);

// Non-nullable reference properties are not treated as implicitly required, so binding does not
// add validation errors when such values are missing.
builder.Services.AddControllersWithViews(o => o.SuppressImplicitRequiredAttributeForNonNullableReferenceTypes = true);
builder.Services.AddDataAccessServices().RegisterApplicationServices().AddEncryptionService();
builder.Services.AddScoped<IMailTemplateBL, MailTemplateBL>();
builder.Services.AddScoped<IMailService, MailService>();
builder.Services.AddAutoMapper(cfg => { }, typeof(MappingProfile));
builder.Services.AddHttpContextAccessor();
builder.Services.AddAuthentication(CookieAuthenticationDefaults.AuthenticationScheme)
    .AddCookie(options =>
    {
        options.LoginPath = "/Account/Login";
        options.LogoutPath = "/Account/LogOut";
        options.AccessDeniedPath = "/Home/Permission";
        options.Cookie.Name = builder.Configuration["Security:Cookie:Name"];
        // A missing setting makes GetValue return 0, giving the cookie a zero lifetime.
        options.ExpireTimeSpan = TimeSpan.FromMinutes(builder.Configuration.GetValue<int>("Security:Cookie:ExpirationMinutes"));
        // The cookie is reissued once a request arrives past half its lifetime, so active users
        // stay signed in.
        options.SlidingExpiration = true;
    });

var app = builder.Build();

if (!app.Environment.IsDevelopment())
{
    app.UseExceptionHandler("/Home/Error");
}
app.UseStaticFiles();
app.UseRouting();
// Must run before authorization so the signed-in user is known when access is checked.
app.UseAuthentication();
app.UseAuthorization();
app.MapControllerRoute("default", "{controller=Home}/{action=Index}/{id?}");

app.Run();

public partial class Program
{
}
