/*
 * Exposes localized media type strings from an embedded resource table through one lazily created
 * ResourceManager. Each property looks its key up again on every read and passes the shared
 * Culture, so a change to Culture affects every later read without any reset.
 */
using System.Globalization;
using System.Resources;

namespace MediaAssistant.Core.Properties {
	/// <summary>
	/// The core's own strings (Properties/Resources.resx): the media type names used by MediaTypeLocalizationDictionary.
	/// </summary>
	internal class Resources {
		/// <summary>
		/// Stays null until the first read of ResourceManager; every string property goes through
		/// that getter and never reads this field directly.
		/// </summary>
		private static ResourceManager resourceMan;

		internal static ResourceManager ResourceManager {
			get {
				if (resourceMan == null)
					resourceMan = new ResourceManager("MediaAssistant.Core.Properties.Resources", typeof(Resources).Assembly);
				return resourceMan;
			}
		}

		/// <summary>
		/// When left null, GetString uses the current thread's CurrentUICulture; setting it forces
		/// one language for every string below.
		/// </summary>
		internal static CultureInfo Culture { get; set; }

		/// <summary>
		/// Each key must match a resource name exactly; a key that is absent from the table makes
		/// GetString return null rather than throw.
		/// </summary>
		internal static string Str_MediaType_Common_CAD => ResourceManager.GetString("Str_MediaType_Common_CAD", Culture);
		internal static string Str_MediaType_Common_CAD_Nihonbashi => ResourceManager.GetString("Str_MediaType_Common_CAD_Nihonbashi", Culture);
		internal static string Str_MediaType_Common_Canvas => ResourceManager.GetString("Str_MediaType_Common_Canvas", Culture);
		internal static string Str_MediaType_Common_Canvas_Nihonbashi => ResourceManager.GetString("Str_MediaType_Common_Canvas_Nihonbashi", Culture);
		internal static string Str_MediaType_Common_DiskLabel => ResourceManager.GetString("Str_MediaType_Common_DiskLabel", Culture);
		internal static string Str_MediaType_Common_FineArtPaper => ResourceManager.GetString("Str_MediaType_Common_FineArtPaper", Culture);
		internal static string Str_MediaType_Common_MattePaper => ResourceManager.GetString("Str_MediaType_Common_MattePaper", Culture);
		internal static string Str_MediaType_Common_MattePaper_Nihonbashi => ResourceManager.GetString("Str_MediaType_Common_MattePaper_Nihonbashi", Culture);
		internal static string Str_MediaType_Common_Others => ResourceManager.GetString("Str_MediaType_Common_Others", Culture);
		internal static string Str_MediaType_Common_Others_Nihonbashi => ResourceManager.GetString("Str_MediaType_Common_Others_Nihonbashi", Culture);
		internal static string Str_MediaType_Common_PhotoPaper => ResourceManager.GetString("Str_MediaType_Common_PhotoPaper", Culture);
		internal static string Str_MediaType_Common_PhotoPaper_Nihonbashi => ResourceManager.GetString("Str_MediaType_Common_PhotoPaper_Nihonbashi", Culture);
		internal static string Str_MediaType_Common_PlanePaper => ResourceManager.GetString("Str_MediaType_Common_PlanePaper", Culture);
		internal static string Str_MediaType_Common_PlanePaper_Nihonbashi => ResourceManager.GetString("Str_MediaType_Common_PlanePaper_Nihonbashi", Culture);
		internal static string Str_MediaType_Common_PostCard => ResourceManager.GetString("Str_MediaType_Common_PostCard", Culture);
		internal static string Str_MediaType_Common_ProofingPaper => ResourceManager.GetString("Str_MediaType_Common_ProofingPaper", Culture);
		internal static string Str_MediaType_Common_UserCustomPaper => ResourceManager.GetString("Str_MediaType_Common_UserCustomPaper", Culture);
	}
}
