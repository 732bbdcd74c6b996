// Namespaces the modules import that hold nothing else: each gets one empty type so the imports resolve.
namespace Infrastructure.ApplicationEvents.ScreenEvents { internal static class ScreenEventsNamespace { } }
namespace Infrastructure.ApplicationEvents.ScreenEvents.Payloads { internal static class PayloadsNamespace { } }
namespace Infrastructure.Docman { internal static class DocmanNamespace { } }
namespace Infrastructure.Enums { internal static class EnumsNamespace { } }
namespace Infrastructure.enumeration { internal static class EnumerationNamespace { } }
namespace Infrastructure.Events.Args { internal static class ArgsNamespace { } }
namespace Infrastructure.Services.GalleryService { internal static class GalleryServiceNamespace { } }
namespace Infrastructure.Structures { internal static class StructuresNamespace { } }
namespace Infrastructure.Utilities { internal static class UtilitiesNamespace { } }
