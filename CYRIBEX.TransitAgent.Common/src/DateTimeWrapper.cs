/*
 * Exposes the current local time, local date and UTC date, reading the system clock on every
 * access.
 */
using CYRIBEX.TransitAgent.Common.Interfaces;
using System;

namespace CYRIBEX.TransitAgent.Common;

public class DateTimeWrapper : IDateTimeWrapper
{
    public DateTime Now => DateTime.Now;

    public DateTime Today => DateTime.Today;

    public DateTime UtcToday => DateTime.UtcNow.Date;
}
