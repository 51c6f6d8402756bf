// Stand-in for the obfuscator's string table that the shipped build carried and this source lacks.
// It decodes nothing and holds no text: it returns the id's decimal text, so every key stays
// distinct and non-null.
namespace kq91sNYB8Aym3xoumo
{
    internal static class MAH2x2cC0ut0C6aC7y
    {
        internal static object rY27bAGL6g(int id)
        {
            return id.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
