namespace MediaAssistant.Core.Entities {
	/// <summary>
	/// プロファイルの種別を示す型
	/// </summary>
	public enum ProfileTypes {
		/// <summary>
		/// 3DLUT(CMYK→GCR→L*a*b*)
		/// </summary>
		CMYK,

		/// <summary>
		/// 3DLUT(RGB→L*a*b*)
		/// </summary>
		RGB,

		/// <summary>
		/// 1DLUT(CMYK→RGB)
		/// </summary>
		CMYK2RGB,

		/// <summary>
		/// 1DLUTキャリブレーション(CMYK→CMYK)
		/// </summary>
		CMYK_Calib = 10,

		/// <summary>
		/// 1DLUTキャリブレーション(RGB→RGB)
		/// </summary>
		RGB_Calib,

		/// <summary>
		/// CMYKデバイスリンク(CMYK→CMYK)
		/// </summary>
		C2C_DeviceLink = 20,

		/// <summary>
		/// CMYKデバイスリンク(RGB→CMYK)
		/// </summary>
		R2C_DeviceLink,

		/// <summary>
		/// CMYKデバイスリンク(CMYK→RGB)
		/// </summary>
		C2R_DeviceLink,

		/// <summary>
		/// CMYKデバイスリンク(RGB→RGB)
		/// </summary>
		R2R_DeviceLink,
	}
}
