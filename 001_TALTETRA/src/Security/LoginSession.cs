/*
 * Turns a PersonLogin into an authentication cookie and reads the cookie's claims back into a
 * LoginSession. SetCookie writes eight claims under fixed type strings and signs in with the
 * cookie scheme. GetUser looks up those same strings on the request's user, so renaming a type on
 * one side only makes GetUser fall back to its defaults. SignOut removes the cookie, and
 * LoginSessionBL keeps no state between calls.
 */
namespace TALTETRA.Security
{
    using Microsoft.AspNetCore.Authentication;
    using Microsoft.AspNetCore.Authentication.Cookies;
    using Microsoft.AspNetCore.Http;
    using System;
    using System.Linq;
    using System.Security.Claims;
    using System.Security.Principal;
    using System.Threading.Tasks;
    using System.Collections.Generic;

    public class LoginSession
    {
        public long PersonId { get; set; }
        public int RoleId { get; set; }
        public bool RoleReadWrite { get; set; }
        public string UserName { get; set; }
        public string FullName { get; set; }
        public string EmailAddress { get; set; }
        public string RoleName { get; set; }
        public string AvatarUrl { get; set; }
    }

    public class LoginSessionBL : ILoginSessionBL
    {
        public LoginSessionBL()
        {
            
        }
        /// <summary>
        /// Missing claims give "system" for the four text fields, an empty avatar, false for
        /// read-write and 0 for both ids, so an anonymous request yields a "system" session rather
        /// than null. A claim that is present but not a valid number or boolean makes its Parse
        /// call throw.
        /// </summary>
        public LoginSession GetUser(HttpContext httpContext)
        { 
            IEnumerable<Claim> claims = httpContext.User.Claims;

            // If a claim type appears more than once, FirstOrDefault keeps the first claim of that
            // type.
            Claim emailaddressClaim = claims.Where(c => c.Type == "EmailAddress").FirstOrDefault();
            Claim usernameClaim = claims.Where(c => c.Type == "UserName").FirstOrDefault();
            Claim fullnameClaim = claims.Where(c => c.Type == "FullName").FirstOrDefault();
            Claim roleIdClaim = claims.Where(c => c.Type == "RoleId").FirstOrDefault();
            Claim roleNameClaim = claims.Where(c => c.Type == "RoleName").FirstOrDefault();
            Claim avatarClaim = claims.Where(c => c.Type == "Avatar").FirstOrDefault();
            Claim readWriteClaim = claims.Where(c => c.Type == "ReadWrite").FirstOrDefault();
            Claim idClaim = claims.Where(c => c.Type == ClaimTypes.NameIdentifier).FirstOrDefault();

            string email = emailaddressClaim != null ? emailaddressClaim.Value : "system";
            string username = usernameClaim != null ? usernameClaim.Value : "system"; ;
            string fullname = fullnameClaim != null ? fullnameClaim.Value : "system"; ;
            string roleName = roleNameClaim != null ? roleNameClaim.Value : "system";
            string avatarUrl = avatarClaim != null ? avatarClaim.Value : string.Empty;
            // SetCookie stores bool.ToString(), which is "True" or "False", and bool.Parse reads
            // that back without regard to case.
            bool roleReadWrite = readWriteClaim != null ? bool.Parse(readWriteClaim.Value) : false;
            int roleId = roleIdClaim != null ? int.Parse(roleIdClaim.Value) : 0;
            int personId = idClaim != null ? int.Parse(idClaim.Value) : 0;
            return new LoginSession { EmailAddress = email, FullName = fullname, PersonId = personId, RoleId = roleId, UserName = username, RoleName = roleName, RoleReadWrite = roleReadWrite, AvatarUrl = avatarUrl };
        }

        public async Task SignOut(HttpContext httpContext)
        { 
            await httpContext.SignOutAsync(CookieAuthenticationDefaults.AuthenticationScheme,
            new AuthenticationProperties
            {
                ExpiresUtc = DateTime.UtcNow.AddDays(-1)
            });
        }
        /// <summary>
        /// Every claim value must be non-null, because the Claim constructor throws
        /// ArgumentNullException on a null value. That covers the email address, user name, role
        /// name and avatar image, so Person, Email and Role must all be loaded. FullName joins
        /// first and last name with one space, so "Ann" and "Lee" give "Ann Lee".
        /// </summary>
        public async Task SetCookie(HttpContext httpContext, TALTETRA.PersonLogin user)
        {
            string fullname = string.Format("{0} {1}", user.Person.FirstName, user.Person.LastName);
            ClaimsPrincipal principal = new System.Security.Claims.ClaimsPrincipal(new System.Security.Claims.ClaimsIdentity(new List<Claim>
                    {
                        new Claim(ClaimTypes.NameIdentifier,user.PersonId.ToString()),
                        new Claim("EmailAddress", user.Person.Email.EmailAddress),
                        new Claim("UserName", user.UserName),
                        new Claim("FullName", fullname),
                        new Claim("RoleId", user.RoleId.ToString()),
                        new Claim("ReadWrite", user.Role.ReadWrite.ToString()),
                        new Claim("RoleName",  user.Role.RoleName),
                        new Claim("Avatar",  user.Person.AvatarImage)
                    }, "Cookies"));
        
            // With RememberLogin true the cookie is persistent and outlives the browser session;
            // otherwise it is a session cookie.
            await httpContext.SignInAsync(CookieAuthenticationDefaults.AuthenticationScheme, principal, new AuthenticationProperties
            {
                IsPersistent = user.RememberLogin
            });
        }
    }
}
