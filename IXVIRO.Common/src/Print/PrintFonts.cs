/*
 * Builds the fonts used for printing. FontItem.Create picks a family by index and a point size
 * from a ten-step table, offset by the font's role and made bold for most roles, and records the
 * font's line height on the given Graphics. FontItemList holds these items for lookup by ID.
 * FontMatrix prebuilds a full list for each of the three families at four size steps.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using IXVIRO.Models.Enums;

namespace IXVIRO.Common.Print;

public class FontItem
{
    #region Construction

    public FontItem()
    {
    }

    #endregion
    public EFontID ID { get; set; }
    public Font Font { get; set; }
    public float Height { get; set; }
    public static readonly string[] Names = new[] { "Bahnschrift Light Condensed", "Arial Narrow", "Times New Roman" };

    public static FontItem Create(Graphics g, EFontID id, int fontIndex, int fontSize)
    {
        string fontName = Names[fontIndex];
        // The size index is a role offset plus fontSize. With fontSize from 0 to 3, as FontMatrix
        // passes, the largest index is 6 + 3 = 9, so NumberNormal at step 3 gets 18. IDs not
        // listed below keep size 8.
        var sizes = new[] { 8F, 9F, 10F, 11F, 12F, 13F, 14F, 15F, 16F, 18F };
        float fontSz = sizes[0];
        switch (id)
        {
            case EFontID.NumberNormal:
                fontSz = sizes[6 + fontSize];
                break;
            case EFontID.DiagramRegular:
            case EFontID.DiagramBold:
                fontSz = sizes[1 + fontSize];
                break;
            case EFontID.SolutionRegular:
            case EFontID.SolutionBold:
                fontSz = sizes[fontSize];
                break;
            case EFontID.FiguresNormalM:
                fontSz = sizes[3 + fontSize];
                break;
            case EFontID.Round:
                fontSz = sizes[5 + fontSize];
                break;
        }

        var fontStyle = FontStyle.Regular;
        switch (id)
        {
            case EFontID.NumberNormal:
            case EFontID.FiguresNormalM:
            case EFontID.SolutionBold:
            case EFontID.DiagramBold:
            case EFontID.Round:
                fontStyle = FontStyle.Bold;
                break;
        }

        var font = new Font(fontName, fontSz, fontStyle);
        var fontItem = new FontItem
        {
            ID = id,
            Font = font,
            Height = font.GetHeight(g)
        };
        return fontItem;
    }
}

public class FontItemList
{
    #region Construction

    public FontItemList()
    {
        mItems = new List<FontItem>();
    }

    public void Add(FontItem font)
    {
        mItems.Add(font);
    }

    #endregion

    private readonly List<FontItem> mItems;

    public FontItem this[EFontID id]
    {
        // First throws InvalidOperationException when the ID is absent, which happens for a list
        // built with only some IDs, such as one from CreateSolutionFonts.
        get { return mItems.First(x => x.ID == id); }
    }

    public static FontItemList CreateSolutionFonts(Graphics g, int fontIndex, int emSize)
    {
        var usage = new List<EFontID> { EFontID.SolutionRegular, EFontID.SolutionBold };
        return Create(g, fontIndex, emSize, usage);
    }

    public static FontItemList Create(Graphics g, int fontIndex, int emSize, List<EFontID> fontIDs = null)
    {
        // A null list means every EFontID value, giving one item per ID.
        if (fontIDs == null)
        {
            fontIDs = Enum.GetValues(typeof(EFontID)).Cast<EFontID>().ToList();
        }

        var fontList = new FontItemList();
        foreach (var id in fontIDs)
        {
            fontList.Add(FontItem.Create(g, id, fontIndex, emSize));
        }

        return fontList;
    }
}

public class FontMatrix
{
    public FontMatrix(Graphics g)
    {
        //Create a matrix of fonts: every font family in 4 sizes
        mMatrix = new FontItemList[FontItem.Names.Length, 4];
        // The first index is the family (0 to 2, matching Names); the second is the size step,
        // passed to FontItem.Create as fontSize.
        for (int fontWidth = 0; fontWidth < FontItem.Names.Length; fontWidth++)
        {
            for (int size = 0; size < 4; size++)
            {
                mMatrix[fontWidth, size] = FontItemList.Create(g, fontWidth, size);
            }
        }
    }

    private readonly FontItemList[,] mMatrix;

    public FontItemList this[int fontWidth, int size]
    {
        get { return mMatrix[fontWidth, size]; }
    }

    public FontItem this[int fontWidth, int size, EFontID id]
    {
        get { return mMatrix[fontWidth, size][id]; }
    }
}
