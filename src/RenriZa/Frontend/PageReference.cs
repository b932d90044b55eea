/*
 * Plain holder that pairs a page's name with its URL and has no logic.
 */
namespace RenriZa.Frontend
{
    public class PageReference
    {
        public string Name { get; set; }
        public string Url { get; set; }
    }
}
