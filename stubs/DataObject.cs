// Stand-in for the platform's data objects: entities whose values are read by property name and
// whose key property comes from their metadata.
using VALRELIO.Runtime.Metadata.Engine;
using VALRELIO.Runtime.Metadata.Model.Entity;

namespace VALRELIO.Runtime.DataObject
{
    // A key property and, on an entity, its value.
    public class EntityKey
    {
        public EntityKey(string propertyName, object value)
        {
            PropertyName = propertyName;
            Value = value;
        }

        public string PropertyName { get; }

        public object Value { get; }
    }
}

namespace VALRELIO.Runtime.DataObject.Entity
{
    public interface IEntity
    {
        object this[string propertyName] { get; }

        string GetTypeName();

        EntityKey GetEntityKey();
    }

    public class Entity : IEntity
    {
        private readonly string typeName;
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public Entity(string typeName)
        {
            this.typeName = typeName;
        }

        public object this[string propertyName]
        {
            get { return values.GetValueOrDefault(propertyName); }
            set { values[propertyName] = value; }
        }

        public string GetTypeName()
        {
            return typeName;
        }

        public EntityKey GetEntityKey()
        {
            string keyName = MetadataEngineFactory.Engine.GetObject<IPersistentEntityInfo>(typeName).EntityKey.PropertyName;
            return new EntityKey(keyName, this[keyName]);
        }
    }
}
