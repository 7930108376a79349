using CYRIBEX.TransitAgent.Adapter.Enums;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace CYRIBEX.TransitAgent.Adapter.Contracts
{
    /// <summary>
    /// One control on the settings page, serialized with Newtonsoft under the snake and camel case
    /// names given on each property.
    /// </summary>
    public class ConfigControl
    {
        /// <summary>
        /// Название.
        /// </summary>
        [JsonProperty("title")]
        public string? Title { get; set; }

        /// <summary>
        /// Поле ввода.
        /// </summary>
        [JsonProperty("placeholder")]
        public string? Placeholder { get; set; }

        /// <summary>
        /// Подсказка.
        /// </summary>
        [JsonProperty("tooltip")]
        public string? Tooltip { get; set; }

        /// <summary>
        /// Тип.
        /// </summary>
        [JsonProperty("type")]
        [JsonConverter(typeof(StringEnumConverter), true)]
        public ConfigControlType Type { get; set; }

        /// <summary>
        /// Свернуто.
        /// </summary>
        [JsonProperty("collapsed")]
        public bool Collapsed { get; set; }

        /// <summary>
        /// Запретить изменение.
        /// </summary>
        [JsonProperty("is_disabled")]
        public bool IsDisabled { get; set; }

        /// <summary>
        /// Обязательно для заполнения.
        /// </summary>
        [JsonProperty("is_required")]
        public bool IsRequired { get; set; }

        /// <summary>
        /// Уникальное значение.
        /// </summary>
        [JsonProperty("unique")]
        public bool Unique { get; set; }

        /// <summary>
        /// Скрыть контрол.
        /// </summary>
        [JsonProperty("hidden")]
        public bool Hidden { get; set; }

        /// <summary>
        /// Скрыть контрол внутри массива.
        /// </summary>
        [JsonProperty("hidden_on_array")]
        public bool HiddenOnArray { get; set; }

        /// <summary>
        /// Шаблон валидации.
        /// </summary>
        [JsonProperty("pattern")]
        public string? Pattern { get; set; }

        /// <summary>
        /// Значение.
        /// </summary>
        [JsonProperty("value")]
        public string? Value { get; set; }

        /// <summary>
        /// Варианты значения для Select.
        /// </summary>
        [JsonProperty("options")]
        public SelectOption[]? Options { get; set; }

        /// <summary>
        /// Обработчики контрола.
        /// </summary>
        [JsonProperty("handlers")]
        public ControlHandler[]? Handlers { get; set; }

        /// <summary>
        /// Вложенные контролы.
        /// </summary>
        [JsonProperty("controls")]
        public Dictionary<string, ConfigControl>? Controls { get; set; }

        /// <summary>
        /// Предупреждение при удалении.
        /// </summary>
        [JsonProperty("deleteWarning")]
        public string? DeleteWarning { get; set; }

        /// <summary>
        /// Поле только для чтения.
        /// </summary>
        [JsonProperty("readonly")]
        public bool ReadOnly { get; set; }

        /// <summary>
        /// Фильтр отображаемых файлов.
        /// </summary>
        [JsonProperty("fileFilter")]
        public string? FileFilter { get; set; }

        /// <summary>
        /// Вариант отображения select.
        /// </summary>
        [JsonProperty("showOptionsFilter")]
        public bool ShowOptionsFilter { get; set; }

        /// <summary>
        /// Настройка является дополнительной, не относится к базовой конфигурации.
        /// </summary>
        [JsonProperty("advanced")]
        public bool Advanced { get; set; }

        /// <summary>
        /// An option of a Select control; the label is shown and the value is stored.
        /// </summary>
        public class SelectOption
        {
            /// <summary>
            /// Текст элемента.
            /// </summary>
            [JsonProperty("label")]
            public string? Label { get; set; }

            /// <summary>
            /// Значение.
            /// </summary>
            [JsonProperty("value")]
            public string? Value { get; set; }
        }

        /// <summary>
        /// Rule that changes other controls listed by key, such as hiding them or making them
        /// required.
        /// </summary>
        public class ControlHandler
        {
            /// <summary>
            /// События обработчика.
            /// </summary>
            [JsonProperty("type")]
            [JsonConverter(typeof(StringEnumConverter), true)]
            public ConfigControlHandlerType Type { get; set; }

            /// <summary>
            /// Значение свойства или пустой массив.
            /// </summary>
            [JsonProperty("values")]
            public string[]? Values { get; set; }

            /// <summary>
            /// Список ключей контролов, к которым будет применен обработчик.
            /// </summary>
            [JsonProperty("control_keys")]
            public string[]? ControlKeys { get; set; }
        }
    }
}
