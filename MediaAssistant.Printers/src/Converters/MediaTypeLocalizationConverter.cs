/*
 * Turns a printer and a numeric paper-type code into a localized media-type name for a
 * multi-binding. Each supported printer class has its own static table that maps codes to resource
 * strings. Convert chooses the table by the printer's runtime type and then looks up the code.
 * Codes 254 and 255 appear in every table, and codes 1 to 6 appear in every table except the P110
 * table, which lacks 2 and 4. The P900 table adds 7 and 8, and the P85 and P110 tables add 9.
 * Conversion only works in one direction.
 */
using MediaAssistant.Core.Entities;
using MediaAssistant.Printers.Properties;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;

namespace MediaAssistant.Printers.Converters
{
    public class MediaTypeLocalizationConverter : IMultiValueConverter
    {
        #region public

        #region constructor

        /// <summary>
        /// Table used for EmxPrinterP75. The strings are read from the resources once, when the
        /// type is initialized, so a later change of UI culture does not change the names returned.
        /// </summary>
        public static readonly Dictionary<int, string> MediaTypesP75 = new Dictionary<int, string>
        {
            {1, Resources.Str_MediaType_Common_PhotoPaper},
            {2, Resources.Str_MediaType_Common_ProofingPaper},
            {3, Resources.Str_MediaType_Common_MattePaper},
            {4, Resources.Str_MediaType_Common_FineArtPaper},
            {5, Resources.Str_MediaType_Common_Canvas},
            {6, Resources.Str_MediaType_Common_PlanePaper},
            {254, Resources.Str_MediaType_Common_Others},
            {255, Resources.Str_MediaType_Common_UserCustomPaper}
        };

        /// <summary>
        /// Same as the P75 table, plus codes 7 and 8.
        /// </summary>
        public static readonly Dictionary<int, string> MediaTypesP900 = new Dictionary<int, string>
        {
            {1, Resources.Str_MediaType_Common_PhotoPaper},
            {2, Resources.Str_MediaType_Common_ProofingPaper},
            {3, Resources.Str_MediaType_Common_MattePaper},
            {4, Resources.Str_MediaType_Common_FineArtPaper},
            {5, Resources.Str_MediaType_Common_Canvas},
            {6, Resources.Str_MediaType_Common_PlanePaper},
            {7, Resources.Str_MediaType_Common_PostCard},
            {8, Resources.Str_MediaType_Common_DiskLabel},
            {254, Resources.Str_MediaType_Common_Others},
            {255, Resources.Str_MediaType_Common_UserCustomPaper}
        };


        /// <summary>
        /// Same as the P75 table, plus code 9.
        /// </summary>
        public static readonly Dictionary<int, string> MediaTypesP85 = new Dictionary<int, string>
        {
            {1, Resources.Str_MediaType_Common_PhotoPaper},
            {2, Resources.Str_MediaType_Common_ProofingPaper},
            {3, Resources.Str_MediaType_Common_MattePaper},
            {4, Resources.Str_MediaType_Common_FineArtPaper},
            {5, Resources.Str_MediaType_Common_Canvas},
            {6, Resources.Str_MediaType_Common_PlanePaper},
            {9, Resources.Str_MediaType_Common_CAD},
            {254, Resources.Str_MediaType_Common_Others},
            {255, Resources.Str_MediaType_Common_UserCustomPaper}
        };

        /// <summary>
        /// Uses its own resource strings for every code except 255, and has no entries for 2 and 4,
        /// so those codes give null for this printer.
        /// </summary>
        public static readonly Dictionary<int, string> MediaTypesP110 = new Dictionary<int, string>
        {
            {1, Resources.Str_MediaType_Common_PhotoPaper_Nihonbashi},
            {3, Resources.Str_MediaType_Common_MattePaper_Nihonbashi},
            {5, Resources.Str_MediaType_Common_Canvas_Nihonbashi},
            {6, Resources.Str_MediaType_Common_PlanePaper_Nihonbashi},
            {9, Resources.Str_MediaType_Common_CAD_Nihonbashi},
            {254, Resources.Str_MediaType_Common_Others_Nihonbashi},
            {255, Resources.Str_MediaType_Common_UserCustomPaper}
        };

        /// <summary>
        /// Same codes and strings as MediaTypesP75.
        /// </summary>
        public static readonly Dictionary<int, string> MediaTypesP53 = new Dictionary<int, string>
        {
            {1, Resources.Str_MediaType_Common_PhotoPaper},
            {2, Resources.Str_MediaType_Common_ProofingPaper},
            {3, Resources.Str_MediaType_Common_MattePaper},
            {4, Resources.Str_MediaType_Common_FineArtPaper},
            {5, Resources.Str_MediaType_Common_Canvas},
            {6, Resources.Str_MediaType_Common_PlanePaper},
            {254, Resources.Str_MediaType_Common_Others},
            {255, Resources.Str_MediaType_Common_UserCustomPaper}
        };

        /// <summary>
        /// Same codes and strings as MediaTypesP75.
        /// </summary>
        public static readonly Dictionary<int, string> MediaTypesP205 = new Dictionary<int, string>
        {
            {1, Resources.Str_MediaType_Common_PhotoPaper},
            {2, Resources.Str_MediaType_Common_ProofingPaper},
            {3, Resources.Str_MediaType_Common_MattePaper},
            {4, Resources.Str_MediaType_Common_FineArtPaper},
            {5, Resources.Str_MediaType_Common_Canvas},
            {6, Resources.Str_MediaType_Common_PlanePaper},
            {254, Resources.Str_MediaType_Common_Others},
            {255, Resources.Str_MediaType_Common_UserCustomPaper}
        };

        #endregion

        #region member

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The as cast gives null when the first value is not an IEmxPrinter. The switch then
            // matches no case and the result is null.
            var printer = values[0] as IEmxPrinter;
            // Unboxing needs the second value to be a boxed int. A long, a string or an unset
            // binding value throws InvalidCastException, and an array with fewer than two values
            // throws before this line.
            var paperType = (int)values[1];

            string returnValue = null;

            // Type patterns match the runtime class. A printer of any other class leaves
            // returnValue null.
            switch (printer)
            {
                case EmxPrinterP75 _:
                    // TryGetValue sets returnValue to null when the code is absent. For example,
                    // code 9 with a P75 printer gives null.
                    MediaTypesP75.TryGetValue(paperType, out returnValue);
                    break;
                case EmxPrinterP900 _:
                    MediaTypesP900.TryGetValue(paperType, out returnValue);
                    break;
                case EmxPrinterP85 _:
                    MediaTypesP85.TryGetValue(paperType, out returnValue);
                    break;
                case EmxPrinterP110 _:
                    MediaTypesP110.TryGetValue(paperType, out returnValue);
                    break;
                case EmxPrinterP53 _:
                    MediaTypesP53.TryGetValue(paperType, out returnValue);
                    break;
                case EmxPrinterP205 _:
                    MediaTypesP205.TryGetValue(paperType, out returnValue);
                    break;
            }

            // When nothing matched, the binding target receives null rather than a fallback
            // string.
            return returnValue;
        }

        // うしろは変換もどし。使わないので実装しない。
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
        #endregion

        #region static
        #endregion

        #endregion

        #region internal

        #region constructor

        #endregion

        #region member

        #endregion

        #region static
        #endregion

        #endregion

        #region private

        #region constructor

        #endregion

        #region member

        #endregion

        #region static

        #endregion

        #endregion
    }
}
