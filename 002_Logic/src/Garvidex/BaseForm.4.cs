/*
 * Event handlers and helpers of the main form that edit room links, set the order of room-priority
 * types, import and export room links as Excel workbooks, and prepare the timetable grid. Every
 * handler shares the OnLoading flag as a guard: it is set while the handler changes OG or refills
 * controls and is cleared on both the normal and the catch path, so selection events raised by its
 * own reloads are ignored. The room-link handler replaces one entity's links with the rooms
 * selected in lbTeremLista. The four priority handlers swap the chosen type with the slot that
 * held it. Import replaces OG and then reloads the link lists, and LoadOrarendiTablak fills the
 * timetable combo boxes before InitializeOrarendiTabla sizes and empties the grid.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using OfficeOpenXml;
using OrarendGenerator;
using OrarendGenerator.Classes;
using OrarendGenerator.Enums;
using Logic;
using System.IO;

namespace Garvidex
{
    public partial class BaseForm : Form
    {
        #region Events

        /// <summary>
        /// Rebuilds the room links of the entity selected in lbTeremkapcsolatEntitasLista. It
        /// resolves the entity ID, drops every existing link of that ID, then adds one link per
        /// room selected in lbTeremLista. The current room selection therefore becomes the entity's
        /// full set of links, and selecting no rooms leaves the entity with none.
        /// </summary>
        private void TeremLista_SelectedIndexChangedAsync(object sender, EventArgs e)
        {
            try
            {
                // Skips events raised while this form is itself loading or changing lists, so
                // refilling lbTeremLista does not rewrite links.
                if (OnLoading == false)
                {
                    OnLoading = true;
                    int id = 0;
                    // SelectedItem is an object, so each case matches only an equal string; a null
                    // or unknown entity type falls to the default branch.
                    switch (cbTeremkapcsolatTipus.SelectedItem)
                    {
                        case "Tantárgy":
                            // The entity list holds names, so the ID is found by name among active
                            // subjects; Single throws if no active subject or more than one has
                            // that name, and the catch below reports it.
                            id = OG.Tantargyak.Where(x => x.Aktiv).Where(x => x.Nev == lbTeremkapcsolatEntitasLista.SelectedItem.ToString()).Single().HivID;
                            // Filters out this subject's old links into a new list before the new
                            // ones are added, so links are replaced rather than accumulated.
                            OG.TantargyTermek = OG.TantargyTermek.Where(x => x.TantargyID != id).ToList();
                            foreach (var entity in lbTeremLista.SelectedItems)
                            {
                                // Each selected room name is mapped to its active room's HivID; a
                                // name with no single active match throws.
                                var termid = OG.Termek.Where(x => x.Aktiv).Where(x => x.Nev == entity.ToString()).Single().HivID;
                                // Each link gets a fresh ID from the generator before it is added
                                // to OG.
                                OG.AddTantargyTerem(new TantargyTerem(OG.GenerateTantargyTermekId(), id, termid));
                            }
                            break;

                        case "Csoport":
                            // Same replace-all scheme for groups, looked up by name among active
                            // groups.
                            id = OG.Csoportok.Where(x => x.Aktiv).Where(x => x.Nev == lbTeremkapcsolatEntitasLista.SelectedItem.ToString()).Single().HivID;
                            OG.CsoportTermek = OG.CsoportTermek.Where(x => x.CsoportID != id).ToList();
                            foreach (var entity in lbTeremLista.SelectedItems)
                            {
                                // csoportid holds the selected room's HivID, not the group's.
                                var csoportid = OG.Termek.Where(x => x.Aktiv).Where(x => x.Nev == entity.ToString()).Single().HivID;
                                OG.AddCsoportTerem(new CsoportTerem(OG.GenerateCsoportTermekId(), id, csoportid));
                            }
                            break;

                        case "Osztály":
                            // Same replace-all scheme for classes, looked up by name among active
                            // classes.
                            id = OG.Osztalyok.Where(x => x.Aktiv).Where(x => x.Nev == lbTeremkapcsolatEntitasLista.SelectedItem.ToString()).Single().HivID;
                            OG.OsztalyTermek = OG.OsztalyTermek.Where(x => x.OsztalyID != id).ToList();
                            foreach (var entity in lbTeremLista.SelectedItems)
                            {
                                var osztalyid = OG.Termek.Where(x => x.Aktiv).Where(x => x.Nev == entity.ToString()).Single().HivID;
                                OG.AddOsztalyTerem(new OsztalyTerem(OG.GenerateOsztalyTermekId(), id, osztalyid));
                            }
                            break;

                        case "Pedagógus":
                            // For teachers the list items are KeyValuePair<int, string> entries
                            // and the Key is the ID; any other item type makes the cast throw,
                            // which the catch reports.
                            var hozzarendeltPGpair = (KeyValuePair<int, string>)lbTeremkapcsolatEntitasLista.SelectedItem;
                            id = hozzarendeltPGpair.Key;
                            // Drops all of this teacher's existing room links before re-adding the
                            // selected rooms.
                            OG.PedagogusTermek = OG.PedagogusTermek.Where(x => x.PedagogusID != id).ToList();
                            foreach (var entity in lbTeremLista.SelectedItems)
                            {
                                var pgid = OG.Termek.Where(x => x.Aktiv).Where(x => x.Nev == entity.ToString()).Single().HivID;
                                OG.AddPedagogusTermek(new PedagogusTermek(OG.GeneratePedagogusTermekId(), id, pgid));
                            }
                            break;

                        case "Tantárgyfelosztás":
                            // Teaching-assignment items are likewise KeyValuePair entries whose
                            // Key is the ID.
                            var hozzarendeltTFpair = (KeyValuePair<int, string>)lbTeremkapcsolatEntitasLista.SelectedItem;
                            id = hozzarendeltTFpair.Key;
                            OG.TantargyfelosztasTermek = OG.TantargyfelosztasTermek.Where(x => x.TantargyfelosztasID != id).ToList();
                            foreach (var entity in lbTeremLista.SelectedItems)
                            {
                                var tfid = OG.Termek.Where(x => x.Aktiv).Where(x => x.Nev == entity.ToString()).Single().HivID;
                                OG.AddTantargyfelosztasTermek(new TantargyfelosztasTermek(OG.GenerateTantargyfelosztasTermekId(), id, tfid));
                            }
                            break;

                        // Any other or missing type selection is handled exactly like "Tantárgy".
                        default:
                            id = OG.Tantargyak.Where(x => x.Aktiv).Where(x => x.Nev == lbTeremkapcsolatEntitasLista.SelectedItem.ToString()).Single().HivID;
                            OG.TantargyTermek = OG.TantargyTermek.Where(x => x.TantargyID != id).ToList();
                            foreach (var entity in lbTeremLista.SelectedItems)
                            {
                                var termid = OG.Termek.Where(x => x.Aktiv).Where(x => x.Nev == entity.ToString()).Single().HivID;
                                OG.AddTantargyTerem(new TantargyTerem(OG.GenerateTantargyTermekId(), id, termid));
                            }
                            break;
                    }
                    // Cleared only after all links are added, so later selection events are
                    // processed again.
                    OnLoading = false;
                }
            }
            catch
            {
                // Cleared here too, because an exception thrown before the reset would otherwise
                // leave the form ignoring every later event.
                OnLoading = false;
                lblMessage.Text = "Váratlan hiba történt!";
                lblMessage.ForeColor = System.Drawing.Color.OrangeRed;
            }
        }
        /// <summary>
        /// Sets the first room priority and keeps the four slots from repeating a type by swapping.
        /// Example: first = Tantargy, second = Osztaly, and the user picks Osztály for first: temp
        /// = Tantargy, the second slot matches Osztaly and takes Tantargy, then first becomes
        /// Osztaly.
        /// </summary>
        private void PrioritasElsodleges_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                if (OnLoading == false)
                {
                    OnLoading = true;
                    // Remembers the slot's old value, which is given to whichever slot currently
                    // holds the newly chosen type.
                    TeremPrioritasTipus temp = OG.Intezmeny.PrioritasElsodleges;
                    // Stays Tantargy if the selected item matches none of the four names.
                    TeremPrioritasTipus chosen = TeremPrioritasTipus.Tantargy;
                    switch (cbPrioritasElsodleges.SelectedItem)
                    {
                        case "Tantárgy":
                            chosen = TeremPrioritasTipus.Tantargy;
                            break;

                        case "Osztály":
                            chosen = TeremPrioritasTipus.Osztaly;
                            break;

                        case "Csoport":
                            chosen = TeremPrioritasTipus.Csoport;
                            break;

                        case "Pedagógus":
                            chosen = TeremPrioritasTipus.Pedagogus;
                            break;
                    }
                    // The check on this same slot only writes back its own old value; the
                    // assignment below overwrites it anyway.
                    if (OG.Intezmeny.PrioritasElsodleges == chosen)
                        OG.Intezmeny.PrioritasElsodleges = temp;
                    if (OG.Intezmeny.PrioritasMasodlagos == chosen)
                        OG.Intezmeny.PrioritasMasodlagos = temp;
                    if (OG.Intezmeny.PrioritasHarmadlagos == chosen)
                        OG.Intezmeny.PrioritasHarmadlagos = temp;
                    if (OG.Intezmeny.PrioritasNegyedleges == chosen)
                        OG.Intezmeny.PrioritasNegyedleges = temp;
                    // Assigned last, so this slot ends with the chosen type whatever the checks
                    // above did.
                    OG.Intezmeny.PrioritasElsodleges = chosen;
                    // Refills the four priority combo boxes from the swapped values while
                    // OnLoading is still true, so their own change events do nothing.
                    LoadPrioritasLists();
                    OnLoading = false;
                }
            }
            catch
            {
                OnLoading = false;
                lblMessage.Text = "Váratlan hiba történt!";
                lblMessage.ForeColor = System.Drawing.Color.OrangeRed;
            }
        }
        /// <summary>
        /// Sets the second room priority with the same swap: the slot that held the chosen type
        /// receives the second slot's old value.
        /// </summary>
        private void PrioritasMasodlagos_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                if (OnLoading == false)
                {
                    OnLoading = true;
                    TeremPrioritasTipus temp = OG.Intezmeny.PrioritasMasodlagos;
                    TeremPrioritasTipus chosen = TeremPrioritasTipus.Tantargy;
                    switch (cbPrioritasMasodlagos.SelectedItem)
                    {
                        case "Tantárgy":
                            chosen = TeremPrioritasTipus.Tantargy;
                            break;

                        case "Osztály":
                            chosen = TeremPrioritasTipus.Osztaly;
                            break;

                        case "Csoport":
                            chosen = TeremPrioritasTipus.Csoport;
                            break;

                        case "Pedagógus":
                            chosen = TeremPrioritasTipus.Pedagogus;
                            break;
                    }
                    if (OG.Intezmeny.PrioritasElsodleges == chosen)
                        OG.Intezmeny.PrioritasElsodleges = temp;
                    if (OG.Intezmeny.PrioritasMasodlagos == chosen)
                        OG.Intezmeny.PrioritasMasodlagos = temp;
                    if (OG.Intezmeny.PrioritasHarmadlagos == chosen)
                        OG.Intezmeny.PrioritasHarmadlagos = temp;
                    if (OG.Intezmeny.PrioritasNegyedleges == chosen)
                        OG.Intezmeny.PrioritasNegyedleges = temp;
                    // Assigned after the swaps so the second slot ends with the chosen type.
                    OG.Intezmeny.PrioritasMasodlagos = chosen;
                    LoadPrioritasLists();
                    OnLoading = false;
                }
            }
            catch
            {
                OnLoading = false;
                lblMessage.Text = "Váratlan hiba történt!";
                lblMessage.ForeColor = System.Drawing.Color.OrangeRed;
            }
        }
        /// <summary>
        /// Sets the third room priority with the same swap scheme as the first and second slots.
        /// </summary>
        private void PrioritasHarmadlagos_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                if (OnLoading == false)
                {
                    OnLoading = true;
                    TeremPrioritasTipus temp = OG.Intezmeny.PrioritasHarmadlagos;
                    TeremPrioritasTipus chosen = TeremPrioritasTipus.Tantargy;
                    switch (cbPrioritasHarmadlagos.SelectedItem)
                    {
                        case "Tantárgy":
                            chosen = TeremPrioritasTipus.Tantargy;
                            break;

                        case "Osztály":
                            chosen = TeremPrioritasTipus.Osztaly;
                            break;

                        case "Csoport":
                            chosen = TeremPrioritasTipus.Csoport;
                            break;

                        case "Pedagógus":
                            chosen = TeremPrioritasTipus.Pedagogus;
                            break;
                    }
                    if (OG.Intezmeny.PrioritasElsodleges == chosen)
                        OG.Intezmeny.PrioritasElsodleges = temp;
                    if (OG.Intezmeny.PrioritasMasodlagos == chosen)
                        OG.Intezmeny.PrioritasMasodlagos = temp;
                    if (OG.Intezmeny.PrioritasHarmadlagos == chosen)
                        OG.Intezmeny.PrioritasHarmadlagos = temp;
                    if (OG.Intezmeny.PrioritasNegyedleges == chosen)
                        OG.Intezmeny.PrioritasNegyedleges = temp;
                    // Assigned after the swaps so the third slot ends with the chosen type.
                    OG.Intezmeny.PrioritasHarmadlagos = chosen;
                    LoadPrioritasLists();
                    OnLoading = false;
                }
            }
            catch
            {
                OnLoading = false;
                lblMessage.Text = "Váratlan hiba történt!";
                lblMessage.ForeColor = System.Drawing.Color.OrangeRed;
            }
        }
        /// <summary>
        /// Sets the fourth room priority with the same swap scheme as the other three slots.
        /// </summary>
        private void PrioritasNegyedleges_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                if (OnLoading == false)
                {
                    OnLoading = true;
                    TeremPrioritasTipus temp = OG.Intezmeny.PrioritasNegyedleges;
                    TeremPrioritasTipus chosen = TeremPrioritasTipus.Tantargy;
                    switch (cbPrioritasNegyedleges.SelectedItem)
                    {
                        case "Tantárgy":
                            chosen = TeremPrioritasTipus.Tantargy;
                            break;

                        case "Osztály":
                            chosen = TeremPrioritasTipus.Osztaly;
                            break;

                        case "Csoport":
                            chosen = TeremPrioritasTipus.Csoport;
                            break;

                        case "Pedagógus":
                            chosen = TeremPrioritasTipus.Pedagogus;
                            break;
                    }
                    if (OG.Intezmeny.PrioritasElsodleges == chosen)
                        OG.Intezmeny.PrioritasElsodleges = temp;
                    if (OG.Intezmeny.PrioritasMasodlagos == chosen)
                        OG.Intezmeny.PrioritasMasodlagos = temp;
                    if (OG.Intezmeny.PrioritasHarmadlagos == chosen)
                        OG.Intezmeny.PrioritasHarmadlagos = temp;
                    if (OG.Intezmeny.PrioritasNegyedleges == chosen)
                        OG.Intezmeny.PrioritasNegyedleges = temp;
                    // Assigned after the swaps so the fourth slot ends with the chosen type.
                    OG.Intezmeny.PrioritasNegyedleges = chosen;
                    LoadPrioritasLists();
                    OnLoading = false;
                }
            }
            catch
            {
                OnLoading = false;
                lblMessage.Text = "Váratlan hiba történt!";
                lblMessage.ForeColor = System.Drawing.Color.OrangeRed;
            }
        }
        /// <summary>
        /// Lets the user pick an .xlsx file, loads it into an ExcelPackage and replaces OG with the
        /// result of ImportTeremKapcsolat.Import, reporting progress and outcome in lblMessage.
        /// </summary>
        private void ImportTeremkapcsolat_Click(object sender, EventArgs e)
        {
            try
            {
                Stream fileStream = null;
                using (OpenFileDialog dialog = new OpenFileDialog { Filter = "Excel Files (.xlsx)|*.xlsx;" })
                {
                    // This catch covers opening the file, for example when another program keeps
                    // it locked; a workbook that cannot be read fails inside.
                    try
                    {
                        // The && short-circuits, so the file is opened only after the user
                        // confirms the dialog; a cancel skips loading entirely.
                        if (dialog.ShowDialog() == DialogResult.OK && (fileStream = dialog.OpenFile()) != null)
                        {
                            var fileName = dialog.FileName;
                            // Disposes the opened stream once the workbook has been read from it.
                            using (fileStream)
                            {
                                using (var package = new ExcelPackage())
                                {
                                    try
                                    {
                                        lblMessage.ForeColor = System.Drawing.Color.BlueViolet;
                                        lblMessage.Text = "Betöltés folyamatban...";
                                        package.Load(fileStream);
                                        // OG is reassigned only when Import returns; if it throws,
                                        // the assignment is skipped and the previous OG stays in
                                        // place.
                                        OG = ImportTeremKapcsolat.Import(OG, package.Workbook);
                                        lblMessage.ForeColor = System.Drawing.Color.Green;
                                        lblMessage.Text = "Sikeres betöltés!";
                                    }
                                    catch (Exception)
                                    {
                                        // Errors while reading the workbook or importing it end
                                        // here and are shown as a load failure, distinct from the
                                        // file-open message below.
                                        lblMessage.ForeColor = System.Drawing.Color.OrangeRed;
                                        lblMessage.Text = "Hiba történt a betöltés során.";
                                    }
                                }
                            }
                        }
                    }
                    catch
                    {
                        lblMessage.Text = "Hiba történt. A fájl valószínűleg meg van nyitva. Kérjük, próbálkozzon újra.";
                        lblMessage.ForeColor = System.Drawing.Color.OrangeRed;
                    }
                }
                // Runs whether the dialog was cancelled, the load failed or it succeeded, so the
                // room link lists are always rebuilt from the current OG.
                LoadTeremkapcsolatok();
            }
            catch
            {
                // Resets the loading guard in case an exception escaped while the lists were being
                // rebuilt.
                OnLoading = false;
                lblMessage.Text = "Váratlan hiba történt!";
                lblMessage.ForeColor = System.Drawing.Color.OrangeRed;
            }
        }
        /// <summary>
        /// Asks for a target path, writes the room links of OG to a new workbook through
        /// ExportTeremKapcsolat.Export, and reports success or failure in lblMessage.
        /// </summary>
        private void ExportTeremkapcsolat_Click(object sender, EventArgs e)
        {
            try
            {
                SaveFileDialog saveFileDialog = new SaveFileDialog { Filter = "Excel fájl (.xlsx) |*.xlsx", Title = "Táblák mentése" };
                saveFileDialog.ShowDialog();
                // A cancelled dialog leaves FileName empty, so nothing is written and no message
                // is shown.
                if (saveFileDialog.FileName != "")
                {
                    // Adds the extension when the last five characters differ from ".xlsx"; for
                    // example "tablak" becomes "tablak.xlsx". The comparison is case-sensitive.
                    if (saveFileDialog.FileName.Substring(saveFileDialog.FileName.Length - 5) != ".xlsx")
                        saveFileDialog.FileName += ".xlsx";
                    var fileInfo = new FileInfo(saveFileDialog.FileName);
                    using (var excel = new ExcelPackage())
                        ExportTeremKapcsolat.Export(OG, excel).SaveAs(fileInfo);
                    lblMessage.Text = "Sikeres exportálás!";
                    lblMessage.ForeColor = System.Drawing.Color.Green;
                }
            }
            catch
            {
                // Any failure, including a target file locked by another program, ends here.
                lblMessage.Text = "Exportálás sikertelen. A fájl valószínűleg meg van nyitva.";
                lblMessage.ForeColor = System.Drawing.Color.OrangeRed;
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Scans every control in the panel and returns the first one whose cell position equals
        /// the given column and row, or null when no control sits in that cell.
        /// </summary>
        public Control GetAnyControlAt(TableLayoutPanel panel, int column, int row)
        {
            foreach (Control control in panel.Controls)
            {
                TableLayoutPanelCellPosition position = panel.GetCellPosition(control);
                if (position.Column == column && position.Row == row)
                    return control;
            }
            return null;
        }
        private void LoadOrarendiTablak() // The initial creation of the orarendi table view
        {
            try
            {
                // Set for the whole setup so handlers that check OnLoading ignore the selection
                // changes made below.
                OnLoading = true;
                cbOrarendEntitasTipus.Items.Clear();
                cbOrarendEntitasTipus.Items.Add("Osztály");
                cbOrarendEntitasTipus.Items.Add("Csoport");
                cbOrarendEntitasTipus.Items.Add("Tantárgy");
                cbOrarendEntitasTipus.Items.Add("Pedagógus");
                cbOrarendEntitasTipus.Items.Add("Terem");
                cbOrarendEntitasTipus.Items.Add("Tanóra");
                // Osztály is the default entity type, which is why the class list is loaded next.
                cbOrarendEntitasTipus.SelectedItem = "Osztály";
                LoadOrarendiTablakOsztalyList();
                // Resizes and empties the grid after the list is filled; the grid stays hidden
                // afterwards.
                InitializeOrarendiTabla();
                // Hides the entity-name label and the lesson-, teacher- and room-specific
                // controls, leaving only the type combo and the entity list visible.
                lblOrarenditablaEntitasNeve.Visible = false;
                gbOrahely.Visible = false;
                cbOrarendEntitasTipus.Visible = true;
                lbOrarendEntitasLista.Visible = true;
                cbAznapTobb.Visible = false;
                lblOrarendTanoraDupla.Visible = false;
                ntbOrarendTanoraDupla.Visible = false;
                btnOsztalyOrahelyeinekGeneralasa.Visible = false;
                cbOrarendTanoraElhelyezes.Visible = false;
                // Items are cleared before being re-added, so calling this setup again does not
                // duplicate the placement choices.
                cbOrarendTanoraElhelyezes.Items.Clear();
                cbOrarendTanoraElhelyezes.Items.Add("Bárhol elhelyezhető");
                cbOrarendTanoraElhelyezes.Items.Add("Inkább egymást követő napokon");
                cbOrarendTanoraElhelyezes.Items.Add("Inkább egymástól távoli napokon");
                cbOrarendTanoraElhelyezes.SelectedItem = "Bárhol elhelyezhető";
                cbOrarendPedagogusElhelyezes.Visible = false;
                // The teacher placement combo is reset the same way and defaults to "Bárhol
                // elhelyezhető".
                cbOrarendPedagogusElhelyezes.Items.Clear();
                cbOrarendPedagogusElhelyezes.Items.Add("Bárhol elhelyezhető");
                cbOrarendPedagogusElhelyezes.Items.Add("Inkább egyszerre legyenek a tanórák");
                cbOrarendPedagogusElhelyezes.Items.Add("Inkább szünetek legyenek a tanórák közt");
                cbOrarendPedagogusElhelyezes.SelectedItem = "Bárhol elhelyezhető";
                cbOrarendTeremTobbOra.Visible = false;
                // Cleared only after every control is set, so later user selections are handled
                // normally.
                OnLoading = false;
            }
            catch
            {
                OnLoading = false;
                lblMessage.Text = "Váratlan hiba történt!";
                lblMessage.ForeColor = System.Drawing.Color.OrangeRed;
            }
        }
        /// <summary>
        /// Sizes tlpOrarendiTabla to the institution's day and hour ranges, sets fixed cell sizes
        /// and border style, and removes all existing cell controls. The panel is left hidden.
        /// </summary>
        private void InitializeOrarendiTabla()
        {
            try
            {
                // Hidden while its layout and contents are rebuilt; nothing here makes it visible
                // again.
                tlpOrarendiTabla.Visible = false;
                // Example: LegelsoNap = 1 and LegutolsoNap = 5 give 5 - 1 + 2 = 6 columns, one
                // header column plus five day columns; a reversed range falls back to 2.
                tlpOrarendiTabla.ColumnCount = OG.Intezmeny.LegutolsoNap < OG.Intezmeny.LegelsoNap ? 2 : (OG.Intezmeny.LegutolsoNap - OG.Intezmeny.LegelsoNap + 2); // continuous range between the firs and last day + another for the group names
                // Example: LegelsoOra = 1 and LegutolsoOra = 8 give 8 - 1 + 2 = 9 rows; a reversed
                // range falls back to 2.
                tlpOrarendiTabla.RowCount = OG.Intezmeny.LegelsoOra > OG.Intezmeny.LegutolsoOra ? 2 : (OG.Intezmeny.LegutolsoOra - OG.Intezmeny.LegelsoOra + 2); // continuous range between the firs and last hour + another for the day names
                foreach (ColumnStyle t in tlpOrarendiTabla.ColumnStyles)
                {
                    t.SizeType = SizeType.Absolute;
                    // Integer division spreads a width of 740 across the columns; with 6 columns
                    // each is 123.
                    t.Width = 740 / tlpOrarendiTabla.ColumnCount;
                }
                foreach (RowStyle t in tlpOrarendiTabla.RowStyles)
                {
                    t.SizeType = SizeType.Absolute;
                    // Divides by one more than RowCount; with 9 rows each row is 320 / 10 = 32
                    // high.
                    t.Height = 320 / (tlpOrarendiTabla.RowCount + 1);
                }
                tlpOrarendiTabla.Invalidate();
                tlpOrarendiTabla.CellBorderStyle = TableLayoutPanelCellBorderStyle.Single;
                tlpOrarendiTabla.BackColor = Color.WhiteSmoke;
                // Disposes and clears all cell controls, so later code adds the header labels and
                // entries from scratch.
                foreach (Control cella in tlpOrarendiTabla.Controls.Cast<Control>().ToList())
                    cella.Dispose();
                tlpOrarendiTabla.Controls.Clear();
            }
            catch
            {
                // Resets the loading guard and shows the generic error if sizing or clearing the
                // grid throws.
                OnLoading = false;
                lblMessage.Text = "Váratlan hiba történt!";
                lblMessage.ForeColor = System.Drawing.Color.OrangeRed;
            }
        }
        #endregion
    }
}
