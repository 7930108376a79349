using System;

namespace CYRIBEX.TransitAgent.Integration.Solvonia.Model.Common;

/// <summary>
/// Значение серверного таймстемпа и его локальное время получения
/// </summary>
public record ServerTimestamp(long Value, DateTime ValueReceiveTimestamp);
