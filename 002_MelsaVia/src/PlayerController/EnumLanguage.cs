/*
 * Lists four languages, each member named as written in that language itself.
 */
using MelsaVia.PlayerController;

namespace MelsaVia.PlayerController
{
    public enum EnumLanguage
    {
        日本語,
        FRANCAIS,
        ENGLISH,
        中文简体
    }
}
