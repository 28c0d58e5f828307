// Stand-in for EventName of the product's telemetry (CodiceApp.EventTracking.Plastic): names of the events sent.
namespace CodiceApp.EventTracking.Plastic
{
    public static class EventName
    {
        public const string ContactSupport = "ContactSupport";
        public const string FileBinaryDiff = "FileBinaryDiff";
        public const string FileLineDiff = "FileLineDiff";
        public const string FileSemanticDiff = "FileSemanticDiff";
        public const string FileMultiSemanticDiff = "FileMultiSemanticDiff";
        public const string ImageDiff = "ImageDiff";
    }
}
