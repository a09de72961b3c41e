/*
 * Registers AutoMapper maps between security, contact and entity types. Maps marked ReverseMap
 * work in both directions; the rest run only from the left type to the right, so mapping back
 * needs its own CreateMap.
 */
using AutoMapper;
using TALTETRA.Common.Models;
using TALTETRA.Dto;
using TALTETRA.Models;
using TALTETRA.Security;

namespace TALTETRA.Mapping
{
    public class MappingProfile : Profile
    {
        public MappingProfile()
        {
            CreateMap<LoginSession, PersonLogin>();
            CreateMap<ChangePasswordModel, ChangePassword>();
            CreateMap<Role, RoleModel>().ReverseMap();
            CreateMap<RoleMenu, RoleMenuModel>().ReverseMap();
            CreateMap<ApplicationMenu, ApplicationMenuModel>().ReverseMap();
            CreateMap<AddressInputDto, Address>().ReverseMap();
            // One address input feeds three targets, Address, InstitutionAddress and
            // PersonAddress, each matched by property name.
            CreateMap<AddressInputDto, InstitutionAddress>();
            CreateMap<AddressInputDto, PersonAddress>();
            CreateMap<ContactPhoneInputDto, ContactPhone>();
            CreateMap<ContactPhoneInputDto, InstitutionPhone>();
            CreateMap<ContactPhoneInputDto, PersonPhone>();
            CreateMap<ContactEmailInputDto, PersonEmail>();
            CreateMap<ContactEmailInputDto, ContactEmail>();
            CreateMap<ContactEmailInputDto, InstitutionEmail>();
            CreateMap<PractitionerInstitutionDto, PractitionerInstitution>();
            CreateMap<ProfilePhotoModel, Person>();
            CreateMap<Institution, InstitutionDto>();
            // Flattens the person's nested Email into the change record; members not listed here
            // are still matched by name.
            CreateMap<Person, PractitionerEmailChange>()
                .ForMember(dest => dest.PersonId, opt => opt.MapFrom(src => src.PersonId))
                .ForMember(dest => dest.OldEmail, opt => opt.MapFrom(src => src.Email.EmailAddress))
                .ForMember(dest => dest.EmailTypeId, opt => opt.MapFrom(src => src.Email.EmailTypeId))
                .ForMember(dest => dest.IsPrimary, opt => opt.MapFrom(src => src.Email.IsPrimary));
              
        }
    }
}
