/*
 * Registers the program's data-access and business-logic services with the Microsoft
 * dependency-injection container through two extension methods on IServiceCollection.
 * AddDataAccessServices maps data-access interfaces to their implementations, and
 * RegisterApplicationServices maps business-logic interfaces, configuration, survey services and a
 * factory-built change-request service. Registration only records mappings; instances are created
 * later, when a service is resolved. The change-request factory asks for IChangeRequestDAL, which
 * only AddDataAccessServices registers, so both methods must run on the same collection before the
 * provider is built, though either may run first. Each method returns the collection it was given,
 * so the calls can be chained.
 */
using Microsoft.Extensions.DependencyInjection;
using Data.Access;
using TALTETRA.DataAccessLayer;
using TALTETRA.Notify.Interfaces;
using TALTETRA.Notify.Logic;
using TALTETRA.Survey.Dal;
using TALTETRA.Survey.Interfaces;
using TALTETRA.Survey.Logic;
using TALTETRA.Config;

namespace TALTETRA.Services
{
    /// <summary>
    /// Declared static because C# extension methods must live in a non-generic static class; the
    /// "this" parameters let startup code call these as services.AddDataAccessServices().
    /// </summary>
    public static class DependencyContainer
    {
        /// <summary>
        /// Adds every data-access mapping to the given collection. Except for DbHelper, each
        /// mapping is scoped: one instance per container scope, shared by everything resolved in
        /// that scope and disposed when the scope ends.
        /// </summary>
        public static IServiceCollection AddDataAccessServices(this IServiceCollection services)
        {
            // DbHelper is a singleton, so one instance lives for the whole provider and is handed
            // to every scoped consumer across all scopes. A singleton must not take scoped
            // services in its constructor, because it would keep the first scope's instance past
            // that scope's end.
            services.AddSingleton<IDbHelper, DbHelper>();
            // IRoleDAL is added again further down with the same implementation. A single resolve
            // returns the last registration, while a request for IEnumerable<IRoleDAL> yields two
            // separate RoleDAL instances.
            services.AddScoped<IRoleDAL, RoleDAL>();
            services.AddScoped<ITitleDAL, TitleDAL>();
            services.AddScoped<IGenderDAL, GenderDAL>();
            services.AddScoped<IEmailTypeDAL, EmailTypeDAL>();
            services.AddScoped<IPhoneTypeDAL, PhoneTypeDAL>();
            services.AddScoped<IAddressTypeDAL, AddressTypeDAL>();
            services.AddScoped<IUnitSubTypeDAL, UnitSubTypeDAL>();
            services.AddScoped<IDesignationTypeDAL, DesignationTypeDAL>();
            services.AddScoped<IInstitutionTypeDAL, InstitutionTypeDAL>();
            services.AddScoped<IInstitutionSubTypeDAL, InstitutionSubTypeDAL>();
            services.AddScoped<IRegistrationStatusDAL, RegistrationStatusDAL>();
            services.AddScoped<IPractitionerStatusDAL, PractitionerStatusDAL>();
            services.AddScoped<IInstitutionNatureDAL, InstitutionNatureDAL>();
            services.AddScoped<IInstitutionClassDAL, InstitutionClassDAL>();
            services.AddScoped<IDocumentCategoryDAL, DocumentCategoryDAL>();
            services.AddScoped<IDocumentTypeDAL, DocumentTypeDAL>();
            services.AddScoped<IFeeCategoryDAL, FeeCategoryDAL>();
            services.AddScoped<IFeeDAL, FeeDAL>();
            services.AddScoped<ICurrencyDAL, CurrencyDAL>();
            services.AddScoped<IExchangeRateDAL, ExchangeRateDAL>();
            services.AddScoped<IUploadDAL, UploadDAL>();
            services.AddScoped<IPersonDAL, PersonDAL>();
            services.AddScoped<IInstitutionUnitDAL, InstitutionUnitDAL>();
            services.AddScoped<IInstitutionDAL, InstitutionDAL>();
            services.AddScoped<IInstitutionAddressDAL, InstitutionAddressDAL>();
            services.AddScoped<IAddressDAL, AddressDAL>();
            services.AddScoped<IInstitutionPhoneDAL, InstitutionPhoneDAL>();
            services.AddScoped<IInstitutionEmailDAL, InstitutionEmailDAL>();
            services.AddScoped<IPersonAddressDAL, PersonAddressDAL>();
            services.AddScoped<IPersonPhoneDAL, PersonPhoneDAL>();
            services.AddScoped<IPersonEmailDAL, PersonEmailDAL>();
            // Second IRoleDAL mapping; being the later one, it is what single resolves of IRoleDAL
            // use.
            services.AddScoped<IRoleDAL, RoleDAL>();
            services.AddScoped<IRoleMenuDAL, RoleMenuDAL>();
            services.AddScoped<IPersonLoginDAL, PersonLoginDAL>();
            services.AddScoped<ILoginStatusDAL, LoginStatusDAL>();
            services.AddScoped<ICouncilDAL, CouncilDAL>();
            services.AddScoped<ICountryDAL, CountryDAL>();
            services.AddScoped<IProvinceDAL, ProvinceDAL>();
            services.AddScoped<ICityDAL, CityDAL>();
            services.AddScoped<IProfessionDAL, ProfessionDAL>();
            services.AddScoped<IPractitionerDAL, PractitionerDAL>();
            services.AddScoped<IContactPhoneDAL, ContactPhoneDAL>();
            services.AddScoped<IContactEmailDAL, ContactEmailDAL>();
            services.AddScoped<IPractitionerInstitutionDAL, PractitionerInstitutionDAL>();
            services.AddScoped<IInstitutionRenewalDAL, InstitutionRenewalDAL>();
            services.AddScoped<IOrganisationDAL, OrganisationDAL>();
            services.AddScoped<IOrganisationAddressDAL, OrganisationAddressDAL>();
            services.AddScoped<IInvoiceDAL, InvoiceDAL>();
            services.AddScoped<IInvoiceItemDAL, InvoiceItemDAL>();
            services.AddScoped<IInvoiceAddressDAL, InvoiceAddressDAL>();
            services.AddScoped<IBankDAL, BankDAL>();
            services.AddScoped<IBankAccountDAL, BankAccountDAL>();
            services.AddScoped<IBankAccountTypeDAL, BankAccountTypeDAL>();
            services.AddScoped<IPaymentDAL, PaymentDAL>();
            services.AddScoped<IPaymentTypeDAL, PaymentTypeDAL>();
            services.AddScoped<ICertificateDAL, CertificateDAL>();
            services.AddScoped<IInstitutionApprovalDAL, InstitutionApprovalDAL>();
            services.AddScoped<IReportDAL, ReportDAL>();
            services.AddScoped<ICommentDAL, CommentDAL>();
            services.AddScoped<ICommentTypeDAL, CommentTypeDAL>();
            services.AddScoped<IDashboardDAL, DashboardDAL>();

            // These mappings follow the same scoped pattern as the ones above.
            services.AddScoped<IApplicationDAL, ApplicationDAL>();
            services.AddScoped<IApplicationNatureDAL, ApplicationNatureDAL>();
            services.AddScoped<IUserInfoDAL, UserInfoDAL>();
            services.AddScoped<IAuditLogDAL, AuditLogDAL>();
            services.AddScoped<ICertificateReprintDAL, CertificateReprintDAL>();
            services.AddScoped<IUserNotificationDAL, UserNotificationDAL>();
            services.AddScoped<IInvoiceStatusDAL, InvoiceStatusDAL>();

            // IChangeRequestDAL is consumed by the hand-written ChangeRequestBL factory in
            // RegisterApplicationServices, so removing it here makes resolving IChangeRequestBL
            // fail.
            services.AddScoped<IChangeRequestDAL, ChangeRequestDAL>();

            return services;
        }

        /// <summary>
        /// Adds configuration and every business-logic mapping, nearly all scoped, so a business
        /// service and the data-access services it receives within a scope share one lifetime.
        /// </summary>
        public static IServiceCollection RegisterApplicationServices(this IServiceCollection services)
        {
            // AppConfig is a singleton, so every consumer in every scope reads one shared
            // instance; scoped services may depend on it, but it must not depend on scoped ones.
            services.AddSingleton<IAppConfig, AppConfig>();
            services.AddScoped<ITitleBL, TitleBL>();
            services.AddScoped<IGenderBL, GenderBL>();
            services.AddScoped<IEmailTypeBL, EmailTypeBL>();
            services.AddScoped<IPhoneTypeBL, PhoneTypeBL>();
            services.AddScoped<IAddressTypeBL, AddressTypeBL>();
            services.AddScoped<IUnitSubTypeBL, UnitSubTypeBL>();
            services.AddScoped<IInstitutionTypeBL, InstitutionTypeBL>();
            services.AddScoped<IInstitutionSubTypeBL, InstitutionSubTypeBL>();
            services.AddScoped<IDesignationTypeBL, DesignationTypeBL>();
            services.AddScoped<IRegistrationStatusBL, RegistrationStatusBL>();
            services.AddScoped<IPractitionerStatusBL, PractitionerStatusBL>();
            services.AddScoped<IInstitutionNatureBL, InstitutionNatureBL>();
            services.AddScoped<IInstitutionClassBL, InstitutionClassBL>();
            services.AddScoped<IDocumentCategoryBL, DocumentCategoryBL>();
            services.AddScoped<IDocumentTypeBL, DocumentTypeBL>();
            services.AddScoped<IFeeCategoryBL, FeeCategoryBL>();
            services.AddScoped<IFeeBL, FeeBL>();
            services.AddScoped<ICurrencyBL, CurrencyBL>();
            services.AddScoped<IExchangeRateBL, ExchangeRateBL>();
            services.AddScoped<IUploadBL, UploadBL>();
            services.AddScoped<IInstitutionBL, InstitutionBL>();
            services.AddScoped<IInstitutionAddressBL, InstitutionAddressBL>();
            services.AddScoped<IAddressBL, AddressBL>();
            services.AddScoped<IInstitutionPhoneBL, InstitutionPhoneBL>();
            services.AddScoped<IInstitutionEmailBL, InstitutionEmailBL>();
            services.AddScoped<IInstitutionUnitBL, InstitutionUnitBL>();
            services.AddScoped<IPersonAddressBL, PersonAddressBL>();
            services.AddScoped<IPersonPhoneBL, PersonPhoneBL>();
            services.AddScoped<IPersonEmailBL, PersonEmailBL>();
            services.AddScoped<IPersonBL, PersonBL>();
            services.AddScoped<IPersonLoginBL, PersonLoginBL>();
            // Fully qualified because the session service lives in the TALTETRA.Security
            // namespace, which this file does not import.
            services.AddScoped<TALTETRA.Security.ILoginSessionBL, TALTETRA.Security.LoginSessionBL>();
            services.AddScoped<ILoginStatusBL, LoginStatusBL>();
            services.AddScoped<IRoleBL, RoleBL>();
            services.AddScoped<IRoleMenuBL, RoleMenuBL>();
            services.AddScoped<ICouncilBL, CouncilBL>();
            services.AddScoped<ICountryBL, CountryBL>();
            services.AddScoped<IProvinceBL, ProvinceBL>();
            services.AddScoped<ICityBL, CityBL>();
            services.AddScoped<IProfessionBL, ProfessionBL>();
            services.AddScoped<IPractitionerBL, PractitionerBL>();
            services.AddScoped<IContactPhoneBL, ContactPhoneBL>();
            services.AddScoped<IContactEmailBL, ContactEmailBL>();
            services.AddScoped<IPractitionerInstitutionBL, PractitionerInstitutionBL>();
            services.AddScoped<IInstitutionRenewalBL, InstitutionRenewalBL>();
            services.AddScoped<IOrganisationBL, OrganisationBL>();
            services.AddScoped<IOrganisationAddressBL, OrganisationAddressBL>();
            services.AddScoped<IInvoiceBL, InvoiceBL>();
            services.AddScoped<IInvoiceItemBL, InvoiceItemBL>();
            services.AddScoped<IInvoiceAddressBL, InvoiceAddressBL>();
            services.AddScoped<IBankBL, BankBL>();
            services.AddScoped<IBankAccountBL, BankAccountBL>();
            services.AddScoped<IBankAccountTypeBL, BankAccountTypeBL>();
            services.AddScoped<IPaymentBL, PaymentBL>();
            services.AddScoped<IPaymentTypeBL, PaymentTypeBL>();
            services.AddScoped<ICertificateBL, CertificateBL>();
            services.AddScoped<IInstitutionApprovalBL, InstitutionApprovalBL>();
            services.AddScoped<IReportBL, ReportBL>();
            services.AddScoped<ICommentBL, CommentBL>();
            services.AddScoped<ICommentTypeBL, CommentTypeBL>();
            services.AddScoped<IDashboardBL, DashboardBL>();

            services.AddScoped<IApplicationBL, ApplicationBL>();
            services.AddScoped<IApplicationNatureBL, ApplicationNatureBL>();
            // IStaffNotifyBL comes from the Notify namespace and has no matching data-access
            // registration in this file.
            services.AddScoped<IStaffNotifyBL, StaffNotifyBL>();
            services.AddScoped<IUserNotificationBL, UserNotificationBL>();
            services.AddScoped<IAuditLogBL, AuditLogBL>();
            services.AddScoped<ICertificateReprintBL, CertificateReprintBL>();
            services.AddScoped<IInvoiceStatusBL, InvoiceStatusBL>();
            // The survey data-access mapping is registered here rather than in
            // AddDataAccessServices, so survey data access exists only in collections where
            // RegisterApplicationServices has run.
            services.AddScoped<ISurveyDal, SurveyDal>();
            // The interface is spelled ISurveyBl and the implementation SurveyBL; they are
            // distinct identifiers, and both spellings must be kept as written.
            services.AddScoped<ISurveyBl, SurveyBL>();

            // Built with a factory instead of a plain type mapping, so the container does not
            // choose a constructor itself; the arguments are listed by hand, in the order the
            // constructor expects. sp is the provider of the scope being served, so each scoped
            // dependency is the same instance that the rest of that scope receives.
            // GetRequiredService throws InvalidOperationException if any listed interface is
            // unregistered, for example IChangeRequestDAL when AddDataAccessServices was not
            // called. Adding or reordering a ChangeRequestBL constructor parameter means updating
            // this list as well.
            services.AddScoped<IChangeRequestBL>(sp => new ChangeRequestBL(
                sp.GetRequiredService<IChangeRequestDAL>(),
                sp.GetRequiredService<IPractitionerBL>(),
                sp.GetRequiredService<IInstitutionBL>(),
                sp.GetRequiredService<IAddressBL>(),
                sp.GetRequiredService<IInstitutionAddressBL>(),
                sp.GetRequiredService<IContactEmailBL>(),
                sp.GetRequiredService<IInstitutionEmailBL>(),
                sp.GetRequiredService<IContactPhoneBL>(),
                sp.GetRequiredService<IInstitutionPhoneBL>(),
                sp.GetRequiredService<IPersonEmailBL>(),
                sp.GetRequiredService<IPersonPhoneBL>(),
                sp.GetRequiredService<IPractitionerInstitutionBL>(),
                sp.GetRequiredService<IInstitutionUnitBL>(),
                sp.GetRequiredService<IPersonLoginBL>(),
                sp.GetRequiredService<IPersonAddressBL>()
            ));
            // Returns the same collection so further registrations can be chained onto this call.
            return services;
        }
    }
}
