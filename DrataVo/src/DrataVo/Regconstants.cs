namespace DrataVo
{
    /// <summary>
    /// The resource locales the registry's ResourceLocale value may hold (Windows LCIDs).
    /// </summary>
    public enum Regconstants
    {
        NST_LANGUAGE_EN_US = 0x0409,
        NST_LANGUAGE_EN_GB = 0x0809,
        NST_LANGUAGE_DE_DE = 0x0407,
        NST_LANGUAGE_ES_ES = 0x0C0A,
        NST_LANGUAGE_FR_FR = 0x040C,
        NST_LANGUAGE_IT_IT = 0x0410,
        NST_LANGUAGE_NL_NL = 0x0413,
        NST_LANGUAGE_SV_SE = 0x041D,
        NST_LANGUAGE_JA_JP = 0x0411,
        NST_LANGUAGE_RU_RU = 0x0419,
        NST_LANGUAGE_ZH_CN = 0x0804,
        NST_LANGUAGE_ZH_TW = 0x0404
    }
}
