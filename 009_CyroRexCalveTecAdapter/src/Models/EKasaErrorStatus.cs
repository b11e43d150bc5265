namespace CyroRex.CalveTecAdapter.Models
{
	/// <summary>
	/// Defines EKasa error codes.
	/// </summary>
	public enum EKasaErrorStatus
	{
		/// <summary>EKasaModeInactive</summary>
		EkasaModeInactive = -1,

		/// <summary>EKasaModeOk</summary>
		None = 0,

		/// <summary>EKasaSubjectCertificateNotFound</summary>
		SubjectCertificateNotFound = 2,

		/// <summary>EKasaSubjectIdentityNotFound</summary>
		SubjectIdentityNotFound = 3,

		/// <summary>EKasaWormMemoryDisconnected</summary>
		WormMemoryDisconnected = 4,

		/// <summary>EKasaSubjectCertificateNotValid</summary>
		SubjectCertificateNotValid = 5,

		/// <summary>EKasaClientLockedDueToInvalidDocumentRegistration</summary>
		ClientLockedDueToInvalidReceiptRegistration = 6,

		/// <summary>EKasaCertificateAboutToExpireWarning</summary>
		CertificateAboutToExpireWarning = 7,

		/// <summary>EKasaCertificateExpired</summary>
		CertificateExpired = 8,

		/// <summary>EKasaWormMemoryLowFreeCapacityWarning</summary>
		WormMemoryLowFreeCapacityWarning = 9,

		/// <summary>EKasaWormMemoryFull</summary>
		WormMemoryFull = 10
	}

}
