/*
 * Collects the inputs for printing a round's diagrams: parent document, graphics, flags, round
 * info, print area, fonts, settings and round number. Unlike DrawDiagramDto, the constructor only
 * runs the builder, so callers must call Validate themselves to get the missing-value checks.
 */
#region Using directives

using System;
using System.Drawing;
using MMProblem;
using EPrintFlags = IXVIRO.Models.Enums.EPrintFlags;

#endregion

namespace IXVIRO.Common.Print;

public class PrintParamsDto
{
    /// <summary>
    /// Records whether WithPrintFlags was called. The default value, EPrintFlags.None, is a
    /// legitimate setting, so the flags value alone cannot show that it is missing.
    /// </summary>
    private bool _printFlagsEntered = false;

    public PrintParamsDto(Action<PrintParamsDto> builder)
    {
        builder(this);
    }

    public PrintDiagrams Parent { get; private set; }
    public Graphics G { get; private set; }
    public EPrintFlags PrintFlags { get; private set; }
    public IXVIRO.Models.DB.Rounds.MRoundInfo RoundInfo { get; private set; }
    public RectangleF PrintArea { get; private set; } = RectangleF.Empty;
    public FontMatrix Fonts { get; private set; }
    /// <summary>
    /// -1 marks an unset round, and Validate rejects it. The public setter lets callers change the
    /// round after construction.
    /// </summary>
    public int CurrentRound { get; set; } = -1;
    public IXVIRO.Models.ConfigData.Print.PrintSettings PS { get; private set; }

    public void Validate()
    {
        if (Parent == null)
        {
            throw new Exception("[EX-292A334B] Missing 'Parent'!");
        }

        if (G == null)
        {
            throw new Exception("[EX-9C23D5A0] Missing 'G'!");
        }

        if (!_printFlagsEntered)
        {
            throw new Exception("[EX-E01FB951] Missing 'PrintFlags'");
        }

        if (RoundInfo == null)
        {
            throw new Exception("[EX-8B3A8F99] Missing 'RoundInfo'");
        }

        // An area with zero or negative width or height counts as missing.
        if (PrintArea.IsEmpty)
        {
            throw new Exception("[EX-3922DBA8] Missing 'PrintArea'");
        }

        if (Fonts == null)
        {
            throw new Exception("[EX-CA3FB0FE] Missing 'FontMatrix'");
        }

        if (PS == null)
        {
            throw new Exception("[EX-EF607AE3] Missing 'PS'!");
        }

        if (CurrentRound == -1)
        {
            throw new Exception("[EX-DEC773DC] Missing 'CurrentRound'!");
        }
    }

    public PrintParamsDto WithCurrentRound(int currentRound)
    {
        CurrentRound = currentRound;
        return this;
    }

    public PrintParamsDto WithParent(PrintDiagrams parent)
    {
        Parent = parent;
        return this;
    }

    public PrintParamsDto WithGraphics(Graphics g)
    {
        G = g;
        return this;
    }

    public PrintParamsDto WithPrintFlags(EPrintFlags flags)
    {
        PrintFlags = flags;
        _printFlagsEntered = true;
        return this;
    }

    public PrintParamsDto WithRoundInfo(IXVIRO.Models.DB.Rounds.MRoundInfo roundInfo)
    {
        RoundInfo = roundInfo;
        return this;
    }

    public PrintParamsDto WithPrintArea(RectangleF area)
    {
        PrintArea = area;
        return this;
    }

    public PrintParamsDto WithFonts(FontMatrix fonts)
    {
        Fonts = fonts;
        return this;
    }

    public PrintParamsDto WithPrintSettings(IXVIRO.Models.ConfigData.Print.PrintSettings ps)
    {
        PS = ps;
        return this;
    }
}
