/*
 * Turns either a formatted cell string or a twin's list of board changes into an ordered list of
 * printable items (text runs and piece figurines), then measures and draws them on one line. The
 * string constructor runs a fluent chain in which each step returns this. A done flag, set by
 * CreateEmptyCell and passed on by ref and then by value, stops later steps once one of them has
 * produced the items. Both constructors end in Normalize, which merges neighbouring text of the
 * same colour and tags each item's position so text items can trim their edges. The stored
 * PrintDto supplies the fonts, options and symbol mapping, so measuring and printing both depend
 * on it.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

using IXVIRO.Models.ConfigData.Print;
using IXVIRO.Models.Enums;
using MMProblem;
using MMProblem.Helpers;
using MMProblem.Language;
using MMProblem.Twins;

namespace IXVIRO.Common.Print.PrintCellNS
{
    public class PrintCell
    {
        /// <summary>
        /// Colour for items built from a string cell; it is set from the parsed cell format and
        /// overridden to brown by a leading '@'.
        /// </summary>
        public Color ForeColor { get; set; } = Color.Black;

        /// <summary>
        /// Items are drawn left to right in this order, and MeasureSize sums their widths.
        /// </summary>
        public List<PrintCellItemBase> Items { get; set; } = new List<PrintCellItemBase>();

        #region technical element...
        /// <summary>
        /// Print options and fonts given at construction; every later build step, MeasureSize and
        /// Print read it.
        /// </summary>
        private PrintDto _dto;
        #endregion

        private PrintCell()
        {
            // reserve...
        }

        public PrintCell(PrintDto dto, string cellValue)
            : this()
        {
            _dto = dto;

            // builder
            ValidateOptions()
                .ParseValue(cellValue, out string val)
                .Replacements(ref val)
                .CreateEmptyCell(val, out bool done)
                .CreateSimpleTextCell(val, ref done)
                .CreateComplexCell(val, done);
        }

        /// <summary>
        /// Builds a cell describing a twin: the language prefix, then one group of items per
        /// change, with groups joined by a ' &amp; ' text. Normalize then merges adjacent texts, so
        /// the prefix and separators fuse with neighbouring text items.
        /// </summary>
        public PrintCell(PrintDto dto, LanguageInfo language, Twin twin)
            : this()
        {
            // start...
            _dto = dto;

            // prefix...
            var prefix = twin.GetPrefix(language);
            Items.Add(new PrintCellText(b => b.WithText(prefix)));

            var labelType = language.Notation.FileLabelType;

            // Suppresses the separator before the first change only.
            var first = true;

            foreach (var change in twin.Changes.Items)
            {
                // plus...
                if (!first)
                {
                    Items.Add(new PrintCellText(b => b.WithText(" & ")));
                }

                // change...
                switch (change.Type)
                {
                    // pozice...
                    case ChangeType.Position:
                        {
                            var addChange = (AddChange)change;
                            // Square label in the notation's file-label style, reused for both the
                            // replaced piece and the new piece.
                            var square = addChange.Square.ToString(labelType);

                            // Forsbergova značka...
                            if (addChange.IsForsbergTwin())
                            {
                                // The Forsberg form prints the old piece, the square, '=', then
                                // the new piece and the square, e.g. figurine, 'e4', '=',
                                // figurine, 'e4'; a plain addition prints '+' before the new piece
                                // instead.
                                Items.Add(new PrintCellFigurine(f => f.WithPiece(addChange.PreviousPiece)));
                                Items.Add(new PrintCellText(b => b.WithText(square)));
                                Items.Add(new PrintCellText(b => b.WithText("=")));
                            }
                            // přidání...
                            else
                            {
                                Items.Add(new PrintCellText(b => b.WithText("+")));
                            }

                            Items.Add(new PrintCellFigurine(f => f.WithPiece(addChange.Piece)));
                            Items.Add(new PrintCellText(b => b.WithText(square)));
                            break;
                        }

                    // rok, počet řešení, status...
                    case ChangeType.Caption:
                    case ChangeType.Solutions:
                    case ChangeType.Zermelo:
                    case ChangeType.Publish:
                    case ChangeType.No_Black_King:
                    case ChangeType.No_White_King:
                        {
                            // These change types supply their own localised text and need no
                            // figurine.
                            Items.Add(new PrintCellText(b => b.WithText(change.ToString(language))));
                            break;
                        }

                    // výměna...
                    case ChangeType.Exchange:
                        {
                            var exchangeChange = (ExchangeChange)change;

                            Items.Add(new PrintCellFigurine(f => f.WithPiece(exchangeChange.Piece1)));
                            var square1 = exchangeChange.Square1.ToString(labelType);
                            var square2 = exchangeChange.Square2.ToString(labelType);
                            // An exchange renders as piece1, 'square1⇔', piece2, 'square2'.
                            Items.Add(new PrintCellText(b => b.WithText(square1 + "⇔")));
                            Items.Add(new PrintCellFigurine(f => f.WithPiece(exchangeChange.Piece2)));
                            Items.Add(new PrintCellText(b => b.WithText(square2)));
                            break;
                        }

                    // tah...
                    case ChangeType.Move:
                        {
                            var moveChange = (MoveChange)change;

                            Items.Add(new PrintCellFigurine(f => f.WithPiece(moveChange.Piece)));
                            var fromSquare = moveChange.Square1.ToString(labelType);
                            var toSquare = moveChange.Square2.ToString(labelType);
                            // A move renders as the piece followed by a single text such as
                            // 'e2⇒e4'.
                            Items.Add(new PrintCellText(b => b.WithText(fromSquare + "⇒" + toSquare)));
                            break;
                        }

                    // vyjmutí...
                    case ChangeType.Remove:
                        {
                            var removeChange = (RemoveChange)change;

                            // A removal renders as '-', the piece, then the square.
                            Items.Add(new PrintCellText(b => b.WithText("-")));

                            Items.Add(new PrintCellFigurine(f => f.WithPiece(removeChange.Piece)));
                            var square = removeChange.Square.ToString(labelType);
                            Items.Add(new PrintCellText(b => b.WithText(square)));
                            break;
                        }

                    default:
                        {
                            // Any change type not handled above aborts construction instead of
                            // producing a partial cell.
                            throw new System.NotSupportedException(change.Type.ToString());
                        }
                }

                // no plus...
                first = false;
            }

            // Sets item positions after merging texts; the MeasureSize and Print methods of text
            // items depend on them.
            Normalize();
        }

        /// <summary>
        /// Selects BoldedFont over RegularFont for every item in MeasureSize and Print.
        /// </summary>
        public bool Bold { get; set; }

        public bool Any()
        {
            return Items.Any();
        }

        public bool IsEmpty()
        {
            return !Items.Any();
        }

        public void Add(PrintCellItemBase item)
        {
            Items.Add(item);
        }

        public SizeF MeasureSize(Graphics g)
        {
            var font = Bold ? _dto.BoldedFont : _dto.RegularFont;
            // The height is the font height alone and only item widths are summed, e.g. items 12,
            // 30 and 8 wide give a width of 50.
            var size = new SizeF(0, font.Height);

            foreach (var item in Items)
            {
                var subSize = item.MeasureSize(g, font);
                size.Width += subSize.Width;
            }

            return size;
        }

        public void Print(float left, float top, Graphics g)
        {
            // Each item advances this running x through its ref parameter, so the items are laid
            // out one after another.
            var left2 = left;
            var font = Bold ? _dto.BoldedFont : _dto.RegularFont;

            foreach (var item in Items)
            {
                item.Print(ref left2, top, g, font, _dto);
            }
        }

        private PrintCell ValidateOptions()
        {
            // English and Algebraic notations are rejected for string cells before any parsing.
            if ((_dto.Notation == ENotation.English) || (_dto.Notation == ENotation.Algebraic))
            {
                throw new System.Exception($"[EX-D6E3BC4F] Invlaid 'Notation': {_dto.Notation}");
            }

            return this;
        }

        private PrintCell ParseValue(string cellValue, out string val)
        {
            // Separates the format information from the text; val receives the remaining text that
            // the rest of the chain works on.
            var mcf = MCellFormat.FromValue(cellValue, out val);

            ForeColor = mcf.ForeColor;
            Bold = mcf.Bold;

            // first char...
            if ((val.Length > 0) && (val[0] == '@'))
            {
                // A leading '@' forces brown bold regardless of the parsed format.
                ForeColor = Color.Brown;
                Bold = true;
            }

            return this;
        }

        private PrintCell Replacements(ref string value)
        {
            // Typographic substitutions run in this order, e.g. '1.Qe2#' becomes '1.Qe2‡' and '+-'
            // becomes '±'.
            value = value
                .Replace("#", "‡")
                .Replace("...", "…")
                .Replace("+-", "±")
                .Replace("->", "→");

            return this;
        }

        private PrintCell CreateEmptyCell(string value, out bool done)
        {
            // An empty string yields a cell with no items, so IsEmpty then reports true.
            done = (value == string.Empty);

            return this;
        }

        private PrintCell CreateSimpleTextCell(string value, ref bool done)
        {
            // done?
            if (done)
            {
                return this;
            }
            else
            {
                done = false;
            }

            var len = value.Length;
            // Single-character values skip both checks below and go on to CreateComplexCell.
            if (len > 1)
            {
                // žádné zvláštní formátování...
                if (value.StartsWith("{") && value.EndsWith("}"))
                {
                    // Braces mark literal text: '{Kd1}' prints 'Kd1' with the braces removed and
                    // no figurine parsing.
                    Items.Add(new PrintCellText(b => b.WithText(value.Substring(1, len - 2))));

                    done = true;

                    return this;
                }

                // jednoduchý text bez figurin...
                if ((!_dto.ShowFigurines) || (value.StartsWith("(") && value.EndsWith(")")))
                {
                    // Text in parentheses, or any text when figurines are off, prints unchanged,
                    // including its parentheses.
                    done = true;

                    Items.Add(new PrintCellText(b => b.WithText(value)));

                    return this;
                }
            }

            return this;
        }

        private PrintCell CreateComplexCell(string value, bool done)
        {
            // done?
            if (done)
            {
                return this;
            }

            // převod notace...
            if (_dto.FontFigurines)
            {
                // In font-figurine mode the notation's letters for king to knight are replaced by
                // Unicode chess symbols, and the whole value becomes one text item, so no images
                // are drawn.
                var notationItem = SolutionNotationItemList.Default[_dto.Notation];
                if (notationItem != null)
                {
                    value = value
                        .Replace(notationItem.King, "♔")
                        .Replace(notationItem.Queen, "♕")
                        .Replace(notationItem.Rook, "♖")
                        .Replace(notationItem.Bishop, "♗")
                        .Replace(notationItem.Knight, "♘")
                        ;

                    // Optionally also maps the other knight letter to the knight symbol: 'S' for
                    // Danish and 'N' otherwise.
                    if (_dto.ConvertN2S)
                    {
                        if (_dto.Notation == ENotation.Danish)
                        {
                            value = value.Replace("S", "♘");
                        }
                        else
                        {
                            value = value.Replace("N", "♘");
                        }
                    }
                }

                // just...
                Items.Add(new PrintCellText(b => b.WithText(value).WithColor(ForeColor)));

                Normalize();

                return this;
            }

            // In image mode the value is scanned and split into runs of uppercase letters (pieces)
            // and runs of anything else (text); each switch between run kinds flushes the finished
            // run.
            var atom = string.Empty;
            var figure = false;

            for (var i = 0; i < value.Length; ++i)
            {
                var c = value[i];

                if (char.IsUpper(c))
                {
                    if (!figure)
                    {
                        if (atom != string.Empty)
                        {
                            Items.Add(new PrintCellText(b => b.WithText(atom).WithColor(ForeColor)));
                            atom = string.Empty;
                        }
                        figure = true;
                    }
                }
                else
                {
                    if (figure)
                    {
                        if (atom != string.Empty)
                        {
                            // An uppercase run is looked up as a whole, e.g. 'Kd1+' gives a
                            // figurine for 'K' and then the text 'd1+'; unmapped runs are shown as
                            // text in fuchsia.
                            var shape = _dto.SymbolsMapping[atom];
                            if (shape != null)
                            {
                                // Figurines are always white pieces, tinted with the cell colour.
                                Items.Add(new PrintCellFigurine(b => b.WithColor(ForeColor).WithPiece(new MPieceID { Color = PieceColor.White, ShapeID = shape })));
                                atom = string.Empty;
                            }
                            else
                            {
                                Items.Add(new PrintCellText(b => b.WithText(atom).WithColor(Color.Fuchsia)));
                                atom = string.Empty;
                            }
                        }
                        figure = false;
                    }
                }

                atom += c.ToString();
            }

            // Flushes the final run, which the loop leaves pending, using the same rules.
            if (atom != string.Empty)
            {
                if (figure)
                {
                    var shape = _dto.SymbolsMapping[atom];
                    if (shape != null)
                    {
                        Items.Add(new PrintCellFigurine(b => b.WithColor(ForeColor).WithPiece(new MPieceID { Color = PieceColor.White, ShapeID = shape })));
                    }
                    else
                    {
                        Items.Add(new PrintCellText(b => b.WithText(atom).WithColor(Color.Fuchsia)));
                    }
                }
                else
                {
                    Items.Add(new PrintCellText(b => b.WithText(atom).WithColor(ForeColor)));
                }
            }

            Normalize();

            return this;
        }

        private void Normalize()
        {
            // The first pass merges each text item into the preceding text item while their
            // colours match, e.g. text 'a', text 'b', figurine, text 'c' becomes 'ab', figurine,
            // 'c'. The index does not advance after a merge, so chains of three or more texts
            // fuse.
            var i = 0;
            var imax = Items.Count;

            while (i < (imax - 1))
            {
                var item1 = Items[i];
                var item2 = Items[i + 1];

                if (item1 is PrintCellText textCell1)
                {
                    if (item2 is PrintCellText textCell2)
                    {
                        if (item1.ForeColor == item2.ForeColor)
                        {
                            textCell1.Text += textCell2.Text;
                            Items.RemoveAt(i + 1);
                            imax--;

                            continue;
                        }
                    }
                }

                i++;
            }

            // buňky s více než jedním prvkem...
            if (imax > 1)
            {
                // The second pass tags the first item First, the last Last and the rest Middle,
                // e.g. 'ab', figurine, 'c' become First, Middle, Last; a single item keeps its
                // existing Position.
                i = 0;
                while (i < imax)
                {
                    var item = Items[i];

                    // první prvek...
                    if (i == 0)
                    {
                        item.Position = ArrayPosition.First;
                    }

                    // poslední prvek...
                    if (i == (imax - 1))
                    {
                        item.Position = ArrayPosition.Last;
                    }

                    // jakýkoliv prvek uprostřed...
                    if ((i > 0) && (i < (imax - 1)))
                    {
                        item.Position = ArrayPosition.Middle;
                    }

                    i++;
                }
            }
        }
    }
}
