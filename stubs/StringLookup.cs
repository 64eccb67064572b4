// Stand-in for the program's hidden string table, which this repository does not hold: it returns
// each id as its decimal text, decodes nothing and holds no real strings. A job that needs a hidden
// string's real text stops here.
namespace StringResources {
    internal static class StringLookup {
        internal static string Get(int id) {
            return id.ToString();
        }

        internal static string e0VAsq9Rp(int id) {
            return Get(id);
        }
    }
}
