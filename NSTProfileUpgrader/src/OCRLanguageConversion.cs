/*
 * Resolves numeric OCR language IDs to resource-name strings using one static lookup table.
 * GetResLangNames splits a semicolon-separated list of IDs, passes each through
 * GetResLangNameFromLangID, and joins the resulting names with commas. Both methods scan
 * g_languageTbl linearly from start to end, bounded by OCRLangSize, which is taken from the
 * table's length when the type is initialised. An error inside either method's loop is caught and
 * sent to Logger.WriteLog, and the method then returns whatever string it had built up to that
 * point.
 */
using System;
using LogUtility;

namespace NSTProfileUpgrader
{
    class OCRLanguageConversion
    {
        /// <summary>
        /// One table row: the numeric id that callers pass in, the resource name that lookups
        /// return, a readable language name and a boolean flag.
        /// </summary>
        public struct OCR_LANG_TBL
        {
            /// <summary>
            /// Resource name such as "LANG_ENG"; this is the value both lookup methods hand back,
            /// and it is the only field they return.
            /// </summary>
            public string ReslanguageID;
            public bool state;
            /// <summary>
            /// Numeric key compared for equality against the LangID argument; rows in g_languageTbl
            /// use the consecutive range 3000 to 3197.
            /// </summary>
            public int id;
            /// <summary>
            /// Readable name; lookups here match on id and return ReslanguageID instead, and this
            /// name is not unique, since four rows share "Lappish".
            /// </summary>
            public string OCRLangName;

            /// <summary>
            /// Arguments arrive as id, resource name, readable name, which is not the order the
            /// fields are declared in, so a new row must follow this parameter order; state always
            /// starts as false.
            /// </summary>
            public OCR_LANG_TBL(int id, string resIDName, string Ocrlangname)
            {
                this.state = false;
                this.id = id;
                this.ReslanguageID = resIDName;
                this.OCRLangName = Ocrlangname;
            }
        }
        /// <summary>
        /// Holds 198 rows with ids running 3000 through 3197 in steps of one, each paired with its
        /// own resource name. Besides natural languages, rows cover programming languages, digits,
        /// chemistry and character sets such as CMC7 and E13B, and all of them are looked up the
        /// same way.
        /// </summary>
        public static OCR_LANG_TBL[] g_languageTbl = {
	      new OCR_LANG_TBL(3000,"LANG_ENG", "English"),
	      new OCR_LANG_TBL(3001,"LANG_GER","German"),
	      new OCR_LANG_TBL(3002,"LANG_FRE","French"),
	      new OCR_LANG_TBL(3003,"LANG_DUT","Dutch"),
	      new OCR_LANG_TBL(3004,"LANG_NOR", "Norwegian"),
	      new OCR_LANG_TBL(3005,"LANG_SWE", "Swedish"),
	      new OCR_LANG_TBL(3006,"LANG_FIN", "Finnish"),
	      new OCR_LANG_TBL(3007,"LANG_DAN", "Danish"),
	      new OCR_LANG_TBL(3008,"LANG_ICE", "Icelandic"),
	      new OCR_LANG_TBL(3009,"LANG_POR", "PortugueseStandard"),
	      new OCR_LANG_TBL(3010,"LANG_SPA", "Spanish"),
	      new OCR_LANG_TBL(3011,"LANG_CAT", "Catalan"),
	      new OCR_LANG_TBL(3012,"LANG_GAL", "Galician"),
	      new OCR_LANG_TBL(3013,"LANG_ITA", "Italian"),
	      new OCR_LANG_TBL(3014,"LANG_MAL", "Maltese"),
	      new OCR_LANG_TBL(3015,"LANG_GRE", "Greek"),
	      new OCR_LANG_TBL(3016,"LANG_POL", "Polish"),
	      new OCR_LANG_TBL(3017,"LANG_CZH", "Czech"),
	      new OCR_LANG_TBL(3018,"LANG_SLK", "Slovak"),
	      new OCR_LANG_TBL(3019,"LANG_HUN", "Hungarian"),
	      new OCR_LANG_TBL(3020,"LANG_SLN", "Slovenian"),
	      new OCR_LANG_TBL(3021,"LANG_CRO", "Croatian"),
	      new OCR_LANG_TBL(3022,"LANG_ROM", "Romanian"),
	      new OCR_LANG_TBL(3023,"LANG_ALB", "Albanian"),
	      new OCR_LANG_TBL(3024,"LANG_TUR", "Turkish"),
	      new OCR_LANG_TBL(3025,"LANG_EST", "Estonian"),
	      new OCR_LANG_TBL(3026,"LANG_LAT", "Latvian"),
	      new OCR_LANG_TBL(3027,"LANG_LIT", "Lithuanian"),
	      new OCR_LANG_TBL(3028,"LANG_ESP", "Esperanto"),
	      new OCR_LANG_TBL(3029,"LANG_SRL", "SerbianLatin"),
	      new OCR_LANG_TBL(3030,"LANG_SRB", "SerbianCyrillic"),
	      new OCR_LANG_TBL(3031,"LANG_MAC", "Macedonian"),
	      new OCR_LANG_TBL(3032,"LANG_MOL", "RomanianMoldavia"),
	      new OCR_LANG_TBL(3033,"LANG_BUL", "Bulgarian"),
	      new OCR_LANG_TBL(3034,"LANG_BEL", "Belarusian"),
	      new OCR_LANG_TBL(3035,"LANG_UKR", "Ukrainian"),
	      new OCR_LANG_TBL(3036,"LANG_RUS", "Russian"),
	      new OCR_LANG_TBL(3037,"LANG_CHE", "Chechen"),
	      new OCR_LANG_TBL(3038,"LANG_KAB", "Kabardian"),
	      new OCR_LANG_TBL(3039,"LANG_AFR", "Afrikaans"),
	      new OCR_LANG_TBL(3040,"LANG_AYM", "Aymara"),
	      new OCR_LANG_TBL(3041,"LANG_BAS", "Basque"),
	      new OCR_LANG_TBL(3042,"LANG_BEM", "Bemba"),
	      new OCR_LANG_TBL(3043,"LANG_BLA", "Blackfoot"),
	      new OCR_LANG_TBL(3044,"LANG_BRE", "Breton"),
	      new OCR_LANG_TBL(3045,"LANG_BRA","PortugueseBrazilian"),
	      new OCR_LANG_TBL(3046,"LANG_BUG", "Bugotu"),
	      new OCR_LANG_TBL(3047,"LANG_CHA", "Chamorro"),
	      new OCR_LANG_TBL(3048,"LANG_CHU", "Tswana"),
	      new OCR_LANG_TBL(3049,"LANG_COR", "Corsican"),
	      new OCR_LANG_TBL(3050,"LANG_CRW", "Crow"),
	      new OCR_LANG_TBL(3051,"LANG_ESK", "EskimoCyrillic"),
	      new OCR_LANG_TBL(3052,"LANG_FAR", "Faeroese"),
	      new OCR_LANG_TBL(3053,"LANG_FIJ", "Fijian"),
	      new OCR_LANG_TBL(3054,"LANG_FRI", "Frisian"),
	      new OCR_LANG_TBL(3055,"LANG_FRU", "Friulian"),
	      new OCR_LANG_TBL(3056,"LANG_GLI", "Irish"),
	      new OCR_LANG_TBL(3057,"LANG_GLS", "GaelicScottish"),
	      new OCR_LANG_TBL(3058,"LANG_GAN", "Ganda"),
	      new OCR_LANG_TBL(3059,"LANG_GUA", "Guarani"),
	      new OCR_LANG_TBL(3060,"LANG_HAN", "Hani"),
	      new OCR_LANG_TBL(3061,"LANG_HAW", "Hawaiian"),
	      new OCR_LANG_TBL(3062,"LANG_IDO", "Ido"),
	      new OCR_LANG_TBL(3063,"LANG_IND", "Indonesian"),
	      new OCR_LANG_TBL(3064,"LANG_INT", "Interlingua"),
	      new OCR_LANG_TBL(3065,"LANG_KAS", "Kasub"),
	      new OCR_LANG_TBL(3066,"LANG_KAW", "Kawa"),
	      new OCR_LANG_TBL(3067,"LANG_KIK", "Kikuyu"),
	      new OCR_LANG_TBL(3068,"LANG_KON", "Kongo"),
	      new OCR_LANG_TBL(3069,"LANG_KPE", "Kpelle"),
	      new OCR_LANG_TBL(3070,"LANG_KUR", "Kurdish"),
	      new OCR_LANG_TBL(3071,"LANG_LTN", "Latin"),
	      new OCR_LANG_TBL(3072,"LANG_LUB", "Luba"),
	      new OCR_LANG_TBL(3073,"LANG_LUX", "GermanLuxembourg"),
	      new OCR_LANG_TBL(3074,"LANG_MLG", "Malagasy"),
	      new OCR_LANG_TBL(3075,"LANG_MLY", "Malay"),
	      new OCR_LANG_TBL(3076,"LANG_MLN", "Malinke"),
	      new OCR_LANG_TBL(3077,"LANG_MAO", "Maori"),
	      new OCR_LANG_TBL(3078,"LANG_MAY", "Maya"),
	      new OCR_LANG_TBL(3079,"LANG_MIA", "Miao"),
	      new OCR_LANG_TBL(3080,"LANG_MIN", "Minankabaw"),
	      new OCR_LANG_TBL(3081,"LANG_MOH", "Mohawk"),
	      new OCR_LANG_TBL(3082,"LANG_NAH", "Nahuatl"),
	      new OCR_LANG_TBL(3083,"LANG_NYA", "Nyanja"),
	      new OCR_LANG_TBL(3084,"LANG_OCC", "Occidental"),
	      new OCR_LANG_TBL(3085,"LANG_OJI", "Ojibway"),
	      new OCR_LANG_TBL(3086,"LANG_PAP", "Papiamento"),
	      new OCR_LANG_TBL(3087,"LANG_PID", "PidginEnglish"),
	      new OCR_LANG_TBL(3088,"LANG_PRO", "Provencal"),
	      new OCR_LANG_TBL(3089,"LANG_QUE", "Quechua"),
	      new OCR_LANG_TBL(3090,"LANG_RHA", "RhaetoRomanic"),
	      new OCR_LANG_TBL(3091,"LANG_ROY", "Romany"),
	      new OCR_LANG_TBL(3092,"LANG_RUA", "Ruanda"),
	      new OCR_LANG_TBL(3093,"LANG_RUN", "Rundi"),
	      new OCR_LANG_TBL(3094,"LANG_SAM", "Samoan"),
	      new OCR_LANG_TBL(3095,"LANG_SAR", "Nosupport"),
	      new OCR_LANG_TBL(3096,"LANG_SHO", "Shona"),
	      new OCR_LANG_TBL(3097,"LANG_SIO", "Sioux"),
	      new OCR_LANG_TBL(3098,"LANG_SMI", "Lappish"),
	      new OCR_LANG_TBL(3099,"LANG_SML", "Lappish"),
	      new OCR_LANG_TBL(3100,"LANG_SMN", "Lappish"),
	      new OCR_LANG_TBL(3101,"LANG_SMS", "Lappish"),
	      new OCR_LANG_TBL(3102,"LANG_SOM", "Somali"),
	      new OCR_LANG_TBL(3103,"LANG_SOT", "Sotho"),
	      new OCR_LANG_TBL(3104,"LANG_SUN", "Sunda"),
	      new OCR_LANG_TBL(3105,"LANG_SWA", "Swahili"),
	      new OCR_LANG_TBL(3106,"LANG_SWZ", "Swazi"),
	      new OCR_LANG_TBL(3107,"LANG_TAG", "Tagalog"),
	      new OCR_LANG_TBL(3108,"LANG_TAH", "Tahitian"),
	      new OCR_LANG_TBL(3109,"LANG_TIN", "Tinpo"),
	      new OCR_LANG_TBL(3110,"LANG_TON", "Tongan"),
	      new OCR_LANG_TBL(3111,"LANG_TUN", "Tun"),
	      new OCR_LANG_TBL(3112,"LANG_VIS", "Visayan"),
	      new OCR_LANG_TBL(3113,"LANG_WEL", "Welsh"),
	      new OCR_LANG_TBL(3114,"LANG_WEN", "Sorbian"),
	      new OCR_LANG_TBL(3115,"LANG_WOL", "Wolof"),
	      new OCR_LANG_TBL(3116,"LANG_XHO", "Xhosa"),
	      new OCR_LANG_TBL(3117,"LANG_ZAP", "Zapotec"),
	      new OCR_LANG_TBL(3118,"LANG_ZUL", "Zulu"),
	      new OCR_LANG_TBL(3119,"LANG_JPN", "Japanese"),
	      new OCR_LANG_TBL(3120,"LANG_CHS", "ChinesePRC"),
	      new OCR_LANG_TBL(3121,"LANG_CHT", "ChineseTaiwan"),
	      new OCR_LANG_TBL(3122,"LANG_KRN", "Korean"),
	      new OCR_LANG_TBL(3123,"LANG_ABK", "Abkhaz"),
	      new OCR_LANG_TBL(3124,"LANG_ADY", "Adyghe"),
	      new OCR_LANG_TBL(3125,"LANG_AGL", "Agul"),
	      new OCR_LANG_TBL(3126,"LANG_ALT", "Altaic"),
	      new OCR_LANG_TBL(3127,"LANG_ARE", "ArmenianEastern"),
	      new OCR_LANG_TBL(3128,"LANG_ARG", "ArmenianGrabar"),
	      new OCR_LANG_TBL(3129,"LANG_ARW", "ArmenianWestern"),
	      new OCR_LANG_TBL(3130,"LANG_AVA", "Awar"),
	      new OCR_LANG_TBL(3131,"LANG_AZC", "AzeriCyrillic"),
	      new OCR_LANG_TBL(3132,"LANG_AZL", "AzeriLatin"),
	      new OCR_LANG_TBL(3133,"LANG_BAK", "Bashkir"),
	      new OCR_LANG_TBL(3134,"LANG_BSC", "Basic"),
	      new OCR_LANG_TBL(3135,"LANG_BUA", "Buryat"),
	      new OCR_LANG_TBL(3136,"LANG_CPP", "C++"),
	      new OCR_LANG_TBL(3137,"LANG_SCF", "Chemistry"),
	      new OCR_LANG_TBL(3138,"LANG_CKC", "Chukcha"),
	      new OCR_LANG_TBL(3139,"LANG_CHV", "Chuvash"),
	      new OCR_LANG_TBL(3140,"LANG_CBL", "Cobol"),
	      new OCR_LANG_TBL(3141,"LANG_CRH", "CrimeanTatar"),
	      new OCR_LANG_TBL(3142,"LANG_DAR", "Dargwa"),
	      new OCR_LANG_TBL(3143,"LANG_NMB", "Digits"),
	      new OCR_LANG_TBL(3144,"LANG_DGN", "Dungan"),
	      new OCR_LANG_TBL(3145,"LANG_DUB", "DutchBelgian"),
	      new OCR_LANG_TBL(3146,"LANG_ESL", "EskimoLatin"),
	      new OCR_LANG_TBL(3147,"LANG_EVN", "Even"),
	      new OCR_LANG_TBL(3148,"LANG_EVK", "Evenki"),
	      new OCR_LANG_TBL(3149,"LANG_FTR", "Fortran"),
	      new OCR_LANG_TBL(3150,"LANG_GGZ", "Gagauz"),
	      new OCR_LANG_TBL(3151,"LANG_GEN", "GermanNewSpelling"),
	      new OCR_LANG_TBL(3152,"LANG_HAU", "Hausa"),
	      new OCR_LANG_TBL(3153,"LANG_INH", "Ingush"),
	      new OCR_LANG_TBL(3154,"LANG_JVA", "Java"),
	      new OCR_LANG_TBL(3155,"LANG_KMK", "Kalmyk"),
	      new OCR_LANG_TBL(3156,"LANG_KRC", "KarachayBalkar"),
	      new OCR_LANG_TBL(3157,"LANG_KAA", "Karakalpak"),
	      new OCR_LANG_TBL(3158,"LANG_KAZ", "Kazakh"),
	      new OCR_LANG_TBL(3159,"LANG_KKS", "Khakas"),
	      new OCR_LANG_TBL(3160,"LANG_KHT", "Khanty"),
	      new OCR_LANG_TBL(3161,"LANG_KIR", "Kirgiz"),
	      new OCR_LANG_TBL(3162,"LANG_KOH", "KoreanHangul"),
	      new OCR_LANG_TBL(3163,"LANG_KYK", "Koryak"),
	      new OCR_LANG_TBL(3164,"LANG_KUM", "Kumyk"),
	      new OCR_LANG_TBL(3165,"LANG_LAK", "Lak"),
	      new OCR_LANG_TBL(3166,"LANG_LEZ", "Lezgin"),
	      new OCR_LANG_TBL(3167,"LANG_MSI", "Mansi"),
	      new OCR_LANG_TBL(3168,"LANG_CHM", "Mari"),
	      new OCR_LANG_TBL(3169,"LANG_MON", "Mongol"),
	      new OCR_LANG_TBL(3170,"LANG_MDV", "Mordvin"),
	      new OCR_LANG_TBL(3171,"LANG_NNT", "Nenets"),
	      new OCR_LANG_TBL(3172,"LANG_NVH", "Nivkh"),
	      new OCR_LANG_TBL(3173,"LANG_NOG", "Nogay"),
	      new OCR_LANG_TBL(3174,"LANG_NOB", "NorwegianBokmal"),
	      new OCR_LANG_TBL(3175,"LANG_NNO", "NorwegianNynorsk"),
	      new OCR_LANG_TBL(3176,"LANG_OSS", "Ossetic"),
	      new OCR_LANG_TBL(3177,"LANG_PSC", "Pascal"),
	      new OCR_LANG_TBL(3178,"LANG_RUO", "RussianOldSpelling"),
	      new OCR_LANG_TBL(3179,"LANG_RUW", "RussianWithAccent"),
	      new OCR_LANG_TBL(3180,"LANG_SEL", "Selkup"),
	      new OCR_LANG_TBL(3181,"LANG_TBS", "Tabassaran"),
	      new OCR_LANG_TBL(3182,"LANG_TGK", "Tajik"),
	      new OCR_LANG_TBL(3183,"LANG_TAT", "Tatar"),
	      new OCR_LANG_TBL(3184,"LANG_TUC", "Turkmen"),
	      new OCR_LANG_TBL(3185,"LANG_TUL", "TurkmenLatin"),
	      new OCR_LANG_TBL(3186,"LANG_TYV", "Tuvin"),
	      new OCR_LANG_TBL(3187,"LANG_UDM", "Udmurt"),
	      new OCR_LANG_TBL(3188,"LANG_UIC", "UighurCyrillic"),
	      new OCR_LANG_TBL(3189,"LANG_UIL", "UighurLatin"),
	      new OCR_LANG_TBL(3190,"LANG_UZC", "UzbekCyrillic"),
	      new OCR_LANG_TBL(3191,"LANG_UZL", "UzbekLatin"),
	      new OCR_LANG_TBL(3192,"LANG_SAH", "Yakut"),
	      new OCR_LANG_TBL(3193,"LANG_YID", "Yiddish"),
	      new OCR_LANG_TBL(3194,"LANG_CMC7", "CMC7"),
	      new OCR_LANG_TBL(3195,"LANG_E13B", "E13B"),
	      new OCR_LANG_TBL(3196,"LANG_OCRA", "OcrA"),
	      new OCR_LANG_TBL(3197,"LANG_OCRB", "OcrB")
	    };
        /// <summary>
        /// Evaluates to 198. It must stay declared after g_languageTbl: static field initialisers
        /// run in textual order, so placed above the table it would read a null array and type
        /// initialisation would fail.
        /// </summary>
        public static int OCRLangSize = g_languageTbl.Length;

        /// <summary>
        /// Returns the ReslanguageID of the row whose id equals LangID, or an empty string when no
        /// row matches; for example 3002 yields "LANG_FRE", while 2999 or 3198 yields "".
        /// </summary>
        public static string GetResLangNameFromLangID(int LangID)
        {
            string retStr = String.Empty;

            try
            {
                for (int count = 0; count < OCRLangSize; count++)
                {
                    int id = g_languageTbl[count].id;
                    if (id == LangID)
                    {
                        // The loop does not stop at the first hit, so every row is visited; if two
                        // rows ever shared an id, the later row's name would be returned.
                        retStr = g_languageTbl[count].ReslanguageID;
                    }
                }
            }
            catch (Exception ex)
            {
                // Only the exception message is logged; the method still returns retStr, which is
                // either empty or a name found before the failure.
                Logger.WriteLog(ex.Message, "GetResLangNameFromLangID()");
            }
            return retStr;
        }

        /// <summary>
        /// Converts a semicolon-separated ID list into a comma-separated list of resource names,
        /// keeping input order; for example "3000;3002;" becomes "LANG_ENG,LANG_FRE", with the
        /// empty piece after the trailing semicolon skipped.
        /// </summary>
        public static string GetResLangNames(string selectedlanguages)
        {
            char[] delim = { ';' };
            // The split runs before the try block, so a null argument raises
            // NullReferenceException to the caller instead of being logged.
            string[] langs = selectedlanguages.Split(delim);
            string retStr = String.Empty;

            try
            {
                for (int count = 0; count < langs.Length; count++)
                {
                    // Skips empty pieces produced by leading, trailing or doubled semicolons, so
                    // ";;3000" gives just "LANG_ENG".
                    if (langs[count].Length > 0)
                    {
                        // Convert.ToInt32 tolerates surrounding whitespace but throws on text such
                        // as "abc" or on values beyond int range; the catch below then ends the
                        // whole loop, so later IDs are dropped and only the names joined so far
                        // are returned.
                        int langid = Convert.ToInt32(langs[count]);
                        string resLangName = GetResLangNameFromLangID(langid);


                        // A comma goes before every name except when retStr is still empty.
                        // Because an unknown ID resolves to "", "3000;9999;3002" gives
                        // "LANG_ENG,,LANG_FRE", whereas a leading unknown leaves no mark:
                        // "9999;3000" gives "LANG_ENG".
                        if (retStr.Length > 0)
                            retStr += ",";
                        retStr += resLangName;
                    }
                }
            }
            catch (Exception ex)
            {
                // Logs the parse or conversion failure under this method's name; the partial
                // result built before it is still returned.
                Logger.WriteLog(ex.Message, "GetResLangNames()");
            }

            return retStr;
        }
    }
}
