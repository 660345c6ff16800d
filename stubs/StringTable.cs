// Stand-in for the maker's string table (outside code that can't be had). The program hands it
// hidden text; by the owner's rule nothing here decodes it, so the text comes back as given.
namespace SketchmanStudio
{
    public static class StringTable
    {
        public static string __ds(string text)
        {
            return text;
        }
    }
}
