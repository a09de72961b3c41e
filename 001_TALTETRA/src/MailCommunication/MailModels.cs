namespace MailCommunication
{
    public class MailAddress
    {
        public string EmailAddress { get; set; }
        public string DisplayName { get; set; }
    }

    /// <summary>
    /// A message to send: the template MailId filled with Data in its numbered slots {0}, {1}, ...
    /// </summary>
    public class MailRequest
    {
        public int MailId { get; set; }
        public List<MailAddress> ToEmail { get; set; } = new();
        public object[] Data { get; set; } = Array.Empty<object>();
        public string MailCategory { get; set; }
    }

    public class MailResponse
    {
        public bool Success { get; set; }
        public string Subject { get; set; }
        public string Content { get; set; }
        public string Message { get; set; }
        public string ErrorMessage { get; set; }

        public override string ToString() => $"{Success}: {Subject} {Message} {ErrorMessage}".Trim();
    }

    /// <summary>
    /// A mail template; a master template (IsMaster) is one that others are based on (TemplateId).
    /// </summary>
    public class MailTemplate
    {
        public int MailId { get; set; }
        public int? TemplateId { get; set; }
        public string MailName { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
        public bool IsMaster { get; set; }
        public bool Active { get; set; }
        public string CreatedBy { get; set; }
        public string UpdatedBy { get; set; }
    }
}
