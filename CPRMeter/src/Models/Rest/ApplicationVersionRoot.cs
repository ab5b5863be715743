/*
 * Holds update data as a root object whose Updates property carries a Version string and a Url.
 */
namespace CPRMeter.Models.Rest
{
    public class ApplicationVersionRoot
    {
        public ApplicationVersion Updates { get; set; }
    }

    public class ApplicationVersion
    {
        public string Version { get; set; }
        public string Url { get; set; }
    }
}
