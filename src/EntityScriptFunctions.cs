/*
 * Exposes one script function that loads an entity by its service name and numeric id. The id is
 * taken as a double and truncated to a long before the key lookup.
 */
using VALRELIO.Runtime.Biz.Core;
using VALRELIO.Runtime.DataObject.Entity;
using VALRELIO.Runtime.Scripts;

using VALRELIO.Runtime.Biz.Service;
using VALRELIO.Runtime.Biz.Query;
using VALRELIO.Runtime.Metadata.Model.Entity;
using VALRELIO.Runtime.DataObject;
using VALRELIO.Runtime.Metadata.Engine;
using VALRELIO.Auth.Service;
using VALRELIO.Runtime.Biz;
using VALRELIO.Runtime.Scripts.Hosting;

namespace VALRELIO.Auth.ScriptFunctions
{
    [ScriptFunctions]
    public class EntityScriptFunctions
    {
        
        [Script("getEntityById")]
        public static IEntity GetEntityById(string entityName, double id)
        {
            long eid = (long)id;
            // The service is looked up by entity name and cast to IQueryService, so a name whose
            // service is not a query service fails the cast.
            IQueryService entityService = (IQueryService)ServiceFactory.GetService(entityName);
            return entityService.GetEntity(KeyCriteria.FromValue(eid));
        }
    }
}
