/*
 * Carries the options for printing solution text: fonts, notation, whether pieces appear as font
 * figurines or as images, and a cache of piece images. The constructor runs the caller's options,
 * replaces Default or None notation with DefaultPrint, and builds a notation map only when images
 * are used. SetFonts then picks the piece image size from the regular font and clears the cached
 * images and the symbol mapping. SetSymbolsMapping and GetImage therefore have to come after
 * SetFonts.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using IXVIRO.Models.Enums;
using MMProblem;
using MMUtil.Helpers.Strings;

namespace IXVIRO.Common.Print;

public class PrintDto
{
    private MNotationMap _notationMap;
    private PieceSize _pieceSize;

    private PrintDto()
    {
    }

    public PrintDto(Action<PrintDto> options) : this()
    {
        // The options run before the notation fix-up and the map lookup, so both of those see the
        // caller's choices.
        options(this);

        if (Notation is ENotation.Default or ENotation.None)
        {
            Notation = ENotation.DefaultPrint;
        }

        // FontFigurines defaults to true, so the map is built only when a caller passes
        // WithFontFigurines(false).
        if (FontFigurines)
        {
            _notationMap = null;
            return;
        }

        NotationEnum imageNotation = WC.ImageNotations[Notation];
        _notationMap = MNotationMap.From(imageNotation);
    }

    public Font BoldedFont { get; private set; }
    public bool ConvertN2S { get; private set; }
    public bool DrawBoxes { get; set; }

    public bool FontFigurines { get; private set; } = true;

    public Font RegularFont { get; set; }
    public StringsPairList SymbolsMapping { get; private set; }

    public ENotation Notation { get; private set; } = ENotation.Default;

    public bool ShowFigurines { get; private set; } = true;

    private Dictionary<MPieceID, Bitmap> _images = new();

    public void SetFonts(FontItemList solFonts)
    {
        RegularFont = solFonts[EFontID.SolutionRegular].Font;
        BoldedFont = solFonts[EFontID.SolutionBold].Font;
        SymbolsMapping = null;
        _images = new Dictionary<MPieceID, Bitmap>();

        var ff = RegularFont.FontFamily;
        FontStyle fs = RegularFont.Style;
        int emHeight = ff.GetEmHeight(fs);
        // The font's ascent is scaled to the font size. For example, with ascent 1854, em 2048
        // and size 32, (1854 * 32) / 2048 = 28.
        int cellAscent = (int)(ff.GetCellAscent(fs) * RegularFont.Size / emHeight);

        // The first threshold that cellAscent exceeds sets the size: 65 or more is Largest, 47 to
        // 64 is Medium2, 37 to 46 is Medium and 30 to 36 is Small. A value of 29 or less leaves
        // None, as with the 28 in the example above.
        _pieceSize = PieceSize.None;
        if (cellAscent > 64)
        {
            _pieceSize = PieceSize.Largest;
            return;
        }

        if (cellAscent > 46)
        {
            _pieceSize = PieceSize.Medium2;
            return;
        }

        if (cellAscent > 36)
        {
            _pieceSize = PieceSize.Medium;
            return;
        }

        if (cellAscent > 29)
        {
            _pieceSize = PieceSize.Small;
        }
    }

    /// <summary>
    /// Maps each piece letter, as the user's notation writes it, to a shape ID. The six standard
    /// pieces map to their "0" shapes, and each fairy piece's English notation maps to its ShapeID.
    /// </summary>
    public void SetSymbolsMapping(MFairyPieceList fairyPieces)
    {
        // _notationMap exists only when FontFigurines is false, so this guard also stops the
        // lookups below from reaching a null map.
        if (FontFigurines)
        {
            throw new Exception("[EX-C2DF5FC6] This method should not be invoked when font figurines are printed!");
        }

        var defMapping = new List<StringsPair>() {
            new("P", "P0"),
            new("S", "S0"),
            new("B", "B0"),
            new("R", "R0"),
            new("Q", "Q0"),
            new("K", "K0")
        };

        foreach (var fairyPiece in fairyPieces.Items)
        {
            defMapping.Add(new(fairyPiece.EnglishNotation, fairyPiece.ShapeID));
        }

        SymbolsMapping = new StringsPairList();
        // English notation keeps the letters unchanged; any other notation translates each key
        // through GetUserSymbol.
        if (_notationMap.FromNotation == NotationEnum.EN)
        {
            foreach (var item in defMapping)
            {
                SymbolsMapping.Add(item.Key, item.Value);
            }
        }
        else
        {
            foreach (var item in defMapping)
            {
                SymbolsMapping.Add(_notationMap.GetUserSymbol(item.Key), item.Value);
            }
        }
    }

    /// <summary>
    /// Images are cached per piece at the size chosen by the last SetFonts call. SetFonts clears
    /// this cache, so images of different sizes are never mixed.
    /// </summary>
    public Bitmap GetImage(MPieceID pieceID)
    {
        if (_images.Keys.Contains(pieceID))
        {
            return _images[pieceID];
        }

        Bitmap img = MUtil.Pieces[pieceID, _pieceSize];
        _images.Add(pieceID, img);
        return img;
    }

    public PrintDto WithDrawBoxes(bool draw = true)
    {
        DrawBoxes = draw;
        return this;
    }

    public PrintDto WithBoldedFont(Font font)
    {
        BoldedFont = font;
        return this;
    }

    public PrintDto WithConvertN2S(bool convertN2S = true)
    {
        ConvertN2S = convertN2S;
        return this;
    }

    public PrintDto WithFontFigurines(bool fontFigurines = true)
    {
        FontFigurines = fontFigurines;
        return this;
    }

    public PrintDto WithNotation(ENotation notation)
    {
        Notation = notation;
        return this;
    }

    public PrintDto WithShowFigurines(bool showFigurines = true)
    {
        ShowFigurines = showFigurines;
        return this;
    }
}
