/*
 * Takes MappingSchema declarations; written MappingSchema.MappingSchema because a namespace shares
 * that name.
 */
using CYRIBEX.TransitAgent.Mapping.MappingTools.Universal.MappingSchema;

namespace CYRIBEX.TransitAgent.Mapping.MappingTools.Universal.Readers
{
    public interface IDeclarationStore
    {
        void AddDeclaration(MappingSchema.MappingSchema schema);
    }
}
