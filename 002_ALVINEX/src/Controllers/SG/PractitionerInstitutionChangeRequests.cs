/*
 * Builds the display rows of a change-request details view model for requests that link, unlink,
 * remove or promote practitioners at institutions. It branches on the request's change type,
 * deserializes the stored original data (unlink and remove) or proposed data (every other type)
 * and attaches it to the view model. It then loads the practitioner and institution records
 * through the business-layer interfaces and formats them as "First Last (PracticeNumber)" or "Name
 * (RegistrationNumber)". Each row goes through CompareAndAddDifference into viewModel.Differences,
 * which must already exist; the keys within one case are distinct. An unrecognised change type
 * leaves the view model unchanged.
 */
using TALTETRA;
using TALTETRA.Dto;
using ALVINEX.Models;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;

namespace ALVINEX.Controllers.SG
{
    public static class PractitionerInstitutionChangeRequests
    {
        /// <summary>
        /// Handles details for practitioner-institution related changes
        /// </summary>
        public static async Task HandlePractitionerInstitutionChangeDetails(
            ChangeRequestDetailsViewModel viewModel,
            ChangeRequest changeRequest,
            IPractitionerBL practitionerBL,
            IInstitutionBL institutionBL)
        {
            // The match is exact and case-sensitive, and there is no default branch, so any other
            // ChangeType string simply returns.
            switch (changeRequest.ChangeType)
            {
                case "DeleteLink":
                    // Unlinking reads the original snapshot, because that is where the existing
                    // link's ids are held. A null result skips the whole case, and so does a
                    // missing PractitionerId or InstitutionId key, so no rows appear.
                    var originalUnlinkData = changeRequest.GetOriginalData<Dictionary<string, JsonElement>>();
                    if (originalUnlinkData != null)
                    {
                        viewModel.OriginalData = originalUnlinkData;
                        // Get practitioner and institution info for display
                        if (originalUnlinkData.TryGetValue("PractitionerId", out var practIdElement) &&
                            originalUnlinkData.TryGetValue("InstitutionId", out var instIdElement))
                        {
                            // GetInt64 and GetInt32 throw InvalidOperationException if the element
                            // is not a JSON number, for example the string "42". They throw
                            // FormatException if the number does not fit the target type.
                            // PractitionerId is read as a 64-bit value here but as a 32-bit value
                            // in the other cases.
                            var practId = practIdElement.GetInt64();
                            var instId = instIdElement.GetInt32();

                            // The results are dereferenced directly when the display strings are
                            // formatted, so a null from either lookup throws there.
                            var practitioner = await practitionerBL.GetPractitioner(practId);
                            var institution = await institutionBL.GetById(instId);

                            // The original column gets the formatted name, for example FirstName
                            // "A", LastName "B" and PracticeNumber "P1" give "A B (P1)". The
                            // proposed column gets a fixed phrase. "Will be unlinked" is one of
                            // the phrases that CompareAndAddDifference always records.
                            CompareAndAddDifference(viewModel.Differences,
                                "PractitionerName", "Practitioner",
                                $"{practitioner.FirstName} {practitioner.LastName} ({practitioner.PracticeNumber})",
                                "Will be unlinked");

                            CompareAndAddDifference(viewModel.Differences,
                                "InstitutionName", "Institution",
                                $"{institution.InstitutionName} ({institution.RegistrationNumber})",
                                "Will be unlinked");
                        }
                    }
                    break;

                case "RemovePractitioner":
                    // This case has the same shape as DeleteLink, again reading original data, but
                    // parses both ids as 32-bit values.
                    var originalRemoveData = changeRequest.GetOriginalData<Dictionary<string, JsonElement>>();
                    if (originalRemoveData != null)
                    {
                        viewModel.OriginalData = originalRemoveData;
                        if (originalRemoveData.TryGetValue("PractitionerId", out var removePracIdElement) &&
                            originalRemoveData.TryGetValue("InstitutionId", out var removeInstIdElement))
                        {
                            var practId = removePracIdElement.GetInt32();
                            var instId = removeInstIdElement.GetInt32();

                            var practitioner = await practitionerBL.GetPractitioner(practId);
                            var institution = await institutionBL.GetById(instId);

                            // "Will be removed" is in the forced list, so this row is added
                            // unconditionally.
                            CompareAndAddDifference(viewModel.Differences,
                                "PractitionerName", "Practitioner",
                                $"{practitioner.FirstName} {practitioner.LastName} ({practitioner.PracticeNumber})",
                                "Will be removed");

                            // This longer phrase is not in the forced list, so the row is added
                            // only because it differs from the formatted institution string.
                            CompareAndAddDifference(viewModel.Differences,
                                "InstitutionName", "Institution",
                                $"{institution.InstitutionName} ({institution.RegistrationNumber})",
                                "Practitioner will be removed from this institution");
                        }
                    }
                    break;

                case "PromoteToPrimaryContact":
                    // Promotion reads proposed data and sets only ProposedData, so OriginalData
                    // keeps whatever value it had before this call.
                    var promoteData = changeRequest.GetProposedData<Dictionary<string, JsonElement>>();
                    if (promoteData != null)
                    {
                        viewModel.ProposedData = promoteData;
                        if (promoteData.TryGetValue("PractitionerId", out var promoteIdElement) &&
                            promoteData.TryGetValue("InstitutionId", out var promoteInstIdElement))
                        {
                            var practId = promoteIdElement.GetInt32();
                            var instId = promoteInstIdElement.GetInt32();

                            var practitioner = await practitionerBL.GetPractitioner(practId);
                            var institution = await institutionBL.GetById(instId);

                            // Neither promotion phrase is in the forced list; both rows depend on
                            // the phrase differing from the formatted name.
                            CompareAndAddDifference(viewModel.Differences,
                                "PractitionerName", "Practitioner",
                                $"{practitioner.FirstName} {practitioner.LastName} ({practitioner.PracticeNumber})",
                                "Will be promoted to Primary Contact");

                            CompareAndAddDifference(viewModel.Differences,
                                "InstitutionName", "Institution",
                                $"{institution.InstitutionName} ({institution.RegistrationNumber})",
                                "Primary Contact will be assigned");
                        }
                    }
                    break;

                case "DemoteFromPrimaryContact":
                    // Demotion mirrors promotion, reading the same two keys from proposed data.
                    var demoteData = changeRequest.GetProposedData<Dictionary<string, JsonElement>>();
                    if (demoteData != null)
                    {
                        viewModel.ProposedData = demoteData;
                        if (demoteData.TryGetValue("PractitionerId", out var demoteIdElement) &&
                            demoteData.TryGetValue("InstitutionId", out var demoteInstIdElement))
                        {
                            var practId = demoteIdElement.GetInt32();
                            var instId = demoteInstIdElement.GetInt32();

                            var practitioner = await practitionerBL.GetPractitioner(practId);
                            var institution = await institutionBL.GetById(instId);

                            CompareAndAddDifference(viewModel.Differences,
                                "PractitionerName", "Practitioner",
                                $"{practitioner.FirstName} {practitioner.LastName} ({practitioner.PracticeNumber})",
                                "Will be demoted from Primary Contact");

                            CompareAndAddDifference(viewModel.Differences,
                                "InstitutionName", "Institution",
                                $"{institution.InstitutionName} ({institution.RegistrationNumber})",
                                "Primary Contact will be removed");
                        }
                    }
                    break;

                case "LinkInstitutions":
                    // The proposed data is deserialized into a typed PractitionerInstitution, so
                    // the ids come from its properties without any key checks.
                    var linkInstitutionsData = changeRequest.GetProposedData<PractitionerInstitution>();
                    if (linkInstitutionsData != null)
                    {
                        viewModel.ProposedData = linkInstitutionsData;
                        var practitioner = await practitionerBL.GetPractitioner(linkInstitutionsData.PractitionerId);
                        CompareAndAddDifference(viewModel.Differences, "PractitionerName", "Practitioner", $"{practitioner.FirstName} {practitioner.LastName} ({practitioner.PracticeNumber})", "Will have institutions linked");
                        var institution = await institutionBL.GetById(linkInstitutionsData.InstitutionId);
                        // The list only ever holds one entry here, so the Join below yields that
                        // single formatted name.
                        var institutionNames = new List<string>
                        {
                            $"{institution.InstitutionName} ({institution.RegistrationNumber})"
                        };
                        // The empty original becomes "(None)", so the row reads "(None)" then the
                        // institution name. It is always added because the two sides differ.
                        CompareAndAddDifference(viewModel.Differences, "InstitutionsToLink", "Institutions To Link", "", string.Join(", ", institutionNames));
                    }
                    break;

                case "LinkPractitioners":
                    var linkPractitionersData = changeRequest.GetProposedData<InstitutionPractitionerDto>();
                    if (linkPractitionersData != null)
                    {
                        viewModel.ProposedData = linkPractitionersData;
                        var institution = await institutionBL.GetById(linkPractitionersData.InstitutionId);
                        CompareAndAddDifference(viewModel.Differences, "InstitutionName", "Institution", $"{institution.InstitutionName} ({institution.RegistrationNumber})", "Will have practitioners linked");
                        var practitionerNames = new List<string>();
                        // PractitionerList holds ids as strings. Null or empty entries are
                        // skipped, and the rest are looked up one at a time, one await per id.
                        foreach (var practId in linkPractitionersData.PractitionerList)
                        {
                            if (!string.IsNullOrEmpty(practId))
                            {
                                // int.Parse throws FormatException on non-numeric text and
                                // OverflowException for values outside the int range. Either error
                                // aborts the whole method part-way, leaving any rows already added
                                // in place.
                                var practitioner = await practitionerBL.GetPractitioner(int.Parse(practId));
                                practitionerNames.Add($"{practitioner.FirstName} {practitioner.LastName} ({practitioner.PracticeNumber})");
                            }
                        }
                        // If every entry was skipped, the Join gives "", which is normalised to
                        // "(None)" and equals the "(None)" original, so no PractitionersToLink row
                        // is added.
                        CompareAndAddDifference(viewModel.Differences, "PractitionersToLink", "Practitioners To Link", "", string.Join(", ", practitionerNames));
                    }
                    break;

                case "SetPractitionersInCharge":
                    // Here the practitioner ids come from a JSON array inside a dictionary rather
                    // than a typed DTO. Both keys must be present for anything beyond ProposedData
                    // to be set.
                    var proposedData = changeRequest.GetProposedData<Dictionary<string, JsonElement>>();
                    if (proposedData != null)
                    {
                        viewModel.ProposedData = proposedData;
                        
                        // Get institution info
                        if (proposedData.TryGetValue("InstitutionId", out var institutionIdElement) &&
                            proposedData.TryGetValue("PractitionerList", out var practListElement))
                        {
                            var institutionId = institutionIdElement.GetInt32();
                            var institution = await institutionBL.GetById(institutionId);
                            CompareAndAddDifference(viewModel.Differences, "InstitutionName", "Institution", $"{institution.InstitutionName} ({institution.RegistrationNumber})", "Will have new practitioners in charge");

                            // Get practitioner details
                            var practitionerNames = new List<string>();
                            // EnumerateArray throws InvalidOperationException unless
                            // PractitionerList is a JSON array.
                            foreach (var practId in practListElement.EnumerateArray())
                            {
                                // GetString returns null for a JSON null, which is then skipped.
                                // It throws for numbers, so an id stored as 5 rather than "5"
                                // fails here.
                                var practitionerIdStr = practId.GetString();
                                if (!string.IsNullOrEmpty(practitionerIdStr))
                                {
                                    var practitioner = await practitionerBL.GetPractitioner(int.Parse(practitionerIdStr));
                                    practitionerNames.Add($"{practitioner.FirstName} {practitioner.LastName} ({practitioner.PracticeNumber})");
                                }
                            }
                            // As with linking, an array with no usable ids produces "(None)" on
                            // both sides and no row.
                            CompareAndAddDifference(viewModel.Differences, "PractitionersInCharge", "Practitioners In Charge", "", string.Join(", ", practitionerNames));
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Compares two values and adds to differences dictionary if they are different
        /// </summary>
        static void CompareAndAddDifference(Dictionary<string, ChangeDifference> differences,
            string fieldName, string displayName, string? originalValue, string? proposedValue)
        {
            // Null and empty are both turned into "(None)", so the comparison below treats them as
            // the same value and the view shows a placeholder instead of a blank.
            var original = string.IsNullOrEmpty(originalValue) ? "(None)" : originalValue;
            var proposed = string.IsNullOrEmpty(proposedValue) ? "(None)" : proposedValue;

            // These removal phrases force a row even when both sides would be equal. The other
            // phrases used in this class fall through to the inequality check.
            if (proposed == "Will be deleted" || proposed == "Will be unlinked" || proposed == "Will be removed")
            {
                // Dictionary.Add throws ArgumentException if fieldName is already a key, so a
                // given field can be recorded only once per dictionary.
                differences.Add(fieldName, new ChangeDifference
                {
                    FieldName = fieldName,
                    DisplayName = displayName,
                    OriginalValue = original,
                    ProposedValue = proposed
                });
            }
            else if (original != proposed)
            {
                // Otherwise a row is added only when the normalised strings differ. For example,
                // null against "" gives "(None)" against "(None)" and adds nothing, while ""
                // against "X" gives "(None)" against "X" and adds a row.
                differences.Add(fieldName, new ChangeDifference
                {
                    FieldName = fieldName,
                    DisplayName = displayName,
                    OriginalValue = original,
                    ProposedValue = proposed
                });
            }
        }
    }
}
