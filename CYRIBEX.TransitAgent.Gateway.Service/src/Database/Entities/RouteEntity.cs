/*
 * Stores one adapter's route as a row keyed by the adapter's own id, so each adapter has at most
 * one route. Map builds a row from the AdapterInfo the adapter reports, and Equals lets a caller
 * compare a fresh report with the stored row while ignoring UpdateDateUtc.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Globalization;

namespace CYRIBEX.TransitAgent.Gateway.Database.Entities;

/// <summary>
/// Маршрут до адаптера: адрес и порты, которые адаптер сообщил о себе.
/// Two routes are equal when all fields but the update time match.
/// </summary>
public class RouteEntity
{
    /// <summary>
    /// The id comes from AdapterId, not the database (DatabaseGeneratedOption.None), so a row must
    /// carry its id before it is inserted.
    /// </summary>
    [Key]
    [DatabaseGenerated(DatabaseGeneratedOption.None)]
    public int AdapterId { get; set; }

    public string Title { get; set; } = string.Empty;

    public string EnTitle { get; set; } = string.Empty;

    public string Address { get; set; } = string.Empty;

    public string ConfigurationPort { get; set; } = string.Empty;

    public string ExchangePort { get; set; } = string.Empty;

    public bool IsConfigured { get; set; }

    public DateTime UpdateDateUtc { get; set; }

    /// <summary>
    /// Заголовок на языке текущей культуры.
    /// </summary>
    [NotMapped]
    public string ActualTitle => CultureInfo.CurrentCulture.TwoLetterISOLanguageName == "en" ? EnTitle : Title;

    /// <summary>
    /// Copies every reported field but leaves UpdateDateUtc at default(DateTime); because Equals
    /// skips that field, a mapped row still equals a stored row whose other fields match.
    /// </summary>
    public static RouteEntity Map(AdapterInfo adapterInfo)
    {
        return new RouteEntity
        {
            AdapterId = adapterInfo.AdapterId,
            Title = adapterInfo.Title,
            EnTitle = adapterInfo.EnTitle,
            Address = adapterInfo.Address,
            ConfigurationPort = adapterInfo.ConfigurationPort,
            ExchangePort = adapterInfo.ExchangePort,
            IsConfigured = adapterInfo.IsConfigured
        };
    }

    public override bool Equals(object? obj)
    {
        return obj is RouteEntity other
               && AdapterId == other.AdapterId
               && Title == other.Title
               && EnTitle == other.EnTitle
               && Address == other.Address
               && ConfigurationPort == other.ConfigurationPort
               && ExchangePort == other.ExchangePort
               && IsConfigured == other.IsConfigured;
    }

    /// <summary>
    /// Hashing on AdapterId alone agrees with Equals, since two equal routes always share an id.
    /// </summary>
    public override int GetHashCode() => AdapterId;
}
