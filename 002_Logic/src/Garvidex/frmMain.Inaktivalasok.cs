/*
 * Drives the inactivation tab of the main form and the switch to the generation tab. The user
 * picks an entity type in cbInaktivalasTipus, and the matching list loader fills
 * lbInaktivalasList. Selecting entries loads their combined active state into cbAktiv, and saving
 * writes the checkbox back to them. Deactivating a subject or class also switches off the linked
 * allocations and lessons, and for a class its groups as well. The shared OnLoading flag is raised
 * around every programmatic change to these controls, so the handlers do not re-run the loaders
 * while the controls are being refilled.
 */
using OrarendGenerator;
using OrarendGenerator.Classes;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Garvidex
{
    public partial class BaseForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// Shows the generation panels and hides the other step panels. The earlier step tabs get a
        /// bordered SkyBlue look and the generation tab a borderless LightSkyBlue look with black
        /// text, which marks it as the current step. When OG.Kesz is true, all six tab panels are
        /// hidden. LoadGenerateTab runs last, after the panels are visible.
        /// </summary>
        private void SetTabGeneralas()
        {
            panelOrarendbeallitasok.Visible = true;
            panelImport.Visible = false;
            panelStart.Visible = false;
            panelEredmenyek.Visible = false;
            panelOrarendStat.Visible = true;
            btnSave.Visible = true;
            lblMessage.Text = "Aktuális lépés: Generálás";
            lblMessage.ForeColor = System.Drawing.Color.Green;

            panelInaktivalasok.Visible = false;
            panelAlapbeallitasok.Visible = false;
            panelCsoportkapcsolatokSzerkeszto.Visible = false;
            panelTeremkapcsolatok.Visible = false;
            panelOrarenditablak.Visible = false;
            panelGeneralas.Visible = true;
            panelEredmenyek.Visible = false;

            // Each call builds a new bold Font from the label's current font, so the style stays
            // bold no matter how often the tab is selected.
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
            pnlTabOrarenditablak.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            pnlTabOrarenditablak.BackColor = System.Drawing.Color.SkyBlue;
            pnlTabOrarenditablak.ForeColor = System.Drawing.Color.SlateGray;
            pnlTabOrarenditablak.Visible = !OG.Kesz;

            lblTabGeneralas.Font = new System.Drawing.Font(lblTabGeneralas.Font, System.Drawing.FontStyle.Bold);
            pnlTabGeneralas.BorderStyle = System.Windows.Forms.BorderStyle.None;
            pnlTabGeneralas.BackColor = System.Drawing.Color.LightSkyBlue;
            pnlTabGeneralas.ForeColor = System.Drawing.Color.Black;
            pnlTabGeneralas.Visible = !OG.Kesz;

            LoadGenerateTab();
        }

        /// <summary>
        /// Event-handler signatures that forward to the parameterless overloads, so the same tab
        /// switch can be wired to controls and also called directly from code.
        /// </summary>
        private void SetTabInaktivalasok(object sender, EventArgs e)
        {
            SetTabInaktivalasok();
        }

        private void SetTabAlapbeallitasok(object sender, EventArgs e)
        {
            SetTabAlapbeallitasok();
        }

        private void SetTabCsoportkapcsolatok(object sender, EventArgs e)
        {
            SetTabCsoportkapcsolatok();
        }

        private void SetTabTeremkapcsolatok(object sender, EventArgs e)
        {
            SetTabTeremkapcsolatok();
        }

        private void SetTabOrarenditablak(object sender, EventArgs e)
        {
            SetTabOrarenditablak();
        }

        private void SetTabGeneralas(object sender, EventArgs e)
        {
            SetTabGeneralas();
        }

        /// <summary>
        /// Resets the inactivation tab to its default state, with the allocation list shown and the
        /// detail group hidden.
        /// </summary>
        private void LoadInaktivalasok()
        {
            try
            {
                // Raised before SelectedItem is set below, so
                // InaktivalasTipus_SelectedIndexChanged returns early instead of loading the list
                // a second time. The list is then loaded explicitly.
                OnLoading = true;

                cbInaktivalasTipus.Items.Clear();
                // These strings must match the case labels in the three switch statements exactly.
                // Any other value falls through to the allocation branch.
                cbInaktivalasTipus.Items.Add("Osztály");
                cbInaktivalasTipus.Items.Add("Csoport");
                cbInaktivalasTipus.Items.Add("Tantárgy");
                cbInaktivalasTipus.Items.Add("Pedagógus");
                cbInaktivalasTipus.Items.Add("Terem");
                cbInaktivalasTipus.Items.Add("Tantárgyfelosztás");
                cbInaktivalasTipus.SelectedItem = "Tantárgyfelosztás";

                LoadInaktivalasTTFList();

                gbInaktivalasAdatok.Visible = false;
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
        /// Lists teacher names in name order for multi-selection. The allocation-only combo boxes
        /// and the hour field are hidden. The detail group stays hidden until the user selects
        /// something.
        /// </summary>
        private void LoadInaktivalasPedagogusList()
        {
            try
            {
                lbInaktivalasList.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
                gbInaktivalasAdatok.Visible = false;
                cbInaktivalasPedagogus.Visible = false;
                cbInaktivalasOsztalyCsoport.Visible = false;
                cbInaktivalasTantargy.Visible = false;
                ntbInaktivalasOraszam.Visible = false;

                // DataSource is cleared before Items.Clear because Windows Forms does not allow
                // editing Items while the list is data-bound, which matters after the allocation
                // list has been shown.
                lbInaktivalasList.DataSource = null;
                lbInaktivalasList.SelectedItems.Clear();
                lbInaktivalasList.Items.Clear();
                // Only names are added, not the objects. The Load and Save methods later find
                // entities by matching Nev against the selected strings, so entities that share a
                // name are all affected together.
                foreach (var elem in OG.Pedagogusok.OrderBy(x => x.Nev))
                {
                    lbInaktivalasList.Items.Add(elem.Nev);
                }
                // Called again after filling, so the list starts with nothing selected.
                lbInaktivalasList.SelectedItems.Clear();
            }
            catch
            {
                // Resets the guard that the calling selection handler raised, so later user
                // actions are not ignored after a failure.
                OnLoading = false;
                lblMessage.Text = "Váratlan hiba történt!";
                lblMessage.ForeColor = System.Drawing.Color.OrangeRed;
            }
        }

        /// <summary>
        /// Same flow as the teacher list, filled from OG.Osztalyok in name order.
        /// </summary>
        private void LoadInaktivalasOsztalyList()
        {
            try
            {
                lbInaktivalasList.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
                gbInaktivalasAdatok.Visible = false;
                cbInaktivalasPedagogus.Visible = false;
                cbInaktivalasOsztalyCsoport.Visible = false;
                cbInaktivalasTantargy.Visible = false;
                ntbInaktivalasOraszam.Visible = false;

                lbInaktivalasList.DataSource = null;
                lbInaktivalasList.SelectedItems.Clear();
                lbInaktivalasList.Items.Clear();
                foreach (var elem in OG.Osztalyok.OrderBy(x => x.Nev))
                {
                    lbInaktivalasList.Items.Add(elem.Nev);
                }
                lbInaktivalasList.SelectedItems.Clear();
            }
            catch
            {
                OnLoading = false;
                lblMessage.Text = "Váratlan hiba történt!";
                lblMessage.ForeColor = System.Drawing.Color.OrangeRed;
            }
        }

        /// <summary>
        /// Same flow as the teacher list, filled from OG.Csoportok in name order.
        /// </summary>
        private void LoadInaktivalasCsoportList()
        {
            try
            {
                lbInaktivalasList.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
                gbInaktivalasAdatok.Visible = false;
                cbInaktivalasPedagogus.Visible = false;
                cbInaktivalasOsztalyCsoport.Visible = false;
                cbInaktivalasTantargy.Visible = false;
                ntbInaktivalasOraszam.Visible = false;

                lbInaktivalasList.DataSource = null;
                lbInaktivalasList.SelectedItems.Clear();
                lbInaktivalasList.Items.Clear();
                foreach (var elem in OG.Csoportok.OrderBy(x => x.Nev))
                {
                    lbInaktivalasList.Items.Add(elem.Nev);
                }
                lbInaktivalasList.SelectedItems.Clear();
            }
            catch
            {
                OnLoading = false;
                lblMessage.Text = "Váratlan hiba történt!";
                lblMessage.ForeColor = System.Drawing.Color.OrangeRed;
            }
        }

        /// <summary>
        /// Same flow as the teacher list, filled from OG.Tantargyak in name order.
        /// </summary>
        private void LoadInaktivalasTantargyList()
        {
            try
            {
                lbInaktivalasList.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
                gbInaktivalasAdatok.Visible = false;
                cbInaktivalasPedagogus.Visible = false;
                cbInaktivalasOsztalyCsoport.Visible = false;
                cbInaktivalasTantargy.Visible = false;
                ntbInaktivalasOraszam.Visible = false;

                lbInaktivalasList.DataSource = null;
                lbInaktivalasList.SelectedItems.Clear();
                lbInaktivalasList.Items.Clear();
                foreach (var elem in OG.Tantargyak.OrderBy(x => x.Nev))
                {
                    lbInaktivalasList.Items.Add(elem.Nev);
                }
                lbInaktivalasList.SelectedItems.Clear();
            }
            catch
            {
                OnLoading = false;
                lblMessage.Text = "Váratlan hiba történt!";
                lblMessage.ForeColor = System.Drawing.Color.OrangeRed;
            }
        }

        /// <summary>
        /// Same flow as the teacher list, filled from OG.Termek in name order.
        /// </summary>
        private void LoadInaktivalasTeremList()
        {
            try
            {
                lbInaktivalasList.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
                gbInaktivalasAdatok.Visible = false;
                cbInaktivalasPedagogus.Visible = false;
                cbInaktivalasOsztalyCsoport.Visible = false;
                cbInaktivalasTantargy.Visible = false;
                ntbInaktivalasOraszam.Visible = false;

                lbInaktivalasList.DataSource = null;
                lbInaktivalasList.SelectedItems.Clear();
                lbInaktivalasList.Items.Clear();
                foreach (var elem in OG.Termek.OrderBy(x => x.Nev))
                {
                    lbInaktivalasList.Items.Add(elem.Nev);
                }
                lbInaktivalasList.SelectedItems.Clear();
            }
            catch
            {
                OnLoading = false;
                lblMessage.Text = "Váratlan hiba történt!";
                lblMessage.ForeColor = System.Drawing.Color.OrangeRed;
            }
        }

        /// <summary>
        /// Unlike the name lists, this list is data-bound to allocations keyed by their HivID. It
        /// also shows the teacher, class/group, subject and hour-count inputs.
        /// </summary>
        private void LoadInaktivalasTTFList()
        {
            try
            {
                lbInaktivalasList.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
                gbInaktivalasAdatok.Visible = false;
                cbInaktivalasPedagogus.Visible = true;
                cbInaktivalasOsztalyCsoport.Visible = true;
                cbInaktivalasTantargy.Visible = true;
                ntbInaktivalasOraszam.Visible = true;

                lbInaktivalasList.DataSource = null;
                lbInaktivalasList.SelectedItems.Clear();
                lbInaktivalasList.Items.Clear();

                // Maps allocation HivID to a "teacher / class-or-group / subject" label.
                Dictionary<int, string> TF = new Dictionary<int, string>();

                // Ordering by PedagogusID groups each teacher's allocations together in the list.
                foreach (var entity in OG.Tantargyfelosztasok.OrderBy(x => x.PedagogusID))
                {
                    string nev = "";
                    // Single throws if no teacher, or more than one, has this HivID. That
                    // exception ends the whole fill in the catch below, leaving the list empty.
                    nev += OG.Pedagogusok.Where(x => x.HivID == entity.PedagogusID).Single().Nev + " / ";
                    // A CsoportID of 0 takes the label from the class found by OsztalyID. Any
                    // other value takes it from the group with that ID. For example, CsoportID 0
                    // with OsztalyID 5 gives "teacher / class 5's name / subject".
                    if (entity.CsoportID == 0)
                        nev += OG.Osztalyok.Where(x => x.HivID == entity.OsztalyID).Single().Nev + " / ";
                    else
                        nev += OG.Csoportok.Where(x => x.HivID == entity.CsoportID).Single().Nev + " / ";
                    nev += OG.Tantargyak.Where(x => x.HivID == entity.TantargyID).Single().Nev;
                    // Add throws on a repeated allocation HivID, which also ends the fill in the
                    // catch.
                    TF.Add(entity.HivID, nev);
                }

                // The BindingSource exposes the dictionary's key/value pairs. Display shows each
                // label, and the value members are allocation HivIDs, not names.
                lbInaktivalasList.DataSource = new System.Windows.Forms.BindingSource(TF, null);
                lbInaktivalasList.DisplayMember = "Value";
                lbInaktivalasList.ValueMember = "Key";
                lbInaktivalasList.SelectedItems.Clear();
            }
            catch
            {
                OnLoading = false;
                lblMessage.Text = "Váratlan hiba történt!";
                lblMessage.ForeColor = System.Drawing.Color.OrangeRed;
            }
        }

        /// <summary>
        /// Reloads the list for the newly chosen type. The guard stops the list loaders' own
        /// selection changes from reaching InaktivalasList_SelectedIndexChanged while the list is
        /// rebuilt.
        /// </summary>
        private void InaktivalasTipus_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                if (!OnLoading)
                {
                    OnLoading = true;
                    switch (cbInaktivalasTipus.SelectedItem)
                    {
                        case "Tantárgy":
                            LoadInaktivalasTantargyList();
                            break;
                        case "Csoport":
                            LoadInaktivalasCsoportList();
                            break;
                        case "Osztály":
                            LoadInaktivalasOsztalyList();
                            break;
                        case "Pedagógus":
                            LoadInaktivalasPedagogusList();
                            break;
                        case "Terem":
                            LoadInaktivalasTeremList();
                            break;
                        case "Tantárgyfelosztás":
                            LoadInaktivalasTTFList();
                            break;
                        // An unmatched or null selection is treated as the allocation type.
                        default:
                            LoadInaktivalasTTFList();
                            break;
                    }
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
        /// Loads the state of the current selection for the chosen type, then reveals the detail
        /// group. The list loaders hide the group again whenever the type changes.
        /// </summary>
        private void InaktivalasList_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                if (!OnLoading)
                {
                    OnLoading = true;
                    switch (cbInaktivalasTipus.SelectedItem)
                    {
                        case "Tantárgy":
                            LoadInaktivalasTantargy();
                            break;
                        case "Csoport":
                            LoadInaktivalasCsoport();
                            break;
                        case "Osztály":
                            LoadInaktivalasOsztaly();
                            break;
                        case "Pedagógus":
                            LoadInaktivalasPedagogus();
                            break;
                        case "Terem":
                            LoadInaktivalasTerem();
                            break;
                        case "Tantárgyfelosztás":
                            LoadInaktivalasTTF();
                            break;
                        default:
                            LoadInaktivalasTTF();
                            break;
                    }
                    gbInaktivalasAdatok.Visible = true;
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
        /// Event-handler entry point that forwards to the parameterless save.
        /// </summary>
        private void SaveInaktivalasAdatok(object sender, EventArgs e)
        {
            SaveInaktivalasAdatok();
        }

        /// <summary>
        /// Writes the detail inputs back to the selected entities of the chosen type, using the
        /// same type switch as the loaders. The guard makes the save do nothing while a load is in
        /// progress.
        /// </summary>
        private void SaveInaktivalasAdatok()
        {
            try
            {
                if (!OnLoading)
                {
                    OnLoading = true;
                    switch (cbInaktivalasTipus.SelectedItem)
                    {
                        case "Tantárgy":
                            SaveInaktivalasTantargy();
                            break;
                        case "Csoport":
                            SaveInaktivalasCsoport();
                            break;
                        case "Osztály":
                            SaveInaktivalasOsztaly();
                            break;
                        case "Pedagógus":
                            SaveInaktivalasPedagogus();
                            break;
                        case "Terem":
                            SaveInaktivalasTerem();
                            break;
                        case "Tantárgyfelosztás":
                            SaveInaktivalasTTF();
                            break;
                        default:
                            SaveInaktivalasTTF();
                            break;
                    }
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
        /// Shows the combined active state of the selected subjects. cbAktiv is checked only if
        /// every match is active. For example, three selected subjects with one inactive give an
        /// unchecked box. An empty selection leaves misDeaktiv false, so the box is checked.
        /// </summary>
        private void LoadInaktivalasTantargy()
        {
            bool misDeaktiv = false;
            foreach (Tantargy entity in OG.Tantargyak.Where(x => lbInaktivalasList.SelectedItems.Contains(x.Nev)))
            {
                if (!entity.Aktiv) misDeaktiv = true;
            }
            cbAktiv.Checked = !(misDeaktiv);
        }

        /// <summary>
        /// Copies cbAktiv to every subject whose name is selected. Unchecking also deactivates all
        /// allocations and lessons with that subject's HivID. Checking reactivates only the
        /// subjects, so dependents switched off earlier stay inactive.
        /// </summary>
        private void SaveInaktivalasTantargy()
        {
            foreach (Tantargy entity in OG.Tantargyak.Where(x => lbInaktivalasList.SelectedItems.Contains(x.Nev)))
            {
                entity.Aktiv = cbAktiv.Checked;
                if (!cbAktiv.Checked)
                {
                    foreach (Tantargyfelosztas TF in OG.Tantargyfelosztasok.Where(x => x.TantargyID == entity.HivID)) TF.Aktiv = false;
                    foreach (Tanora Tanora in OG.Tanorak.Where(x => x.HivTantargyID == entity.HivID)) Tanora.Aktiv = false;
                }
            }
        }

        /// <summary>
        /// Same all-active rule as for subjects, applied to the selected classes.
        /// </summary>
        private void LoadInaktivalasOsztaly()
        {
            bool misDeaktiv = false;
            foreach (Osztaly entity in OG.Osztalyok.Where(x => lbInaktivalasList.SelectedItems.Contains(x.Nev)))
            {
                if (!entity.Aktiv) misDeaktiv = true;
            }
            cbAktiv.Checked = !(misDeaktiv);
        }

        /// <summary>
        /// Copies cbAktiv to the selected classes. Unchecking deactivates the class's own
        /// allocations and lessons, then every group linked to it, together with those groups'
        /// allocations and lessons. Checking does not reactivate any of these dependents.
        /// </summary>
        private void SaveInaktivalasOsztaly()
        {
            foreach (Osztaly entity in OG.Osztalyok.Where(x => lbInaktivalasList.SelectedItems.Contains(x.Nev)))
            {
                entity.Aktiv = cbAktiv.Checked;
                if (!cbAktiv.Checked)
                {
                    foreach (Tantargyfelosztas TF in OG.Tantargyfelosztasok.Where(x => x.OsztalyID == entity.HivID)) TF.Aktiv = false;
                    foreach (Tanora Tanora in OG.Tanorak.Where(x => x.HivOsztalyID == entity.HivID)) Tanora.Aktiv = false;
                }
                if (!cbAktiv.Checked)
                {
                    // Groups linked through CsoportOsztalyok are matched by the group's HivID.
                    foreach (CsoportOsztaly CSO in OG.CsoportOsztalyok.Where(x => x.OsztalyID == entity.HivID))
                    {
                        foreach (Csoport csoport in OG.Csoportok.Where(x => x.HivID == CSO.CsoportID))
                        {
                            csoport.Aktiv = false;
                            foreach (Tantargyfelosztas TF in OG.Tantargyfelosztasok.Where(x => x.CsoportID == csoport.HivID)) TF.Aktiv = false;
                            foreach (Tanora Tanora in OG.Tanorak.Where(x => x.HivCsoportID == csoport.HivID)) Tanora.Aktiv = false;
                        }
                    }

                    // Groups linked through DisztinktCsoportOsztalyok are matched by
                    // DisztinktCsopID instead, so every group sharing that ID is switched off.
                    foreach (DisztinktCsoportOsztaly DCSO in OG.DisztinktCsoportOsztalyok.Where(x => x.OsztalyID == entity.HivID))
                    {
                        foreach (Csoport csoport in OG.Csoportok.Where(x => x.DisztinktCsopID == DCSO.DisztinktCsopID))
                        {
                            csoport.Aktiv = false;
                            foreach (Tantargyfelosztas TF in OG.Tantargyfelosztasok.Where(x => x.CsoportID == csoport.HivID)) TF.Aktiv = false;
                            foreach (Tanora Tanora in OG.Tanorak.Where(x => x.HivCsoportID == csoport.HivID)) Tanora.Aktiv = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same all-active rule as for subjects, applied to the selected groups.
        /// </summary>
        private void LoadInaktivalasCsoport()
        {
            bool misDeaktiv = false;
            foreach (Csoport entity in OG.Csoportok.Where(x => lbInaktivalasList.SelectedItems.Contains(x.Nev)))
            {
                if (!entity.Aktiv) misDeaktiv = true;
            }
            cbAktiv.Checked = !(misDeaktiv);
        }
    }
}
