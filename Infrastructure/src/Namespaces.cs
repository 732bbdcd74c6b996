// Namespaces the modules import that hold nothing else: each gets one small type so the imports resolve.

namespace Infrastructure.ApplicationEvents.ScreenEvents
{
    /// <summary>Names of the application's screens, as sent with HockeyApp.EVENT_SCREEN.</summary>
    public static class ScreenNames
    {
        public const string Authentication = "ScreenAuthentication";
        public const string Contacts = "ScreenContacts";
        public const string CorporateContacts = "ScreenCorporateContacts";
        public const string History = "ScreenHistory";
        public const string Chat = "ScreenChat";
        public const string Settings = "ScreenSettings";
        public const string Options = "ScreenOptions";
    }
}

namespace Infrastructure.ApplicationEvents.ScreenEvents.Payloads
{
    /// <summary>The payload of a screen event: the screen's name.</summary>
    public class ScreenPayload
    {
        public ScreenPayload(string screenName) { ScreenName = screenName; }
        public string ScreenName { get; }
    }
}

namespace Infrastructure.Docman
{
    /// <summary>Where documents (received files, exports) are kept: a folder under the data folder.</summary>
    public static class DocumentFolders
    {
        public const string ReceivedFiles = "ReceivedFiles";
    }
}

namespace Infrastructure.Enums
{
    /// <summary>Direction of a message or call.</summary>
    public enum MessageDirection { Incoming, Outgoing }
}

namespace Infrastructure.enumeration
{
    /// <summary>The answer to an incoming-message or incoming-call confirmation.</summary>
    public enum ConfirmationResult { None, Accepted, Rejected }
}

namespace Infrastructure.Events.Args
{
    /// <summary>Event data carrying one value.</summary>
    public class ValueEventArgs<T> : System.EventArgs
    {
        public ValueEventArgs(T value) { Value = value; }
        public T Value { get; }
    }
}

namespace Infrastructure.Services.GalleryService
{
    /// <summary>Avatar images: a base64 image string to bytes and back.</summary>
    public static class AvatarGallery
    {
        public static byte[] FromBase64(string base64)
        {
            if (string.IsNullOrEmpty(base64)) return null;
            try { return System.Convert.FromBase64String(base64); }
            catch (System.FormatException) { return null; }
        }

        public static string ToBase64(byte[] image) => image == null ? null : System.Convert.ToBase64String(image);
    }
}

namespace Infrastructure.Structures
{
    /// <summary>A phone number with the label it was found under (work, mobile, ...).</summary>
    public struct LabeledNumber
    {
        public LabeledNumber(string label, string number) { Label = label; Number = number; }
        public string Label { get; }
        public string Number { get; }
        public override string ToString() => Label + ": " + Number;
    }
}

namespace Infrastructure.Utilities
{
    /// <summary>Small string helpers.</summary>
    public static class StringExtensions
    {
        public static bool ContainsIgnoreCase(this string text, string part)
            => text != null && part != null && text.IndexOf(part, System.StringComparison.OrdinalIgnoreCase) >= 0;
    }
}
