/*
 * Maps each ModelType series to two strings, a screen display name and a lowercase code form,
 * returning null for any value outside the three named cases.
 */
namespace MediaAssistant.Core.UseCases.MediaSearch
{
	/// <summary>
	/// プリンター機種の拡張機能
	/// </summary>
	public static class ModelTypeExtensions
	{
		/// <summary>
		/// 画面表示用の機種名
		/// </summary>
		/// <param name="model">対象のプリンター機種</param>
		/// <returns>画面表示用の機種名</returns>
		public static string ToDisplayName(this ModelType model)
		{
			switch (model)
			{
				case ModelType.S40:
					return "SC-S40600";
				case ModelType.S60:
					return "SC-S60600";
				case ModelType.S80:
					return "SC-S80600";
			}

			// Reached only for values outside the named members, such as (ModelType)3, so callers
			// must handle null.
			return null;
		}

		/// <summary>
		/// 文字表示を除いた機種名
		/// </summary>
		/// <param name="model">対象のプリンター機種</param>
		/// <returns>文字を除いてコード表記した機種名</returns>
		public static string ToQueryString(this ModelType model)
		{
			switch (model)
			{
				case ModelType.S40:
					return "scs406xx";
				case ModelType.S60:
					return "scs606xx";
				case ModelType.S80:
					// The code form drops the hyphen, lowercases, and turns the final two digits
					// into "xx": "SC-S80600" becomes "scs806xx".
					return "scs806xx";
			}

			return null;
		}
	}
}
