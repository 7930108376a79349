/*
 * Abstract, memberless AutoMapper Profile base. MapperFactory finds profiles by checking whether
 * they derive from it.
 */
using System;
using AutoMapper;

namespace CYRIBEX.TransitAgent.Common;

/// <summary>
/// AutoMapper профиль
/// </summary>
[Obsolete("Не наследуемся больше от этого класса, достаточно просто Profile с использованием через IMapper")]
public abstract class ObnotixMapperProfile : Profile
{
    protected ObnotixMapperProfile()
    {
    }
}
