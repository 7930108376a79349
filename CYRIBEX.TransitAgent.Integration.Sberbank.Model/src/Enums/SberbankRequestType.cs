/*
 * Tells what a SberbankRequest's Content holds; implicit values run from Empty at 0 to
 * CertificateRequestSignResponse at 8.
 */
namespace CYRIBEX.TransitAgent.Integration.Sberbank.Model.Enums;

public enum SberbankRequestType
{
  Empty,
  CryptoInfoRequest,
  CryptoInfoResponse,
  CertificateRequestCreateRequest,
  CertificateRequestPrintRequest,
  CertificateRequestPrintResponse,
  CertificateRequestActivateRequest,
  CertificateRequestSignRequest,
  CertificateRequestSignResponse
}
