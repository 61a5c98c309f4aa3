using System.Collections.Generic;

namespace AssetsCore
{
    /// <summary>
    /// One category block of the marketplace catalogue: its id, its name/value children and its banners.
    /// </summary>
    public class Category
    {
        public string Id;
        public Dictionary<string, string> Params = new Dictionary<string, string>();
        public List<Banner> Banners = new List<Banner>();
    }
}
