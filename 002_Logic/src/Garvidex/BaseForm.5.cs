/*
 * Builds the timetable grid and the entity picker list on the form. LoadOrarendiTabla merges the
 * slot statuses of several tables into one, built from the first table, and marks slots that
 * differ as Tobbfele. It then walks every cell of tlpOrarendiTabla, creating missing labels,
 * styling them, and writing either header text or the slot's status. The six list loaders reset
 * the same detail controls, hide the grid and fill lbOrarendEntitasLista with active entities.
 * OrarendEntitasTipus_SelectedIndexChanged picks a loader from the chosen type, using OnLoading to
 * block reentry. Every method catches any exception, clears OnLoading and shows an error message.
 */
using OrarendGenerator;
using OrarendGenerator.Classes;
using OrarendGenerator.Enums;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Garvidex
{
	public partial class BaseForm : System.Windows.Forms.Form
	{
		private void LoadOrarendiTabla(List<OrarendiTabla> tablak)
		{
			try
			{
				// First throws on an empty list, which lands in the catch. k collects the merged
				// statuses, so each of its slots ends either with the common status or with
				// Tobbfele.
				var k = new OrarendiTabla(tablak.First());
				// Example: if one table has Monday period 3 as LehetsegesOra and another has it as
				// NemLehetsegesOra, k's slot becomes Tobbfele.
				foreach (var j in tablak)
				{
					foreach (OraHely oh in k.OraHelyek)
					{
						// Once a slot is Tobbfele it is skipped for every later table, so the mark
						// cannot be undone.
						if (oh.OraHelyStatusz != OrarendSzerkesztoOraHelyStatusz.Tobbfele)
						{
							// Each table must have exactly one slot for every day, period and week
							// rota, or Single throws and the whole grid is abandoned. Each slot is
							// compared with the slot of the same week rota.
							if (oh.OraHelyStatusz != j.OraHelyek.Where(x => x.Hetirend == oh.Hetirend && x.Nap == oh.Nap && x.Ora == oh.Ora).Single().OraHelyStatusz)
							{
								oh.OraHelyStatusz = OrarendSzerkesztoOraHelyStatusz.Tobbfele;
							}
						}
					}
				}
				// The grid is shown again only at the end of the method. An exception leaves it
				// hidden, because the catch does not restore it.
				tlpOrarendiTabla.Visible = false;
				for (int x = 0; x < tlpOrarendiTabla.ColumnCount; x++)
				{
					for (int y = 0; y < tlpOrarendiTabla.RowCount; y++)
					{
						// An empty cell gets a blank label, which is then looked up again so c
						// refers to the control now in that cell.
						var c = GetAnyControlAt(tlpOrarendiTabla, x, y);
						if (c == null)
						{
							tlpOrarendiTabla.Controls.Add(new Label() { Text = "" }, x, y);
							c = GetAnyControlAt(tlpOrarendiTabla, x, y);
						}
						// The name records the column and row, for example "3,2" for column 3, row
						// 2.
						c.Name = $"{x},{y}";
						c.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
						// A reused cell keeps the bold font it got the first time.
						if (!c.Font.Bold)
							c.Font = new System.Drawing.Font(System.Windows.Forms.Label.DefaultFont, System.Drawing.FontStyle.Bold);
						c.Margin = new Padding(2, 2, 2, 2);
						c.Cursor = Cursors.Hand;
						// A reused cell keeps one click handler.
						c.Click -= OrarendiTabla_Click;
						c.Click += OrarendiTabla_Click;

						// Row 0 and column 0 are headers, and inner cells map to a day and a
						// period. With LegelsoNap 1 and LegelsoOra 1, cell x=2, y=3 becomes day 2,
						// period 3.
						if (y > 0 && x > 0)
						{
							int ora = OG.Intezmeny.LegelsoOra + y - 1;
							int nap = OG.Intezmeny.LegelsoNap + x - 1;
							if (k != null)
							{
								// Every slot of that day and period is visited, one for each week
								// rota in k. The last one in k.OraHelyek order sets the cell's
								// final colours and text.
								foreach (OraHely oh in k.OraHelyek.Where(h => h.Nap == nap && h.Ora == ora))
								{
									// A status with no case below keeps white text, with the
									// background and text left over from the previous load.
									c.ForeColor = Color.White;

									switch (oh.OraHelyStatusz)
									{
										case OrarendSzerkesztoOraHelyStatusz.Tobbfele:
											c.BackColor = ColorTranslator.FromHtml("#F5F7FB");
											c.ForeColor = ColorTranslator.FromHtml("#544543");
											c.Text = "Több érték";
											break;

										case OrarendSzerkesztoOraHelyStatusz.KorlatozottanLehetsegesOra1:
											c.BackColor = ColorTranslator.FromHtml("#D47768");
											c.ForeColor = ColorTranslator.FromHtml("#F5F7FB");
											c.Text = "Korlátozott (1)";
											break;

										case OrarendSzerkesztoOraHelyStatusz.KorlatozottanLehetsegesOra2:
											c.BackColor = ColorTranslator.FromHtml("#D47768");
											c.ForeColor = ColorTranslator.FromHtml("#F5F7FB");
											c.Text = "Korlátozott (2)";
											break;

										case OrarendSzerkesztoOraHelyStatusz.KorlatozottanLehetsegesOra3:
											c.BackColor = ColorTranslator.FromHtml("#D47768");
											c.ForeColor = ColorTranslator.FromHtml("#F5F7FB");
											c.Text = "Korlátozott (3)";
											break;

										case OrarendSzerkesztoOraHelyStatusz.KorlatozottanLehetsegesOra4:
											c.BackColor = ColorTranslator.FromHtml("#D47768");
											c.ForeColor = ColorTranslator.FromHtml("#F5F7FB");
											c.Text = "Korlátozott (4)";
											break;

										case OrarendSzerkesztoOraHelyStatusz.KorlatozottanLehetsegesOra5:
											c.BackColor = ColorTranslator.FromHtml("#D47768");
											c.ForeColor = ColorTranslator.FromHtml("#F5F7FB");
											c.Text = "Korlátozott (5)";
											break;

										case OrarendSzerkesztoOraHelyStatusz.LehetsegesOra:
											c.BackColor = ColorTranslator.FromHtml("#99D07B");
											c.ForeColor = ColorTranslator.FromHtml("#F5F7FB");
											c.Text = "Szabad";
											break;

										case OrarendSzerkesztoOraHelyStatusz.NemLehetsegesOra:
											c.BackColor = ColorTranslator.FromHtml("#CB3E27");
											c.ForeColor = ColorTranslator.FromHtml("#F5F7FB");
											c.Text = "Nem szabad";
											break;

										case OrarendSzerkesztoOraHelyStatusz.KotelezoOra:
											c.BackColor = ColorTranslator.FromHtml("#6CC73A");
											c.ForeColor = ColorTranslator.FromHtml("#F5F7FB");
											c.Text = "Szabad (kötelező)";
											break;

										case OrarendSzerkesztoOraHelyStatusz.LefoglaltOra:
											c.BackColor = ColorTranslator.FromHtml("#50942B");
											c.ForeColor = ColorTranslator.FromHtml("#F5F7FB");
											c.Text = "Lefoglalt";
											break;

										case OrarendSzerkesztoOraHelyStatusz.VeglegesOra:
											c.BackColor = ColorTranslator.FromHtml("#50942B");
											c.ForeColor = ColorTranslator.FromHtml("#F5F7FB");
											c.Text = "Feltöltött";
											break;

										case OrarendSzerkesztoOraHelyStatusz.VeglegesenUresOra:
											c.BackColor = ColorTranslator.FromHtml("#67737A");
											c.ForeColor = ColorTranslator.FromHtml("#F5F7FB");
											c.Text = "Nem feltöltött";
											break;
									}
								}
							}
						}
						else
						{
							// Header cells get the same colours, whatever their text.
							c.ForeColor = ColorTranslator.FromHtml("#F5F7FB");
							c.BackColor = ColorTranslator.FromHtml("#5862C7");

							// Only the top-left corner matches here. The two later branches split
							// column headers from row headers.
							if (y == 0 && x == 0)
							{
								c.Text = "Összes";
							}
							else if (x > 0)
							{
								// Column header: for x=1 the day number is LegelsoNap, converted
								// to text by NapConverter.
								c.Text = Logic.NapConverter.Convert(OG.Intezmeny.LegelsoNap + x - 1);
							}
							else if (y > 0)
							{
								// Row header: with LegelsoOra 0, row 1 reads "0. óra".
								c.Text = $"{OG.Intezmeny.LegelsoOra + y - 1}. óra";
							}
						}
					}
				}
				tlpOrarendiTabla.Visible = true;
			}
			catch
			{
				// This catch receives an empty table list, a missing or duplicate slot found by
				// Single, or a missing control. Clearing OnLoading lets later selection events run
				// again.
				OnLoading = false;
				lblMessage.Text = "Váratlan hiba történt!";
				lblMessage.ForeColor = Color.OrangeRed;
			}
		}

		/// <summary>
		/// Shows active classes ordered by name, with plain names as items, so a selection yields
		/// only the name text.
		/// </summary>
		private void LoadOrarendiTablakOsztalyList()
		{
			try
			{
				lblOrarenditablaEntitasNeve.Text = "Kérjük, válasszon elemet...";
				tlpOrarendiTabla.Visible = false;
				lblOrarendTanoraDupla.Visible = false;
				ntbOrarendTanoraDupla.Visible = false;
				btnOsztalyOrahelyeinekGeneralasa.Visible = false;
				cbOrarendTanoraElhelyezes.Visible = false;
				cbOrarendPedagogusElhelyezes.Visible = false;
				cbOrarendTeremTobbOra.Visible = false;
				// In WinForms, Items cannot be changed while a DataSource is set, so the data
				// source is dropped before clearing. A Pedagogus or Tanora list may have set one.
				lbOrarendEntitasLista.DataSource = null;
				lbOrarendEntitasLista.SelectedItems.Clear();
				lbOrarendEntitasLista.Items.Clear();
				foreach (var entity in OG.Osztalyok.Where(x => x.Aktiv).OrderBy(x => x.Nev))
				{
					lbOrarendEntitasLista.Items.Add(entity.Nev);
				}
				// Clearing again leaves nothing selected after the fill.
				lbOrarendEntitasLista.SelectedItems.Clear();
			}
			catch
			{
				OnLoading = false;
				lblMessage.Text = "Váratlan hiba történt!";
				lblMessage.ForeColor = Color.OrangeRed;
			}
		}

		/// <summary>
		/// Same reset and fill as the class list, but with active groups.
		/// </summary>
		private void LoadOrarendiTablakCsoportList()
		{
			try
			{
				lblOrarenditablaEntitasNeve.Text = "Kérjük, válasszon elemet...";
				tlpOrarendiTabla.Visible = false;
				lblOrarendTanoraDupla.Visible = false;
				ntbOrarendTanoraDupla.Visible = false;
				btnOsztalyOrahelyeinekGeneralasa.Visible = false;
				cbOrarendTanoraElhelyezes.Visible = false;
				cbOrarendPedagogusElhelyezes.Visible = false;
				cbOrarendTeremTobbOra.Visible = false;
				lbOrarendEntitasLista.DataSource = null;
				lbOrarendEntitasLista.SelectedItems.Clear();
				lbOrarendEntitasLista.Items.Clear();
				foreach (var entity in OG.Csoportok.Where(x => x.Aktiv).OrderBy(x => x.Nev))
				{
					lbOrarendEntitasLista.Items.Add(entity.Nev);
				}
				lbOrarendEntitasLista.SelectedItems.Clear();
			}
			catch
			{
				OnLoading = false;
				lblMessage.Text = "Váratlan hiba történt!";
				lblMessage.ForeColor = Color.OrangeRed;
			}
		}

		/// <summary>
		/// Same reset and fill as the class list, but with active subjects.
		/// </summary>
		private void LoadOrarendiTablakTantargyList()
		{
			try
			{
				lblOrarenditablaEntitasNeve.Text = "Kérjük, válasszon elemet...";
				tlpOrarendiTabla.Visible = false;
				lblOrarendTanoraDupla.Visible = false;
				ntbOrarendTanoraDupla.Visible = false;
				btnOsztalyOrahelyeinekGeneralasa.Visible = false;
				cbOrarendTanoraElhelyezes.Visible = false;
				cbOrarendPedagogusElhelyezes.Visible = false;
				cbOrarendTeremTobbOra.Visible = false;
				lbOrarendEntitasLista.DataSource = null;
				lbOrarendEntitasLista.SelectedItems.Clear();
				lbOrarendEntitasLista.Items.Clear();
				foreach (var entity in OG.Tantargyak.Where(x => x.Aktiv).OrderBy(x => x.Nev))
				{
					lbOrarendEntitasLista.Items.Add(entity.Nev);
				}
				lbOrarendEntitasLista.SelectedItems.Clear();
			}
			catch
			{
				OnLoading = false;
				lblMessage.Text = "Váratlan hiba történt!";
				lblMessage.ForeColor = Color.OrangeRed;
			}
		}

		/// <summary>
		/// Items read "Name (short date)", with the date in the current culture's format, and are
		/// keyed by HivID. A duplicate HivID makes Dictionary.Add throw, and the list stays empty.
		/// </summary>
		private void LoadOrarendiTablakPedagogusList()
		{
			try
			{
				lblOrarenditablaEntitasNeve.Text = "Kérjük, válasszon elemet...";
				tlpOrarendiTabla.Visible = false;
				lblOrarendTanoraDupla.Visible = false;
				ntbOrarendTanoraDupla.Visible = false;
				btnOsztalyOrahelyeinekGeneralasa.Visible = false;
				cbOrarendTanoraElhelyezes.Visible = false;
				cbOrarendPedagogusElhelyezes.Visible = false;
				cbOrarendTeremTobbOra.Visible = false;
				lbOrarendEntitasLista.DataSource = null;
				lbOrarendEntitasLista.SelectedItems.Clear();
				lbOrarendEntitasLista.Items.Clear();

				Dictionary<int, string> entities = new Dictionary<int, string>();
				foreach (var entity in OG.Pedagogusok.Where(x => x.Aktiv).OrderBy(x => x.Nev))
				{
					string item = "";
					item += entity.Nev + $" ({entity.SzuletesiDatum.ToShortDateString()})";
					entities.Add(entity.HivID, item);
				}
				// Binding over the dictionary makes each item a KeyValuePair. Value is displayed,
				// and SelectedValue returns the HivID key.
				lbOrarendEntitasLista.DataSource = new BindingSource(entities, null);
				lbOrarendEntitasLista.DisplayMember = "Value";
				lbOrarendEntitasLista.ValueMember = "Key";

				lbOrarendEntitasLista.SelectedItems.Clear();
			}
			catch
			{
				OnLoading = false;
				lblMessage.Text = "Váratlan hiba történt!";
				lblMessage.ForeColor = Color.OrangeRed;
			}
		}

		/// <summary>
		/// Same reset and fill as the class list, but with active rooms.
		/// </summary>
		private void LoadOrarendiTablakTeremList()
		{
			try
			{
				lblOrarenditablaEntitasNeve.Text = "Kérjük, válasszon elemet...";
				tlpOrarendiTabla.Visible = false;
				lblOrarendTanoraDupla.Visible = false;
				ntbOrarendTanoraDupla.Visible = false;
				btnOsztalyOrahelyeinekGeneralasa.Visible = false;
				cbOrarendTanoraElhelyezes.Visible = false;
				cbOrarendPedagogusElhelyezes.Visible = false;
				cbOrarendTeremTobbOra.Visible = false;
				lbOrarendEntitasLista.DataSource = null;
				lbOrarendEntitasLista.SelectedItems.Clear();
				lbOrarendEntitasLista.Items.Clear();
				foreach (var entity in OG.Termek.Where(x => x.Aktiv).OrderBy(x => x.Nev))
				{
					lbOrarendEntitasLista.Items.Add(entity.Nev);
				}
				lbOrarendEntitasLista.SelectedItems.Clear();
			}
			catch
			{
				OnLoading = false;
				lblMessage.Text = "Váratlan hiba történt!";
				lblMessage.ForeColor = Color.OrangeRed;
			}
		}

		/// <summary>
		/// Lessons are ordered by teacher ID, not by name. Each label reads "teacher / class or
		/// group / subject", keyed by the lesson's HivID.
		/// </summary>
		private void LoadOrarendiTablakTanoraList()
		{
			try
			{
				lblOrarenditablaEntitasNeve.Text = "Kérjük, válasszon elemet...";
				tlpOrarendiTabla.Visible = false;
				lblOrarendTanoraDupla.Visible = false;
				ntbOrarendTanoraDupla.Visible = false;
				btnOsztalyOrahelyeinekGeneralasa.Visible = false;
				cbOrarendTanoraElhelyezes.Visible = false;
				cbOrarendPedagogusElhelyezes.Visible = false;
				cbOrarendTeremTobbOra.Visible = false;
				lbOrarendEntitasLista.DataSource = null;
				lbOrarendEntitasLista.SelectedItems.Clear();
				lbOrarendEntitasLista.Items.Clear();

				Dictionary<int, string> entities = new Dictionary<int, string>();
				foreach (var entity in OG.Tanorak.Where(x => x.Aktiv).OrderBy(x => x.HivPedagogusID))
				{
					string item = "";
					// Single needs exactly one active teacher with this ID. An inactive, missing
					// or duplicate teacher throws, and the whole list is abandoned.
					item += OG.Pedagogusok.Where(x => x.Aktiv).Where(x => x.HivID == entity.HivPedagogusID).Single().Nev + " / ";
					// A group ID of zero uses the class name. Any other value looks the name up
					// among active groups.
					if (entity.HivCsoportID == 0)
					{
						item += OG.Osztalyok.Where(x => x.Aktiv).Where(x => x.HivID == entity.HivOsztalyID).Single().Nev + " / ";
					}
					else
					{
						item += OG.Csoportok.Where(x => x.Aktiv).Where(x => x.HivID == entity.HivCsoportID).Single().Nev + " / ";
					}
					// The subject lookup has the same exactly-one-active rule as the teacher
					// lookup.
					item += OG.Tantargyak.Where(x => x.Aktiv).Where(x => x.HivID == entity.HivTantargyID).Single().Nev;
					entities.Add(entity.HivID, item);
				}
				lbOrarendEntitasLista.DataSource = new BindingSource(entities, null);
				lbOrarendEntitasLista.DisplayMember = "Value";
				lbOrarendEntitasLista.ValueMember = "Key";

				lbOrarendEntitasLista.SelectedItems.Clear();
			}
			catch
			{
				OnLoading = false;
				lblMessage.Text = "Váratlan hiba történt!";
				lblMessage.ForeColor = Color.OrangeRed;
			}
		}

		/// <summary>
		/// Reacts to a change of entity type. OnLoading blocks this handler from running again
		/// while a list is being rebuilt.
		/// </summary>
		private void OrarendEntitasTipus_SelectedIndexChanged(object sender, EventArgs e)
		{
			try
			{
				if (!OnLoading)
				{
					OnLoading = true;
					// SelectedItem is an object, so a case matches only a string equal to that
					// text. Any other value, including null, falls to the class list.
					switch (cbOrarendEntitasTipus.SelectedItem)
					{
						case "Tantárgy":
							LoadOrarendiTablakTantargyList();
							break;

						case "Csoport":
							LoadOrarendiTablakCsoportList();
							break;

						case "Osztály":
							LoadOrarendiTablakOsztalyList();
							break;

						case "Pedagógus":
							LoadOrarendiTablakPedagogusList();
							break;

						case "Terem":
							LoadOrarendiTablakTeremList();
							break;

						case "Tanóra":
							LoadOrarendiTablakTanoraList();
							break;

						default:
							LoadOrarendiTablakOsztalyList();
							break;
					}
					// The loaders catch their own errors and clear OnLoading there too, so the
					// flag is reset on both paths.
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
	}
}
