using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Timers;
using System.Windows.Forms;

namespace Garvidex
{
    public partial class BaseForm : Form
    {
        #region Tab Inaktiválás
        private void SaveInaktivalasCsoport()
        {
            foreach (var csoport in OG.Csoportok.Where(x => lbInaktivalasList.SelectedItems.Contains(x.Nev)))
            {
                csoport.Aktiv = cbAktiv.Checked;
                if (!cbAktiv.Checked)
                {
                    //Tantargyfelosztas is inaktival
                    foreach (var ttf in OG.Tantargyfelosztasok.Where(x => x.CsoportID == csoport.HivID))
                        ttf.Aktiv = false;

                    //Tanórákat is inaktiválja
                    foreach (var to in OG.Tanorak.Where(x => x.HivCsoportID == csoport.HivID))
                        to.Aktiv = false;
                }
                if (cbAktiv.Checked)
                {
                    foreach (var csoportosztaly in OG.DisztinktCsoportOsztalyok.Where(x => x.DisztinktCsopID == csoport.DisztinktCsopID))
                        foreach (var ossz in OG.Osztalyok.Where(x => x.HivID == csoportosztaly.OsztalyID))
                            ossz.Aktiv = true;

                    //A csoport csoportosztályai alapból inaktívak, fentiekben logolt inaktivációt visszavonjuk ilyenkor
                    foreach (var co in OG.CsoportOsztalyok.Where(x => x.CsoportID == csoport.HivID))
                        foreach (var ossz in OG.Osztalyok.Where(x => x.HivID == co.OsztalyID))
                            ossz.Aktiv = true;
                }
            }
        }

        private void LoadInaktivalasPedagogus()
        {
            bool someInaktivals = false;
            foreach (var item in OG.Pedagogusok.Where(x => lbInaktivalasList.SelectedItems.Contains(x.Nev)))
                if (!item.Aktiv) someInaktivals = true;
            cbAktiv.Checked = !someInaktivals;
        }
        private void SaveInaktivalasPedagogus()
        {
            foreach (var ped in OG.Pedagogusok.Where(x => lbInaktivalasList.SelectedItems.Contains(x.Nev)))
            {
                ped.Aktiv = cbAktiv.Checked;
                if (!cbAktiv.Checked)
                {
                    //Tantargyfelosztas is inaktival
                    foreach (var ttf in OG.Tantargyfelosztasok.Where(x => x.PedagogusID == ped.HivID))
                        ttf.Aktiv = false;

                    //Tanórákat is inaktiválja
                    foreach (var to in OG.Tanorak.Where(x => x.HivPedagogusID == ped.HivID))
                        to.Aktiv = false;
                }
            }
        }

        private void LoadInaktivalasTerem()
        {
            bool someInaktivals = false;
            foreach (var item in OG.Termek.Where(x => lbInaktivalasList.SelectedItems.Contains(x.Nev)))
                if (!item.Aktiv) someInaktivals = true;
            cbAktiv.Checked = !someInaktivals;
        }
        private void SaveInaktivalasTerem()
        {
            foreach (var item in OG.Termek.Where(x => lbInaktivalasList.SelectedItems.Contains(x.Nev)))
            {
                item.Aktiv = cbAktiv.Checked;
            }
        }

        private void LoadInaktivalasTTF()
        {
            if (lbInaktivalasList.SelectedItems.Count > 1)
            {
                bool someInaktivalts = false;
                foreach (KeyValuePair<int, string> kvp in lbInaktivalasList.SelectedItems)
                {
                    int id = kvp.Key;
                    var ttf = OG.Tantargyfelosztasok.Where(x => x.HivID == id).Single();
                    if (!ttf.Aktiv) someInaktivalts = true;

                    cbInaktivalasPedagogus.DataSource = null;
                    cbInaktivalasOsztalyCsoport.DataSource = null;
                    cbInaktivalasTantargy.DataSource = null;
                    cbInaktivalasPedagogus.Visible = false;
                    cbInaktivalasOsztalyCsoport.Visible = false;
                    cbInaktivalasTantargy.Visible = false;
                    ntbInaktivalasOraszam.Visible = false;
                }
                cbAktiv.Checked = !someInaktivalts;
            }
            else
            {
                foreach (KeyValuePair<int, string> kvp in lbInaktivalasList.SelectedItems)
                {
                    int id = kvp.Key;
                    var ttf = OG.Tantargyfelosztasok.Where(x => x.HivID == id).Single();
                    var to = OG.Tanorak.Where(x => x.HivOsztalyID == ttf.OsztalyID && x.HivCsoportID == ttf.CsoportID && x.HivPedagogusID == ttf.PedagogusID && x.HivTantargyID == ttf.TantargyID).Single();

                    cbAktiv.Checked = ttf.Aktiv;

                    cbInaktivalasPedagogus.Visible = true;
                    cbInaktivalasOsztalyCsoport.Visible = true;
                    cbInaktivalasTantargy.Visible = true;
                    ntbInaktivalasOraszam.Visible = true;

                    cbInaktivalasPedagogus.DataSource = null;
                    cbInaktivalasPedagogus.Items.Clear();
                    foreach (var pedI in OG.Pedagogusok.Where(x => x.Aktiv || x.HivID == ttf.PedagogusID).OrderBy(x => x.Nev))
                        cbInaktivalasPedagogus.Items.Add(pedI.Nev);
                    cbInaktivalasPedagogus.SelectedItem = OG.Pedagogusok.Where(x => x.HivID == ttf.PedagogusID).Single().Nev.ToString();

                    cbInaktivalasOsztalyCsoport.DataSource = null;
                    cbInaktivalasOsztalyCsoport.Items.Clear();
                    foreach (var osz in OG.Osztalyok.Where(x => x.Aktiv || x.HivID == ttf.OsztalyID).OrderBy(x => x.Nev))
                        cbInaktivalasOsztalyCsoport.Items.Add(osz.Nev);
                    foreach (var cs in OG.Csoportok.Where(x => x.Aktiv || x.HivID == ttf.CsoportID).OrderBy(x => x.Nev))
                        cbInaktivalasOsztalyCsoport.Items.Add(cs.Nev);
                    cbInaktivalasOsztalyCsoport.SelectedItem = ttf.OsztalyID > 0 ? OG.Osztalyok.Where(x => x.HivID == ttf.OsztalyID).Single().Nev.ToString() : OG.Csoportok.Where(x => x.HivID == ttf.CsoportID).Single().Nev.ToString();

                    cbInaktivalasTantargy.DataSource = null;
                    cbInaktivalasTantargy.Items.Clear();
                    foreach (var tan in OG.Tantargyak.Where(x => x.Aktiv || x.HivID == ttf.TantargyID).OrderBy(x => x.Nev))
                        cbInaktivalasTantargy.Items.Add(tan.Nev);
                    cbInaktivalasTantargy.SelectedItem = OG.Tantargyak.Where(x => x.HivID == ttf.TantargyID).Single().Nev.ToString();
                    ntbInaktivalasOraszam.Value = Convert.ToDecimal(ttf.Oraszam);
                }

            }
        }
        private void SaveInaktivalasTTF()
        {
            foreach (KeyValuePair < int, string > kvp in lbInaktivalasList.SelectedItems)
            {
                int id = kvp.Key;
                var ttf = OG.Tantargyfelosztasok.Where(x => x.HivID == id).Single();
                var to = OG.Tanorak.Where(x => x.HivOsztalyID == ttf.OsztalyID && x.HivCsoportID == ttf.CsoportID && x.HivPedagogusID == ttf.PedagogusID && x.HivTantargyID == ttf.TantargyID).Single();

                ttf.Aktiv = cbAktiv.Checked;
                to.Aktiv = cbAktiv.Checked;

                int pedID = ttf.PedagogusID;
                int tanID = ttf.TantargyID;
                int osztID = ttf.OsztalyID;
                int csopID = ttf.CsoportID;
                if (lbInaktivalasList.SelectedItems.Count == 1)
                {
                    pedID = OG.Pedagogusok.Where(x => cbInaktivalasPedagogus.SelectedItem.ToString() == x.Nev).Single().HivID;
                    tanID = OG.Tantargyak.Where(x => cbInaktivalasTantargy.SelectedItem.ToString() == x.Nev).Single().HivID;
                    string ocs = cbInaktivalasOsztalyCsoport.SelectedItem.ToString();

                    osztID = 0;
                    if (OG.Osztalyok.Where(x => x.Nev == ocs).Count() > 0) osztID = OG.Osztalyok.Where(x => x.Nev == ocs).Single().HivID;
                    csopID = 0;
                    if (OG.Csoportok.Where(x => x.Nev == ocs).Count() > 0) csopID = OG.Csoportok.Where(x => x.Nev == ocs).Single().HivID;

                    ttf.CsoportID = csopID;
                    to.HivCsoportID = csopID;
                    ttf.OsztalyID = osztID;
                    to.HivOsztalyID = osztID;
                    ttf.PedagogusID = pedID;
                    to.HivPedagogusID = pedID;
                    ttf.TantargyID = tanID;
                    to.HivTantargyID = tanID;
                    // The hours box is shown, and so read, only when one allocation is selected.
                    ttf.Oraszam = Convert.ToDouble(ntbInaktivalasOraszam.Value);
                    to.Oraszam = Convert.ToDouble(ntbInaktivalasOraszam.Value);
                }
                if (cbAktiv.Checked)
                {
                    foreach (var ped in OG.Pedagogusok.Where(x => x.HivID == pedID)) ped.Aktiv = true;
                    foreach (var tan in OG.Tantargyak.Where(x => x.HivID == tanID)) tan.Aktiv = true;
                    foreach (var osz in OG.Osztalyok.Where(x => x.HivID == osztID)) osz.Aktiv = true;
                    foreach (var cso in OG.Csoportok.Where(x => x.HivID == csopID)) cso.Aktiv = true;
                }
            }
        }
        #endregion
        #region Tab Alapbeállítások
        private void LoadAlapbeallitasok()
        {
            OnLoading = true;
            int hetiRendekSzam = 1;
            int elsoNap = 1;
            int utolsoNap = 1;
            int elsoKozepsoOra = 1;
            int utolsoKozepsoOra = 7;
            try
            {
                hetiRendekSzam = OG.Intezmeny.Hetirend;
                elsoNap = OG.Intezmeny.LegelsoNap;
                utolsoNap = OG.Intezmeny.LegutolsoNap;
                elsoKozepsoOra = OG.Intezmeny.LegelsoOra;
                utolsoKozepsoOra = OG.Intezmeny.LegutolsoOra;
            }
            catch
            { }

            cbHetElsoNapja.Items.Clear();
            cbHetElsoNapja.Items.Add("Hétfő");
            cbHetElsoNapja.Items.Add("Kedd");
            cbHetElsoNapja.Items.Add("Szerda");
            cbHetElsoNapja.Items.Add("Csütörtök");
            cbHetElsoNapja.Items.Add("Péntek");
            cbHetElsoNapja.Items.Add("Szombat");

            cbHetUtolsoNapja.Items.Clear();
            cbHetUtolsoNapja.Items.Add("Hétfő");
            cbHetUtolsoNapja.Items.Add("Kedd");
            cbHetUtolsoNapja.Items.Add("Szerda");
            cbHetUtolsoNapja.Items.Add("Csütörtök");
            cbHetUtolsoNapja.Items.Add("Péntek");
            cbHetUtolsoNapja.Items.Add("Szombat");

            cbHetElsoNapja.SelectedItem = Logic.NapConverter.Convert(elsoNap);
            cbHetUtolsoNapja.SelectedItem = Logic.NapConverter.Convert(utolsoNap);

            try
            {
                tbElsoOraSzama.Value = elsoKozepsoOra;
                tbUtolsoOraSzama.Value = utolsoKozepsoOra;
            }
            catch
            {
                tbElsoOraSzama.Value = 1;
                tbUtolsoOraSzama.Value = 7;
            }
            try
            {
                tbHetirendekSzama.Value = hetiRendekSzam;
            }
            catch
            {
                tbHetirendekSzama.Value = 1;
            }
            OnLoading = false;
        }
        private void SaveAlapadatok_Click(object sender, EventArgs e)
        {
            SaveAlapbeallitasok();
        }
        private void SaveAlapbeallitasok()
        {
            if (OG.Intezmeny.Hetirend == Convert.ToInt32(tbHetirendekSzama.Value) && OG.Intezmeny.LegelsoOra == Convert.ToInt32(tbElsoOraSzama.Value) && OG.Intezmeny.LegutolsoOra == Convert.ToInt32(tbUtolsoOraSzama.Value) && OG.Intezmeny.LegelsoNap == Logic.NapConverter.Convert(cbHetElsoNapja.SelectedItem.ToString()) && OG.Intezmeny.LegutolsoNap == Logic.NapConverter.Convert(cbHetUtolsoNapja.SelectedItem.ToString()))
                return;
            if (Convert.ToInt32(tbElsoOraSzama.Value) > Convert.ToInt32(tbUtolsoOraSzama.Value)) tbElsoOraSzama.Value = tbUtolsoOraSzama.Value;
            OG.Intezmeny.Hetirend = Convert.ToInt32(tbHetirendekSzama.Value);
            OG.Intezmeny.LegelsoOra = Convert.ToInt32(tbElsoOraSzama.Value);
            OG.Intezmeny.LegutolsoOra = Convert.ToInt32(tbUtolsoOraSzama.Value);
            OG.Intezmeny.LegelsoNap = Logic.NapConverter.Convert(cbHetElsoNapja.SelectedItem.ToString());
            OG.Intezmeny.LegutolsoNap = Logic.NapConverter.Convert(cbHetUtolsoNapja.SelectedItem.ToString());

            OG.OrarendiTablak = new List<OrarendGenerator.Classes.OrarendiTabla>();
            OG.DefaultOrarendiTablakGen(OG);
            OG.TanorakAznapiBeallitasa();
        }
        private void UtolsoOraSzama_ValueChanged(object sender, EventArgs e)
        {
            if (tbElsoOraSzama.Value > tbUtolsoOraSzama.Value) tbUtolsoOraSzama.Value = tbElsoOraSzama.Value;
        }

        private void ElsoOraSzama_ValueChanged(object sender, EventArgs e)
        {
            if (tbElsoOraSzama.Value > tbUtolsoOraSzama.Value) tbElsoOraSzama.Value = tbUtolsoOraSzama.Value;
        }
        #endregion
        #region Tab Csoportkapcsolatok
        private void LoadCsoportkapcsolatok()
        {
            try
            {
                if (!OnLoading)
                {
                    OnLoading = true;
                    lbCsoportkapcsolatokKivalaszto.Items.Clear();
                    lbCsoportkapcsolatokOsztalykivalaszto.Items.Clear();
                    lbCsoportkapcsolatokLista.DataSource = null;
                    lbCsoportkapcsolatokLista.SelectedItems.Clear();
                    lbCsoportkapcsolatokLista.Items.Clear();

                    if (OG.Csoportok.Count() > 0)
                    {
                        Dictionary<int, string> ItemSource = new Dictionary<int, string>();
                        foreach (OrarendGenerator.Classes.Csoport entity in OG.Csoportok.Where(x => x.Aktiv).OrderBy(x => x.Nev))
                        {
                            int darab = 0;
                            if (entity.DisztinktCsopID != 0) darab = OG.Csoportok.Where(x => x.Aktiv).Where(x => x.DisztinktCsopID == entity.DisztinktCsopID).Count() + OG.DisztinktCsoportOsztalyok.Where(x => x.DisztinktCsopID == entity.DisztinktCsopID).Count();

                            string name = entity.Nev;
                            if (darab < 2) name = "* " + entity.Nev;
                            ItemSource.Add(entity.HivID, name);
                        }
                        lbCsoportkapcsolatokLista.DataSource = new BindingSource(ItemSource, null);
                        lbCsoportkapcsolatokLista.DisplayMember = "Value";
                        lbCsoportkapcsolatokLista.ValueMember = "Key";
                        lbCsoportkapcsolatokLista.SelectedItems.Clear();

                    }

                    tbDisztinkCsoportNev.Visible = false;
                    label40.Visible = false;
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

        private void CsoportkapcsolatokListaReloadItems()
        {
            try
            {
                KeyValuePair<int, string> kvp = (KeyValuePair<int, string>)lbCsoportkapcsolatokLista.SelectedItem;
                int selID = kvp.Key;

                lbCsoportkapcsolatokLista.DataSource = null;
                lbCsoportkapcsolatokLista.Items.Clear();
                lbCsoportkapcsolatokLista.SelectedItems.Clear();

                Dictionary<int, string> ItemSource = new Dictionary<int, string>();
                foreach (OrarendGenerator.Classes.Csoport entity in OG.Csoportok.Where(x => x.Aktiv).OrderBy(x => x.Nev))
                {
                    int darab = 0;
                    if (entity.DisztinktCsopID != 0) darab = OG.Csoportok.Where(x => x.Aktiv).Where(x => x.DisztinktCsopID == entity.DisztinktCsopID).Count() + OG.DisztinktCsoportOsztalyok.Where(x => x.DisztinktCsopID == entity.DisztinktCsopID).Count();

                    string name = entity.Nev;
                    if (darab < 2) name = "* " + entity.Nev;

                    if (entity.HivID == selID) kvp = new KeyValuePair<int, string>(entity.HivID, name);
                    ItemSource.Add(entity.HivID, name);
                }
                lbCsoportkapcsolatokLista.DataSource = new BindingSource(ItemSource, null);
                lbCsoportkapcsolatokLista.DisplayMember = "Value";
                lbCsoportkapcsolatokLista.ValueMember = "Key";
                lbCsoportkapcsolatokLista.SelectedItems.Clear();
                lbCsoportkapcsolatokLista.SelectedItem = kvp;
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
