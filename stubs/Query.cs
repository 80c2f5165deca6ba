// Stand-in for the platform's query filters: conditions on property paths, groups, and the partial
// filters that script functions hand back. Each prints as the text of its conditions.
using System.Globalization;

namespace VALRELIO.Runtime.Biz.Query
{
    public enum GroupFilterType
    {
        And,
        Or
    }

    public enum MatchMode
    {
        Front
    }

    public class Filter
    {
        private readonly string text;

        protected Filter()
        {
        }

        private Filter(string path, string op, object value)
        {
            text = path + " " + op + " " + Format(value);
        }

        public static Filter Equal(string path, object value)
        {
            return new Filter(path, "=", value);
        }

        public static Filter GreatEqual(string path, object value)
        {
            return new Filter(path, ">=", value);
        }

        public static Filter LessThan(string path, object value)
        {
            return new Filter(path, "<", value);
        }

        // Front matches values that begin with the given text.
        public static Filter Like(string path, string value, string escape, MatchMode mode)
        {
            return new Filter(path, "LIKE", value + "%");
        }

        public static GroupFilter Group(GroupFilterType type)
        {
            return new GroupFilter(type);
        }

        // A null side yields the other side.
        public static Filter operator |(Filter left, Filter right)
        {
            return Combine(GroupFilterType.Or, left, right);
        }

        public static Filter operator &(Filter left, Filter right)
        {
            return Combine(GroupFilterType.And, left, right);
        }

        private static Filter Combine(GroupFilterType type, Filter left, Filter right)
        {
            if (left is null || right is null)
            {
                return left ?? right;
            }
            GroupFilter group = Group(type);
            group.AddFilter(left);
            group.AddFilter(right);
            return group;
        }

        private static string Format(object value)
        {
            if (value is DateTime date)
            {
                return "'" + date.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + "'";
            }
            return value is string ? "'" + value + "'" : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        public override string ToString()
        {
            return text;
        }
    }

    public class GroupFilter : Filter
    {
        private readonly GroupFilterType type;
        private readonly List<Filter> filters = new List<Filter>();

        public GroupFilter(GroupFilterType type)
        {
            this.type = type;
        }

        public void AddFilter(Filter filter)
        {
            filters.Add(filter);
        }

        public override string ToString()
        {
            return "(" + string.Join(type == GroupFilterType.Or ? " OR " : " AND ", filters) + ")";
        }
    }

    public class PartialFilter
    {
        private readonly Filter filter;

        public PartialFilter(Filter filter)
        {
            this.filter = filter;
        }

        public List<string> PropertyNames { get; } = new List<string>();

        public Filter ToFilter()
        {
            return filter;
        }

        public override string ToString()
        {
            return filter?.ToString() ?? "";
        }
    }
}
