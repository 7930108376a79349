using System.Collections.Generic;

namespace CYRIBEX.TransitAgent.Integration.GardeRen.Model.Upload
{
    /// <summary>
    /// Groups supporting-document files under one parent document, identified by its number.
    /// </summary>
    public sealed class UploadRequestDocument
    {
        /// <summary>
        /// Id родительского документа
        /// </summary>
        public string ParentDocumentNumber { set; get; }

        /// <summary>
        /// Документы подтверждающей документации
        /// </summary>
        public IEnumerable<UploadFile> UploadFiles { get; set; }
    }
}
