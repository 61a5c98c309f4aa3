using System.Collections.Generic;

namespace AssetsCore
{
    /// <summary>
    /// One banner of the marketplace catalogue: its id and url attributes, the id of its category, and
    /// every other attribute and name/value child in Params (Marketplace adds "version" once its image
    /// is cached).
    /// </summary>
    public class Banner
    {
        public string Id;
        public string Url;
        public string Category;
        public Dictionary<string, string> Params = new Dictionary<string, string>();
    }
}
