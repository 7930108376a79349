namespace CYRIBEX.TransitAgent.Security
{
    /// <summary>
    /// Содержит информацию о сертификате
    /// </summary>
    public interface ICertificateContent
    {
        /// <summary>
        /// SerialNumber
        /// </summary>
        string SerialNumber { get; }

        /// <summary>
        /// SubjectName
        /// </summary>
        string SubjectName { get; }


        /// <summary>
        /// IssuerName
        /// </summary>
        string IssuerName { get; }


        /// <summary>
        /// ValidFromDate
        /// </summary>
        System.DateTime? ValidFromDate { get; }


        /// <summary>
        /// ValidToDate
        /// </summary>
        System.DateTime? ValidToDate { get; }



        /// <summary>
        /// ValidFromPrivateDate
        /// </summary>
        System.DateTime? ValidFromPrivateDate { get; set; }


        /// <summary>
        /// ValidToPrivateDate
        /// </summary>
        System.DateTime? ValidToPrivateDate { get; set; }

        /// <summary>
        /// Cигнатурный алгоритм сертификата
        /// </summary>
        string Algorithm { get; }


        /// <summary>
        /// Внешний идентификатор
        /// </summary>
        string ExternalId { get; }


        /// <summary>
        /// Тип хранилища ключа
        /// </summary>
        int? KeystoreType { get; }


        /// <summary>
        /// Id ключевой пары
        /// </summary>
        string KeystoreId { get; }

        /// <summary>
        /// Псевдоним (алиас) ключа пары
        /// </summary>
        string KeyAlias { get; }


        /// <summary>
        /// Идентификатор ключа
        /// </summary>
        string KeyId { get; set; }
    }

}
