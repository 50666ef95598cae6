/*
 * Names five OCR layout modes; numbering starts at 1, so the members take values 1 through 5.
 */
using FREngine;

namespace DrataVo.PInvoke_Native
{
    public enum SD_OCR_LAYOUT
    {
        SD_OCRLAYOUT_DEFAULT = 1,
        SD_OCRLAYOUT_SIGCOL_NOTABLE,
        SD_OCRLAYOUT_MULTCOL_NOTABLE,
        SD_OCRLAYOUT_TEXT_TABLE,
        SD_OCRLAYOUT_SPREADSHEET
    }
}
