using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Serilog;

namespace CYRIBEX.TransitAgent.Security.CryptoPro
{
    /// <summary>
    ///     Scope, отслеживающий COM-объекты, созданные (или полученные) внутри одного COM-вызова, и гарантированно
    ///     освобождающий их при выходе из scope — даже если делегат бросил исключение.
    /// </summary>
    internal sealed class ComScope : IDisposable
    {
        private static readonly ILogger Log = Serilog.Log.ForContext<ComScope>();

        /// <summary>
        /// A list with reference-equality lookup keeps registration order for reverse release and
        /// ignores any Equals overrides.
        /// </summary>
        private readonly List<object> _tracked = new List<object>();

        private readonly Action<object> _release;

        private bool _disposed;

        public ComScope()
            : this(ReleaseComObject)
        {
        }

        /// <summary>
        ///     Конструктор, позволяющий подменить стратегию освобождения объектов.
        /// </summary>
        internal ComScope(Action<object> release)
        {
            // Replaceable release action lets tests count releases without real COM objects.
            _release = release ?? throw new ArgumentNullException(nameof(release));
        }

        /// <summary>Количество объектов, отслеживаемых scope-ом.</summary>
        public int TrackedCount => _tracked.Count;

        /// <summary>
        ///     Регистрирует COM-объект в scope для последующего освобождения при <see cref="Dispose" />.
        ///     Дубликаты (один и тот же объект, зарегистрированный повторно) отслеживаются только один раз и
        ///     освобождаются однократно.
        /// </summary>
        /// <returns>Тот же объект, что был получен, чтобы удобно использовать в выражениях присваивания.</returns>
        public T Track<T>(T comObject) where T : class
        {
            // Tracking after Dispose would leak the object, so it is rejected.
            if (_disposed)
            {
                throw new ObjectDisposedException(nameof(ComScope));
            }

            // Null is passed through untracked; the linear search is fine for the few objects one
            // call creates.
            if (comObject != null && IndexOf(comObject) < 0)
            {
                _tracked.Add(comObject);
            }

            return comObject;
        }

        /// <summary>
        ///     Исключает объект из отслеживания до завершения scope. Используется, когда COM-объект передается менеджеру
        ///     чужого lifetime (например, в список, принадлежащий вызывающей стороне) и освобождать его здесь нельзя.
        /// </summary>
        public T Detach<T>(T comObject) where T : class
        {
            // Detaching an untracked object is a no-op and still returns it.
            if (comObject == null)
            {
                return default;
            }

            var i = IndexOf(comObject);
            if (i >= 0)
            {
                _tracked.RemoveAt(i);
            }

            return comObject;
        }

        /// <summary>
        ///     Освобождает все отслеживаемые COM-объекты. Каждый объект освобождается однократно, в порядке,
        ///     обратном регистрации. Ошибки освобождения проглатываются: scope попадает в контекст <c>finally</c>,
        ///     и исключение в нем замаскировало бы исходную причину сбоя полезной работы.
        /// </summary>
        public void Dispose()
        {
            // Repeated Dispose calls release nothing twice.
            if (_disposed)
            {
                return;
            }

            // Set before releasing so a throwing release cannot lead to a second pass.
            _disposed = true;

            // Reverse order releases objects obtained from a parent before the parent itself.
            for (var i = _tracked.Count - 1; i >= 0; i--)
            {
                var comObject = _tracked[i];
                try
                {
                    _release(comObject);
                }
                catch (Exception ex)
                {
                    Log.Debug(ex, "Failed to release COM object {ComType}", comObject?.GetType().Name);
                }
            }

            _tracked.Clear();
        }

        /// <summary>
        ///     Стратегия по умолчанию: освобождает только настоящие COM-объекты. Всё остальное молча пропускается.
        /// </summary>
        internal static void ReleaseComObject(object comObject)
        {
            // Plain managed objects may be tracked too; Marshal.ReleaseComObject would throw on
            // them.
            if (comObject == null || !Marshal.IsComObject(comObject))
            {
                return;
            }

            // Decrements the runtime wrapper count once per tracked object.
            Marshal.ReleaseComObject(comObject);
        }

        private int IndexOf(object comObject)
        {
            for (var i = 0; i < _tracked.Count; i++)
            {
                if (ReferenceEquals(_tracked[i], comObject))
                {
                    return i;
                }
            }

            return -1;
        }
    }
}
