namespace CYRIBEX.TransitAgent.Integration.GardeRen.Model.Upload
{
    /// <summary>
    /// Sent without JSON attributes, so the wire names follow the serializer's own naming settings
    /// for these property names.
    /// </summary>
    public sealed class UploadFile
    {
        /// <summary>
        /// Id файла 
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Полное имя файла
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// Тип подтверждающего документа
        /// </summary>
        public string DocumentType { get; set; }
    }
}
