/*
 * Carries one error message as a settable string, with no other data.
 */
namespace DataCollection.Models
{
    public class ErrorModel
    {
        public string ErrorMessage { get; set; }
    }
}
