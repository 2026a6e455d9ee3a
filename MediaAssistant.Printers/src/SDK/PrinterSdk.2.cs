/*
 * Wraps a native printer library behind static methods that turn managed objects and strings into
 * the shapes its entry points take. Several entry points have one private extern per concrete
 * media-parameter class, and a public wrapper picks the overload from the runtime type of a
 * CPBCommon. List queries take two calls: a probe with no buffer and a zero count, which should
 * fail with BufferSize and report the count, then a second call that fills a buffer of that size.
 * The int that EP_OpenPrinter returns is the handle passed as in_handle to the other calls.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace MediaAssistant.Printers.SDK
{
	public static class PrinterSdk
	{
		public const int EP_ALL = -1;

		/// <summary>
		/// Byte length of the buffer that the string overload of EP_IsMediaChanged allocates for
		/// the native call to fill.
		/// </summary>
		public const int EP_MEDIA_CHANGED_DT_LEN = 24;

		/// <summary>
		/// The six EP_EditMediaInfoID externs share one entry point and differ only in the managed
		/// class passed last, so each class is marshalled with its own layout. The EP_MediaType
		/// argument tells the native side which layout it is getting.
		/// </summary>
		[DllImport("EP_PrinterSDK32.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "EP_EditMediaInfoID")]
		private static extern EP_Error EP_EditMediaInfoID(int in_handle, uint in_sourceID, EP_MediaType in_type, MechaParamP75 in_media);

		[DllImport("EP_PrinterSDK32.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "EP_EditMediaInfoID")]
		private static extern EP_Error EP_EditMediaInfoID(int in_handle, uint in_sourceID, EP_MediaType in_type, MechaParamP900 in_media);

		[DllImport("EP_PrinterSDK32.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "EP_EditMediaInfoID")]
		private static extern EP_Error EP_EditMediaInfoID(int in_handle, uint in_sourceID, EP_MediaType in_type, MechaParamP85 in_media);

		[DllImport("EP_PrinterSDK32.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "EP_EditMediaInfoID")]
		private static extern EP_Error EP_EditMediaInfoID(int in_handle, uint in_sourceID, EP_MediaType in_type, MechaParamP110 in_media);

		[DllImport("EP_PrinterSDK32.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "EP_EditMediaInfoID")]
		private static extern EP_Error EP_EditMediaInfoID(int in_handle, uint in_sourceID, EP_MediaType in_type, MechaParamP53 in_media);

		[DllImport("EP_PrinterSDK32.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "EP_EditMediaInfoID")]
		private static extern EP_Error EP_EditMediaInfoID(int in_handle, uint in_sourceID, EP_MediaType in_type, MechaParamP205 in_media);

		/// <summary>
		/// Same per-class overload set as EP_EditMediaInfoID, bound to the update entry point and
		/// reached through the public EP_UpdateMediaInfoID dispatcher.
		/// </summary>
		[DllImport("EP_PrinterSDK32.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "EP_UpdateMediaInfoID")]
		private static extern EP_Error EP_UpdateMediaInfoID(int in_handle, uint in_sourceID, EP_MediaType in_type, MechaParamP75 in_media);

		[DllImport("EP_PrinterSDK32.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "EP_UpdateMediaInfoID")]
		private static extern EP_Error EP_UpdateMediaInfoID(int in_handle, uint in_sourceID, EP_MediaType in_type, MechaParamP900 in_media);

		[DllImport("EP_PrinterSDK32.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "EP_UpdateMediaInfoID")]
		private static extern EP_Error EP_UpdateMediaInfoID(int in_handle, uint in_sourceID, EP_MediaType in_type, MechaParamP85 in_media);

		[DllImport("EP_PrinterSDK32.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "EP_UpdateMediaInfoID")]
		private static extern EP_Error EP_UpdateMediaInfoID(int in_handle, uint in_sourceID, EP_MediaType in_type, MechaParamP110 in_media);

		[DllImport("EP_PrinterSDK32.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "EP_UpdateMediaInfoID")]
		private static extern EP_Error EP_UpdateMediaInfoID(int in_handle, uint in_sourceID, EP_MediaType in_type, MechaParamP53 in_media);

		[DllImport("EP_PrinterSDK32.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "EP_UpdateMediaInfoID")]
		private static extern EP_Error EP_UpdateMediaInfoID(int in_handle, uint in_sourceID, EP_MediaType in_type, MechaParamP205 in_media);

		/// <summary>
		/// Takes a printer name as bytes instead of a handle, so no EP_OpenPrinter call is needed
		/// first. The public string overload below produces these bytes with Encoding.UTF8.Encode.
		/// </summary>
		[DllImport("EP_PrinterSDK32.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "EP_EditMediaInfoToDriverOnly")]
		private static extern EP_Error EP_EditMediaInfoToDriverOnly([In] byte[] in_printerName, int in_dummyBankNo, uint in_sourceID, EP_MediaType in_type, MechaParamP75 in_media);

		[DllImport("EP_PrinterSDK32.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "EP_EditMediaInfoToDriverOnly")]
		private static extern EP_Error EP_EditMediaInfoToDriverOnly([In] byte[] in_printerName, int in_dummyBankNo, uint in_sourceID, EP_MediaType in_type, MechaParamP900 in_media);

		[DllImport("EP_PrinterSDK32.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "EP_EditMediaInfoToDriverOnly")]
		private static extern EP_Error EP_EditMediaInfoToDriverOnly([In] byte[] in_printerName, int in_dummyBankNo, uint in_sourceID, EP_MediaType in_type, MechaParamP85 in_media);

		[DllImport("EP_PrinterSDK32.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "EP_EditMediaInfoToDriverOnly")]
		private static extern EP_Error EP_EditMediaInfoToDriverOnly([In] byte[] in_printerName, int in_dummyBankNo, uint in_sourceID, EP_MediaType in_type, MechaParamP110 in_media);

		[DllImport("EP_PrinterSDK32.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "EP_EditMediaInfoToDriverOnly")]
		private static extern EP_Error EP_EditMediaInfoToDriverOnly([In] byte[] in_printerName, int in_dummyBankNo, uint in_sourceID, EP_MediaType in_type, MechaParamP53 in_media);

		[DllImport("EP_PrinterSDK32.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "EP_EditMediaInfoToDriverOnly")]
		private static extern EP_Error EP_EditMediaInfoToDriverOnly([In] byte[] in_printerName, int in_dummyBankNo, uint in_sourceID, EP_MediaType in_type, MechaParamP205 in_media);

		[DllImport("EP_PrinterSDK32.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "EP_RemoveMediaInfoID")]
		public static extern EP_Error EP_RemoveMediaInfoID(int in_handle, uint in_id);

		[DllImport("EP_PrinterSDK32.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "EP_RemoveMediaInfoBank")]
		public static extern EP_Error EP_RemoveMediaInfoBank(int in_handle, int in_bank);

		/// <summary>
		/// The IntPtr overload is used only for the size probe, with IntPtr.Zero and a count of 0.
		/// The long[] overload below takes the second, filling call.
		/// </summary>
		[DllImport("EP_PrinterSDK32.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "EP_GetMediaSummary")]
		private static extern EP_Error EP_GetMediaSummary(int in_handle, EP_MediaSummaryType in_type, IntPtr io_media, ref int io_count);

		[DllImport("EP_PrinterSDK32.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "EP_GetMediaSummary")]
		private static extern EP_Error EP_GetMediaSummary(int in_handle, EP_MediaSummaryType in_type, [In][Out] long[] io_mediaIdList, ref int io_count);

		/// <summary>
		/// Only an IntPtr form exists for this entry point, so EP_GetMediaInfoID&lt;T&gt; both
		/// probes with IntPtr.Zero and fills through unmanaged memory it allocates itself.
		/// </summary>
		[DllImport("EP_PrinterSDK32.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "EP_GetMediaInfoID")]
		private static extern EP_Error EP_GetMediaInfoID(int in_handle, uint in_emxID, EP_MediaType in_type, IntPtr out_medias, ref int io_count);

		[DllImport("EP_PrinterSDK32.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "EP_GetStatus")]
		private static extern EP_Error EP_GetStatus(int in_handle, EP_StatusType in_type, IntPtr io_status, ref int io_count);

		/// <summary>
		/// The two array overloads share the EP_GetStatus entry point, and the EP_StatusType value
		/// passed with each array tells the native side which record layout to write.
		/// </summary>
		[DllImport("EP_PrinterSDK32.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "EP_GetStatus")]
		private static extern EP_Error EP_GetStatus(int in_handle, EP_StatusType in_type, [In][Out] STATUS_INFO_1[] io_status, ref int io_count);

		[DllImport("EP_PrinterSDK32.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "EP_GetStatus")]
		private static extern EP_Error EP_GetStatus(int in_handle, EP_StatusType in_type, [In][Out] OPTION_INFO_1[] io_status, ref int io_count);

		/// <summary>
		/// Returns an int handle rather than an EP_Error, so failure has to be read from the handle
		/// value the native library returns.
		/// </summary>
		[DllImport("EP_PrinterSDK32.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "EP_OpenPrinter")]
		private static extern int EP_OpenPrinter([In] byte[] in_printerName, EP_OpenType in_openType);

		[DllImport("EP_PrinterSDK32.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "EP_ClosePrinter")]
		public static extern int EP_ClosePrinter(int in_handle);

		[DllImport("EP_PrinterSDK32.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "EP_GetDeviceList")]
		private static extern EP_Error EP_GetDeviceList(EP_DeviceInfoType in_type, IntPtr out_devices, ref int io_count);

		[DllImport("EP_PrinterSDK32.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "EP_GetDeviceList")]
		private static extern EP_Error EP_GetDeviceList(EP_DeviceInfoType in_type, [In][Out] DEVICE_INFO_1[] out_devices, ref int io_count);

		[DllImport("EP_PrinterSDK32.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "EP_GetDeviceListToDriverOnly")]
		private static extern EP_Error EP_GetDeviceListToDriverOnly(EP_DeviceInfoType in_type, IntPtr out_devices, ref int io_count);

		[DllImport("EP_PrinterSDK32.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "EP_GetDeviceListToDriverOnly")]
		private static extern EP_Error EP_GetDeviceListToDriverOnly(EP_DeviceInfoType in_type, [In][Out] DEVICE_INFO_1[] out_devices, ref int io_count);

		[DllImport("EP_PrinterSDK32.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "EP_GetSerialNoList")]
		private static extern EP_Error EP_GetSerialNoList(IntPtr out_serial_list, ref int io_count);

		[DllImport("EP_PrinterSDK32.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "EP_GetSerialNoList")]
		private static extern EP_Error EP_GetSerialNoList([In][Out] SERIAL_LIST[] out_serial_list, ref int io_count);

		[DllImport("EP_PrinterSDK32.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "EP_ClearMediaInfoCache")]
		public static extern EP_Error EP_ClearMediaInfoCache(int in_handle, uint in_emxID);

		/// <summary>
		/// MarshalAs U1 reads the native return as a single byte, where a plain bool return is
		/// marshalled as a 4-byte value.
		/// </summary>
		[DllImport("EP_PrinterSDK32.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "EP_IsMechaParamInfoRegistered")]
		[return: MarshalAs(UnmanagedType.U1)]
		public static extern bool EP_IsMechaParamInfoRegistered(int in_handle);

		/// <summary>
		/// No MarshalAs attribute here, so the return is marshalled with the default 4-byte boolean
		/// rule, unlike EP_IsMechaParamInfoRegistered above.
		/// </summary>
		[DllImport("EP_PrinterSDK32.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "EP_IsMediaChanged")]
		public static extern bool EP_IsMediaChanged(int in_handle, [In][Out] byte[] out_changed_dt);

		[DllImport("EP_PrinterSDK32.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "EP_UpdateMediaChangedInfo")]
		public static extern EP_Error EP_UpdateMediaChangedInfo(int in_handle, byte[] in_changed_dt);

		/// <summary>
		/// The type tests run in a fixed order and the first match returns. The cast then selects
		/// the matching extern overload at compile time, and the paired EP_MediaType is sent with
		/// it. A null in_media, or a CPBCommon subclass not listed, ends in NotSupportedException
		/// without calling the native library.
		/// </summary>
		public static EP_Error EP_EditMediaInfoID(int in_handle, uint in_sourceID, CPBCommon in_media)
		{
			CPBCommon cPBCommon = in_media;
			if (cPBCommon != null)
			{
				if ((object)cPBCommon is MechaParamP75)
				{
					return EP_EditMediaInfoID(in_handle, in_sourceID, EP_MediaType.UserMediaP75, (MechaParamP75)in_media);
				}
				if ((object)cPBCommon is MechaParamP900)
				{
					return EP_EditMediaInfoID(in_handle, in_sourceID, EP_MediaType.UserMediaP900, (MechaParamP900)in_media);
				}
				if ((object)cPBCommon is MechaParamP85)
				{
					return EP_EditMediaInfoID(in_handle, in_sourceID, EP_MediaType.UserMediaP85, (MechaParamP85)in_media);
				}
				if ((object)cPBCommon is MechaParamP110)
				{
					return EP_EditMediaInfoID(in_handle, in_sourceID, EP_MediaType.UserMediaP110, (MechaParamP110)in_media);
				}
				if ((object)cPBCommon is MechaParamP53)
				{
					return EP_EditMediaInfoID(in_handle, in_sourceID, EP_MediaType.UserMediaP53, (MechaParamP53)in_media);
				}
				if ((object)cPBCommon is MechaParamP205)
				{
					return EP_EditMediaInfoID(in_handle, in_sourceID, EP_MediaType.UserMediaP205, (MechaParamP205)in_media);
				}
			}
			throw new NotSupportedException();
		}

		/// <summary>
		/// Same dispatch as EP_EditMediaInfoID, with the same order and the same
		/// NotSupportedException for null or unlisted types, but it calls the update entry point.
		/// </summary>
		public static EP_Error EP_UpdateMediaInfoID(int in_handle, uint in_sourceID, CPBCommon in_media)
		{
			CPBCommon cPBCommon = in_media;
			if (cPBCommon != null)
			{
				if ((object)cPBCommon is MechaParamP75)
				{
					return EP_UpdateMediaInfoID(in_handle, in_sourceID, EP_MediaType.UserMediaP75, (MechaParamP75)in_media);
				}
				if ((object)cPBCommon is MechaParamP900)
				{
					return EP_UpdateMediaInfoID(in_handle, in_sourceID, EP_MediaType.UserMediaP900, (MechaParamP900)in_media);
				}
				if ((object)cPBCommon is MechaParamP85)
				{
					return EP_UpdateMediaInfoID(in_handle, in_sourceID, EP_MediaType.UserMediaP85, (MechaParamP85)in_media);
				}
				if ((object)cPBCommon is MechaParamP110)
				{
					return EP_UpdateMediaInfoID(in_handle, in_sourceID, EP_MediaType.UserMediaP110, (MechaParamP110)in_media);
				}
				if ((object)cPBCommon is MechaParamP53)
				{
					return EP_UpdateMediaInfoID(in_handle, in_sourceID, EP_MediaType.UserMediaP53, (MechaParamP53)in_media);
				}
				if ((object)cPBCommon is MechaParamP205)
				{
					return EP_UpdateMediaInfoID(in_handle, in_sourceID, EP_MediaType.UserMediaP205, (MechaParamP205)in_media);
				}
			}
			throw new NotSupportedException();
		}

		/// <summary>
		/// The printer name is encoded once before dispatch, and the same byte array is passed to
		/// whichever typed overload matches. Null or unlisted media still throws
		/// NotSupportedException after the encoding step.
		/// </summary>
		public static EP_Error EP_EditMediaInfoToDriverOnly(string in_printerName, int in_dummyBankNo, uint in_sourceID, CPBCommon in_media)
		{
			byte[] encoded = Encoding.UTF8.Encode(in_printerName);
			CPBCommon cPBCommon = in_media;
			if (cPBCommon != null)
			{
				if ((object)cPBCommon is MechaParamP75)
				{
					return EP_EditMediaInfoToDriverOnly(encoded, in_dummyBankNo, in_sourceID, EP_MediaType.UserMediaP75, (MechaParamP75)in_media);
				}
				if ((object)cPBCommon is MechaParamP900)
				{
					return EP_EditMediaInfoToDriverOnly(encoded, in_dummyBankNo, in_sourceID, EP_MediaType.UserMediaP900, (MechaParamP900)in_media);
				}
				if ((object)cPBCommon is MechaParamP85)
				{
					return EP_EditMediaInfoToDriverOnly(encoded, in_dummyBankNo, in_sourceID, EP_MediaType.UserMediaP85, (MechaParamP85)in_media);
				}
				if ((object)cPBCommon is MechaParamP110)
				{
					return EP_EditMediaInfoToDriverOnly(encoded, in_dummyBankNo, in_sourceID, EP_MediaType.UserMediaP110, (MechaParamP110)in_media);
				}
				if ((object)cPBCommon is MechaParamP53)
				{
					return EP_EditMediaInfoToDriverOnly(encoded, in_dummyBankNo, in_sourceID, EP_MediaType.UserMediaP53, (MechaParamP53)in_media);
				}
				if ((object)cPBCommon is MechaParamP205)
				{
					return EP_EditMediaInfoToDriverOnly(encoded, in_dummyBankNo, in_sourceID, EP_MediaType.UserMediaP205, (MechaParamP205)in_media);
				}
			}
			throw new NotSupportedException();
		}

		/// <summary>
		/// Any result other than BufferSize from the probe, including success, returns that code
		/// with an empty array, as does a reported count of 0. For example, a probe that reports 3
		/// leads to a long[3] filled by the second call, and each entry is then cast to uint.
		/// </summary>
		public static EP_Error EP_GetStandardMediaSummary(int in_handle, out uint[] io_mediaIdList)
		{
			IntPtr intPtr = IntPtr.Zero;
			int io_count = 0;
			io_mediaIdList = null;
			EP_Error eP_Error = EP_GetMediaSummary(in_handle, EP_MediaSummaryType.StandardMediaID, intPtr, ref io_count);
			if (eP_Error != EP_Error.BufferSize)
			{
				io_mediaIdList = new uint[0];
				return eP_Error;
			}
			if (io_count == 0)
			{
				io_mediaIdList = new uint[0];
				return eP_Error;
			}
			long[] array = new long[io_count];
			// io_count is passed by ref again, but the managed array keeps its probe length, so
			// the result always has that many entries whatever count this call writes back.
			eP_Error = EP_GetMediaSummary(in_handle, EP_MediaSummaryType.StandardMediaID, array, ref io_count);
			// Casting long to uint in an unchecked context keeps the low 32 bits. For example,
			// 0x100000005 becomes 5.
			io_mediaIdList = array.Select((long o) => (uint)o).ToArray();
			return eP_Error;
		}

		/// <summary>
		/// Identical two-call flow to EP_GetStandardMediaSummary, but it asks for
		/// EP_MediaSummaryType.UserMediaID.
		/// </summary>
		public static EP_Error EP_GetUserMediaSummary(int in_handle, out uint[] io_mediaIdList)
		{
			IntPtr intPtr = IntPtr.Zero;
			int io_count = 0;
			io_mediaIdList = null;
			EP_Error eP_Error = EP_GetMediaSummary(in_handle, EP_MediaSummaryType.UserMediaID, intPtr, ref io_count);
			if (eP_Error != EP_Error.BufferSize)
			{
				io_mediaIdList = new uint[0];
				return eP_Error;
			}
			if (io_count == 0)
			{
				io_mediaIdList = new uint[0];
				return eP_Error;
			}
			long[] array = new long[io_count];
			eP_Error = EP_GetMediaSummary(in_handle, EP_MediaSummaryType.UserMediaID, array, ref io_count);
			io_mediaIdList = array.Select((long o) => (uint)o).ToArray();
			return eP_Error;
		}

		/// <summary>
		/// Probe first, and return an empty array on any non-BufferSize result or a zero count.
		/// Otherwise it allocates count times the marshalled size of T in unmanaged memory and lets
		/// the native call fill that block. It then copies each record into a new T, reading them
		/// one after another. T must be a class with a marshallable layout, because PtrToStructure
		/// builds each element from the raw bytes.
		/// </summary>
		public static EP_Error EP_GetMediaInfoID<T>(int in_handle, uint emxId, EP_MediaType type, out T[] out_medias) where T : CPBCommon, new()
		{
			IntPtr intPtr = IntPtr.Zero;
			int io_count = 0;
			out_medias = null;
			EP_Error eP_Error = EP_GetMediaInfoID(in_handle, emxId, type, intPtr, ref io_count);
			if (eP_Error != EP_Error.BufferSize)
			{
				out_medias = new T[0];
				return eP_Error;
			}
			if (io_count == 0)
			{
				out_medias = new T[0];
				return eP_Error;
			}
			// The size comes from a throwaway instance, because Marshal.SizeOf needs an object or
			// type with layout. For example, a size of 200 and a count of 2 gives a 400-byte
			// block.
			IntPtr intPtr2 = Marshal.AllocCoTaskMem(Marshal.SizeOf((object)new T()) * io_count);
			try
			{
				eP_Error = EP_GetMediaInfoID(in_handle, emxId, type, intPtr2, ref io_count);
				IntPtr ptr = intPtr2;
				// Length follows the count from the second call, not the probe, so at most the
				// records that call reports are read from the buffer.
				out_medias = new T[io_count];
				for (int i = 0; i < io_count; i++)
				{
					out_medias[i] = Activator.CreateInstance<T>();
					out_medias[i] = (Marshal.PtrToStructure(ptr, typeof(T)) as T);
					// Moving by the marshalled size of each element reads the records as a packed
					// sequence. With 200-byte records, reads happen at offsets 0, 200 and so on.
					ptr += Marshal.SizeOf((object)out_medias[i]);
				}
			}
			catch
			{
				// Any exception from the fill call or the per-record copy is reported as
				// EP_Error.Unknown. out_medias may then be partly filled or still null.
				eP_Error = EP_Error.Unknown;
			}
			// Placed after the try/catch, so the block is freed on both the normal and the caught
			// paths.
			Marshal.FreeCoTaskMem(intPtr2);
			return eP_Error;
		}

		/// <summary>
		/// Asks for exactly one record, with a one-element array and a count of 1, with no size
		/// probe. The array is marshalled in and out, so the native side writes into it.
		/// </summary>
		public static EP_Error EP_GetStatus(int in_handle, out STATUS_INFO_1[] out_status)
		{
			int num = 1;
			out_status = new STATUS_INFO_1[num];
			return EP_GetStatus(in_handle, EP_StatusType.EP_StatusType_1, out_status, ref num);
		}

		/// <summary>
		/// Same single-record request as the status overload, but the option type selects the
		/// OPTION_INFO_1 layout.
		/// </summary>
		public static EP_Error EP_GetStatus(int in_handle, out OPTION_INFO_1[] out_option)
		{
			int num = 1;
			out_option = new OPTION_INFO_1[num];
			return EP_GetStatus(in_handle, EP_StatusType.EP_OptionType_1, out_option, ref num);
		}

		public static int EP_OpenPrinter(string in_printerName)
		{
			// Opens by name, with EP_OpenType.PrinterName. The caller owns the returned handle and
			// passes it to EP_ClosePrinter when done.
			return EP_OpenPrinter(Encoding.UTF8.Encode(in_printerName), EP_OpenType.PrinterName);
		}

		public static EP_Error EP_GetDeviceList(out DEVICE_INFO_1[] out_devices)
		{
			IntPtr intPtr = IntPtr.Zero;
			int io_count = 0;
			out_devices = null;
			EP_Error eP_Error = EP_GetDeviceList(EP_DeviceInfoType.EP_DeviceInfoType_1, intPtr, ref io_count);
			// Allocated from the probe count before the error check, so an early return hands back
			// an array sized by whatever count the probe reported.
			out_devices = new DEVICE_INFO_1[io_count];
			if (eP_Error != EP_Error.BufferSize)
			{
				return eP_Error;
			}
			// The second call fills the array allocated above, in place, through [In][Out]
			// marshalling and the same ref count.
			return EP_GetDeviceList(EP_DeviceInfoType.EP_DeviceInfoType_1, out_devices, ref io_count);
		}

		/// <summary>
		/// Same flow as EP_GetDeviceList, against the entry point that takes the driver-only path.
		/// </summary>
		public static EP_Error EP_GetDeviceListToDriverOnly(out DEVICE_INFO_1[] out_devices)
		{
			IntPtr intPtr = IntPtr.Zero;
			int io_count = 0;
			out_devices = null;
			EP_Error eP_Error = EP_GetDeviceListToDriverOnly(EP_DeviceInfoType.EP_DeviceInfoType_1, intPtr, ref io_count);
			out_devices = new DEVICE_INFO_1[io_count];
			if (eP_Error != EP_Error.BufferSize)
			{
				return eP_Error;
			}
			return EP_GetDeviceListToDriverOnly(EP_DeviceInfoType.EP_DeviceInfoType_1, out_devices, ref io_count);
		}

		/// <summary>
		/// Same probe-then-fill flow as the device lists, using SERIAL_LIST records and no type
		/// selector.
		/// </summary>
		public static EP_Error EP_GetSerialNoList(out SERIAL_LIST[] out_serial_list)
		{
			IntPtr intPtr = IntPtr.Zero;
			int io_count = 0;
			out_serial_list = null;
			EP_Error eP_Error = EP_GetSerialNoList(intPtr, ref io_count);
			out_serial_list = new SERIAL_LIST[io_count];
			if (eP_Error != EP_Error.BufferSize)
			{
				return eP_Error;
			}
			return EP_GetSerialNoList(out_serial_list, ref io_count);
		}

		/// <summary>
		/// out_changed_dt stays empty unless the native call returns true. Decoding takes all 24
		/// bytes, so any unused trailing zero bytes stay in the string as '\0' characters.
		/// </summary>
		public static bool EP_IsMediaChanged(int in_handle, out string out_changed_dt)
		{
			out_changed_dt = string.Empty;
			byte[] array = new byte[EP_MEDIA_CHANGED_DT_LEN];
			bool num = EP_IsMediaChanged(in_handle, array);
			if (num)
			{
				out_changed_dt = Encoding.ASCII.GetString(array);
			}
			return num;
		}

		public static EP_Error EP_UpdateMediaChangedInfo(int in_handle, string in_changed_dt)
		{
			// Sends the ASCII bytes exactly as the string gives them, with nothing added or
			// padded. A string read from EP_IsMediaChanged, trailing '\0' characters included,
			// round-trips byte for byte. A null string makes GetBytes throw before the native
			// call.
			byte[] in_changed_dt2 = Encoding.ASCII.GetBytes(in_changed_dt);
			return EP_UpdateMediaChangedInfo(in_handle, in_changed_dt2);
		}
	}
}
