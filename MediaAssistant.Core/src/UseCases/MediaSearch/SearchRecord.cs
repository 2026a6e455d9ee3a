using System;

namespace MediaAssistant.Core.UseCases.MediaSearch
{
	/// <summary>
	/// 検索結果データ
	/// </summary>
	public class SearchRecord
	{
		/// <summary>
		/// ベンダ
		/// </summary>
		public string Vendor { get; set; }

		/// <summary>
		/// 媒体名
		/// </summary>
		public string MediaName { get; set; }

		/// <summary>
		/// 媒体タイプ
		/// </summary>
		public string MediaType { get; set; }

		/// <summary>
		/// 媒体グループ
		/// </summary>
		public int MediaGroup { get; set; }

		/// <summary>
		/// 制御コード
		/// </summary>
		public string Information { get; set; }

		/// <summary>
		/// 有無
		/// </summary>
		public bool HasInformation { get { return !string.IsNullOrEmpty(this.Information); } }

		/// <summary>
		/// 更新状況
		/// </summary>
		public SearchRecordStatusType Status { get; set; }

		/// <summary>
		/// 更新日
		/// </summary>
		public DateTime UpdateDate { get; set; }

		/// <summary>
		/// 入手先URL
		/// </summary>
		public string Url { get; set; }

		/// <summary>
		/// ファイル名
		/// </summary>
		public string FileName { get; set; }

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="vendor">ベンダ</param>
		/// <param name="mediaName">媒体名</param>
		/// <param name="mediaType">媒体タイプ</param>
		/// <param name="mediaGroup">媒体グループ</param>
		/// <param name="information">制御コード</param>
		/// <param name="status">更新状況</param>
		/// <param name="date">更新日</param>
		/// <param name="url">入手先URL</param>
		/// <param name="fileName">ファイル名</param>
		public SearchRecord(string vendor, string mediaName, string mediaType, int mediaGroup, string information, SearchRecordStatusType status, DateTime date, string url, string fileName)
		{
			// Arguments are stored exactly as given, with no checks, so null strings and
			// out-of-range groups reach the properties unchanged.
			this.Vendor = vendor;
			this.MediaName = mediaName;
			this.MediaType = mediaType;
			this.MediaGroup = mediaGroup;
			// HasInformation is computed from this value, so passing null or an empty string makes
			// it false; no separate flag needs keeping in sync.
			this.Information = information;
			this.Status = status;
			// The date is kept as passed, with its DateTimeKind unchanged.
			this.UpdateDate = date;
			this.Url = url;
			this.FileName = fileName;
		}	
	}
}
