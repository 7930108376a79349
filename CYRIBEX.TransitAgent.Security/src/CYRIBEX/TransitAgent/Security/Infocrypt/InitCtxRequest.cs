namespace CYRIBEX.TransitAgent.Security.Infocrypt 
{
    internal sealed class InitCtxRequest : InfocryptRequest
    {
        /// <summary>
        /// This query reserves a signing context and returns a ctx_handle for the
        /// SET_SIGN_DATA_H_ID, CALC_SIGN_H_ID and GET_SIGN_CMS_H_ID calls.
        /// </summary>
        public override string QueryId => "INIT_SIGN_H_ID";

        /// <summary> Максимальное возможное количество байт в блоках Base64 (включая знаки паддинга '='), отправляемых в
        /// запросах SET_SIGN_DATA_H_ID для обработки подписей текущим контекстом сервера (не указывается,
        /// если в запросе нет блоков с данными для подписи).
        /// Минимально необходимое значение DataSize вычисляется по формуле ((N + 2) div 3) * 4, округленное до ближайшего большего значения,
        /// кратного 4, где N – суммарный размер в байтах всех данных для подписи, которые ожидается получить в запросах SET_SIGN_DATA_H_ID.
        /// Значение DataSize не может быть меньше 4 или больше 108.
       ///  </summary>
        [InfocryptField("datasize")]
        public int DataSize { get; set; }

        /// <summary> Наличие сертификата для подписи (1: сертификат подписи будет указан в запросах SET_SIGN_DATA_H_ID;
        /// 0 : сертификат для подписи отсутствует).</summary>
        [InfocryptField("hascert")]
        public int HasCertificate { get; set; }


        /// <summary> Наличие данных для подписи (1: блоки с данными для подписи будут получены с помощью запросов SET_SIGN_DATA_H_ID;
        /// 0 : отдельные блоки с данными для подписи отсутствуют). </summary>
        [InfocryptField("hasdata")]
        public int HasData { get; set; }


    }
}
