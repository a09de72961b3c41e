namespace TALTETRA.Common
{
    /// <summary>
    /// The answer of a JSON post: whether it worked, a message, and where to go next.
    /// </summary>
    public class JsonFeedback
    {
        public bool Success { get; set; }
        public string Message { get; set; }
        public string ActionPath { get; set; }
        public string ReferenceId { get; set; }
    }
}
