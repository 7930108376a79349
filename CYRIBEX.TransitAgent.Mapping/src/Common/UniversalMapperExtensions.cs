using CYRIBEX.TransitAgent.Common.Enums;
using System.Collections.Generic;
using System.Linq;

namespace CYRIBEX.TransitAgent.Mapping.Common;

/// <summary>
/// Extension lookups that pick the default mapper or form setup matching a document's type,
/// payment, currency contract and control status.
/// </summary>
public static class UniversalMapperExtensions
{
	/// <summary>
	/// Поиск преобразователя по умолчанию для клиента
	/// </summary>
	/// <param name="mappers">коллекция доступных преобразователей</param>
	/// <param name="args">объект GetMapperArguments определяющий преобразователь</param>
	/// <returns>найденный преобразователь. если подходящий преобразователь не найден - null</returns>
	public static UniversalMapperComplex GetClientDefault(
		this IEnumerable<UniversalMapperComplex> mappers,
		GetMapperArguments args)
	{
		// A null SourceFormat, TargetFormat or FormatType in args matches any value; a mapper with
		// no Mapper never matches a given format.
		static bool check(UniversalMapperComplex mc, GetMapperArguments args) =>
			mc.DocumentType == args.DocumentType &&
			mc.PaymentType == args.PaymentType &&
			mc.CurrencyContractType == args.CurrencyContractType &&
			mc.BcsType == args.BcsType &&
			mc.Priority == MapperPriority.Default &&
            (args.SourceFormat == null || mc.Mapper?.SourceFormat == args.SourceFormat) &&
			(args.TargetFormat == null || mc.Mapper?.TargetFormat == args.TargetFormat) &&
            (args.FormatType == null || mc.FormatType == args.FormatType);

		// SingleOrDefault throws if two client defaults match, so at most one Default entry may
		// fit any argument set.
		return mappers.SingleOrDefault(mc => check(mc, args));
	}

	/// <summary>
	/// Поиск преобразователя по умолчанию для клиента
	/// </summary>
	/// <param name="mappers">коллекция доступных преобразователей</param>
	/// <param name="args">объект GetMapperArguments определяющий преобразователь</param>
	/// <returns>найденный преобразователь. если подходящий преобразователь не найден - null</returns>
	public static FormConfigMapperComplex GetClientDefault(
		this IEnumerable<FormConfigMapperComplex> mappers,
		GetMapperArguments args)
	{
		// A null FormType in args matches any form type.
		static bool check(FormConfigMapperComplex mc, GetMapperArguments args) =>
			mc.DocumentType == args.DocumentType &&
			mc.PaymentType == args.PaymentType &&
			mc.CurrencyContractType == args.CurrencyContractType &&
			mc.BcsType == args.BcsType &&
			mc.Priority == MapperPriority.Default &&
            (args.FormType == null || mc.FormType == args.FormType);

		// Throws on more than one match, as in the converter lookup.
		return mappers.SingleOrDefault(mc => check(mc, args));
	}


	/// <summary>
	/// Поиск преобразователя по умолчанию для банка
	/// </summary>
	/// <param name="mappers">коллекция доступных преобразователей</param>
	/// <param name="args">объект GetMapperArguments определяющий преобразователь</param>
	/// <returns>найденный преобразователь. если подходящий преобразователь не найден - null</returns>
	public static UniversalMapperComplex GetBankDefault(
		this IEnumerable<UniversalMapperComplex> mappers,
		GetMapperArguments args)
	{
		// Unlike the client lookup, FormatType must match exactly, so a null argument matches only
		// mappers whose FormatType is also null.
		static bool check(UniversalMapperComplex mc, GetMapperArguments args) =>
			mc.DocumentType == args.DocumentType &&
			mc.PaymentType == args.PaymentType &&
			mc.CurrencyContractType == args.CurrencyContractType &&
			mc.BcsType == args.BcsType &&
			mc.Priority == MapperPriority.Default &&
			mc.FormatType == args.FormatType &&
			// если параметры редактирования не переданны, то игнорируем
			(args.IsCorrection == null || mc.IsCorrection == args.IsCorrection) &&
			(args.IsInRegistry == null || mc.IsInRegistry == args.IsInRegistry) &&
			(args.SourceFormat == null || mc.Mapper?.SourceFormat == args.SourceFormat) &&
			(args.TargetFormat == null || mc.Mapper?.TargetFormat == args.TargetFormat);

		// FirstOrDefault returns the first match in collection order, so the order of mappers
		// decides which of several matching defaults wins.
		return mappers.FirstOrDefault(mc => check(mc, args));
	}

	/// <summary>
	/// Поиск преобразователя по умолчанию для банка
	/// </summary>
	/// <param name="mappers">коллекция доступных преобразователей</param>
	/// <param name="args">объект GetMapperArguments определяющий преобразователь</param>
	/// <returns>найденный преобразователь. если подходящий преобразователь не найден - null</returns>
	public static FormConfigMapperComplex GetBankDefault(
		this IEnumerable<FormConfigMapperComplex> mappers,
		GetMapperArguments args)
	{
		// FormType is compared exactly here, so null matches only a null FormType.
		static bool check(FormConfigMapperComplex mc, GetMapperArguments args) =>
			mc.DocumentType == args.DocumentType &&
			mc.PaymentType == args.PaymentType &&
			mc.CurrencyContractType == args.CurrencyContractType &&
			mc.BcsType == args.BcsType &&
			mc.Priority == MapperPriority.Default &&
			mc.FormType == args.FormType;

		// With several matches, the first in collection order wins.
		return mappers.FirstOrDefault(mc => check(mc, args));
	}
}

/// <summary>
/// The default lookups accept only Default entries; Ogrn and PersonCode entries never match them.
/// </summary>
public enum MapperPriority
{
	/// <summary>
	/// Starts at 1, so the zero value is not a defined member.
	/// </summary>
	Ogrn = 1,
	PersonCode,
	Default,
}
