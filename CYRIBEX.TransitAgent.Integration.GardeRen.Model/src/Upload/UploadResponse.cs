namespace CYRIBEX.TransitAgent.Integration.GardeRen.Model.Upload
{
    /// <summary>
    /// Built from the upload response; FileId is a string here, while UploadFile.Id is an int.
    /// </summary>
    public sealed class UploadResponse
    {
        /// <summary>
        /// Id созданного документа.
        /// </summary>
        public string FileId { get; set; }
    }
}
