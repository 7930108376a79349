/*
 * Builds AutoMapper IMapper instances in three ways: from a default setup, from a configuration
 * expression, or from a list of profile types.
 */
using AutoMapper;

namespace CYRIBEX.TransitAgent.Common.Interfaces
{
    public interface IMapperFactory
    {
        IMapper Create();

        IMapper Create(MapperConfigurationExpression expression);

        IMapper Create(params Type[] profiles);
    }
}
