/*
 * Event handlers for the timetable page of the form. Choosing an entity type and one or more
 * entities loads their timetable grids and shows option controls for that entity. Clicking a grid
 * label opens the slot group box, and the option controls write straight back to the selected
 * entity object in OG. Every handler skips its body while the shared OnLoading flag is set, so
 * control values assigned during loading fire change events that do nothing. Tanóra and Pedagógus
 * list items are read as dynamic key/value pairs through Key, while the other types are matched by
 * Nev. Any exception is caught, OnLoading is cleared and lblMessage shows a message in OrangeRed.
 */
using OrarendGenerator;
using OrarendGenerator.Classes;
using OrarendGenerator.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Garvidex
{
    public partial class BaseForm : Form
    {
        /// <summary>
        /// Collects the HivIDs of the selected entities for the chosen type and shows that type's
        /// option controls when exactly one ID was collected. It then loads every OrarendiTabla
        /// whose type and entity ID match.
        /// </summary>
        private void OrarendEntitasLista_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                if (!OnLoading)
                {
                    // Set before any control is touched, so the change handlers of the option
                    // controls assigned below see OnLoading and do not write the loaded values
                    // back.
                    OnLoading = true;

                    List<OrarendiTabla> Orarendek = null;

                    // Osztaly is the fallback; the default case also collects class IDs, so an
                    // unknown type string behaves like Osztály but without the generate button.
                    int type = (int)OrarendTipusEnum.Osztaly;
                    List<int> idlista = new List<int>();

                    // Placeholder caption; a case replaces it with the entity name only when
                    // exactly one ID was collected, so an empty or multiple selection keeps it.
                    lblOrarenditablaEntitasNeve.Text = "Több érték";

                    switch (cbOrarendEntitasTipus.SelectedItem)
                    {
                        case "Tantárgy":
                            type = (int)OrarendTipusEnum.Tantargy;
                            // Only active subjects whose Nev is among the selected list items
                            // count, so for this type the list items are compared as names;
                            // several active subjects sharing a name each add their ID.
                            foreach (Tantargy aktivTantargy in OG.Tantargyak.Where(x => x.Aktiv).Where(x => lbOrarendEntitasLista.SelectedItems.Contains(x.Nev)))
                            {
                                idlista.Add(aktivTantargy.HivID);
                            }

                            if (idlista.Count == 1)
                                lblOrarenditablaEntitasNeve.Text = OG.Tantargyak.Where(x => x.HivID == idlista.First()).Single().Nev;
                            break;


                        case "Csoport":
                            type = (int)OrarendTipusEnum.Csoport;
                            foreach (Csoport aktivCsoport in OG.Csoportok.Where(x => x.Aktiv).Where(x => lbOrarendEntitasLista.SelectedItems.Contains(x.Nev)))
                            {
                                idlista.Add(aktivCsoport.HivID);
                            }

                            if (idlista.Count == 1)
                                lblOrarenditablaEntitasNeve.Text = OG.Csoportok.Where(x => x.HivID == idlista.First()).Single().Nev;
                            break;


                        case "Osztály":
                            type = (int)OrarendTipusEnum.Osztaly;
                            foreach (Osztaly aktivOsztaly in OG.Osztalyok.Where(x => x.Aktiv).Where(x => lbOrarendEntitasLista.SelectedItems.Contains(x.Nev)))
                            {
                                idlista.Add(aktivOsztaly.HivID);
                            }

                            if (idlista.Count == 1)
                            {
                                lblOrarenditablaEntitasNeve.Text = OG.Osztalyok.Where(x => x.HivID == idlista.First()).Single().Nev;
                                // The button is shown only when exactly one class is selected;
                                // this case never hides it.
                                btnOsztalyOrahelyeinekGeneralasa.Visible = true;
                            }

                            break;


                        case "Pedagógus":
                            type = (int)OrarendTipusEnum.Pedagogus;
                            // Pedagógus items are key/value pairs used through dynamic; Key must
                            // be an int HivID for idlista.Add to accept it.
                            foreach (dynamic itemp in lbOrarendEntitasLista.SelectedItems)
                            {
                                idlista.Add(itemp.Key);
                            }

                            if (idlista.Count == 1)
                            {
                                // Only active teachers are searched; Single throws if the selected
                                // Key has no active match.
                                Pedagogus pedagogus = OG.Pedagogusok
                                                            .Where(x => x.Aktiv)
                                                            .Where(x => x.HivID == idlista.First()).Single();
                                cbOrarendPedagogusElhelyezes.Visible = true;

                                // Two flags map onto three entries: only OrakEgyben selects the
                                // first, only OrakSzunettel the second, and both false or both
                                // true fall back to "Bárhol elhelyezhető". The change handler
                                // fired by this assignment skips because OnLoading is set.
                                if (pedagogus.OrakEgyben &! pedagogus.OrakSzunettel)
                                {
                                    cbOrarendPedagogusElhelyezes.SelectedItem = "Inkább egyszerre legyenek a tanórák";
                                }
                                else if (!pedagogus.OrakEgyben &&  pedagogus.OrakSzunettel)
                                {
                                    cbOrarendPedagogusElhelyezes.SelectedItem = "Inkább szünetek legyenek a tanórák közt";
                                }
                                else
                                {
                                    cbOrarendPedagogusElhelyezes.SelectedItem = "Bárhol elhelyezhető";
                                }

                                lblOrarenditablaEntitasNeve.Text = pedagogus.Nev;
                            }
                            else
                            {
                                // With zero or several teachers there is no single object to edit,
                                // so the option is hidden.
                                cbOrarendPedagogusElhelyezes.Visible = false;
                            }
                            break;


                        case "Terem":
                            type = (int)OrarendTipusEnum.Terem;
                            foreach (Terem aktivTerem in OG.Termek.Where(x => x.Aktiv).Where(x => lbOrarendEntitasLista.SelectedItems.Contains(x.Nev)))
                            {
                                idlista.Add(aktivTerem.HivID);
                            }
                            if(idlista.Count == 1)
                            {
                                Terem terem = OG.Termek
                                                    .Where(x => x.Aktiv)
                                                    .Where(x => x.HivID == idlista.First())
                                                    .Single();
                                // Assigned while OnLoading is set, so
                                // OrarendTeremTobbOra_CheckedChanged does not write the value
                                // back.
                                cbOrarendTeremTobbOra.Visible = true;
                                cbOrarendTeremTobbOra.Checked = terem.TobbOra;
                                lblOrarenditablaEntitasNeve.Text = terem.Nev;
                            }
                            else
                            {
                                cbOrarendTeremTobbOra.Visible = false;
                            }
                            break;


                        case "Tanóra":
                            type = (int)OrarendTipusEnum.Tanora;
                            foreach (dynamic itemt in lbOrarendEntitasLista.SelectedItems)
                            {
                                idlista.Add(itemt.Key);
                            }
                            if (idlista.Count == 1)
                            {
                                Tanora tanora = OG.Tanorak
                                                    .Where(x => x.Aktiv)
                                                    .Where(x => x.HivID == idlista.First())
                                                    .Single();
                                // The double-lesson and day-spread options are offered only when
                                // Oraszam is above 1.
                                if(tanora.Oraszam > 1)
                                {
                                    // If ElhelyezesDupla is on but DuplaOraszam is 0, the count on
                                    // the lesson object itself is raised to 1 before it is
                                    // displayed, so flag and count agree.
                                    if (tanora.ElhelyezesDupla)
                                        if (tanora.DuplaOraszam == 0)
                                            tanora.DuplaOraszam = 1;
                                    lblOrarendTanoraDupla.Visible = true;
                                    ntbOrarendTanoraDupla.Visible = true;
                                    ntbOrarendTanoraDupla.Minimum = 0;
                                    // At most half the lessons can pair up, rounded down: Oraszam
                                    // 5 gives Maximum 2, and Oraszam 4 also gives 2.
                                    ntbOrarendTanoraDupla.Maximum = (int)Math.Floor((double)tanora.Oraszam / 2);
                                    // Fires OrarendTanoraDupla_ValueChanged, which does nothing
                                    // while OnLoading is set.
                                    ntbOrarendTanoraDupla.Value = tanora.DuplaOraszam;
                                    cbOrarendTanoraElhelyezes.Visible = true;
                                    if (tanora.ElhelyezesKozel && !tanora.ElhelyezesTavol)
                                    {
                                        cbOrarendTanoraElhelyezes.SelectedItem = "Inkább egymást követő napokon";
                                    }
                                    else if (!tanora.ElhelyezesKozel && tanora.ElhelyezesTavol)
                                    {
                                        cbOrarendTanoraElhelyezes.SelectedItem = "Inkább egymástól távoli napokon";
                                    }
                                    else
                                    {
                                        cbOrarendTanoraElhelyezes.SelectedItem = "Bárhol elhelyezhető";
                                    }
                                }
                                else
                                {
                                    lblOrarendTanoraDupla.Visible = false;
                                    ntbOrarendTanoraDupla.Visible = false;
                                    cbOrarendTanoraElhelyezes.Visible = false;
                                }
                                // Counts the days from LegelsoNap to LegutolsoNap inclusive; days
                                // 1 to 5 give 5.
                                int aznapelkothetok = OG.Intezmeny.LegutolsoNap - OG.Intezmeny.LegelsoNap + 1;
                                lblOrarenditablaEntitasNeve.Text = OG.TanoraNeve(idlista.First());
                                cbAznapTobb.Enabled = true;
                                cbAznapTobb.Visible = true;
                                cbAznapTobb.Checked = tanora.LehetAznap;
                                // Oraszam minus DuplaOraszam is the number of placements, since a
                                // double counts once. Oraszam 7 with DuplaOraszam 1 gives 6
                                // placements over 5 days, so two must share a day. The box is then
                                // forced on and locked, but LehetAznap itself is not changed here.
                                if(tanora.Oraszam-tanora.DuplaOraszam > aznapelkothetok)
                                {
                                    cbAznapTobb.Checked = true;
                                    cbAznapTobb.Enabled = false;
                                }
                            }
                            else
                            {
                                // For zero or several lessons the per-lesson controls are hidden.
                                lblOrarendTanoraDupla.Visible = false;
                                ntbOrarendTanoraDupla.Visible = false;
                                cbOrarendTanoraElhelyezes.Visible = false;
                            }
                            break;


                        default:
                            // Same as the Osztály case, minus the generate button.
                            foreach (Osztaly aktivOsztaly in OG.Osztalyok.Where(x => x.Aktiv).Where(x => lbOrarendEntitasLista.SelectedItems.Contains(x.Nev)))
                            {
                                idlista.Add(aktivOsztaly.HivID);
                            }

                            if (idlista.Count == 1)
                                lblOrarenditablaEntitasNeve.Text = OG.Osztalyok.Where(x => x.HivID == idlista.First()).Single().Nev;
                            break;
                    }

                    try
                    {
                        // Keeps tables whose EntitasTipus equals the chosen type and whose
                        // HivEntitasID is in idlista, so an empty idlista gives an empty list. If
                        // the query throws, the exception is swallowed and Orarendek keeps its
                        // null value.
                        Orarendek = OG.OrarendiTablak.Where(x => x.EntitasTipus == type && idlista.Contains(x.HivEntitasID)).ToList();
                    }
                    catch { }

                    lblOrarenditablaEntitasNeve.Visible = true;

                    // Runs while OnLoading is still set, so controls filled during loading trigger
                    // no write-backs.
                    LoadOrarendiTabla(Orarendek);

                    // Cleared here only on success; the catch clears it on failure so later events
                    // are not blocked forever.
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
        /// The clicked label's Name holds "day,hour" as two integers; 0 in a position stands for
        /// every day or every hour, as the captions below show.
        /// </summary>
        private void OrarendiTabla_Click(object sender, EventArgs e)
        {
            try
            {
                if (!OnLoading)
                {
                    OnLoading = true;

                    // The entity picker is hidden while the slot group box is on screen.
                    lbOrarendEntitasLista.Visible = false;
                    cbOrarendEntitasTipus.Visible = false;

                    gbOrahely.Visible = true;

                    Label lblpressed = (Label)sender;
                    // A Name without a comma makes helyek[1] throw and a non-number makes
                    // Convert.ToInt32 throw; both reach the catch below.
                    string[] helyek = lblpressed.Name.ToString().Split(',');
                    AktualisOrahelyNap = Convert.ToInt32(helyek[0]);
                    AktualisOrahelyOra = Convert.ToInt32(helyek[1]);

                    btnOrahelyVissza.Visible = true;
                    btnOrahelyKorlatozott1.Visible = true;
                    btnOrahelyKorlatozott2.Visible = true;
                    btnOrahelyKorlatozott3.Visible = true;
                    btnOrahelyKorlatozott4.Visible = true;
                    btnOrahelyKorlatozott5.Visible = true;
                    btnOrahelyNemSzabad.Visible = true;
                    btnOrahelySzabad.Visible = true;
                    // The extra buttons depend on the type: SzabadKotelezo only for Osztály, while
                    // Lefoglalt and the room choice only for Tanóra.
                    btnOrahelySzabadKotelezo.Visible = cbOrarendEntitasTipus.SelectedItem.ToString() == "Osztály";
                    btnOrahelyLefoglalt.Visible = (cbOrarendEntitasTipus.SelectedItem.ToString() == "Tanóra");

                    cbOrahelyTerem.Visible = (cbOrarendEntitasTipus.SelectedItem.ToString() == "Tanóra");
                    if (cbOrahelyTerem.Visible)
                    {
                        // The DataSource is detached first because WinForms does not allow
                        // Items.Clear on a data-bound ComboBox.
                        cbOrahelyTerem.DataSource = null;
                        cbOrahelyTerem.Items.Clear();
                        // Key 0 is the "Bármely terem" entry and active rooms follow in HivID
                        // order; a room with HivID 0 would make Add throw on the duplicate key.
                        Dictionary<int, string> termek = new Dictionary<int, string>() { { 0, "Bármely terem" } };
                        foreach (Terem t in OG.Termek.Where(x => x.Aktiv).OrderBy(x => x.HivID))
                        {
                            termek.Add(t.HivID, t.Nev);
                        }
                        // A Dictionary bound through BindingSource yields KeyValuePair items, so
                        // Value shows the room name and Key serves as the selected HivID.
                        cbOrahelyTerem.DataSource = new BindingSource(termek, null);
                        cbOrahelyTerem.DisplayMember = "Value";
                        cbOrahelyTerem.ValueMember = "Key";
                    }

                    if (AktualisOrahelyNap == 0 && AktualisOrahelyOra == 0)
                    {
                        gbOrahely.Text = "Minden elem"; // minden nap minden óra
                    }
                    else if (AktualisOrahelyNap == 0)
                    {
                        // Converts a grid index into the shown lesson number: Ora =
                        // AktualisOrahelyOra + LegelsoOra - 1. With LegelsoOra 0, index 3 shows 2;
                        // with LegelsoOra 1, index 3 shows 3.
                        int offset = 0 - OG.Intezmeny.LegelsoOra + 1;
                        int Ora = AktualisOrahelyOra - offset;

                        gbOrahely.Text = "Minden " + Ora + ". óra";
                    }
                    else if (AktualisOrahelyOra == 0)
                    {
                        // Same shift for days before NapConverter turns the number into a day
                        // name; with LegelsoNap 1, index 2 stays 2.
                        int offset = 0 - OG.Intezmeny.LegelsoNap + 1;
                        int Nap = AktualisOrahelyNap - offset;
                        string nap = Logic.NapConverter.Convert(Nap);
                        gbOrahely.Text = nap + " egész nap";
                    }
                    else
                    {
                        int offset = 0 - OG.Intezmeny.LegelsoOra + 1;
                        int Ora = AktualisOrahelyOra - offset;

                        offset = 0 - OG.Intezmeny.LegelsoNap + 1;
                        int Nap = AktualisOrahelyNap - offset;
                        string nap = Logic.NapConverter.Convert(Nap);

                        gbOrahely.Text = nap + " " + Ora + ". óra";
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
        /// Replaces the slot list of the selected class's table with the model from
        /// DefaultOrahelyModelForOsztaly and redraws only that table, so earlier slot edits for the
        /// class are overwritten.
        /// </summary>
        private void OsztalyOrahelyeinekGeneralasa_Click(object sender, EventArgs e)
        {
            try
            {
                if (!OnLoading && cbOrarendEntitasTipus.SelectedItem.ToString() == "Osztály")
                {
                    OnLoading = true;
                    // Single throws if no active class, or more than one, has the selected name;
                    // the catch reports it.
                    Osztaly aktivOsztaly = OG.Osztalyok.Where(x => x.Aktiv).Where(x => x.Nev == lbOrarendEntitasLista.SelectedItem.ToString()).Single();
                    List<OraHely> orahelyek = OG.DefaultOrahelyModelForOsztaly(OG, aktivOsztaly.HivID);
                    // Exactly one class-type table must exist for this HivID; otherwise Single
                    // throws before OraHelyek is replaced, leaving the table unchanged.
                    var orarendiTabla = OG.OrarendiTablak.Where(x => x.EntitasTipus == (int)OrarendTipusEnum.Osztaly && x.HivEntitasID == aktivOsztaly.HivID).Single();
                    orarendiTabla.OraHelyek = orahelyek;

                    // LoadOrarendiTabla takes a list, so the single table is wrapped in one.
                    List<OrarendiTabla> mit = new List<OrarendiTabla>();
                    mit.Add(orarendiTabla);

                    LoadOrarendiTabla(mit);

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
        /// This handler does not set OnLoading, so when it changes cbAznapTobb.Checked,
        /// AznapTobb_CheckedChanged runs and stores the box state in LehetAznap. Once the box has
        /// been forced on, LehetAznap is therefore true.
        /// </summary>
        private void OrarendTanoraDupla_ValueChanged(object sender, EventArgs e)
        {
            try
            {
                if (!OnLoading)
                {
                    if (cbOrarendEntitasTipus.SelectedItem.ToString() == "Tanóra")
                    {
                        // The list item is a key/value pair whose Key is compared with HivID
                        // through dynamic.
                        dynamic itemt = lbOrarendEntitasLista.SelectedItem;
                        Tanora tanora = OG.Tanorak
                                                    .Where(x => x.Aktiv)
                                                    .Where(x => x.HivID == itemt.Key)
                                                    .Single();
                        // Any count above 0 turns ElhelyezesDupla on, and 0 turns it off.
                        tanora.ElhelyezesDupla = ntbOrarendTanoraDupla.Value > 0;
                        tanora.DuplaOraszam = Convert.ToInt32(ntbOrarendTanoraDupla.Value);
                        cbAznapTobb.Visible = true;
                        cbAznapTobb.Checked = tanora.LehetAznap;
                        int aznapelkothetok = OG.Intezmeny.LegutolsoNap - OG.Intezmeny.LegelsoNap + 1;
                        // Same test as on selection: Oraszam 6 with DuplaOraszam 0 over 5 days
                        // gives 6 > 5 and locks the box; raising DuplaOraszam to 1 gives 5 and
                        // unlocks it.
                        if (tanora.Oraszam - tanora.DuplaOraszam > aznapelkothetok)
                        {
                            cbAznapTobb.Checked = true;
                            cbAznapTobb.Enabled = false;
                        }
                        else
                        {
                            // When same-day placement is no longer forced, the box shows the stored
                            // LehetAznap again and is unlocked.
                            cbAznapTobb.Checked = tanora.LehetAznap;
                            cbAznapTobb.Enabled = true;
                        }
                    }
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
        /// Maps the three entries onto ElhelyezesKozel and ElhelyezesTavol, the reverse of the
        /// mapping used when a lesson is selected.
        /// </summary>
        private void OrarendTanoraElhelyezes_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                if (!OnLoading)
                {
                    if (cbOrarendEntitasTipus.SelectedItem.ToString() == "Tanóra")
                    {

                        dynamic itemt = lbOrarendEntitasLista.SelectedItem;
                        Tanora tanora = OG.Tanorak
                                                    .Where(x => x.Aktiv)
                                                    .Where(x => x.HivID == itemt.Key)
                                                    .Single();
                        // Three separate comparisons against distinct texts, so at most one
                        // applies; any other text leaves both flags unchanged.
                        if (cbOrarendTanoraElhelyezes.SelectedItem.ToString() == "Bárhol elhelyezhető")
                        {
                            tanora.ElhelyezesKozel = false;
                            tanora.ElhelyezesTavol = false;
                        }
                        if (cbOrarendTanoraElhelyezes.SelectedItem.ToString() == "Inkább egymást követő napokon")
                        {
                            tanora.ElhelyezesKozel = true;
                            tanora.ElhelyezesTavol = false;
                        }
                        if (cbOrarendTanoraElhelyezes.SelectedItem.ToString() == "Inkább egymástól távoli napokon")
                        {
                            tanora.ElhelyezesKozel = false;
                            tanora.ElhelyezesTavol = true;
                        }
                    }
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
        /// Maps the three entries onto OrakEgyben and OrakSzunettel, the reverse of the mapping
        /// used when a teacher is selected.
        /// </summary>
        private void OrarendPedagogusElhelyezes_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                if (!OnLoading)
                {
                    if (cbOrarendEntitasTipus.SelectedItem.ToString() == "Pedagógus")
                    {

                        dynamic itemt = lbOrarendEntitasLista.SelectedItem;
                        Pedagogus pedagogus = OG.Pedagogusok
                                                    .Where(x => x.Aktiv)
                                                    .Where(x => x.HivID == itemt.Key)
                                                    .Single();
                        // As with lessons, only exact text matches change the flags; any other
                        // text leaves the teacher unchanged.
                        if (cbOrarendPedagogusElhelyezes.SelectedItem.ToString() == "Bárhol elhelyezhető")
                        {
                            pedagogus.OrakEgyben = false;
                            pedagogus.OrakSzunettel = false;
                        }
                        if (cbOrarendPedagogusElhelyezes.SelectedItem.ToString() == "Inkább egyszerre legyenek a tanórák")
                        {
                            pedagogus.OrakEgyben = true;
                            pedagogus.OrakSzunettel = false;
                        }
                        if (cbOrarendPedagogusElhelyezes.SelectedItem.ToString() == "Inkább szünetek legyenek a tanórák közt")
                        {
                            pedagogus.OrakEgyben = false;
                            pedagogus.OrakSzunettel = true;
                        }
                    }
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
        /// Rooms are looked up by Nev, unlike lessons and teachers, which use the item's Key.
        /// </summary>
        private void OrarendTeremTobbOra_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                if (!OnLoading)
                {
                    if (cbOrarendEntitasTipus.SelectedItem.ToString() == "Terem")
                    {
                        // Single throws if zero or several active rooms share the selected name,
                        // so nothing is written.
                        Terem terem = OG.Termek
                                                    .Where(x => x.Aktiv)
                                                    .Where(x => x.Nev == lbOrarendEntitasLista.SelectedItem.ToString())
                                                    .Single();
                        terem.TobbOra = cbOrarendTeremTobbOra.Checked;
                    }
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
        /// Stores the checkbox state in the selected lesson's LehetAznap, whether a user toggles it
        /// or OrarendTanoraDupla_ValueChanged forces it.
        /// </summary>
        private void AznapTobb_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                if (!OnLoading)
                {
                    if (cbOrarendEntitasTipus.SelectedItem.ToString() == "Tanóra")
                    {

                        dynamic itemt = lbOrarendEntitasLista.SelectedItem;
                        Tanora tanora = OG.Tanorak
                                                    .Where(x => x.Aktiv)
                                                    .Where(x => x.HivID == itemt.Key)
                                                    .Single();
                        // Not reached during loading, because the forced assignment in the
                        // selection handler happens while OnLoading is set.
                        tanora.LehetAznap = cbAznapTobb.Checked;
                    }
                }
            }
            catch
            {
                OnLoading = false;
                lblMessage.Text = "Váratlan hiba történt!";
                lblMessage.ForeColor = System.Drawing.Color.OrangeRed;
            }
        }
    }
}
