/*
 * Main window of a timetable tool. It takes the user from a start screen, through step-by-step
 * Excel imports, to a settings screen and a results screen. One Generator model in OG holds all
 * the data: each import click passes OG to a static Import method, keeps what that method returns,
 * and then RefreshOrarendStat redraws the counts from it. Panels are switched in groups by
 * SetStartVisiblePanel, SetAfterImportVisiblePanel and SetEredmenyek, and an import step moves to
 * the next panel only when the model holds at least one record of that kind. A background worker
 * is built by SetBackgroundWorker; while it is busy, saving writes OGRevert instead of OG, and
 * going back aborts it and builds a new one. At startup the assembly's file version is compared
 * with a downloaded version string.
 */
using System.Windows.Forms;
using OfficeOpenXml;
using OrarendGenerator;
using OrarendGenerator.Classes;
using OrarendGenerator.Exceptions;
using Garvidex.Classes;
using Logic;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;

namespace Garvidex
{
    public partial class BaseForm : Form
    {
        private Label label1;
        private Panel panelStart;
        private Panel panelStartUjOrarend;
        private Label label2;
        private Label label3;
        private Button btnStartUjOrarend;
        private Panel panelStartBetoltesXml;
        private Button btnStartBetoltes;
        private Label label4;
        private Label label5;
        private Panel panelStartRefresh;
        private Label lblUpdates;
        private Label label7;
        private Label label8;
        private Label labelFooter;
        private Label label17;
        private Label label10;
        private Panel panelImport;
        private Panel panelImportPedagogus;
        private Button btnImportPedagogus;
        private Label label9;
        private Label label11;
        private Label label12;
        private Label label13;
        private Label label14;
        private Panel panelOrarendStat;
        private Label label15;
        private Panel panelImportTantargyfelosztas;
        private Label label18;
        private Label label19;
        private Button btnImportTantargyfelosztas;
        private Label label20;
        private Label label21;
        private Label lblOsztalyokSzama;
        private Label lblAlkalmazottakSzama;
        private Label lblCsoportokSzama;
        private Label lblTantargyakSzama;
        private Label lblOraszamokSzama;
        private Label lblMessage;
        private Label lblTermekSzama;
        private Panel panelImportTerem;
        private Label label16;
        private Label label22;
        private Button btnImportTerem;
        private Label label23;
        private Label label24;
        /// <summary>
        /// The model that every screen reads and that the import and save handlers replace or
        /// write. BtnBack_Click sets it to null, StartUjOrarend_Click sets it to a new empty
        /// Generator, and a successful XML load or import swaps it for the loaded or returned
        /// model. RefreshOrarendStat and SetAfterImportVisiblePanel dereference it directly, so
        /// they may run only after one of those assignments.
        /// </summary>
        private OrarendGenerator.Generator OG = null;
        /// <summary>
        /// BtnSave_Click writes this model instead of OG whenever bw is busy, so it must be set
        /// before a save can happen during a run.
        /// </summary>
        private OrarendGenerator.Generator OGRevert = null;
        private OrarendGenerator.Generator help = null;
        
        private Panel panelOrarendbeallitasok;
        private Panel panelCsoportkapcsolatokSzerkeszto;
        private Label label39;
        private Button btnSave;
        private Button btnBack;
        private ListBox lbCsoportkapcsolatokLista;
        private Panel panelImportBesorolasok;
        private Label label25;
        private Label label26;
        private Button btnImportBesorolasok;
        private Label label27;
        private Label label28;
        private Button btnImportBesorolasKihagyas;
        private ListBox lbCsoportkapcsolatokKivalaszto;
        private Panel pnlTabGeneralas;
        private Label lblTabGeneralas;
        private Panel pnlTabOrarenditablak;
        private Label lblTabOrarenditablak;
        private Panel pnlTabTeremkapcsolatok;
        private Label lblTabTeremkapcsolatok;
        private Panel pnlTabCsoportkapcsolatok;
        private Label lblTabCsoportkapcsolatok;
        private TextBox tbDisztinkCsoportNev;
        private Label label38;
        private Label label40;
        private Label lblCsoportKapcsolatTipusLeiras;
        private ListBox lbCsoportkapcsolatokOsztalykivalaszto;
        private Label label41;
        private Label label42;
        private Label label43;
        private Panel pnlTabAlapbeallitasok;
        private Label lblTabAlapbeallitasok;
        private Panel panelAlapbeallitasok;
        private Label label49;
        private Label label44;
        private NumericUpDown tbHetirendekSzama;
        private Label label48;
        private Label label47;
        private Label label46;
        private NumericUpDown tbUtolsoOraSzama;
        private Label label45;
        private NumericUpDown tbElsoOraSzama;
        private Label label50;
        private Label label51;
        private Label label52;
        private ComboBox cbHetUtolsoNapja;
        private ComboBox cbHetElsoNapja;
        private Label label53;
        private Label label54;
        private Label label55;
        private ListBox listBox1;
        private Label label56;
        private Label label57;
        private TextBox textBox1;
        private Label label58;
        private ListBox listBox2;
        private ListBox listBox3;
        private Panel panelTeremkapcsolatok;
        private Label label64;
        private ComboBox cbTeremkapcsolatTipus;
        private ListBox lbTeremkapcsolatEntitasLista;
        private ListBox lbTeremLista;
        private Label label59;
        private GroupBox groupBox1;
        private Label label60;
        private ComboBox cbPrioritasElsodleges;
        private Label label68;
        private ComboBox cbPrioritasNegyedleges;
        private Label label67;
        private ComboBox cbPrioritasHarmadlagos;
        private Label label66;
        private ComboBox cbPrioritasMasodlagos;
        private Panel panelOrarenditablak;
        private Label label84;
        private Panel panelGeneralas;
        private Label label74;
        private CheckBox cbTantargyfelosztasTermei;
        private Panel panelImportOsztaly;
        private Label label29;
        private Label label30;
        private Label label31;
        private Button btnImportOsztalyok;
        private Label label32;
        private Label label33;
        private Panel panelImportCsoport;
        private Label label34;
        private Label label35;
        private Label label36;
        private Button btnImportCsoportok;
        private Label label37;
        private Label label61;
        private Button btnGenerate;
        private ListBox lbOrarendEntitasLista;
        private ComboBox cbOrarendEntitasTipus;
        private TableLayoutPanel tlpOrarendiTabla;
        private Label label62;
        private Button btnSaveAlapadatok;
        private Label lblOrarenditablaEntitasNeve;
        private GroupBox gbOrahely;
        private Button btnOrahelyVissza;
        private Button btnOrahelySzabad;
        private Button btnOrahelyKorlatozott5;
        private Button btnOrahelyKorlatozott4;
        private Button btnOrahelyKorlatozott3;
        private Button btnOrahelyKorlatozott2;
        private Button btnOrahelyKorlatozott1;
        private Button btnOrahelyNemSzabad;       
        private Button btnOrahelySzabadKotelezo;
        private ComboBox cbOrahelyTerem;
        private Button btnOrahelyLefoglalt;
        private Label lblOsztalyokHibaiNev;
        private Label lblErrorOsztaly;
        private Label lblErrorTanora;
        private Label lblTanorakHibaiNev;
        private Label lblErrorTerem;
        private Panel panel1;
        private Label label65;
        private Label label77;
        private Label label79;
        private PictureBox pictureBox1;
        private Label lblTermekHibaiNev;
        private Label lblErrorTantargy;
        private Label lblTantargyakHibaiNev;
        private Label lblErrorPedagogus;
        private Label lblPedagogusokHibaiNev;
        private Label lblErrorCsoport;
        private Label lblCsoportokHibaiNev;        
        private ComboBox cbOrarendTanoraElhelyezes;
        private ComboBox cbOrarendPedagogusElhelyezes;
        private CheckBox cbOrarendTeremTobbOra;
        private Label lblImportMessage;
        private Panel panelEredmenyek;
        private Button btnGenerateBack;
        private Button btnExportPedagogusok;
        private Button btnExportTermek;
        private Button btnExportOsztalyok;
        private Button btnExport;
        private Label label75;
        private Label label6;
        private Panel panelImportHetirendek;
        private Button btnImportHetirendekKihagyas;
        private Label label63;
        private Label label76;
        private Button btnImportHetirendek;
        private Label label78;
        private Label label80;
        private Label label81;
        private CheckBox cbSzuroCsoportkapcsolatokBontott;
        private Button btnExportCsoportok;
        private Button btnSaveRevertXML;
        private Button btnSaveOrarendiTablak;
        private Button btnLoadOrarendiTablak;
        private Button btnImportTeremkapcsolat;
        private Button btnExportTeremkapcsolat;
        private NumericUpDown ntbOrarendTanoraDupla;
        private Label lblOrarendTanoraDupla;
        private CheckBox cbLyukasOra;
        private Button btnCancelGeneralas;
        private Button btnExportZip;
        private CheckBox cbAznapTobb;
        private CheckBox cbTeremGeneralasMinden;
        private Button btnOsztalyOrahelyeinekGeneralasa;
        private NumericUpDown ntbGenerationStanding;
        private Label label69;
        private Button btnSaveMissingHours;
        private Label lblMissingHours;
        private Panel pnlTabInaktivalasok;
        private Label lblTabInaktivalasok;
        private Panel panelInaktivalasok;
        private Label label92;
        private ListBox lbInaktivalasList;
        private ComboBox cbInaktivalasTipus;
        private CheckBox cbAktiv;
        private GroupBox gbInaktivalasAdatok;
        private ComboBox cbInaktivalasPedagogus;
        private ComboBox cbInaktivalasTantargy;
        private ComboBox cbInaktivalasOsztalyCsoport;
        private NumericUpDown ntbInaktivalasOraszam;
        private Label label70;
        private bool OnLoading = false;
        /// <summary>
        /// Created by SetBackgroundWorker and replaced after an abort in BtnBack_Click. Its IsBusy
        /// flag decides which model BtnSave_Click writes and whether BtnBack_Click must abort it.
        /// </summary>
        private AbortableBackgroundWorker bw = null;
        private int AktualisOrahelyNap = 0;
        private int AktualisOrahelyOra = 0;
        private IContainer components = null;

        /// <summary>
        /// The order matters: InitializeComponent creates the controls that SetFooter, CheckUpdates
        /// and SetStartVisiblePanel write to, so it must come first. The worker is wired last. If a
        /// step throws, the steps after it do not run and the form still opens.
        /// </summary>
        public BaseForm()
        {
            try
            {

                InitializeComponent();
                
                this.SetFooter();
                this.CheckUpdates();
                this.SetStartVisiblePanel();
                SetBackgroundWorker();
            }
            catch (Exception e)
            {

            }
        }

        /// <summary>
        /// Each call builds a new worker and wires only DoWork and ProgressChanged, so handlers
        /// never pile up on one instance. WorkerReportsProgress must be true or ReportProgress
        /// throws InvalidOperationException, and WorkerSupportsCancellation must be true or
        /// CancelAsync throws. The method runs once from the constructor and again after every
        /// abort, because an aborted worker is replaced rather than reused.
        /// </summary>
        public void SetBackgroundWorker()
        {
            bw = new AbortableBackgroundWorker();
            bw.DoWork += new DoWorkEventHandler(BwDoWork);
            bw.ProgressChanged += new ProgressChangedEventHandler(BwProgressChanged);
            bw.WorkerReportsProgress = true;
            bw.WorkerSupportsCancellation = true;
        }

        /// <summary>
        /// The download runs on the UI thread during construction, so the window waits until it
        /// finishes or fails. Any exception, whether from the network, the configuration or the
        /// version lookup, ends in the "not available" branch.
        /// </summary>
        public void CheckUpdates()
        {
            try
            {
                // The "UpdatesUrl" app setting overrides the built-in address. The fallback is
                // used only when the key is missing, not when its value is empty.
                string updatesurl = System.Configuration.ConfigurationManager.AppSettings["UpdatesUrl"] ?? "http://timetable-app.example/api/getversion/";
                using (WebClient wc = new WebClient())
                {
                    string t = wc.DownloadString(updatesurl);
                    Assembly currentAssem = Assembly.GetExecutingAssembly();
                    var fvi = System.Diagnostics.FileVersionInfo.GetVersionInfo(currentAssem.Location);
                    string v1 = fvi.FileVersion;
                    if (v1 == t)
                    {
                        //up to date!
                        this.lblUpdates.Text = "A Garvidex alkalmazás legfrissebb verzióját használja.";
                        this.lblUpdates.ForeColor = Color.Green;
                        this.lblUpdates.Cursor = System.Windows.Forms.Cursors.Default;
                    }
                    else
                    {
                        this.lblUpdates.Text = "Új verzió elérhető: " + t;
                        this.lblUpdates.ForeColor = Color.OrangeRed;
                        // A click handler is added each time this branch runs. A second
                        // CheckUpdates call would add a second handler, and one click would then
                        // open the page twice.
                        this.lblUpdates.Click += new EventHandler(this.LabelFooter_Click);
                        this.lblUpdates.Cursor = System.Windows.Forms.Cursors.Hand;
                    }
                }
            }
            catch (Exception e)
            {
                // The label is left without a click handler here, so clicking it does nothing.
                this.lblUpdates.Text = "Frissítések keresése nem elérhető.";
                this.lblUpdates.ForeColor = Color.OrangeRed;
                this.lblUpdates.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Resets the window to the start screen. It hides the work panels, the save button and
        /// four of the tabs, while the Alapbeallitasok and Inaktivalasok tabs keep whatever
        /// visibility they had.
        /// </summary>
        public void SetStartVisiblePanel()
        {
            this.panelStart.Visible = true;
            this.panelImport.Visible = false;
            this.panelOrarendStat.Visible = false;
            this.panelEredmenyek.Visible = false;
            this.panelOrarendbeallitasok.Visible = false;
            this.btnSave.Visible = false;            

            this.pnlTabCsoportkapcsolatok.Visible = false;
            this.pnlTabTeremkapcsolatok.Visible = false;
            this.pnlTabOrarenditablak.Visible = false;
            this.pnlTabGeneralas.Visible = false;
        }

        /// <summary>
        /// Switches to the generation-settings screen and builds the default timetable grids on the
        /// current model. It runs both after a full import and after an XML load, so a loaded model
        /// also gets its grids rebuilt here. OG must be non-null.
        /// </summary>
        public void SetAfterImportVisiblePanel()
        {
            this.panelOrarendbeallitasok.Visible = true;
            this.panelImport.Visible = false;
            this.panelStart.Visible = false;
            this.panelOrarendStat.Visible = true;
            this.panelEredmenyek.Visible = false;
            this.btnSave.Visible = true;
            this.lblMessage.Text = "Aktuális lépés: Generálás beállítások";
            this.lblMessage.ForeColor = Color.Green;
            try
            {
                // The model is passed to its own method. A failure only changes the status text,
                // and SetTabAlapbeallitasok still runs below, so the settings screen opens even
                // when the grids were not built.
                this.OG.DefaultOrarendiTablakGen(this.OG);
            }
            catch
            {
                this.lblMessage.Text = "Váratlan hiba történt!";
                this.lblMessage.ForeColor = Color.OrangeRed;
            }
            this.SetTabAlapbeallitasok();
        }

        /// <summary>
        /// Shows the results screen. The missing-hours button and its label appear only when the
        /// model reports a partial finish. For example, a FinishedPercentage of 87 gives "A
        /// generálás állapota: 87%".
        /// </summary>
        private void SetEredmenyek()
        {
            this.panelEredmenyek.Visible = true;
            this.panelOrarendbeallitasok.Visible = false;
            this.panelImport.Visible = false;
            this.panelStart.Visible = false;
            this.panelOrarendStat.Visible = true;
            this.btnSave.Visible = false;
            this.lblMessage.Text = "Az órarend elkészült.";
            this.lblMessage.ForeColor = Color.Green;
            if (this.OG.FinishedPartially)
            {
                this.btnSaveMissingHours.Visible = true;
                this.lblMissingHours.Visible = true;
                this.lblMissingHours.Text = "A generálás állapota: " + this.OG.FinishedPercentage.ToString() + "%";
            }
            else
            {
                this.btnSaveMissingHours.Visible = false;
                this.lblMissingHours.Visible = false;
            }
        }

        /// <summary>
        /// Starts a new timetable at the teacher step, with every other import panel hidden, so the
        /// sequence always runs teachers, then rooms, then classes, then groups. The previous model
        /// is dropped for an empty Generator, so all six counts show zero in slate gray.
        /// </summary>
        private void StartUjOrarend_Click(object sender, EventArgs e)
        {
            this.panelStart.Visible = false;
            this.panelImport.Visible = true;
            this.panelOrarendStat.Visible = true;
            this.panelImportPedagogus.Visible = true;
            this.panelImportTantargyfelosztas.Visible = false;
            this.panelImportTerem.Visible = false;
            this.panelImportBesorolasok.Visible = false;
            this.panelImportOsztaly.Visible = false;
            this.panelImportCsoport.Visible = false;
            this.panelImportHetirendek.Visible = false;
            this.lblMessage.Text = "Aktuális lépés: Pedagógusadatok betöltése";
            this.lblMessage.ForeColor = Color.Green;
            OG = new OrarendGenerator.Generator();
            RefreshOrarendStat();
        }

        /// <summary>
        /// Loads a saved timetable XML. A file that cannot be read or parsed leaves the current
        /// model as it is and shows the faulty-file message.
        /// </summary>
        private void StartBetoltes_Click(object sender, EventArgs e)
        {
            Stream myStream = null;
            using (OpenFileDialog openFileDialog1 = new OpenFileDialog())
            {
                openFileDialog1.Filter = "XML files (.xml)|*.xml;";
                if (openFileDialog1.ShowDialog() == DialogResult.OK)
                {
                    if ((myStream = openFileDialog1.OpenFile()) != null)
                    {
                        string FileName = openFileDialog1.FileName;
                        byte[] Buffer;
                        using (BinaryReader oReader = new BinaryReader(myStream))
                        {
                            // The whole file is read into memory in one call, and the length is
                            // cast to int for ReadBytes.
                            Buffer = oReader.ReadBytes((int)myStream.Length);
                            try
                            {
                                // The file is parsed into a separate Generator and assigned to OG
                                // only once LoadModelByXml returns, which is how a failed parse
                                // leaves the earlier model untouched.
                                OrarendGenerator.Generator betoltott = new OrarendGenerator.Generator();
                                betoltott.LoadModelByXml(Buffer);
                                OG = betoltott;
                            }
                            catch
                            {
                                // The start screen has no message line, so the message gets a box.
                                MessageBox.Show("Ismeretlen hiba történt, a fájl valószínűleg hibás.");
                                return;
                            }
                            // This runs on the freshly loaded model before the counts and the
                            // settings screen read it.
                            OG.TanorakAznapiBeallitasa();
                            this.RefreshOrarendStat();
                            // A loaded file skips every import step and goes straight to the
                            // settings screen.
                            this.SetAfterImportVisiblePanel();
                        }
                    }
                }
            }
        }
        /// <summary>
        /// The footer shows the file version read from the running assembly's file, not the
        /// assembly version.
        /// </summary>
        public void SetFooter()
        {
            Assembly currentAssem = Assembly.GetExecutingAssembly();
            var fvi = System.Diagnostics.FileVersionInfo.GetVersionInfo(currentAssem.Location);
            string v1 = fvi.FileVersion;
            this.labelFooter.Text = "Verzió: " + fvi.FileVersion +" | Copyright timetable-app.example 2018";
        }

        /// <summary>
        /// CheckUpdates attaches this to lblUpdates only when the server's version string differs
        /// from the local one. It opens the download page with the system's default handler.
        /// </summary>
        private void LabelFooter_Click(object sender, EventArgs e)
        {
            System.Diagnostics.Process.Start("http://timetable-app.example/download/");
        }

        /// <summary>
        /// Opens the external page through the system's default handler.
        /// </summary>
        private void LabelFacebook_Click(object sender, EventArgs e)
        {
            System.Diagnostics.Process.Start("https://www.facebook.com/TimetableAppPage/");
        }

        /// <summary>
        /// Redraws the six counters from OG. Each counter turns slate gray at zero and black
        /// otherwise, so a step that read nothing stays visibly gray. OG must be non-null.
        /// </summary>
        private void RefreshOrarendStat()
        {
            this.panelOrarendStat.Visible = true;
            int OrarendStatPedagogusokSzama = this.OG.Pedagogusok.Count();
            if (OrarendStatPedagogusokSzama == 0) { this.lblAlkalmazottakSzama.ForeColor = Color.SlateGray; }
            else { this.lblAlkalmazottakSzama.ForeColor = Color.Black; }
            this.lblAlkalmazottakSzama.Text = "Pedagógusok száma: " + OrarendStatPedagogusokSzama.ToString();

            int OrarendStatOsztalyokSzama = this.OG.Osztalyok.Count();
            if (OrarendStatOsztalyokSzama == 0) { this.lblOsztalyokSzama.ForeColor = Color.SlateGray; }
            else { this.lblOsztalyokSzama.ForeColor = Color.Black; }
            this.lblOsztalyokSzama.Text = "Osztályok száma: " + OrarendStatOsztalyokSzama.ToString();

            int OrarendStatCsoportokSzama = this.OG.Csoportok.Count();
            if (OrarendStatCsoportokSzama == 0) { this.lblCsoportokSzama.ForeColor = Color.SlateGray; }
            else { this.lblCsoportokSzama.ForeColor = Color.Black; }
            this.lblCsoportokSzama.Text = "Csoportok száma: " + OrarendStatCsoportokSzama.ToString();


            int OrarendStatTantargyakSzama = this.OG.Tantargyak.Count();
            if (OrarendStatTantargyakSzama == 0) { this.lblTantargyakSzama.ForeColor = Color.SlateGray; }
            else { this.lblTantargyakSzama.ForeColor = Color.Black; }
            this.lblTantargyakSzama.Text = "Tantárgyak száma: " + OrarendStatTantargyakSzama.ToString();


            // The total is the sum of Oraszam over all allocations. For example, allocations of 4,
            // 3 and 2 hours give "Összes óraszám: 9". A fractional total prints with the current
            // culture's decimal separator.
            double OrarendStatOsszesOraszam = this.OG.Tantargyfelosztasok.Sum(x => x.Oraszam);
            if (OrarendStatOsszesOraszam == 0) { this.lblOraszamokSzama.ForeColor = Color.SlateGray; }
            else { this.lblOraszamokSzama.ForeColor = Color.Black; }
            this.lblOraszamokSzama.Text = "Összes óraszám: " + OrarendStatOsszesOraszam.ToString();

            int OrarendStatOsszesTerem = this.OG.Termek.Count();
            if (OrarendStatOsszesTerem == 0) { this.lblTermekSzama.ForeColor = Color.SlateGray; }
            else { this.lblTermekSzama.ForeColor = Color.Black; }
            this.lblTermekSzama.Text = "Termek száma: " + OrarendStatOsszesTerem.ToString();
        }

        /// <summary>
        /// Returns to the start screen and discards the model. A running generation is aborted, and
        /// a new worker is created in its place, because the aborted instance is not used again.
        /// </summary>
        private void BtnBack_Click(object sender, EventArgs e)
        {
            this.SetStartVisiblePanel();
            this.lblImportMessage.Visible = false;
            this.OG = null;
            if (bw.IsBusy)
            {
                bw.Abort();
                SetBackgroundWorker();
            }
        }

        /// <summary>
        /// Cancelling the dialog leaves FileName empty, so nothing is written. While generation
        /// runs, the save writes OGRevert and then puts the progress message back.
        /// </summary>
        private void BtnSave_Click(object sender, EventArgs e)
        {
            SaveFileDialog sfd = new SaveFileDialog
            {
                Filter = "XML (.xml) |*.xml",
                Title = "Órarend mentése"
            };
            sfd.ShowDialog();

            if (sfd.FileName != "")
            {
                // Adds the extension when the last four characters are not ".xml". For example,
                // "orarend" becomes "orarend.xml".
                if (sfd.FileName.Substring(sfd.FileName.Length - 4) != ".xml")
                    sfd.FileName += ".xml";

                // OpenFile uses the possibly extended FileName and creates or overwrites that
                // file.
                System.IO.FileStream fs = (System.IO.FileStream)sfd.OpenFile();
                System.IO.StreamWriter sw = new StreamWriter(fs);
                // The same IsBusy check chooses the model here and decides the message below, so
                // both describe the same state.
                if(bw.IsBusy)
                    sw.Write(this.OGRevert.SaveToXML(true));
                else
                    sw.Write(this.OG.SaveToXML(true));
                // Closing the writer flushes it and also closes the underlying file stream.
                sw.Close();
                this.lblMessage.Text = "Sikeres mentés!";
                this.lblMessage.ForeColor = Color.Green;
                // The generation is still running, so the status is set back to the progress text
                // that the save had overwritten.
                if (bw.IsBusy)
                {
                    this.lblMessage.ForeColor = Color.BlueViolet;
                    this.lblMessage.Text = "Generálás folyamatban... Kérem várjon türelemmel.";
                    this.lblMessage.Update();
                }
            }            
        }        

        /// <summary>
        /// First import step. The outer try covers showing the dialog and opening the file, which
        /// fails for example when another program holds the file open. The inner try covers reading
        /// and importing, and splits importer errors, whose own message is shown, from any other
        /// failure. Only a model with at least one teacher moves the wizard on to rooms.
        /// </summary>
        private void BtnImportPedagogus_Click(object sender, EventArgs e)
        {
            Stream myStream = null;
            using (OpenFileDialog openFileDialog1 = new OpenFileDialog())
            {
                openFileDialog1.Filter = "Excel Files (.xlsx)|*.xlsx;";               
                try
                {
                    if (openFileDialog1.ShowDialog() == DialogResult.OK)
                    {
                        if ((myStream = openFileDialog1.OpenFile()) != null)
                        {
                            string FileName = openFileDialog1.FileName;
                            using (myStream)
                            {
                                using (var xlPackage = new ExcelPackage())
                                {
                                    try
                                    {
                                        // The import runs on the UI thread, so Update repaints the
                                        // label now. Otherwise the progress text would not appear
                                        // until the handler returned.
                                        this.lblMessage.ForeColor = Color.BlueViolet;
                                        this.lblMessage.Text = "Betöltés folyamatban...";
                                        this.lblMessage.Update();
                                        // Loading happens inside the inner try, so an invalid
                                        // workbook gets the "file is probably faulty" message; a
                                        // locked one already failed to open.
                                        xlPackage.Load(myStream);
                                        // Whatever Import returns becomes the model, and the
                                        // counts below are read from that returned object.
                                        OG = ImportPedagogus.Import(OG, xlPackage.Workbook);

                                        this.RefreshOrarendStat();
                                        // Moving on depends on the teacher count after the import,
                                        // not on whether this file added any. A model that already
                                        // had teachers moves on even if this file added none.
                                        if (this.OG.Pedagogusok.Count() > 0)
                                        {
                                            this.panelImportPedagogus.Visible = false;
                                            this.panelImportTerem.Visible = true;
                                            this.lblMessage.Text = "Aktuális lépés: Terem adatok betöltése";
                                            this.lblMessage.ForeColor = Color.Green;
                                            this.lblImportMessage.Visible = false;
                                        }
                                        else
                                        {
                                            // Nothing was read: the step stays, and the status shows it again.
                                            this.lblMessage.Text = "Aktuális lépés: Pedagógusadatok betöltése";
                                            this.lblMessage.ForeColor = Color.Green;
                                        }
                                    }
                                    catch (AltalanosException ae)
                                    {
                                        this.lblImportMessage.Visible = true;
                                        this.lblImportMessage.Text = ae.Message;
                                        this.lblImportMessage.ForeColor = Color.OrangeRed;
                                        this.lblMessage.ForeColor = Color.OrangeRed;
                                        this.lblMessage.Text = "Hiba történt a betöltés során.";
                                    }
                                    catch (Exception ex)
                                    {
                                        this.lblImportMessage.Visible = true;
                                        this.lblImportMessage.Text = "Ismeretlen hiba történt, a fájl valószínűleg hibás.";
                                        this.lblImportMessage.ForeColor = Color.OrangeRed;
                                        this.lblMessage.ForeColor = Color.OrangeRed;
                                        this.lblMessage.Text = "Hiba történt a betöltés során.";
                                    }
                                }
                            }
                        }
                    }
                }
                catch
                {
                    this.lblImportMessage.Visible = true;
                    this.lblImportMessage.Text = "Hiba történt. A fájl valószínűleg meg van nyitva. Kérjük, próbálkozzon újra.";
                    this.lblImportMessage.ForeColor = Color.OrangeRed;
                }
            }
        }

        /// <summary>
        /// Second import step, with the same structure as the teacher import. It moves on to the
        /// class step once the model holds at least one room.
        /// </summary>
        private void BtnImportTerem_Click(object sender, EventArgs e)
        {
            Stream myStream = null;
            using (OpenFileDialog openFileDialog1 = new OpenFileDialog())
            {
                openFileDialog1.Filter = "Excel Files (.xlsx)|*.xlsx;";
                try
                {
                    if (openFileDialog1.ShowDialog() == DialogResult.OK)
                    {
                        if ((myStream = openFileDialog1.OpenFile()) != null)
                        {
                            string FileName = openFileDialog1.FileName;
                            using (myStream)
                            {
                                using (var xlPackage = new ExcelPackage())
                                {
                                    try
                                    {
                                        // Repainted at once because the workbook is read on the UI
                                        // thread.
                                        this.lblMessage.ForeColor = Color.BlueViolet;
                                        this.lblMessage.Text = "Betöltés folyamatban...";
                                        this.lblMessage.Update();
                                        // A workbook that cannot be parsed throws here and is
                                        // reported by the general catch below as a probably faulty
                                        // file.
                                        xlPackage.Load(myStream);
                                        // The room importer receives the model built by the
                                        // teacher step and returns the model that replaces it.
                                        OG = ImportTerem.Import(OG, xlPackage.Workbook);

                                        this.RefreshOrarendStat();
                                        // The check counts every room in the model, not only rooms
                                        // from this file.
                                        if (this.OG.Termek.Count() > 0)
                                        {
                                            this.panelImportTerem.Visible = false;
                                            this.panelImportOsztaly.Visible = true;
                                            this.lblMessage.Text = "Aktuális lépés: Osztályadatok betöltése";
                                            this.lblMessage.ForeColor = Color.Green;
                                            this.lblImportMessage.Visible = false;
                                        }
                                        else
                                        {
                                            // Nothing was read: the step stays, and the status shows it again.
                                            this.lblMessage.Text = "Aktuális lépés: Terem adatok betöltése";
                                            this.lblMessage.ForeColor = Color.Green;
                                        }
                                    }
                                    catch (AltalanosException ae)
                                    {
                                        this.lblImportMessage.Visible = true;
                                        this.lblImportMessage.Text = ae.Message;
                                        this.lblImportMessage.ForeColor = Color.OrangeRed;
                                        this.lblMessage.ForeColor = Color.OrangeRed;
                                        this.lblMessage.Text = "Hiba történt a betöltés során.";
                                    }
                                    catch (Exception ex)
                                    {
                                        this.lblImportMessage.Visible = true;
                                        this.lblImportMessage.Text = "Ismeretlen hiba történt, a fájl valószínűleg hibás.";
                                        this.lblImportMessage.ForeColor = Color.OrangeRed;
                                        this.lblMessage.ForeColor = Color.OrangeRed;
                                        this.lblMessage.Text = "Hiba történt a betöltés során.";
                                    }
                                }
                            }
                        }
                    }
                }
                catch
                {
                    this.lblImportMessage.Visible = true;
                    this.lblImportMessage.Text = "Hiba történt. A fájl valószínűleg meg van nyitva. Kérjük, próbálkozzon újra.";
                    this.lblImportMessage.ForeColor = Color.OrangeRed;
                }
            }
        }

       

        /// <summary>
        /// Third import step, with the same structure as the others. It moves on to the group step
        /// once the model holds at least one class.
        /// </summary>
        private void BtnImportOsztalyok_Click(object sender, EventArgs e)
        {
            Stream myStream = null;
            using (OpenFileDialog openFileDialog1 = new OpenFileDialog())
            {
                openFileDialog1.Filter = "Excel Files (.xlsx)|*.xlsx;";
                try
                {
                    if (openFileDialog1.ShowDialog() == DialogResult.OK)
                    {
                        if ((myStream = openFileDialog1.OpenFile()) != null)
                        {
                            string FileName = openFileDialog1.FileName;
                            using (myStream)
                            {
                                using (var xlPackage = new ExcelPackage())
                                {
                                    try
                                    {
                                        // The status is repainted before the blocking workbook
                                        // read so the user sees that loading has started.
                                        this.lblMessage.ForeColor = Color.BlueViolet;
                                        this.lblMessage.Text = "Betöltés folyamatban...";
                                        this.lblMessage.Update();
                                        xlPackage.Load(myStream);
                                        // The class importer continues from the model built by the
                                        // earlier steps, and its return value replaces OG.
                                        OG = ImportOsztaly.Import(OG, xlPackage.Workbook);

                                        this.RefreshOrarendStat();
                                        // Advances only when the whole model has a class. The
                                        // group panel becomes visible and the import message is
                                        // cleared.
                                        if (this.OG.Osztalyok.Count() > 0)
                                        {
                                            this.panelImportOsztaly.Visible = false;
                                            this.panelImportCsoport.Visible = true;
                                            this.lblMessage.Text = "Aktuális lépés: Csoportadatok betöltése";
                                            this.lblMessage.ForeColor = Color.Green;
                                            this.lblImportMessage.Visible = false;
                                        }
                                        else
                                        {
                                            // Nothing was read: the step stays, and the status shows it again.
                                            this.lblMessage.Text = "Aktuális lépés: Osztályadatok betöltése";
                                            this.lblMessage.ForeColor = Color.Green;
                                        }
                                    }
                                    catch (AltalanosException ae)
                                    {
                                        this.lblImportMessage.Visible = true;
                                        this.lblImportMessage.Text = ae.Message;
                                        this.lblImportMessage.ForeColor = Color.OrangeRed;
                                        this.lblMessage.ForeColor = Color.OrangeRed;
                                        this.lblMessage.Text = "Hiba történt a betöltés során.";
                                    }
                                    catch (Exception ex)
                                    {
                                        this.lblImportMessage.Visible = true;
                                        this.lblImportMessage.Text = "Ismeretlen hiba történt, a fájl valószínűleg hibás.";
                                        this.lblImportMessage.ForeColor = Color.OrangeRed;
                                        this.lblMessage.ForeColor = Color.OrangeRed;
                                        this.lblMessage.Text = "Hiba történt a betöltés során.";
                                    }
                                }
                            }
                        }
                    }
                }
                catch
                {
                    this.lblImportMessage.Visible = true;
                    this.lblImportMessage.Text = "Hiba történt. A fájl valószínűleg meg van nyitva. Kérjük, próbálkozzon újra.";
                    this.lblImportMessage.ForeColor = Color.OrangeRed;
                }
            }
        }
    }
}
