// Stand-in for the obfuscator's string table that the shipped build carried and this source lacks.
// It decodes nothing and holds no text: it returns the id's decimal text, so every key stays
// distinct and non-null.
namespace Obfuscation
{
    internal static class StringTable
    {
        internal static string Get(int id)
        {
            return id.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
