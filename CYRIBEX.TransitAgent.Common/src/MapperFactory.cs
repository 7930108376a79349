/*
 * Creates AutoMapper IMapper instances in three ways: by scanning loaded assemblies for concrete
 * ObnotixMapperProfile subclasses, from explicit profile types, or from a prepared configuration
 * expression. Each call builds a new MapperConfiguration and a new mapper.
 */
using AutoMapper;
using CYRIBEX.TransitAgent.Common.Interfaces;
using System;
using System.Linq;
using System.Reflection;

namespace CYRIBEX.TransitAgent.Common;

/// <inheritdoc cref="IMapperFactory"/>
[Obsolete("Данный класс больше не используется, достаточно просто инжектить IMapper и использовать его")]
public class MapperFactory : IMapperFactory
{
    /// <inheritdoc/>
    public IMapper Create()
    {
        // GetTypes is called on every assembly loaded in the domain. An assembly qualifies if it
        // holds at least one non-abstract subclass, and AddMaps then registers profiles from the
        // whole of each qualifying assembly.
        var assemblies = AppDomain.CurrentDomain.GetAssemblies()
            .Where(p => p.GetTypes().Any(t => t is { IsClass: true, IsAbstract: false } && t.IsSubclassOf(typeof(ObnotixMapperProfile))));

        var configuration = new MapperConfiguration(cfg =>
        {
            cfg.AddMaps(assemblies);
        });

        return configuration.CreateMapper();
    }

    /// <inheritdoc cref="Create()"/>
    public IMapper Create(params Type[] profiles)
    {
        // Every given type must derive from ObnotixMapperProfile; otherwise the whole call throws
        // before any profile is added.
        if (profiles.Any(p => !p.IsSubclassOf(typeof(ObnotixMapperProfile)) || !p.IsSubclassOf(typeof(Profile))))
        {
            throw new ArgumentException("Некорректный тип профиля Automapper");
        }

        var expression = new MapperConfigurationExpression();
        foreach (var profile in profiles)
        {
            expression.AddProfile(profile);
        }

        var configuration = new MapperConfiguration(expression);

        return configuration.CreateMapper();
    }

    /// <inheritdoc cref="Create()"/>
    public IMapper Create(MapperConfigurationExpression expression)
    {
        // The caller's expression is used as given, and any profiles or maps it already holds go
        // into the new configuration.
        var configuration = new MapperConfiguration(expression);

        return configuration.CreateMapper();
    }
}
