/*
 * Drives two tabs of the form: one that groups class sections into group connections (distinct
 * groups), and one that sets up room connections and their priority order. Choosing a group in the
 * list loads a picker. The picker shows the other active groups, with those sharing the group's
 * distinct-group ID listed first and preselected, and a class picker preselected from the
 * distinct-group-to-class links. Changing the picker writes membership, the name and the class
 * links back into OG, creating a new distinct group when needed. All handlers share the OnLoading
 * flag, so the list changes the code makes itself do not re-enter the save handler. Every method
 * catches any exception, clears OnLoading and shows a generic message in lblMessage.
 */
using System;
using System.Windows.Forms;
using OrarendGenerator;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using OfficeOpenXml;
using OrarendGenerator.Classes;
using OrarendGenerator.Enums;

namespace Garvidex
{
    public partial class BaseForm : Form
    {
		#region TAB Szakosztalyok

		/// <summary>
		/// Reloads the picker when the filter checkbox changes, but only when a group is selected.
		/// OnLoading stays true during the reload, so selections added in code do not reach the
		/// picker's save handler.
		/// </summary>
		private void SzuroCsoportkapcsolatokBontott_CheckedChanged(object sender, EventArgs e)
		{
			try
			{
				if (!OnLoading)
				{
					OnLoading = true;
					if (lbCsoportkapcsolatokLista.SelectedItem != null)
						CsoportkapcsolatokKivalasztoBetoltes();
					OnLoading = false;
				}
			}
			catch
			{
				// Resets the flag on failure; otherwise every guarded handler would ignore input
				// from then on.
				OnLoading = false;
				lblMessage.Text = "Váratlan hiba történt!";
				lblMessage.ForeColor = Color.OrangeRed;
			}
		}

		/// <summary>
		/// Same guarded reload, triggered when the user selects a different group in the list.
		/// </summary>
		private void CsoportkapcsolatokLista_SelectedIndexChanged(object sender, EventArgs e)
		{
			try
			{
				if (!OnLoading)
				{
					OnLoading = true;
					if (lbCsoportkapcsolatokLista.SelectedItems.Count > 0)
						CsoportkapcsolatokKivalasztoBetoltes();
					OnLoading = false;
				}
			}
			catch
			{
				OnLoading = false;
				lblMessage.Text = "Váratlan hiba történt!";
				lblMessage.ForeColor = Color.OrangeRed;
			}
		}

		/// <summary>
		/// Callers set OnLoading before calling this, because adding to SelectedItems below raises
		/// the picker's SelectedIndexChanged. List items are KeyValuePair&lt;int, string&gt; keyed
		/// by group HivID. Single throws, and the catch reports it, unless exactly one active group
		/// has that ID.
		/// </summary>
		private void CsoportkapcsolatokKivalasztoBetoltes()
		{
			try
			{
                tbDisztinkCsoportNev.Visible = true;
				label40.Visible = true;
				lbCsoportkapcsolatokKivalaszto.Visible = true;
				lbCsoportkapcsolatokKivalaszto.Items.Clear();

				KeyValuePair<int, string> k = (KeyValuePair<int, string>)this.lbCsoportkapcsolatokLista.SelectedItem;
				int csoportid = k.Key;
				OrarendGenerator.Classes.Csoport kijelolt = OG.Csoportok.Where(x => x.Aktiv).Where(x => x.HivID == csoportid).Single();

				// Takes this branch when the group is linked to a split class. The Single in the
				// next line also throws if the group is in more than one split class.
				if (OG.CsoportOsztalyok.Any(x => x.CsoportID == kijelolt.HivID && x.OsztalyBontott))
				{
					Osztaly osztaly = OG.Osztalyok.Where(x => x.Aktiv).Where(x => x.HivID == OG.CsoportOsztalyok.Where(y => y.CsoportID == kijelolt.HivID && y.OsztalyBontott).Single().OsztalyID).Single();
					// Lists groups with the same distinct-group ID first. With the filter on, only
					// groups linked to the same class appear. An item is preselected only when its
					// ID is nonzero, so when the selected group has ID 0, the other unconnected
					// groups appear here unselected.
					foreach (OrarendGenerator.Classes.Csoport item in OG.Csoportok.Where(x => x.Aktiv).Where(x => x.HivID != kijelolt.HivID && x.DisztinktCsopID == kijelolt.DisztinktCsopID).Where(x => !cbSzuroCsoportkapcsolatokBontott.Checked || OG.CsoportOsztalyok.Any(y => y.CsoportID == x.HivID && y.OsztalyID == osztaly.HivID)).OrderBy(x => x.Nev)) {
						lbCsoportkapcsolatokKivalaszto.Items.Add(item.Nev);
						if (item.DisztinktCsopID != 0)
							lbCsoportkapcsolatokKivalaszto.SelectedItems.Add(item.Nev);
					}
					// Next come groups with a different ID that share the split class, added
					// unselected.
					foreach (OrarendGenerator.Classes.Csoport item in OG.Csoportok.Where(x => x.Aktiv).Where(x => x.HivID != kijelolt.HivID && x.DisztinktCsopID != kijelolt.DisztinktCsopID).Where(x => OG.CsoportOsztalyok.Any(y => y.CsoportID == x.HivID && y.OsztalyID == osztaly.HivID && y.OsztalyBontott)).OrderBy(x => x.Nev))
					{
						lbCsoportkapcsolatokKivalaszto.Items.Add(item.Nev);
					}
					// The filter off adds every remaining active group, so the picker then lists
					// them all.
					if (!cbSzuroCsoportkapcsolatokBontott.Checked)
					{
						foreach (OrarendGenerator.Classes.Csoport item in OG.Csoportok.Where(x => x.Aktiv).Where(x => x.HivID != kijelolt.HivID && x.DisztinktCsopID != kijelolt.DisztinktCsopID).Where(x => !OG.CsoportOsztalyok.Any(y => y.CsoportID == x.HivID && y.OsztalyID == osztaly.HivID && y.OsztalyBontott)).OrderBy(x => x.Nev))
						{
							lbCsoportkapcsolatokKivalaszto.Items.Add(item.Nev);
						}
					}
					this.lblCsoportKapcsolatTipusLeiras.Text = "Minden csoport:";
				}
				else
				{
					// With no split class, the filter is ignored: groups with the same ID come
					// first (preselected when the ID is nonzero), then all the others.
					foreach (OrarendGenerator.Classes.Csoport item in OG.Csoportok.Where(x => x.Aktiv).Where(x => x.HivID != kijelolt.HivID && x.DisztinktCsopID == kijelolt.DisztinktCsopID).OrderBy(x => x.Nev))
					{
						lbCsoportkapcsolatokKivalaszto.Items.Add(item.Nev);
						if (item.DisztinktCsopID != 0)
							lbCsoportkapcsolatokKivalaszto.SelectedItems.Add(item.Nev);
					}

					foreach (OrarendGenerator.Classes.Csoport item in OG.Csoportok.Where(x => x.Aktiv).Where(x => x.HivID != kijelolt.HivID && x.DisztinktCsopID != kijelolt.DisztinktCsopID).OrderBy(x => x.Nev)) {
						lbCsoportkapcsolatokKivalaszto.Items.Add(item.Nev);
					}
					this.lblCsoportKapcsolatTipusLeiras.Text = "Minden csoport:";
				}

				// Lists every class, not only active ones, and preselects each class already
				// linked to the group's distinct-group ID.
				this.lbCsoportkapcsolatokOsztalykivalaszto.Items.Clear();
				foreach (var item in OG.Osztalyok.OrderBy(x => x.Nev))
				{
					lbCsoportkapcsolatokOsztalykivalaszto.Items.Add(item.Nev);
					if (OG.DisztinktCsoportOsztalyok.Any(x => x.DisztinktCsopID == kijelolt.DisztinktCsopID && x.OsztalyID == item.HivID))
						lbCsoportkapcsolatokOsztalykivalaszto.SelectedItems.Add(item.Nev);
				}

				// An existing connection shows its stored name. Otherwise a free default name is
				// proposed.
				if (kijelolt.DisztinktCsopID > 0)
				{
					tbDisztinkCsoportNev.Text = OG.DisztinktCsoportok.Where(x => x.HivID == kijelolt.DisztinktCsopID).Single().DisztinktCsopNev;
				}
				else
				{
					string nev = "Új csoportkapcsolat";
					string name = nev;
					// If the base name and "(1)" already exist, the loop tries the base, then
					// "(1)", and stops at "(2)".
					int i = 1;
					for (; OG.DisztinktCsoportok.Any(x => x.DisztinktCsopNev == name); i++)
					{
						name = nev + " (" + i.ToString() + ")";
					}
					tbDisztinkCsoportNev.Text = name;
				}
			}
			catch
			{
				OnLoading = false;
				lblMessage.Text = "Váratlan hiba történt!";
				lblMessage.ForeColor = Color.OrangeRed;
			}
		}

		/// <summary>
		/// Saves the picker's state as the full membership of the selected group's connection. This
		/// requires a group to be selected in the list, because the cast below fails on null.
		/// </summary>
		private void CsoportkapcsolatokKivalaszto_SelectedIndexChanged(object sender, EventArgs e)
		{
			try
			{
				if (!OnLoading)
				{
					OnLoading = true;

					KeyValuePair<int, string> k = (KeyValuePair<int, string>)this.lbCsoportkapcsolatokLista.SelectedItem;
					int csoportid = k.Key;
					OrarendGenerator.Classes.Csoport kijelolt = OG.Csoportok.Where(x => x.Aktiv).Where(x => x.HivID == csoportid).Single();
					int disztinktcsopId = kijelolt.DisztinktCsopID;
					string name = tbDisztinkCsoportNev.Text;
					// Without a connection, a new distinct group is created. The uniqueness loop
					// starts from the textbox text, but a clash falls back to the default base: a
					// taken name "X" becomes "Új csoportkapcsolat (1)".
					if (disztinktcsopId == 0)
					{
						string nev = "Új csoportkapcsolat";
						name = tbDisztinkCsoportNev.Text;
						int i = 1;
						for (; OG.DisztinktCsoportok.Any(x => x.DisztinktCsopNev == name); i++)
						{
							name = nev + " (" + i.ToString() + ")";
						}
						tbDisztinkCsoportNev.Text = name;
						disztinktcsopId = OG.GenerateDisztinktCsoportId();
						OG.AddDisztinktCsoport(new DisztinktCsoport(disztinktcsopId, true, name));
					} else {
						OG.DisztinktCsoportok.Where(x => x.HivID == disztinktcsopId).Single().DisztinktCsopNev = tbDisztinkCsoportNev.Text;
					}

					// Detaches every group from this ID, including the selected one, before
					// reassigning. Groups unpicked in the picker therefore lose membership. With
					// nothing picked, only the selected group keeps the ID.
					foreach (OrarendGenerator.Classes.Csoport item in OG.Csoportok.Where(x => x.Aktiv).Where(x => x.DisztinktCsopID == disztinktcsopId)) {
						item.DisztinktCsopID = 0;
					}
					kijelolt.DisztinktCsopID = disztinktcsopId;

					foreach (string item in this.lbCsoportkapcsolatokKivalaszto.SelectedItems)
					{
						// Looks groups up by display name, so active group names must be unique or
						// Single throws.
						OrarendGenerator.Classes.Csoport csoport = OG.Csoportok.Where(x => x.Aktiv).Where(x => x.Nev == item).Single();
						csoport.DisztinktCsopID = disztinktcsopId;
						// Selects in the class picker every class each picked group belongs to.
						// Because OnLoading is set, this does not re-enter the handler.
						foreach (var cso in OG.CsoportOsztalyok.Where(x => x.CsoportID == csoport.HivID)) {
							Osztaly osztaly = OG.Osztalyok.Where(x => x.HivID == cso.OsztalyID).Single();
							this.lbCsoportkapcsolatokOsztalykivalaszto.SelectedItems.Add(osztaly.Nev);
						}
					}
					// Rebuilds this ID's class links from scratch from the class picker's current
					// selection.
					OG.DisztinktCsoportOsztalyok = OG.DisztinktCsoportOsztalyok.Where(x => x.DisztinktCsopID != disztinktcsopId).ToList();
					foreach (string item in this.lbCsoportkapcsolatokOsztalykivalaszto.SelectedItems)
					{
						// The picker lists every class, active or not.
						Osztaly osztaly = OG.Osztalyok.Where(x => x.Nev == item).Single();
						// Skips a class already linked to any distinct group, including one whose
						// links were kept above under a different ID.
						if (!OG.DisztinktCsoportOsztalyok.Any(x => x.OsztalyID == osztaly.HivID))
							OG.AddDisztinktCsoportOsztaly(new DisztinktCsoportOsztaly(OG.GenerateDisztinktCsoportOsztalyId(), disztinktcsopId, osztaly.HivID));
					}

					// Refreshes the group list while OnLoading is still true, so any selection
					// events it raises are ignored.
					CsoportkapcsolatokListaReloadItems();
					OnLoading = false;
				}
			}
			catch
			{
				OnLoading = false;
				lblMessage.Text = "Váratlan hiba történt!";
				lblMessage.ForeColor = Color.OrangeRed;
			}
		}

		/// <summary>
		/// Overload for key events. KeyEventArgs derives from EventArgs, so it forwards straight to
		/// the save handler.
		/// </summary>
		private void CsoportkapcsolatokKivalaszto_SelectedIndexChanged(object sender, KeyEventArgs e)
		{
			try
			{
				CsoportkapcsolatokKivalaszto_SelectedIndexChanged((object)sender, (EventArgs)e);
			}
			catch
			{
				OnLoading = false;
				lblMessage.Text = "Váratlan hiba történt!";
				lblMessage.ForeColor = Color.OrangeRed;
			}
		}

		#endregion

		#region TAB Toooo... (func)

		/// <summary>
		/// Fills the room-connection tab from OG.Intezmeny. OnLoading is held across the whole load
		/// so that handlers that check it ignore these changes made in code.
		/// </summary>
		private void LoadTeremkapcsolatok()
        {
            try
            {
                OnLoading = true;
                // The checkbox is the inverse of TantargyfelosztasAutomatikus, and groupBox1 is
                // shown only in the automatic mode.
                cbTantargyfelosztasTermei.Checked = !OG.Intezmeny.TantargyfelosztasAutomatikus;
                groupBox1.Visible = OG.Intezmeny.TantargyfelosztasAutomatikus;
                cbTeremGeneralasMinden.Checked = OG.Intezmeny.TeremGeneralasMinden;

                this.cbTeremkapcsolatTipus.Items.Clear();

                // When the checkbox is set, only the "Tantárgyfelosztás" type is offered.
                // Otherwise the four entity types and the priority combos are loaded.
                if (cbTantargyfelosztasTermei.Checked)
                {
                    this.cbTeremkapcsolatTipus.Items.Add("Tantárgyfelosztás");
                    this.cbTeremkapcsolatTipus.SelectedItem = "Tantárgyfelosztás";
                    LoadTeremkapcsolatokTantargyfelosztasList();
                }
                else
                {
                    this.cbTeremkapcsolatTipus.Items.Add("Tantárgy");
                    this.cbTeremkapcsolatTipus.Items.Add("Osztály");
                    this.cbTeremkapcsolatTipus.Items.Add("Csoport");
                    this.cbTeremkapcsolatTipus.Items.Add("Pedagógus");
                    this.cbTeremkapcsolatTipus.SelectedItem = "Tantárgy";
                    LoadTeremkapcsolatokTantargyList();
                    LoadPrioritasLists();
                }

                OnLoading = false;
            }
            catch
            {
                OnLoading = false;
                lblMessage.Text = "Váratlan hiba történt!";
                lblMessage.ForeColor = Color.OrangeRed;
            }
        }

        /// <summary>
        /// Fills four cascading priority combos. Each level lists only the types not stored at the
        /// higher levels. For example, with Osztály first and Pedagógus second, the third level
        /// offers Tantárgy and Csoport, and the fourth offers what the third leaves.
        /// </summary>
        private void LoadPrioritasLists()
        {
            try
            {
                this.cbPrioritasElsodleges.Items.Clear();
                this.cbPrioritasMasodlagos.Items.Clear();
                this.cbPrioritasHarmadlagos.Items.Clear();
                this.cbPrioritasNegyedleges.Items.Clear();

                cbPrioritasElsodleges.Items.Add("Tantárgy");
                cbPrioritasElsodleges.Items.Add("Osztály");
                cbPrioritasElsodleges.Items.Add("Csoport");
                cbPrioritasElsodleges.Items.Add("Pedagógus");

                // Selects the stored primary type. A value outside the four cases leaves the combo
                // without a selection.
                switch (OG.Intezmeny.PrioritasElsodleges)
                {
                    case TeremPrioritasTipus.Tantargy:
                        cbPrioritasElsodleges.SelectedItem = "Tantárgy";
                        break;
                    case TeremPrioritasTipus.Osztaly:
                        cbPrioritasElsodleges.SelectedItem = "Osztály";
                        break;
                    case TeremPrioritasTipus.Csoport:
                        cbPrioritasElsodleges.SelectedItem = "Csoport";
                        break;
                    case TeremPrioritasTipus.Pedagogus:
                        cbPrioritasElsodleges.SelectedItem = "Pedagógus";
                        break;
                }


                // The second level omits the stored primary type, leaving three choices.
                if (OG.Intezmeny.PrioritasElsodleges != TeremPrioritasTipus.Tantargy)
                    cbPrioritasMasodlagos.Items.Add("Tantárgy");
                if (OG.Intezmeny.PrioritasElsodleges != TeremPrioritasTipus.Osztaly)
                    cbPrioritasMasodlagos.Items.Add("Osztály");
                if (OG.Intezmeny.PrioritasElsodleges != TeremPrioritasTipus.Csoport)
                    cbPrioritasMasodlagos.Items.Add("Csoport");
                if (OG.Intezmeny.PrioritasElsodleges != TeremPrioritasTipus.Pedagogus)
                    cbPrioritasMasodlagos.Items.Add("Pedagógus");

                switch (OG.Intezmeny.PrioritasMasodlagos)
                {
                    case TeremPrioritasTipus.Tantargy:
                        cbPrioritasMasodlagos.SelectedItem = "Tantárgy";
                        break;
                    case TeremPrioritasTipus.Osztaly:
                        cbPrioritasMasodlagos.SelectedItem = "Osztály";
                        break;
                    case TeremPrioritasTipus.Csoport:
                        cbPrioritasMasodlagos.SelectedItem = "Csoport";
                        break;
                    case TeremPrioritasTipus.Pedagogus:
                        cbPrioritasMasodlagos.SelectedItem = "Pedagógus";
                        break;
                }


                // The third level omits both higher stored types, which leaves two when they
                // differ.
                if (OG.Intezmeny.PrioritasElsodleges != TeremPrioritasTipus.Tantargy && OG.Intezmeny.PrioritasMasodlagos != TeremPrioritasTipus.Tantargy)
                    cbPrioritasHarmadlagos.Items.Add("Tantárgy");
                if (OG.Intezmeny.PrioritasElsodleges != TeremPrioritasTipus.Osztaly && OG.Intezmeny.PrioritasMasodlagos != TeremPrioritasTipus.Osztaly)
                    cbPrioritasHarmadlagos.Items.Add("Osztály");
                if (OG.Intezmeny.PrioritasElsodleges != TeremPrioritasTipus.Csoport && OG.Intezmeny.PrioritasMasodlagos != TeremPrioritasTipus.Csoport)
                    cbPrioritasHarmadlagos.Items.Add("Csoport");
                if (OG.Intezmeny.PrioritasElsodleges != TeremPrioritasTipus.Pedagogus && OG.Intezmeny.PrioritasMasodlagos != TeremPrioritasTipus.Pedagogus)
                    cbPrioritasHarmadlagos.Items.Add("Pedagógus");

                switch (OG.Intezmeny.PrioritasHarmadlagos)
                {
                    case TeremPrioritasTipus.Tantargy:
                        cbPrioritasHarmadlagos.SelectedItem = "Tantárgy";
                        break;
                    case TeremPrioritasTipus.Osztaly:
                        cbPrioritasHarmadlagos.SelectedItem = "Osztály";
                        break;
                    case TeremPrioritasTipus.Csoport:
                        cbPrioritasHarmadlagos.SelectedItem = "Csoport";
                        break;
                    case TeremPrioritasTipus.Pedagogus:
                        cbPrioritasHarmadlagos.SelectedItem = "Pedagógus";
                        break;
                }


                // The fourth level omits all three higher stored types.
                if (OG.Intezmeny.PrioritasElsodleges != TeremPrioritasTipus.Tantargy && OG.Intezmeny.PrioritasMasodlagos != TeremPrioritasTipus.Tantargy && OG.Intezmeny.PrioritasHarmadlagos != TeremPrioritasTipus.Tantargy)
                    cbPrioritasNegyedleges.Items.Add("Tantárgy");
                if (OG.Intezmeny.PrioritasElsodleges != TeremPrioritasTipus.Osztaly && OG.Intezmeny.PrioritasMasodlagos != TeremPrioritasTipus.Osztaly && OG.Intezmeny.PrioritasHarmadlagos != TeremPrioritasTipus.Osztaly)
                    cbPrioritasNegyedleges.Items.Add("Osztály");
                if (OG.Intezmeny.PrioritasElsodleges != TeremPrioritasTipus.Csoport && OG.Intezmeny.PrioritasMasodlagos != TeremPrioritasTipus.Csoport && OG.Intezmeny.PrioritasHarmadlagos != TeremPrioritasTipus.Csoport)
                    cbPrioritasNegyedleges.Items.Add("Csoport");
                if (OG.Intezmeny.PrioritasElsodleges != TeremPrioritasTipus.Pedagogus && OG.Intezmeny.PrioritasMasodlagos != TeremPrioritasTipus.Pedagogus && OG.Intezmeny.PrioritasHarmadlagos != TeremPrioritasTipus.Pedagogus)
                    cbPrioritasNegyedleges.Items.Add("Pedagógus");

                switch (OG.Intezmeny.PrioritasNegyedleges)
                {
                    case TeremPrioritasTipus.Tantargy:
                        cbPrioritasNegyedleges.SelectedItem = "Tantárgy";
                        break;
                    case TeremPrioritasTipus.Osztaly:
                        cbPrioritasNegyedleges.SelectedItem = "Osztály";
                        break;
                    case TeremPrioritasTipus.Csoport:
                        cbPrioritasNegyedleges.SelectedItem = "Csoport";
                        break;
                    case TeremPrioritasTipus.Pedagogus:
                        cbPrioritasNegyedleges.SelectedItem = "Pedagógus";
                        break;
                }

                // The fourth level cannot be edited; with three distinct types above it, only one
                // type remains.
                cbPrioritasNegyedleges.Enabled = false;
            }
            catch
            {
                OnLoading = false;
                lblMessage.Text = "Váratlan hiba történt!";
                lblMessage.ForeColor = Color.OrangeRed;
            }
        }

        /// <summary>
        /// Fills the entity list with the names of active subjects, sorted by name.
        /// </summary>
        private void LoadTeremkapcsolatokTantargyList()
        {
            try
            {
                // DataSource is cleared first because WinForms does not allow changes to Items
                // while a data source is bound.
                this.lbTeremkapcsolatEntitasLista.DataSource = null;
                this.lbTeremkapcsolatEntitasLista.Items.Clear();
                foreach (Tantargy item in OG.Tantargyak.Where(x => x.Aktiv).OrderBy(x => x.Nev))
                {
                    this.lbTeremkapcsolatEntitasLista.Items.Add(item.Nev);
                }
            }
            catch
            {
                OnLoading = false;
                lblMessage.Text = "Váratlan hiba történt!";
                lblMessage.ForeColor = Color.OrangeRed;
            }
        }
        #endregion

    }
}
