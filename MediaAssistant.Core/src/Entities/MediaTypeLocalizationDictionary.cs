using MediaAssistant.Core.Properties;
using System;
using System.Collections.Generic;

namespace MediaAssistant.Core.Entities {
	/// <summary>
	/// メディアの種類を示すローカライズ辞書
	/// </summary>
	public class MediaTypeLocalizationDictionary {

		/// <summary>
		/// 	メディア種類キーに対するローカライズ済みのP75用メディア種類の辞書
		/// </summary>
		public static readonly Dictionary<Int32, String> MediaTypesP75 = new Dictionary<Int32, String>(){
			{ 1, Resources.Str_MediaType_Common_PhotoPaper },
			{ 2, Resources.Str_MediaType_Common_ProofingPaper },
			{ 3, Resources.Str_MediaType_Common_MattePaper },
			{ 4, Resources.Str_MediaType_Common_FineArtPaper },
			{ 5, Resources.Str_MediaType_Common_Canvas },
			{ 6, Resources.Str_MediaType_Common_PlanePaper },
			{ 254, Resources.Str_MediaType_Common_Others },
			{ 255, Resources.Str_MediaType_Common_UserCustomPaper }
		};

		/// <summary>
		/// 	メディア種類キーに対するローカライズ済みのP900用メディア種類の辞書
		/// </summary>
		public static readonly Dictionary<Int32, String> MediaTypesP900 = new Dictionary<Int32, String>(){
			{ 1, Resources.Str_MediaType_Common_PhotoPaper },
			{ 2, Resources.Str_MediaType_Common_ProofingPaper },
			{ 3, Resources.Str_MediaType_Common_MattePaper },
			{ 4, Resources.Str_MediaType_Common_FineArtPaper },
			{ 5, Resources.Str_MediaType_Common_Canvas },
			{ 6, Resources.Str_MediaType_Common_PlanePaper },
			{ 7, Resources.Str_MediaType_Common_PostCard },
			{ 8, Resources.Str_MediaType_Common_DiskLabel },
			{ 254, Resources.Str_MediaType_Common_Others },
			{ 255, Resources.Str_MediaType_Common_UserCustomPaper }
		};

		/// <summary>
		/// 	メディア種類キーに対するローカライズ済みのP85用メディア種類の辞書
		/// </summary>
		public static readonly Dictionary<Int32, String> MediaTypesP85 = new Dictionary<Int32, String>(){
			{ 1, Resources.Str_MediaType_Common_PhotoPaper },
			{ 2, Resources.Str_MediaType_Common_ProofingPaper },
			{ 3, Resources.Str_MediaType_Common_MattePaper },
			{ 4, Resources.Str_MediaType_Common_FineArtPaper },
			{ 5, Resources.Str_MediaType_Common_Canvas },
			{ 6, Resources.Str_MediaType_Common_PlanePaper },
			{ 9, Resources.Str_MediaType_Common_CAD },
			{ 254, Resources.Str_MediaType_Common_Others },
			{ 255, Resources.Str_MediaType_Common_UserCustomPaper }
		};

		/// <summary>
		/// 	メディア種類キーに対するローカライズ済みのP110用メディア種類の辞書
		/// </summary>
		public static readonly Dictionary<Int32, String> MediaTypesP110 = new Dictionary<Int32, String>(){
			{ 1, Resources.Str_MediaType_Common_PhotoPaper_Nihonbashi },
			{ 3, Resources.Str_MediaType_Common_MattePaper_Nihonbashi },
			{ 5, Resources.Str_MediaType_Common_Canvas_Nihonbashi },
			{ 6, Resources.Str_MediaType_Common_PlanePaper_Nihonbashi },
			{ 9, Resources.Str_MediaType_Common_CAD_Nihonbashi },
			{ 254, Resources.Str_MediaType_Common_Others_Nihonbashi },
			{ 255, Resources.Str_MediaType_Common_UserCustomPaper }
		};

		/// <summary>
		/// 	メディア種類キーに対するローカライズ済みのP53用メディア種類の辞書
		/// </summary>
		public static readonly Dictionary<Int32, String> MediaTypesP53 = new Dictionary<Int32, String>(){
			{ 1, Resources.Str_MediaType_Common_PhotoPaper },
			{ 2, Resources.Str_MediaType_Common_ProofingPaper },
			{ 3, Resources.Str_MediaType_Common_MattePaper },
			{ 4, Resources.Str_MediaType_Common_FineArtPaper },
			{ 5, Resources.Str_MediaType_Common_Canvas },
			{ 6, Resources.Str_MediaType_Common_PlanePaper },
			{ 254, Resources.Str_MediaType_Common_Others },
			{ 255, Resources.Str_MediaType_Common_UserCustomPaper }
		};

		/// <summary>
		/// 	メディア種類キーに対するローカライズ済みのP205用メディア種類の辞書
		/// </summary>
		public static readonly Dictionary<Int32, String> MediaTypesP205 = new Dictionary<Int32, String>(){
			{ 1, Resources.Str_MediaType_Common_PhotoPaper },
			{ 2, Resources.Str_MediaType_Common_ProofingPaper },
			{ 3, Resources.Str_MediaType_Common_MattePaper },
			{ 4, Resources.Str_MediaType_Common_FineArtPaper },
			{ 5, Resources.Str_MediaType_Common_Canvas },
			{ 6, Resources.Str_MediaType_Common_PlanePaper },
			{ 254, Resources.Str_MediaType_Common_Others },
			{ 255, Resources.Str_MediaType_Common_UserCustomPaper }
		};
	}
}
