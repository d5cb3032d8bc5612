namespace IXVIRO.Common.Notation
{
    #region Enums

    /// <summary>
    /// Counts the notations found: none, exactly one, or more than one.
    /// </summary>
    public enum EDetectedNotationsStatus
    {
        None,
        Single,
        Multiple
    }

    public enum EDetectedSymbolsStatus
    {
        None,
        Invalid,
        Mixed,
        Valid
    }

    /// <summary>
    /// Each letter pairs a notation detection outcome with a symbol detection outcome; SUCCEEDED
    /// stands apart from these.
    /// </summary>
    public enum EScenario
    {
        A,          // no detected noatation, but a symbol has been detected -> it means invalid symbol
        B,          // single detected existing ond and symbol
        C,          // multiple detected notation && invalid symbol
        D,          // multiple detected notation && no symbol
        E,          // multiple detected notation && valid symbol
        F,          // multiple detected notation && mixed symbol
        SUCCEEDED   // good one !!
    }

    #endregion Enums
}
