using System.Collections.Generic;
using TorroVan.LowLevel;
using TorroVan.Messages;
using TorroVan.Types;

namespace TorroVan.Services.API {
    /// <summary>
    /// Static wrapper over the delegation definition endpoints; the private constructor keeps it
    /// from being instantiated. Every call goes through the given connection, which fills the
    /// {database} segment of each route itself, so only the other placeholders are passed as names
    /// and values.
    /// </summary>
    public class DelegationDefinition  {
        private DelegationDefinition() {
        }
        /// <summary>
        /// Creates a delegation definition.
        /// </summary>
        /// <param name="delegationDefinition">Delegation definition data.</param>
        /// <returns>Code of the created delegation definition.</returns>
        public static MCode Create(MDelegationDefinitionCreateData delegationDefinition_, Connection connection_) {
            // Creation posts to the collection route with no path parameters; the server assigns
            // and returns the code.
            return connection_.SendPost<MCode>(@"/database/code({database})/delegationdefinition", new string[]{}, new IMessage[]{}, delegationDefinition_);
        }
        /// <summary>
        /// Searches the list of delegation definitions matching the search criteria.
        /// </summary>
        /// <param name="criteria">Criteria.</param>
        /// <returns>List of delegation definition information.</returns>
        public static System.Collections.Generic.IList<MDelegationDefinitionInfo> Search(MDelegationDefinitionSearchCriteria criteria_, Connection connection_) {
            // Search and Count share one route and one criteria object; only the "format" query
            // value differs ("info" gives a list, "count" gives a number). The names and values
            // arrays are matched by position, so they must keep the same order and length.
            return connection_.SendGet<System.Collections.Generic.IList<MDelegationDefinitionInfo>>(@"/database/code({database})/delegationdefinition", new string[]{}, new IMessage[]{}, new string[]{"format", "criteria"}, new IMessage[]{new MCode("info"), criteria_});
        }
        /// <summary>
        /// Counts the delegation definition matching the search criteria.
        /// </summary>
        /// <param name="criteria">Criteria.</param>
        /// <returns>Number of delegation definitions.</returns>
        public static MInteger Count(MDelegationDefinitionSearchCriteria criteria_, Connection connection_) {
            // Same route and criteria as Search; the "count" format makes the server return a
            // single integer instead of a list.
            return connection_.SendGet<MInteger>(@"/database/code({database})/delegationdefinition", new string[]{}, new IMessage[]{}, new string[]{"format", "criteria"}, new IMessage[]{new MCode("count"), criteria_});
        }
        /// <summary>
        /// Loads a delegation definition, which is identified by given business key.
        /// </summary>
        /// <param name="delegationdefinition">Business key of the delegation definition.</param>
        /// <returns>Delegation definition information.</returns>
        public static MDelegationDefinitionInfo Load(MCode delegationdefinition_, Connection connection_) {
            // The name "delegationdefinition" in the names array must match the
            // {delegationdefinition} placeholder in the route exactly, or the code is not
            // substituted.
            return connection_.SendGet<MDelegationDefinitionInfo>(@"/database/code({database})/delegationdefinition/code({delegationdefinition})", new string[]{"delegationdefinition"}, new IMessage[]{delegationdefinition_}, new string[]{}, new IMessage[]{});
        }
        /// <summary>
        /// Gets the list of operators for which the supervisor has authorized the delegation.
        /// </summary>
        /// <param name="supervisor">supervisor.</param>
        /// <returns>List of oprators.</returns>
        public static System.Collections.Generic.IList<MCode> GetAvailableOperatorsForSupervisor(MCode supervisor_, Connection connection_) {
            // This lookup is sent as a POST with the supervisor code as the body, not as a query
            // parameter.
            return connection_.SendPost<System.Collections.Generic.IList<MCode>>(@"/database/code({database})/delegationdefinition/operator", new string[]{}, new IMessage[]{}, supervisor_);
        }
        /// <summary>
        /// Gets the list of operators to which the supervisor is authorized to delegate.
        /// </summary>
        /// <param name="data">Parameters for the action (supervisor and date).</param>
        /// <returns>List of operators.</returns>
        public static System.Collections.Generic.IList<MCode> GetAvailableSubstitutesForSupervisor(MDelegationDefinitionSubstituteData data_, Connection connection_) {
            // Also a POST; the data object carries both supervisor and date, so the result depends
            // on the date given.
            return connection_.SendPost<System.Collections.Generic.IList<MCode>>(@"/database/code({database})/delegationdefinition/substitute", new string[]{}, new IMessage[]{}, data_);
        }
        /// <summary>
        /// Updates the description of the delegation definition identified by given business key
        /// with specified description.
        /// </summary>
        /// <param name="delegationdefinition">Business key of delegation definition to update.</param>
        /// <param name="definition">New delegation definition definition.</param>
        public static void Update(MCode delegationdefinition_, MDelegationDefinitionData definition_, Connection connection_) {
            // Update uses POST on the item route, not PUT; the response body is ignored, which is
            // why the type argument is object.
            connection_.SendPost<object>(@"/database/code({database})/delegationdefinition/code({delegationdefinition})", new string[]{"delegationdefinition"}, new IMessage[]{delegationdefinition_}, definition_);
        }
        /// <summary>
        /// Deactivates a delegation definition.
        /// </summary>
        /// <param name="delegationdefinition">Business key (code) of delegation definition to adesactivate.</param>
        public static void Desactivate(MCode delegationdefinition_, Connection connection_) {
            // Deactivation and reactivation are separate sub-routes posted with a null body; only
            // the code in the route identifies the target.
            connection_.SendPost<object>(@"/database/code({database})/delegationdefinition/code({delegationdefinition})/desactivate", new string[]{"delegationdefinition"}, new IMessage[]{delegationdefinition_}, null);
        }
        /// <summary>
        /// Reactivates a delegation definition.
        /// </summary>
        /// <param name="delegationdefinition">Business key (code) of delegation definition to reactivate.</param>
        public static void Reactivate(MCode delegationdefinition_, Connection connection_) {
            connection_.SendPost<object>(@"/database/code({database})/delegationdefinition/code({delegationdefinition})/reactivate", new string[]{"delegationdefinition"}, new IMessage[]{delegationdefinition_}, null);
        }
        /// <summary>
        /// Deletes the delegation definition identified by given business key.
        /// </summary>
        /// <param name="delegationdefinition">Business key of the delegation definition to delete.</param>
        public static void Delete(MCode delegationdefinition_, Connection connection_) {
            // DELETE carries no body and no query parameters.
            connection_.SendDelete<object>(@"/database/code({database})/delegationdefinition/code({delegationdefinition})", new string[]{"delegationdefinition"}, new IMessage[]{delegationdefinition_});
        }
    }
}
