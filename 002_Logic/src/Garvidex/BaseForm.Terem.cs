/*
 * Drives the room-link tab of the form: a combo box picks an entity type, the active entities of
 * that type fill lbTeremkapcsolatEntitasLista, and choosing one reloads lbTeremLista with all
 * active rooms and preselects those linked to it through the OG link collections. Classes, groups
 * and subjects are listed by plain name and looked up again by name. Teachers and subject
 * allocations are bound as HivID/text pairs. OnLoading is raised around each reload so that
 * selection events caused by the reload are ignored, and any failure clears the flag and shows a
 * generic error.
 */
#pragma warning disable CS0612 // Type or member is obsolete
#pragma warning disable CA1416 // Validate platform compatibility
using OrarendGenerator;
using OrarendGenerator.Classes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Garvidex
{
    public partial class BaseForm : Form
    {
        /// <summary>
        /// Lists active classes by name only, so the selection handler must later find the class
        /// again by matching this name.
        /// </summary>
        private void LoadTeremkapcsolatokOsztalyList()
        {
            try
            {
                // A ListBox refuses Items.Clear while a DataSource is set, and the teacher and
                // allocation lists leave one behind, so it is detached first.
                lbTeremkapcsolatEntitasLista.DataSource = null;
                lbTeremkapcsolatEntitasLista.Items.Clear();
                foreach (Osztaly osztaly in OG.Osztalyok.Where(x => x.Aktiv).OrderBy(x => x.Nev))
                {
                    lbTeremkapcsolatEntitasLista.Items.Add(osztaly.Nev);
                }
            }
            catch
            {
                // Any exception is swallowed here. The flag is reset so later events are not
                // blocked forever, and the user only sees the generic error text.
                OnLoading = false;
                lblMessage.Text = "Váratlan hiba történt!";
                lblMessage.ForeColor = System.Drawing.Color.OrangeRed;
            }
        }
        /// <summary>
        /// Same pattern as the class list, but over active groups.
        /// </summary>
        private void LoadTeremkapcsolatokCsoportList()
        {
            try
            {
                lbTeremkapcsolatEntitasLista.DataSource = null;
                lbTeremkapcsolatEntitasLista.Items.Clear();
                foreach (Csoport csoport in OG.Csoportok.Where(x => x.Aktiv).OrderBy(x => x.Nev))
                {
                    lbTeremkapcsolatEntitasLista.Items.Add(csoport.Nev);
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
        /// Binds active teachers as a HivID-to-text dictionary so that two teachers with the same
        /// name stay distinct, with the birth date shown to tell them apart.
        /// </summary>
        private void LoadTeremkapcsolatokPedagogusList()
        {
            try
            {
                lbTeremkapcsolatEntitasLista.DataSource = null;
                lbTeremkapcsolatEntitasLista.Items.Clear();

                Dictionary<int, string> list = new Dictionary<int, string>();

                foreach (Pedagogus pedagogus in OG.Pedagogusok.Where(x => x.Aktiv).OrderBy(x => x.Nev))
                {
                    string str = "";
                    str += pedagogus.Nev + " (" + pedagogus.SzuletesiDatum.ToShortDateString() + ")";
                    // A repeated HivID makes Dictionary.Add throw, which ends in the catch block
                    // with the list left empty.
                    list.Add(pedagogus.HivID, str);
                }
                // The ListBox shows each pair's Value text, while SelectedItem stays a
                // KeyValuePair<int, string> that the selection handler casts back to read the ID.
                lbTeremkapcsolatEntitasLista.DataSource = new BindingSource(list, null);
                lbTeremkapcsolatEntitasLista.DisplayMember = "Value";
                lbTeremkapcsolatEntitasLista.ValueMember = "Key";
            }
            catch
            {
                OnLoading = false;
                lblMessage.Text = "Váratlan hiba történt!";
                lblMessage.ForeColor = System.Drawing.Color.OrangeRed;
            }
        }
        /// <summary>
        /// Builds one line per active allocation as "teacher / class or group / subject", sorted by
        /// teacher ID, and binds it the same way as the teacher list.
        /// </summary>
        private void LoadTeremkapcsolatokTantargyfelosztasList()
        {
            try
            {
                lbTeremkapcsolatEntitasLista.DataSource = null;
                lbTeremkapcsolatEntitasLista.Items.Clear();

                Dictionary<int, string> list = new Dictionary<int, string>();

                foreach (Tantargyfelosztas entity in OG.Tantargyfelosztasok.Where(x => x.Aktiv).OrderBy(x => x.PedagogusID))
                {
                    string str = "";
                    // Single throws if the referenced teacher is missing, inactive or matched
                    // twice. The whole load then falls into the catch block, leaving the list
                    // cleared.
                    str += OG.Pedagogusok.Where(x => x.Aktiv).Where(x => x.HivID == entity.PedagogusID).Single().Nev + " / ";
                    // A CsoportID of 0 means the allocation belongs to a whole class, so the class
                    // name is used. Any other value names a group.
                    if (entity.CsoportID == 0)
                    {
                        str += OG.Osztalyok.Where(x => x.Aktiv).Where(x => x.HivID == entity.OsztalyID).Single().Nev + " / ";
                    }
                    else
                    {
                        str += OG.Csoportok.Where(x => x.Aktiv).Where(x => x.HivID == entity.CsoportID).Single().Nev + " / ";
                    }
                    str += OG.Tantargyak.Where(x => x.Aktiv).Where(x => x.HivID == entity.TantargyID).Single().Nev;
                    list.Add(entity.HivID, str);
                }
                lbTeremkapcsolatEntitasLista.DataSource = new BindingSource(list, null);
                lbTeremkapcsolatEntitasLista.DisplayMember = "Value";
                lbTeremkapcsolatEntitasLista.ValueMember = "Key";
            }
            catch
            {
                OnLoading = false;
                lblMessage.Text = "Váratlan hiba történt!";
                lblMessage.ForeColor = System.Drawing.Color.OrangeRed;
            }
        }

        /// <summary>
        /// Runs when the entity type changes. It empties the room list and refills the entity list
        /// for the chosen type.
        /// </summary>
        private void TeremkapcsolatTipus_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // Filling the entity list changes its selection, and the flag keeps
                // TeremkapcsolatEntitasLista_SelectedIndexChanged, which checks it, from reacting
                // mid-reload.
                if (!OnLoading)
                {
                    OnLoading = true;

                    lbTeremLista.Items.Clear();
                    // The cases compare SelectedItem against the combo box texts. With no
                    // selection or an unknown text, the default falls back to the subject list,
                    // the same as "Tantárgy".
                    switch (cbTeremkapcsolatTipus.SelectedItem)
                    {
                        case "Tantárgy":
                            LoadTeremkapcsolatokTantargyList();
                            break;
                        case "Csoport":
                            LoadTeremkapcsolatokCsoportList();
                            break;
                        case "Osztály":
                            LoadTeremkapcsolatokOsztalyList();
                            break;
                        case "Pedagógus":
                            LoadTeremkapcsolatokPedagogusList();
                            break;
                        case "Tantárgyfelosztás":
                            LoadTeremkapcsolatokTantargyfelosztasList();
                            break;
                        default:
                            LoadTeremkapcsolatokTantargyList();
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
        /// Refills the room list with active room names and drops any earlier selection, so the
        /// preselection below starts from nothing.
        /// </summary>
        private void LoadTeremkapcsolatokTeremList()
        {
            try
            {
                lbTeremLista.SelectedItems.Clear();
                lbTeremLista.Items.Clear();
                foreach (Terem terem in OG.Termek.Where(x => x.Aktiv).OrderBy(x => x.Nev))
                {
                    lbTeremLista.Items.Add(terem.Nev);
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
        /// When an entity is picked, the room list is rebuilt and each room linked to that entity
        /// is selected, mirroring the stored links on screen.
        /// </summary>
        private void TeremkapcsolatEntitasLista_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                if (!OnLoading)
                {
                    OnLoading = true;
                    // Reloading first means the rooms of the previously picked entity do not stay
                    // selected.
                    LoadTeremkapcsolatokTeremList();

                    int id = 0;

                    switch (cbTeremkapcsolatTipus.SelectedItem)
                    {
                        case "Tantárgy":
                            // The name shown in the list is matched against active subjects. A
                            // null selection or a name shared by two active subjects throws and
                            // ends in the catch block.
                            id = OG.Tantargyak.Where(x => x.Aktiv).Where(x => x.Nev == lbTeremkapcsolatEntitasLista.SelectedItem.ToString()).Single().HivID;
                            foreach (TantargyTerem entity in OG.TantargyTermek.Where(x => x.TantargyID == id))
                            {
                                // Adding a room name to SelectedItems selects that entry in
                                // lbTeremLista. A link to an inactive or missing room makes Single
                                // throw and stops the preselection there.
                                lbTeremLista.SelectedItems.Add(OG.Termek.Where(x => x.Aktiv).Where(x => x.HivID == entity.TeremID).Single().Nev);
                            }
                            break;
                        case "Csoport":
                            id = OG.Csoportok.Where(x => x.Aktiv).Where(x => x.Nev == lbTeremkapcsolatEntitasLista.SelectedItem.ToString()).Single().HivID;
                            foreach (CsoportTerem entity in OG.CsoportTermek.Where(x => x.CsoportID == id))
                            {
                                lbTeremLista.SelectedItems.Add(OG.Termek.Where(x => x.Aktiv).Where(x => x.HivID == entity.TeremID).Single().Nev);
                            }
                            break;
                        case "Osztály":
                            id = OG.Osztalyok.Where(x => x.Aktiv).Where(x => x.Nev == lbTeremkapcsolatEntitasLista.SelectedItem.ToString()).Single().HivID;
                            foreach (OsztalyTerem entity in OG.OsztalyTermek.Where(x => x.OsztalyID == id))
                            {
                                lbTeremLista.SelectedItems.Add(OG.Termek.Where(x => x.Aktiv).Where(x => x.HivID == entity.TeremID).Single().Nev);
                            }
                            break;
                        case "Pedagógus":
                            // This cast only works because the teacher list was bound to a
                            // dictionary, so each item is a HivID/text pair rather than a string.
                            KeyValuePair<int, string> pvpp = (KeyValuePair<int, string>)lbTeremkapcsolatEntitasLista.SelectedItem;
                            id = pvpp.Key;

                            foreach (PedagogusTermek entity in OG.PedagogusTermek.Where(x => x.PedagogusID == id))
                            {
                                lbTeremLista.SelectedItems.Add(OG.Termek.Where(x => x.Aktiv).Where(x => x.HivID == entity.TeremID).Single().Nev);
                            }
                            break;
                        case "Tantárgyfelosztás":
                            // Allocations are bound the same way, so the key is the allocation's
                            // HivID.
                            KeyValuePair<int, string> pvptf = (KeyValuePair<int, string>)lbTeremkapcsolatEntitasLista.SelectedItem;
                            id = pvptf.Key;

                            foreach (TantargyfelosztasTermek entity in OG.TantargyfelosztasTermek.Where(x => x.TantargyfelosztasID == id))
                            {
                                lbTeremLista.SelectedItems.Add(OG.Termek.Where(x => x.Aktiv).Where(x => x.HivID == entity.TeremID).Single().Nev);
                            }
                            break;
                        // Mirrors the "Tantárgy" case, so that a type with no match is handled as
                        // subjects, as in the type-change handler.
                        default:
                            id = OG.Tantargyak.Where(x => x.Aktiv).Where(x => x.Nev == lbTeremkapcsolatEntitasLista.SelectedItem.ToString()).Single().HivID;
                            foreach (TantargyTerem entity in OG.TantargyTermek.Where(x => x.TantargyID == id))
                            {
                                lbTeremLista.SelectedItems.Add(OG.Termek.Where(x => x.Aktiv).Where(x => x.HivID == entity.TeremID).Single().Nev);
                            }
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
        /// Stores the inverse of the checkbox, so checking it sets TantargyfelosztasAutomatikus to
        /// false, and then reloads the room links. Unlike the other handlers, this one does not
        /// check OnLoading.
        /// </summary>
        private void TantargyfelosztasTermei_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                OG.Intezmeny.TantargyfelosztasAutomatikus = !cbTantargyfelosztasTermei.Checked;
                LoadTeremkapcsolatok();
            }
            catch
            {
                OnLoading = false;
                lblMessage.Text = "Váratlan hiba történt!";
                lblMessage.ForeColor = System.Drawing.Color.OrangeRed;
            }
        }
        /// <summary>
        /// Copies the checkbox into TeremGeneralasMinden only when the change is not part of a
        /// reload. This handler has no catch block.
        /// </summary>
        private void TeremGeneralasMindenCheckedChanged(object sender, EventArgs e)
        {
            if (!OnLoading)
            {
                OnLoading = true;
                OG.Intezmeny.TeremGeneralasMinden = cbTeremGeneralasMinden.Checked;
                OnLoading = false;
            }
        }
    }
}
#pragma warning restore CA1416 // Validate platform compatibility
#pragma warning restore CS0612 // Type or member is obsolete
