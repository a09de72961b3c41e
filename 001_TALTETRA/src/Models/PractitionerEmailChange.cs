namespace TALTETRA.Models
{
    /// <summary>
    /// The change e-mail form: the new address must be typed twice.
    /// </summary>
    public class PractitionerEmailChange : PractitionerEmailChangeInput
    {
        public string ConfirmNewPassword { get; set; }
    }
}
