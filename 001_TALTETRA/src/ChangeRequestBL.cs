/*
 * Stores change requests and, once one is approved, carries out the change it describes. Save,
 * Update and UpdateStatus stamp status and dates before handing the record to IChangeRequestDAL,
 * and the Get methods turn its readers into ChangeRequest objects through GetRowData. ApplyChanges
 * loads a request by id, requires Status "Approved", switches on EntityType and then ChangeType,
 * reads the JSON in ProposedData or OriginalData and calls the matching service. Most failures are
 * logged to the console and reported as false rather than thrown. The Direct methods change an
 * email or phone without any request.
 */
using Microsoft.Data.SqlClient;
using Solrivel.Encryption;
using System.Data;
using System.Text.Json;
using System.Net.Mail;
using System.Text;
using TALTETRA.Dto;
using AutoMapper;


namespace TALTETRA
{
    public partial class ChangeRequestBL : IChangeRequestBL
    {
        /// <summary>
        /// Reads and writes the change requests themselves. Every other injected service is used
        /// only to carry out changes, through ApplyChanges or the Direct methods.
        /// </summary>
        private readonly IChangeRequestDAL dal;
        private readonly IPractitionerBL practitionerBL;
        private readonly IInstitutionBL institutionBL;
        private readonly IAddressBL addressBL;
        private readonly IInstitutionAddressBL institutionAddressBL;
        private readonly IContactEmailBL contactEmailBL;
        private readonly IInstitutionEmailBL institutionEmailBL;
        private readonly IContactPhoneBL contactPhoneBL;
        private readonly IInstitutionPhoneBL institutionPhoneBL;
        private readonly IPersonEmailBL personEmailBL;
        private readonly IPersonPhoneBL personPhoneBL;
        private readonly IPractitionerInstitutionBL practitionerInstitutionBL;
        private readonly IInstitutionUnitBL institutionUnitBL;
        private readonly IPersonLoginBL personLoginBL;
        private readonly IPersonAddressBL personAddressBL;

        public ChangeRequestBL(
            IChangeRequestDAL _dal,
            IPractitionerBL _practitionerBL,
            IInstitutionBL _institutionBL,
            IAddressBL _addressBL,
            IInstitutionAddressBL _institutionAddressBL,
            IContactEmailBL _contactEmailBL,
            IInstitutionEmailBL _institutionEmailBL,
            IContactPhoneBL _contactPhoneBL,
            IInstitutionPhoneBL _institutionPhoneBL,
            IPersonEmailBL _personEmailBL,
            IPersonPhoneBL _personPhoneBL,
            IPractitionerInstitutionBL _practitionerInstitutionBL,
            IInstitutionUnitBL _institutionUnitBL,
            IPersonLoginBL _personLoginBL,
            IPersonAddressBL _personAddressBL)
        {
            dal = _dal;
            practitionerBL = _practitionerBL;
            institutionBL = _institutionBL;
            addressBL = _addressBL;
            institutionAddressBL = _institutionAddressBL;
            contactEmailBL = _contactEmailBL;
            institutionEmailBL = _institutionEmailBL;
            contactPhoneBL = _contactPhoneBL;
            institutionPhoneBL = _institutionPhoneBL;
            personEmailBL = _personEmailBL;
            personPhoneBL = _personPhoneBL;
            practitionerInstitutionBL = _practitionerInstitutionBL;
            institutionUnitBL = _institutionUnitBL;
            personLoginBL = _personLoginBL;
            personAddressBL = _personAddressBL;
        }

        /// <summary>
        /// Status is forced to "Pending" and Active to true whatever the caller set. SubmissionDate
        /// and CreatedDate take local time from DateTime.Now. The returned long is the DAL's
        /// scalar, which is 0 when the procedure returned DBNull.
        /// </summary>
        public async Task<long> Save(ChangeRequest obj)
        {
            obj.Status = "Pending";
            obj.SubmissionDate = DateTime.Now;
            obj.CreatedDate = DateTime.Now;
            obj.Active = true;

            return await dal.Insert(obj);
        }
        /// <summary>
        /// Only UpdatedDate is stamped here; status, review fields and payloads are sent exactly as
        /// the caller set them. The result is true only when the procedure's scalar is above 0, so
        /// DBNull counts as false.
        /// </summary>
        public async Task<bool> Update(ChangeRequest obj)
        {
            obj.UpdatedDate = DateTime.Now;

            var result = await dal.Update(obj);

            return result > 0;
        }
        /// <summary>
        /// ReviewDate and UpdatedDate are both stamped with the current local time. The DAL call
        /// carries only the id, status and review fields. ApplyChanges later proceeds only when the
        /// stored status is exactly "Approved", case included.
        /// </summary>
        public async Task<bool> UpdateStatus(ChangeRequest obj)
        {
            obj.ReviewDate = DateTime.Now;
            obj.UpdatedDate = DateTime.Now;

            var result = await dal.UpdateStatus(obj);

            return result > 0;
        }

        /// <summary>
        /// Only the first row of the reader is read. When there is no row, an empty ChangeRequest
        /// with ChangeRequestId 0 is returned instead of null, and ApplyChanges uses that 0 to
        /// detect a missing id. The using block disposes the reader on both paths.
        /// </summary>
        public async Task<ChangeRequest> GetById(long changeRequestId)
        {
            using (IDataReader dataReader = await dal.GetById(changeRequestId))
            {
                if (dataReader.Read())
                {
                    Console.WriteLine($"Found change request with ID: {changeRequestId}");
                    return GetRowData(dataReader);
                }
                Console.WriteLine($"No change request found with ID: {changeRequestId}");
                return new ChangeRequest();
            }
        }

        /// <summary>
        /// Drains the reader into a list, mapping each row with GetRowData. No rows gives an empty
        /// list, never null. GetByEntity, GetByStatus and GetByStatusFiltered follow the same loop.
        /// </summary>
        public async Task<List<ChangeRequest>> GetPending()
        {
            var dataList = new List<ChangeRequest>();
            using (IDataReader dataReader = await dal.GetPending())
            {
                while (dataReader.Read())
                {
                    dataList.Add(GetRowData(dataReader));
                }
                return dataList;
            }
        }

        public async Task<List<ChangeRequest>> GetByEntity(string entityType, long entityId)
        {
            var dataList = new List<ChangeRequest>();
            using (IDataReader dataReader = await dal.GetByEntity(entityType, entityId))
            {
                while (dataReader.Read())
                {
                    dataList.Add(GetRowData(dataReader));
                }
                return dataList;
            }
        }

        public async Task<List<ChangeRequest>> GetByStatus(string status)
        {
            var dataList = new List<ChangeRequest>();
            using (IDataReader dataReader = await dal.GetByStatus(status))
            {
                while (dataReader.Read())
                {
                    dataList.Add(GetRowData(dataReader));
                }
                return dataList;
            }
        }

        /// <summary>
        /// Returns whatever the chosen handler returns. An unknown id, a status other than
        /// "Approved" or an unsupported EntityType gives false before any data is touched. Nothing
        /// here changes the request's own status, so calling this twice for one id runs the handler
        /// twice.
        /// </summary>
        public async Task<bool> ApplyChanges(long changeRequestId)
        {
            Console.WriteLine($"Attempting to apply changes for request ID: {changeRequestId}");
            var changeRequest = await GetById(changeRequestId);
            // Example: an id with no row yields ChangeRequestId 0 and is refused. A row whose
            // Status is "Pending" or "approved" is also refused, because the comparison is exact
            // and case-sensitive.
            if (changeRequest.ChangeRequestId == 0 || changeRequest.Status != "Approved")
            {
                Console.WriteLine($"Cannot apply changes: Invalid ID or status is not Approved. Status: {changeRequest.Status}");
                return false;
            }
            // This catch covers every handler call. Any exception a handler does not catch itself,
            // such as a failed JSON read, cast or int.Parse in the address, unit-delete or link
            // cases, is logged with its stack trace and becomes false.
            try
            {
                Console.WriteLine($"Processing entity type: {changeRequest.EntityType}, change type: {changeRequest.ChangeType}");
                switch (changeRequest.EntityType)
                {
                    case "Practitioner":
                        return await ApplyPractitionerChanges(changeRequest);
                    case "Institution":
                        return await ApplyInstitutionChanges(changeRequest);
                    // Both entity types go to the same handler, which then chooses only by
                    // ChangeType.
                    case "PractitionerInstitution" or "PractitionersInCharge":
                        return await ApplyPractitionerInstitutionChanges(changeRequest);
                    case "PractitionerEmail":
                        return await ApplyPractitionerEmailChanges(changeRequest);
                    default:
                        Console.WriteLine($"Unsupported entity type: {changeRequest.EntityType}");
                        return false;
                }

            }
            catch (Exception ex)
            {
                Console.WriteLine($"Error applying changes: {ex.Message}");
                Console.WriteLine($"Stack trace: {ex.StackTrace}");
                return false;
            }
        }
        /// <summary>
        /// Each case reads ProposedData, except the delete cases, which read OriginalData to get
        /// the id to deactivate. Cases that call JsonSerializer directly wrap it in their own
        /// try/catch and return false on any exception. The address cases have no local catch and
        /// rely on the one in ApplyChanges.
        /// </summary>
        private async Task<bool> ApplyPractitionerChanges(ChangeRequest changeRequest)
        {
            switch (changeRequest.ChangeType)
            {
                case "Update":
                    try
                    {
                        // Default JsonSerializer options match property names case-sensitively, so
                        // the stored JSON must use Practitioner's property casing. An empty or
                        // malformed payload throws, and the catch returns false. UpdatedBy is
                        // always overwritten with the reviewer, whatever the payload held.
                        var practitionerData = JsonSerializer.Deserialize<Practitioner>(changeRequest.ProposedData);
                        if (practitionerData == null) return false;
                        practitionerData.UpdatedBy = changeRequest.ReviewedBy;

                        return await practitionerBL.Update(practitionerData);
                    }
                    catch (Exception)
                    {
                        return false;
                    }
                case "AddEmail":
                    try
                    {
                        // A JSON literal null yields a null DTO, which AddContactEmailToPerson
                        // rejects with false.
                        var emailInput = JsonSerializer.Deserialize<ContactEmailInputDto>(changeRequest.ProposedData);

                        return await AddContactEmailToPerson(emailInput, changeRequest.ReviewedBy);
                    }
                    catch (Exception)
                    {
                        return false;
                    }
                case "UpdateEmail":
                    try
                    {
                        // The payload is read as a loose dictionary, so each key below must be
                        // present with the right JSON kind. A missing key throws
                        // KeyNotFoundException, and a non-string EmailId or non-numeric
                        // EmailTypeId throws in its getter. An empty or malformed EmailId fails
                        // Guid.Parse. All of these end in false through the catch.
                        var emailData = JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(changeRequest.ProposedData);
                        if (emailData == null) return false;

                        var emailToUpdate = new ContactEmail
                        {
                            EmailId = Guid.Parse(emailData["EmailId"].GetString() ?? string.Empty),
                            EmailTypeId = emailData["EmailTypeId"].GetInt32(),
                            EmailAddress = emailData["EmailAddress"].GetString() ?? string.Empty,
                            IsPrimary = emailData["IsPrimary"].GetBoolean(),
                            UpdatedBy = changeRequest.ReviewedBy
                        };

                        return await contactEmailBL.Update(emailToUpdate);
                    }
                    catch (Exception)
                    {
                        return false;
                    }
                case "DeleteEmail":
                    try
                    {
                        // Unlike the update case, the id is taken from OriginalData. Only EmailId,
                        // Active false and UpdatedBy are sent on to UpdateStatus, so no other
                        // stored field is part of the call.
                        var emailData = JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(changeRequest.OriginalData);
                        if (emailData == null) return false;

                        var email = new ContactEmail
                        {
                            EmailId = Guid.Parse(emailData["EmailId"].GetString() ?? string.Empty),
                            Active = false,
                            UpdatedBy = changeRequest.ReviewedBy
                        };
                        return await contactEmailBL.UpdateStatus(email);
                    }
                    catch (Exception)
                    {
                        return false;
                    }
                case "AddPhone":
                    try
                    {
                        // A null DTO is handled inside the helper, which returns false.
                        var phoneInput = JsonSerializer.Deserialize<ContactPhoneInputDto>(changeRequest.ProposedData);
                        return await AddContactPhoneToPerson(phoneInput, changeRequest.ReviewedBy);
                    }
                    catch (Exception)
                    {
                        return false;
                    }
                case "UpdatePhone":
                    try
                    {
                        // UpdateContactPhone sends PhoneId from the payload, so the JSON must
                        // carry the id of the phone to change. CountryId is defaulted there as
                        // well.
                        var phoneInput = JsonSerializer.Deserialize<ContactPhoneInputDto>(changeRequest.ProposedData);
                        return await UpdateContactPhone(phoneInput, changeRequest.ReviewedBy);
                    }
                    catch (Exception)
                    {
                        return false;
                    }
                case "DeletePhone":
                    try
                    {
                        // A full ContactPhone is read from OriginalData, but DeleteContactPhone
                        // uses only its PhoneId.
                        var phoneData = JsonSerializer.Deserialize<ContactPhone>(changeRequest.OriginalData);
                        return await DeleteContactPhone(phoneData, changeRequest.ReviewedBy);
                    }
                    catch (Exception)
                    {
                        return false;
                    }
                case "AddAddress":
                case "UpdateAddress":
                    // As the institution's cases, but a new address is linked to the person.
                    var addressInput = changeRequest.GetProposedData<AddressInputDto>();
                    // AddressTypeId falls back to 1 when the payload's value is 0 or negative. For
                    // example, 0 becomes 1 and 3 stays 3.
                    var address = new Address
                    {
                        AddressId = addressInput.AddressId,
                        AddressLine1 = addressInput.AddressLine1,
                        AddressLine2 = addressInput.AddressLine2,
                        AddressLine3 = addressInput.AddressLine3,
                        AddressLine4 = addressInput.AddressLine4,
                        PostalCode = addressInput.PostalCode,
                        CityId = addressInput.CityId,
                        AddressTypeId = addressInput.AddressTypeId > 0 ? addressInput.AddressTypeId : 1,
                        GPSLongitude = addressInput.GPSLongitude,
                        GPSLatitude = addressInput.GPSLatitude,
                        Active = true,
                        CreatedBy = changeRequest.ReviewedBy,
                        UpdatedBy = changeRequest.ReviewedBy
                    };
                    // Returns addressBL.Update's result directly; no PersonAddress link is created
                    // or checked on this path.
                    if (changeRequest.ChangeType == "UpdateAddress") return await addressBL.Update(address);
                    // The address is saved inside the initializer, so its returned id exists
                    // before the PersonAddress link is saved. The link save's result is what this
                    // case returns.
                    return await personAddressBL.Save(new PersonAddress { AddressId = await addressBL.Save(address), PersonId = addressInput.PersonId });

                default:
                    return false;
            }
        }
        /// <summary>
        /// Handles institution changes, logging each step to the console. Add cases write the
        /// reviewer as CreatedBy, and update cases write the reviewer as UpdatedBy. Delete cases
        /// read the id from OriginalData and send Active false through UpdateStatus. Only some
        /// cases have their own try/catch; the rest rely on the catch in ApplyChanges.
        /// </summary>
        private async Task<bool> ApplyInstitutionChanges(ChangeRequest changeRequest)
        {
            Console.WriteLine($"Applying Institution changes: {changeRequest.ChangeType} for entity ID: {changeRequest.EntityId}");

            switch (changeRequest.ChangeType)
            {
                case "Update":
                    // UpdatedBy is set to the reviewer, and success means institutionBL.Update
                    // returned a value above 0. If the payload comes back null, the assignment
                    // throws and ends in the ApplyChanges catch.
                    var institutionData = changeRequest.GetProposedData<InstitutionDto>();
                    institutionData.UpdatedBy = changeRequest.ReviewedBy;
                    return await institutionBL.Update(institutionData) > 0;
                case "UpdateConditions":
                    Console.WriteLine("Processing UpdateConditions request");
                    
                    // Unlike Update, a null payload is checked here and gives false without an
                    // exception.
                    var conditionsData = changeRequest.GetProposedData<InstitutionDto>();
                    if (conditionsData != null)
                    {
                        conditionsData.UpdatedBy = changeRequest.ReviewedBy;
                        var result = await institutionBL.UpdateConditions(conditionsData);
                        Console.WriteLine($"Conditions update result: {result}");
                        return result > 0;
                    }
                    return false;

                case "AddAddress":
                    // The address must be saved first because its returned id is needed for the
                    // InstitutionAddress link. AddressTypeId 0 or below becomes 1, as in the
                    // practitioner case.
                    var addressInput = changeRequest.GetProposedData<AddressInputDto>();

                    Address address = new Address
                    {
                        AddressLine1 = addressInput.AddressLine1,
                        AddressLine2 = addressInput.AddressLine2,
                        AddressLine3 = addressInput.AddressLine3,
                        AddressLine4 = addressInput.AddressLine4,
                        PostalCode = addressInput.PostalCode,
                        CityId = addressInput.CityId,
                        AddressTypeId = addressInput.AddressTypeId > 0 ? addressInput.AddressTypeId : 1,
                        GPSLongitude = addressInput.GPSLongitude,
                        GPSLatitude = addressInput.GPSLatitude, 
                        Active = true,
                        CreatedBy = changeRequest.ReviewedBy
                    };

                    var addressId = await addressBL.Save(address);

                    InstitutionAddress institutionAddress = new InstitutionAddress
                    {
                        AddressId = addressId,
                        InstitutionId = addressInput.InstitutionId
                    };

                    // InstitutionId comes from the payload, not from the request's EntityId. The
                    // link save's result is this case's result.
                    return await institutionAddressBL.Save(institutionAddress);
                case "UpdateAddress":
                    Console.WriteLine("Processing UpdateAddress request");
                    var addressUpdateInput = changeRequest.GetProposedData<AddressInputDto>();
                    
                    Console.WriteLine($"Address update input data: ID={addressUpdateInput.AddressId}, City={addressUpdateInput.CityId}, Type={addressUpdateInput.AddressTypeId}");
                    
                    Address addressToUpdate = new Address
                    {
                        AddressId = addressUpdateInput.AddressId,
                        AddressLine1 = addressUpdateInput.AddressLine1,
                        AddressLine2 = addressUpdateInput.AddressLine2,
                        AddressLine3 = addressUpdateInput.AddressLine3,
                        AddressLine4 = addressUpdateInput.AddressLine4,
                        PostalCode = addressUpdateInput.PostalCode,
                        CityId = addressUpdateInput.CityId,
                        AddressTypeId = addressUpdateInput.AddressTypeId > 0 ? addressUpdateInput.AddressTypeId : 1,
                        GPSLongitude = addressUpdateInput.GPSLongitude,
                        GPSLatitude = addressUpdateInput.GPSLatitude,  
                        UpdatedBy = changeRequest.ReviewedBy
                    };
                    
                    // Exceptions from addressBL.Update are logged, inner exception included, and
                    // turned into false here rather than reaching ApplyChanges.
                    try {
                        Console.WriteLine($"Updating address: ID={addressToUpdate.AddressId}, City={addressToUpdate.CityId}, Type={addressToUpdate.AddressTypeId}");
                        var addressUpdateResult = await addressBL.Update(addressToUpdate);
                        Console.WriteLine($"Address update result: {addressUpdateResult}");
                        return addressUpdateResult;
                    } catch (Exception ex) {
                        Console.WriteLine($"Error updating address: {ex.Message}");
                        Console.WriteLine($"Stack trace: {ex.StackTrace}");
                        if (ex.InnerException != null) {
                            Console.WriteLine($"Inner exception: {ex.InnerException.Message}");
                        }
                        return false;
                    }

                case "DeleteAddress":
                    Console.WriteLine("Processing DeleteAddress request");
                    var originalAddress = changeRequest.GetOriginalData<Address>();
                    Console.WriteLine($"Original address ID: {originalAddress.AddressId}");

                    // Only the id, Active false and UpdatedBy are set. UpdateStatus therefore
                    // receives no other address fields.
                    Address addressToDelete = new Address
                    {
                        AddressId = originalAddress.AddressId,
                        Active = false,
                        UpdatedBy = changeRequest.ReviewedBy
                    };
                    
                    try {
                        Console.WriteLine($"Deleting address: {addressToDelete.AddressId}");
                        var deleteResult = await addressBL.UpdateStatus(addressToDelete);
                        Console.WriteLine($"Address delete result: {deleteResult}");
                        return deleteResult;
                    } catch (Exception ex) {
                        Console.WriteLine($"Error deleting address: {ex.Message}");
                        Console.WriteLine($"Stack trace: {ex.StackTrace}");
                        return false;
                    }

                case "AddEmail":
                    // The institution id travels in the payload's InstitutionId. The helper links
                    // the new email to that institution unless a link with the new id already
                    // exists.
                    var emailInput = changeRequest.GetProposedData<ContactEmailInputDto>();
                    return await AddContactEmailToInstitution(emailInput, changeRequest.ReviewedBy);

                case "UpdateEmail":
                    var contactEmailInput = changeRequest.GetProposedData<ContactEmailInputDto>();
                    return await UpdateContactEmail(contactEmailInput, changeRequest.ReviewedBy);

                case "DeleteEmail":
                    // The whole ContactEmail is read from OriginalData, but only its EmailId is
                    // carried into the deactivation. A null result makes the helper return false.
                    var emailToDelete = changeRequest.GetOriginalData<ContactEmail>();
                    return await DeleteContactEmail(emailToDelete, changeRequest.ReviewedBy);

                case "AddPhone":
                    Console.WriteLine("Processing AddPhone request");
                    try {
                        // A null DTO is checked here before logging its fields, and it is checked
                        // again inside AddContactPhoneToInstitution.
                        var phoneInput = changeRequest.GetProposedData<ContactPhoneInputDto>();
                        Console.WriteLine("Raw phone data: " + changeRequest.ProposedData);
                        if (phoneInput == null) {
                            Console.WriteLine("Phone input deserialization failed");
                            return false;
                        }
                        Console.WriteLine($"Phone input: Number={phoneInput.Number}, Type={phoneInput.PhoneTypeId}, CountryId={phoneInput.CountryId}, InstitutionId={phoneInput.InstitutionId}");
                        var result = await AddContactPhoneToInstitution(phoneInput, changeRequest.ReviewedBy);
                        Console.WriteLine($"Phone addition result: {result}");
                        return result;
                    } catch (Exception ex) {
                        Console.WriteLine($"Error adding phone: {ex.Message}");
                        Console.WriteLine($"Stack trace: {ex.StackTrace}");
                        if (ex.InnerException != null) {
                            Console.WriteLine($"Inner exception: {ex.InnerException.Message}");
                        }
                        return false;
                    }

                case "UpdatePhone":
                    Console.WriteLine("Processing UpdatePhone request");
                    try {
                        // Same null check and logging shape as AddPhone. The update targets the
                        // PhoneId given in the payload.
                        var phoneUpdateInput = changeRequest.GetProposedData<ContactPhoneInputDto>();
                        if (phoneUpdateInput == null) {
                            Console.WriteLine("Phone update input deserialization failed");
                            return false;
                        }
                        Console.WriteLine($"Phone update input: ID={phoneUpdateInput.PhoneId}, Number={phoneUpdateInput.Number}, Type={phoneUpdateInput.PhoneTypeId}");
                        var updateResult = await UpdateContactPhone(phoneUpdateInput, changeRequest.ReviewedBy);
                        Console.WriteLine($"Phone update result: {updateResult}");
                        return updateResult;
                    } catch (Exception ex) {
                        Console.WriteLine($"Error updating phone: {ex.Message}");
                        Console.WriteLine($"Stack trace: {ex.StackTrace}");
                        return false;
                    }

                case "DeletePhone":
                    // A null original record makes DeleteContactPhone return false instead of
                    // throwing.
                    var phoneToDelete = changeRequest.GetOriginalData<ContactPhone>();
                    return await DeleteContactPhone(phoneToDelete, changeRequest.ReviewedBy);

                case "AddUnit":
                    try
                    {
                        // The reviewer becomes CreatedBy and Active is forced to true. Success
                        // means institutionUnitBL.Save returned a value above 0.
                        var unitInput = changeRequest.GetProposedData<InstitutionUnit>();
                        unitInput.CreatedBy = changeRequest.ReviewedBy;
                        unitInput.Active = true;
                        return await institutionUnitBL.Save(unitInput) > 0;
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine($"Error adding unit: {ex.Message}");
                        Console.WriteLine($"Stack trace: {ex.StackTrace}");
                        return false;
                    }

                case "UpdateUnit":
                    try
                    {
                        // Only UpdatedBy is overwritten; every other unit field is sent exactly as
                        // deserialized from ProposedData.
                        var unitUpdateInput = changeRequest.GetProposedData<InstitutionUnit>();
                        unitUpdateInput.UpdatedBy = changeRequest.ReviewedBy;
                        return await institutionUnitBL.Update(unitUpdateInput);
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine($"Error updating unit: {ex.Message}");
                        Console.WriteLine($"Stack trace: {ex.StackTrace}");
                        return false;
                    }

                case "DeleteUnit":
                    // Only UnitId from the original record is kept. A null original throws on this
                    // read and is caught in ApplyChanges.
                    var originalUnit = changeRequest.GetOriginalData<InstitutionUnit>();

                    var unitToDelete = new InstitutionUnit
                    {
                        UnitId = originalUnit.UnitId,
                        Active = false,
                        UpdatedBy = changeRequest.ReviewedBy
                    };

                    return await institutionUnitBL.UpdateStatus(unitToDelete);

                default:
                    Console.WriteLine($"Unsupported change type: {changeRequest.ChangeType}");
                    return false;
            }
        }

        /// <summary>
        /// Ids are read from JSON dictionaries with TryGetValue, so a missing key gives false. A
        /// key holding a non-number, or a value outside the int range, throws from GetInt32 or
        /// GetInt64 and ends in the ApplyChanges catch. Unlinking and removal read OriginalData;
        /// promotion, demotion and linking read ProposedData.
        /// </summary>
        private async Task<bool> ApplyPractitionerInstitutionChanges(ChangeRequest changeRequest)
        {
            switch (changeRequest.ChangeType)
            {
                case "DeleteLink":

                    // Example: OriginalData {"PractitionerInstitutionId": 42} deletes link 42. A
                    // payload without that key, or a JSON literal null, returns false.
                    var deleteData = changeRequest.GetOriginalData<Dictionary<string, JsonElement>>();

                    if (deleteData != null && deleteData.TryGetValue("PractitionerInstitutionId", out var linkId))
                    {
                        var id = linkId.GetInt64();
                        return await practitionerInstitutionBL.Delete(id);
                    }
                    return false;

                case "RemovePractitioner":

                    var removeData = changeRequest.GetOriginalData<Dictionary<string, JsonElement>>();

                    if (removeData != null &&
                        removeData.TryGetValue("InstitutionId", out var instId) &&
                        removeData.TryGetValue("PractitionerId", out var pracId))
                    {
                        var institutionId = instId.GetInt32();
                        var practitionerId = pracId.GetInt32();
                        // Success means the service returned a value above 0; 0 or below gives
                        // false.
                        return await practitionerInstitutionBL.RemoveInstitutionPractitioner(institutionId, practitionerId) > 0;
                    }
                    return false;

                case "PromoteToPrimaryContact":

                    var promoteData = changeRequest.GetProposedData<Dictionary<string, JsonElement>>();

                    if (promoteData != null &&
                        promoteData.TryGetValue("InstitutionId", out var promInstId) &&
                        promoteData.TryGetValue("PractitionerId", out var promPracId))
                    {
                        var institutionId = promInstId.GetInt32();
                        var practitionerId = promPracId.GetInt32();
                        // Promotion and demotion make the same call and differ only in the flag,
                        // which is true here and false below.
                        return await practitionerInstitutionBL.UpdatePractitionerStatus(institutionId, practitionerId, true) > 0;
                    }
                    return false;

                case "DemoteFromPrimaryContact":

                    var demoteData = changeRequest.GetProposedData<Dictionary<string, JsonElement>>();

                    if (demoteData != null &&
                        demoteData.TryGetValue("InstitutionId", out var demInstId) &&
                        demoteData.TryGetValue("PractitionerId", out var demPracId))
                    {
                        var institutionId = demInstId.GetInt32();
                        var practitionerId = demPracId.GetInt32();
                        return await practitionerInstitutionBL.UpdatePractitionerStatus(institutionId, practitionerId, false) > 0;
                    }
                    return false;

                case "LinkInstitutions":

                    // The reviewer is set as CreatedBy before the whole object goes to SaveBulk,
                    // whose result is returned as is.
                    var linkData = changeRequest.GetProposedData<PractitionerInstitution>();

                    if (linkData != null)
                    {
                        linkData.CreatedBy = changeRequest.ReviewedBy;

                        return await practitionerInstitutionBL.SaveBulk(linkData);
                    }
                    return false;

                case "LinkPractitioners":
                    var practitionerLinkData = changeRequest.GetProposedData<InstitutionPractitionerDto>();
                    if (practitionerLinkData != null)
                    {
                        practitionerLinkData.CreatedBy = changeRequest.ReviewedBy;
                        return await practitionerInstitutionBL.SaveInstitutionPractitioners(practitionerLinkData) > 0;
                    }
                    return false;

                case "SetPractitionersInCharge":

                    // Expects {"InstitutionId": n, "PractitionerList": [...]}, with practitioner
                    // ids stored as JSON strings. A number element makes GetString throw, and a
                    // non-array list makes EnumerateArray throw. Example: ["12", "", null, "40"]
                    // keeps "12" and "40", because JSON null reads as null and is skipped with the
                    // empty string.
                    var chargeData = changeRequest.GetProposedData<Dictionary<string, JsonElement>>();

                    if (chargeData != null &&
                        chargeData.TryGetValue("InstitutionId", out var chargeInstId) &&
                        chargeData.TryGetValue("PractitionerList", out var practitioners))
                    {
                        var institutionId = chargeInstId.GetInt32();

                        var dto = new InstitutionPractitionerDto
                        {
                            InstitutionId = institutionId,
                            CreatedBy = changeRequest.ReviewedBy,
                        };

                        dto.PractitionerList = new List<string>();

                        foreach (var element in practitioners.EnumerateArray())
                        {
                            var practitionerId = element.GetString();
                            if (!string.IsNullOrEmpty(practitionerId))
                            {
                                dto.PractitionerList.Add(practitionerId);
                            }
                        }

                        // The save's result is ignored. This case succeeds as long as nothing
                        // throws.
                        await practitionerInstitutionBL.SaveInstitutionPractitioners(dto);

                        // Each kept id is parsed with int.Parse and marked with status true. A
                        // non-numeric id such as "abc" throws at that point, after the save above
                        // has already run. The results of these status calls are not checked.
                        foreach (var practitionerId in dto.PractitionerList)
                        {
                            if (!string.IsNullOrEmpty(practitionerId))
                            {
                                await practitionerInstitutionBL.UpdatePractitionerStatus(institutionId, int.Parse(practitionerId), true);
                            }
                        }

                        return true;
                    }
                    return false;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Only UpdateEmail is supported. The practitioner is looked up by EntityId just to confirm
        /// it exists. The PersonId used for the ownership check and the username update comes from
        /// the payload instead.
        /// </summary>
        private async Task<bool> ApplyPractitionerEmailChanges(ChangeRequest changeRequest)
        {
            Console.WriteLine($"Applying PractitionerEmail changes: {changeRequest.ChangeType} for entity ID: {changeRequest.EntityId}");
            
            switch (changeRequest.ChangeType)
            {
                case "UpdateEmail":
                    try
                    {
                        
                        // A null practitioner stops the change before any JSON is read.
                        var practitioner = await practitionerBL.GetPractitioner(changeRequest.EntityId);
                        if (practitioner == null)
                        {
                            Console.WriteLine($"Practitioner not found with ID: {changeRequest.EntityId}");
                            return false;
                        }
                        
                        var emailData = changeRequest.GetProposedData<Dictionary<string, JsonElement>>();
                        if (emailData == null)
                        {
                            Console.WriteLine("Failed to deserialize email update data");
                            return false;
                        }
                        
                        // EmailId, EmailAddress, IsPrimary and PersonId are required keys and
                        // throw if missing or of the wrong JSON kind. EmailTypeId is optional: it
                        // falls back to 1 when absent or JSON null, so {"EmailTypeId": 3} gives 3
                        // and no key gives 1.
                        var emailId = Guid.Parse(emailData["EmailId"].GetString() ?? string.Empty);
                        var emailAddress = emailData["EmailAddress"].GetString() ?? string.Empty;
                        var isPrimary = emailData["IsPrimary"].GetBoolean();
                        var personId = emailData["PersonId"].GetInt64();
                        var emailTypeId = 1;
                        
                        if (emailData.TryGetValue("EmailTypeId", out var emailTypeElement) && emailTypeElement.ValueKind != JsonValueKind.Null)
                        {
                            emailTypeId = emailTypeElement.GetInt32();
                        }
                        
                        // Update the contact email using the contactEmailBL
                        Console.WriteLine($"Updating email: {emailId} to {emailAddress}, IsPrimary: {isPrimary}");
                        //Check if the email belongs to another id and hence can't be updated until someone else changes it
                        var login = await personLoginBL.GetByUsername(new PersonLogin{ UserName = emailAddress});
                        // The address is refused only when a login with that username exists, has
                        // a non-empty person email and belongs to a person other than PersonId. A
                        // login owned by the same person, or no login at all, lets the update
                        // proceed.
                        if (!string.IsNullOrEmpty(login?.Person?.Email?.EmailAddress) && login.PersonId != personId)
                        {
                            Console.WriteLine($"Email {emailAddress} is already in use as a username by another person");
                            return false;
                        }
                        var updatedEmail = new ContactEmail
                        {
                            EmailId = emailId,
                            EmailTypeId = emailTypeId,
                            EmailAddress = emailAddress,
                            IsPrimary = isPrimary,
                            UpdatedBy = changeRequest.ReviewedBy
                        };
                        
                        // The email row is updated before the username. A username failure further
                        // down therefore still leaves the new address stored, and the case returns
                        // true.
                        if (!await contactEmailBL.Update(updatedEmail))
                        {
                            Console.WriteLine("Failed to update email");
                            return false;
                        }
                        
                        // If this is a primary email, update the person login username
                        if (isPrimary)
                        {
                            Console.WriteLine($"Updating username for person ID: {personId} to {emailAddress}");
                            
                            if (!await personLoginBL.UpdateUsername(personId, emailAddress, changeRequest.ReviewedBy))
                            {
                                Console.WriteLine("Failed to update username");
                                // Continue anyway, as the email was updated
                            }
                        }
                        
                        return true;
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine($"Error updating practitioner email: {ex.Message}");
                        Console.WriteLine($"Stack trace: {ex.StackTrace}");
                        return false;
                    }
                    
                default:
                    Console.WriteLine($"Unsupported change type for PractitionerEmail: {changeRequest.ChangeType}");
                    return false;
            }
        }

        #region Helpers

        /// <summary>
        /// A tolerant counterpart of GetRow: every column may be DBNull and falls back to 0, an
        /// empty string, false or DateTime.MinValue. Numeric, date and bool columns go through
        /// Convert, so any compatible column type is accepted. A null ReviewDate or UpdatedDate
        /// becomes DateTime.MinValue here, not null.
        /// </summary>
        private static ChangeRequest GetRowData(IDataRecord row)
        {
            return new ChangeRequest
            {
                ChangeRequestId = row["ChangeRequestId"] != DBNull.Value ? Convert.ToInt64(row["ChangeRequestId"]) : 0,
                EntityType = row["EntityType"] != DBNull.Value ? (string)row["EntityType"] : string.Empty,
                EntityId = row["EntityId"] != DBNull.Value ? Convert.ToInt64(row["EntityId"]) : 0,
                ChangeType = row["ChangeType"] != DBNull.Value ? (string)row["ChangeType"] : string.Empty,
                ChangeDescription = row["ChangeDescription"] != DBNull.Value ? (string)row["ChangeDescription"] : string.Empty,
                OriginalData = row["OriginalData"] != DBNull.Value ? (string)row["OriginalData"] : string.Empty,
                ProposedData = row["ProposedData"] != DBNull.Value ? (string)row["ProposedData"] : string.Empty,
                Status = row["Status"] != DBNull.Value ? (string)row["Status"] : string.Empty,
                SubmittedBy = row["SubmittedBy"] != DBNull.Value ? (string)row["SubmittedBy"] : string.Empty,
                SubmissionDate = row["SubmissionDate"] != DBNull.Value ? Convert.ToDateTime(row["SubmissionDate"]) : DateTime.MinValue,
                ReviewedBy = row["ReviewedBy"] != DBNull.Value ? (string)row["ReviewedBy"] : string.Empty,
                ReviewComments = row["ReviewComments"] != DBNull.Value ? (string)row["ReviewComments"] : string.Empty,
                ReviewDate = row["ReviewDate"] != DBNull.Value ? Convert.ToDateTime(row["ReviewDate"]) : DateTime.MinValue,
                CreatedBy = row["CreatedBy"] != DBNull.Value ? (string)row["CreatedBy"] : string.Empty,
                CreatedDate = row["CreatedDate"] != DBNull.Value ? Convert.ToDateTime(row["CreatedDate"]) : DateTime.MinValue,
                UpdatedBy = row["UpdatedBy"] != DBNull.Value ? (string)row["UpdatedBy"] : string.Empty,
                UpdatedDate = row["UpdatedDate"] != DBNull.Value ? Convert.ToDateTime(row["UpdatedDate"]) : DateTime.MinValue,
                Active = row["Active"] != DBNull.Value ? Convert.ToBoolean(row["Active"]) : false
            };
        }
        /// <summary>
        /// Builds a new ContactPhone carrying only PhoneId, Active false and UpdatedBy, so
        /// UpdateStatus receives no other stored field. Null input gives false without a call.
        /// </summary>
        private async Task<bool> DeleteContactPhone(ContactPhone phoneData, string updatedBy)
        {
            if (phoneData == null) return false;

            var phone = new ContactPhone
            {
                PhoneId = phoneData.PhoneId,
                Active = false,
                UpdatedBy = updatedBy
            };

            return await contactPhoneBL.UpdateStatus(phone);
        }
        /// <summary>
        /// Same pattern as DeleteContactPhone, keyed by EmailId.
        /// </summary>
        private async Task<bool> DeleteContactEmail(ContactEmail emailData, string updatedBy)
        {
            if (emailData == null) return false;

            var email = new ContactEmail
            {
                EmailId = emailData.EmailId,
                Active = false,
                UpdatedBy = updatedBy
            };

            return await contactEmailBL.UpdateStatus(email);
        }

        /// <summary>
        /// Creates a phone and links it to the payload's PersonId. CountryId 0 or below becomes 1,
        /// so 0 becomes 1 while 27 stays 27. Null input returns false before anything is saved.
        /// </summary>
        private async Task<bool> AddContactPhoneToPerson(ContactPhoneInputDto phoneInput, string createdBy)
        {
            if (phoneInput == null) {
                Console.WriteLine("Phone input data is null");
                return false;
            }

            var phone = new ContactPhone
            {
                Number = phoneInput.Number,
                PhoneTypeId = phoneInput.PhoneTypeId,
                IsPrimary = phoneInput.IsPrimary,
                CountryId = phoneInput.CountryId > 0 ? phoneInput.CountryId : 1,
                Active = true,
                CreatedBy = createdBy
            };

            var phoneId = await contactPhoneBL.Save(phone);

            // The id returned by Save is written back onto the object, so the Update and
            // UpdateStatus calls that follow target the new row. Their results are not checked.
            phone.PhoneId = phoneId;
            await contactPhoneBL.Update(phone);
            await contactPhoneBL.UpdateStatus(phone);

            // An existing link to this phone id counts as success, so no second PersonPhone row is
            // saved. A null list from GetContactPhones is treated as no links.
            var existingPhones = await personPhoneBL.GetContactPhones(phoneInput.PersonId);
            if (existingPhones != null && existingPhones.Any(p => p.PhoneId == phoneId))
            {
                return true;
            }

            var personPhone = new PersonPhone
            {
                PhoneId = phoneId,
                PersonId = phoneInput.PersonId
            };

            return await personPhoneBL.Save(personPhone);
        }
        /// <summary>
        /// Mirrors AddContactPhoneToPerson, but checks and saves the link through
        /// institutionPhoneBL using the payload's InstitutionId.
        /// </summary>
        private async Task<bool> AddContactPhoneToInstitution(ContactPhoneInputDto phoneInput, string createdBy)
        {
            if (phoneInput == null) {
                Console.WriteLine("Phone input data is null");
                return false;
            }

            var phone = new ContactPhone
            {
                Number = phoneInput.Number,
                PhoneTypeId = phoneInput.PhoneTypeId,
                IsPrimary = phoneInput.IsPrimary,
                CountryId = phoneInput.CountryId > 0 ? phoneInput.CountryId : 1,
                Active = true,
                CreatedBy = createdBy
            };

            var phoneId = await contactPhoneBL.Save(phone);

            phone.PhoneId = phoneId;
            await contactPhoneBL.Update(phone);
            await contactPhoneBL.UpdateStatus(phone);

            var existingPhones = await institutionPhoneBL.GetContactPhones(phoneInput.InstitutionId);
            if (existingPhones != null && existingPhones.Any(p => p.PhoneId == phoneId))
            {
                return true;
            }

            var institutionPhone = new InstitutionPhone
            {
                PhoneId = phoneId,
                InstitutionId = phoneInput.InstitutionId
            };

            return await institutionPhoneBL.Save(institutionPhone);
        }

        /// <summary>
        /// Builds a ContactPhone from the payload with the caller's name as UpdatedBy, and
        /// CountryId defaults to 1 when it is not positive. Null input gives false.
        /// </summary>
        public async Task<bool> UpdateContactPhone(ContactPhoneInputDto phoneInput, string updatedBy)
        {
            if (phoneInput == null) return false;

            var phone = new ContactPhone
            {
                PhoneId = phoneInput.PhoneId,
                PhoneTypeId = phoneInput.PhoneTypeId,
                Number = phoneInput.Number,
                IsPrimary = phoneInput.IsPrimary,
                CountryId = phoneInput.CountryId > 0 ? phoneInput.CountryId : 1,
                UpdatedBy = updatedBy
            };

            return await contactPhoneBL.Update(phone);
        }

        /// <summary>
        /// The same create, re-update and link steps as the phone helpers, for an email linked to
        /// the payload's PersonId. No default is applied to EmailTypeId.
        /// </summary>
        private async Task<bool> AddContactEmailToPerson(ContactEmailInputDto emailInput, string createdBy)
        {
            if (emailInput == null) return false;

            var email = new ContactEmail
            {
                EmailAddress = emailInput.EmailAddress,
                EmailTypeId = emailInput.EmailTypeId,
                IsPrimary = emailInput.IsPrimary,
                Active = true,
                CreatedBy = createdBy
            };

            var emailId = await contactEmailBL.Save(email);

            email.EmailId = emailId;
            await contactEmailBL.Update(email);
            await contactEmailBL.UpdateStatus(email);

            var existingEmails = await personEmailBL.GetContactEmails(emailInput.PersonId);
            if (existingEmails != null && existingEmails.Any(e => e.EmailId == emailId))
            {
                return true;
            }

            var personEmail = new PersonEmail
            {
                EmailId = emailId,
                PersonId = emailInput.PersonId
            };

            return await personEmailBL.Save(personEmail);
        }

        /// <summary>
        /// The institution version of AddContactEmailToPerson, checking and saving the link through
        /// institutionEmailBL with the payload's InstitutionId.
        /// </summary>
        public async Task<bool> AddContactEmailToInstitution(ContactEmailInputDto emailInput, string createdBy)
        {
            if (emailInput == null) return false;

            var email = new ContactEmail
            {
                EmailTypeId = emailInput.EmailTypeId,
                EmailAddress = emailInput.EmailAddress,
                IsPrimary = emailInput.IsPrimary,
                Active = true,
                CreatedBy = createdBy
            };

            var emailId = await contactEmailBL.Save(email);

            email.EmailId = emailId;
            await contactEmailBL.Update(email);
            await contactEmailBL.UpdateStatus(email);

            var existingEmails = await institutionEmailBL.GetContactEmails(emailInput.InstitutionId);
            if (existingEmails != null && existingEmails.Any(e => e.EmailId == emailId))
            {
                return true;
            }

            var institutionEmail = new InstitutionEmail
            {
                EmailId = emailId,
                InstitutionId = emailInput.InstitutionId
            };

            return await institutionEmailBL.Save(institutionEmail);
        }

        /// <summary>
        /// Exceptions from contactEmailBL.Update are caught and logged with their inner message, so
        /// callers see only true or false.
        /// </summary>
        public async Task<bool> UpdateContactEmail(ContactEmailInputDto emailInput, string updatedBy)
        {
            Console.WriteLine("Processing UpdateEmail request");
            
            if (emailInput == null) {
                Console.WriteLine("Email update input deserialization failed");
                return false;
            }
            
            Console.WriteLine($"Email update input: ID={emailInput.EmailId}, Address={emailInput.EmailAddress}, Type={emailInput.EmailTypeId}, IsPrimary={emailInput.IsPrimary}");

            var email = new ContactEmail
            {
                EmailId = emailInput.EmailId,
                EmailTypeId = emailInput.EmailTypeId,
                EmailAddress = emailInput.EmailAddress,
                IsPrimary = emailInput.IsPrimary,
                UpdatedBy = updatedBy
            };

            try {
                Console.WriteLine($"Updating email: ID={email.EmailId}, Address={email.EmailAddress}");
                var result = await contactEmailBL.Update(email);
                Console.WriteLine($"Email update result: {result}");
                return result;
            } catch (Exception ex) {
                Console.WriteLine($"Error updating email: {ex.Message}");
                Console.WriteLine($"Stack trace: {ex.StackTrace}");
                if (ex.InnerException != null) {
                    Console.WriteLine($"Inner exception: {ex.InnerException.Message}");
                }
                return false;
            }
        }

        // Method to update a practitioner's email directly
        public async Task<bool> UpdatePractitionerEmailDirect(long PersonId, ContactEmail email)
        {
            // Applies the same ownership rule as the UpdateEmail change: a login whose username
            // equals the new address, and whose person email is non-empty, must belong to
            // PersonId. Unlike that path, a failed username update returns false here, even though
            // the email row has already been updated by then.
            try
            {
                // Check if email is available for use across all users
                var login = await personLoginBL.GetByUsername(new PersonLogin{ UserName = email.EmailAddress});
                if (!string.IsNullOrEmpty(login?.Person?.Email?.EmailAddress))
                {
                    if (login.PersonId != PersonId) {
                        Console.WriteLine($"Email {email.EmailAddress} already in use by person {login.PersonId}");
                        return false;
                    }
                } 
                
                bool success = await contactEmailBL.Update(email);
                if (!success)
                {
                    Console.WriteLine($"Failed to update contact email {email.EmailId} to {email.EmailAddress}");
                    return false;
                }
                
                // Only update username if this is the primary email
                if (email.IsPrimary)
                {
                    Console.WriteLine($"Updating username for person {PersonId} to {email.EmailAddress}");
                    if (!await personLoginBL.UpdateUsername(PersonId, email.EmailAddress, email.UpdatedBy))
                    {
                        Console.WriteLine($"Warning: email updated but username update failed for person {PersonId}");
                        return false;
                    }
                }
                
                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Error in UpdatePractitionerEmailDirect: {ex.Message}");
                Console.WriteLine(ex.StackTrace);
                return false;
            }
        }
        
        // Method to update a phone directly without a change request
        public async Task<bool> UpdatePractitionerPhoneDirect(long personId, Guid phoneId, ContactPhone phone)
        {
            // The phone row is updated first using phone.PhoneId, while the link check and any new
            // link use the separate phoneId argument. The link save's result is not checked, so
            // true means the phone update succeeded.
            try
            {
                bool success = await contactPhoneBL.Update(phone);
                if (!success)
                {
                    Console.WriteLine($"Failed to update contact phone {phoneId}");
                    return false;
                }
                
                // Ensure the phone is linked to the person
                var personPhones = await personPhoneBL.GetContactPhones(personId);
                if (personPhones == null || !personPhones.Any(p => p.PhoneId == phoneId))
                {
                    // Create person-phone link if it doesn't exist
                    var personPhone = new PersonPhone
                    {
                        PhoneId = phoneId,
                        PersonId = personId
                    };
                    
                    await personPhoneBL.Save(personPhone);
                }
                
                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Error in UpdatePractitionerPhoneDirect: {ex.Message}");
                Console.WriteLine(ex.StackTrace);
                return false;
            }
        }
        #endregion

        /// <summary>
        /// Same reader-to-list loop as GetByStatus. The search text and date range are passed to
        /// the DAL unchanged, with no checks here.
        /// </summary>
        public async Task<List<ChangeRequest>> GetByStatusFiltered(string status, string search, DateTime startDate, DateTime endDate)
        {
            var dataList = new List<ChangeRequest>();
            using (IDataReader dataReader = await dal.GetByStatusFiltered(status, search, startDate, endDate))
            {
                while (dataReader.Read())
                {
                    dataList.Add(GetRowData(dataReader));
                }
                return dataList;
            }
        }
    }
}
