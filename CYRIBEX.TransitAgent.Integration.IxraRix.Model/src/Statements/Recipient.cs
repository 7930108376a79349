namespace CYRIBEX.TransitAgent.Integration.IxraRix.Model.Statements
{
    /// <summary>
    /// No JsonProperty attributes here, so the JSON keys follow the serializer settings used by the
    /// caller.
    /// </summary>
    public class Recipient
    {
        /// <summary>
        /// This is an int, while StatementSender.Id is a long, so large client ids cannot
        /// round-trip through both.
        /// </summary>
        public int Id { get; set; } // Идентификатор клиента
        public string Name { get; set; } // Наименование клиента
        public string Inn { get; set; } // ИНН клиента
        public string Kpp { get; set; } // КПП клиента
    }
}
