/*
 * Drives the main window without user input. Each test shows a BaseForm and puts a Generator into
 * its private OG field, so later edits land on that model's own entities. Private tab setup
 * methods and click handlers are called through reflection, and control values are set so that
 * their change handlers write to the model. Controls are read by field name through Mezo, so
 * renaming a designer field breaks these tests at run time, not at compile time. Var pumps the
 * message loop so the background worker's events reach the form while a test waits.
 */
using OrarendGenerator;
using OrarendGenerator.Classes;
using OrarendGenerator.Enums;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace Garvidex.Tests
{
    public class FormTests
    {
        /// <summary>
        /// Reads a private instance field by name and casts it. A wrong name gives a null FieldInfo
        /// and a NullReferenceException; a wrong type gives an InvalidCastException.
        /// </summary>
        private static T Mezo<T>(object form, string nev)
        {
            return (T)form.GetType().GetField(nev, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        [Fact]
        public void MainWindowOpensOnTheStartScreen()
        {
            using (BaseForm form = new BaseForm())
            {
                // Show raises Load, and DoEvents lets the queued messages run before the panels
                // are read.
                form.Show();
                Application.DoEvents();
                Assert.True(Mezo<Panel>(form, "panelStart").Visible);
                Assert.False(Mezo<Panel>(form, "panelImport").Visible);
                Assert.StartsWith("Verzió: 1.0.0.0", Mezo<Label>(form, "labelFooter").Text);
                // The background worker must already exist right after construction, before any
                // generation starts.
                Assert.NotNull(Mezo<object>(form, "bw"));
                form.Close();
            }
        }

        /// <summary>
        /// The main window, shown, working on the given model.
        /// </summary>
        private static BaseForm Urlap(Generator og)
        {
            BaseForm form = new BaseForm();
            form.Show();
            // Set after Show, so whatever model the form sets up while loading is replaced by og.
            // The asserts can then read og's own objects after a control change.
            typeof(BaseForm).GetField("OG", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(form, og);
            return form;
        }

        /// <summary>
        /// Polls feltetel and pumps messages every 20 ms, so worker completion and other UI
        /// callbacks can run. It stops when feltetel holds or ms milliseconds have passed. A
        /// timeout returns silently, so callers assert afterwards. With () =&gt; false it just
        /// waits the full time.
        /// </summary>
        private static void Var(Func<bool> feltetel, int ms)
        {
            Stopwatch ora = Stopwatch.StartNew();
            while (!feltetel() && ora.ElapsedMilliseconds < ms)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
        }

        [Fact]
        public void StopEndsTheRunAndRestoresTheModel()
        {
            Generator og = GenerationTests.Elakado();
            using (BaseForm form = Urlap(og))
            {
                Mezo<NumericUpDown>(form, "ntbGenerationStanding").Value = 100;
                // Calls a private click handler by name, with a null sender and empty event args.
                Action<string> gomb = nev => typeof(BaseForm).GetMethod(nev, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { null, EventArgs.Empty });

                // With a minimum of 100 % this school keeps the worker busy until it is stopped.
                gomb("BtnGenerate_Click");
                // Gives the worker 1.5 s to start and settle into the stuck run.
                Var(() => false, 1500);
                BackgroundWorker bw = Mezo<BackgroundWorker>(form, "bw");
                Assert.True(bw.IsBusy);
                gomb("CancelGeneralas_Click");
                // Allows up to 5 s for the stop to be handled and the worker to finish.
                Var(() => !bw.IsBusy, 5000);

                Assert.False(bw.IsBusy);
                Assert.Equal("Generálás megszakítva!", Mezo<Label>(form, "lblMessage").Text);
                // After the stop, the form holds a new model rather than og. That model is not
                // finished, has og's hour counts and has no final placements.
                Generator visszaallitott = Mezo<Generator>(form, "OG");
                Assert.NotSame(og, visszaallitott);
                Assert.False(visszaallitott.Kesz);
                Assert.Equal(og.Tanorak.Select(x => x.Oraszam), visszaallitott.Tanorak.Select(x => x.Oraszam));
                Assert.DoesNotContain(visszaallitott.OrarendiTablak.SelectMany(x => x.OraHelyek), x => x.OraHelyStatusz == OrarendSzerkesztoOraHelyStatusz.VeglegesOra);
                form.Close();
            }
        }

        [Fact]
        public void DeactivatingSeveralAllocationsKeepsTheirHours()
        {
            Generator og = Iskola.Importalt();
            using (BaseForm form = Urlap(og))
            {
                // Type.EmptyTypes picks the parameterless overload of the tab setup method.
                typeof(BaseForm).GetMethod("SetTabInaktivalasok", BindingFlags.NonPublic | BindingFlags.Instance, null, Type.EmptyTypes, null).Invoke(form, null);
                ListBox lista = Mezo<ListBox>(form, "lbInaktivalasList");
                // One allocation with 3 hours and one group allocation. List items are pairs of
                // allocation ID and display text.
                var matek = og.Tantargyfelosztasok.First(x => x.Oraszam == 3);
                var angol = og.Tantargyfelosztasok.First(x => x.CsoportID > 0);
                // Finds the list item by key. Adding it to SelectedItems changes the selection as
                // a click would, which runs the form's selection handler.
                Func<int, object> elem = id => lista.Items.Cast<KeyValuePair<int, string>>().Single(x => x.Key == id);

                // One allocation: its hours can be changed.
                lista.SelectedItems.Add(elem(matek.HivID));
                // With one allocation selected, the hours box writes to the allocation and to its
                // lesson with the same class and subject.
                Mezo<NumericUpDown>(form, "ntbInaktivalasOraszam").Value = 4;
                Assert.Equal(4, matek.Oraszam);
                Assert.Equal(4, og.Tanorak.Single(x => x.HivOsztalyID == matek.OsztalyID && x.HivTantargyID == matek.TantargyID).Oraszam);

                // Two allocations: "Aktív" switches both off and leaves each one's hours.
                lista.SelectedItems.Add(elem(angol.HivID));
                // With two allocations selected, unchecking changes only the active flag on each.
                Mezo<CheckBox>(form, "cbAktiv").Checked = false;
                Assert.False(matek.Aktiv || angol.Aktiv);
                Assert.Equal(4, matek.Oraszam);
                Assert.Equal(2, angol.Oraszam);

                // An inactive allocation whose teacher is inactive too is switched on again with
                // its teacher.
                Pedagogus tanar = og.Pedagogusok.Single(x => x.HivID == angol.PedagogusID);
                // The teacher is switched off first, and then the group allocation alone is
                // selected. Turning the allocation on must turn the teacher on too.
                tanar.Aktiv = false;
                lista.SelectedItems.Clear();
                lista.SelectedItems.Add(elem(angol.HivID));
                Mezo<CheckBox>(form, "cbAktiv").Checked = true;
                Assert.True(angol.Aktiv && tanar.Aktiv);
                form.Close();
            }
        }

        [Fact]
        public void TableEditorShowsRotationSlotsAndKeepsTheLessonsSettings()
        {
            Generator og = Iskola.Importalt();
            // Two rotations, then the tables are rebuilt, so every day and period has a slot for
            // rotation 0, 1 and 2.
            og.AddHetirend(new Hetirend("A hét", 1));
            og.AddHetirend(new Hetirend("B hét", 2));
            og.OrarendiTablak = new List<OrarendiTabla>();
            og.DefaultOrarendiTablakGen(og);
            int osztaly = og.Osztalyok.Single(x => x.Nev == "9.A").HivID;
            // Only the rotation-2 slot of day 2, period 3 is blocked. The grid cell must show that
            // slot's status.
            Iskola.Tabla(og, OrarendTipusEnum.Osztaly, osztaly).OraHelyek.Single(x => x.Nap == 2 && x.Ora == 3 && x.Hetirend == 2).OraHelyStatusz = OrarendSzerkesztoOraHelyStatusz.NemLehetsegesOra;
            Tanora matek = og.Tanorak.Single(x => x.HivOsztalyID == osztaly && x.Oraszam == 3);
            // Set to true beforehand, so the assert can see that changing the double count leaves
            // it as it was.
            matek.LehetAznap = true;
            using (BaseForm form = Urlap(og))
            {
                typeof(BaseForm).GetMethod("SetTabOrarenditablak", BindingFlags.NonPublic | BindingFlags.Instance, null, Type.EmptyTypes, null).Invoke(form, null);
                ComboBox tipus = Mezo<ComboBox>(form, "cbOrarendEntitasTipus");
                ListBox lista = Mezo<ListBox>(form, "lbOrarendEntitasLista");
                // Choosing the type fills the entity list.
                tipus.SelectedItem = "Osztály";

                // With no class picked, the class slot button shows an error and the tab goes on.
                typeof(BaseForm).GetMethod("OsztalyOrahelyeinekGeneralasa_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { null, EventArgs.Empty });
                Assert.False(Mezo<bool>(form, "OnLoading"));

                // One class's table: a slot of the last rotation shows its own status.
                lista.SelectedItem = "9.A";
                // Reads the grid cell at column 2, row 3, which is day 2, period 3.
                Assert.Equal("Nem szabad", form.GetAnyControlAt(Mezo<TableLayoutPanel>(form, "tlpOrarendiTabla"), 2, 3).Text);

                // A lesson's double count leaves its same-day permission as it was.
                tipus.SelectedItem = "Tanóra";
                lista.SelectedItem = lista.Items.Cast<KeyValuePair<int, string>>().Single(x => x.Key == matek.HivID);
                // Writes DuplaOraszam on the lesson selected just above.
                Mezo<NumericUpDown>(form, "ntbOrarendTanoraDupla").Value = 1;
                Assert.Equal(1, matek.DuplaOraszam);
                Assert.True(matek.LehetAznap);
                form.Close();
            }
        }

        [Fact]
        public void PickedGroupsFormANamedParallelSet()
        {
            Generator og = Iskola.Importalt();
            // Clears every parallel set and every group's link to one. The list then marks each
            // group as unassigned with a leading "* ".
            og.DisztinktCsoportok.Clear();
            og.DisztinktCsoportOsztalyok.Clear();
            og.Csoportok.ForEach(x => x.DisztinktCsopID = 0);
            using (BaseForm form = Urlap(og))
            {
                typeof(BaseForm).GetMethod("SetTabCsoportkapcsolatok", BindingFlags.NonPublic | BindingFlags.Instance, null, Type.EmptyTypes, null).Invoke(form, null);
                ListBox lista = Mezo<ListBox>(form, "lbCsoportkapcsolatokLista");
                Assert.All(lista.Items.Cast<KeyValuePair<int, string>>(), x => Assert.StartsWith("* ", x.Value));

                // Selecting a group and naming it makes a set that the group picker then fills.
                lista.SelectedItem = lista.Items.Cast<KeyValuePair<int, string>>().Single(x => x.Value == "* 9.A angol 1");
                Mezo<TextBox>(form, "tbDisztinkCsoportNev").Text = "Angol bontás";
                // Picking the second group puts both groups in the one set and links the set to
                // 9.A, the class both groups split.
                Mezo<ListBox>(form, "lbCsoportkapcsolatokKivalaszto").SelectedItems.Add("9.A angol 2");

                var halmaz = Assert.Single(og.DisztinktCsoportok);
                Assert.Equal("Angol bontás", halmaz.DisztinktCsopNev);
                Assert.All(og.Csoportok, x => Assert.Equal(halmaz.HivID, x.DisztinktCsopID));
                Assert.Equal(og.Osztalyok.Single(x => x.Nev == "9.A").HivID, Assert.Single(og.DisztinktCsoportOsztalyok).OsztalyID);
                // Once assigned, the groups are listed without the star, in name order.
                Assert.Equal(new[] { "9.A angol 1", "9.A angol 2" }, lista.Items.Cast<KeyValuePair<int, string>>().Select(x => x.Value));

                // An inactive class picked for the set is linked like an active one.
                og.Osztalyok.Single(x => x.Nev == "9.B").Aktiv = false;
                // Selects a group of the set again, so the class picker below works on that set.
                lista.SelectedItem = lista.Items.Cast<KeyValuePair<int, string>>().First();
                Mezo<ListBox>(form, "lbCsoportkapcsolatokOsztalykivalaszto").SelectedItems.Add("9.B");
                Assert.Equal(new[] { "9.A", "9.B" }, og.DisztinktCsoportOsztalyok.Select(x => og.Osztalyok.Single(y => y.HivID == x.OsztalyID).Nev).OrderBy(x => x));
                form.Close();
            }
        }
    }
}
