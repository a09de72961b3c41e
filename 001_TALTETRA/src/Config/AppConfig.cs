/*
 * Exposes application settings as typed properties over an injected IConfiguration. Each getter
 * reads the configuration again on every access, with no caching, so a reloaded value shows up on
 * the next read.
 */
using Microsoft.Extensions.Configuration;

namespace TALTETRA.Config
{

    public class AppConfig : IAppConfig
    {
        private readonly IConfiguration _config;

        public AppConfig(IConfiguration config)
        {
            _config = config;
        }

        /// <summary>
        /// GetValue&lt;int&gt; yields 0 when the key is absent, so a missing id reads as 0 rather
        /// than failing.
        /// </summary>
        public int DefaultCountryId => _config.GetValue<int>("DefaultCountryId");

        public int BaseCurrencyId => _config.GetValue<int>("BaseCurrencyId");

        public int OrganisationId => _config.GetValue<int>("OrganisationId");

        public int CategoryId => _config.GetValue<int>("CategoryId");

        public int CacheTimeoutMinutes => _config.GetValue<int>("CacheTimeoutMinutes");

        public string[] MultiAreaControllerList
        {
            get
            {
                // Splits on commas without trimming, so "Home,Admin" gives "Home" and "Admin", but
                // "Home, Admin" keeps a leading space on the second entry.
                return _config.GetValue<string>("MultiAreaController").Split(',');
            }
        }
        public string RegistrationLineItem => _config.GetValue<string>("RegistrationLineItem");
        /// <summary>
        /// Reads the "ConStr" entry under the ConnectionStrings section and is null when that entry
        /// is absent.
        /// </summary>
        public string? TALTETRAConnectionString => _config.GetConnectionString("ConStr");

        /// <summary>
        /// Each section getter binds a new object per access; Get&lt;T&gt; returns null when the
        /// section has no values, hence the nullable types.
        /// </summary>
        public Avatar? Avatar => _config.GetSection("Avatar").Get<Avatar>();

        public MailSetting? MailSetting => _config.GetSection("MailConfiguration").Get<MailSetting>();

        public SecuritySetting? Security => _config.GetSection("Security").Get<SecuritySetting>();

        public DataRepository? AppData => _config.GetSection("ApplicationData").Get<DataRepository>();

        public MailTemplateKey? MailKey => _config.GetSection("MailTemplateKey").Get<MailTemplateKey>();
        public AddressArea? AddressArea => _config.GetSection("AddressArea").Get<AddressArea>();

        public PaymentStatus? PaymentState => _config.GetSection("PaymentStatus").Get<PaymentStatus>();

        public PayNowIntegration? PayNowIntegration => _config.GetSection("PayNowIntegration").Get<PayNowIntegration>();

        public SoftwareLicence? SoftwareLicence => _config.GetSection("SoftwareLicence").Get<SoftwareLicence>();
        public InvoiceState? InvoiceState => _config.GetSection("InvoiceState").Get<InvoiceState>();

        public PaymentChannel? PaymentType => _config.GetSection("PaymentTypeChannel").Get<PaymentChannel>();
    }

}
