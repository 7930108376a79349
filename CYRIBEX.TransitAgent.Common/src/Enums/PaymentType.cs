/*
 * Payment kind marked Obsolete, so every use is flagged; its message points to the
 * DocumentType.Payment subtypes.
 */
using System;

namespace CYRIBEX.TransitAgent.Common.Enums
{
    [Obsolete("Используйте подтипы DocumentType.Payment*. Тип сохраняется только для колонок БД и миграций.")]
    public enum PaymentType
    {
        Regular,
        Currency,
        Rsts,
        CurrencySell,
        CurrencyBuy,
        CurrencyConversion
    }
}
