/*
 * Lets the user change the status or room of chosen time slots in the timetable tables of the
 * selected entities, load and save those tables as Excel workbooks, check the data before
 * generation and run the generation. The slot methods turn the grid position held in
 * AktualisOrahelyNap and AktualisOrahelyOra into day and period numbers relative to the
 * institution's first day and period, and a 0 in either means a whole row, a whole column or the
 * whole table. LoadGenerateTab builds a filtered Generator in the help field and writes its errors
 * and warnings into the labels; any error disables the generate button. BtnGenerate_Click keeps a
 * snapshot in OGRevert and starts the worker, BwDoWork replaces OG with the generated result,
 * BwProgressChanged shows the outcome, and CancelGeneralas_Click restores OG from the snapshot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using OfficeOpenXml;
using System.IO;
using OrarendGenerator;
using OrarendGenerator.Classes;
using OrarendGenerator.Enums;
using Logic;
using Garvidex.Classes;
using System.Drawing;

namespace Garvidex
{
    public partial class BaseForm : Form
    {
        /// <summary>
        /// Applies one slot status to the selected cell, row, column or whole grid of every table
        /// that belongs to an entity picked in the list, then closes the slot panel and shows the
        /// list again.
        /// </summary>
        private void OrahelyBeallitas(OrarendSzerkesztoOraHelyStatusz statusz)
        {
            // The grid counts from 1, so the offset 1 - LegelsoOra maps grid column 1 to the first
            // period. For example, with LegelsoOra 0, grid column 3 gives ora = 3 - 1 = 2; with
            // LegelsoOra 1 it gives 3. The day is mapped the same way from LegelsoNap.
            int uresora = 1 - OG.Intezmeny.LegelsoOra;
            var ora = AktualisOrahelyOra - uresora;
            uresora = 1 - OG.Intezmeny.LegelsoNap;
            var nap = AktualisOrahelyNap - uresora;

            // The numbers are the EntitasTipus codes that the tables use: 0 lesson, 2 teacher, 3
            // subject, 4 group, 5 class, 6 room, the same mapping LoadGenerateTab filters on. An
            // unknown selection falls back to classes.
            int type = 5;
            List<OrarendiTabla> tablak = null;
            var hividlist = new List<int>();
            switch (cbOrarendEntitasTipus.SelectedItem)
            {
                case "Tantárgy":
                    type = 3;
                    // Subjects, groups, classes and rooms are picked by matching their Nev against
                    // the selected list entries, and only active ones count, so two active
                    // entities with the same name are both affected.
                    foreach (var item in OG.Tantargyak.Where(x => x.Aktiv).Where(x => lbOrarendEntitasLista.SelectedItems.Contains(x.Nev)))
                    {
                        hividlist.Add(item.HivID);
                    }
                    break;
                case "Csoport":
                    type = 4;
                    foreach (var item in OG.Csoportok.Where(x => x.Aktiv).Where(x => lbOrarendEntitasLista.SelectedItems.Contains(x.Nev)))
                    {
                        hividlist.Add(item.HivID);
                    }
                    break;
                case "Osztály":
                    type = 5;
                    foreach (var item in OG.Osztalyok.Where(x => x.Aktiv).Where(x => lbOrarendEntitasLista.SelectedItems.Contains(x.Nev)))
                    {
                        hividlist.Add(item.HivID);
                    }
                    break;
                case "Pedagógus":
                    type = 2;
                    // For teachers and lessons the list holds KeyValuePair<int, string> items, and
                    // the key is taken directly as the id.
                    foreach (KeyValuePair<int, string> item in lbOrarendEntitasLista.SelectedItems)
                    {
                        hividlist.Add(item.Key);
                    }
                    break;
                case "Terem":
                    type = 6;
                    foreach (var item in OG.Termek.Where(x => x.Aktiv).Where(x => lbOrarendEntitasLista.SelectedItems.Contains(x.Nev)))
                    {
                        hividlist.Add(item.HivID);
                    }
                    break;
                case "Tanóra":
                    type = 0;
                    foreach (KeyValuePair<int, string> item in lbOrarendEntitasLista.SelectedItems)
                    {
                        hividlist.Add(item.Key);
                    }
                    break;
                default:
                    type = 5;
                    foreach (var item in OG.Osztalyok.Where(x => x.Aktiv).Where(x => lbOrarendEntitasLista.SelectedItems.Contains(x.Nev)))
                    {
                        hividlist.Add(item.HivID);
                    }
                    break;
            }

            try
            {
                // A table is affected only when both its entity type and its HivEntitasID match
                // the selection.
                tablak = OG.OrarendiTablak.Where(x => x.EntitasTipus == type && hividlist.Contains(x.HivEntitasID)).ToList();
            }
            catch { }

            foreach (var tabla in tablak)
            {
                // Each affected table loses its Generalt flag as soon as any of its slots may be
                // edited.
                tabla.Generalt = false;
                foreach (var orahely in tabla.OraHelyek)
                {
                    // The four branches cover the clicked position. Both values 0 sets every slot.
                    // Day 0 sets that period on every day. Period 0 sets every period of that day.
                    // Otherwise only the single matching slot is set. For example, day 0 with grid
                    // period 2 and LegelsoOra 1 sets every slot whose Ora is 2.
                    if (AktualisOrahelyNap == 0 && AktualisOrahelyOra == 0)
                    {
                        orahely.OraHelyStatusz = statusz;
                        continue;
                    }
                    else if (AktualisOrahelyNap == 0 && orahely.Ora == ora)
                    {
                        orahely.OraHelyStatusz = statusz;
                        continue;
                    }
                    else if (AktualisOrahelyOra == 0 && orahely.Nap == nap)
                    {
                        orahely.OraHelyStatusz = statusz;
                        continue;
                    }
                    else if (orahely.Nap == nap && orahely.Ora == ora)
                    {
                        orahely.OraHelyStatusz = statusz;
                        continue;
                    }
                }
            }
            // The edited tables are shown again through LoadOrarendiTabla before the panel switch
            // below.
            LoadOrarendiTabla(tablak);

            lbOrarendEntitasLista.Visible = true;
            cbOrarendEntitasTipus.Visible = true;
            gbOrahely.Visible = false;
        }

        /// <summary>
        /// Each of the following handlers only passes its own status to OrahelyBeallitas, so every
        /// status button shares the same selection and position logic.
        /// </summary>
        private void OrahelySzabad_Click(object sender, EventArgs e)
        {
            OrahelyBeallitas(OrarendSzerkesztoOraHelyStatusz.LehetsegesOra);
        }

        private void OrahelyNemSzabad_Click(object sender, EventArgs e)
        {
            OrahelyBeallitas(OrarendSzerkesztoOraHelyStatusz.NemLehetsegesOra);
        }

        private void OrahelyKorlatozott1_Click(object sender, EventArgs e)
        {
            OrahelyBeallitas(OrarendSzerkesztoOraHelyStatusz.KorlatozottanLehetsegesOra1);
        }

        private void OrahelyKorlatozott2_Click(object sender, EventArgs e)
        {
            OrahelyBeallitas(OrarendSzerkesztoOraHelyStatusz.KorlatozottanLehetsegesOra2);
        }

        private void OrahelyKorlatozott3_Click(object sender, EventArgs e)
        {
            OrahelyBeallitas(OrarendSzerkesztoOraHelyStatusz.KorlatozottanLehetsegesOra3);
        }

        private void OrahelyKorlatozott4_Click(object sender, EventArgs e)
        {
            OrahelyBeallitas(OrarendSzerkesztoOraHelyStatusz.KorlatozottanLehetsegesOra4);
        }

        private void OrahelyKorlatozott5_Click(object sender, EventArgs e)
        {
            OrahelyBeallitas(OrarendSzerkesztoOraHelyStatusz.KorlatozottanLehetsegesOra5);
        }

        private void OrahelySzabadKotelezo_Click(object sender, EventArgs e)
        {
            OrahelyBeallitas(OrarendSzerkesztoOraHelyStatusz.KotelezoOra);
        }

        private void OrahelyLefoglalt_Click(object sender, EventArgs e)
        {
            OrahelyBeallitas(OrarendSzerkesztoOraHelyStatusz.LefoglaltOra);
        }

        /// <summary>
        /// Assigns the room chosen in the combo box to the slots at the current position of the
        /// selected lesson's table. OnLoading blocks re-entry while it is set and is cleared again
        /// on both exit paths.
        /// </summary>
        private void OrahelyTerem_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!OnLoading)
            {
                OnLoading = true;
                OrarendiTabla tabla = null;
                // Combo and list items are KeyValuePair<int, string>, and their keys are the room
                // id and the lesson id.
                var terem = (KeyValuePair<int, string>)cbOrahelyTerem.SelectedItem;
                var temreid = terem.Key;
                var uresora = 1 - OG.Intezmeny.LegelsoOra;
                var ora = AktualisOrahelyOra - uresora;
                uresora = 1 - OG.Intezmeny.LegelsoNap;
                var nap = AktualisOrahelyNap - uresora;
                var orarend = (KeyValuePair<int, string>)lbOrarendEntitasLista.SelectedItem;
                var id = orarend.Key;

                try
                {
                    // Single requires exactly one lesson table (type 0) for the id. Zero or
                    // several matches throw, which ends up as the generic error message with
                    // OnLoading reset.
                    tabla = OG.OrarendiTablak.Where(x => x.EntitasTipus == 0 && x.HivEntitasID == id).Single();
                }
                catch
                {
                    OnLoading = false;
                    lblMessage.Text = "Váratlan hiba történt!";
                    lblMessage.ForeColor = Color.OrangeRed;
                    return;
                }

                foreach (var orahely in tabla.OraHelyek)
                {
                    // The same four position cases as in OrahelyBeallitas decide which slots get
                    // the room: everything, a period across all days, a whole day, or one slot.
                    if (AktualisOrahelyNap == 0 && AktualisOrahelyOra == 0)
                    {
                        orahely.HivTeremID = temreid;
                        continue;
                    }
                    else if (AktualisOrahelyNap == 0 && orahely.Ora == ora)
                    {
                        orahely.HivTeremID = temreid;

                        continue;
                    }
                    else if (AktualisOrahelyOra == 0 && orahely.Nap == nap)
                    {
                        orahely.HivTeremID = temreid;
                        continue;
                    }
                    else if (orahely.Nap == nap && orahely.Ora == ora)
                    {
                        orahely.HivTeremID = temreid;
                        continue;
                    }
                }

                OnLoading = false;
            }
        }

        /// <summary>
        /// Leaves the slot panel without changing anything and shows the entity list and type
        /// selector again.
        /// </summary>
        private void OrahelyVissza_Click(object sender, EventArgs e)
        {
            lbOrarendEntitasLista.Visible = true;
            cbOrarendEntitasTipus.Visible = true;
            gbOrahely.Visible = false;
        }

        /// <summary>
        /// Imports timetable tables from an .xlsx workbook into OG through
        /// ImportOrarendiTabla.Import, which returns the Generator that replaces OG.
        /// LoadOrarendiTablak runs afterwards whether or not a file was chosen.
        /// </summary>
        private void LoadOrarendiTablak_Click(object sender, EventArgs e)
        {
            try
            {
                Stream stream = null;
                using (var openFIleDialog = new OpenFileDialog { Filter = "Excel Files (.xlsx)|*.xlsx;" })
                {
                    try
                    {
                        // The inner catch covers failures while opening the chosen file and
                        // reports that the file is probably open elsewhere; the catch further in
                        // covers failures while parsing or importing.
                        if (openFIleDialog.ShowDialog() == DialogResult.OK)
                            if ((stream = openFIleDialog.OpenFile()) != null)
                            {
                                string filePath = openFIleDialog.FileName;
                                using (stream)
                                {
                                    using (ExcelPackage package = new ExcelPackage())
                                    {
                                        try
                                        {
                                            lblMessage.ForeColor = Color.BlueViolet;
                                            lblMessage.Text = "Betöltés folyamatban...";
                                            package.Load(stream);
                                            OG = ImportOrarendiTabla.Import(OG, package.Workbook);
                                            // The success message appears only when the imported
                                            // data contains at least one teacher; otherwise the
                                            // in-progress text stays.
                                            if (OG.Pedagogusok.Count() > 0)
                                            {
                                                lblMessage.Text = "Sikeres betöltés!";
                                                lblMessage.ForeColor = System.Drawing.Color.Green;
                                            }
                                        }
                                        catch (Exception)
                                        {
                                            lblMessage.ForeColor = Color.OrangeRed;
                                            lblMessage.Text = "Hiba történt a betöltés során.";
                                        }
                                    }
                                }
                            }
                    }
                    catch
                    {
                        lblMessage.Text = $"Hiba történt. A fájl valószínűleg meg van nyitva. Kérjük, próbálkozzon újra.";
                        lblMessage.ForeColor = Color.OrangeRed;
                    }
                }
                LoadOrarendiTablak();
            }
            catch
            {
                OnLoading = false;
                lblMessage.Text = "Váratlan hiba történt!";
                lblMessage.ForeColor = System.Drawing.Color.OrangeRed;
            }
        }

        /// <summary>
        /// Exports all timetable tables in OG to an .xlsx file chosen by the user. The dialog
        /// result is not checked, so an empty FileName is what marks a cancelled dialog.
        /// </summary>
        private void SaveOrarendiTablak_Click(object sender, EventArgs e)
        {
            try
            {
                SaveFileDialog dialog = new SaveFileDialog();
                dialog.Filter = "Excel fájl (.xlsx) |*.xlsx";
                dialog.Title = "Táblák mentése";
                dialog.ShowDialog();

                if (dialog.FileName != "")
                {
                    // Appends the extension when the last five characters are not ".xlsx"; the
                    // comparison is case-sensitive, so "tablak.XLSX" becomes "tablak.XLSX.xlsx".
                    if (dialog.FileName.Substring(dialog.FileName.Length - 5) != ".xlsx")
                        dialog.FileName += ".xlsx";

                    FileInfo excolFile = new FileInfo(dialog.FileName);
                    using (ExcelPackage excelPackage = new ExcelPackage())
                    {
                        // ExportOrarendiTabla.Export fills the package and returns it; SaveAs
                        // writes it to the chosen path, and any failure lands in the catch with
                        // the file-in-use message.
                        ExportOrarendiTabla.Export(OG, excelPackage).SaveAs(excolFile);
                    }
                    lblMessage.Text = $"Sikeres exportálás! ";
                    lblMessage.ForeColor = System.Drawing.Color.Green;
                }
            }
            catch
            {
                lblMessage.Text = $"Exportálás sikertelen. A fájl valószínűleg meg van nyitva.";
                lblMessage.ForeColor = System.Drawing.Color.OrangeRed;
            }
        }

        /// <summary>
        /// Prepares the generation tab. It builds a Generator from OG in the help field, keeps only
        /// active entities and the tables that belong to them, runs room and slot preparation on
        /// it, and then fills the five check labels.
        /// </summary>
        private void LoadGenerateTab()
        {
            btnGenerate.Visible = true;
            btnCancelGeneralas.Visible = false;

            lblOsztalyokHibaiNev.Text = "Osztályok hibái, inkonzisztenciái:";

            lblOsztalyokHibaiNev.Visible = true;
            lblErrorOsztaly.Visible = true;

            lblCsoportokHibaiNev.Visible = true;
            lblErrorCsoport.Visible = true;

            lblPedagogusokHibaiNev.Visible = true;
            lblErrorPedagogus.Visible = true;

            lblTantargyakHibaiNev.Visible = true;
            lblErrorTantargy.Visible = true;

            lblTermekHibaiNev.Visible = true;
            lblErrorTerem.Visible = true;

            lblTanorakHibaiNev.Visible = true;
            lblErrorTanora.Visible = true;

            cbLyukasOra.Checked = OG.SzabadLyukasora;

            bool helpresult = false;
            string errorstring = "";

            // help is replaced on every call, so the Get...Errors and Get...Warnings helpers below
            // always read the data prepared here.
            help = new Generator(this.OG);

            var gh = new OrarendGeneratorHelper();
            help.Csoportok = help.Csoportok.Where(x => x.Aktiv).ToList();
            help.Osztalyok = help.Osztalyok.Where(x => x.Aktiv).ToList();
            help.Pedagogusok = help.Pedagogusok.Where(x => x.Aktiv).ToList();
            help.Tantargyak = help.Tantargyak.Where(x => x.Aktiv).ToList();
            help.Termek = help.Termek.Where(x => x.Aktiv).ToList();
            help.Tanorak = help.Tanorak.Where(x => x.Aktiv).ToList();
            // A table is kept only when an active entity of the type its EntitasTipus names has
            // the table's HivEntitasID. Types 0 and 1 are both checked against lessons, and a
            // table with any other type code is dropped.
            help.OrarendiTablak = help.OrarendiTablak.Where(x =>
            (
            help.Tanorak.Any(y => y.Aktiv && y.HivID == x.HivEntitasID) && x.EntitasTipus == 0)
            || (help.Tanorak.Any(y => y.Aktiv && y.HivID == x.HivEntitasID) && x.EntitasTipus == 1)
            || (help.Pedagogusok.Any(y => y.Aktiv && y.HivID == x.HivEntitasID) && x.EntitasTipus == 2)
            || (help.Tantargyak.Any(y => y.Aktiv && y.HivID == x.HivEntitasID) && x.EntitasTipus == 3)
            || (help.Csoportok.Any(y => y.Aktiv && y.HivID == x.HivEntitasID) && x.EntitasTipus == 4)
            || (help.Osztalyok.Any(y => y.Aktiv && y.HivID == x.HivEntitasID) && x.EntitasTipus == 5)
            || (help.Termek.Any(y => y.Aktiv && y.HivID == x.HivEntitasID) && x.EntitasTipus == 6)).ToList();

            // Room generation runs first, and the lesson slot refresh runs on its result; the
            // checks below are made on the data after both steps.
            help = gh.TeremGeneralas(help);
            help = gh.TanoraOrahelyFrissites(help);

            // Each category follows the same pattern. Errors turn the label red and set
            // helpresult. Warnings are looked up only when there are no errors and turn it
            // goldenrod. With neither, the label shows a green all-clear message.
            errorstring = GetOsztalyErrors();
            if (errorstring.Length > 0)
            {
                helpresult = true;
                lblErrorOsztaly.Text = errorstring;
                lblErrorOsztaly.ForeColor = Color.OrangeRed;
            }
            else
            {
                errorstring = GetOsztalyWarnings();
                if (errorstring.Length > 0)
                {
                    lblErrorOsztaly.Text = errorstring;
                    lblErrorOsztaly.ForeColor = Color.Goldenrod;
                }
                else
                {
                    lblErrorOsztaly.Text = "A rendszer nem talált semmilyen problémát.";
                    lblErrorOsztaly.ForeColor = Color.Green;
                }
            }

            errorstring = GetCsoportErrors();
            if (errorstring.Length > 0)
            {
                helpresult = true;
                lblErrorCsoport.Text = errorstring;
                lblErrorCsoport.ForeColor = Color.OrangeRed;
            }
            else
            {
                errorstring = GetCsoportWarnings();
                if (errorstring.Length > 0)
                {
                    lblErrorCsoport.Text = errorstring;
                    lblErrorCsoport.ForeColor = Color.Goldenrod;
                }
                else
                {
                    lblErrorCsoport.Text = "A rendszer nem talált semmilyen problémát.";
                    lblErrorCsoport.ForeColor = Color.Green;
                }
            }

            errorstring = GetPedagogusErrors();
            if (errorstring.Length > 0)
            {
                helpresult = true;
                lblErrorPedagogus.Text = errorstring;
                lblErrorPedagogus.ForeColor = Color.OrangeRed;
            }
            else
            {
                errorstring = GetPedagogusWarnings();
                if (errorstring.Length > 0)
                {
                    lblErrorPedagogus.Text = errorstring;
                    lblErrorPedagogus.ForeColor = Color.Goldenrod;
                }
                else
                {
                    lblErrorPedagogus.Text = "A rendszer nem talált semmilyen problémát.";
                    lblErrorPedagogus.ForeColor = Color.Green;
                }
            }

            errorstring = GetTeremErrors();
            if (errorstring.Length > 0)
            {
                helpresult = true;
                lblErrorTerem.Text = errorstring;
                lblErrorTerem.ForeColor = Color.OrangeRed;
            }
            else
            {
                errorstring = GetTeremWarnings();
                if (errorstring.Length > 0)
                {
                    lblErrorTerem.Text = errorstring;
                    lblErrorTerem.ForeColor = Color.Goldenrod;
                }
                else
                {
                    lblErrorTerem.Text = "A rendszer nem talált semmilyen problémát.";
                    lblErrorTerem.ForeColor = Color.Green;
                }
            }

            errorstring = GetTanoraErrors();
            if (errorstring.Length > 0)
            {
                helpresult = true;
                lblErrorTanora.Text = errorstring;
                lblErrorTanora.ForeColor = Color.OrangeRed;
            }
            else
            {
                errorstring = GetTanoraWarnings();
                if (errorstring.Length > 0)
                {
                    lblErrorTanora.Text = errorstring;
                    lblErrorTanora.ForeColor = Color.Goldenrod;
                }
                else
                {
                    lblErrorTanora.Text = "A rendszer nem talált semmilyen problémát.";
                    lblErrorTanora.ForeColor = Color.Green;
                }
            }

            // Generation is allowed only when no category reported an error; warnings alone do not
            // block it.
            if (helpresult)
            {
                btnGenerate.Enabled = false;
            }
            else
            {
                btnGenerate.Enabled = true;
            }
        }

        /// <summary>
        /// Each of these helpers joins its list from help with "; " and returns an empty string for
        /// an empty list, which is what LoadGenerateTab tests with Length.
        /// </summary>
        private string GetOsztalyErrors()
        {
            var list = help.GetOsztalyErrors();
            if (list.Count == 0)
                return "";
            else
            {
                return string.Join("; ", list.Select(n => n.ToString()).ToArray());
            }
        }

        private string GetOsztalyWarnings()
        {
            var list = help.GetOsztalyWarnings();
            if (list.Count == 0)
                return "";
            else
            {
                return string.Join("; ", list.Select(n => n.ToString()).ToArray());
            }
        }

        private string GetCsoportErrors()
        {
            var list = help.GetCsoportErrors();
            if (list.Count == 0)
                return "";
            else
            {
                return string.Join("; ", list.Select(n => n.ToString()).ToArray());
            }
        }

        private string GetCsoportWarnings()
        {
            var list = help.GetCsoportWarnings();
            if (list.Count == 0)
                return "";
            else
            {
                return string.Join("; ", list.Select(n => n.ToString()).ToArray());
            }
        }

        private string GetPedagogusErrors()
        {
            var list = help.GetPedagogusErrors();
            if (list.Count == 0)
                return "";
            else
            {
                return string.Join("; ", list.Select(n => n.ToString()).ToArray());
            }
        }

        private string GetPedagogusWarnings()
        {
            var list = help.GetPedagogusWarnings();
            if (list.Count == 0)
                return "";
            else
            {
                return string.Join("; ", list.Select(n => n.ToString()).ToArray());
            }
        }

        private string GetTeremErrors()
        {
            var list = help.GetTeremErrors();
            if (list.Count == 0)
                return "";
            else
            {
                return string.Join("; ", list.Select(n => n.ToString()).ToArray());
            }
        }

        private string GetTeremWarnings()
        {
            var list = help.GetTeremWarnings();
            if (list.Count == 0)
                return "";
            else
            {
                return string.Join("; ", list.Select(n => n.ToString()).ToArray());
            }
        }

        private string GetTanoraErrors()
        {
            var list = help.GetTanoraErrors();
            if (list.Count == 0)
                return "";
            else
            {
                return string.Join("; ", list.Select(n => n.ToString()).ToArray());
            }
        }

        private string GetTanoraWarnings()
        {
            var list = help.GetTanoraWarnings();
            if (list.Count == 0)
                return "";
            else
            {
                return string.Join("; ", list.Select(n => n.ToString()).ToArray());
            }
        }

        /// <summary>
        /// Starts generation on the background worker. Before that it swaps the generate and cancel
        /// buttons and hides the other tab panels, and it stores a copy of OG in OGRevert for
        /// CancelGeneralas_Click to restore.
        /// </summary>
        private void BtnGenerate_Click(object sender, EventArgs e)
        {
            try
            {
                lblMessage.ForeColor = Color.BlueViolet;
                lblMessage.Text = "Generálás folyamatban... Kérem várjon türelemmel.";
                // Update repaints the control at once, so the new text and buttons appear before
                // the worker is started.
                lblMessage.Update();
                btnCancelGeneralas.Visible = true;
                btnCancelGeneralas.Update();
                btnGenerate.Visible = false;
                btnGenerate.Update();
                pnlTabInaktivalasok.Visible = false;
                pnlTabAlapbeallitasok.Visible = false;
                pnlTabCsoportkapcsolatok.Visible = false;
                pnlTabOrarenditablak.Visible = false;
                pnlTabTeremkapcsolatok.Visible = false;
                OGRevert = new Generator(OG);
                SetBackgroundWorker();
                bw.RunWorkerAsync();
                if (bw.IsBusy)
                {
                    lblMessage.ForeColor = Color.BlueViolet;
                    lblMessage.Text = "Generálás folyamatban... Kérem várjon türelemmel.";
                    lblMessage.Update();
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
        /// Runs on the worker. It builds a fresh Generator from OG, generates rooms, copies the
        /// gap-lesson checkbox and the minimum ready status from the form, starts with an empty
        /// SzabalyList, and stores the result of OrarendGeneralas back into OG.
        /// </summary>
        private void BwDoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            var gh = new OrarendGeneratorHelper();
            Generator Gn = new Generator(this.OG);
            Gn = gh.TeremGeneralas(Gn);
            Gn.SzabadLyukasora = cbLyukasOra.Checked;
            Gn.SzabalyList = new List<string>();
            Gn.MinimumReadyStatus = Convert.ToInt32(ntbGenerationStanding.Value);
            // OG is replaced by the generated Generator here, whether or not generation finished,
            // and BwProgressChanged reads Kesz and SzabalyList from it.
            OG = gh.OrarendGeneralas(Gn);
            // The single ReportProgress call at the end is how the finished result reaches
            // BwProgressChanged.
            bw.ReportProgress(100);
        }

        /// <summary>
        /// Shows the generation outcome. On success it calls SetEredmenyek. On failure it reuses
        /// the class error label for the rule messages, one per line, and hides the other check
        /// groups. In both cases it swaps the buttons back.
        /// </summary>
        private void BwProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
            if (OG.Kesz)
            {
                lblMessage.ForeColor = Color.Green;
                lblMessage.Text = "Generálás sikeres!";
                lblMessage.Update();
                SetEredmenyek();
            }
            else
            {
                lblMessage.ForeColor = Color.OrangeRed;
                lblMessage.Text = "A generálás sikertelenül zárult :(";
                lblMessage.Update();
                lblOsztalyokHibaiNev.Text = "Generálás során felfedezett hibák:";
                lblErrorOsztaly.Text = "";
                foreach (var item in OG.SzabalyList)
                {
                    lblErrorOsztaly.Text += item;
                    lblErrorOsztaly.Text += "\r\n";
                }
                lblCsoportokHibaiNev.Visible = false;
                lblErrorCsoport.Visible = false;

                lblPedagogusokHibaiNev.Visible = false;
                lblErrorPedagogus.Visible = false;

                lblTantargyakHibaiNev.Visible = false;
                lblErrorTantargy.Visible = false;

                lblTermekHibaiNev.Visible = false;
                lblErrorTerem.Visible = false;

                lblTanorakHibaiNev.Visible = false;
                lblErrorTanora.Visible = false;
            }

            btnCancelGeneralas.Visible = false;
            btnGenerate.Visible = true;
        }

        /// <summary>
        /// Stops and disposes the worker, rebuilds the generation tab, and then replaces OG with a
        /// new Generator built from the OGRevert snapshot taken when generation started.
        /// </summary>
        private void CancelGeneralas_Click(object sender, EventArgs e)
        {
            bw.Abort();
            bw.Dispose();
            SetTabGeneralas();
            OG = new Generator(OGRevert);
            lblMessage.ForeColor = Color.Green;
            lblMessage.Text = "Generálás megszakítva!";
        }
    }
}
