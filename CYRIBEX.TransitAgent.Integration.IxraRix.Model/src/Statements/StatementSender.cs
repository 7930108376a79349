namespace CYRIBEX.TransitAgent.Integration.IxraRix.Model.Statements
{
    /// <summary>
    /// Sender identity. The id is a long here, unlike the int in Recipient.
    /// </summary>
    public class StatementSender
    {
        public long Id { get; set; } // Идентификатор клиента
        public string Name { get; set; } // Наименование клиента
        public string Inn { get; set; } // ИНН клиента
        public string Kpp { get; set; } // КПП клиента
    }
}
