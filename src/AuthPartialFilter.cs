using VALRELIO.Runtime.Biz.Query;

namespace VALRELIO.Auth.Core
{
    // A partial filter that also carries the ids and full codes of the records it selects, as
    // comma-separated lists, so that a tree filter can be built over them.
    public class AuthPartialFilter : PartialFilter
    {
        public AuthPartialFilter(Filter filter)
            : base(filter)
        {
        }

        public string FullCodes { get; private set; }

        public string Keys { get; private set; }

        public void AppendFullCode(string fullCode)
        {
            FullCodes = Append(FullCodes, fullCode);
        }

        public void AppendId(string id)
        {
            Keys = Append(Keys, id);
        }

        // A null adds nothing, so the list stays null until something is appended.
        private static string Append(string list, string text)
        {
            if (text == null)
            {
                return list;
            }
            return list == null ? text : list + "," + text;
        }
    }
}
