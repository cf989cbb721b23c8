/*
 * Runs the Excel import wizard and the settings-tab switcher. Each import handler lets the user
 * pick an .xlsx file, loads it into an EPPlus package, hands the shared OG object and the workbook
 * to an importer whose result replaces OG, refreshes the statistics, and opens the next panel only
 * when the expected collections are non-empty. The importers run in the order ImportCsoport,
 * ImportTantargyfelosztas, ImportHetirend, then ImportCsoportbesorolasok, and the last two can be
 * skipped. Each SetTab method shows one settings panel, styles only its own tab header as
 * selected, hides all headers once OG.Kesz is true, then calls that tab's loader.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using OfficeOpenXml;
using OrarendGenerator;
using OrarendGenerator.Classes;
using OrarendGenerator.Exceptions;
using Logic;

namespace Garvidex {
    public partial class BaseForm : Form {
        
        /// <summary>
        /// Import step that loads group data. The wizard advances to the teaching load step only
        /// when the workbook produced at least one group.
        /// </summary>
        private void BtnImportCsoportok_Click(object sender, EventArgs e)
        {
            // Declared outside the using so that the assignment inside the if condition can both
            // null-check the stream and hand it to the using block below.
            Stream myStream = null;
            // The dialog is disposed when the handler ends, whichever branch or catch runs.
            using (var openFileDialog1 = new OpenFileDialog())
            {
                // Only .xlsx files are offered, because EPPlus reads the Open XML format and
                // cannot load older .xls workbooks.
                openFileDialog1.Filter = "Excel Files (.xlsx)|*.xlsx;";

                // The outer catch covers failures from the dialog and OpenFile. Its message
                // assumes the file is locked by another program.
                try
                {
                    // Cancelling the dialog leaves the form untouched: no label changes and OG is
                    // not reassigned.
                    if (openFileDialog1.ShowDialog() == DialogResult.OK)
                    {
                        if ((myStream = openFileDialog1.OpenFile()) != null)
                        {
                            var path = openFileDialog1.FileName;
                            // Disposing the stream here closes the file once the package is done
                            // with it, also when the import throws.
                            using (myStream)
                            {
                                // The package starts empty and is filled by Load from the already
                                // open stream rather than from the file path.
                                using (var xlPackage = new ExcelPackage())
                                {
                                    try
                                    {
                                        lblMessage.ForeColor = System.Drawing.Color.BlueViolet;
                                        lblMessage.Text = "Betöltés folyamatban...";
                                        // Update repaints the label at once. The import runs on
                                        // the UI thread, so without this call the loading text
                                        // would not appear until the handler returned.
                                        lblMessage.Update();

                                        // Load is inside the inner try, so a workbook EPPlus cannot
                                        // read gets the "file is probably faulty" message.
                                        xlPackage.Load(myStream);

                                        // The importer gets the current OG, and the form keeps the
                                        // object it returns. Every later step and
                                        // RefreshOrarendStat read that returned instance.
                                        OG = ImportCsoport.Import(OG, xlPackage.Workbook);
                                        // Statistics are refreshed before the count check, so they
                                        // reflect this import even when it read no group.
                                        RefreshOrarendStat();

                                        // With zero groups the panels stay as they are, and no
                                        // error text is shown, so the user can pick another file.
                                        if (OG.Csoportok.Count() > 0)
                                        {
                                            // Hiding this panel and showing the teaching load
                                            // panel moves the wizard to its next step.
                                            panelImportCsoport.Visible = false;
                                            panelImportTantargyfelosztas.Visible = true;
                                            lblMessage.Text = "Aktuális lépés: Tantárgyfelosztás adatok betöltése";
                                            lblMessage.ForeColor = System.Drawing.Color.Green;
                                            // Clears any detail message left over from an earlier
                                            // failed attempt.
                                            lblImportMessage.Visible = false;
                                        }
                                        else
                                        {
                                            // Nothing was read: the step stays, and the status shows it again.
                                            lblMessage.Text = "Aktuális lépés: Csoportadatok betöltése";
                                            lblMessage.ForeColor = System.Drawing.Color.Green;
                                        }
                                    }
                                    catch (AltalanosException ex)
                                    {
                                        lblImportMessage.Visible = true;
                                        lblImportMessage.Text = ex.Message;
                                        lblImportMessage.ForeColor = System.Drawing.Color.OrangeRed;
                                        lblMessage.ForeColor = System.Drawing.Color.OrangeRed;
                                        lblMessage.Text = "Hiba történt a betöltés során.";
                                    }
                                    catch (Exception ex)
                                    {
                                        lblImportMessage.Visible = true;
                                        lblImportMessage.Text = "Ismeretlen hiba történt, a fájl valószínűleg hibás.";
                                        lblImportMessage.ForeColor = System.Drawing.Color.OrangeRed;
                                        lblMessage.ForeColor = System.Drawing.Color.OrangeRed;
                                        lblMessage.Text = "Hiba történt a betöltés során.";
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Unlike the inner catches, this one leaves lblMessage as it was. If the
                    // dialog or OpenFile threw before loading started, the status line still names
                    // the current step.
                    lblImportMessage.Visible = true;
                    lblImportMessage.Text = "Hiba történt. A fájl valószínűleg meg van nyitva. Kérjük, próbálkozzon újra.";
                    lblImportMessage.ForeColor = System.Drawing.Color.OrangeRed;
                }
            }
        }
        

        /// <summary>
        /// Second import step, for the teaching load. It follows the same dialog, load and error
        /// pattern as the group step, but it calls TanorakAznapiBeallitasa after the import, and an
        /// empty result is reported as an error instead of silently keeping the step.
        /// </summary>
        private void BtnImportTantargyfelosztas_Click(object sender, EventArgs e)
        {
            Stream myStream = null;
            using (var openFileDialog1 = new OpenFileDialog())
            {
                openFileDialog1.Filter = "Excel Files (.xlsx)|*.xlsx;";

                try
                {
                    if (openFileDialog1.ShowDialog() == DialogResult.OK)
                    {
                        if ((myStream = openFileDialog1.OpenFile()) != null)
                        {
                            string path = openFileDialog1.FileName;
                            using (myStream)
                            {
                                using (var xlPackage = new ExcelPackage())
                                {
                                    try
                                    {
                                        lblMessage.ForeColor = System.Drawing.Color.BlueViolet;
                                        lblMessage.Text = "Betöltés folyamatban...";
                                        lblMessage.Update();

                                        // A workbook EPPlus cannot read throws here, before OG is
                                        // touched, and lands in the generic catch.
                                        xlPackage.Load(myStream);

                                        // OG is reassigned first. If TanorakAznapiBeallitasa then
                                        // throws, the imported OG is kept, but the panels stay on
                                        // this step and the statistics are not refreshed.
                                        OG = ImportTantargyfelosztas.Import(OG, xlPackage.Workbook);
                                        // Runs on the freshly returned OG before the statistics
                                        // refresh, so the refresh sees OG as it is after this
                                        // call.
                                        OG.TanorakAznapiBeallitasa();
                                        RefreshOrarendStat();
                                        // Both collections must be non-empty. For example, a
                                        // workbook that yields Osztalyok but no Tantargyak keeps
                                        // the user on this step and shows the error below.
                                        if (OG.Osztalyok.Count() > 0 && OG.Tantargyak.Count() > 0)
                                        {
                                            // Switches from the teaching load panel to
                                            // panelImportHetirendek and clears any earlier detail
                                            // error.
                                            panelImportTantargyfelosztas.Visible = false;
                                            panelImportHetirendek.Visible = true;
                                            lblMessage.Text = "Aktuális lépés: Hetirend adatok betöltése";
                                            lblMessage.ForeColor = System.Drawing.Color.Green;
                                            lblImportMessage.Visible = false;
                                        }
                                        else
                                        {
                                            // Unlike the group step, an empty result here sets
                                            // error text in both labels.
                                            lblImportMessage.Visible = true;
                                            lblImportMessage.Text = "Hiba történt. Kérjük, próbálkozzon újra.";
                                            lblImportMessage.ForeColor = System.Drawing.Color.OrangeRed;
                                            lblMessage.ForeColor = System.Drawing.Color.OrangeRed;
                                            lblMessage.Text = "Hiba történt a betöltés során.";
                                        }

                                    }
                                    catch (AltalanosException ex)
                                    {
                                        // As in the group step, the exception message goes to the
                                        // user as it was thrown.
                                        lblImportMessage.Visible = true;
                                        lblImportMessage.Text = ex.Message;
                                        lblImportMessage.ForeColor = System.Drawing.Color.OrangeRed;
                                        lblMessage.ForeColor = System.Drawing.Color.OrangeRed;
                                        lblMessage.Text = "Hiba történt a betöltés során.";
                                    }
                                    catch (Exception ex)
                                    {
                                        lblImportMessage.Visible = true;
                                        lblImportMessage.Text = "Ismeretlen hiba történt, a fájl valószínűleg hibás.";
                                        lblImportMessage.ForeColor = System.Drawing.Color.OrangeRed;
                                        lblMessage.ForeColor = System.Drawing.Color.OrangeRed;
                                        lblMessage.Text = "Hiba történt a betöltés során.";
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // File-access failures set only the detail label, and the status line keeps
                    // its previous text.
                    lblImportMessage.Visible = true;
                    lblImportMessage.Text = "Hiba történt. A fájl valószínűleg meg van nyitva. Kérjük, próbálkozzon újra.";
                    lblImportMessage.ForeColor = System.Drawing.Color.OrangeRed;
                }
            }
        }

        /// <summary>
        /// Third import step, for Hetirendek. A successful import needs at least one entry in
        /// OG.Hetirendek to move on. The separate skip handler reaches the same next panel without
        /// loading anything.
        /// </summary>
        private void BtnImportHetirendek_Click(object sender, EventArgs e)
        {
            Stream myStream = null;
            using (var openFileDialog1 = new OpenFileDialog())
            {
                openFileDialog1.Filter = "Excel Files (.xlsx)|*.xlsx;";

                try
                {
                    if (openFileDialog1.ShowDialog() == DialogResult.OK)
                    {
                        if ((myStream = openFileDialog1.OpenFile()) != null)
                        {
                            string path = openFileDialog1.FileName;
                            using (myStream)
                            {
                                using (var xlPackage = new ExcelPackage())
                                {
                                    try
                                    {
                                        lblMessage.ForeColor = System.Drawing.Color.BlueViolet;
                                        lblMessage.Text = "Betöltés folyamatban...";
                                        lblMessage.Update();

                                        xlPackage.Load(myStream);
                                        // OG is reassigned only when ImportHetirend returns, so an
                                        // exception from it leaves the field OG unchanged.
                                        OG = ImportHetirend.Import(OG, xlPackage.Workbook);
                                        RefreshOrarendStat();

                                        // Only the Hetirendek count decides here. No other
                                        // collection in OG is checked.
                                        if (OG.Hetirendek.Count() > 0)
                                        {
                                            // The success path and
                                            // BtnImportHetirendekKihagyas_Click both end in this
                                            // same panel state.
                                            panelImportHetirendek.Visible = false;
                                            panelImportBesorolasok.Visible = true;
                                            lblMessage.Text = "Aktuális lépés: Besorolás adatok betöltése";
                                            lblMessage.ForeColor = System.Drawing.Color.Green;
                                            lblImportMessage.Visible = false;
                                        }
                                        else
                                        {
                                            // An empty Hetirendek result is reported as an error.
                                            // The user can retry with another file or use the skip
                                            // button.
                                            lblImportMessage.Visible = true;
                                            lblImportMessage.Text = "Hiba történt. Kérjük, próbálkozzon újra.";
                                            lblImportMessage.ForeColor = System.Drawing.Color.OrangeRed;
                                            lblMessage.ForeColor = System.Drawing.Color.OrangeRed;
                                            lblMessage.Text = "Hiba történt a betöltés során.";


                                        }
                                    }
                                    catch (AltalanosException ex)
                                    {
                                        // The importer's own message is shown, and the status line
                                        // switches to the generic failure text.
                                        lblImportMessage.Visible = true;
                                        lblImportMessage.Text = ex.Message;
                                        lblImportMessage.ForeColor = System.Drawing.Color.OrangeRed;
                                        lblMessage.ForeColor = System.Drawing.Color.OrangeRed;
                                        lblMessage.Text = "Hiba történt a betöltés során.";
                                    }
                                    catch (Exception ex)
                                    {
                                        // Also reached when Load fails, before ImportHetirend is
                                        // called.
                                        lblImportMessage.Visible = true;
                                        lblImportMessage.Text = "Ismeretlen hiba történt, a fájl valószínűleg hibás.";
                                        lblImportMessage.ForeColor = System.Drawing.Color.OrangeRed;
                                        lblMessage.ForeColor = System.Drawing.Color.OrangeRed;
                                        lblMessage.Text = "Hiba történt a betöltés során.";
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Only the detail label changes, and lblMessage keeps whatever it showed
                    // before the dialog.
                    lblImportMessage.Visible = true;
                    lblImportMessage.Text = "Hiba történt. A fájl valószínűleg meg van nyitva. Kérjük, próbálkozzon újra.";
                    lblImportMessage.ForeColor = System.Drawing.Color.OrangeRed;
                }
            }
        }

        /// <summary>
        /// Skip path for Hetirendek. It performs the same panel switch and message reset as a
        /// successful import, but leaves OG and the statistics unchanged.
        /// </summary>
        private void BtnImportHetirendekKihagyas_Click(object sender, EventArgs e)
        {
            panelImportHetirendek.Visible = false;
            panelImportBesorolasok.Visible = true;
            lblMessage.Text = "Aktuális lépés: Besorolás adatok betöltése";
            lblMessage.ForeColor = System.Drawing.Color.Green;
            lblImportMessage.Visible = false;
        }

        /// <summary>
        /// Last import step, using ImportCsoportbesorolasok. After the import it recounts class and
        /// group head counts and runs the two generation calls. It leaves the wizard through
        /// SetAfterImportVisiblePanel only when OG.Termek is non-empty.
        /// </summary>
        private void BtnImportBesorolasok_Click(object sender, EventArgs e)
        {
            Stream myStream = null;
            using (var openFileDialog1 = new OpenFileDialog())
            {
                openFileDialog1.Filter = "Excel Files (.xlsx)|*.xlsx;";

                try
                {
                    if (openFileDialog1.ShowDialog() == DialogResult.OK)
                    {
                        if ((myStream = openFileDialog1.OpenFile()) != null)
                        {
                            string path = openFileDialog1.FileName;
                            using (myStream)
                            {
                                using (var xlPackage = new ExcelPackage())
                                {
                                    try
                                    {
                                        lblMessage.ForeColor = System.Drawing.Color.BlueViolet;
                                        lblMessage.Text = "Betöltés folyamatban...";
                                        lblMessage.Update();

                                        xlPackage.Load(myStream);

                                        // The importer must run before the counting and generation
                                        // calls below, which receive the OG it returns.
                                        OG = ImportCsoportbesorolasok.Import(OG, xlPackage.Workbook);
                                        // Statistics are refreshed right after the import, before
                                        // the counting and generation calls below run.
                                        RefreshOrarendStat();
                                        // Each of these calls returns the OG the form keeps, so
                                        // their order fixes what each later call receives:
                                        // OsztalyLetszam first, then CsoportLetszam, then
                                        // CsoportOsztalyGeneration.
                                        OG = Logic.OsztalyLetszam.Count(OG);
                                        OG = Logic.CsoportLetszam.Count(OG);
                                        // Called on OG and also given OG as its argument. Its
                                        // return value replaces the field.
                                        OG = OG.CsoportOsztalyGeneration(OG);
                                        // Called without using a return value, after the
                                        // generation step above has replaced OG.
                                        OG.DisztinktCsoportGenerate();
                                        // The detail label is cleared as soon as every step above
                                        // has returned, whether or not the wizard advances.
                                        lblImportMessage.Visible = false;

                                        // With zero Termek, the panels stay on this step and
                                        // lblMessage keeps the loading text set above.
                                        if(OG.Termek.Count() > 0)
                                        {
                                            SetAfterImportVisiblePanel();
                                        }
                                    }
                                    catch (AltalanosException ex)
                                    {
                                        // An AltalanosException from the importer or from the
                                        // counting and generation calls lands here. Calls that had
                                        // already returned have already reassigned OG.
                                        lblImportMessage.Visible = true;
                                        lblImportMessage.Text = ex.Message;
                                        lblImportMessage.ForeColor = System.Drawing.Color.OrangeRed;
                                        lblMessage.ForeColor = System.Drawing.Color.OrangeRed;
                                        lblMessage.Text = "Hiba történt a betöltés során.";
                                    }
                                    catch (Exception ex)
                                    {
                                        // Any other failure in the load, import, counting or
                                        // generation calls gets the same fixed text.
                                        lblImportMessage.Visible = true;
                                        lblImportMessage.Text = "Ismeretlen hiba történt, a fájl valószínűleg hibás.";
                                        lblImportMessage.ForeColor = System.Drawing.Color.OrangeRed;
                                        lblMessage.ForeColor = System.Drawing.Color.OrangeRed;
                                        lblMessage.Text = "Hiba történt a betöltés során.";
                                    }

                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // As in the other handlers, dialog or file-open failures update only the
                    // detail label.
                    lblImportMessage.Visible = true;
                    lblImportMessage.Text = "Hiba történt. A fájl valószínűleg meg van nyitva. Kérjük, próbálkozzon újra.";
                    lblImportMessage.ForeColor = System.Drawing.Color.OrangeRed;
                }
            }
        }

        /// <summary>
        /// Skipping leaves the import wizard without the import, the head-count and generation
        /// calls, or the OG.Termek check.
        /// </summary>
        private void BtnImportBesorolasKihagyas_Click(object sender, EventArgs e)
        {
            SetAfterImportVisiblePanel();
        }
        
        /// <summary>
        /// Shows the Inaktivalasok settings panel and marks its tab header selected. Like every
        /// SetTab method, it first switches the form from the import and start views to the
        /// settings view. It then sets every content panel and tab header explicitly, so the result
        /// does not depend on which tab was shown before.
        /// </summary>
        private void SetTabInaktivalasok()
        {
            // Top-level views: the settings area and statistics are shown, the import, start and
            // results views are hidden, and the save button is offered.
            panelOrarendbeallitasok.Visible = true;
            panelImport.Visible = false;
            panelStart.Visible = false;
            panelEredmenyek.Visible = false;
            panelOrarendStat.Visible = true;
            btnSave.Visible = true;
            lblMessage.Text = "Aktuális lépés: Elemek inaktiválása";
            lblMessage.ForeColor = System.Drawing.Color.Green;


            // Exactly one content panel is visible after these assignments.
            panelInaktivalasok.Visible = true;
            panelAlapbeallitasok.Visible = false;
            panelCsoportkapcsolatokSzerkeszto.Visible = false;
            panelTeremkapcsolatok.Visible = false;
            panelOrarenditablak.Visible = false;
            panelGeneralas.Visible = false;
            panelEredmenyek.Visible = false;

            // Each SetTab method sets every tab label bold, so boldness does not mark the
            // selection; the header panel's border and colours do. A new Font is built from the
            // current one on every call.
            lblTabInaktivalasok.Font = new System.Drawing.Font(lblTabInaktivalasok.Font, System.Drawing.FontStyle.Bold);
            // Selected-tab style: no border, LightSkyBlue background and black text.
            pnlTabInaktivalasok.BorderStyle = System.Windows.Forms.BorderStyle.None;
            pnlTabInaktivalasok.BackColor = System.Drawing.Color.LightSkyBlue;
            pnlTabInaktivalasok.ForeColor = System.Drawing.Color.Black;
            // When OG.Kesz is true, all tab headers are hidden while the content panel shown above
            // stays visible.
            pnlTabInaktivalasok.Visible = !OG.Kesz;

            lblTabAlapbeallitasok.Font = new System.Drawing.Font(lblTabAlapbeallitasok.Font, System.Drawing.FontStyle.Bold);
            // Unselected-tab style: single border, SkyBlue background and SlateGray text.
            // Switching tabs swaps these two styles between headers.
            pnlTabAlapbeallitasok.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            pnlTabAlapbeallitasok.BackColor = System.Drawing.Color.SkyBlue;
            pnlTabAlapbeallitasok.ForeColor = System.Drawing.Color.SlateGray;
            pnlTabAlapbeallitasok.Visible = !OG.Kesz;

            lblTabCsoportkapcsolatok.Font = new System.Drawing.Font(lblTabCsoportkapcsolatok.Font, System.Drawing.FontStyle.Bold);
            pnlTabCsoportkapcsolatok.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            pnlTabCsoportkapcsolatok.BackColor = System.Drawing.Color.SkyBlue;
            pnlTabCsoportkapcsolatok.ForeColor = System.Drawing.Color.SlateGray;
            pnlTabCsoportkapcsolatok.Visible = !OG.Kesz;

            lblTabTeremkapcsolatok.Font = new System.Drawing.Font(lblTabTeremkapcsolatok.Font, System.Drawing.FontStyle.Bold);
            pnlTabTeremkapcsolatok.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            pnlTabTeremkapcsolatok.BackColor = System.Drawing.Color.SkyBlue;
            pnlTabTeremkapcsolatok.ForeColor = System.Drawing.Color.SlateGray;
            pnlTabTeremkapcsolatok.Visible = !OG.Kesz;

            lblTabOrarenditablak.Font = new System.Drawing.Font(lblTabOrarenditablak.Font, System.Drawing.FontStyle.Bold);
            pnlTabOrarenditablak.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            pnlTabOrarenditablak.BackColor = System.Drawing.Color.SkyBlue;
            pnlTabOrarenditablak.ForeColor = System.Drawing.Color.SlateGray;
            pnlTabOrarenditablak.Visible = !OG.Kesz;

            lblTabGeneralas.Font = new System.Drawing.Font(lblTabGeneralas.Font, System.Drawing.FontStyle.Bold);
            pnlTabGeneralas.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            pnlTabGeneralas.BackColor = System.Drawing.Color.SkyBlue;
            pnlTabGeneralas.ForeColor = System.Drawing.Color.SlateGray;
            pnlTabGeneralas.Visible = !OG.Kesz;

            // The tab's loader runs last, after its panel is already visible.
            LoadInaktivalasok();
        }

        /// <summary>
        /// Shows panelAlapbeallitasok. For example, coming from the Inaktivalasok tab,
        /// pnlTabInaktivalasok goes from None, LightSkyBlue and Black back to FixedSingle, SkyBlue
        /// and SlateGray, while pnlTabAlapbeallitasok takes the selected style.
        /// </summary>
        private void SetTabAlapbeallitasok()
        {
            panelOrarendbeallitasok.Visible = true;
            panelImport.Visible = false;
            panelStart.Visible = false;
            panelEredmenyek.Visible = false;
            panelOrarendStat.Visible = true;
            btnSave.Visible = true;
            lblMessage.Text = "Aktuális lépés: Alapbeállítások meghatározása";
            lblMessage.ForeColor = System.Drawing.Color.Green;


            panelInaktivalasok.Visible = false;
            panelAlapbeallitasok.Visible = true;
            panelCsoportkapcsolatokSzerkeszto.Visible = false;
            panelTeremkapcsolatok.Visible = false;
            panelOrarenditablak.Visible = false;
            panelGeneralas.Visible = false;
            panelEredmenyek.Visible = false;

            lblTabInaktivalasok.Font = new System.Drawing.Font(lblTabInaktivalasok.Font, System.Drawing.FontStyle.Bold);
            pnlTabInaktivalasok.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            pnlTabInaktivalasok.BackColor = System.Drawing.Color.SkyBlue;
            pnlTabInaktivalasok.ForeColor = System.Drawing.Color.SlateGray;
            pnlTabInaktivalasok.Visible = !OG.Kesz;

            lblTabAlapbeallitasok.Font = new System.Drawing.Font(lblTabAlapbeallitasok.Font, System.Drawing.FontStyle.Bold);
            // This header gets the selected style, and all the others keep the unselected one.
            pnlTabAlapbeallitasok.BorderStyle = System.Windows.Forms.BorderStyle.None;
            pnlTabAlapbeallitasok.BackColor = System.Drawing.Color.LightSkyBlue;
            pnlTabAlapbeallitasok.ForeColor = System.Drawing.Color.Black;
            pnlTabAlapbeallitasok.Visible = !OG.Kesz;

            lblTabCsoportkapcsolatok.Font = new System.Drawing.Font(lblTabCsoportkapcsolatok.Font, System.Drawing.FontStyle.Bold);
            pnlTabCsoportkapcsolatok.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            pnlTabCsoportkapcsolatok.BackColor = System.Drawing.Color.SkyBlue;
            pnlTabCsoportkapcsolatok.ForeColor = System.Drawing.Color.SlateGray;
            pnlTabCsoportkapcsolatok.Visible = !OG.Kesz;

            lblTabTeremkapcsolatok.Font = new System.Drawing.Font(lblTabTeremkapcsolatok.Font, System.Drawing.FontStyle.Bold);
            pnlTabTeremkapcsolatok.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            pnlTabTeremkapcsolatok.BackColor = System.Drawing.Color.SkyBlue;
            pnlTabTeremkapcsolatok.ForeColor = System.Drawing.Color.SlateGray;
            pnlTabTeremkapcsolatok.Visible = !OG.Kesz;

            lblTabOrarenditablak.Font = new System.Drawing.Font(lblTabOrarenditablak.Font, System.Drawing.FontStyle.Bold);
            pnlTabOrarenditablak.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            pnlTabOrarenditablak.BackColor = System.Drawing.Color.SkyBlue;
            pnlTabOrarenditablak.ForeColor = System.Drawing.Color.SlateGray;
            pnlTabOrarenditablak.Visible = !OG.Kesz;

            lblTabGeneralas.Font = new System.Drawing.Font(lblTabGeneralas.Font, System.Drawing.FontStyle.Bold);
            pnlTabGeneralas.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            pnlTabGeneralas.BackColor = System.Drawing.Color.SkyBlue;
            pnlTabGeneralas.ForeColor = System.Drawing.Color.SlateGray;
            pnlTabGeneralas.Visible = !OG.Kesz;

            // The loader is called after the layout, as in the other SetTab methods.
            LoadAlapbeallitasok();
        }

        /// <summary>
        /// Shows panelCsoportkapcsolatokSzerkeszto, whose header is pnlTabCsoportkapcsolatok. The
        /// panel and header names differ here, so a change to this tab must touch both.
        /// </summary>
        private void SetTabCsoportkapcsolatok()
        {
            panelOrarendbeallitasok.Visible = true;
            panelImport.Visible = false;
            panelStart.Visible = false;
            panelEredmenyek.Visible = false;
            panelOrarendStat.Visible = true;
            btnSave.Visible = true;
            lblMessage.Text = "Aktuális lépés: Csoportkapcsolatok meghatározása";
            lblMessage.ForeColor = System.Drawing.Color.Green;
            // panelEredmenyek is hidden both here and in the top-level block above, and both
            // assignments set it to false.
            panelInaktivalasok.Visible = false;
            panelAlapbeallitasok.Visible = false;
            panelCsoportkapcsolatokSzerkeszto.Visible = true;
            panelTeremkapcsolatok.Visible = false;
            panelOrarenditablak.Visible = false;
            panelGeneralas.Visible = false;
            panelEredmenyek.Visible = false;

            lblTabInaktivalasok.Font = new System.Drawing.Font(lblTabInaktivalasok.Font, System.Drawing.FontStyle.Bold);
            pnlTabInaktivalasok.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            pnlTabInaktivalasok.BackColor = System.Drawing.Color.SkyBlue;
            pnlTabInaktivalasok.ForeColor = System.Drawing.Color.SlateGray;
            pnlTabInaktivalasok.Visible = !OG.Kesz;

            lblTabAlapbeallitasok.Font = new System.Drawing.Font(lblTabAlapbeallitasok.Font, System.Drawing.FontStyle.Bold);
            pnlTabAlapbeallitasok.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            pnlTabAlapbeallitasok.BackColor = System.Drawing.Color.SkyBlue;
            pnlTabAlapbeallitasok.ForeColor = System.Drawing.Color.SlateGray;
            pnlTabAlapbeallitasok.Visible = !OG.Kesz;

            lblTabCsoportkapcsolatok.Font = new System.Drawing.Font(lblTabCsoportkapcsolatok.Font, System.Drawing.FontStyle.Bold);
            // Selected style for this header; the five others get the unselected one.
            pnlTabCsoportkapcsolatok.BorderStyle = System.Windows.Forms.BorderStyle.None;
            pnlTabCsoportkapcsolatok.BackColor = System.Drawing.Color.LightSkyBlue;
            pnlTabCsoportkapcsolatok.ForeColor = System.Drawing.Color.Black;
            // Hidden with the other headers when OG.Kesz is true, even though this is the tab
            // being shown.
            pnlTabCsoportkapcsolatok.Visible = !OG.Kesz;

            lblTabTeremkapcsolatok.Font = new System.Drawing.Font(lblTabTeremkapcsolatok.Font, System.Drawing.FontStyle.Bold);
            pnlTabTeremkapcsolatok.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            pnlTabTeremkapcsolatok.BackColor = System.Drawing.Color.SkyBlue;
            pnlTabTeremkapcsolatok.ForeColor = System.Drawing.Color.SlateGray;
            pnlTabTeremkapcsolatok.Visible = !OG.Kesz;

            lblTabOrarenditablak.Font = new System.Drawing.Font(lblTabOrarenditablak.Font, System.Drawing.FontStyle.Bold);
            pnlTabOrarenditablak.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            pnlTabOrarenditablak.BackColor = System.Drawing.Color.SkyBlue;
            pnlTabOrarenditablak.ForeColor = System.Drawing.Color.SlateGray;
            pnlTabOrarenditablak.Visible = !OG.Kesz;

            lblTabGeneralas.Font = new System.Drawing.Font(lblTabGeneralas.Font, System.Drawing.FontStyle.Bold);
            pnlTabGeneralas.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            pnlTabGeneralas.BackColor = System.Drawing.Color.SkyBlue;
            pnlTabGeneralas.ForeColor = System.Drawing.Color.SlateGray;
            pnlTabGeneralas.Visible = !OG.Kesz;

            // Runs after the panel and headers are set, as in the other tabs.
            LoadCsoportkapcsolatok();
        }

        /// <summary>
        /// Shows panelTeremkapcsolatok. Each SetTab method styles every header itself, so a header
        /// left out of one of them would keep whatever style the previous tab gave it.
        /// </summary>
        private void SetTabTeremkapcsolatok()
        {
            panelOrarendbeallitasok.Visible = true;
            panelImport.Visible = false;
            panelStart.Visible = false;
            panelEredmenyek.Visible = false;
            panelOrarendStat.Visible = true;
            btnSave.Visible = true;
            lblMessage.Text = "Aktuális lépés: Teremkapcsolatok meghatározása";
            lblMessage.ForeColor = System.Drawing.Color.Green;
            panelInaktivalasok.Visible = false;
            panelAlapbeallitasok.Visible = false;
            panelCsoportkapcsolatokSzerkeszto.Visible = false;
            panelTeremkapcsolatok.Visible = true;
            panelOrarenditablak.Visible = false;
            panelGeneralas.Visible = false;
            panelEredmenyek.Visible = false;

            lblTabInaktivalasok.Font = new System.Drawing.Font(lblTabInaktivalasok.Font, System.Drawing.FontStyle.Bold);
            pnlTabInaktivalasok.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            pnlTabInaktivalasok.BackColor = System.Drawing.Color.SkyBlue;
            pnlTabInaktivalasok.ForeColor = System.Drawing.Color.SlateGray;
            pnlTabInaktivalasok.Visible = !OG.Kesz;

            lblTabAlapbeallitasok.Font = new System.Drawing.Font(lblTabAlapbeallitasok.Font, System.Drawing.FontStyle.Bold);
            pnlTabAlapbeallitasok.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            pnlTabAlapbeallitasok.BackColor = System.Drawing.Color.SkyBlue;
            pnlTabAlapbeallitasok.ForeColor = System.Drawing.Color.SlateGray;
            pnlTabAlapbeallitasok.Visible = !OG.Kesz;

            lblTabCsoportkapcsolatok.Font = new System.Drawing.Font(lblTabCsoportkapcsolatok.Font, System.Drawing.FontStyle.Bold);
            pnlTabCsoportkapcsolatok.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            pnlTabCsoportkapcsolatok.BackColor = System.Drawing.Color.SkyBlue;
            pnlTabCsoportkapcsolatok.ForeColor = System.Drawing.Color.SlateGray;
            pnlTabCsoportkapcsolatok.Visible = !OG.Kesz;

            lblTabTeremkapcsolatok.Font = new System.Drawing.Font(lblTabTeremkapcsolatok.Font, System.Drawing.FontStyle.Bold);
            // Selected style for the Teremkapcsolatok header.
            pnlTabTeremkapcsolatok.BorderStyle = System.Windows.Forms.BorderStyle.None;
            pnlTabTeremkapcsolatok.BackColor = System.Drawing.Color.LightSkyBlue;
            pnlTabTeremkapcsolatok.ForeColor = System.Drawing.Color.Black;
            pnlTabTeremkapcsolatok.Visible = !OG.Kesz;

            lblTabOrarenditablak.Font = new System.Drawing.Font(lblTabOrarenditablak.Font, System.Drawing.FontStyle.Bold);
            pnlTabOrarenditablak.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            pnlTabOrarenditablak.BackColor = System.Drawing.Color.SkyBlue;
            pnlTabOrarenditablak.ForeColor = System.Drawing.Color.SlateGray;
            pnlTabOrarenditablak.Visible = !OG.Kesz;

            // pnlTabGeneralas is styled like any unselected tab, and panelGeneralas stays hidden.
            // No Generalas loader is called here.
            lblTabGeneralas.Font = new System.Drawing.Font(lblTabGeneralas.Font, System.Drawing.FontStyle.Bold);
            pnlTabGeneralas.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            pnlTabGeneralas.BackColor = System.Drawing.Color.SkyBlue;
            pnlTabGeneralas.ForeColor = System.Drawing.Color.SlateGray;
            pnlTabGeneralas.Visible = !OG.Kesz;

            // The loader runs last, once this panel is the only visible one.
            LoadTeremkapcsolatok();
        }

        /// <summary>
        /// Shows panelOrarenditablak and marks pnlTabOrarenditablak selected. The status line names
        /// this step before LoadOrarendiTablak runs.
        /// </summary>
        private void SetTabOrarenditablak()
        {
            panelOrarendbeallitasok.Visible = true;
            panelImport.Visible = false;
            panelStart.Visible = false;
            panelEredmenyek.Visible = false;
            panelOrarendStat.Visible = true;
            btnSave.Visible = true;
            lblMessage.Text = "Aktuális lépés: Órarendi megkötések beállítása";
            lblMessage.ForeColor = System.Drawing.Color.Green;
            panelInaktivalasok.Visible = false;
            panelAlapbeallitasok.Visible = false;
            panelCsoportkapcsolatokSzerkeszto.Visible = false;
            panelTeremkapcsolatok.Visible = false;
            panelOrarenditablak.Visible = true;
            panelGeneralas.Visible = false;
            panelEredmenyek.Visible = false;

            lblTabInaktivalasok.Font = new System.Drawing.Font(lblTabInaktivalasok.Font, System.Drawing.FontStyle.Bold);
            pnlTabInaktivalasok.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            pnlTabInaktivalasok.BackColor = System.Drawing.Color.SkyBlue;
            pnlTabInaktivalasok.ForeColor = System.Drawing.Color.SlateGray;
            pnlTabInaktivalasok.Visible = !OG.Kesz;

            lblTabAlapbeallitasok.Font = new System.Drawing.Font(lblTabAlapbeallitasok.Font, System.Drawing.FontStyle.Bold);
            pnlTabAlapbeallitasok.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            pnlTabAlapbeallitasok.BackColor = System.Drawing.Color.SkyBlue;
            pnlTabAlapbeallitasok.ForeColor = System.Drawing.Color.SlateGray;
            pnlTabAlapbeallitasok.Visible = !OG.Kesz;

            lblTabCsoportkapcsolatok.Font = new System.Drawing.Font(lblTabCsoportkapcsolatok.Font, System.Drawing.FontStyle.Bold);
            pnlTabCsoportkapcsolatok.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            pnlTabCsoportkapcsolatok.BackColor = System.Drawing.Color.SkyBlue;
            pnlTabCsoportkapcsolatok.ForeColor = System.Drawing.Color.SlateGray;
            pnlTabCsoportkapcsolatok.Visible = !OG.Kesz;

            lblTabTeremkapcsolatok.Font = new System.Drawing.Font(lblTabTeremkapcsolatok.Font, System.Drawing.FontStyle.Bold);
            pnlTabTeremkapcsolatok.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            pnlTabTeremkapcsolatok.BackColor = System.Drawing.Color.SkyBlue;
            pnlTabTeremkapcsolatok.ForeColor = System.Drawing.Color.SlateGray;
            pnlTabTeremkapcsolatok.Visible = !OG.Kesz;

            lblTabOrarenditablak.Font = new System.Drawing.Font(lblTabOrarenditablak.Font, System.Drawing.FontStyle.Bold);
            // Selected style for the Orarenditablak header.
            pnlTabOrarenditablak.BorderStyle = System.Windows.Forms.BorderStyle.None;
            pnlTabOrarenditablak.BackColor = System.Drawing.Color.LightSkyBlue;
            pnlTabOrarenditablak.ForeColor = System.Drawing.Color.Black;
            pnlTabOrarenditablak.Visible = !OG.Kesz;

            // In each SetTab method here, Generalas stays unselected, and its header is still
            // hidden when OG.Kesz is true.
            lblTabGeneralas.Font = new System.Drawing.Font(lblTabGeneralas.Font, System.Drawing.FontStyle.Bold);
            pnlTabGeneralas.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            pnlTabGeneralas.BackColor = System.Drawing.Color.SkyBlue;
            pnlTabGeneralas.ForeColor = System.Drawing.Color.SlateGray;
            pnlTabGeneralas.Visible = !OG.Kesz;

            // Loading comes last, after all headers are styled, as in the other tabs.
            LoadOrarendiTablak();
        }

    }

}
