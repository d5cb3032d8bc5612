/*
 * Base for the printable documents. It turns the page settings into a paper size and margins in
 * hundredths of an inch, shows the print or preview dialog, and prepares fonts, brush and pen for
 * each page. The constructor sizes the page straight away from the PrintSettings it is given.
 * OnBeginPrint sets the starting page, and OnPrintPage rebuilds the font data from that page's
 * Graphics. The preview dialog's Load and FormClosing handlers restore and save its window
 * position and zoom in the configuration, keyed by the subclass's FormType.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;
using IXVIRO.Models;
using IXVIRO.Models.ConfigData;

namespace IXVIRO.Common.Print;

public abstract class PrintBase : PrintDocument
{
    #region Constants

    /// <summary>
    /// Converts millimetres to hundredths of an inch, the unit PrintDocument uses for page sizes
    /// and margins: 100 / 25.4 = 3.937.
    /// </summary>
    public const float kMM2unit = 3.937F;

    public const float kTblOffset = 7.874F; //2mm = .08inch = 7.874 1/100inch

    #endregion

    public abstract MMProblem.FormEnum FormType { get; }

    protected readonly WCfg _cfg;

    protected MMUtil.Translation.XStrManager RM_;

    protected float Margin_;
    protected float Width_;
    protected float Height_;
    protected float Top_;

    protected System.Drawing.Brush BlackBrush_;
    protected System.Drawing.Pen BlackPen_;

    protected IXVIRO.Models.ConfigData.Print.PrintSettings PrintSettings_;

    #region Construction

    public PrintBase(WCfg cfg, IXVIRO.Models.ConfigData.Print.PrintSettings ps)
    {
        _cfg = cfg;
        RM_ = cfg.XSM;
        PrintSettings_ = ps;
        // This must follow the PrintSettings_ assignment, since the page size and margins are read
        // from it.
        SetupProtectedProps();

        LineOffset = 3;
        PrintFlags = IXVIRO.Models.Enums.EPrintFlags.None;
        FontIndex = 2;
        EmSizeIndex = 3;
    }

    #endregion

    private XPrintPreviewDialog _dialog;

    public int CurrentPage { get; set; }
    public bool RangePrinting { get; set; }
    public FontMatrix FM { get; set; }
    public FontItemList Fonts { get; set; }
    public int LineOffset { get; set; }
    public IXVIRO.Models.Enums.EPrintFlags PrintFlags { get; set; }
    public int FontIndex { get; set; }
    public int EmSizeIndex { get; set; }

    /// <summary>
    /// Russian gives Cyrillic labels; every other language gives the standard ones.
    /// </summary>
    protected MMProblem.EFileLabelType FileLabelType
    {
        get
        {
            if (_cfg.Language == ELanguage.Russian)
            {
                return MMProblem.EFileLabelType.Cyrillic;
            }

            return MMProblem.EFileLabelType.Standard;
        }
    }

    #region PrintDocument Methods

    private void SetupProtectedProps()
    {
        // For example, a PageMargin of 10 gives 39.37, which is stored as 39 in the integer
        // Margins below.
        Margin_ = kMM2unit * PrintSettings_.PageMargin;

        int paperWidth = 0;
        int paperHeight = 0;

        // Only A4 and Letter set dimensions here, given in millimetres in portrait order.
        switch (PrintSettings_.PageSize)
        {
            case IXVIRO.Models.Enums.EPageSize.A4:
                paperWidth = 210;
                paperHeight = 297;
                break;
            case IXVIRO.Models.Enums.EPageSize.Letter:
                paperWidth = 216;
                paperHeight = 279;
                break;
        }

        // Landscape swaps width and height only for PrintDiagrams documents; other subclasses stay
        // portrait whatever the setting.
        if (PrintSettings_.PageOrientation == IXVIRO.Models.Enums.EPageOrientation.Landscape &&
            this is PrintDiagrams)
        {
            int temp = paperWidth;
            paperWidth = paperHeight;
            paperHeight = temp;
        }

        // For A4 this gives 210 * 3.937 = 826.77 by 297 * 3.937 = 1169.29, truncated to 826 by
        // 1169 in the PaperSize.
        Width_ = paperWidth * kMM2unit;
        Height_ = paperHeight * kMM2unit;

        System.Drawing.Printing.PaperSize ps = new PaperSize();
        ps.Width = (int)Width_;
        ps.Height = (int)Height_;
        DefaultPageSettings.PaperSize = ps;

        System.Drawing.Printing.Margins margins = new Margins();
        margins.Left = (int)Margin_;
        margins.Top = (int)Margin_;
        margins.Bottom = (int)Margin_;
        margins.Right = (int)Margin_;

        DefaultPageSettings.Margins = margins;
    }

    public void ShowPrintDialog()
    {
        var dlgPrint = new System.Windows.Forms.PrintDialog
        {
            AllowPrintToFile = false,
            AllowSomePages = true,
            Document = this,
            PrinterSettings = PrinterSettings
        };

        if (dlgPrint.ShowDialog() == System.Windows.Forms.DialogResult.OK)
        {
            // The dialog's settings, including any page range chosen, are copied back before
            // printing so that OnBeginPrint reads them.
            PrinterSettings = dlgPrint.PrinterSettings;
            this.Print();
        }
    }

    public void ShowPreview()
    {
        //Check the printer
        PrinterSettings.PrinterName = _cfg.Settings.Printer;
        // The configured printer name is applied first. The preview is shown only if the system
        // reports that printer valid; otherwise a warning names the printer and nothing is
        // printed.
        if (PrinterSettings.IsValid)
        {
            // The dialog is kept in a field because the Load and FormClosing handlers read and set
            // its zoom.
            _dialog = new XPrintPreviewDialog { Document = this };

            _dialog.Icon = Icon.ExtractAssociatedIcon(Application.ExecutablePath);
            _dialog.FormClosing += XPrintPreviewDialog_FormClosing;
            _dialog.Load += XPrintPreviewDialog_Load;
            _dialog.ShowDialog();
        }
        else
        {
            MessageBox.Show("[" + _cfg.Settings.Printer + "]" + Environment.NewLine + Environment.NewLine +
                            "This printer is invalid. Please select a new printer on the settings form.", "WARNING",
                MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
    }

    protected override void OnBeginPrint(PrintEventArgs e)
    {
        base.OnBeginPrint(e);

        RangePrinting = PrinterSettings.PrintRange != System.Drawing.Printing.PrintRange.AllPages;
        // A range print starts CurrentPage at the range's FromPage; otherwise it starts at 1.
        CurrentPage = RangePrinting == false ? 1 : PrinterSettings.FromPage;
    }

    protected override void OnPrintPage(System.Drawing.Printing.PrintPageEventArgs e)
    {
        base.OnPrintPage(e);

        var g = e.Graphics;
        // Fonts are rebuilt from each page's Graphics so that their heights fit the current
        // device. FM holds every family in four sizes, while Fonts uses only the chosen FontIndex
        // and EmSizeIndex.
        FM = new FontMatrix(g);
        Fonts = FontItemList.Create(g, FontIndex, EmSizeIndex);

        BlackBrush_ = new SolidBrush(Color.Black);
        BlackPen_ = new Pen(BlackBrush_);
    }
    #endregion

    #region Event Handlers

    private void XPrintPreviewDialog_FormClosing(object sender, FormClosingEventArgs e)
    {
        var frm = (Form)sender;

        // A close with no given reason is cancelled, and nothing is saved.
        if (e.CloseReason == CloseReason.None)
        {
            e.Cancel = true;
            return;
        }

        // The position is stored per FormType, then the preview zoom is saved for the three print
        // forms; FMSW_Results keeps no zoom.
        _cfg.Settings.FormPositions[FormType] = MMProblem.FormPosition.GetFormPosition(frm, FormType);

        switch (FormType)
        {
            case MMProblem.FormEnum.PrintDiagrams:
                _cfg.Settings.PrintDiagramsZoomLevel = _dialog.PrintPreviewControl.Zoom;
                break;
            case MMProblem.FormEnum.PrintSolutions:
                _cfg.Settings.PrintSolutionsZoomLevel = _dialog.PrintPreviewControl.Zoom;
                break;
            case MMProblem.FormEnum.PrintScoreSheets:
                _cfg.Settings.PrintSheetsZoomLevel = _dialog.PrintPreviewControl.Zoom;
                break;
            case MMProblem.FormEnum.FMSW_Results:
                break;
        }
    }

    private void XPrintPreviewDialog_Load(object sender, EventArgs e)
    {
        var frm = (Form)sender;

        MMProblem.FormPosition fp = _cfg.Settings.FormPositions[FormType];
        // When no position is stored, the preview opens maximised.
        if (fp != null)
        {
            fp.SetFormPosition(frm);
        }
        else
        {
            frm.WindowState = FormWindowState.Maximized;
        }

        // Zoom is set during Load, after the position, restoring what FormClosing saved for this
        // FormType.
        switch (FormType)
        {
            case MMProblem.FormEnum.PrintDiagrams:
                _dialog.PrintPreviewControl.Zoom = _cfg.Settings.PrintDiagramsZoomLevel;
                break;
            case MMProblem.FormEnum.PrintSolutions:
                _dialog.PrintPreviewControl.Zoom = _cfg.Settings.PrintSolutionsZoomLevel;
                break;
            case MMProblem.FormEnum.PrintScoreSheets:
                _dialog.PrintPreviewControl.Zoom = _cfg.Settings.PrintSheetsZoomLevel;
                break;
            case MMProblem.FormEnum.FMSW_Results:
                break;
        }
    }
    #endregion
}
