// Stand-in for Prism written for this project: the confirmation object of an interaction request.
namespace Prism.Interactivity.InteractionRequest
{
    public class Confirmation
    {
        public string Title { get; set; }

        public object Content { get; set; }

        public bool Confirmed { get; set; }
    }
}
