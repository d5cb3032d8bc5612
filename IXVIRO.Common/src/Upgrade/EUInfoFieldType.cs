/*
 * Ushort-backed enum numbered from 1, so I07_MinVersion is 7 and zero names no member.
 */
namespace IXVIRO.Common.Upgrade
{
    #region Enums

    public enum EUInfoFieldType : ushort
    {
        I01_DataVersion = 1,
        I02_Items,
        I03_PeriodID,
        I04_StmbVersion,
        I05_StmxVersion,
        I06_Format,
        I07_MinVersion
    }

    #endregion Enums
}
