using System.ComponentModel.DataAnnotations;

namespace TALTETRA.Models
{
    /// <summary>
    /// The change password form: the new password must be typed twice.
    /// </summary>
    public class ChangePasswordModel : ChangePassword
    {
        [Compare(nameof(Password))]
        public string ConfirmPassword { get; set; }
    }
}
