/*
 * Translates between the application's entity types and the SDK's structures, in both directions,
 * as extension methods. Each ToPrinterValue builds an SDK structure from an app object and runs
 * its string fields through UTF8.Encode with a per-field length. Each ToAppValue rebuilds the app
 * object from the SDK structure and decodes those same fields with UTF8.Decode. Profile types
 * cross by a plain enum cast on the numeric value. The two media dispatchers pick the per-model
 * overload by runtime type, so callers holding base types reach the model-specific copy. Dates
 * travel as twelve-digit UTC strings, written by ToEmxDate and read back by ToDateTime.
 */
using System;
using MediaAssistant.Core.Entities;
using MediaAssistant.Printers.P110;
using MediaAssistant.Printers.P205;
using MediaAssistant.Printers.P53;
using MediaAssistant.Printers.P75;
using MediaAssistant.Printers.P85;
using MediaAssistant.Printers.P900;
using MediaAssistant.Printers.SDK;
using static System.Text.Encoding;

namespace MediaAssistant.Printers.Entities
{
	/// <summary>SDKのデータと内部処理のデータの相互変換を行うクラス</summary>
	static class SdkValueConverter
	{
		/// <summary>印刷設定情報インスタンス → SDK値へ変換</summary>
		public static EMX_PROFILE_INFO_1 ToPrinterValue(this IccProfileInfo self) => new EMX_PROFILE_INFO_1
		{
			pmi = self.PMI,
			type = (PROFILE_TYPE)self.Type,
			path = UTF8.Encode(self.Path, 260),
			mode_name = UTF8.Encode(self.ModeName, 64)
		};

		/// <summary>SDK値印刷設定情報インスタンス → 印刷設定情報へ変換</summary>
		public static IccProfileInfo ToAppValue(this EMX_PROFILE_INFO_1 self) => new IccProfileInfo
		(
			self.pmi,
			(ProfileTypes)self.type,
			UTF8.Decode(self.path),
			UTF8.Decode(self.mode_name)
		);

		/// <summary>EMX情報インスタンス → SDK値へ変換</summary>
		public static EMX_INFO_1 ToPrinterValue(this EmxInfo self) => new EMX_INFO_1
		{
			id = self.ID,
			series = self.Series,
			ext = self.Ext,
			file_name = UTF8.Encode(self.FileName, 128),
			path = UTF8.Encode(self.FilePath, 260),
			timestamp = self.TimeStamp.ToEmxDate(),
			publish = self.Publish,
			serial = self.Serial,
			manufacture = self.Manufacture,
			media_name = self.MediaName,
			has_info = self.HasInformation,
			base_media = self.BaseMedia,
			recommend_pmi = self.RecommendPmi,
			registered = self.Registered.ToEmxDate()
		};

		/// <summary>SDK値EMX情報インスタンス → EMX情報へ変換</summary>
		public static EmxInfo ToAppValue(this EMX_INFO_1 self) => new EmxInfo
		(
			self.id,
			self.series,
			self.ext,
			UTF8.Decode(self.file_name),
			UTF8.Decode(self.path),
			ToDateTime(self.timestamp),
			self.publish,
			self.serial,
			self.manufacture,
			self.media_name,
			self.has_info,
			self.base_media,
			self.recommend_pmi,
			ToDateTime(self.registered)
		);

		/// <summary>媒体情報インスタンス → SDK値へ変換</summary>
		public static CPBCommon ToPrinterValue(this MechaParamInfoBase self)
		{
			// Matches on the runtime type of the media object, calls that model's own
			// ToPrinterValue, and returns the result as the CPBCommon base. A null argument, or a
			// type not listed here, matches no case and yields null. A new model needs a case here
			// and in the reverse dispatcher below, or it silently converts to null.
			switch (self)
			{
				case PrinterMediaInfoP75 p75: return p75.ToPrinterValue();
				case PrinterMediaInfoP900 p900: return p900.ToPrinterValue();
				case PrinterMediaInfoP85 p85: return p85.ToPrinterValue();
				case PrinterMediaInfoP110 p110: return p110.ToPrinterValue();
				case PrinterMediaInfoP53 p53: return p53.ToPrinterValue();
				case PrinterMediaInfoP205 p205: return p205.ToPrinterValue();
				default: return null;
			}

		}

		/// <summary>SDK値媒体情報インスタンス → 媒体情報へ変換</summary>
		public static MechaParamInfoBase ToAppValue(this CPBCommon self)
		{
			// Mirror of the dispatcher above: picks the model's ToAppValue from the SDK
			// structure's runtime type. A null or unlisted type returns null.
			switch (self)
			{
				case MechaParamP75 p75: return p75.ToAppValue();
				case MechaParamP900 p900: return p900.ToAppValue();
				case MechaParamP85 p85: return p85.ToAppValue();
				case MechaParamP110 p110: return p110.ToAppValue();
				case MechaParamP53 p53: return p53.ToAppValue();
				case MechaParamP205 p205: return p205.ToAppValue();
				default: return null;
			}

		}

		/// <summary>
		/// Copies the P75 fields one by one. Only MediaName, MediaFullName and IccProfile pass
		/// through UTF8.Encode, with lengths 61, 256 and 260; MediaTable and the remaining fields
		/// are assigned as they stand. Of the six models, only P75 and P900 carry MediaTable. A
		/// field added to either type must also be added to the matching ToAppValue, or it is
		/// dropped in one direction.
		/// </summary>
		public static MechaParamP75 ToPrinterValue(this PrinterMediaInfoP75 self) => new MechaParamP75
		{
			Version = self.Version,
			Model = self.Model,
			SettingNum = self.SettingNum,
			SerialNumber = self.SerialNumber,
			No = self.No,
			MediaName = UTF8.Encode(self.MediaName, 61),
			MediaFullName = UTF8.Encode(self.MediaFullName, 256),
			Region = self.Region,
			Vendor = self.Vendor,
			MediaID = self.MediaID,
			LegacyBaseMedia = self.LegacyBaseMedia,
			MediaCategory = self.MediaCategory,
			AutoCutting = self.AutoCutting,
			DryTime = self.DryTime,
			DryTimeforPage = self.DryTimeforPage,
			EjectRoller = self.EjectRoller,
			IccProfile = UTF8.Encode(self.IccProfile, 260),
			MeasurementPaperWidth = self.MeasurementPaperWidth,
			MediaFeedLateralAdjustment = self.MediaFeedLateralAdjustment,
			MultiDutyFactor = self.MultiDutyFactor,
			PaperSuction = self.PaperSuction,
			PaperThickness = self.PaperThickness,
			RollPaperFeedOffset = self.RollPaperFeedOffset,
			CutSheetFeedOffset = self.CutSheetFeedOffset,
			PlatenGap = self.PlatenGap,
			MarginPerPage = self.MarginPerPage,
			RollMarginFrontEnd = self.RollMarginFrontEnd,
			RollMarginBackEnd = self.RollMarginBackEnd,
			RollCoreSize = self.RollCoreSize,
			RemoveSkew = self.RemoveSkew,
			Tension = self.Tension,
			MediaTable = self.MediaTable
		};

		/// <summary>
		/// The shortest media mapping. It has no AutoCutting, DryTimeforPage, tension, suction,
		/// margin or IccProfile fields, and it adds NumberOfSheetsCanSet, which no other model here
		/// carries. Only MediaName and MediaFullName are encoded.
		/// </summary>
		public static MechaParamP900 ToPrinterValue(this PrinterMediaInfoP900 self) => new MechaParamP900
		{
			Version = self.Version,
			Model = self.Model,
			SettingNum = self.SettingNum,
			SerialNumber = self.SerialNumber,
			No = self.No,
			MediaName = UTF8.Encode(self.MediaName, 61),
			MediaFullName = UTF8.Encode(self.MediaFullName, 256),
			Region = self.Region,
			Vendor = self.Vendor,
			MediaID = self.MediaID,
			LegacyBaseMedia = self.LegacyBaseMedia,
			MediaCategory = self.MediaCategory,
			DryTime = self.DryTime,
			MeasurementPaperWidth = self.MeasurementPaperWidth,
			PaperThickness = self.PaperThickness,
			RollPaperFeedOffset = self.RollPaperFeedOffset,
			CutSheetFeedOffset = self.CutSheetFeedOffset,
			PlatenGap = self.PlatenGap,
			NumberOfSheetsCanSet = self.NumberOfSheetsCanSet,
			MediaTable = self.MediaTable
		};

		/// <summary>
		/// P85 uses split pairs where P75 keeps a single field: TensionA and TensionB,
		/// MultiDutyFactorColor and MultiDutyFactorBlack, and RollPaper1FeedOffset and
		/// RollPaper2FeedOffset. Of these six models it alone carries EjectRollerForStacker and the
		/// colour/black duty factors. IccProfile is encoded last, with length 260.
		/// </summary>
		public static MechaParamP85 ToPrinterValue(this PrinterMediaInfoP85 self) => new MechaParamP85
		{
			Version = self.Version,
			Model = self.Model,
			SettingNum = self.SettingNum,
			SerialNumber = self.SerialNumber,
			No = self.No,
			MediaName = UTF8.Encode(self.MediaName, 61),
			MediaFullName = UTF8.Encode(self.MediaFullName, 256),
			Region = self.Region,
			Vendor = self.Vendor,
			MediaID = self.MediaID,
			LegacyBaseMedia = self.LegacyBaseMedia,
			PlatenGap = self.PlatenGap,
			DryTime = self.DryTime,
			DryTimeforPage = self.DryTimeforPage,
			TensionA = self.TensionA,
			CutSheetSuction = self.CutSheetSuction,
			RollPaperSuction = self.RollPaperSuction,
			RemoveSkew = self.RemoveSkew,
			WindingUpTension = self.WindingUpTension,
			PaperThickness = self.PaperThickness,
			TensionB = self.TensionB,
			EjectRollerForStacker = self.EjectRollerForStacker,
			RollMarginFrontEnd = self.RollMarginFrontEnd,
			RollMarginBackEnd = self.RollMarginBackEnd,
			MediaFeedLateralAdjustment = self.MediaFeedLateralAdjustment,
			MarginPerPage = self.MarginPerPage,
			AutoCutting = self.AutoCutting,
			EjectRoller = self.EjectRoller,
			MeasurementPaperWidth = self.MeasurementPaperWidth,
			MediaCategory = self.MediaCategory,
			MultiDutyFactorColor = self.MultiDutyFactorColor,
			MultiDutyFactorBlack = self.MultiDutyFactorBlack,
			RollPaper1FeedOffset = self.RollPaper1FeedOffset,
			RollPaper2FeedOffset = self.RollPaper2FeedOffset,
			CutSheetFeedOffset = self.CutSheetFeedOffset,
			RollCoreSize = self.RollCoreSize,
			IccProfile = UTF8.Encode(self.IccProfile, 260)
		};

		/// <summary>
		/// Copies the same fields as the P85 mapping minus EjectRollerForStacker, both
		/// MultiDutyFactor values and IccProfile. MediaName and MediaFullName are therefore the
		/// only encoded strings.
		/// </summary>
		public static MechaParamP110 ToPrinterValue(this PrinterMediaInfoP110 self) => new MechaParamP110
		{
			Version = self.Version,
			Model = self.Model,
			SettingNum = self.SettingNum,
			SerialNumber = self.SerialNumber,
			No = self.No,
			MediaName = UTF8.Encode(self.MediaName, 61),
			MediaFullName = UTF8.Encode(self.MediaFullName, 256),
			Region = self.Region,
			Vendor = self.Vendor,
			MediaID = self.MediaID,
			LegacyBaseMedia = self.LegacyBaseMedia,
			PlatenGap = self.PlatenGap,
			DryTime = self.DryTime,
			DryTimeforPage = self.DryTimeforPage,
			TensionA = self.TensionA,
			CutSheetSuction = self.CutSheetSuction,
			RollPaperSuction = self.RollPaperSuction,
			RemoveSkew = self.RemoveSkew,
			WindingUpTension = self.WindingUpTension,
			PaperThickness = self.PaperThickness,
			TensionB = self.TensionB,
			RollMarginFrontEnd = self.RollMarginFrontEnd,
			RollMarginBackEnd = self.RollMarginBackEnd,
			MediaFeedLateralAdjustment = self.MediaFeedLateralAdjustment,
			MarginPerPage = self.MarginPerPage,
			AutoCutting = self.AutoCutting,
			EjectRoller = self.EjectRoller,
			MeasurementPaperWidth = self.MeasurementPaperWidth,
			MediaCategory = self.MediaCategory,
			RollPaper1FeedOffset = self.RollPaper1FeedOffset,
			RollPaper2FeedOffset = self.RollPaper2FeedOffset,
			CutSheetFeedOffset = self.CutSheetFeedOffset,
			RollCoreSize = self.RollCoreSize
		};

		/// <summary>
		/// Uses a single Tension plus both PaperSuction and RollPaperSuction. It is the only model
		/// here with PaperCassetteFeedOffset and PaperFeedOffsetBottom. It has no
		/// MediaFeedLateralAdjustment, MarginPerPage, MultiDutyFactor or IccProfile.
		/// </summary>
		public static MechaParamP53 ToPrinterValue(this PrinterMediaInfoP53 self) => new MechaParamP53
		{
			Version = self.Version,
			Model = self.Model,
			SettingNum = self.SettingNum,
			SerialNumber = self.SerialNumber,
			No = self.No,
			MediaName = UTF8.Encode(self.MediaName, 61),
			MediaFullName = UTF8.Encode(self.MediaFullName, 256),
			Region = self.Region,
			Vendor = self.Vendor,
			MediaID = self.MediaID,
			LegacyBaseMedia = self.LegacyBaseMedia,
			PlatenGap = self.PlatenGap,
			DryTime = self.DryTime,
			DryTimeforPage = self.DryTimeforPage,
			Tension = self.Tension,
			PaperSuction = self.PaperSuction,
			RollPaperSuction = self.RollPaperSuction,
			RemoveSkew = self.RemoveSkew,
			PaperThickness = self.PaperThickness,
			RollMarginFrontEnd = self.RollMarginFrontEnd,
			RollMarginBackEnd = self.RollMarginBackEnd,
			AutoCutting = self.AutoCutting,
			EjectRoller = self.EjectRoller,
			MeasurementPaperWidth = self.MeasurementPaperWidth,
			MediaCategory = self.MediaCategory,
			CutSheetFeedOffset = self.CutSheetFeedOffset,
			RollPaperFeedOffset = self.RollPaperFeedOffset,
			PaperCassetteFeedOffset = self.PaperCassetteFeedOffset,
			PaperFeedOffsetBottom = self.PaperFeedOffsetBottom,
			RollCoreSize = self.RollCoreSize
		};

		/// <summary>
		/// Carries the same fields as the P75 mapping, except that CutSheetSuction and
		/// RollPaperSuction replace PaperSuction and there is no MediaTable. IccProfile is again
		/// encoded with length 260.
		/// </summary>
		public static MechaParamP205 ToPrinterValue(this PrinterMediaInfoP205 self) => new MechaParamP205
		{
			Version = self.Version,
			Model = self.Model,
			SettingNum = self.SettingNum,
			SerialNumber = self.SerialNumber,
			No = self.No,
			MediaName = UTF8.Encode(self.MediaName, 61),
			MediaFullName = UTF8.Encode(self.MediaFullName, 256),
			Region = self.Region,
			Vendor = self.Vendor,
			MediaID = self.MediaID,
			LegacyBaseMedia = self.LegacyBaseMedia,
			PlatenGap = self.PlatenGap,
			DryTime = self.DryTime,
			DryTimeforPage = self.DryTimeforPage,
			Tension = self.Tension,
			CutSheetSuction = self.CutSheetSuction,
			RollPaperSuction = self.RollPaperSuction,
			RemoveSkew = self.RemoveSkew,
			PaperThickness = self.PaperThickness,
			RollMarginFrontEnd = self.RollMarginFrontEnd,
			RollMarginBackEnd = self.RollMarginBackEnd,
			MediaFeedLateralAdjustment = self.MediaFeedLateralAdjustment,
			MarginPerPage = self.MarginPerPage,
			AutoCutting = self.AutoCutting,
			EjectRoller = self.EjectRoller,
			MeasurementPaperWidth = self.MeasurementPaperWidth,
			MediaCategory = self.MediaCategory,
			MultiDutyFactor = self.MultiDutyFactor,
			CutSheetFeedOffset = self.CutSheetFeedOffset,
			RollPaperFeedOffset = self.RollPaperFeedOffset,
			RollCoreSize = self.RollCoreSize,
			IccProfile = UTF8.Encode(self.IccProfile, 260)
		};

		/// <summary>
		/// Reverse of the P75 mapping, with the same field set. The three encoded strings are run
		/// back through UTF8.Decode, and every other field is assigned directly into a new
		/// PrinterMediaInfoP75.
		/// </summary>
		public static PrinterMediaInfoP75 ToAppValue(this MechaParamP75 self) => new PrinterMediaInfoP75()
		{
			Version = self.Version,
			Model = self.Model,
			SettingNum = self.SettingNum,
			SerialNumber = self.SerialNumber,
			No = self.No,
			MediaName = UTF8.Decode(self.MediaName),
			MediaFullName = UTF8.Decode(self.MediaFullName),
			Region = self.Region,
			Vendor = self.Vendor,
			MediaID = self.MediaID,
			LegacyBaseMedia = self.LegacyBaseMedia,
			MediaCategory = self.MediaCategory,
			AutoCutting = self.AutoCutting,
			DryTime = self.DryTime,
			DryTimeforPage = self.DryTimeforPage,
			EjectRoller = self.EjectRoller,
			IccProfile = UTF8.Decode(self.IccProfile),
			MeasurementPaperWidth = self.MeasurementPaperWidth,
			MediaFeedLateralAdjustment = self.MediaFeedLateralAdjustment,
			MultiDutyFactor = self.MultiDutyFactor,
			PaperSuction = self.PaperSuction,
			PaperThickness = self.PaperThickness,
			RollPaperFeedOffset = self.RollPaperFeedOffset,
			CutSheetFeedOffset = self.CutSheetFeedOffset,
			PlatenGap = self.PlatenGap,
			MarginPerPage = self.MarginPerPage,
			RollMarginFrontEnd = self.RollMarginFrontEnd,
			RollMarginBackEnd = self.RollMarginBackEnd,
			RollCoreSize = self.RollCoreSize,
			RemoveSkew = self.RemoveSkew,
			Tension = self.Tension,
			MediaTable = self.MediaTable
		};

		/// <summary>
		/// Reverse of the P900 mapping. Only MediaName and MediaFullName need decoding;
		/// NumberOfSheetsCanSet and MediaTable are copied as they are.
		/// </summary>
		public static PrinterMediaInfoP900 ToAppValue(this MechaParamP900 self) => new PrinterMediaInfoP900()
		{
			Version = self.Version,
			Model = self.Model,
			SettingNum = self.SettingNum,
			SerialNumber = self.SerialNumber,
			No = self.No,
			MediaName = UTF8.Decode(self.MediaName),
			MediaFullName = UTF8.Decode(self.MediaFullName),
			Region = self.Region,
			Vendor = self.Vendor,
			MediaID = self.MediaID,
			LegacyBaseMedia = self.LegacyBaseMedia,
			MediaCategory = self.MediaCategory,
			DryTime = self.DryTime,
			MeasurementPaperWidth = self.MeasurementPaperWidth,
			PaperThickness = self.PaperThickness,
			RollPaperFeedOffset = self.RollPaperFeedOffset,
			CutSheetFeedOffset = self.CutSheetFeedOffset,
			PlatenGap = self.PlatenGap,
			NumberOfSheetsCanSet = self.NumberOfSheetsCanSet,
			MediaTable = self.MediaTable
		};

		/// <summary>
		/// Reverse of the P85 mapping, including the split tension, duty-factor and feed-offset
		/// pairs. IccProfile is decoded along with the two media names.
		/// </summary>
		public static PrinterMediaInfoP85 ToAppValue(this MechaParamP85 self) => new PrinterMediaInfoP85()
		{
			Version = self.Version,
			Model = self.Model,
			SettingNum = self.SettingNum,
			SerialNumber = self.SerialNumber,
			No = self.No,
			MediaName = UTF8.Decode(self.MediaName),
			MediaFullName = UTF8.Decode(self.MediaFullName),
			Region = self.Region,
			Vendor = self.Vendor,
			MediaID = self.MediaID,
			LegacyBaseMedia = self.LegacyBaseMedia,
			PlatenGap = self.PlatenGap,
			DryTime = self.DryTime,
			DryTimeforPage = self.DryTimeforPage,
			TensionA = self.TensionA,
			CutSheetSuction = self.CutSheetSuction,
			RollPaperSuction = self.RollPaperSuction,
			RemoveSkew = self.RemoveSkew,
			WindingUpTension = self.WindingUpTension,
			PaperThickness = self.PaperThickness,
			TensionB = self.TensionB,
			EjectRollerForStacker = self.EjectRollerForStacker,
			RollMarginFrontEnd = self.RollMarginFrontEnd,
			RollMarginBackEnd = self.RollMarginBackEnd,
			MediaFeedLateralAdjustment = self.MediaFeedLateralAdjustment,
			MarginPerPage = self.MarginPerPage,
			AutoCutting = self.AutoCutting,
			EjectRoller = self.EjectRoller,
			MeasurementPaperWidth = self.MeasurementPaperWidth,
			MediaCategory = self.MediaCategory,
			MultiDutyFactorColor = self.MultiDutyFactorColor,
			MultiDutyFactorBlack = self.MultiDutyFactorBlack,
			RollPaper1FeedOffset = self.RollPaper1FeedOffset,
			RollPaper2FeedOffset = self.RollPaper2FeedOffset,
			CutSheetFeedOffset = self.CutSheetFeedOffset,
			RollCoreSize = self.RollCoreSize,
			IccProfile = UTF8.Decode(self.IccProfile)
		};

		/// <summary>
		/// Reverse of the P110 mapping. Like the forward copy, it has no IccProfile or duty-factor
		/// fields.
		/// </summary>
		public static PrinterMediaInfoP110 ToAppValue(this MechaParamP110 self) => new PrinterMediaInfoP110()
		{
			Version = self.Version,
			Model = self.Model,
			SettingNum = self.SettingNum,
			SerialNumber = self.SerialNumber,
			No = self.No,
			MediaName = UTF8.Decode(self.MediaName),
			MediaFullName = UTF8.Decode(self.MediaFullName),
			Region = self.Region,
			Vendor = self.Vendor,
			MediaID = self.MediaID,
			LegacyBaseMedia = self.LegacyBaseMedia,
			PlatenGap = self.PlatenGap,
			DryTime = self.DryTime,
			DryTimeforPage = self.DryTimeforPage,
			TensionA = self.TensionA,
			CutSheetSuction = self.CutSheetSuction,
			RollPaperSuction = self.RollPaperSuction,
			RemoveSkew = self.RemoveSkew,
			WindingUpTension = self.WindingUpTension,
			PaperThickness = self.PaperThickness,
			TensionB = self.TensionB,
			RollMarginFrontEnd = self.RollMarginFrontEnd,
			RollMarginBackEnd = self.RollMarginBackEnd,
			MediaFeedLateralAdjustment = self.MediaFeedLateralAdjustment,
			MarginPerPage = self.MarginPerPage,
			AutoCutting = self.AutoCutting,
			EjectRoller = self.EjectRoller,
			MeasurementPaperWidth = self.MeasurementPaperWidth,
			MediaCategory = self.MediaCategory,
			RollPaper1FeedOffset = self.RollPaper1FeedOffset,
			RollPaper2FeedOffset = self.RollPaper2FeedOffset,
			CutSheetFeedOffset = self.CutSheetFeedOffset,
			RollCoreSize = self.RollCoreSize
		};

		/// <summary>
		/// Reverse of the P53 mapping, copying the cassette and bottom feed offsets back. Only the
		/// two media names are decoded.
		/// </summary>
		public static PrinterMediaInfoP53 ToAppValue(this MechaParamP53 self) => new PrinterMediaInfoP53()
		{
			Version = self.Version,
			Model = self.Model,
			SettingNum = self.SettingNum,
			SerialNumber = self.SerialNumber,
			No = self.No,
			MediaName = UTF8.Decode(self.MediaName),
			MediaFullName = UTF8.Decode(self.MediaFullName),
			Region = self.Region,
			Vendor = self.Vendor,
			MediaID = self.MediaID,
			LegacyBaseMedia = self.LegacyBaseMedia,
			PlatenGap = self.PlatenGap,
			DryTime = self.DryTime,
			DryTimeforPage = self.DryTimeforPage,
			Tension = self.Tension,
			PaperSuction = self.PaperSuction,
			RollPaperSuction = self.RollPaperSuction,
			RemoveSkew = self.RemoveSkew,
			PaperThickness = self.PaperThickness,
			RollMarginFrontEnd = self.RollMarginFrontEnd,
			RollMarginBackEnd = self.RollMarginBackEnd,
			AutoCutting = self.AutoCutting,
			EjectRoller = self.EjectRoller,
			MeasurementPaperWidth = self.MeasurementPaperWidth,
			MediaCategory = self.MediaCategory,
			CutSheetFeedOffset = self.CutSheetFeedOffset,
			RollPaperFeedOffset = self.RollPaperFeedOffset,
			PaperCassetteFeedOffset = self.PaperCassetteFeedOffset,
			PaperFeedOffsetBottom = self.PaperFeedOffsetBottom,
			RollCoreSize = self.RollCoreSize
		};

		/// <summary>
		/// Reverse of the P205 mapping, with the same field set. MediaName, MediaFullName and
		/// IccProfile are the decoded strings.
		/// </summary>
		public static PrinterMediaInfoP205 ToAppValue(this MechaParamP205 self) => new PrinterMediaInfoP205()
		{
			Version = self.Version,
			Model = self.Model,
			SettingNum = self.SettingNum,
			SerialNumber = self.SerialNumber,
			No = self.No,
			MediaName = UTF8.Decode(self.MediaName),
			MediaFullName = UTF8.Decode(self.MediaFullName),
			Region = self.Region,
			Vendor = self.Vendor,
			MediaID = self.MediaID,
			LegacyBaseMedia = self.LegacyBaseMedia,
			PlatenGap = self.PlatenGap,
			DryTime = self.DryTime,
			DryTimeforPage = self.DryTimeforPage,
			Tension = self.Tension,
			CutSheetSuction = self.CutSheetSuction,
			RollPaperSuction = self.RollPaperSuction,
			RemoveSkew = self.RemoveSkew,
			PaperThickness = self.PaperThickness,
			RollMarginFrontEnd = self.RollMarginFrontEnd,
			RollMarginBackEnd = self.RollMarginBackEnd,
			MediaFeedLateralAdjustment = self.MediaFeedLateralAdjustment,
			MarginPerPage = self.MarginPerPage,
			AutoCutting = self.AutoCutting,
			EjectRoller = self.EjectRoller,
			MeasurementPaperWidth = self.MeasurementPaperWidth,
			MediaCategory = self.MediaCategory,
			MultiDutyFactor = self.MultiDutyFactor,
			RollPaperFeedOffset = self.RollPaperFeedOffset,
			CutSheetFeedOffset = self.CutSheetFeedOffset,
			RollCoreSize = self.RollCoreSize,
			IccProfile = UTF8.Decode(self.IccProfile)
		};

		/// <summary>日付文字列(yyyyMMddhhmm) → 日付インスタンスへ変換する</summary>
		static DateTime ToDateTime(string src)
		{
			// Reads fixed positions in the SDK string: characters 0-3 are the year, then two each
			// for month, day, hour (00-23) and minute. A string shorter than 12 characters makes
			// Substring throw, and a part that is not a number makes int.Parse throw. An
			// out-of-range part such as month 13 makes the DateTime constructor throw. None of
			// these is caught here, so the exception leaves ToAppValue.
			var year = int.Parse(src.Substring(0, 4));
			var month = int.Parse(src.Substring(4, 2));
			var day = int.Parse(src.Substring(6, 2));
			var hour = int.Parse(src.Substring(8, 2));
			var minute = int.Parse(src.Substring(10, 2));
			// Seconds are fixed at zero and the kind is Utc, matching what ToEmxDate writes.
			return new DateTime(year, month, day, hour, minute, 0, DateTimeKind.Utc);
		}

		/// <summary>日付インスタンス → EMX日付書式(yyyyMMddhhmm)へ変換する</summary>
		static string ToEmxDate(this DateTime src)
		{
			// ToUniversalTime converts Local values and treats Unspecified ones as local, while
			// Utc values pass through unchanged. A value read by ToDateTime is therefore written
			// back as the same string.
			var utc = src.ToUniversalTime();
			// D4 and D2 zero-pad each part to a fixed twelve-digit layout. For example, month 3,
			// hour 7 and minute 5 become 03, 07 and 05. Seconds and smaller units are dropped, so
			// 07:05:59 is stored as 0705.
			return $"{utc.Year:D4}{utc.Month:D2}{utc.Day:D2}{utc.Hour:D2}{utc.Minute:D2}";
		}
	}
}
