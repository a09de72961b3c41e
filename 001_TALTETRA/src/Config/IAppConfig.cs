/*
 * Defines the application's settings as a read-only interface plus plain property classes that
 * group related values. Most groups are integer ids, for mail templates, roles, payment channels
 * and invoice or login states, rather than enums, so their meaning comes only from the values an
 * implementation supplies. Callers read everything through IAppConfig and reach nested groups such
 * as Security.Role or PayNowIntegration.Local.
 */
namespace TALTETRA.Config
{
    /// <summary>
    /// Exposes getters only, so consumers cannot change settings through this interface. Each
    /// grouped member is nullable and must be checked before its properties are read, while the int
    /// members always yield a number.
    /// </summary>
    public interface IAppConfig
    {
        int CacheTimeoutMinutes { get; }
        DataRepository? AppData { get; }
        AddressArea? AddressArea { get; }
        /// <summary>
        /// This array is not marked nullable, unlike the grouped settings, so callers use it
        /// without a null check.
        /// </summary>
        string[] MultiAreaControllerList { get; }
        Avatar? Avatar { get; }
        int BaseCurrencyId { get; }
        int DefaultCountryId { get; }
        InvoiceState? InvoiceState { get; }
        MailTemplateKey? MailKey { get; }
        MailSetting? MailSetting { get; }
        int OrganisationId { get; }
        int CategoryId { get; }
        PaymentChannel? PaymentType { get; }
        PayNowIntegration? PayNowIntegration { get; }
        PaymentStatus? PaymentState { get; }
        SecuritySetting? Security { get; }
        SoftwareLicence? SoftwareLicence { get; }
        string? TALTETRAConnectionString { get; }
        string RegistrationLineItem { get; }
    }

    public class Avatar
    {
        public string? AvatarVirtualRootUrl { get; set; }
        public string? AvatarFolder { get; set; }
        public long MaxFileSize { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
    }

    public class AddressArea
    {
        public int InstitutionAreaId { get; set; }
        public int PersonAreaId { get; set; }
    }

    public class Cookie
    {
        public string? Name { get; set; }
        public int ExpirationMinutes { get; set; }
    }

    public class DataRepository
    {
        public string? RootPath { get; set; }
        public string? ReportFolder { get; set; }
        public string? CertificateFolder { get; set; }
        public string? GlobalRootFolder { get; set; }
    }

    public class InvoiceState
    {
        public int Paid { get; set; }
        public int OutStanding { get; set; }
    }

    public class StatusOfLogin
    {
        public int Active { get; set; }
        public int Locked { get; set; }
        public int Deactivated { get; set; }
    }

    /// <summary>
    /// Holds one integer key per mail kind; nothing here keeps the keys distinct, so two kinds set
    /// to the same number cannot be told apart.
    /// </summary>
    public class MailTemplateKey
    {
        public int ForgotPassword { get; set; }
        public int Registration { get; set; }
        public int NewInvoice { get; set; }
        public int CertificateSaved {get;set;}
        public int StaffNotification { get; set; }
        public int InstitutionRegistration {get; set; }
        public int StaffNotificationDocumentUploaded { get; set; }
        public int StaffNotificationPaymentReceived { get; set; }
        public int NewInstitutionComment { get; set; }
        public int EmailChangeRequest {get;set;}
        public int EmailChangeConfirmation {get;set;}
        
    }

    public class PaymentChannel
    {
        public int EFT { get; set; }
        public int PayNow { get; set; }
        public int EcoCash { get; set; }
    }

    public class PayNowIntegration
    {
        public string? ResultUrl { get; set; }
        public string? ReturnUrl { get; set; }
        public string? AuthenticationEmail { get; set; }
        /// <summary>
        /// Forex and Local hold two separate id and key pairs; this class does not decide which one
        /// a payment uses.
        /// </summary>
        public IntegrationConfig? Forex { get; set; }
        public IntegrationConfig? Local { get; set; }
    }

    public class IntegrationConfig
    {
        public string IntegrationId { get; set; }
        public string IntegrationKey { get; set; }
    }

    public class SecuritySetting
    {
        public int SaltSize { get; set; }
        public int MinimumPasswordSize { get; set; }
        public int SessionExpiryMinutes { get; set; }
        /// <summary>
        /// LoginStatus, Cookie and Role have no initializer, so they stay null until assigned even
        /// though their types carry no question mark.
        /// </summary>
        public StatusOfLogin LoginStatus { get; set; }
        public Cookie Cookie { get; set; }
        public SystemRole Role { get; set; }
    }

    public class SoftwareLicence
    {
        public string GemboxLicensePdf { get; set; }
        public string GemboxLicenseDocument { get; set; }
        public string GemboxLicenseSpreadSheet { get; set; }
    }

    /// <summary>
    /// Holds one integer id per role; the values come only from whatever sets these properties, and
    /// no uniqueness is enforced.
    /// </summary>
    public class SystemRole
    {
        public int Administrator { get; set; }
        public int Practitioner { get; set; }
        public int Finance { get; set; }
        public int Councils { get; set; }
        public int SecretaryGeneral { get; set; }
        public int DeputySecretaryGeneral { get; set; }
    }
}
