/*
 * Declares cookie-based sign-in handling for an HttpContext: read the current user, write the
 * cookie and sign out.
 */
using Microsoft.AspNetCore.Http;

namespace TALTETRA.Security;

public interface ILoginSessionBL
{
    LoginSession GetUser(HttpContext httpContext);
    Task SignOut(HttpContext httpContext);
    Task SetCookie(HttpContext httpContext, PersonLogin user);
}
