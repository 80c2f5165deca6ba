// Stand-in for the platform's metadata engine: entity infos by name, with their key, base entity,
// properties and extend data. BaseTree and the Org module's Dept and User are built in.
using VALRELIO.Runtime.DataObject;
using VALRELIO.Runtime.Metadata.Engine.Interface;
using VALRELIO.Runtime.Metadata.Model;
using VALRELIO.Runtime.Metadata.Model.Entity;

namespace VALRELIO.Runtime.Metadata.Engine
{
    public class VALRELIOMetadataException : Exception
    {
        public VALRELIOMetadataException(string code, object[] args)
            : base(code + ": " + string.Join(", ", args))
        {
        }
    }

    public static class MetadataEngineFactory
    {
        private static readonly MetadataEngine engine = new MetadataEngine();

        static MetadataEngineFactory()
        {
            PersistentEntityInfo baseTree = new PersistentEntityInfo("VALRELIO.Runtime.Metadata.BaseTree", null, null, new PropertyInfo("FullCode", "System.String"));
            Register(baseTree);
            Register(new PersistentEntityInfo("VALRELIO.Org.Dept", baseTree, "DeptId", new PropertyInfo("DeptId", "System.Int64"), new PropertyInfo("Name", "System.String")));
            Register(new PersistentEntityInfo("VALRELIO.Org.User", null, "UserId", new PropertyInfo("UserId", "System.Int64"), new PropertyInfo("Name", "System.String"), new LinkPropertyInfo("Dept", "VALRELIO.Org.Dept")));
        }

        public static IMetadataEngine Engine
        {
            get { return engine; }
        }

        public static void Register(PersistentEntityInfo entityInfo)
        {
            engine.Objects[entityInfo.Name] = entityInfo;
        }

        private class MetadataEngine : IMetadataEngine
        {
            public readonly Dictionary<string, object> Objects = new Dictionary<string, object>();

            public T GetObject<T>(string name)
            {
                if (!Objects.TryGetValue(name, out object metadata))
                {
                    throw new VALRELIOMetadataException("CAN_NOT_FIND_METADATA", new object[] { name });
                }
                return (T)metadata;
            }
        }
    }
}

namespace VALRELIO.Runtime.Metadata.Engine.Interface
{
    public interface IMetadataEngine
    {
        T GetObject<T>(string name);
    }
}

namespace VALRELIO.Runtime.Metadata.Expression
{
    public enum OperatorType
    {
        Equal,
        NotEqual,
        GreatThan,
        GreatEqual,
        LessThan,
        LessEqual,
        In,
        NotIn,
        Between
    }
}

namespace VALRELIO.Runtime.Metadata.Model
{
    public class DataType
    {
        public string FullTypeName { get; set; }
    }

    public interface IPropertyInfo
    {
        string Name { get; }

        DataType DataType { get; }
    }

    public class PropertyInfo : IPropertyInfo
    {
        public PropertyInfo(string name, string fullTypeName)
        {
            Name = name;
            DataType = new DataType { FullTypeName = fullTypeName };
        }

        public string Name { get; }

        public DataType DataType { get; }

        public Dictionary<string, string> ExtendMap { get; } = new Dictionary<string, string>();
    }
}

namespace VALRELIO.Runtime.Metadata.Model.Entity
{
    public interface ILinkPropertyInfo : IPropertyInfo
    {
    }

    public interface IColumnMappingPropertyDescriptor
    {
    }

    // A property that holds another entity, named by its data type.
    public class LinkPropertyInfo : PropertyInfo, ILinkPropertyInfo
    {
        public LinkPropertyInfo(string name, string entityName)
            : base(name, entityName)
        {
        }
    }

    public interface IPersistentEntityInfo
    {
        EntityKey EntityKey { get; }

        IPropertyInfo this[string propertyName] { get; }

        bool IsAssignableFrom(IPersistentEntityInfo entityInfo);

        IPropertyInfo FindByExtendMap(string key, string value);
    }

    public class PersistentEntityInfo : IPersistentEntityInfo
    {
        private readonly PersistentEntityInfo baseInfo;
        private readonly string keyPropertyName;
        private readonly List<PropertyInfo> properties;

        public PersistentEntityInfo(string name, PersistentEntityInfo baseInfo, string keyPropertyName, params PropertyInfo[] properties)
        {
            Name = name;
            this.baseInfo = baseInfo;
            this.keyPropertyName = keyPropertyName;
            this.properties = properties.ToList();
        }

        public string Name { get; }

        public EntityKey EntityKey
        {
            get { return keyPropertyName == null ? baseInfo?.EntityKey : new EntityKey(keyPropertyName, null); }
        }

        public IPropertyInfo this[string propertyName]
        {
            get { return properties.Find(p => p.Name == propertyName) ?? baseInfo?[propertyName]; }
        }

        // True when the given entity is this one or derives from it.
        public bool IsAssignableFrom(IPersistentEntityInfo entityInfo)
        {
            for (PersistentEntityInfo info = entityInfo as PersistentEntityInfo; info != null; info = info.baseInfo)
            {
                if (info == this)
                {
                    return true;
                }
            }
            return false;
        }

        public IPropertyInfo FindByExtendMap(string key, string value)
        {
            return properties.Find(p => p.ExtendMap.GetValueOrDefault(key) == value) ?? baseInfo?.FindByExtendMap(key, value);
        }
    }
}
