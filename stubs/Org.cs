// Stand-in for the platform's Org module: users and departments kept by the in-memory query
// services, and the lookup of an org unit's department at a given tree level.
using VALRELIO.Org.Entities;
using VALRELIO.Runtime.Biz.Core;
using VALRELIO.Runtime.Biz.Service;

namespace VALRELIO.Org.Entities
{
    public class Dept : VALRELIO.Runtime.DataObject.Entity.Entity
    {
        public const string EntityName = "VALRELIO.Org.Dept";

        public Dept()
            : base(EntityName)
        {
        }

        public long DeptId
        {
            get { return (long)this["DeptId"]; }
            set { this["DeptId"] = value; }
        }

        public string Name
        {
            get { return (string)this["Name"]; }
            set { this["Name"] = value; }
        }

        // The codes of the dept's ancestors and its own, joined with "/", such as 01/02/03.
        public string FullCode
        {
            get { return (string)this["FullCode"]; }
            set { this["FullCode"] = value; }
        }
    }

    public class User : VALRELIO.Runtime.DataObject.Entity.Entity
    {
        public const string EntityName = "VALRELIO.Org.User";

        public User()
            : base(EntityName)
        {
        }

        public long UserId
        {
            get { return (long)this["UserId"]; }
            set { this["UserId"] = value; }
        }

        public string Name
        {
            get { return (string)this["Name"]; }
            set { this["Name"] = value; }
        }

        public Dept Dept
        {
            get { return (Dept)this["Dept"]; }
            set { this["Dept"] = value; }
        }
    }
}

namespace VALRELIO.Org.Services
{
    public interface IUserService
    {
        User GetUserByUserId(long userId);
    }

    public class UserService : IUserService
    {
        public User GetUserByUserId(long userId)
        {
            return (User)((IQueryService)ServiceFactory.GetService(User.EntityName)).GetEntity(KeyCriteria.FromValue(userId));
        }
    }

    public static class OrgUtils
    {
        // The org unit is a dept (type 1) or a user standing for the user's dept (type 2). Level -1
        // gives that dept, level n its ancestor of depth n, and null when the dept is shallower.
        // The result maps the DeptId to the FullCode; an org unit that names nothing gives none.
        public static Dictionary<string, string> GetCurrentUserLevelXDept(long orgUnitId, int orgUnitType, long level)
        {
            QueryService depts = (QueryService)ServiceFactory.GetService(Dept.EntityName);
            Dept dept = orgUnitType == 1 ? (Dept)depts.GetEntity(KeyCriteria.FromValue(orgUnitId))
                : orgUnitType == 2 ? ServiceFactory.GetService<IUserService>().GetUserByUserId(orgUnitId)?.Dept : null;
            Dictionary<string, string> result = new Dictionary<string, string>();
            if (dept != null && level > 0)
            {
                string[] codes = dept.FullCode.Split('/');
                if (codes.Length < level)
                {
                    return null;
                }
                string fullCode = string.Join("/", codes, 0, (int)level);
                dept = depts.Entities.Values.Cast<Dept>().FirstOrDefault(d => d.FullCode == fullCode);
            }
            if (dept != null)
            {
                result.Add(dept.DeptId.ToString(), dept.FullCode);
            }
            return result;
        }
    }
}
