/*
 * Supplies fixed user-facing message texts as static read-only properties on a sealed class that
 * cannot be created. Each getter returns the same literal on every call, so callers show or
 * compare the text directly. MinimumPasswordLengthNotMet is the only one with a format
 * placeholder.
 */
namespace SystemMessages
{
    public sealed class Message
    {
        //Don't allow this class to be initiated
        private Message()
        { }

        /// <summary>
        /// No property holds state. Changing a literal here changes it for every caller that shows
        /// or compares it.
        /// </summary>
        public static string EmailNotSent
        {
            get { return "The system failed to send the email to your account."; }
        }

        public static string ErrorMessage
        {
            get { return "The system encountered an error"; }
        }

        public static string UserNameNotFound
        {
            get { return "Username you provided does not exist!"; }
        }

        public static string InvalidLoginMessage
        {
            get { return "Username and / or password invalid"; }
        }

        public static string InvalidInformation
        {
            get { return "The information you supplied is invalid"; }
        }

        /// <summary>
        /// Covers email, phone number and username together, so the text does not say which one
        /// clashed.
        /// </summary>
        public static string EmailNumberAndUsernameAlreadyExist
        {
            get { return "Either email, phone number or username you supplied already exist!"; }
        }

        /// <summary>
        /// The add-time duplicate text; UpdateAlreadyExist below holds separate wording for the
        /// update case.
        /// </summary>
        public static string AddAlreadyExist
        {
            get { return "The record you are trying to add already exists!"; }
        }

        public static string UpdateAlreadyExist
        {
            get { return "A record with the same information already exists!"; }
        }

        public static string UpdateFailed
        {
            get
            { return "The system failed to updated your information. Please try again."; }
        }

        public static string UpdateSuccessful
        {
            get
            { return "The system successfully updated your information."; }
        }

        public static string SaveSuccessful
        {
            get
            { return "The system successfully saved your information."; }
        }

        public static string SaveFailed
        {
            get
            { return "The system failed to save your information. Please try again."; }
        }

        public static string PasswordUpdateFailed
        {
            get
            { return "The system failed to update your password. Please ensure your current password is correct."; }
        }

        public static string PasswordsNotMatching
        {
            get
            { return "New password and Confirmation password do not match. Please correct this and try again."; }
        }

        public static string PasswordsSame
        {
            get
            {
                return "Current and New passwords are the same. Please use a different password.";
            }
        }

        public static string PasswordUpdateSuccesful
        {
            get
            { return "Your password was successfully updated. It will take effect on your next login."; }
        }

        /// <summary>
        /// Holds a {0} format item that must be filled with the minimum length, for example through
        /// string.Format. A value of 8 gives "Your password should have at least 8 characters";
        /// shown unformatted, the braces appear as they are.
        /// </summary>
        public static string MinimumPasswordLengthNotMet
        {
            get { return "Your password should have at least {0} characters"; }
        }

        /// <summary>
        /// Names five items that may be missing in one sentence, without saying which one is
        /// absent.
        /// </summary>
        public static string MinimumRegistrationRecquirementsNotCompleted
        {
            get { return "Either email, phone number, address, practitioner or required documents is missing! Please check!"; }
        }
        public static string InstitutionAlreadyRegistered
        {
            get
            {
                return "Institution is already Registered!";
            }
        }

        /// <summary>
        /// Ends at "than" with no size or unit, so the text itself carries no size.
        /// </summary>
        public static string UploadFileMoreThanMaxSize
        {
            get
            {
                return "Your file size is more than";
            }
        }

        public static string UploadPictureSuccessful
        {
            get
            {
                return "Your picture was successfully uploaded.";
            }
        }

        public static string UploadPictureFailed
        {
            get
            {
                return "Your picture could not be uploaded. Please try again";
            }
        }

        public static string UploadSuccessful
        {
            get
            {
                return "Your file(s) was successfully uploaded.";
            }
        }

        public static string ApprovalNotSuccessfull
        {
            get
            {
                return "Institution was not successfully approved!";
            }
        }

        public static string DownloadingComplete
        {
            get
            {
                return "Your document has been generated and downloaded successfully.";
            }
        }

        public static string NoRecordsFound
        {
            get
            {
                return "There are no records found for the criteria you specified.";
            }
        }

        public static string InstitutionConditionsUpdateFailed
        {
            get
            {
                return "Failed to update conditions for institution";
            }
        }
    }
}
