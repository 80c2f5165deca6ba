// Stand-in for the platform's business services: entities kept in memory by metadata name, the
// query service over them, and the service factory that also hands out the Org services.
using VALRELIO.Org.Services;
using VALRELIO.Runtime.Biz.Core;
using VALRELIO.Runtime.DataObject.Entity;

namespace VALRELIO.Runtime.Biz
{
    public class VALRELIOServiceException : Exception
    {
        public VALRELIOServiceException(string code, object[] args)
            : base(code + ": " + string.Join(", ", args))
        {
        }
    }
}

namespace VALRELIO.Runtime.Biz.Core
{
    public class KeyCriteria
    {
        public object Value { get; private set; }

        public static KeyCriteria FromValue(object value)
        {
            return new KeyCriteria { Value = value };
        }
    }
}

namespace VALRELIO.Runtime.Biz.Service
{
    public interface IQueryService
    {
        IEntity GetEntity(KeyCriteria key);
    }

    public class QueryService : IQueryService
    {
        internal readonly Dictionary<object, IEntity> Entities = new Dictionary<object, IEntity>();

        public IEntity GetEntity(KeyCriteria key)
        {
            return Entities.GetValueOrDefault(key.Value);
        }
    }

    public static class ServiceFactory
    {
        private static readonly Dictionary<string, QueryService> queryServices = new Dictionary<string, QueryService>();

        private static readonly Dictionary<Type, object> services = new Dictionary<Type, object>
        {
            { typeof(IUserService), new UserService() }
        };

        public static T GetService<T>()
        {
            return (T)services[typeof(T)];
        }

        // The query service over one metadata name's entities.
        public static object GetService(string name)
        {
            if (!queryServices.TryGetValue(name, out QueryService service))
            {
                queryServices[name] = service = new QueryService();
            }
            return service;
        }

        // Adds or replaces an entity, by its type name and key.
        public static void AddEntity(IEntity entity)
        {
            ((QueryService)GetService(entity.GetTypeName())).Entities[entity.GetEntityKey().Value] = entity;
        }
    }
}
